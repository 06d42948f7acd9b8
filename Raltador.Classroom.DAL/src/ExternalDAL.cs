/*
 * Pulls a school's structure from an external platform over HTTP and writes it into local tables,
 * matching existing rows by their platform ids; it also forwards video and SMS requests. Login
 * reads the endpoint and credentials from config.xml and obtains an access token. Get and Items
 * attach appKey, a fresh timestamp, a nonce and the token to each request, logging in on first
 * use. UpdateRun drives the sync in a fixed order and records progress in one static UpdateCount
 * shared by every instance, so GetState on any instance reports the latest run.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Raltador.Classroom.DAL.Db;
using Raltador.Classroom.DAL.Rbac;
using Raltador.Classroom.DAL.Util;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Rbac;

namespace Raltador.Classroom.DAL
{
    /// <summary>
    /// 外部学校平台：同步学校、年级、班级、老师、学科、章节、知识点和学生，微课视频，班级短信。
    /// 平台地址、AppKey、AppSecret 读自 config.xml 的 ExternalUrl、AppKey、AppSecret
    /// </summary>
    public class ExternalDAL
    {
        /// <summary>
        /// 同步进度（各实例共用）
        /// </summary>
        private static UpdateCount _state = new UpdateCount();
        private readonly string _schoolCode;
        private string _url;
        private string _appKey;
        private string _accessToken;

        /// <param name="schoolCode">平台学校编号</param>
        public ExternalDAL(string schoolCode)
        {
            _schoolCode = schoolCode;
        }

        #region 平台请求
        /// <summary>
        /// 以 AppKey、AppSecret、时间戳、随机数的签名取得访问令牌
        /// </summary>
        private void Login()
        {
            // config.xml is reread on each login, and the base URL is normalised to end with
            // exactly one slash so paths can be appended directly.
            XmlConfigUtil config = new XmlConfigUtil("config.xml");
            _url = config.Read("ExternalUrl").TrimEnd('/') + "/";
            _appKey = config.Read("AppKey");
            string timeStamp = GetTimeStamp.Get();
            string nonce = Guid.NewGuid().ToString("N");
            string sign = General.Sha1Hex(General.GetSign(new string[] { _appKey, config.Read("AppSecret"), timeStamp, nonce }));
            string json = General.HttpGet(string.Format("{0}token?appKey={1}&timeStamp={2}&nonce={3}&sign={4}", _url, Uri.EscapeDataString(_appKey), timeStamp, nonce, sign));
            // An empty reply or a missing result leaves the token as an empty string, which Get
            // treats as logged in because it only checks for null.
            _accessToken = json == string.Empty ? string.Empty : JsonConvert.DeserializeObject<External.AccessToken.Response>(json).result ?? string.Empty;
        }

        /// <summary>
        /// GET 请求，nameValues 为参数名、参数值交替
        /// </summary>
        private T Get<T>(string path, params string[] nameValues)
        {
            // The first request on an instance triggers Login; later ones reuse the token and URL.
            if (_accessToken == null) Login();
            string url = string.Format("{0}{1}?appKey={2}&timeStamp={3}&nonce={4}&accessToken={5}", _url, path, Uri.EscapeDataString(_appKey), GetTimeStamp.Get(), Guid.NewGuid().ToString("N"), _accessToken);
            // Pairs are read two at a time and a trailing unpaired name is ignored. Only values
            // are escaped, and a null value becomes empty, e.g. ("gradeId", "3") appends
            // &gradeId=3.
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                url += "&" + nameValues[i] + "=" + Uri.EscapeDataString(nameValues[i + 1] ?? string.Empty);
            return JsonConvert.DeserializeObject<T>(General.HttpGet(url));
        }

        /// <summary>
        /// 列表请求，平台未答或 retCode 不为 0 时返回 null
        /// </summary>
        private List<T> Items<T>(string path, params string[] nameValues)
        {
            JObject res = Get<JObject>(path, nameValues);
            // A reply whose retCode is not "0" gives null, which callers treat as a failed
            // request; a null result inside a successful reply becomes an empty list.
            return res == null || (string)res["retCode"] != "0" ? null : res["result"].ToObject<List<T>>() ?? new List<T>();
        }
        #endregion

        #region 同步
        /// <summary>
        /// 同步平台所有学校
        /// </summary>
        public bool UpdateSchool()
        {
            var schools = Items<External.AllSchool.SchoolOriginal>("school/list");
            if (schools == null) return false;
            foreach (var item in schools)
            {
                // Schools are matched by OriginalId. A local Id of 0 marks a new row to add;
                // otherwise the existing row is updated, as in the other sync loops.
                List<School> old = new SchoolDAL().GetBySQL("OriginalId = @OriginalId", item.schoolId);
                School school = old.Count == 0 ? new School { OriginalId = item.schoolId } : old[0];
                school.Name = item.name;
                if (school.Id == 0) new SchoolDAL().Add(school); else new SchoolDAL().Update(school);
            }
            return true;
        }

        /// <summary>
        /// 同步本校年级、班级、学生、老师、学科、章节、知识点，进度见 GetState
        /// </summary>
        public void UpdateRun()
        {
            // A fresh progress object replaces the shared one, so GetState readers see zeros and
            // IsUpdating true. The finally clears IsUpdating on every exit, including early
            // returns and exceptions.
            _state = new UpdateCount { IsUpdating = true };
            try
            {
                // Schools are synced first so the local row for this school code exists. If the
                // school list or this school is unavailable, the run stops.
                if (!UpdateSchool()) return;
                List<School> schools = new SchoolDAL().GetBySQL("OriginalId = @OriginalId", _schoolCode);
                if (schools.Count == 0) return;
                int schoolId = schools[0].Id;
                var grades = Items<External.GradeInfo.GradeOriginal>("grade/list", "schoolId", _schoolCode);
                if (grades == null) return;
                _state.GradeTotal = grades.Count;
                foreach (var item in grades)
                {
                    List<Grade> old = new GradeDAL().GetBySQL("OriginalId = @OriginalId", item.gradeId);
                    Grade grade = old.Count == 0 ? new Grade { OriginalId = item.gradeId } : old[0];
                    grade.Name = item.name;
                    // classCount is parsed as an int; a non-numeric value throws and ends the run.
                    grade.ClassCount = int.Parse(item.classCount);
                    grade.School = new School { Id = schoolId };
                    // The pre-incremented counter doubles as the grade's Sort, e.g. the third
                    // grade listed gets Sort 3.
                    grade.Sort = ++_state.GradeCount;
                    if (grade.Id == 0) new GradeDAL().Add(grade); else new GradeDAL().Update(grade);
                    // Classes are synced under each grade, after the grade row is written, using
                    // the local value from GetGradeCode.
                    UpdateClass(item.gradeId, new GradeDAL().GetGradeCode(item.gradeId));
                }
                UpdateTeacher();
                // A failed subject list is treated as empty and the run continues, whereas a
                // failed grade list stops the run.
                var subjects = Items<External.Subject.subject>("course/list", "schoolId", _schoolCode) ?? new List<External.Subject.subject>();
                _state.SubjectTotal = subjects.Count;
                foreach (var item in subjects)
                {
                    List<Subject> old = new SubjectDAL().GetBySQL("CourseId = @CourseId And SchoolOriginalId = @SchoolOriginalId", item.courseId, _schoolCode);
                    Subject subject = old.Count == 0 ? new Subject { CourseId = item.courseId, SchoolOriginalId = _schoolCode } : old[0];
                    subject.CourseName = item.courseName;
                    subject.CourseShortName = item.courseShortName;
                    subject.School = new School { Id = schoolId };
                    if (subject.Id == 0) new SubjectDAL().Add(subject); else new SubjectDAL().Update(subject);
                    _state.SubjectCount++;
                }
                // Chapters for this school are deleted and then re-added for every grade and
                // subject pair, e.g. 3 grades and 4 subjects mean 12 chapter requests.
                new ChapterDAL().DeleteBySchoolId(_schoolCode);
                foreach (var grade in grades)
                    foreach (var subject in subjects)
                        UpdateChapter(grade.gradeId, subject.courseId);
            }
            finally
            {
                _state.IsUpdating = false;
            }
        }

        private void UpdateClass(string gradeOid, int gradeId)
        {
            var classes = Items<External.GradeClass.ClassOriginal>("class/list", "gradeId", gradeOid);
            if (classes == null) return;
            // Totals accumulate with += because this runs once per grade; Sort restarts at 1 for
            // each grade's classes.
            _state.ClassTotal += classes.Count;
            for (int i = 0; i < classes.Count; i++)
            {
                List<Class> old = new ClassDAL().GetBySQL("OriginalId = @OriginalId", classes[i].classId);
                Class cls = old.Count == 0 ? new Class { OriginalId = classes[i].classId } : old[0];
                cls.Grade = new Grade { Id = gradeId };
                cls.Name = classes[i].name;
                cls.StuCount = int.Parse(classes[i].count);
                cls.RoomNum = classes[i].roomNum;
                cls.Sort = i + 1;
                if (cls.Id == 0) new ClassDAL().Add(cls); else new ClassDAL().Update(cls);
                // Students are synced using the value from GetClassCode, which is read after the
                // class row is written.
                UpdateClassStudent(classes[i].classId, new ClassDAL().GetClassCode(classes[i].classId));
                _state.ClassCount++;
            }
        }

        /// <summary>
        /// 以平台名单同步班级学生：已有的按 OriginalId 原行更新，新的添加，平台已无的删除
        /// </summary>
        /// <param name="classOid">平台班级编号</param>
        /// <param name="classId">班级Id</param>
        public bool UpdateClassStudent(string classOid, int classId)
        {
            var students = Items<External.Student.Stu>("student/list", "classId", classOid);
            // If the platform list fails, nothing changes locally and existing students are kept.
            if (students == null) return false;
            _state.StudentTotal += students.Count;
            List<Studend> old = new StudendDAL().GetBySQL("Class = @Class", classId);
            foreach (var item in students)
            {
                // Existing students are matched by OriginalId only among this class's rows, e.g.
                // local {A, B} and platform {B, C} update B, add C and delete A.
                Studend student = old.Find(e => e.OriginalId == item.id) ?? new Studend { OriginalId = item.id };
                student.Name = item.name;
                student.Sex = item.sex;
                student.IcCardNo = item.icCardId;
                student.Class = new Class { Id = classId };
                student.Mac = item.padMac;
                if (student.Id == 0) new StudendDAL().Add(student); else new StudendDAL().Update(student);
                _state.StudentCount++;
            }
            foreach (Studend student in old.FindAll(e => !students.Exists(s => s.id == e.OriginalId)))
                new StudendDAL().Delete(student.Id);
            return true;
        }

        /// <summary>
        /// 同步本校老师账号，平台已无的老师连同其题库删除
        /// </summary>
        private void UpdateTeacher()
        {
            var teachers = Items<External.Teacher.Teacher>("teacher/list", "schoolId", _schoolCode);
            if (teachers == null) return;
            _state.TeacherTotal = teachers.Count;
            List<User> users = new UserDAL().GetBySQL("School = @School", _schoolCode);
            foreach (var item in teachers)
            {
                // Teachers are matched on OriginalId against the platform code among users with
                // this school code; new users get the current time as CreateTime.
                User user = users.Find(e => e.OriginalId == item.code) ?? new User { CreateTime = DateTime.Now, OriginalId = item.code, School = _schoolCode };
                user.Code = item.teaAccount;
                Userinfo info = new Userinfo { Name = item.name, Phone = item.cellPhone, Course = item.course, TeacherWrote = item.teacherWrote, PhoteUrl = item.headUrl };
                if (user.Id == 0) new UserDAL().AddUserBase(user, info); else new UserDAL().UpdateUserBase(user, info);
                _state.TeacherCount++;
            }
            // Users whose OriginalId is no longer listed are removed together with their Userinfo
            // row and their question banks through DeleteBankByUser.
            foreach (User user in users.FindAll(e => !teachers.Exists(t => t.code == e.OriginalId)))
            {
                new UserDAL().Delete(user.Id);
                new UserinfoDAL().DeleteSql(user.Id);
                new QuestionBankDAL().DeleteBankByUser(user.OriginalId);
            }
        }

        private void UpdateChapter(string gradeOid, string courseId)
        {
            var chapters = Items<External.Chapter.Chapter>("chapter/list", "schoolId", _schoolCode, "gradeId", gradeOid, "courseId", courseId);
            if (chapters == null) return;
            _state.ChapterTotal += chapters.Count;
            foreach (var item in chapters)
            {
                new ChapterDAL().Add(new Chapter { SchoolId = _schoolCode, GradeId = gradeOid, SubjectId = courseId, ChapterId = item.chapterId, ChapterName = item.chapterName });
                _state.ChapterCount++;
                // Points are requested once per chapter, and a failed request counts as none.
                var points = Items<External.Section.Section>("point/list", "chapterId", item.chapterId) ?? new List<External.Section.Section>();
                _state.CoursePointTotal += points.Count;
                foreach (var point in points)
                {
                    new CoursePointDAL().Add(new CoursePoint { CourseId = courseId, ChapterId = item.chapterId, PointId = point.pointId, PointName = point.pointName });
                    _state.CoursePointCount++;
                }
            }
        }

        /// <summary>
        /// 同步进度
        /// </summary>
        public UpdateCount GetState()
        {
            // The shared object itself is returned, so its counters keep changing while a run is
            // in progress.
            return _state;
        }

        /// <summary>
        /// 清零同步进度
        /// </summary>
        public bool SetState()
        {
            _state = new UpdateCount();
            return true;
        }
        #endregion

        #region 视频、短信
        /// <summary>
        /// 分页获取平台微课视频
        /// </summary>
        public External.Video.Response GetVideo(string schoolId, string userId, string userType, string currentPage, string pageSize, string gradeId, string courseId, string chapterId, string pointId, string keyword, string type)
        {
            // Arguments become query parameters in this order, and null ones are sent as empty
            // values.
            return Get<External.Video.Response>("video/list", "schoolId", schoolId, "userId", userId, "userType", userType, "currentPage", currentPage, "pageSize", pageSize,
                "gradeId", gradeId, "courseId", courseId, "chapterId", chapterId, "pointId", pointId, "keyword", keyword, "type", type);
        }

        /// <summary>
        /// 获取视频播放凭证
        /// </summary>
        public External.VideoPlayAuth.Response GetPlayAuth(string schoolId, string userId, string userType, string fileId)
        {
            return Get<External.VideoPlayAuth.Response>("video/playAuth", "schoolId", schoolId, "userId", userId, "userType", userType, "fileId", fileId);
        }

        /// <summary>
        /// 给班级学生家长发短信
        /// </summary>
        /// <param name="stuIds">学生Ids，逗号隔开</param>
        public External.SendClassSms.Response SendClassSms(string gradeSection, string schId, string teaId, string classId, string stuIds, string content)
        {
            // Unlike Get, the credentials travel in the JSON body of a POST rather than the query
            // string; the network flag from HttpPost is not used.
            if (_accessToken == null) Login();
            External.SendClassSms.Request request = new External.SendClassSms.Request
            {
                appKey = _appKey, nonce = Guid.NewGuid().ToString("N"), accessToken = _accessToken, timeStamp = GetTimeStamp.Get(),
                gradeSection = gradeSection, schId = schId, teaId = teaId, classId = classId, stuIds = stuIds, content = content
            };
            bool network;
            return JsonConvert.DeserializeObject<External.SendClassSms.Response>(General.HttpPost(_url + "sms/sendClass", out network, JsonConvert.SerializeObject(request)));
        }
        #endregion
    }
}

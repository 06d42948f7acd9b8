/*
 * Exercises the classroom server's commands end to end by posting each one through
 * SOACommand.ExecutePost and reading the JSON reply back as a typed object. Every test instance
 * draws a random tag and writes it into names, original ids and MACs, so its rows can be found
 * again by that tag in a database shared with other runs. NewClass and AddStudents build a school,
 * grade, class and students through the same commands and are reused by most tests. A few tests
 * also reach past the commands: they read through the DAL classes, edit the static
 * AndroidGlobal.MemoryList, or run a local HTTP listener for the import command to fetch from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using NPOI.XSSF.UserModel;
using Raltador.Classroom.DAL;
using Raltador.Classroom.DAL.Biz;
using Raltador.Classroom.DAL.Db;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.Model;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Rbac;
using Raltador.Classroom.SOA;
using Raltador.SOA.Bridge;
using Xunit;
using DbQuestion = Raltador.Classroom.Model.Db.Question;

namespace Raltador.Classroom.Tests
{
    /// <summary>
    /// The server commands, one test a job, each posted to SOACommand.ExecutePost as the host does,
    /// on rows each test makes under its own tag. One class, so the pads' shared memory list is
    /// touched by one test at a time.
    /// </summary>
    public partial class SoaCommandTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own tag:
        /// the first 16 hex digits of a GUID written without hyphens.
        /// </summary>
        private readonly string _tag = Guid.NewGuid().ToString("N").Substring(0, 16);

        /// <summary>The wire body: a JSON array of strings, each the JSON of one argument.</summary>
        internal static string Body(params object[] args)
        {
            // Arguments are serialized twice. For example, Body(10, "x") first gives the strings
            // 10 and "x" with its quotes, then the array ["10","\"x\""]. A null argument becomes
            // the string null.
            return JsonConvert.SerializeObject(args.Select(a => JsonConvert.SerializeObject(a)));
        }

        internal static string Post(string cmd, params object[] args)
        {
            // The command name is appended to the fixed route prefix, so "db/addgrade" is posted
            // as /soa/classroom/db/addgrade.
            return new SOACommand().ExecutePost("/soa/classroom/" + cmd, Body(args), null);
        }

        internal static T Post<T>(string cmd, params object[] args)
        {
            // The raw reply is plain JSON. A command that answers true can be read as bool, and
            // one that answers a count in quotes can be read as string.
            return JsonConvert.DeserializeObject<T>(Post(cmd, args));
        }

        internal static int FreePort()
        {
            // Port 0 lets the operating system choose an unused port. The probe is stopped before
            // returning so that the HttpListener in the import test can bind to the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Keeps the posts that follow in one second: the cases for commands that once found their
        /// new row again by the second they read put two rows in one second.
        /// </summary>
        private static void EarlyInSecond()
        {
            while (DateTime.Now.Millisecond > 700) Thread.Sleep(20);
        }

        /// <summary>A school (no command adds one: they come from the platform), its grade and class.</summary>
        private Class NewClass()
        {
            // The school's Name and OriginalId are both the tag, so getschoolbyoid finds this
            // school and no other.
            new SchoolDAL().Add(new School { Name = _tag, OriginalId = _tag });
            School school = Post<School>("db/getschoolbyoid", _tag);
            Assert.True(Post<bool>("db/addgrade", new Grade { Name = "一年级", School = school, OriginalId = _tag }));
            // Single() also checks that the new school holds exactly one grade, the one just
            // added.
            Grade grade = Post<List<Grade>>("db/getgrade", 10, 1, school.Id).Single();
            Assert.True(Post<bool>("db/addclass", new Class { Name = "1班", Grade = grade, OriginalId = _tag }));
            // classgetbysql takes a raw SQL condition. The tag is hex only, so it can sit inside
            // the quotes as it is.
            return Post<List<Class>>("db/classgetbysql", $"t_db_class.OriginalId = '{_tag}'").Single();
        }

        private List<Studend> AddStudents(Class cls, params string[] names)
        {
            foreach (string name in names)
                Assert.True(Post<bool>("db/addstudent", new Studend { Name = name, Class = cls, Mac = _tag + name, OriginalId = _tag + name }));
            // The students are read back directly through the DAL, ordered by Id. Callers index
            // the list as if it followed the order of the names passed in.
            return new StudendDAL().GetBySQL("Class = @class Order By Id", cls.Id);
        }

        [Fact]
        public void LoginOnTheWire()
        {
            // This depends on an existing admin account whose password is 123456.
            Assert.Equal("admin", Post<UserData>("rbac/login", "admin", "123456").User.Code);
            UserData wrong = Post<UserData>("rbac/login", "admin", "654321");
            Assert.False(wrong.Result);
            // The wrong-password reply is a UserData with Result false. The test pins its exact
            // message text.
            Assert.Equal("密码错误,请确认您的密码", wrong.Message);
        }

        [Fact]
        public void UserAddedIsListedWithItsRole()
        {
            Role role = Post<List<Role>>("rbac/getallrole").First();
            // The arguments are code, password, profile, role ids and a second id list, which is
            // empty here.
            Bool added = Post<Bool>("rbac/adduser", _tag, "pw", new Userinfo { Name = _tag }, new List<int> { role.Id }, new List<int>());
            Assert.True(added.Result, added.Message);
            // Adding the same code a second time must fail, even with no roles.
            Assert.False(Post<Bool>("rbac/adduser", _tag, "pw", new Userinfo { Name = _tag }, new List<int>(), new List<int>()).Result);

            // The user list is filtered by role and tag. RoleList must come back filled with the
            // role's name.
            UserinfoDAL.GetUserData listed = Post<List<UserinfoDAL.GetUserData>>("rbac/getuser", 10, 1, role.Id, _tag).Single();
            Assert.Equal(_tag, listed.Code);
            Assert.Equal(role.Name, listed.RoleList.Single().Name);
            // The count comes back as a string. Passing null as the first argument leaves the role
            // out of the filter.
            Assert.Equal("1", Post<string>("rbac/getusercount", null, _tag));
            // The apostrophe must reach the query as part of the search text. The count is "0",
            // not an error.
            Assert.Equal("0", Post<string>("rbac/getusercount", null, "O'" + _tag));
        }

        [Fact]
        public void RoleKeepsItsPermissionsAndTakesNewOnes()
        {
            // This test needs at least three permissions to exist.
            List<int> perms = Post<List<Permission>>("rbac/getallpermission").Select(p => p.Id).Take(3).ToList();
            Assert.True(Post<Bool>("rbac/addrolepermission", _tag, perms.Take(2)).Result);
            // Adding a role under a name already in use fails, even with a different permission
            // list.
            Assert.False(Post<Bool>("rbac/addrolepermission", _tag, perms).Result);
            Role role = Post<List<Role>>("rbac/getallrole").Single(r => r.Name == _tag);
            // The delegate re-reads the role's permissions on each call and sorts the ids, so the
            // order they are stored in does not matter.
            Func<IEnumerable<int>> given = () => Post<List<Rolepermission>>("rbac/getrolepermission", role.Id).Select(p => p.Permission.Id).OrderBy(i => i);
            Assert.Equal(perms.Take(2), given());

            // Update replaces the permission set: afterwards only perms[2] is left, not all three.
            Assert.True(Post<Bool>("rbac/updaterolepermission", role, new[] { perms[2] }).Result);
            Assert.Equal(new[] { perms[2] }, given());
        }

        [Fact]
        public void ClassOfASchoolGradeListsItsStudents()
        {
            Class cls = NewClass();
            // Listing classes by grade must return only the class just made, because the grade is
            // new to this test.
            Assert.Equal(cls.Id, Post<List<Class>>("db/getclass", 10, 1, cls.Grade.Id, null).Single().Id);
            AddStudents(cls, "甲", "乙");

            // With one row per page, RowCount still reports both students while DataList holds
            // one. That row arrives with its class and grade filled in.
            DataResult<Studend> page = Post<DataResult<Studend>>("db/getstudent", 1, 1, cls.Id, null);
            Assert.Equal(2, page.RowCount);
            Assert.Equal("一年级", page.DataList.Single().Class.Grade.Name);
        }

        [Fact]
        public void ClassGroupHoldsItsStudentsAndLeavesTheRestUngrouped()
        {
            Class cls = NewClass();
            List<Studend> students = AddStudents(cls, "甲", "乙");
            Assert.True(Post<bool>("db/addclassgroup", new Classgroup { Class = cls, Name = _tag }));
            Classgroup group = Post<DataResult<Classgroup>>("db/getclassgroup", 10, 1, null, cls.Id).DataList.Single();

            // Only the first student is placed in the group. The second must then be the only
            // student listed as ungrouped.
            Assert.True(Post<bool>("db/addgroupstudent", new List<Groupstudend> { new Groupstudend { ClassGroup = group, Studend = students[0] } }));
            Assert.Equal("甲", Post<List<Groupstudend>>("db/getstudentbygroup", group.Id).Single().Studend.Name);
            Assert.Equal(students[1].Id, Post<List<Studend>>("db/getnogroupingbyclass", cls.Id).Single().Id);

            // Deleting the group releases its members, so both students are ungrouped again.
            Assert.True(Post<bool>("db/deleteclassgroup", group.Id));
            Assert.Equal(2, Post<List<Studend>>("db/getnogroupingbyclass", cls.Id).Count);
        }

        [Fact]
        public void PcBoundToAClassIsFoundByItsMac()
        {
            Class cls = NewClass();
            Assert.True(Post<bool>("db/addclasspc", new Classmac { Class = cls, PCMac = _tag }));
            // The condition names the table column in full. The reply carries the bound class,
            // which is checked by its name.
            Assert.Equal("1班", Post<List<Classmac>>("db/getclasspc", $"t_db_classmac.PCMac = '{_tag}'").Single().Class.Name);
        }

        [Fact]
        public void DeviceAddedLockedAndDeleted()
        {
            // getdeviceinid takes the body of an IN list, so the tag is passed already wrapped in
            // single quotes.
            Func<List<Device>> find = () => Post<List<Device>>("db/getdeviceinid", $"'{_tag}'");
            Assert.True(Post<bool>("db/adddevice", new Device { Mac = _tag }));
            Device device = find().Single();
            // The device is changed locally and sent back whole, inside a list.
            device.LockStatus = true;
            Assert.True(Post<bool>("db/updatesdevice", new List<Device> { device }));
            Assert.True(find().Single().LockStatus);

            Assert.True(Post<bool>("db/deletedevice", device.Id));
            Assert.Empty(find());
        }

        [Fact]
        public void QuestionBankPagesItsQuestions()
        {
            Assert.True(Post<bool>("db/addqustionbank", new QuestionBank { Name = _tag, CreateUser = "0", Type = "KTLX" }));
            QuestionBank bank = Post<DataResults<QuestionBank>>("db/getquestionbankbysql", 10, 1, $"Name = '{_tag}'").DataList.Single();
            Assert.Equal("", bank.CreateUserName);
            for (int i = 1; i <= 3; i++)
                Assert.True(Post<bool>("db/addqustion", new DbQuestion { Name = "q" + i, Type = "选择题", ChooseTrue = "A", Point = i, Sort = i, QuestionBank = bank }));

            // Three questions sorted by Sort, with 2 rows per page and page 2 requested: pages are
            // {q1,q2} and {q3}, so MaxPage is 2 and only q3 comes back.
            DataResults<DbQuestion> page = Post<DataResults<DbQuestion>>("db/getquestionbysql", 2, 2, $"QuestionBank = '{bank.Id}' Order By Sort");
            Assert.Equal(2, page.MaxPage);
            Assert.Equal("q3", page.DataList.Single().Name);

            // The whole bank object is posted for deletion, not just its id. The count by name
            // afterwards is "0".
            Assert.True(Post<bool>("db/deletequstionbank", bank));
            Assert.Equal("0", Post<string>("db/getquestionbankcountbysql", $"Name = '{_tag}'"));
        }

        [Fact]
        public void ClassworkSentReachesPadsUntilClosed()
        {
            Class cls = NewClass();
            // Both sends must fall within one second, because the case under test is telling two
            // rows apart when they share the same second.
            EarlyInSecond();
            Assert.True(Post<bool>("biz/sendclasswork", cls.Id, new Classwork { Class = cls, Name = _tag, CreateUser = _tag, Type = "CLASSROOM" }));
            Assert.True(Post<bool>("biz/sendclasswork", cls.Id, new Classwork { Class = cls, Name = _tag + "2", CreateUser = _tag, Type = "CLASSROOM" }));
            // After two sends, getclasswork must return the second one, not the first.
            Classwork sent = Post<Classwork>("biz/getclasswork", cls.Id);
            Assert.Equal(_tag + "2", sent.Name);

            // Closing the work clears the class's current classwork. The stored row keeps the work
            // and gains an EndTime.
            Assert.True(Post<bool>("biz/closeclasswork", cls.Id));
            Assert.Null(Post<Classwork>("biz/getclasswork", cls.Id));
            Assert.NotNull(Post<List<Classwork>>("biz/getglasswork", $"Id = '{sent.Id}'").Single().EndTime);
        }

        [Fact]
        public void PadFindsItsStudentAndAnswersTheTeachersQuestion()
        {
            Class cls = NewClass();
            string mac = AddStudents(cls, "丙").Single().Mac;
            // The student comes back with its class, grade and school filled in, down to the
            // school's OriginalId.
            Studend student = Post<Studend>("biz/getstudentbymac", mac);
            Assert.Equal(_tag, student.Class.Grade.School.OriginalId);
            // After the MAC lookup, a memory entry exists for the pad and carries the student's
            // class id.
            Assert.Equal(cls.Id, Post<AndroidMemory>("biz/getmemory", mac).ClassId);

            EarlyInSecond();
            Classwork work = Post<Classwork>("biz/addclassworkandreturn", new Classwork { Class = cls, Name = _tag, CreateUser = _tag, Type = "CLASSROOM" });
            // A second work of another type, added in the same second, must come back as itself
            // and not as the first row.
            Assert.Equal("board", Post<Classwork>("biz/addclassworkandreturn", new Classwork { Class = cls, Name = "board", CreateUser = _tag, Type = "BLACKBOARD" }).Name);
            Assert.True(Post<bool>("biz/addquestion", cls.Id, new Raltador.Classroom.SOA.Question { ClassWorkId = work.Id, Type = "SELECT" }));
            // Posting a question sets IsAnswer on the pad's memory entry.
            Assert.True(Post<AndroidMemory>("biz/getmemory", mac).IsAnswer);
            Assert.True(Post<bool>("biz/addanswer", cls.Id, new ClassAnswer { ClassWorkId = work.Id, StudentId = student.Id, Mac = mac, Name = student.Name, Answer = "B" }));

            Assert.Equal("B", Post<List<ClassAnswer>>("biz/getanswer", cls.Id).Single().Answer);
            // The answer is kept in two places: the class's answer list and a stored Resource row
            // for the work, which is read directly through the DAL.
            Assert.Equal("B", new ResourceDAL().GetBySQL("Classwork = @work", work.Id).Single().Answer);
        }

        [Fact]
        public void LoginsCountedBySchoolClassAndTeacher()
        {
            Class cls = NewClass();
            string mac = AddStudents(cls, "丁").Single().Mac;
            // Each MAC lookup counts as one student login, so two lookups give the student count
            // of "2" checked below.
            Post("biz/getstudentbymac", mac);
            Post("biz/getstudentbymac", mac);
            AddTeacher();
            Assert.True(Post<UserData>("rbac/login", _tag, "pw").Result);

            BySchoolData school = Post<List<BySchoolData>>("biz/getlogincountbyschool", new List<string> { _tag }).Single();
            // The per-school counts come back as strings.
            Assert.Equal(("1", "2"), (school.TeacherCount, school.StudentCount));
            Assert.Equal(2, Post<List<ByClassData>>("biz/getlogincountbyclass", _tag).Single().Count);
            ByTeacherData teacher = Post<DataResult<ByTeacherData>>("biz/getlogincountbyteacher", _tag, 10, 1).DataList.Single();
            Assert.Equal(("王老师", 1), (teacher.TeacherName, teacher.TeacherCount));
        }

        [Fact]
        public void ExcelSheetRowsBecomeStudents()
        {
            Class cls = NewClass();
            // This builds an .xlsx in memory with its cells starting at the given column index. A
            // bool becomes a boolean cell, a string starting with "=" becomes a formula without
            // the "=", and any other string becomes text. The file is returned as base64.
            Func<int, object[][], string> excel = (column, rows) =>
            {
                var book = new XSSFWorkbook();
                var sheet = book.CreateSheet();
                for (int i = 0; i < rows.Length; i++)
                {
                    var row = sheet.CreateRow(i);
                    for (int j = 0; j < rows[i].Length; j++)
                    {
                        var cell = row.CreateCell(column + j);
                        if (rows[i][j] is bool flag) cell.SetCellValue(flag);
                        else if (((string)rows[i][j]).StartsWith("=")) cell.SetCellFormula(((string)rows[i][j]).Substring(1));
                        else cell.SetCellValue((string)rows[i][j]);
                    }
                }
                // Formulas are evaluated before writing so the file stores their results. Without
                // this step, a reader would find no value for the card-number cell.
                XSSFFormulaEvaluator.EvaluateAllFormulaCells(book);
                var stream = new MemoryStream();
                book.Write(stream);
                return Convert.ToBase64String(stream.ToArray());
            };
            object[] header = { "姓名", "性别", "卡号" };
            Directory.CreateDirectory("temp");

            // The first row is the header. Each later row becomes one student with a name, a sex
            // and a card number.
            Assert.True(Post<Bool>("db/addstudentexcel", cls.Id, excel(0, new[] { header, new object[] { "张三", "男", "01" }, new object[] { "李四", "女", "02" } })).Result);
            // a sheet from column B, a card number by formula and one true/false cell
            Assert.True(Post<Bool>("db/addstudentexcel", cls.Id, excel(1, new[] { header, new object[] { "王五", "男", "=1000+3" }, new object[] { "赵六", "女", true } })).Result);
            List<Studend> students = Post<DataResult<Studend>>("db/getstudent", 10, 1, cls.Id, null).DataList;
            // A sheet starting in column B is read the same way as one starting in column A. The
            // formula cell gives 1003, and the boolean cell gives "True".
            Assert.Equal(new[] { "张三男01", "李四女02", "王五男1003", "赵六女True" }, students.OrderBy(s => s.Id).Select(s => s.Name + s.Sex + s.IcCardNo));
        }

        [Fact]
        public void QuestionBankJsonImportedFromAUrlKeepsEachBanksQuestions()
        {
            // Each bank gets the tag plus a letter as its name, and the given number of identical
            // true/false questions, each named "q" plus that letter.
            Func<string, int, Bank> bank = (name, questions) => new Bank { Name = _tag + name, Type = "KTLX", child = new Child { DataList = Enumerable.Range(0, questions)
                .Select(i => new Item { Name = "q" + name, Type = "判断题", JudgmentTrue = true, Point = 5, Sort = 1 }).ToList() } };
            // Bank A has no questions, and B and C have one each, so the import should end with
            // exactly two questions.
            var upload = new UploadModel { ShoolId = _tag, gradeId = "g", subjectId = "s", useroid = _tag, json = new JsonModel { DataList = new List<Bank> { bank("A", 0), bank("B", 1), bank("C", 1) } } };
            // Bank D has no child, and so no question list at all.
            var broken = new UploadModel { ShoolId = _tag, gradeId = "g", subjectId = "s", useroid = _tag, json = new JsonModel { DataList = new List<Bank> { new Bank { Name = _tag + "D", Type = "KTLX" } } } };
            string url = $"http://127.0.0.1:{FreePort()}/";
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            // The thread answers the first two requests with upload and then broken, whatever path
            // is asked for. As a background thread, it does not keep the process alive.
            new Thread(() =>
            {
                foreach (UploadModel served in new[] { upload, broken })
                {
                    HttpListenerContext context = server.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(served));
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            try
            {
                // The command returns right away and the import finishes later. The loop polls up
                // to 100 times at 100 ms, about 10 seconds, until both questions appear.
                Assert.True(Post<bool>("biz/uploadquestionbank", url + "bank.json"));
                List<DbQuestion> questions = new List<DbQuestion>();
                for (int i = 0; i < 100 && questions.Count < 2; i++)
                {
                    Thread.Sleep(100);
                    // Questions are found through their banks' CreateUser, which is the useroid
                    // sent with the upload.
                    questions = new QuestionDAL().GetBySQL("t_db_question.QuestionBank In (Select Id From db_questionbank Where CreateUser = @user)", true, _tag);
                }
                Assert.Equal(new[] { ("qB", _tag + "B"), ("qC", _tag + "C") }, questions.Select(q => (q.Name, q.QuestionBank.Name)).OrderBy(q => q.Item1));
                DbQuestion question = questions[0];
                // Point is compared as a decimal. The bank's SubJectId comes from the upload's
                // subjectId.
                Assert.Equal((true, 5m, "s"), (question.JudgmentTrue, question.Point, question.QuestionBank.SubJectId));

                // an import failing midway (a bank without its question list) keeps the banks it would replace
                Assert.True(Post<bool>("biz/uploadquestionbank", url + "broken.json"));
                // This waits up to about 2 seconds for any change. Success here means the count
                // stays at 2.
                for (int i = 0; i < 20 && questions.Count == 2; i++)
                {
                    Thread.Sleep(100);
                    questions = new QuestionDAL().GetBySQL("t_db_question.QuestionBank In (Select Id From db_questionbank Where CreateUser = @user)", true, _tag);
                }
                Assert.Equal(2, questions.Count);
            }
            finally
            {
                // The listener is closed even when an assertion fails, which frees the port.
                server.Close();
            }
        }

        [Fact]
        public void HomeworkResourcesFoundByWorkAndStudent()
        {
            Class cls = NewClass();
            List<Studend> students = AddStudents(cls, "甲", "乙");
            var (work, sends) = SendOverall(cls);
            // Each student's answer is their own name, so an answer can be matched to its student.
            Assert.True(Post<Bool>("db/addresources", students.Select(s => new Resource { Classwork = work, Questionsend = sends[0], Studend = s, Answer = s.Name }).ToList()).Result);

            // Ids are passed as strings. With a null student id, every resource of the work is
            // returned.
            Assert.Equal(2, Post<List<Resource>>("biz/gethomeworkresource", work.Id.ToString(), null).Count);
            Resource answer = Post<List<Resource>>("biz/gethomeworkresource", work.Id.ToString(), students[1].Id.ToString()).Single();
            Assert.Equal(("乙", "乙"), (answer.Answer, answer.Studend.Name));
        }

        [Fact]
        public void ClassScoresCountAStudentAddedWithoutPlatformId()
        {
            Class cls = NewClass();
            // This student has no MAC and no OriginalId, yet must still be counted in the class
            // scores.
            Assert.True(Post<bool>("db/addstudent", new Studend { Name = "戊", Class = cls }));
            Studend student = Post<DataResult<Studend>>("db/getstudent", 10, 1, cls.Id, null).DataList.Single();
            var (work, sends) = SendOverall(cls);
            Assert.True(Post<Bool>("db/addresources", new List<Resource> { new Resource { Classwork = work, Questionsend = sends[0], Studend = student, Answer = "A", GetPoint = 2 } }).Result);

            StatisticsClass score = Post<List<StatisticsClass>>("biz/stclssworkscore", work.Id).Single();
            // One resource worth 2 points gives a TrueCount of 1 and 2 points.
            Assert.Equal(("戊", 1, 2m), (score.Name, score.TrueCount, score.Point));
        }

        [Fact]
        public void ListenerDropsPadsNotSeenForAMinute()
        {
            // One entry was last seen exactly a minute ago and the other 50 seconds ago. This
            // brackets the one-minute cut-off.
            AndroidGlobal.MemoryList.Add(new AndroidMemory { Mac = _tag + "old", CheckTime = DateTime.Now.AddMinutes(-1) });
            AndroidGlobal.MemoryList.Add(new AndroidMemory { Mac = _tag + "new", CheckTime = DateTime.Now.AddSeconds(-50) });
            // Listener is created by reflection with nonPublic set to true, then run once directly
            // instead of on its schedule.
            var listener = (ICron)Activator.CreateInstance(typeof(SOACommand).Assembly.GetType("Raltador.Classroom.SOA.ICron.Listener"), true);
            listener.Run();

            Assert.Null(Post<AndroidMemory>("biz/getmemory", _tag + "old"));
            Assert.NotNull(Post<AndroidMemory>("biz/getmemory", _tag + "new"));
        }

        [Fact]
        public void BroadcastStartsWhilePadsRegister()
        {
            // The pc is registered under the tag as its Oid. The pads registered next share that
            // Oid.
            Post("biz/regionpc", _tag, _tag, -1, "pc");
            // 3000 pads register on another task while the loop keeps opening a broadcast. Each
            // broadcast must answer "true" while the shared memory list is still growing.
            var register = System.Threading.Tasks.Task.Run(() => { for (int i = 0; i < 3000; i++) Post("biz/regionpc", _tag + i, _tag, -1, "pad"); });
            while (!register.IsCompleted)
                Assert.Equal("true", Post("biz/openbroadcast", _tag, "rtsp://127.0.0.1/a"));
            // The memory list is static and outlives the test, so every entry registered under
            // this tag is removed.
            AndroidGlobal.MemoryList.RemoveAll(e => e.Oid == _tag);
        }
    }
}

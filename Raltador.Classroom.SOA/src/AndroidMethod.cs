/*
 * Holds the live classroom state for Android devices in static lists shared by every AndroidMethod
 * instance, and gives the PC side and the devices calls that read and change it. Devices are
 * registered by Mac through the four-argument constructor. The PC-side calls in the region create,
 * replace or remove one record per class for the screen image, question, classwork and
 * quick-answer round. They also raise a flag on every device already registered with that class
 * id. The Android-side calls look up their device or class, record a result, and lower their own
 * device's flag. Answers and finished classwork are saved through ResourceDAL, and classwork is
 * added and updated through ClassworkDAL, before the in-memory lists change.
 */
using System;
using System.Collections.Generic;

using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.DAL.Db;
using Raltador.Classroom.DAL.Biz;

namespace Raltador.Classroom.SOA
{
    /// <summary>
    /// One quick-answer round per class. SendQuickAnswer creates or resets it,
    /// AndroidGetQuickAnswer appends names to it, and GetQuickAnswer reads the first name.
    /// </summary>
    public class AndroidClassQuickAnswer
    {
        /// <summary>
        /// Matched against AndroidMemory.ClassId of the answering device, not against its Mac.
        /// </summary>
        public int Class { get; set; }

        /// <summary>
        /// Names are kept in arrival order, and index 0 is the name GetQuickAnswer reports.
        /// Duplicates are not filtered, so a device that answers twice appears twice.
        /// </summary>
        public List<string> StudentList { get; set; }

    }

    /// <summary>
    /// One open question per class. AddQuestion creates or resets it, AddAnswer appends to it, and
    /// CloseQuestion removes it.
    /// </summary>
    public class AndroidClassAnswer
    {
        /// <summary>
        /// 课堂ID
        /// </summary>
        public int Class { get; set; }

        /// <summary>
        /// 问题
        /// </summary>
        public Question Question { get; set; }

        /// <summary>
        /// 回答列表
        /// </summary>
        public List<ClassAnswer> AnswerList { get; set; }
    }

    /// <summary>
    /// AddAnswer compares Type against exactly "SELECT" and "JUDGMENT". Any other value saves the
    /// Resource with neither Answer nor Judge set.
    /// </summary>
    public class Question
    {
        public int ClassWorkId { get; set; }

        public string Type { get; set; }

        public bool IsMultiple { get; set; }
    }

    /// <summary>
    /// One device answer. ClassWorkId and StudentId become the ids on the saved Resource, and
    /// Answer is copied or interpreted according to the question's Type.
    /// </summary>
    public class ClassAnswer
    {
        public int ClassWorkId { get; set; }
        public int StudentId { get; set; }
        public string Mac { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// For a JUDGMENT question only the exact string "对" gives Judge = true. Any other text,
        /// including null, gives false.
        /// </summary>
        public string Answer { get; set; }
    }

    /// <summary>
    /// The latest screen image per class. InsertClassScreen overwrites it, CloseClassScreen removes
    /// it, and GetClassImage reads it.
    /// </summary>
    public class AndroidClassScreen
    {
        public int Class { get; set; }
        /// <summary>
        /// The array reference is stored as passed, and a later insert replaces it whole.
        /// </summary>
        public byte[] Image { get; set; }

    }

    /// <summary>
    /// At most one open classwork per class. SendClassWork replaces it, and CloseClassWork removes
    /// it after a successful database update.
    /// </summary>
    public class AndroidClassWork {

        public int Class { get; set; }

        /// <summary>
        /// Holds the entity reloaded from the database by Id in SendClassWork, not the object the
        /// caller passed.
        /// </summary>
        public Classwork Work { get; set; }
    }

    /// <summary>
    /// Per-device state. PC-side calls raise these flags for every device of a class, and the
    /// device's own calls or the matching close calls lower them again.
    /// </summary>
    public class AndroidMemory
    {
        /// <summary>
        /// Set to local time on registration and on each successful FindMemory lookup.
        /// </summary>
        public DateTime CheckTime { get; set; }

        public string Oid { get; set; }

        /// <summary>
        /// Lookup key for every per-device call. Those calls use Find, so with duplicate Macs only
        /// the earliest entry changes, while the constructor updates all entries with that Mac.
        /// </summary>
        public string Mac { get; set; }

        /// <summary>
        /// AddPraise copies Name into PariseTxt, and AndroidGetQuickAnswer adds it to the
        /// quick-answer list.
        /// </summary>
        public string Name { get; set; }

        //所属与哪个课堂
        public int ClassId { get; set; }

        /// <summary>
        /// 是否白屏广播
        /// </summary>
        public bool IsWhitScreen { get; set; }

        /// <summary>
        /// 是否电子表扬
        /// </summary>
        public bool IsPraise { get; set; }

        /// <summary>
        /// 电子表扬内容
        /// </summary>
        public string PariseTxt { get; set; }

        /// <summary>
        /// 是否有问答
        /// </summary>
        public bool IsAnswer { get; set; }

        /// <summary>
        /// 是否有快速抢答
        /// </summary>
        public bool IsQuickAnswer { get; set; }

        /// <summary>
        /// 是否有电子作业
        /// </summary>
        public bool IsClasswork { get; set; }

        /// <summary>
        /// 是否刚开始锁定
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// 是否关机状态
        /// </summary>
        public bool IsShutdown { get; set; }

        /// <summary>
        /// OpenVideo sets HasOpenVideo. AndroidOpenVideo sets IsOpenVideo together with RtspUrl.
        /// CloseVideo clears all three.
        /// </summary>
        public bool HasOpenVideo { get; set; }
        public bool IsOpenVideo { get; set; }

        /// <summary>
        /// OpenBroadcastVideo sets this with RtspBroadcastUrl on the other devices of the sender's
        /// class. CloseBroadcastVideo clears both for the whole class.
        /// </summary>
        public bool IsBroadcast { get; set; }

        public string RtspUrl { get; set; }

        public string RtspBroadcastUrl { get; set; }

        /// <summary>
        /// OpenClassVideo and CloseClassVideo toggle this for every device of a class.
        /// </summary>
        public bool IsGetClassVideo { get; set; }
        
    }

    /// <summary>
    /// Andrio设备的连接
    /// </summary>
    public static class AndroidGlobal
    {
        /// <summary>
        /// 当前链接客户端
        /// </summary>
        public static List<AndroidMemory> MemoryList = new List<AndroidMemory>();

        /// <summary>
        /// 课堂的截屏
        /// </summary>
        public static List<AndroidClassScreen> ClassScreenList = new List<AndroidClassScreen>();

        /// <summary>
        /// 课堂的问答
        /// </summary>
        public static List<AndroidClassAnswer> ClassAnswerList = new List<AndroidClassAnswer>();

        /// <summary>
        /// 课堂的作业
        /// </summary>
        public static List<AndroidClassWork> ClassWorkList = new List<AndroidClassWork>();

        /// <summary>
        /// 课堂的快速抢答
        /// </summary>
        public static List<AndroidClassQuickAnswer> ClassQuickAnswerList = new List<AndroidClassQuickAnswer>();

        /// <summary>
        /// 以上列表的锁：请求线程与Listener都在锁内读写
        /// </summary>
        public static readonly object SyncRoot = new object();
    }

    /// <summary>
    /// Has no fields of its own. Every instance works on the AndroidGlobal lists, so calls made
    /// through different instances see the same data.
    /// </summary>
    public class AndroidMethod
    {
        public AndroidMethod()
        { }

        /// <summary>
        /// Registers a device or refreshes an existing one. Only the identity fields and CheckTime
        /// are written, so flags such as IsLocked or IsAnswer keep their values when a known Mac
        /// re-registers, even into a different class.
        /// </summary>
        public AndroidMethod(string mac, string oid, int classid,string name)
        {
            // FindAll is used rather than Find so that every entry already stored under this Mac
            // gets the new values.
            List<AndroidMemory> findList = AndroidGlobal.MemoryList.FindAll(e => e.Mac == mac);
            if (findList.Count == 0)
            {
                AndroidMemory model = new AndroidMemory();
                model.Oid = oid;
                model.Mac = mac;
                model.ClassId = classid;
                model.Name = name;
                model.CheckTime = DateTime.Now;
                AndroidGlobal.MemoryList.Add(model);
            }
            else
            {
                foreach (AndroidMemory model in findList)
                {
                    model.Oid = oid;
                    model.Mac = mac;
                    model.ClassId = classid;
                    model.Name = name;
                    model.CheckTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// 查找实体
        /// </summary>
        public AndroidMemory FindMemory(string mac)
        {
            // Refreshing CheckTime here means every lookup through this method counts as activity
            // for the device. Returns null for an unknown Mac without adding an entry.
            AndroidMemory finded = AndroidGlobal.MemoryList.Find(e => e.Mac == mac);
            if (finded == null)
            {
                return null;
            }
            else
            {
                finded.CheckTime = DateTime.Now;
                return finded;
            }
        }

        /// <summary>
        /// 获取课堂截屏
        /// </summary>
        public byte[] GetClassImage(int classid)
        {
            // Returns the stored array itself. Null means no screen was inserted for the class or
            // CloseClassScreen removed it.
            AndroidClassScreen finded = AndroidGlobal.ClassScreenList.Find(e => e.Class == classid);
            if (finded != null)
            {
                return finded.Image;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Android获得课堂问题
        /// </summary>
        public Question GetQuestion(int classId)
        {
            // Null means no question is open for the class: none was sent, or CloseQuestion
            // removed it.
            AndroidClassAnswer finded = AndroidGlobal.ClassAnswerList.Find(e => e.Class == classId);
            if (finded == null)
            {
                return null;
            }
            else
            {
                return finded.Question;
            }
        }

        /// <summary>
        /// Clears praise for one device. Returns true even when the Mac is not registered.
        /// </summary>
        public bool ClosePraise(string mac)
        {
            AndroidMemory finded =AndroidGlobal.MemoryList.Find(e => e.Mac == mac);
            if (finded != null)
            {
                finded.IsPraise = false;
                finded.PariseTxt = String.Empty;
            }
            return true;
        }


        /// <summary>
        /// Returns false when the class has no open question. Otherwise the answer is saved as a
        /// Resource first and appended to AnswerList only if that insert succeeds, so GetAnswer
        /// lists saved answers only. The device's IsAnswer flag stays set; CloseAnswer lowers it.
        /// </summary>
        public bool AddAnswer(int classId,ClassAnswer answer)
        {
            AndroidClassAnswer finded = AndroidGlobal.ClassAnswerList.Find(e => e.Class == classId);
            if (finded == null)
            {
                return false;
            }
            else
            { 
                Resource res = new Resource();
                res.Classwork = new Classwork() { Id=answer.ClassWorkId};
                res.Studend = new Studend() { Id =answer.StudentId};
                // Example: Type "SELECT" with Answer "B" saves Answer = "B". Type "JUDGMENT" with
                // Answer "对" saves Judge = true and no Answer text.
                if (finded.Question.Type == "SELECT")
                {
                    res.Answer = answer.Answer;
                }
                if (finded.Question.Type == "JUDGMENT")
                {
                    res.Judge = answer.Answer == "对";
                }

                // The database write comes before the in-memory add, so a failed insert leaves
                // AnswerList unchanged.
                bool added = new ResourceDAL().AddResource(res);
                if (added)
                {
                    finded.AnswerList.Add(answer);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// PC端关掉问答
        /// </summary>
        public bool CloseAnswer(string mac)
        {
            // Lowers IsAnswer only for this device. The class question record stays until
            // CloseQuestion removes it.
            AndroidMemory finded = AndroidGlobal.MemoryList.Find(e => e.Mac == mac);
            if (finded == null)
            {
                return false;
            }
            else
            {
                finded.IsAnswer = false;
                return true;
            }
        }

        /// <summary>
        /// Android获得课堂作业
        /// </summary>
        public Classwork AndroidGetClassWork(int classId)
        {
            // Returns the entity loaded in SendClassWork. Null once CloseClassWork has removed it
            // or when none was sent.
            AndroidClassWork finded = AndroidGlobal.ClassWorkList.Find(e => e.Class == classId);
            if (finded == null)
            {
                return null;
            }
            else
            {
                return finded.Work;
            }
        }

        /// <summary>
        /// Android作业完成
        /// </summary>
        public bool AndroidCloseClassWork(string mac, int workId, int stuId, string imagepath,string imageBase64)
        {
            // Only the Mac has to be registered. workId and stuId come from the caller, not from
            // the device entry or the class's open classwork.
            AndroidMemory anfinded = AndroidGlobal.MemoryList.Find(e => e.Mac == mac);
            if (anfinded == null)
            {
                return false;
            }
            else
            {
                Resource res = new Resource();
                res.Classwork = new Classwork() { Id = workId };
                res.Studend = new Studend() { Id = stuId };
                res.ResourcePath = imagepath;
                res.ResourceBase64 = imageBase64;
                // This device's IsClasswork is lowered only after the Resource row is saved. The
                // class's ClassWorkList entry stays in place.
                bool added = new ResourceDAL().AddResource(res);
                if (added)
                {
                    anfinded.IsClasswork = false;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 锁定或解锁课堂内指定机器
        /// </summary>
        public bool LockOrUnLockClass(int classId, List<string> macList, bool lockdevice)
        {
            // Only devices already registered with classId are touched. Macs in macList from
            // another class or not registered are ignored, and the result is true either way.
            List<AndroidMemory> findList = AndroidGlobal.MemoryList.FindAll(e => e.ClassId == classId);
            foreach (AndroidMemory model in findList)
            {
                // Example: macList ["A","B"] with class devices A and C sets A.IsLocked =
                // lockdevice and leaves C unchanged.
                string mac = macList.Find(e => e == model.Mac);
                if (!string.IsNullOrEmpty(mac))
                {
                    model.IsLocked = lockdevice;
                }
            }
            return true;
        }

        /// <summary>
        /// IsQuickAnswer is lowered before the round is looked up, so it is cleared even when no
        /// round exists and the method returns false. The first device to reach this after
        /// SendQuickAnswer ends up at index 0.
        /// </summary>
        public bool AndroidGetQuickAnswer(string mac)
        {
            AndroidMemory finded = AndroidGlobal.MemoryList.Find(e => e.Mac == mac);
            if (finded == null)
            {
                return false;
            }
            else
            {
                finded.IsQuickAnswer = false;
                AndroidClassQuickAnswer quickAnswer = AndroidGlobal.ClassQuickAnswerList.Find(e => e.Class == finded.ClassId);
                if (quickAnswer == null)
                {
                    return false;
                }
                else
                {
                    quickAnswer.StudentList.Add(finded.Name);
                    return true;
                }
            }
        }

        /// <summary>
        /// Stores the device's stream url and marks its video open. Returns false only for an
        /// unknown Mac.
        /// </summary>
        public bool AndroidOpenVideo(string mac, string url)
        {
            AndroidMemory finded = AndroidGlobal.MemoryList.Find(e => e.Mac == mac);
            if (finded == null)
            {
                return false;
            }
            else
            {
                finded.IsOpenVideo = true;
                finded.RtspUrl = url;
                return true;
            }
        }

        #region 被调用方法列表

        /// <summary>
        /// 插入课堂截屏
        /// </summary>
        public bool InsertClassScreen(int classId, Byte[] image)
        {
            // Upserts the class screen, so at most one image per class is ever kept.
            AndroidClassScreen finded = AndroidGlobal.ClassScreenList.Find(e => e.Class == classId);
            if (finded == null)
            {
                AndroidClassScreen model = new AndroidClassScreen();
                model.Class = classId;
                model.Image = image;
                AndroidGlobal.ClassScreenList.Add(model);
            }
            else
            {
                finded.Image = image;
            }
            // Only devices registered at this moment get IsWhitScreen. A device registering later
            // is not flagged by the constructor.
            List<AndroidMemory> findList = AndroidGlobal.MemoryList.FindAll(e => e.ClassId == classId);
            foreach (AndroidMemory model in findList) {
                model.IsWhitScreen = true;
            }
            return true;
        }

        /// <summary>
        /// 关闭课堂截屏
        /// </summary>
        public bool CloseClassScreen(int classId)
        {
            // Returns true whether or not a screen existed. The flag reset runs in both cases.
            AndroidClassScreen finded = AndroidGlobal.ClassScreenList.Find(e => e.Class == classId);
            if (finded != null)
            {
                AndroidGlobal.ClassScreenList.Remove(finded);
            }
            List<AndroidMemory> findList = AndroidGlobal.MemoryList.FindAll(e => e.ClassId == classId);
            foreach (AndroidMemory model in findList)
            {
                model.IsWhitScreen = false;
            }
            return true;
        }

        /// <summary>
        /// pc端插入表扬
        /// </summary>
        public bool AddPraise(List<string> macList)
        {
            // The praise text is the device's own Name. Unknown Macs are skipped without affecting
            // the others or the result.
            foreach (string item in macList)
            {
                AndroidMemory finded = AndroidGlobal.MemoryList.Find(e => e.Mac == item);
                if (finded != null)
                {
                    finded.IsPraise = true;
                    finded.PariseTxt = finded.Name;
                }
            }
            return true;
        }

        /// <summary>
        /// 课堂问答 
        /// </summary>
        public bool AddQuestion(int classId, Question question)
        {
            // Upserts the class question. A new record starts with an empty AnswerList, and an
            // existing one gets a fresh list too.
            AndroidClassAnswer finded = AndroidGlobal.ClassAnswerList.Find(e => e.Class == classId);
            if (finded == null)
            {
                AndroidClassAnswer model = new AndroidClassAnswer();
                model.Class = classId;
                model.Question = question;
                model.AnswerList = new List<ClassAnswer>();
                AndroidGlobal.ClassAnswerList.Add(model);
            }
            else
            {
                finded.Question = question;
                finded.AnswerList = new List<ClassAnswer>(); //还原为空的列表，不然之前有数据的话，pc端会提示
            }
            // Every registered device in the class gets IsAnswer, including devices whose flag
            // CloseAnswer lowered for an earlier question.
            List<AndroidMemory> findList = AndroidGlobal.MemoryList.FindAll(e => e.ClassId == classId);
            foreach (AndroidMemory model in findList)
            {
                model.IsAnswer = true;
            }
            return true;
        }

        /// <summary>
        /// pc端关掉问答
        /// </summary>
        public bool CloseQuestion(int classId)
        {
            // A missing record is not treated as an error: the flag reset below still runs and the
            // method returns true.
            AndroidClassAnswer finded = AndroidGlobal.ClassAnswerList.Find(e => e.Class == classId);
            if (finded == null)
            {
            }
            else
            {
                AndroidGlobal.ClassAnswerList.Remove(finded);
            }
            List<AndroidMemory> findList = AndroidGlobal.MemoryList.FindAll(e => e.ClassId == classId);
            foreach (AndroidMemory model in findList)
            {
                model.IsAnswer = false;
            }
            return true;
        }

        /// <summary>
        /// pc端获得课堂问答
        /// </summary>
        public List<ClassAnswer> GetAnswer(int classId)
        {
            // Returns the stored list object itself, so answers added later show up in the
            // caller's reference until AddQuestion swaps in a new list. An unknown class gets a
            // new empty list.
            AndroidClassAnswer finded = AndroidGlobal.ClassAnswerList.Find(e => e.Class == classId);
            if (finded == null)
            {
                return new List<ClassAnswer>();
            }
            else
            {
                return finded.AnswerList;
            }
        }

        /// <summary>
        /// pc端发布作业
        /// </summary>
        public bool SendClassWork(int classId, Classwork classwork)
        {
            // The current entry is looked up before the database write so it can be swapped out if
            // the new work loads.
            AndroidClassWork finded = AndroidGlobal.ClassWorkList.Find(e => e.Class == classId);
            ClassworkDAL dal = new ClassworkDAL();
            // Overwrites any CreateTime the caller set.
            classwork.CreateTime = DateTime.Now;
            bool added = dal.Add(classwork);
            if (added)
            {
                // Reloads the row by classwork.Id, and Work holds that loaded copy. The in-memory
                // entry changes only when both Add and the reload succeed.
                List<Classwork> classworkList = dal.GetBySQL("Id = @Id", classwork.Id);
                if (classworkList.Count > 0)
                {
                    // List.Remove on a null reference returns false without throwing, so a class's
                    // first work goes through the same path.
                    AndroidGlobal.ClassWorkList.Remove(finded); //新作业替换课堂上仍开着的作业
                    AndroidClassWork model = new AndroidClassWork();
                    model.Class = classId;
                    model.Work = classworkList[0];
                    AndroidGlobal.ClassWorkList.Add(model);
                }
            }
            // Runs whatever the database result was, and the method returns true in every case.
            List<AndroidMemory> findList = AndroidGlobal.MemoryList.FindAll(e => e.ClassId == classId);
            foreach (AndroidMemory model in findList)
            {
                model.IsClasswork = true;
            }
            return true;
        }

        /// <summary>
        /// PC端关闭作业
        /// </summary>
        public bool CloseClassWork(int classId)
        {
            // Returns false when the class has no open work. EndTime is set on the in-memory
            // entity before Update, so a failed update still leaves that EndTime on the entry,
            // which stays in the list with the device flags unchanged.
            AndroidClassWork finded = AndroidGlobal.ClassWorkList.Find(e => e.Class == classId);
            if (finded != null)
            {
                finded.Work.EndTime = DateTime.Now;
                bool updated = new ClassworkDAL().Update(finded.Work);
                if (updated)
                {
                    AndroidGlobal.ClassWorkList.Remove(finded);
                    List<AndroidMemory> findList = AndroidGlobal.MemoryList.FindAll(e => e.ClassId == classId);
                    foreach (AndroidMemory model in findList)
                    {
                        model.IsClasswork = false;
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 发布快速抢答
        /// </summary>
        public bool SendQuickAnswer(int classId)
        {
            // Raises IsQuickAnswer for the class and starts an empty StudentList, dropping names
            // from any earlier round.
            List<AndroidMemory> findList = AndroidGlobal.MemoryList.FindAll(e => e.ClassId == classId);
            foreach (AndroidMemory model in findList)
            {
                model.IsQuickAnswer = true;
            }
            AndroidClassQuickAnswer quickAnswer = AndroidGlobal.ClassQuickAnswerList.Find(e => e.Class == classId);
            if (quickAnswer == null)
            {
                AndroidClassQuickAnswer model = new AndroidClassQuickAnswer();
                model.Class = classId;
                model.StudentList = new List<string>();
                AndroidGlobal.ClassQuickAnswerList.Add(model);
            }
            else
            {
                quickAnswer.StudentList = new List<string>();
            }
            return true;
        }

        /// <summary>
        /// 获取快速抢答结果
        /// </summary>
        public string GetQuickAnswer(int classId)
        {
            // Returns the first responder's name. An empty string means either that no round
            // exists or that nobody has answered yet.
            AndroidClassQuickAnswer finded = AndroidGlobal.ClassQuickAnswerList.Find(e => e.Class == classId);
            if (finded == null)
            {
                return String.Empty;
            }
            else
            {
                if (finded.StudentList.Count > 0)
                {
                    return finded.StudentList[0];
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 打开
        /// </summary>
        public bool OpenVideo(string mac)
        {
            // Sets only HasOpenVideo. RtspUrl keeps whatever AndroidOpenVideo stored.
            AndroidMemory finded = AndroidGlobal.MemoryList.Find(e => e.Mac == mac);
            if (finded == null)
            {
                return false;
            }
            else
            {
                finded.HasOpenVideo = true;
                return true;
            }
        }

        /// <summary>
        /// 关闭地址
        /// </summary>
        public bool CloseVideo(string mac)
        {
            // Resets all three video fields for one device, regardless of which of them were set.
            AndroidMemory finded = AndroidGlobal.MemoryList.Find(e => e.Mac == mac);
            if (finded == null)
            {
                return false;
            }
            else
            {
                finded.RtspUrl = String.Empty;
                finded.HasOpenVideo = false;
                finded.IsOpenVideo = false;
                return true;
            }
        }

        /// <summary>
        /// Every other device in the sender's class gets IsBroadcast and the url. Example: with A,
        /// B and C in class 5 and A broadcasting, B and C are flagged and A is not.
        /// </summary>
        public bool OpenBroadcastVideo(string mac, string url)
        {
            AndroidMemory finded = AndroidGlobal.MemoryList.Find(e => e.Mac == mac);
            if (finded == null)
            {
                return false;
            }
            else
            {
                foreach (AndroidMemory model in AndroidGlobal.MemoryList)
                {
                    // The sender is skipped by Mac, so any duplicate entry under the sender's Mac
                    // is skipped as well.
                    if (model.Mac == finded.Mac)
                    {
                        continue;
                    }
                    else
                    {
                        if (model.ClassId == finded.ClassId)
                        {
                            model.IsBroadcast = true;
                            model.RtspBroadcastUrl = url;
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// FindAll returns an empty list rather than null, so false means only that no device is
        /// registered with the class.
        /// </summary>
        public bool CloseBroadcastVideo(int classid)
        {
            List<AndroidMemory> findList = AndroidGlobal.MemoryList.FindAll(e => e.ClassId == classid);
            if (findList == null || findList.Count == 0)
            {
                return false;
            }
            else
            {
                foreach (AndroidMemory model in findList)
                {
                    model.IsBroadcast = false;
                    model.RtspBroadcastUrl = string.Empty;
                }
                return true;
            }
        }

        /// <summary>
        /// 点击视频图标
        /// </summary>
        public bool OpenClassVideo(int classid)
        {
            // Returns false when the class has no registered devices. Otherwise it flags every
            // device in the class, whatever its earlier state.
            List<AndroidMemory> findList = AndroidGlobal.MemoryList.FindAll(e => e.ClassId == classid);
            if (findList == null || findList.Count == 0)
            {
                return false;
            }
            else
            {
                foreach (AndroidMemory model in findList)
                {
                    model.IsGetClassVideo = true;
                }
                return true;
            }
        }

        /// <summary>
        /// 关闭所有视频弹窗
        /// </summary>
        public bool CloseClassVideo(int classid)
        {
            // Mirrors OpenClassVideo: lowers the flag for the whole class and returns false only
            // when the class has no registered devices.
            List<AndroidMemory> findList = AndroidGlobal.MemoryList.FindAll(e => e.ClassId == classid);
            if (findList == null || findList.Count == 0)
            {
                return false;
            }
            else
            {
                foreach (AndroidMemory model in findList)
                {
                    model.IsGetClassVideo = false;
                }
                return true;
            }
        }

        #endregion
    }
}

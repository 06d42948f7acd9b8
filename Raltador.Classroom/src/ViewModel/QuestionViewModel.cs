/*
 * Drives a classroom quiz screen where the teacher picks a choice or true/false question.
 * PraiseCommand records the question on the server as a classwork with an uploaded image, then
 * sends the question itself. A background loop then polls for answers once a second: each pass
 * refreshes AnswerData and AlertCount, ticks the Min/Sec elapsed counter, and marks matching
 * students in StudentData as answered through CheckStudent. StudentData wraps the same student
 * objects held in Global.StudentList, so Selected flags changed here are seen wherever that list
 * is used. ExitCommand cancels the polling token and tells the server to close the question.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    class QuestionViewModel : MvvmNotify
    {
        #region 绑定属性
        private Visibility _isChoose;

        public Visibility IsChoose
        {
            get { return _isChoose; }
            set
            {
                _isChoose = value;
                this.RaisePropertyChanged("IsChoose");
            }
        }
        private Visibility _isJudge;

        public Visibility IsJudge
        {
            get { return _isJudge; }
            set
            {
                _isJudge = value;
                this.RaisePropertyChanged("IsJudge");
            }
        }
        private bool _isSelect;

        /// <summary>
        /// Switching between choice and judgment mode keeps exactly one of IsChoose and IsJudge
        /// visible; for example, false shows the true/false panel and collapses the option panel.
        /// </summary>
        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                _isSelect = value;
                if (value)
                {
                    IsChoose = Visibility.Visible;
                    IsJudge = Visibility.Collapsed;
                }
                else
                {
                    IsChoose = Visibility.Collapsed;
                    IsJudge = Visibility.Visible;
                }
                this.RaisePropertyChanged("IsSelect");
            }
        }

        private ClassQuestion _question;

        public ClassQuestion Question
        {
            get { return _question; }
            set
            {
                _question = value;
                this.RaisePropertyChanged("Question");
            }
        }
        private ObservableCollection<ClassAnswer> _answerData;

        public ObservableCollection<ClassAnswer> AnswerData
        {
            get { return _answerData; }
            set
            {
                _answerData = value;
                this.RaisePropertyChanged("AnswerData");
            }
        }
        private ObservableCollection<Studend> _studentData;

        public ObservableCollection<Studend> StudentData
        {
            get { return _studentData; }
            set
            {
                _studentData = value;
                this.RaisePropertyChanged("StudentData");
            }
        }
        private int _alertCount;

        public int AlertCount
        {
            get { return _alertCount; }
            set
            {
                _alertCount = value;
                this.RaisePropertyChanged("AlertCount");
            }
        }
        private int _min;

        public int Min
        {
            get { return _min; }
            set
            {
                _min = value;
                this.RaisePropertyChanged("Min");
            }
        }
        private int _sec;

        public int Sec
        {
            get { return _sec; }
            set
            {
                _sec = value;
                this.RaisePropertyChanged("Sec");
            }
        }
        /// <summary>
        /// TrueA to TrueD mark which of the four options are correct for a choice question;
        /// PraiseCommand joins the ones that are set into a comma-separated string.
        /// </summary>
        private bool _trueA;

        public bool TrueA
        {
            get { return _trueA; }
            set
            {
                _trueA = value;
                this.RaisePropertyChanged("TrueA");
            }
        }
        private bool _trueB;

        public bool TrueB
        {
            get { return _trueB; }
            set
            {
                _trueB = value;
                this.RaisePropertyChanged("TrueB");
            }
        }
        private bool _trueC;

        public bool TrueC
        {
            get { return _trueC; }
            set
            {
                _trueC = value;
                this.RaisePropertyChanged("TrueC");
            }
        }
        private bool _trueD;

        public bool TrueD
        {
            get { return _trueD; }
            set
            {
                _trueD = value;
                this.RaisePropertyChanged("TrueD");
            }
        }
        /// <summary>
        /// Correct answer for a judgment question, copied into the classwork's JudgmentTrue.
        /// </summary>
        private bool _isJudgeTrue;

        public bool IsJudgeTrue
        {
            get { return _isJudgeTrue; }
            set
            {
                _isJudgeTrue = value;
                this.RaisePropertyChanged("IsJudgeTrue");
            }
        }
        #endregion

        #region 命令绑定

        /// <summary>
        /// 定时器对象
        /// </summary>
        public CancellationTokenSource token = null;

        public QuestionViewModel()
        {
            AlertCount = 0;
            Min = 0;
            Sec = 0;
            // Setting the property rather than the field also runs the visibility switch, so the
            // view starts in choice mode.
            IsSelect = true;
            Question = new ClassQuestion();
            InitCommand = new MvvmCommand(ExeInitCommand);
            PraiseCommand = new MvvmCommand(ExePraiseCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
            StatisticsCommand = new MvvmCommand(ExeStatisticsCommand);
        }

        public MvvmCommand InitCommand { get; private set; }

        /// <summary>
        /// Runs on a worker task: it clears every student's Selected flag in the shared list, then
        /// publishes a new collection over the same student objects as StudentData, which
        /// CheckStudent needs before answers are polled.
        /// </summary>
        private async void ExeInitCommand()
        {
            await Task.Factory.StartNew(() =>
            {
                foreach (var item in Global.StudentList)
                {
                    item.Selected = false;
                }
                StudentData = new ObservableCollection<Studend>(Global.StudentList);

            });
        }

        public MvvmCommand PraiseCommand { get; private set; }

        /// <summary>
        /// Resets the elapsed counter, then creates the classwork first so the server returns its
        /// Id, which the question must carry as ClassWorkId before it is sent; answer polling
        /// starts only if that send succeeds.
        /// </summary>
        private void ExePraiseCommand()
        {
            Min = 0;
            Sec = 0;

            //插入一条作业信息
            Classwork work = new Classwork();
            work.Class = new Class() { Id = Global.ClassId };
            work.CreateUser = Global.Operator.User.OriginalId;
            if (IsSelect)
            {
                Question.Type = "SELECT";
                // The work name is the operator's name, a 14-digit yyyyMMddHHmmss timestamp in
                // brackets, and the question-kind suffix.
                work.Name = Global.Operator.Userinfo.Name + " 【" + DateTime.Now.ToString("yyyyMMddHHmmss") + "】 - 选择题";
                work.QuestionType = "Choose";
                work.MultipleChoice = Question.IsMultiple;
                // Builds the correct-option string in A to D order; for example, TrueA and TrueC
                // give "A,C,", which is cut to "A,C", while no marked option leaves an empty
                // string.
                string trueStr = string.Empty;
                if (TrueA)
                {
                    trueStr += "A,";
                }
                if (TrueB)
                {
                    trueStr += "B,";
                }
                if (TrueC)
                {
                    trueStr += "C,";
                }
                if (TrueD)
                {
                    trueStr += "D,";
                }
                if (!string.IsNullOrEmpty(trueStr))
                {
                    trueStr = trueStr.Substring(0, trueStr.Length - 1);
                }
                work.ChooseTrue = trueStr;
            }
            else
            {
                Question.Type = "JUDGMENT";
                work.Name = Global.Operator.Userinfo.Name + " 【" + DateTime.Now.ToString("yyyyMMddHHmmss") + "】 - 判断题";
                work.QuestionType = "Judge";
                work.JudgmentTrue = IsJudgeTrue;
            }
            // The next lines read upload.png from the application base directory right after this
            // call, so the file must be in place by then; its thumbnail goes into the classwork as
            // Base64.
            TeachView.View.UploadImage_Click(null, null);
            var path = AppDomain.CurrentDomain.BaseDirectory + "\\upload.png";
            byte[] thumbnail = ImageUtil.GetThumbnail(path, 1);
            work.ImagePath = path;
            work.ImageBase64 = System.Convert.ToBase64String(thumbnail);
            work.Type = "CLASSROOM";
            // The returned classwork supplies the Id that links the question to this record.
            Classwork cw = HttpUtil.Post<Classwork>("biz/addclassworkandreturn", work);
            Question.ClassWorkId = cw.Id;
            //发送问题数据
            bool sent = HttpUtil.Post<bool>("biz/addquestion", Global.ClassId, Question);
            if (sent)
            {
                // The token doubles as a flag that the polling loop is already running, so later
                // questions sent from the same screen reuse that one loop instead of starting
                // another.
                if (token == null)
                {
                    token = new CancellationTokenSource();
                    Task.Factory.StartNew(() =>
                    {
                        // Cancellation is checked only at the top of each pass, so after
                        // ExitCommand the loop can still finish one poll and up to one second of
                        // sleep.
                        while (!token.IsCancellationRequested)
                        {
                            //初始化参数
                            List<ClassAnswer> list = HttpUtil.Post<List<ClassAnswer>>("biz/getanswer",Global.ClassId);
                            CheckStudent(list);
                            AnswerData = new ObservableCollection<ClassAnswer>(list);
                            AlertCount = AnswerData.Count;
                            //start
                            if (Sec < 60)
                            {
                                Sec++;
                            }
                            if (Sec >= 60)
                            {
                                Sec = 0;
                                Min++;
                            }
                            Thread.Sleep(1000);
                        }
                    }, token.Token);
                }
                // Clears answers left from the previous question so the count and statistics start
                // empty; the loop replaces the collection again on its next poll.
                if (AnswerData != null)
                {
                    AnswerData = new ObservableCollection<ClassAnswer>();
                }
                //继续选择下一个题目的答题学生
                foreach (var item in Global.StudentList)
                {
                    item.Selected = false;
                }
                StudentData = new ObservableCollection<Studend>(Global.StudentList);
                MessageBox.Show("已发送问题.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            
        }

        //检查学生是否已经答题,并把状态改为true
        private void CheckStudent(List<ClassAnswer> list)
        {
            // Marks answered students by name: every student whose Name equals any answer's Name
            // gets Selected, so duplicate names are all marked. Flags are only set here, never
            // cleared, and StudentData must already be non-null.
            foreach (var item in list)
            {
                foreach (var stu in StudentData)
                {
                    if (item.Name != stu.Name)
                    {
                        continue;
                    }
                    stu.Selected = true;
                }
            }
        }

        public MvvmCommand ExitCommand { get; private set; }

        /// <summary>
        /// Cancels polling if it was started, posts closescreen and closequestion for the current
        /// class, and clears Global.IsOpenServerImage before closing the Alert window that hosts
        /// QuestionView through its Tag.
        /// </summary>
        private void ExeExitCommand()
        {
            //退出时关闭定时器
            if (token != null)
            {
                token.Cancel();
            }
            HttpUtil.Post<bool>("biz/closescreen", Global.ClassId);
            Global.IsOpenServerImage = false;
            HttpUtil.Post<bool>("biz/closequestion", Global.ClassId);
            ((Alert)QuestionView.View.Tag).Close();
        }

        public MvvmCommand StatisticsCommand { get; private set; }

        /// <summary>
        /// Does nothing until at least one answer has arrived; the dialog receives the current
        /// question and a list copied from AnswerData, so later polls do not change what it shows.
        /// </summary>
        private void ExeStatisticsCommand()
        {
            //统计
            if (AnswerData == null || AnswerData.Count == 0)
            {
                return;
            }
            Alert win = new Alert(new QuestionStatisticsView(Question, AnswerData.ToList()));
            win.ShowDialog();
        }
        #endregion
    }

    /// <summary>
    /// 基本类
    /// </summary>
    public class ClassQuestion : MvvmNotify
    {
        /// <summary>
        /// Id of the classwork created by PraiseCommand, filled in before the question is posted.
        /// </summary>
        public int ClassWorkId { get; set; }

        private string _type;

        /// <summary>
        /// Set to "SELECT" or "JUDGMENT" by PraiseCommand according to the current mode.
        /// </summary>
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                this.RaisePropertyChanged("Type");
            }
        }
        private bool _isMultiple;
        /// <summary>
        /// 是否是多选题
        /// </summary>
        public bool IsMultiple
        {
            get { return _isMultiple; }
            set
            {
                _isMultiple = value;
                this.RaisePropertyChanged("IsMultiple");
            }
        }
    }

    /// <summary>
    /// One polled answer; Name is what CheckStudent matches against student names.
    /// </summary>
    public class ClassAnswer : MvvmNotify
    {
        private string _mac;
        public string Mac
        {
            get { return _mac; }
            set
            {
                _mac = value;
                this.RaisePropertyChanged("Mac");
            }
        }
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }
        private string _answer;
        public string Answer
        {
            get { return _answer; }
            set
            {
                _answer = value;
                this.RaisePropertyChanged("Answer");
            }
        }
    }
}

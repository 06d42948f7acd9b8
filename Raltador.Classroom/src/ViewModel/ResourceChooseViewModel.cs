/*
 * Grades submitted answers for one question, built from either a Questionsend or a Classwork.
 * InitCommand loads that item's resources from the server, marks each one right or wrong against
 * the correct answer, and sorts them by the initials of the student's name. SubmitCommand then
 * stamps each resource with the edit time and points, and posts the whole list back. When a send
 * is present it takes priority over the work.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using PinYinLib;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;
using Resource = Raltador.Classroom.Model.Db.Resource;
using Raltador.Classroom.View;

namespace Raltador.Classroom.ViewModel
{
    class ResourceChooseViewModel : MvvmNotify
    {
        #region 绑定属性

        /// <summary>
        /// 发布的信息
        /// </summary>
        public Questionsend Send
        {
            get { return _send; }
            set
            {
                _send = value;
                RaisePropertyChanged("Send");
            }
        }

        private Questionsend _send;

        /// <summary>
        /// Set by the Classwork constructor; InitCommand falls back to it only when no send was
        /// given.
        /// </summary>
        public Classwork _work { get; set; }
        private string _trueAnswer;
        /// <summary>
        /// 某班级问题正确答案
        /// </summary>
        public string TrueAnswer
        {
            get { return _trueAnswer; }
            set
            {
                _trueAnswer = value;
                RaisePropertyChanged("TrueAnswer");
            }
        }
        private ObservableCollection<Resource> _resourceData;

        public ObservableCollection<Resource> ResourceData
        {
            get { return _resourceData; }
            set
            {
                _resourceData = value;
                RaisePropertyChanged("ResourceData");
            }
        }
        #endregion

        #region 命令绑定

        /// <summary>
        /// Each constructor sets only one source and leaves the other null, which is how
        /// InitCommand picks its branch.
        /// </summary>
        public ResourceChooseViewModel(Questionsend send)
        {
            Send = send;
            InitCommand = new MvvmCommand(ExeInitCommand);
            SubmitCommand = new MvvmCommand(ExeSubmitCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
        }
        public ResourceChooseViewModel(Classwork work)
        {
            _work = work;
            InitCommand = new MvvmCommand(ExeInitCommand);
            SubmitCommand = new MvvmCommand(ExeSubmitCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
        }
        /// <summary>
        /// 初始化赋值
        /// </summary>
        public MvvmCommand InitCommand { get; private set; }

        private async void ExeInitCommand()
        {

            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                if (_send != null)
                {
                    List<Resource> list = new List<Resource>();
                    //首先获取图片
                    list = HttpUtil.Post<List<Resource>>("db/getresourcbysql", string.Format("t_db_resource.Classwork = '{0}' And t_db_resource.QuestionSend = '{1}' Order By t_db_resource.Id", Send.Classwork.Id, Send.Id));
                    // Choice answers compare as exact strings, so a stored "A,C" matches only
                    // "A,C", not "C,A" or "A, C".
                    if (Send.Type == "选择题")
                    {
                        TrueAnswer = Send.ChooseTrue;
                        foreach (var item in list)
                        {
                            // A student with an empty name is relabelled "NONE" and gets no
                            // Pinyin; other named students get their name initials as the sort
                            // key.
                            if (item.Studend != null && string.IsNullOrEmpty(item.Studend.Name))
                            {
                                item.Studend.Name = "NONE";
                            }
                            else if (item.Studend != null)
                            {
                                item.Pinyin = PinYinLib.Pinyin.GetInitials(item.Studend.Name);
                            }
                            if (item.Answer == TrueAnswer)
                            {
                                item.Status = true;
                            }
                            else
                            {
                                item.Status = false;
                            }
                        }
                    }

                    if (Send.Type == "判断题")
                    {
                        // Judgment results are stored as a bool, so each item's Answer is
                        // rewritten to 对 or 错 before it is compared with the correct value in the
                        // same form.
                        TrueAnswer = Send.JudgmentTrue ? "对" : "错";
                        foreach (var item in list)
                        {
                            if (item.Studend != null && string.IsNullOrEmpty(item.Studend.Name))
                            {
                                item.Studend.Name = "NONE";
                            }
                            else if (item.Studend != null)
                            {
                                item.Pinyin = PinYinLib.Pinyin.GetInitials(item.Studend.Name);
                            }
                            item.Answer = item.Judge ? "对" : "错";
                            if (item.Answer == TrueAnswer)
                            {
                                item.Status = true;
                            }
                            else
                            {
                                item.Status = false;
                            }
                        }
                    }
                    // string.Compare sorts a null Pinyin before any text, so resources without a
                    // computed key come first; List.Sort is not stable, so their order among
                    // themselves is not kept.
                    if (list != null) list.Sort((x, y) => string.Compare(x.Pinyin, y.Pinyin));
                    // ResourceData is replaced with a new collection so bound views receive the
                    // graded, sorted list as a whole.
                    ResourceData = new ObservableCollection<Resource>(list);
                }
                else if (_work != null)
                {
                    List<Resource> list = new List<Resource>();
                    // Grades the same way as the send branch but matches every resource of the
                    // classwork, and the question kind comes from QuestionType "Choose" or
                    // "Judge".
                    list = HttpUtil.Post<List<Resource>>("db/getresourcbysql", string.Format("t_db_resource.Classwork = '{0}' Order By t_db_resource.Id", _work.Id));
                    if (_work.QuestionType == "Choose")
                    {
                        TrueAnswer = _work.ChooseTrue;
                        foreach (var item in list)
                        {
                            if (item.Studend != null && string.IsNullOrEmpty(item.Studend.Name))
                            {
                                item.Studend.Name = "NONE";
                            }
                            else if (item.Studend != null)
                            {
                                item.Pinyin = PinYinLib.Pinyin.GetInitials(item.Studend.Name);
                            }
                            if (item.Answer == TrueAnswer)
                            {
                                item.Status = true;
                            }
                            else
                            {
                                item.Status = false;
                            }
                        }
                    }
                    if (_work.QuestionType == "Judge")
                    {
                        TrueAnswer = _work.JudgmentTrue ? "对" : "错";
                        foreach (var item in list)
                        {
                            if (item.Studend != null && string.IsNullOrEmpty(item.Studend.Name))
                            {
                                item.Studend.Name = "NONE";
                            }
                            else if (item.Studend != null)
                            {
                                item.Pinyin = PinYinLib.Pinyin.GetInitials(item.Studend.Name);
                            }
                            item.Answer = item.Judge ? "对" : "错";
                            if (item.Answer == TrueAnswer)
                            {
                                item.Status = true;
                            }
                            else
                            {
                                item.Status = false;
                            }
                        }
                    }

                    if (list != null) list.Sort((x, y) => string.Compare(x.Pinyin, y.Pinyin));
                    ResourceData = new ObservableCollection<Resource>(list);
                }
                
            });
        }
        /// <summary>
        /// 提交
        /// </summary>
        public MvvmCommand SubmitCommand { get; private set; }

        /// <summary>
        /// Every resource gets the current time; correct ones receive Send's Point value and wrong
        /// ones zero. The whole list is then posted in one call, and the server's bool decides
        /// which message appears.
        /// </summary>
        private void ExeSubmitCommand()
        {
            foreach (var item in ResourceData)
            {
                item.EditTime = DateTime.Now;
                if (item.Status)
                {
                    item.GetPoint = Send.Point;
                }
                else
                {
                    item.GetPoint = 0;
                }
            }
            bool result = HttpUtil.Post<bool>("db/updateresourcelistnoimage", ResourceData.ToList());
            if (result)
            {
                MessageBox.Show("批阅成功.", "系统提示", MessageBoxButton.OK, MessageBoxImage.None);
            }
            else
            {
                MessageBox.Show("批阅失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// 退出
        /// </summary>
        public MvvmCommand ExitCommand { get; private set; }

        /// <summary>
        /// Closes the Alert window that hosts ResourceChooseView, found through the view's Tag.
        /// </summary>
        private void ExeExitCommand()
        {
            ((Controls.Alert)ResourceChooseView.View.Tag).Close();
        }
        #endregion
    }

}

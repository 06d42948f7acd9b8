/*
 * Loads homework statistics for the current class from "biz/workstatistics", keyed by a classwork
 * or by a sent question, with a filter code from "0" to "4". Each load replaces DataList and uses
 * SelectStatus for loading and finished text. The message command fetches with filter "2", joins
 * the returned students' ids and posts one class text-message request. The check command opens a
 * row's resource, and the exit command closes the Alert held in the view's Tag.
 */
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using System.Windows.Controls;
using Raltador.Classroom.Controls;
using Raltador.Classroom.External.SendClassSms;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// View model for the homework statistics dialog. Each constructor sets only one of _classwork
    /// or _questionsend, and every request checks _classwork first.
    /// </summary>
    internal class WorkStatisticsViewModel : MvvmNotify
    {
        /// <summary>
        /// Requests built from this constructor send null in the question-id slot.
        /// </summary>
        public WorkStatisticsViewModel(Classwork classwork)
        {
            _classwork = classwork;

            InitCommand = new MvvmCommand(ExeInitCommand);

            ExitCommand = new MvvmCommand(ExeExitCommand);

            Refresh0Command = new MvvmCommand(ExeRefresh0Command);
            Refresh1Command = new MvvmCommand(ExeRefresh1Command);
            Refresh2Command = new MvvmCommand(ExeRefresh2Command);
            Refresh3Command = new MvvmCommand(ExeRefresh3Command);
            Refresh4Command = new MvvmCommand(ExeRefresh4Command);

            SendMessageCommand = new MvvmCommand(ExeSendMessageCommand);
            CheckCommand = new MvvmCommand<WorkData>(ExeCheckCommand);
        }
        /// <summary>
        /// Requests send the question's Classwork id together with its own id, so Classwork must be
        /// set on the object passed in.
        /// </summary>
        public WorkStatisticsViewModel(Questionsend send)
        {
            _questionsend = send;

            InitCommand = new MvvmCommand(ExeInitCommand);

            ExitCommand = new MvvmCommand(ExeExitCommand);


            Refresh0Command = new MvvmCommand(ExeRefresh0Command);
            Refresh1Command = new MvvmCommand(ExeRefresh1Command);
            Refresh2Command = new MvvmCommand(ExeRefresh2Command);
            Refresh3Command = new MvvmCommand(ExeRefresh3Command);
            Refresh4Command = new MvvmCommand(ExeRefresh4Command);

            SendMessageCommand = new MvvmCommand(ExeSendMessageCommand);
            CheckCommand = new MvvmCommand<WorkData>(ExeCheckCommand);
        }

        /// <summary>
        /// Shows a loading text before each request and a finished text after the list is replaced.
        /// </summary>
        private string _selectStatus;
        public string SelectStatus
        {
            get { return _selectStatus; }
            set 
            {
                _selectStatus = value;
                RaisePropertyChanged("SelectStatus");
            }
        }

        /// <summary>
        /// If both are null, every request is skipped and the list becomes empty.
        /// </summary>
        public Classwork _classwork { get; set; }
        public Questionsend _questionsend { get; set; }

        private ObservableCollection<WorkData> _dataList;
        public ObservableCollection<WorkData> DataList
        {
            get { return _dataList; }
            set 
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
            }
        }

        public MvvmCommand InitCommand { get; private set; }
        /// <summary>
        /// This is the same as filter "0". The request runs on a worker thread, and after the await
        /// the list is assigned back on the calling thread, which keeps the bound collection on the
        /// UI side.
        /// </summary>
        private async void ExeInitCommand()
        {
            SelectStatus = "请稍候,正在加载中...";
            // Starts as an empty list, so DataList ends up empty rather than unchanged when
            // neither source is set.
            var datalist = new List<WorkData>();
            await Task.Factory.StartNew(() =>
            {
                if (_classwork != null)
                {
                    datalist = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _classwork.Id, null, "0");
                }
                else if (_questionsend != null)
                {
                    datalist = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _questionsend.Classwork.Id, _questionsend.Id, "0");
                }
            });

            DataList = new ObservableCollection<WorkData>(datalist);
            SelectStatus = "加载完毕";
        }

        /// <summary>
        /// The five refresh commands differ only in the filter code sent as the last argument: "0"
        /// here, then "1" to "4" below.
        /// </summary>
        public MvvmCommand Refresh0Command { get; private set; }
        private async void ExeRefresh0Command()
        {
            SelectStatus = "请稍候,正在加载中...";
            var datalist = new List<WorkData>();
            await Task.Factory.StartNew(() =>
            {
                if (_classwork != null)
                {
                    datalist = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _classwork.Id, null, "0");
                }
                else if (_questionsend != null)
                {
                    datalist = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _questionsend.Classwork.Id, _questionsend.Id, "0");
                }
            });

            DataList = new ObservableCollection<WorkData>(datalist);
            SelectStatus = "加载完毕";
        }

        /// <summary>
        /// Sends filter "1"; the rest matches the other refresh commands.
        /// </summary>
        public MvvmCommand Refresh1Command { get; private set; }
        private async void ExeRefresh1Command()
        {
            SelectStatus = "请稍候,正在加载中...";
            var datalist = new List<WorkData>();
            await Task.Factory.StartNew(() =>
            {
                if (_classwork != null)
                {
                    datalist = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _classwork.Id, null, "1");
                }
                else if (_questionsend != null)
                {
                    datalist = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _questionsend.Classwork.Id, _questionsend.Id, "1");
                }
            });

            DataList = new ObservableCollection<WorkData>(datalist);
            SelectStatus = "加载完毕";
        }

        /// <summary>
        /// Sends filter "2", which is the same filter the message command uses to choose its
        /// recipients.
        /// </summary>
        public MvvmCommand Refresh2Command { get; private set; }
        private async void ExeRefresh2Command()
        {
            SelectStatus = "请稍候,正在加载中...";
            var datalist = new List<WorkData>();
            await Task.Factory.StartNew(() =>
            {
                if (_classwork != null)
                {
                    datalist = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _classwork.Id, null, "2");
                }
                else if (_questionsend != null)
                {
                    datalist = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _questionsend.Classwork.Id, _questionsend.Id, "2");
                }
            });

            DataList = new ObservableCollection<WorkData>(datalist);
            SelectStatus = "加载完毕";
        }

        /// <summary>
        /// Sends filter "3"; the rest matches the other refresh commands.
        /// </summary>
        public MvvmCommand Refresh3Command { get; private set; }
        private async void ExeRefresh3Command()
        {
            SelectStatus = "请稍候,正在加载中...";
            var datalist = new List<WorkData>();
            await Task.Factory.StartNew(() =>
            {
                if (_classwork != null)
                {
                    datalist = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _classwork.Id, null, "3");
                }
                else if (_questionsend != null)
                {
                    datalist = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _questionsend.Classwork.Id, _questionsend.Id, "3");
                }
            });

            DataList = new ObservableCollection<WorkData>(datalist);
            SelectStatus = "加载完毕";
        }

        /// <summary>
        /// Sends filter "4"; the rest matches the other refresh commands.
        /// </summary>
        public MvvmCommand Refresh4Command { get; private set; }
        private async void ExeRefresh4Command()
        {
            SelectStatus = "请稍候,正在加载中...";
            var datalist = new List<WorkData>();
            await Task.Factory.StartNew(() =>
            {
                if (_classwork != null)
                {
                    datalist = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _classwork.Id, null, "4");
                }
                else if (_questionsend != null)
                {
                    datalist = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _questionsend.Classwork.Id, _questionsend.Id, "4");
                }
            });

            DataList = new ObservableCollection<WorkData>(datalist);
            SelectStatus = "加载完毕";
        }

        public MvvmCommand SendMessageCommand { get; private set; }
        /// <summary>
        /// Recipients come from a fresh filter "2" fetch rather than the list currently shown, so
        /// it works whatever tab is open.
        /// </summary>
        private async void ExeSendMessageCommand()
        {
            var list = new List<WorkData>();
            string name = string.Empty;
            await Task.Factory.StartNew(() =>
            {
                if (_classwork != null)
                {
                    name = _classwork.Name;
                    list = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _classwork.Id, null, "2");
                }
                else if (_questionsend != null)
                {
                    name = _questionsend.Classwork.Name;
                    list = HttpUtil.Post<List<WorkData>>("biz/workstatistics", Global.ClassId, _questionsend.Classwork.Id, _questionsend.Id, "2");
                }
            });

            // The name is empty when neither source is set, and such a request finds no recipients
            // anyway.
            string message = "您孩子电子作业 “" + name + "”未完成,请及时监督孩子使用“星河伴学”学习专用平板或进入本微信公众号：学生>>我的作业窗口内完成。";

            string studentCode = string.Empty;
            // Student ids are joined with a trailing comma. For example, ids A and B give "A,B,",
            // which becomes "A,B" once the last character is cut.
            foreach (var item in list)
            {
                studentCode += item.Studend.OriginalId + ",";
            }

            // An empty list sends nothing and reports that there are no unsubmitted records.
            if (string.IsNullOrEmpty(studentCode))
            {
                MessageBox.Show("无未交作业记录.", "系统提示",MessageBoxButton.OK,MessageBoxImage.Hand);
                return;
            }

            studentCode = studentCode.Substring(0, studentCode.Length - 1);

            // The first argument is the school code up to the first underscore, so "X_1" becomes
            // "X", and a code with no underscore is sent whole. This call runs on the UI thread.
            var response = HttpUtil.Post<Response>("out_web/sendclasssms", Global.SchoolCode.Split('_')[0], Global.SchoolCode,Global.Operator.User.OriginalId, "", studentCode, message);

            if(response.retCode == "0")
            {
                MessageBox.Show("短信通知发送成功.", "系统提示",MessageBoxButton.OK,MessageBoxImage.None);
            }
            else
            {
                MessageBox.Show("短信通知发送失败.", "系统提示",MessageBoxButton.OK,MessageBoxImage.Hand);
            }
        }

        public MvvmCommand<WorkData> CheckCommand { get; private set; }
        /// <summary>
        /// A row with no resource does nothing. A dialog that returns true reloads with filter "0",
        /// whichever refresh was showing before.
        /// </summary>
        private void ExeCheckCommand(WorkData data)
        {
            if(data.Resource == null)return;
             var s = new Alert(new ImageSeeView(data.Resource));

              if (s.ShowDialog() == true)
              {
                  ExeInitCommand();
              }

        }

        public MvvmCommand ExitCommand { get; private set; }
        /// <summary>
        /// The view's Tag must hold the Alert that hosts this dialog. Its DialogResult is set to
        /// false before it closes.
        /// </summary>
        private void ExeExitCommand()
        {
            ((Alert)WorkStatisticsView.View.Tag).DialogResult = false;
            ((Alert)WorkStatisticsView.View.Tag).Close();
        }
    }
}

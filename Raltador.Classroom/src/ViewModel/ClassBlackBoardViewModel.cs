/*
 * Pages through the current class's blackboard classwork, newest first. Navigation commands choose
 * a page, and GetPageData fetches it on a background task by posting a where-clause to the server.
 * NowPage, MaxPage and ClassworkData are shared between the UI thread and those tasks. NowPage
 * also marks the latest request, so replies to superseded pages are dropped. CheckCommand opens
 * one item in a modal Alert.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    internal class ClassBlackBoardViewModel : MvvmNotify
    {
        private int _turnPage;
        /// <summary>
        /// NowPage is one-based. MaxPage comes from the latest kept reply and stays 0 until then.
        /// </summary>
        private int _nowPage;
        private int _maxPage;
        private ObservableCollection<Classwork> _classworkData;
        private Classwork _selectClasswork;

        public ClassBlackBoardViewModel()
        {
            InitCommand = new MvvmCommand(ExeInitCommand);
            CheckCommand = new MvvmCommand<Classwork>(ExeCheckCommand);

            TurnPageCommand = new MvvmCommand<int>(ExeTurnPageCommand);
            TurnFirstPageCommand = new MvvmCommand(ExeTurnFirstPageCommand);
            TurnBeforePageCommand = new MvvmCommand(ExeTurnBeforePageCommand);
            TurnNextPageCommand = new MvvmCommand(ExeTurnNextPageCommand);
            TurnLastPageCommand = new MvvmCommand(ExeTurnLastPageCommand);
        }

        public int TurnPage
        {
            get { return _turnPage; }
            set
            {
                _turnPage = value;
                RaisePropertyChanged("TurnPage");
            }
        }

        public int NowPage
        {
            get { return _nowPage; }
            set
            {
                _nowPage = value;
                RaisePropertyChanged("NowPage");
            }
        }

        public int MaxPage
        {
            get { return _maxPage; }
            set
            {
                _maxPage = value;
                RaisePropertyChanged("MaxPage");
            }
        }

        public ObservableCollection<Classwork> ClassworkData
        {
            get { return _classworkData; }
            set
            {
                _classworkData = value;
                RaisePropertyChanged("ClassworkData");
            }
        }

        public Classwork SelectClasswork
        {
            get { return _selectClasswork; }
            set
            {
                _selectClasswork = value;
                RaisePropertyChanged("SelectClasswork");
            }
        }

        public MvvmCommand InitCommand { get; private set; }
        private void ExeInitCommand()
        {
            GetPageData(1);
        }

        public MvvmCommand<Classwork> CheckCommand { get; private set; }
        private void ExeCheckCommand(Classwork classwork)
        {
            var alert = new Alert(new ResourceView(classwork));
            // ShowDialog blocks this command until the alert closes.
            alert.ShowDialog();
        }

        public MvvmCommand<int> TurnPageCommand { get; private set; }
        private async void ExeTurnPageCommand(int turnPage)
        {
            // Zero and negative pages are refused.
            if (!(turnPage > 0))
            {
                MessageBox.Show("请填写正确页数.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }
            // Before the first reply MaxPage is 0, so every jump is refused; with MaxPage 5,
            // asking for 6 is refused too.
            if (turnPage>MaxPage)
            {
                MessageBox.Show("请填写正确页数.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }
            // GetPageData returns at its own first await, so this task ends almost at once and
            // does not wait for the fetch.
            await Task.Factory.StartNew(() =>
            {
                GetPageData(turnPage);
            });
        }

        public MvvmCommand TurnFirstPageCommand { get; private set; }
        private async void ExeTurnFirstPageCommand()
        {
            await Task.Factory.StartNew(() =>
            {
                GetPageData(1);
            });
        }

        public MvvmCommand TurnBeforePageCommand { get; private set; }
        private async void ExeTurnBeforePageCommand()
        {
            if (NowPage == 1) return;
            // NowPage is changed here on the UI thread, so a second quick click already sees it,
            // and then set again inside GetPageData to the same value.
            NowPage = NowPage - 1;
            await Task.Factory.StartNew(() =>
            {
                GetPageData(NowPage);
            });
        }

        public MvvmCommand TurnNextPageCommand { get; private set; }
        private async void ExeTurnNextPageCommand()
        {
            // Stops at the last page, and when MaxPage is 0 because nothing came back.
            if (NowPage >= MaxPage) return;
            NowPage = NowPage + 1;
            await Task.Factory.StartNew(() =>
            {
                GetPageData(NowPage);
            });
        }

        public MvvmCommand TurnLastPageCommand { get; private set; }
        private async void ExeTurnLastPageCommand()
        {
            await Task.Factory.StartNew(() =>
            {
                // The page count from the latest reply is used as the page number.
                GetPageData(MaxPage);
            });
        }

        private async void GetPageData(int page)
        {
            await Task.Factory.StartNew(() =>
                {
                    // Set on the worker before posting, so this request becomes the one whose
                    // reply is kept.
                    NowPage = page;
                    // Type is fixed to blackboard items. Class and creator come from global state,
                    // with quotes doubled so a value cannot end its literal early.
                    var sql = string.Format("Class = '{0}' And Type ='{1}' And CreateUser = '{2}' Order By CreateTime Desc",
                                      EscapeSqlValue(Global.ClassId), "BLACKBOARD", EscapeSqlValue(Global.Operator.User.OriginalId));
                    // The page size is the app-wide AllPageSize. The reply supplies both the page
                    // count and the rows.
                    var result = HttpUtil.Post<DataResults<Classwork>>("biz/getclassworkpagebysql",
                                                                      Global.AllPageSize, NowPage, sql);
                    // A later page request has set NowPage since; its answer is the one kept.
                    if (page != NowPage) return;
                    MaxPage = result.MaxPage;
                    // A new collection is assigned rather than the old one being refilled, so
                    // bindings see one property change per page.
                    ClassworkData = new ObservableCollection<Classwork>(result.DataList);
                });
        }

        private static string EscapeSqlValue(object value)
        {
            // Convert.ToString turns null into an empty string. Each single quote is doubled, so
            // O'Neil becomes O''Neil.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}

/*
 * Backs a picker dialog that lists question-bank entries one page at a time and hands the chosen
 * entry back to the Alert window held in IHomeWorkView.View.Tag. The constructor stores the grade,
 * subject, chapter, point and type filters. InitCommand then loads page 1 through GetPageData,
 * which builds a filter string for the db/getquestionbankbysql endpoint. SearchCommand switches
 * every paging command over to GetPageDataSearch by setting _isAllSearch and remembering the text,
 * and nothing here sets the flag back. Both loaders write NowPage before the request and drop the
 * reply if NowPage has moved since.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View.IView;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel.IViewModel
{
    internal class IHomeWorkViewEditModel : MvvmNotify
    {
        /// <summary>
        /// Arguments are stored as given, with no checks; they are placed verbatim inside quoted
        /// literals of the type filter, and gradeid also goes into the search filter.
        /// </summary>
        public IHomeWorkViewEditModel(string subject, string chapter, string point, string type, string gradeid)
        {
            _gradeid = gradeid;
            _subjectId = subject;
            _chapterId = chapter;
            _pointId = point;
            _type = type;
            InitCommand = new MvvmCommand<string>(ExeInitCommand);
            SelectCommand = new MvvmCommand<QuestionBank>(ExeSelectCommand);
            DoubleClickCommand = new MvvmCommand<QuestionBank>(ExeDoubleClickCommand);
            TurnPageCommand = new MvvmCommand<int>(ExeTurnPageCommand);
            TurnFirstPageCommand = new MvvmCommand(ExeTurnFirstPageCommand);
            TurnBeforePageCommand = new MvvmCommand(ExeTurnBeforePageCommand);
            TurnNextPageCommand = new MvvmCommand(ExeTurnNextPageCommand);
            TurnLastPageCommand = new MvvmCommand(ExeTurnLastPageCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
            SearchCommand = new MvvmCommand<string>(ExeSearchCommand);
        }

        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                RaisePropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// These five values are read again on every load, so setting one after construction
        /// changes the next page fetched.
        /// </summary>
        public string _gradeid { get; set; }

        public string _subjectId { get; set; }

        public string _chapterId { get; set; }

        public string _pointId { get; set; }

        public string _type { get; set; }

        /// <summary>
        /// Bound for page entry; ExeTurnPageCommand takes its page from the command parameter and
        /// does not read this property.
        /// </summary>
        private int _turnPage;

        public int TurnPage
        {
            get { return _turnPage; }
            set
            {
                _turnPage = value;
                RaisePropertyChanged("TurnPage");
            }
        }

        /// <summary>
        /// Current 1-based page; the loaders set it as a request starts and compare against it when
        /// the reply arrives, so it also marks the newest request.
        /// </summary>
        private int _nowPage;

        public int NowPage
        {
            get { return _nowPage; }
            set
            {
                _nowPage = value;
                RaisePropertyChanged("NowPage");
            }
        }

        /// <summary>
        /// Page count from the last accepted reply; it stays 0 until one arrives, so
        /// ExeTurnPageCommand rejects every page number before the first load.
        /// </summary>
        private int _maxPage;

        public int MaxPage
        {
            get { return _maxPage; }
            set
            {
                _maxPage = value;
                RaisePropertyChanged("MaxPage");
            }
        }

        private ObservableCollection<QuestionBank> _dataList;

        public ObservableCollection<QuestionBank> DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
            }
        }

        private QuestionBank _selectData;

        public QuestionBank SelectData
        {
            get { return _selectData; }
            set
            {
                _selectData = value;
                RaisePropertyChanged("SelectData");
            }
        }

        public MvvmCommand<string> InitCommand { get; private set; }

        /// <summary>
        /// The tag argument is ignored; page 1 is loaded only for the seven listed type codes, and
        /// any other _type leaves DataList null until a search runs.
        /// </summary>
        private void ExeInitCommand(string tag)
        {
            switch (_type)
            {
                case "STLX":
                    GetPageData(1);
                    break;
                case "KHZY":
                    GetPageData(1);
                    break;
                case "DYCY":
                    GetPageData(1);
                    break;
                case "YKSJ":
                    GetPageData(1);
                    break;
                case "QZSJ":
                    GetPageData(1);
                    break;
                case "QMSJ":
                    GetPageData(1);
                    break;
                case "ZKSJ":
                    GetPageData(1);
                    break;
                default:
                    break;
            }
        }

        public MvvmCommand<QuestionBank> DoubleClickCommand { get; private set; }

        /// <summary>
        /// The entry goes into the Alert's Tag before DialogResult is set to true, so whoever owns
        /// the Alert finds the choice there after it closes; null is ignored.
        /// </summary>
        private void ExeDoubleClickCommand(QuestionBank bank)
        {
            if (bank == null)
                return;
            ((Alert)IHomeWorkView.View.Tag).Tag = bank;
            ((Alert)IHomeWorkView.View.Tag).DialogResult = true;
            ((Alert)IHomeWorkView.View.Tag).Close();
        }

        public MvvmCommand<QuestionBank> SelectCommand { get; private set; }

        private void ExeSelectCommand(QuestionBank bank)
        {
            if (bank == null)
                return;
            ((Alert)IHomeWorkView.View.Tag).Tag = bank;
            ((Alert)IHomeWorkView.View.Tag).DialogResult = true;
            ((Alert)IHomeWorkView.View.Tag).Close();
        }

        public MvvmCommand ExitCommand { get; private set; }

        /// <summary>
        /// Closes with DialogResult false and leaves the Alert's Tag as it was.
        /// </summary>
        private void ExeExitCommand()
        {
            ((Alert)IHomeWorkView.View.Tag).DialogResult = false;
            ((Alert)IHomeWorkView.View.Tag).Close();
        }

        public MvvmCommand<int> TurnPageCommand { get; private set; }
        /// <summary>
        /// Accepts only 1 through MaxPage; e.g. with MaxPage 5, both 0 and 6 bring up the warning
        /// box and 5 loads the last page.
        /// </summary>
        private async void ExeTurnPageCommand(int turnPage)
        {
            if (turnPage <= 0)
            {
                MessageBox.Show("请填写正确页数.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (turnPage > MaxPage)
            {
                MessageBox.Show("请填写正确页数.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            await Task.Factory.StartNew(() =>
            {
                if (_isAllSearch)
                {
                    GetPageDataSearch(turnPage, _lastSearchText);
                }
                else
                    GetPageData(turnPage);
            });
        }

        public MvvmCommand TurnFirstPageCommand { get; private set; }
        /// <summary>
        /// NowPage is not changed here; the loader sets it to 1 itself.
        /// </summary>
        private async void ExeTurnFirstPageCommand()
        {
            await Task.Factory.StartNew(() =>
            {
                if (_isAllSearch)
                {
                    GetPageDataSearch(1, _lastSearchText);
                }
                else
                    GetPageData(1);
            });
        }

        public MvvmCommand TurnBeforePageCommand { get; private set; }
        private async void ExeTurnBeforePageCommand()
        {
            // Stops at page 1, so stepping back never takes NowPage below 1.
            if (this.NowPage == 1)
                return;
            // Stepped here on the UI thread, so a second quick click already sees the new page.
            this.NowPage -= 1;
            await Task.Factory.StartNew(() =>
            {
                if (_isAllSearch)
                {
                    GetPageDataSearch(NowPage, _lastSearchText);
                }
                else
                    GetPageData(this.NowPage);
            });
        }

        public MvvmCommand TurnNextPageCommand { get; private set; }
        private async void ExeTurnNextPageCommand()
        {
            // E.g. NowPage 3 of 3 does nothing, while NowPage 2 of 3 moves to 3 before loading.
            if (this.NowPage >= this.MaxPage)
                return;
            this.NowPage += 1;
            await Task.Factory.StartNew(() =>
            {
                if (_isAllSearch)
                {
                    GetPageDataSearch(NowPage, _lastSearchText);
                }
                else
                    GetPageData(this.NowPage);
            });
        }

        public MvvmCommand TurnLastPageCommand { get; private set; }
        private async void ExeTurnLastPageCommand()
        {
            // Uses MaxPage from the last accepted reply, so while it is still 0 this asks the
            // loader for page 0.
            await Task.Factory.StartNew(() =>
            {
                if (_isAllSearch)
                {
                    GetPageDataSearch(this.MaxPage, _lastSearchText);
                }
                else
                    GetPageData(this.MaxPage);
            });
        }

        public MvvmCommand<string> SearchCommand { get; private set; }
        /// <summary>
        /// Once _isAllSearch is true, all paging uses the search filter, and _lastSearchText lets
        /// later page turns repeat the same search.
        /// </summary>
        private bool _isAllSearch = false;
        private string _lastSearchText = string.Empty;
        private async void ExeSearchCommand(string searchText)
        {
            // The flag is set before the request, so a page turn during the load already follows
            // the search. The MaskView Alert stays up until the first search page has been
            // handled.
            _isAllSearch = true;
            var alert = new Alert(new MaskView());
            alert.Show();
            await GetPageDataSearch(1, searchText);
            alert.Close();
        }

        private async Task GetPageDataSearch(int page, string searchText)
        {
            // Stored first so later page turns reuse this exact text, null included.
            _lastSearchText = searchText;
            // Doubling each single quote keeps the text inside its quoted Like pattern; e.g. it's
            // becomes it''s. Null becomes empty, giving the pattern %%, which matches any name.
            var safeText = (searchText ?? string.Empty).Replace("'", "''");
            await Task.Factory.StartNew(() =>
            {
                this.NowPage = page;
                // AND binds tighter than OR, so the filter has three branches: entries the current
                // user created in this school and grade, shared entries in this school and grade,
                // and shared entries with CreateUser '0' whose SchoolId contains the SchoolCode
                // part before the first underscore (A_B gives %A%). Each branch requires the name
                // to contain the text.
                var result = HttpUtil.Post<DataResults<QuestionBank>>("db/getquestionbankbysql", Global.AllPageSize, this.NowPage, string.Format(@"Name Like '%{0}%'  And CreateUser = '{1}' And SchoolId ='{2}' And GradeId = '{3}' Or IsShare ='1' And Name Like '%{0}%' And SchoolId ='{2}' And GradeId = '{3}' Or IsShare ='1' And Name Like '%{0}%' And CreateUser ='0' And SchoolId Like '%{4}%' ORDER BY Id Desc", safeText, Global.Operator.User.OriginalId, Global.SchoolCode, _gradeid, Global.SchoolCode.Split('_')[0]));
                // A later page request has set NowPage since; its answer is the one kept.
                if (page != this.NowPage) return;
                this.MaxPage = result.MaxPage;
                this.DataList = new ObservableCollection<QuestionBank>(result.DataList);
            });
        }

        private async void GetPageData(int page)
        {
            await Task.Factory.StartNew(() =>
            {
                // For these four types the filter needs PointId and ChapterId to be null, and the
                // format never references {1} or {4}, so _pointId and _chapterId have no effect;
                // all other types must match both.
                if (_type == "YKSJ" || _type == "QZSJ" || _type == "QMSJ" || _type == "ZKSJ")
                {
                    this.NowPage = page;
                    // Same three OR branches as the search filter, keyed on type and subject
                    // instead of name; the third branch drops the grade and matches the school by
                    // prefix.
                    var result = HttpUtil.Post<DataResults<QuestionBank>>("db/getquestionbankbysql", Global.AllPageSize, this.NowPage, string.Format(@"Type = '{0}' And PointId is null And CreateUser = '{2}' And SubJectId ='{3}' And ChapterId is null And SchoolId ='{5}' And GradeId = '{6}' Or IsShare ='1' And Type = '{0}' And PointId is null And SubJectId ='{3}' And ChapterId is null And SchoolId ='{5}' And GradeId = '{6}' Or IsShare ='1' And Type = '{0}' And PointId is null And SubJectId ='{3}' And ChapterId is null And  CreateUser ='0' And SchoolId Like '%{7}%' ORDER BY Id Desc", _type, _pointId, Global.Operator.User.OriginalId, _subjectId, _chapterId, Global.SchoolCode, _gradeid, Global.SchoolCode.Split('_')[0]));
                    // A reply for a page that is no longer current leaves MaxPage and DataList
                    // untouched.
                    if (page != this.NowPage) return;
                    this.MaxPage = result.MaxPage;
                    this.DataList = new ObservableCollection<QuestionBank>(result.DataList);
                }
                else
                {
                    this.NowPage = page;
                    var result = HttpUtil.Post<DataResults<QuestionBank>>("db/getquestionbankbysql", Global.AllPageSize, this.NowPage, string.Format(@"Type = '{0}' And PointId = '{1}' And CreateUser = '{2}' And SubJectId ='{3}' And ChapterId ='{4}'  And SchoolId ='{5}' And GradeId = '{6}' Or IsShare ='1' And Type = '{0}' And PointId = '{1}' And SubJectId ='{3}' And ChapterId ='{4}'  And SchoolId ='{5}' And GradeId = '{6}' Or IsShare ='1' And Type = '{0}' And PointId = '{1}' And SubJectId ='{3}' And ChapterId ='{4}' And CreateUser ='0' And SchoolId Like '%{7}%' ORDER BY Id Desc", _type, _pointId, Global.Operator.User.OriginalId, _subjectId, _chapterId, Global.SchoolCode, _gradeid, Global.SchoolCode.Split('_')[0]));
                    if (page != this.NowPage) return;
                    this.MaxPage = result.MaxPage;
                    this.DataList = new ObservableCollection<QuestionBank>(result.DataList);
                }
            });
        }
    }
}

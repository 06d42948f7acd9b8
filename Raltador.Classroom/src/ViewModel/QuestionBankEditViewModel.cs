/*
 * Backs one tab of question sets for a given grade, subject, chapter, point and type code. It
 * pages through sets fetched from the server, and lets the current user create, edit, share,
 * delete, attach audio to, play and check them, plus run a name search. Every list load goes
 * through GetPageData or GetPageDataSearch, which build a filter string, post it to
 * "db/getquestionbankbysql" with the page size and page number, and replace MaxPage and DataList.
 * Once SearchCommand has run, _isAllSearch stays true, so every later refresh and page turn reruns
 * the last search text instead of the type filter. The change commands first post to the server or
 * show a modal dialog, then reload the current page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    class QuestionBankEditViewModel : MvvmNotify
    {
        /// <summary>
        /// Set to true by the first search and never set back to false in this class; while true,
        /// refreshes and page turns go through GetPageDataSearch with _lastSearchText.
        /// </summary>
        private bool _isAllSearch = false;

        /// <summary>
        /// Written by GetPageDataSearch so later refreshes and page turns repeat the same query.
        /// </summary>
        private string _lastSearchText = string.Empty;

        #region --属性集合--

        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                this.RaisePropertyChanged("SearchText");
            }
        }

        public string _gradeid { get; set; }

        public string _subjectId { get; set; }

        public string _chapterId { get; set; }

        public string _pointId { get; set; }

        /// <summary>
        /// Type code for this tab; "YKSJ", "QZSJ", "QMSJ" and "ZKSJ" are stored and listed without
        /// chapter and point, the other codes with them.
        /// </summary>
        public string _type { get; set; }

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
        /// One-based page shown; set at the start of each load and compared again after the server
        /// answers, to drop answers for pages no longer wanted.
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
        /// Taken from each server answer; it is the upper bound checked by TurnPageCommand and
        /// TurnNextPageCommand and the target of TurnLastPageCommand.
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



        #endregion

        #region ----字段----

        ObservableCollection<QuestionBank> _dataList;

        public ObservableCollection<QuestionBank> DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
            }
        }

        #endregion

        #region  ---构造函数---
        /// <summary>
        /// Stores the filter values for the tab and creates the commands; nothing is loaded until
        /// InitCommand runs.
        /// </summary>
        public QuestionBankEditViewModel(string subject, string chapter, string point,string type,string gradeid)
        {
            _gradeid = gradeid;
            _subjectId = subject;
            _chapterId = chapter;
            _pointId = point;
            _type = type;

            InitCommand = new MvvmCommand<string>(ExeInitCommand);
            AddQuestionBankCommand = new MvvmCommand(ExeAddQuestionBankCommand);
            EditCommand = new MvvmCommand<QuestionBank>(ExeEditCommand);
            ShareCommand = new MvvmCommand<QuestionBank>(ExeShareCommand);
            DeleteCommand = new MvvmCommand<QuestionBank>(ExeDeleteCommand);
            EditMp3Command = new MvvmCommand<QuestionBank>(ExeEditMp3Command);
            PlayCommand = new MvvmCommand<QuestionBank>(ExePlayCommand);
            CheckCommand = new MvvmCommand<QuestionBank>(ExeCheckCommand);

            TurnPageCommand = new MvvmCommand<int>(ExeTurnPageCommand);
            TurnFirstPageCommand = new MvvmCommand(ExeTurnFirstPageCommand);
            TurnBeforePageCommand = new MvvmCommand(ExeTurnBeforePageCommand);
            TurnNextPageCommand = new MvvmCommand(ExeTurnNextPageCommand);
            TurnLastPageCommand = new MvvmCommand(ExeTurnLastPageCommand);

            SearchCommand = new MvvmCommand<string>(ExeSearchCommand);
        }

        #endregion

        public MvvmCommand<string> InitCommand { get; private set; }

        /// <summary>
        /// Loads page one for any of the seven listed type codes; any other _type leaves DataList
        /// null.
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

        public MvvmCommand AddQuestionBankCommand { get; private set; }

        /// <summary>
        /// Creates a set with a placeholder name owned by the current user in this school and
        /// grade, posts it, and on a true result reloads the current page so the new row appears;
        /// in search mode the search results are reread instead.
        /// </summary>
        private void ExeAddQuestionBankCommand()
        {
            QuestionBank bank = new QuestionBank
            {
                Name = "新建套题",
                Type = _type,
                SubJectId = _subjectId,
                SchoolId = Global.SchoolCode,
                GradeId = _gradeid,
                IsShare = false,
                CreateUser = Global.Operator.User.OriginalId,
            };

            // These four codes leave ChapterId and PointId unset, which matches the "is null"
            // filter GetPageData uses for them, so the new set shows in that tab's list.
            if (_type == "YKSJ" || _type == "QZSJ" || _type == "QMSJ" || _type == "ZKSJ")
            {
                //不加章节和知识点
            }
            else
            {
                bank.ChapterId = _chapterId;
                bank.PointId = _pointId;
            }

            var res = HttpUtil.Post<bool>("db/addqustionbank", bank);
            if (!res)
            {
                MessageBox.Show("新建失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (_isAllSearch)
            {
                GetPageDataSearch(this.NowPage, _lastSearchText);
            }
            else
                GetPageData(this.NowPage);


        }

        public MvvmCommand<QuestionBank> EditCommand { get; private set; }

        /// <summary>
        /// Only the creator may edit. The dialog is given bank.Clone() rather than the listed item,
        /// and the list is refetched once the modal dialog closes, whatever was done in it.
        /// </summary>
        private void ExeEditCommand(QuestionBank bank)
        {
            if (bank.CreateUser != Global.Operator.User.OriginalId)
            {
                MessageBox.Show("无法操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                var add = new QuestionBankAddView(bank.Clone());
                Alert alert = new Alert(add);
                alert.ShowDialog();

                if (_isAllSearch)
                {
                    GetPageDataSearch(this.NowPage, _lastSearchText);
                }
                else
                    GetPageData(this.NowPage);
            }

        }

        public MvvmCommand<QuestionBank> ShareCommand { get; private set; }

        private void ExeShareCommand(QuestionBank bank)
        {
            if (bank.CreateUser != Global.Operator.User.OriginalId)
            {
                MessageBox.Show("无法操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // The flipped flag is posted on the clone; the displayed state changes only
                // through the reload that follows a true result.
                var tempBank = bank.Clone();
                tempBank.IsShare = !tempBank.IsShare;

                var res = HttpUtil.Post<bool>("db/updatequstionbank", tempBank);
                if (res)
                {
                    if (_isAllSearch)
                    {
                        GetPageDataSearch(this.NowPage, _lastSearchText);
                    }
                    else
                        GetPageData(this.NowPage);
                }
                else
                {
                    MessageBox.Show("分享失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public MvvmCommand<QuestionBank> DeleteCommand { get; private set; }

        /// <summary>
        /// Owner check, then a confirmation box; nothing is posted on Cancel, and a false result
        /// keeps the list as it was and shows an error.
        /// </summary>
        private void ExeDeleteCommand(QuestionBank bank)
        {
            if (bank.CreateUser != Global.Operator.User.OriginalId)
            {
                MessageBox.Show("无法操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (MessageBox.Show("是否要删除 [" + bank.Name + "] 此分组?", "系统提示", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                var res = HttpUtil.Post<bool>("db/deletequstionbank", bank);
                if (res)
                {
                    if (_isAllSearch)
                    {
                        GetPageDataSearch(this.NowPage, _lastSearchText);
                    }
                    else
                        GetPageData(this.NowPage);
                }
                else
                {
                    MessageBox.Show("删除失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

        }

        public MvvmCommand<QuestionBank> EditMp3Command { get; private set; }

        /// <summary>
        /// Opens the audio window modally with the listed item itself rather than a clone, then
        /// reloads the page after it closes.
        /// </summary>
        private void ExeEditMp3Command(QuestionBank bank)
        {
            if (bank.CreateUser != Global.Operator.User.OriginalId)
            {
                MessageBox.Show("无法操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                QuestionEditMp3Win win = new QuestionEditMp3Win(bank);
                win.ShowDialog();

                if (_isAllSearch)
                {
                    GetPageDataSearch(this.NowPage, _lastSearchText);
                }
                else
                    GetPageData(this.NowPage);
            }
        }

        public MvvmCommand<QuestionBank> PlayCommand { get; private set; }

        /// <summary>
        /// A null or empty Mp3Path shows an error instead of opening the player.
        /// </summary>
        private void ExePlayCommand(QuestionBank bank)
        {
            string path = bank.Clone().Mp3Path;

            if (string.IsNullOrEmpty(path))
            {
                MessageBox.Show("无音频文件无法操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                Mp3PlayView view = new Mp3PlayView(bank.Mp3Path);
                Alert alert = new Alert(view);
                alert.ShowDialog();
            }
        }

        public MvvmCommand<QuestionBank> CheckCommand { get; private set; }

        /// <summary>
        /// No owner check here, so any user can open the check view; the list is not reloaded
        /// afterwards.
        /// </summary>
        private void ExeCheckCommand(QuestionBank bank)
        {
            QuestionCheckView view = new QuestionCheckView(bank.Clone());
            Alert alert = new Alert(view);
            alert.ShowDialog();
        }

        public MvvmCommand<int> TurnPageCommand { get; private set; }

        /// <summary>
        /// Accepts only 1 through MaxPage; e.g. with MaxPage 5, both 0 and 6 show the error and
        /// nothing loads.
        /// </summary>
        private async void ExeTurnPageCommand(int turnPage)
        {
            if (turnPage <= 0)
            {
                MessageBox.Show("请填写正确页数.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (turnPage > this.MaxPage)
            {
                MessageBox.Show("请填写正确页数.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The task only starts the load: GetPageData is async void and the Task from
            // GetPageDataSearch is not awaited inside it, so this await ends before the page data
            // arrives.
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
        /// Refetches page one in the active mode even when page one is already shown.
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
            // Does nothing on page one; otherwise the previous page is loaded in the active mode.
            if (this.NowPage == 1) return;
            // Stepped here on the UI thread, so a second quick click already sees the new page.
            this.NowPage = this.NowPage - 1;

            await Task.Factory.StartNew(() =>
            {
                if (_isAllSearch)
                {
                    GetPageDataSearch(this.NowPage, _lastSearchText);
                }
                else
                    GetPageData(this.NowPage);

            });
        }

        public MvvmCommand TurnNextPageCommand { get; private set; }

        private async void ExeTurnNextPageCommand()
        {
            // Stops at MaxPage; e.g. with MaxPage 3, NowPage 3 returns at once, while NowPage 2
            // becomes 3 and page 3 is fetched.
            if (this.NowPage >= this.MaxPage) return;
            this.NowPage = this.NowPage + 1;

            await Task.Factory.StartNew(() =>
            {
                if (_isAllSearch)
                {
                    GetPageDataSearch(this.NowPage, _lastSearchText);
                }
                else
                    GetPageData(this.NowPage);

            });
        }

        public MvvmCommand TurnLastPageCommand { get; private set; }

        /// <summary>
        /// Uses MaxPage from the last answer received.
        /// </summary>
        private async void ExeTurnLastPageCommand()
        {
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
        /// Switches to search mode for the rest of this view model's life and shows a mask window
        /// until page one of the results has been set, then closes it.
        /// </summary>
        private async void ExeSearchCommand(string searchText)
        {
            _isAllSearch = true;

            Alert alert = new Alert(new MaskView());
            alert.Show();
            await GetPageDataSearch(1, searchText);
            alert.Close();
        }

        /// <summary>
        /// 全局搜索
        /// </summary>
        /// <param name="page"></param>
        /// <param name="searchText"></param>
        private async Task GetPageDataSearch(int page, string searchText)
        {
            // Recorded before the fetch, so refreshes and page turns repeat this search even while
            // it is still loading.
            _lastSearchText = searchText;
            // Single quotes are doubled so the text can sit inside the quoted Like pattern, e.g.
            // O'Neil becomes O''Neil; a null text becomes empty.
            string safeText = (searchText ?? string.Empty).Replace("'", "''");

            await Task.Factory.StartNew(() =>
            {
                // Set before the request so that a newer call overwrites it and the check below
                // can tell that this answer is stale.
                this.NowPage = page;

                // SQL binds And tighter than Or, giving three branches that all need the name to
                // contain the text: the user's own sets in this school and grade, shared sets in
                // this school and grade, and shared sets with CreateUser '0' whose SchoolId
                // contains the part of SchoolCode before its first underscore (the whole code if
                // it has none).
                var dataResult = HttpUtil.Post<DataResults<QuestionBank>>("db/getquestionbankbysql", Global.AllPageSize, this.NowPage, 
                    string.Format("Name Like '%{0}%'  And CreateUser = '{1}' And SchoolId ='{2}' And GradeId = '{3}' Or IsShare ='1' And Name Like '%{0}%' And SchoolId ='{2}' And GradeId = '{3}' Or IsShare ='1' And Name Like '%{0}%' And CreateUser ='0' And SchoolId Like '%{4}%' ORDER BY Id Desc", safeText, Global.Operator.User.OriginalId, Global.SchoolCode, _gradeid, Global.SchoolCode.Split('_')[0]));
                // A later page request has set NowPage since; its answer is the one kept.
                if (page != this.NowPage) return;

                this.MaxPage = dataResult.MaxPage;
                // Replaced with a new collection rather than refilled, so the binding is told once
                // through PropertyChanged.
                this.DataList = new ObservableCollection<QuestionBank>(dataResult.DataList);

            });
        }

        /// <summary>
        /// Same flow as GetPageDataSearch but filtered by type, subject, school and grade; being
        /// async void, callers cannot wait for it to finish.
        /// </summary>
        private async void GetPageData(int page)
        {
            await Task.Factory.StartNew(() =>
            {
                // These four codes list sets whose ChapterId and PointId are null, whatever
                // chapter and point the tab was built with, which are the same codes
                // ExeAddQuestionBankCommand saves without them.
                if (_type == "YKSJ" || _type == "QZSJ" || _type == "QMSJ" || _type == "ZKSJ")
                {
                    //无章节
                    this.NowPage = page;

                    // Three Or branches: own sets in this school and grade, shared sets in this
                    // school and grade, and shared sets with CreateUser '0' whose SchoolId
                    // contains the SchoolCode prefix before the first underscore.
                    var dataResult = HttpUtil.Post<DataResults<QuestionBank>>("db/getquestionbankbysql", Global.AllPageSize, this.NowPage,
                        string.Format("Type = '{0}' And PointId is null And CreateUser = '{2}' And SubJectId ='{3}' And ChapterId is null And SchoolId ='{5}' And GradeId = '{6}' Or IsShare ='1' And Type = '{0}' And PointId is null And SubJectId ='{3}' And ChapterId is null And SchoolId ='{5}' And GradeId = '{6}' Or IsShare ='1' And Type = '{0}' And PointId is null And SubJectId ='{3}' And ChapterId is null And  CreateUser ='0' And SchoolId Like '%{7}%' ORDER BY Id Desc"
                        , _type, _pointId, Global.Operator.User.OriginalId, _subjectId, _chapterId, Global.SchoolCode, _gradeid, Global.SchoolCode.Split('_')[0]));
                    if (page != this.NowPage) return;

                    this.MaxPage = dataResult.MaxPage;
                    this.DataList = new ObservableCollection<QuestionBank>(dataResult.DataList);
                }
                else
                {
                    //有章节
                    this.NowPage = page;

                    // Same three branches, with PointId and ChapterId required to equal the tab's
                    // point and chapter.
                    var dataResult = HttpUtil.Post<DataResults<QuestionBank>>("db/getquestionbankbysql", Global.AllPageSize, this.NowPage,
                        string.Format("Type = '{0}' And PointId = '{1}' And CreateUser = '{2}' And SubJectId ='{3}' And ChapterId ='{4}'  And SchoolId ='{5}' And GradeId = '{6}' Or IsShare ='1' And Type = '{0}' And PointId = '{1}' And SubJectId ='{3}' And ChapterId ='{4}'  And SchoolId ='{5}' And GradeId = '{6}' Or IsShare ='1' And Type = '{0}' And PointId = '{1}' And SubJectId ='{3}' And ChapterId ='{4}' And CreateUser ='0' And SchoolId Like '%{7}%' ORDER BY Id Desc"
                        , _type, _pointId, Global.Operator.User.OriginalId, _subjectId, _chapterId, Global.SchoolCode, _gradeid, Global.SchoolCode.Split('_')[0]));
                    // Same stale-answer check as in GetPageDataSearch.
                    if (page != this.NowPage) return;

                    this.MaxPage = dataResult.MaxPage;
                    this.DataList = new ObservableCollection<QuestionBank>(dataResult.DataList);
                }
            });
        }


    }
}

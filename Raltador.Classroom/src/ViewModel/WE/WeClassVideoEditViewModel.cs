/*
 * Lists videos for one grade, subject and type one page at a time from the server, and plays a
 * chosen video after asking for a play authorization. There are two modes. Browse mode filters by
 * chapter and point through GetPageData. Search mode sends search text through GetPageDataSearch,
 * and once a search command has run, _isAllSearch makes every paging command use it. Each fetch
 * first sets NowPage to its page and keeps the reply only if NowPage still holds that page, so the
 * newest request wins. MaxPage and DataList are replaced from each accepted reply.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.External.Video;
using Raltador.Classroom.External.VideoPlayAuth;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View.WE;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel.WE
{
    internal class WeClassVideoEditViewModel : MvvmNotify
    {
        /// <summary>
        /// The five ids are read again on every request, so a change to them after construction
        /// affects the next fetch. The type also decides whether the init command loads anything.
        /// </summary>
        public WeClassVideoEditViewModel(string subject,string chapter,string point,string type,string gradeid)
        {
            _gradeid = gradeid;
            _subjectId = subject;
            _chapterId = chapter;
            _pointId = point;
            _type = type;

            InitCommand  = new MvvmCommand<string>(ExeInitCommand);
            PlayCommand  = new MvvmCommand<DataItem>(ExePlayCommand);

            TurnPageCommand = new MvvmCommand<int>(ExeTurnPageCommand);
            TurnFirstPageCommand = new MvvmCommand(ExeTurnFirstPageCommand);
            TurnBeforePageCommand = new MvvmCommand(ExeTurnBeforePageCommand);
            TurnNextPageCommand = new MvvmCommand(ExeTurnNextPageCommand);
            TurnLastPageCommand = new MvvmCommand(ExeTurnLastPageCommand);

            SearchCommand = new MvvmCommand<string>(ExeSearchCommand);
        }

        /// <summary>
        /// Nothing in this class sets this back to false, so after one search every paging command
        /// keeps querying with the last search text.
        /// </summary>
        private bool _isAllSearch = false;
        /// <summary>
        /// Holds the text of the latest search and starts empty; every later page request in search
        /// mode passes it along unchanged.
        /// </summary>
        private string _lastSearchText = string.Empty;


        /// <summary>
        /// Bound text box value. Requests use _lastSearchText, which is copied only when a search
        /// command runs.
        /// </summary>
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
        /// These are public properties despite their underscore names, and each request reads them
        /// at the moment it is sent.
        /// </summary>
        public string _gradeid { get; set; }
        public string _subjectId { get; set; }
        public string _chapterId { get; set; }
        public string _pointId { get; set; }
        public string _type { get; set; }

        /// <summary>
        /// No method here reads this; TurnPageCommand receives its page number as the command
        /// parameter instead.
        /// </summary>
        private int _turnPage;
        /// <summary>
        /// 目标页数
        /// </summary>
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
        /// Written from worker threads inside the fetches and from the UI thread in the previous
        /// and next commands. It serves both as the shown page and as the marker that decides which
        /// reply is kept.
        /// </summary>
        private int _nowPage;
        /// <summary>
        /// 当前页面
        /// </summary>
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
        /// Stays 0 until the first accepted reply, and while it is 0 the page-number and next-page
        /// commands do nothing.
        /// </summary>
        private int _maxPage;
        /// <summary>
        /// 最大页面
        /// </summary>
        public int MaxPage
        {
            get { return _maxPage; }
            set
            {
                _maxPage = value;
                RaisePropertyChanged("MaxPage");
            }
        }


        /// <summary>
        /// Stays null until the first accepted reply, because the init command loads nothing for an
        /// unknown type.
        /// </summary>
        private ObservableCollection<DataItem> _dataList;
        public ObservableCollection<DataItem> DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
            }
        }





        public MvvmCommand<string> InitCommand { get; private set; }
        /// <summary>
        /// The tag is ignored. Types "0" through "4" all load page 1 in browse mode, and any other
        /// type leaves the list empty.
        /// </summary>
        private void ExeInitCommand(string tag)
        {
            switch (_type)
            {
                case "0":
                    GetPageData(1);
                    break;
                case "1":
                    GetPageData(1);
                    break;
                case "2":
                    GetPageData(1);
                    break;
                case "3":
                    GetPageData(1);
                    break;
                case "4":
                    GetPageData(1);
                    break;
            }
            
        }


        public MvvmCommand<DataItem> PlayCommand { get; private set; }
        private void ExePlayCommand(DataItem item)
        {
            // Runs on the UI thread and waits for the answer. Only retCode "0" opens the player,
            // which receives the file id and the returned playAuth and blocks until it is closed.
            var auth = HttpUtil.Post<External.VideoPlayAuth.Response>("biz/getalivideoplayauth", Global.SchoolCode, Global.Operator.User.OriginalId, "1", item.fileId);
            if (auth.retCode == "0")
            {
                var v = new WeClassPlayVideoView(item.fileId, auth.result.playAuth);
                v.ShowDialog();
            }
            else
            {
                // Any code other than "0" shows this permission message, whatever the server's
                // reason was.
                MessageBox.Show("您没有此文件的权限,请联系管理员", "系统提示", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public MvvmCommand<int> TurnPageCommand { get; private set; }
        private async void ExeTurnPageCommand(int turnPage)
        {
            // Rejects 0 and negative pages. For example, with MaxPage 3 a request for 5 is refused
            // by the next check, and with MaxPage 0 every page number is refused.
            if (!(turnPage > 0))
            {
                MessageBox.Show("请填写正确页数.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            if (turnPage > MaxPage)
            {
                MessageBox.Show("请填写正确页数.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // The mode flag is read when the worker runs, so a search that starts meanwhile
            // changes which fetch is used.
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
        private async void ExeTurnFirstPageCommand()
        {
            // There is no bounds check; this always asks for page 1, even before any data has
            // loaded.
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
            // No request is made at the first page. NowPage is changed here on the UI thread, so a
            // second quick click already sees it, and the fetch sets it again.
            if (NowPage == 1)
                return;
            NowPage -= 1;
            // The lambda reads NowPage when it runs, and the value decremented just above is
            // normally what it sees.
            await Task.Factory.StartNew(() =>
            {
                if (_isAllSearch)
                {
                    GetPageDataSearch(NowPage, _lastSearchText);
                }
                else
                    GetPageData(NowPage);
            });
        }

        public MvvmCommand TurnNextPageCommand { get; private set; }
        private async void ExeTurnNextPageCommand()
        {
            // No request is made at the last page, nor when MaxPage is 0 because nothing came
            // back; this uses the same pattern as the previous-page command.
            if (NowPage >= MaxPage)
                return;
            NowPage += 1;
            await Task.Factory.StartNew(() =>
            {
                if (_isAllSearch)
                {
                    GetPageDataSearch(NowPage, _lastSearchText);
                }
                else
                    GetPageData(NowPage);
            });
        }

        public MvvmCommand TurnLastPageCommand { get; private set; }
        private async void ExeTurnLastPageCommand()
        {
            // Unlike the number command, this has no check, so it requests page 0 when MaxPage is
            // still 0.
            await Task.Factory.StartNew(() =>
            {
                if (_isAllSearch)
                {
                    GetPageDataSearch(MaxPage, _lastSearchText);
                }
                else
                    GetPageData(MaxPage);
            });
        }


        public MvvmCommand<string> SearchCommand { get; private set; }
        private async void ExeSearchCommand(string searchText)
        {
            // Each search starts over at page 1 and switches to search mode, even when the text is
            // empty.
            _lastSearchText = searchText;
            _isAllSearch = true;

            // The mask stays shown while the awaited fetch runs and is closed once it finishes,
            // whether or not the reply was accepted.
            var al = new Alert(new MaskView());
            al.Show();
            await GetPageDataSearch(1, searchText);
            al.Close();
        }

        /// <summary>
        /// Returns a Task so the search command can wait on it before closing the mask. The chapter
        /// and point slots are sent as empty strings, and the search text takes the slot that
        /// browse requests leave empty.
        /// </summary>
        private async Task GetPageDataSearch(int page,string searchText)
        {
            await Task.Factory.StartNew(() =>
            {
                // Setting this before the request marks it as the newest, which is the value the
                // check after the reply compares against.
                NowPage = page;

                // The page goes out as text, so page 2 is sent as "2", with the page size taken
                // from Global.AllPageSize.
                var data = HttpUtil.Post<External.Video.Response>("biz/getalivideolist", Global.SchoolCode, Global.Operator.User.OriginalId,"1",NowPage.ToString(), Global.AllPageSize, _gradeid, _subjectId, "", "", searchText, _type);

                // A later page request has set NowPage since; its answer is the one kept.
                if (data.retCode == "0" && page == NowPage)
                {
                    // The page count comes from the server's pageCount on every fetch. DataList is
                    // replaced whole, not merged.
                    MaxPage = data.result.pageCount;
                    DataList = new ObservableCollection<DataItem>(data.result.Datas);
                }
            });
        }

        /// <summary>
        /// Sends the chapter and point ids with an empty search slot. Because it is async void, its
        /// callers continue without waiting for the data.
        /// </summary>
        private async void GetPageData(int page)
        {

            await Task.Factory.StartNew(() =>
            {
                NowPage = page;

                var data = HttpUtil.Post<External.Video.Response>("biz/getalivideolist", Global.SchoolCode, Global.Operator.User.OriginalId, "1", NowPage.ToString(), Global.AllPageSize,_gradeid,_subjectId,_chapterId,_pointId,"",_type);

                // A later page request has set NowPage since; its answer is the one kept.
                if (data.retCode == "0" && page == NowPage)
                {
                    // Uses the same rule as the search fetch: the server's pageCount and the whole
                    // list replace the old values.
                    MaxPage = data.result.pageCount;
                    DataList = new ObservableCollection<DataItem>(data.result.Datas);
                }
            });
        }
    }
}

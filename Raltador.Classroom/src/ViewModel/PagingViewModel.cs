/*
 * Base for paged lists. Subclasses implement GetPageData to load a page, and the commands here
 * only choose which page number to ask for. The commands read NowPage and MaxPage, but nothing
 * here sets them, so they hold only what GetPageData stores.
 */
using System.Windows;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 分页列表ViewModel:页数与首页/上一页/下一页/尾页/跳转命令
    /// </summary>
    internal abstract class PagingViewModel : MvvmNotify
    {
        protected PagingViewModel()
        {
            InitCommand = new MvvmCommand(() => GetPageData(1));
            TurnPageCommand = new MvvmCommand<int>(ExeTurnPageCommand);
            TurnFirstPageCommand = new MvvmCommand(() => GetPageData(1));
            // Previous and next do nothing at the edges: with 5 pages, previous on page 1 and next
            // on page 5 are ignored.
            TurnBeforePageCommand = new MvvmCommand(() => { if (NowPage > 1) GetPageData(NowPage - 1); });
            TurnNextPageCommand = new MvvmCommand(() => { if (NowPage < MaxPage) GetPageData(NowPage + 1); });
            // While MaxPage is still 0 (nothing loaded yet), this asks for page 0.
            TurnLastPageCommand = new MvvmCommand(() => GetPageData(MaxPage));
        }

        /// <summary>
        /// TurnPage holds the typed page number for binding; ExeTurnPageCommand uses its own
        /// argument, not this field.
        /// </summary>
        private int _turnPage;
        /// <summary>
        /// 页数输入
        /// </summary>
        public int TurnPage
        {
            get { return _turnPage; }
            set { _turnPage = value; RaisePropertyChanged("TurnPage"); }
        }

        private int _nowPage;
        /// <summary>
        /// 当前页数
        /// </summary>
        public int NowPage
        {
            get { return _nowPage; }
            set { _nowPage = value; RaisePropertyChanged("NowPage"); }
        }

        private int _maxPage;
        /// <summary>
        /// 总页数
        /// </summary>
        public int MaxPage
        {
            get { return _maxPage; }
            set { _maxPage = value; RaisePropertyChanged("MaxPage"); }
        }

        /// <summary>
        /// 初始执行:第一页
        /// </summary>
        public MvvmCommand InitCommand { get; private set; }

        public MvvmCommand<int> TurnPageCommand { get; private set; }
        private void ExeTurnPageCommand(int turnPage)
        {
            // The valid range is 1 to MaxPage. With MaxPage 3, pages 0 and 4 show an error and
            // page 3 loads. An empty string parameter arrives as 0 through MvvmCommand<int>, so it
            // is rejected too.
            if (turnPage <= 0 || turnPage > MaxPage)
            {
                MessageBox.Show("请填写正确页数.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            GetPageData(turnPage);
        }

        public MvvmCommand TurnFirstPageCommand { get; private set; }
        public MvvmCommand TurnBeforePageCommand { get; private set; }
        public MvvmCommand TurnNextPageCommand { get; private set; }
        public MvvmCommand TurnLastPageCommand { get; private set; }

        /// <summary>
        /// 取第 page 页
        /// </summary>
        protected abstract void GetPageData(int page);
    }
}

/*
 * Backs a classwork list screen: it loads one page of classwork records for the current class and
 * user from a server endpoint, labels records with no question type as subjective, and offers
 * commands that page through the list or open a record, its image or the homework editor in a
 * modal dialog. Every paging command ends in GetPageData, which sets NowPage, builds a filter
 * string with quoted values, posts it and replaces ClassworkData with the returned list. MaxPage
 * is only known from a response, so InitCommand must load page 1 before the paging bounds mean
 * anything.
 */
using System.Collections.ObjectModel;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;
using System.Threading.Tasks;
using System.Windows;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 作业界面ViewModel
    /// </summary>
    internal class ClassworkViewModel : MvvmNotify
    {
        #region 构造

        #region 试题每页选择数
        /// <summary>
        /// 试题每页选择数
        /// </summary>
        private int _turnPage;
        public int TurnPage
        {
            get { return _turnPage; }
            set
            {
                _turnPage = value;
                this.RaisePropertyChanged("TurnPage");
            }
        }
        #endregion

        #region 用于显示的当前页数
        /// <summary>
        /// 用于显示的当前页数
        /// </summary>
        private int _nowPage;
        /// <summary>
        /// One-based page number; the previous and next commands change it before loading, and
        /// GetPageData sets it again for every request.
        /// </summary>
        public int NowPage
        {
            get { return _nowPage; }
            set
            {
                _nowPage = value;
                this.RaisePropertyChanged("NowPage");
            }
        }
        #endregion

        #region 用于显示的数据
        /// <summary>
        /// 用于显示的数据
        /// </summary>
        private ObservableCollection<Classwork> _classworkData;
        public ObservableCollection<Classwork> ClassworkData
        {
            get { return _classworkData; }
            set
            {
                _classworkData = value;
                this.RaisePropertyChanged("ClassworkData");
            }
        }
        #endregion

        #region 总页数
        /// <summary>
        /// 总页数
        /// </summary>
        private int _maxPage;
        /// <summary>
        /// Zero until the first response arrives, so before that the next-page guard blocks moving
        /// forward and any typed page number is rejected.
        /// </summary>
        public int MaxPage
        {
            get { return _maxPage; }
            set
            {
                _maxPage = value;
                this.RaisePropertyChanged("MaxPage");
            }
        }
        #endregion

        #region 已选择的Classwork
        /// <summary>
        /// 已选择的Classwork
        /// </summary>
        private Classwork _selectClasswork;
        public Classwork SelectClasswork
        {
            get { return _selectClasswork; }
            set
            {
                _selectClasswork = value;
                this.RaisePropertyChanged("SelectClasswork");
            }
        }
        #endregion

        /// <summary>
        /// The generic commands receive the Classwork or page number passed as the command
        /// parameter by the view.
        /// </summary>
        public ClassworkViewModel()
        {
            InitCommand = new MvvmCommand(ExeInitCommand);
            CheckCommand = new MvvmCommand<Classwork>(ExeCheckCommand);
            AfterClassWorkCommand = new MvvmCommand(ExeAfterClassWorkCommand);
            CheckImageCommand = new MvvmCommand<Classwork>(ExeCheckImageCommand);

            TurnPageCommand = new MvvmCommand<int>(ExeTurnPageCommand);
            TurnFirstPageCommand = new MvvmCommand(ExeTurnFirstPageCommand);
            TurnBeforePageCommand = new MvvmCommand(ExeTurnBeforePageCommand);
            TurnNextPageCommand = new MvvmCommand(ExeTurnNextPageCommand);
            TurnLastPageCommand = new MvvmCommand(ExeTurnLastPageCommand);
        }
        #endregion

        #region 初始执行Command
        public MvvmCommand InitCommand { get; private set; }
        /// <summary>
        /// 初始执行
        /// </summary>
        private void ExeInitCommand()
        {
            // GetPageData already runs its work on a background task, so no extra Task wrapper is
            // used here.
            GetPageData(1);
        }
        #endregion

        #region 查看试题Command
        public MvvmCommand<Classwork> CheckCommand { get; private set; }
        /// <summary>
        /// 查看试题
        /// </summary>
        /// <param name="classwork">Classwork</param>
        private void ExeCheckCommand(Classwork classwork)
        {
            // A record with no QuestionType is shown as a plain resource, matching the subjective
            // label GetPageData gives it; any other record opens the choice view.
            if (string.IsNullOrEmpty(classwork.QuestionType))
            {
                var alert = new Alert(new ResourceView(classwork));
                alert.ShowDialog();
            }
            else
            {
                var alert = new Alert(new ResourceChooseView(classwork));
                alert.ShowDialog();
            }
        }
        #endregion

        #region 查看图片
        public MvvmCommand<Classwork> CheckImageCommand { get; private set; }
        /// <summary>
        /// 查看图片
        /// </summary>
        /// <param name="classwork">Classwork</param>
        private void ExeCheckImageCommand(Classwork classwork)
        {
            // With no image path nothing opens.
            if (string.IsNullOrEmpty(classwork.ImagePath))
            { }
            else
            {
                // ImagePath is relative and is appended to Global.Url to form the address the
                // image view loads.
                var alert = new Alert(new ImageView(Global.Url + classwork.ImagePath));
                alert.ShowDialog();
            }
        }
        #endregion

        #region 布置作业命令
        public MvvmCommand AfterClassWorkCommand { get; private set; }
        /// <summary>
        /// 布置作业命令 
        /// </summary>
        private void ExeAfterClassWorkCommand()
        {
            // The dialog is modal, and the list is not reloaded after it closes.
            var alert = new Alert(new HomeWorkEditView());
            alert.ShowDialog();
        }
        #endregion

        #region 切换页数

        #region 页数输入查询
        public MvvmCommand<int> TurnPageCommand { get; private set; }
        /// <summary>
        /// 页数输入查询
        /// </summary>
        /// <param name="turnPage">页数</param>
        private async void ExeTurnPageCommand(int turnPage)
        {
            // Both bounds use the last MaxPage from the server, e.g. with MaxPage 5 an input of 7
            // is rejected and 5 is accepted.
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
            // NowPage is not set here because GetPageData sets it to the requested page.
            await Task.Factory.StartNew(() => { this.GetPageData(turnPage); });
        }
        #endregion

        #region 跳转到第一页
        public MvvmCommand TurnFirstPageCommand { get; private set; }
        /// <summary>
        /// 跳转到第一页
        /// </summary>
        private async void ExeTurnFirstPageCommand()
        {
            await Task.Factory.StartNew(() => { this.GetPageData(1); });
        }
        #endregion

        #region 跳转到前一页
        public MvvmCommand TurnBeforePageCommand { get; private set; }
        /// <summary>
        /// 跳转到前一页
        /// </summary>
        private async void ExeTurnBeforePageCommand()
        {
            // NowPage is lowered before the request so the displayed number changes at once, e.g.
            // 3 becomes 2 and page 2 is requested.
            if (NowPage == 1)
                return;
            this.NowPage -= 1;

            await Task.Factory.StartNew(() => { GetPageData(this.NowPage); });
        }
        #endregion

        #region 跳转到下一页
        public MvvmCommand TurnNextPageCommand { get; private set; }
        /// <summary>
        /// 跳转到下一页
        /// </summary>
        private async void ExeTurnNextPageCommand()
        {
            // Raising NowPage first means a quick second click asks for the page after that, and
            // the stale check in GetPageData drops the earlier response.
            if (NowPage >= MaxPage)
                return;
            this.NowPage += 1;

            await Task.Factory.StartNew(() => { GetPageData(this.NowPage); });
        }
        #endregion

        #region 跳转到最后一页
        public MvvmCommand TurnLastPageCommand { get; private set; }
        /// <summary>
        /// 跳转到最后一页
        /// </summary>
        private async void ExeTurnLastPageCommand()
        {
            // Requests whatever MaxPage the last response reported.
            await Task.Factory.StartNew(() => { this.GetPageData(this.MaxPage); });
        }
        #endregion

        #region 切换页数公共方法
        /// <summary>
        /// 切换页数公共方法
        /// </summary>
        private async void GetPageData(int page)
        {
            await Task.Factory.StartNew(() =>
            {
                // NowPage is set before the request so a later navigation can overwrite it and
                // mark this request as stale.
                this.NowPage = page;

                // Class and user values have their single quotes doubled before being placed
                // inside quotes; the type is a fixed literal and results are ordered newest first.
                var sql = string.Format("Class = '{0}' And Type ='{1}' And CreateUser = '{2}' Order By CreateTime Desc", EscapeSqlValue(Global.ClassId), "CLASSROOM", EscapeSqlValue(Global.Operator.User.OriginalId));
                // The page size is Global.AllPageSize and the page index is NowPage.
                var result = HttpUtil.Post<DataResults<Classwork>>("biz/getclassworkpagebysql", Global.AllPageSize, this.NowPage, sql);
                // If another navigation changed NowPage while this request ran, the older response
                // is discarded, e.g. a page 2 response arriving after NowPage became 3 is ignored.
                if (page != this.NowPage)
                    return;
                this.MaxPage = result.MaxPage;
                foreach (var item in result.DataList)
                {
                    // Only records with a blank QuestionType get this label, which means
                    // subjective question; the other records keep the TypeName they arrived with.
                    if (string.IsNullOrEmpty(item.QuestionType))
                    {
                        item.TypeName = "主观题";
                    }
                }
                // Replacing the whole collection raises the ClassworkData change, so bound lists
                // rebind to the new page.
                this.ClassworkData = new ObservableCollection<Classwork>(result.DataList);
            });
        }

        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            // Null becomes an empty string; otherwise each single quote is doubled, e.g. a'b
            // becomes a''b, so the value cannot close the quoted literal.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
        #endregion

        #endregion
    }
}

/*
 * Lists, newest first, the teacher's own AFTERSCHOOL and OVERALL homework for the current class,
 * page by page through PagingViewModel. Each row command opens a dialog for that homework:
 * grading, submission statistics, per-question statistics or recordings. Delete asks for
 * confirmation, posts the homework and reloads the same page on success.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 课后作业界面ViewModel:本班课后作业(AFTERSCHOOL)与套题练习(OVERALL)
    /// </summary>
    internal class HomeWorkViewModel : PagingViewModel
    {
        #region 构造
        private ObservableCollection<Classwork> _classworkData;
        /// <summary>
        /// 作业数据
        /// </summary>
        public ObservableCollection<Classwork> ClassworkData
        {
            get { return _classworkData; }
            set { _classworkData = value; RaisePropertyChanged("ClassworkData"); }
        }

        public HomeWorkViewModel()
        {
            CheckCommand = new MvvmCommand<Classwork>(ExeCheckCommand);
            StatisticsCommand = new MvvmCommand<Classwork>(e => new Alert(new WorkStatisticsView(e)).ShowDialog());
            QuestionStatisticsCommand = new MvvmCommand<Classwork>(e => new Alert(new WorkStatisticsQuestionView(e)).ShowDialog());
            Mp3Command = new MvvmCommand<Classwork>(e => new Alert(new CheckMp3View(e)).ShowDialog());
            DeleteCommand = new MvvmCommand<Classwork>(ExeDeleteCommand);
        }
        #endregion

        #region 命令
        /// <summary>
        /// 批阅:套题练习逐题批阅,课后作业查看学生上传的图片
        /// </summary>
        public MvvmCommand<Classwork> CheckCommand { get; private set; }
        private void ExeCheckCommand(Classwork classwork)
        {
            // OVERALL homework is graded question by question; any other type, in this list
            // AFTERSCHOOL, shows the images uploaded for the whole homework.
            if (classwork.Type == "OVERALL")
                new Alert(new HomeWorkCheckQuestionView(classwork)).ShowDialog();
            else
                new Alert(new ResourceView(classwork)).ShowDialog();
        }

        /// <summary>
        /// 交作业统计
        /// </summary>
        public MvvmCommand<Classwork> StatisticsCommand { get; private set; }

        /// <summary>
        /// 按题交作业统计
        /// </summary>
        public MvvmCommand<Classwork> QuestionStatisticsCommand { get; private set; }

        /// <summary>
        /// 听学生录音
        /// </summary>
        public MvvmCommand<Classwork> Mp3Command { get; private set; }

        /// <summary>
        /// 删除作业(连同提交与下发题目)
        /// </summary>
        public MvvmCommand<Classwork> DeleteCommand { get; private set; }
        private void ExeDeleteCommand(Classwork classwork)
        {
            // Any answer but OK leaves the homework in place.
            if (MessageBox.Show("确定删除作业“" + classwork.Name + "”?", "系统提示", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                return;
            // The reload keeps NowPage, so the list shows the deletion without leaving the page.
            if (HttpUtil.Post<bool>("biz/deleteclasswork", classwork))
                GetPageData(NowPage);
            else
                MessageBox.Show("删除失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        #endregion

        #region 切换页数
        /// <summary>
        /// 切换页数公共方法
        /// </summary>
        protected override async void GetPageData(int page)
        {
            await Task.Factory.StartNew(() =>
            {
                NowPage = page;
                // Single quotes in the user Id are doubled and a null Id becomes empty; e.g. class
                // 3 and user ab'c give Class = '3' And (Type = 'AFTERSCHOOL' Or Type = 'OVERALL')
                // And CreateUser = 'ab''c' Order By CreateTime Desc.
                var sql = string.Format("Class = '{0}' And (Type = 'AFTERSCHOOL' Or Type = 'OVERALL') And CreateUser = '{1}' Order By CreateTime Desc", Global.ClassId, (Global.Operator.User.OriginalId ?? string.Empty).Replace("'", "''"));
                var result = HttpUtil.Post<DataResults<Classwork>>("biz/getclassworkpagebysql", Global.AllPageSize, NowPage, sql);
                // MaxPage comes from the server reply rather than being computed here.
                MaxPage = result.MaxPage;
                ClassworkData = new ObservableCollection<Classwork>(result.DataList);
            });
        }
        #endregion
    }
}

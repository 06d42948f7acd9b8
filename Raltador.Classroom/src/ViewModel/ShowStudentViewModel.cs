/*
 * Shows Global.StudentList, as filled by SettingViewModel.GetClass, as a bindable collection.
 * CheckCommand opens a modal ShowWindow for one student, and ExitCommand closes the Alert hosting
 * this view.
 */
using System.Collections.ObjectModel;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 展示学生视图模型层
    /// </summary>
    internal class ShowStudentViewModel : MvvmNotify
    {
        /// <summary>
        /// 无参构造函数
        /// </summary>
        public ShowStudentViewModel()
        {
            InitCommand = new MvvmCommand(ExeInitCommand);
            CheckCommand = new MvvmCommand<Studend>(ExeCheckCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
        }

        #region 属性相关

        // 学生数据
        private ObservableCollection<Studend> _studentData;

        /// <summary>
        /// 学生属性
        /// </summary>
        public ObservableCollection<Studend> StudentData
        {
            get { return _studentData; }

            set
            {
                _studentData = value;
                RaisePropertyChanged("StudentData");
            }
        }

        #endregion

        #region 初始化

        /// <summary>
        /// 初始化命令
        /// </summary>
        public MvvmCommand InitCommand { get; private set; }

        /// <summary>
        /// 执行初始化命令
        /// </summary>
        async void ExeInitCommand()
        {
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Copies the list's current contents, so later changes to Global.StudentList are
                // not seen until the command runs again. The ObservableCollection constructor
                // rejects a null list.
                StudentData = new ObservableCollection<Studend>(Global.StudentList);
            });
        }

        #endregion

        #region 查看

        /// <summary>
        /// 查看命令
        /// </summary>
        public MvvmCommand<Studend> CheckCommand { get; private set; }

        /// <summary>
        /// 执行查看命令
        /// </summary>
        void ExeCheckCommand(Studend student)
        {
            ShowWindow view = new ShowWindow(student);
            // Modal and no result checked: nothing is reloaded after the window closes.
            view.ShowDialog();
        }

        #endregion

        #region 退出

        /// <summary>
        /// 退出命令
        /// </summary>
        public MvvmCommand ExitCommand { get; private set; }

        /// <summary>
        /// 执行退出命令
        /// </summary>
        void ExeExitCommand()
        {
            // Requires ShowStudentView.View's Tag to hold the hosting Alert.
            Controls.Alert alert = ShowStudentView.View.Tag as Controls.Alert;
            alert.Close();
        }

        #endregion
    }
}

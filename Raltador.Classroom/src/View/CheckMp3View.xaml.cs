/*
 * Shows a CheckMp3ViewModel built from either a Classwork or a Questionsend. Each constructor sets
 * the model as DataContext before InitializeComponent, records the instance in the static View and
 * hooks Loaded. On load the view takes the main window's size minus 60 in each direction and runs
 * InitCommand.
 */
using Raltador.Classroom.Util;
using Raltador.Classroom.ViewModel;
using System.Windows;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// CheckMp3View.xaml 的交互逻辑
    /// </summary>
    public partial class CheckMp3View 
    {
        private CheckMp3ViewModel _model;

        public CheckMp3View(Classwork classwork)
        {
            _model = new CheckMp3ViewModel(classwork);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += CheckMp3View_Loaded;
        }

        void CheckMp3View_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }
        /// <summary>
        /// Mirrors the Classwork constructor step for step; only the argument passed to the view
        /// model differs.
        /// </summary>
        public CheckMp3View(Questionsend send)
        {
            _model = new CheckMp3ViewModel(send);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += CheckMp3View_Loaded;
        }

        #region 类静态变量
        public static CheckMp3View View { get; set; }
        #endregion
    }
}

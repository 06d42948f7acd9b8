/*
 * Sets a new CameraViewModel as DataContext before InitializeComponent, so XAML bindings resolve
 * against it, and stores the instance in the static View. When loaded it sizes itself 60 units
 * smaller than the main window in each direction and runs the model's InitCommand.
 */
using System.Windows;
using Raltador.Classroom.ViewModel;
using Raltador.Classroom.Util;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Db;
using System.IO.Ports;
using System.Windows.Threading;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// CameraView.xaml 的交互逻辑
    /// </summary>
    public partial class CameraView 
    {
        public CameraView()
        {
            _model = new CameraViewModel();
            this.DataContext = _model;
            InitializeComponent();
            this.Loaded += CameraView_Loaded;
            View = this;

        }
        void CameraView_Loaded(object sender, RoutedEventArgs e)
        {
            // Example: a 1280×800 main window gives 1220×740.
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }
        private CameraViewModel _model;

        #region 类静态变量
        public static CameraView View { get; set; }
        #endregion
    }
}

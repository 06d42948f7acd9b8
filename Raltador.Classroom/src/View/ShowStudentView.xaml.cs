/*
 * Code-behind for showing students, backed by a ShowStudentViewModel. The static View points at
 * the instance built most recently. On Loaded the control sizes itself from the main window and
 * then initialises its model.
 */
using System.Windows.Controls;
using System.Windows;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// ShowStudentView.xaml 的交互逻辑
    /// </summary>
    public partial class ShowStudentView : UserControl
    {
        /// <summary>
        /// viewmodel
        /// </summary>
        private ShowStudentViewModel _model;

        /// <summary>
        /// 构造
        /// </summary>
        public ShowStudentView()
        {
            _model = new ShowStudentViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += new RoutedEventHandler(ShowStudentView_Loaded);
        }

        void ShowStudentView_Loaded(object sender, RoutedEventArgs e)
        {
            // Height, like Width, is the main window's actual size less 60, for example 900
            // becomes 840.
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }

        public static ShowStudentView View { get; set; }
    }
}

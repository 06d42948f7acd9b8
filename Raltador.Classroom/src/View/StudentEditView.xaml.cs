/*
 * Code-behind that edits the students of one Classgroup through a StudentEditViewModel set as
 * DataContext and stored in the static View. On Loaded it sizes itself from the main window and
 * runs InitCommand.
 */
using System.Windows;
using System.Windows.Controls;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// StudentEditView.xaml 的交互逻辑
    /// </summary>
    public partial class StudentEditView : UserControl
    {
        /// <summary>
        /// model
        /// </summary>
        private StudentEditViewModel _model;

        /// <summary>
        /// 构造
        /// </summary>
        public StudentEditView(Classgroup group)
        {
            _model = new StudentEditViewModel(group);
            this.DataContext = _model;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(StudentEditView_Loaded);
            View = this;
        }
        private void StudentEditView_Loaded(object sender, RoutedEventArgs e)
        {
            // The control is 60 smaller than the main window in each dimension, read when it
            // loads, so a 1366-wide window gives 1306.
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }
        public static StudentEditView View { get; set; }
    }
}

/*
 * Code-behind that binds a new StudentViewModel as DataContext and publishes the instance through
 * the static View.
 */
using System.Windows.Controls;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// StudentView.xaml 的交互逻辑
    /// </summary>
    public partial class StudentView : UserControl
    {
        /// <summary>
        /// model
        /// </summary>
        private StudentViewModel _model;

        /// <summary>
        /// 构造
        /// </summary>
        public StudentView()
        {
            _model = new StudentViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
        }

        /// <summary>
        /// The constructor does not subscribe this handler, so InitCommand runs here only when
        /// something attaches it to an event.
        /// </summary>
        private void StudentView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _model.InitCommand.Execute(null);
        }

        public static StudentView View { get; set; }
    }
}

/*
 * Code-behind for a resource view that can be built from a student id, a Questionsend or a
 * Classwork. Each constructor hands its argument to the matching ResourceViewModel constructor,
 * sets that model as DataContext and stores the instance in the static View. All three share one
 * Loaded handler.
 */
using System.Windows;
using System.Windows.Controls;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// ResourceView.xaml 的交互逻辑
    /// </summary>
    public partial class ResourceView : UserControl
    {
        /// <summary>
        /// viewmodel
        /// </summary>
        private ResourceViewModel _model;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="studentId"></param>
        public ResourceView(int studentId)
        {
            _model = new ResourceViewModel(studentId);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += new RoutedEventHandler(ResourceView_Loaded);
        }
        public ResourceView(Questionsend send)
        {
            _model = new ResourceViewModel(send);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += new RoutedEventHandler(ResourceView_Loaded);
        }
        public ResourceView(Classwork classwork)
        {
            _model = new ResourceViewModel(classwork);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += new RoutedEventHandler(ResourceView_Loaded);
        }

        /// <summary>
        /// The same sizing applies to every constructor: main window size less 60, read at load
        /// time, after which InitCommand fills the view model.
        /// </summary>
        void ResourceView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }

        public static ResourceView View { get; set; }

    }
}

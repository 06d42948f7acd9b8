/*
 * Code-behind for choosing a resource, built either for a Questionsend or for a Classwork. The
 * constructor chosen also picks which Loaded handler is attached. Both handlers size the control
 * to the main window less 60 and run InitCommand; the Classwork path also collapses the title and
 * fix elements.
 */
using System.Windows;
using System.Windows.Controls;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// ResourceChooseView.xaml 的交互逻辑
    /// </summary>
    public partial class ResourceChooseView : UserControl
    {
        /// <summary>
        /// model
        /// </summary>
        private ResourceChooseViewModel _model;

        /// <summary>
        /// 构造
        /// </summary>
        public ResourceChooseView(Questionsend send)
        {
            _model = new ResourceChooseViewModel(send);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += new RoutedEventHandler(ResourceChooseView_Loaded);
        }
        public ResourceChooseView(Classwork work)
        {
            _model = new ResourceChooseViewModel(work);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += new RoutedEventHandler(ResourceChooseView_LoadedClasswork);
        }

        void ResourceChooseView_LoadedClasswork(object sender, RoutedEventArgs e)
        {
            // Collapsed hides these elements and also removes them from layout, so the rest of the
            // content moves up into their space.
            title.Visibility = System.Windows.Visibility.Collapsed;
            fix.Visibility = System.Windows.Visibility.Collapsed;
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }

        /// <summary>
        /// Used for the Questionsend constructor, where the title and fix elements stay visible.
        /// </summary>
        void ResourceChooseView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }

        public static ResourceChooseView View { get; set; }
    }
}

/*
 * Shows a question image from a file path. The path goes to a view model that is bound as the data
 * context, and on Loaded the control sizes itself 60 units smaller than the main window in each
 * direction.
 */
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// ImageSeeQuestionView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageSeeQuestionView : UserControl
    {
        #region Model
        private ImageSeeQuestionViewModel _model;
        #endregion

        public static ImageSeeQuestionView View { get; set; }

        #region ctor
        public ImageSeeQuestionView(string path)
        {
            _model = new ImageSeeQuestionViewModel(path);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += ImageSeeQuestionView_Loaded;
        }

        private void ImageSeeQuestionView_Loaded(object sender, RoutedEventArgs e)
        {
            // With a 1280×800 window, the control becomes 1220×740.
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
        }
        #endregion

    }
}

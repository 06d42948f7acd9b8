/*
 * Shows a resource image under an ink layer, with toggle buttons that mark points. Toggle clicks
 * pass the button's PointDataClass tag to the view model's CheckCommand. The other handlers only
 * change the ink canvas: size buttons switch back to Ink mode, colour buttons change only the
 * colour, the eraser switches to point erasing and clear removes strokes. On load the pen turns
 * red and the image takes the canvas's size.
 */
using Primitives = System.Windows.Controls.Primitives;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// ImageSeePointView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageSeePointView : UserControl
    {
        #region Model
        private ImageSeePointViewModel _model;
        #endregion

        public static ImageSeePointView View { get; set; }

        #region ctor
        public ImageSeePointView(Model.Db.Resource res)
        {
            // The size is set in the constructor, so MainWindow.Wind must already exist and be
            // laid out when this view is created.
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model = new ImageSeePointViewModel(res);

            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += ImageSeePointView_Loaded;
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // The direct cast needs each toggle button's Tag to hold a PointDataClass. Any other
            // tag type throws, and a null Tag passes null to CheckCommand.
            var tag = (PointDataClass)((Primitives.ToggleButton)sender).Tag;
            _model.CheckCommand.Execute(tag);
        }

        #endregion
        #region Method

        private void btnSize3_Click(object sender, RoutedEventArgs e)
        {
            // Each size button resets EditingMode to Ink because the eraser button leaves the
            // canvas in EraseByPoint. Width and height are kept equal.
            inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            inkCanvas.DefaultDrawingAttributes.Height = 3;
            inkCanvas.DefaultDrawingAttributes.Width = 3;
        }
        private void btnSize6_Click(object sender, RoutedEventArgs e)
        {
            inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            inkCanvas.DefaultDrawingAttributes.Height = 6;
            inkCanvas.DefaultDrawingAttributes.Width = 6;
        }
        private void btnSize9_Click(object sender, RoutedEventArgs e)
        {
            inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            inkCanvas.DefaultDrawingAttributes.Height = 9;
            inkCanvas.DefaultDrawingAttributes.Width = 9;
        }
        private void btnSize12_Click(object sender, RoutedEventArgs e)
        {
            inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            inkCanvas.DefaultDrawingAttributes.Height = 12;
            inkCanvas.DefaultDrawingAttributes.Width = 12;
        }

        private void btnColorBlack_Click(object sender, RoutedEventArgs e)
        {
            // The colour buttons change only the colour. After erasing, the canvas stays in eraser
            // mode until a size button is pressed.
            inkCanvas.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Black;
        }

        private void btnColorRed_Click(object sender, RoutedEventArgs e)
        {
            inkCanvas.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Red;
        }

        private void btnColorGreen_Click(object sender, RoutedEventArgs e)
        {
            inkCanvas.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Green;
        }

        private void btnColorBlue_Click(object sender, RoutedEventArgs e)
        {
            inkCanvas.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Blue;
        }

        private void btnErasing_Click(object sender, RoutedEventArgs e)
        {
            // Sets the eraser and the drawing size to 10 before switching to point erase; the
            // drawing size stays in place when Ink mode resumes, until a size button is pressed.
            inkCanvas.DefaultDrawingAttributes.Height = 10;
            inkCanvas.DefaultDrawingAttributes.Width = 10;
            inkCanvas.EraserShape = new System.Windows.Ink.RectangleStylusShape(10, 10);
            inkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Removes all strokes but keeps the colour, size and editing mode.
            inkCanvas.Strokes.Clear();
        }

        private void ImageSeePointView_Loaded(object sender, RoutedEventArgs e)
        {
            inkCanvas.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Red;
            // Copies the canvas's laid-out size to the image once at load so the two overlap;
            // later changes to the canvas size are not copied.
            photoImage.Height = inkCanvas.ActualHeight;
            photoImage.Width = inkCanvas.ActualWidth;
        }
        #endregion
    }
}

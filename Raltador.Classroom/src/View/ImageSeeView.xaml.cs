/*
 * Shows a resource image under an ink layer so it can be drawn on. The constructor sizes the
 * control from the main window and then builds and binds the view model. The button handlers only
 * change the ink canvas: size buttons return to Ink mode, colour buttons set the colour, the
 * eraser switches to point erasing and clear removes strokes. Loading sets a red pen and fits the
 * image to the canvas.
 */
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// ImageSeeView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageSeeView : UserControl
    {
        #region Model
        private ImageSeeViewModel _model;
        #endregion

        public static ImageSeeView View { get; set; }

        #region ctor
        public ImageSeeView(Model.Db.Resource res)
        {
            // The size is set before InitializeComponent and before Loaded, so MainWindow.Wind
            // must already be laid out; an 800×600 window gives 740×540.
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model = new ImageSeeViewModel(res);

            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += ImageSeeView_Loaded;
        }
        #endregion
        #region Method

        private void btnSize3_Click(object sender, RoutedEventArgs e)
        {
            // Setting Ink here is what ends eraser mode. Width and height change together, so the
            // pen tip keeps an equal width and height.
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
            // The colour buttons leave the editing mode unchanged, so choosing a colour while
            // erasing keeps the eraser active.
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
            // The eraser takes a 10×10 shape and leaves the attributes at 10×10; drawing
            // afterwards without choosing a size uses that width.
            inkCanvas.DefaultDrawingAttributes.Height = 10;
            inkCanvas.DefaultDrawingAttributes.Width = 10;
            inkCanvas.EraserShape = new System.Windows.Ink.RectangleStylusShape(10, 10);
            inkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Only strokes are removed; the pen settings and the image stay as they are.
            inkCanvas.Strokes.Clear();
        }

        private void ImageSeeView_Loaded(object sender, RoutedEventArgs e)
        {
            inkCanvas.DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Red;
            // The image is matched to the canvas's actual size once, at load; if the canvas is
            // resized later, the image is not updated.
            photoImage.Height = inkCanvas.ActualHeight;
            photoImage.Width = inkCanvas.ActualWidth;
        }
        #endregion
    }
}

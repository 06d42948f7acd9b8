/*
 * Provides a multi-page whiteboard: InkCanvasList holds one InkCanvas per page, SelectIndex names
 * the page shown inside the border element, and the count text shows the position as
 * "current/total". The pen size, color, eraser and clear buttons act only on the selected page.
 * Pages are created by newInkCanvas, which always makes the new page current, and Loaded creates
 * the first page when none exists, so every handler that indexes InkCanvasList depends on that
 * having run. Uploading renders the current page to a PNG, shrinks it to a thumbnail and posts it
 * with the class id; importing hands a thumbnail of a chosen file to the view model.
 */
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.ViewModel;
using Clipboard = System.Windows.Forms.Clipboard;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using IDataObject = System.Windows.IDataObject;
using Point = System.Windows.Point;
using System.Windows.Input;
using Raltador.Classroom.Util;
using System;
using System.Collections.Generic;
using Microsoft.Win32;
namespace Raltador.Classroom.View
{
    /// <summary>
    ///     TeachView.xaml 的交互逻辑
    /// </summary>
    public partial class TeachView : UserControl
    {
        /// <summary>
        /// Set in the constructor, so it refers to the most recently constructed instance.
        /// </summary>
        public static TeachView View { get; set; }
        public TeachViewModel _model;
        /// <summary>
        /// This class only appends to the list, so a page keeps its index for as long as the view
        /// lives.
        /// </summary>
        public List<InkCanvas> InkCanvasList = new List<InkCanvas>();  //画板
        /// <summary>
        /// Kept within 0..Count-1 by newInkCanvas and the back and next handlers; every toolbar
        /// handler indexes InkCanvasList with it.
        /// </summary>
        public int SelectIndex = 0;

        /// <summary>
        ///     构造方法
        /// </summary>
        public TeachView()
        {
            _model = new TeachViewModel();
            DataContext = _model;
            InitializeComponent();
            View  =this;
            this.Loaded += TeachView_Loaded;
        }

        private void TeachView_Loaded(object sender, RoutedEventArgs e)
        {
            _model.InitCommand.Execute(null);
            // Loaded can fire again when the control is re-added to the visual tree, so the first
            // page is created only while the list is still empty.
            if(InkCanvasList.Count < 1)
            {
                newInkCanvas();
            }
        }
        /// <summary>
        /// Each size button also switches the page back to Ink mode, so choosing a size leaves
        /// eraser mode; width and height are set equal so the tip has the chosen size in both
        /// directions.
        /// </summary>
        private void btnSize3_Click(object sender, RoutedEventArgs e)
        {
            InkCanvasList[SelectIndex].EditingMode = InkCanvasEditingMode.Ink;
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Height = 3.0f;
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Width = 3.0f;
        }

        private void btnSize6_Click(object sender, RoutedEventArgs e)
        {
            InkCanvasList[SelectIndex].EditingMode = InkCanvasEditingMode.Ink;
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Height = 6.0f;
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Width = 6.0f;
        }

        private void btnSize9_Click(object sender, RoutedEventArgs e)
        {
            InkCanvasList[SelectIndex].EditingMode = InkCanvasEditingMode.Ink;
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Height = 9.0f;
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Width = 9.0f;
        }

        private void btnSize12_Click(object sender, RoutedEventArgs e)
        {
            InkCanvasList[SelectIndex].EditingMode = InkCanvasEditingMode.Ink;
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Height = 12.0f;
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Width = 12.0f;
        }

        /// <summary>
        /// Color buttons change only the color and leave the editing mode alone, so picking a color
        /// while erasing keeps the eraser active.
        /// </summary>
        private void btnColorBlack_Click(object sender, RoutedEventArgs e)
        {
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Black;
        }

        private void btnColorRed_Click(object sender, RoutedEventArgs e)
        {
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Red;
        }

        private void btnColorGreen_Click(object sender, RoutedEventArgs e)
        {
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Green;
        }

        private void btnColorBlue_Click(object sender, RoutedEventArgs e)
        {
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Color = System.Windows.Media.Colors.Blue;
        }

        private void btnErasing_Click(object sender, RoutedEventArgs e)
        {
            // The eraser's size is its own shape, set here to 10; the pen size is also set to 10
            // and stays so until a size button is pressed.
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Height = 10.0f;
            InkCanvasList[SelectIndex].DefaultDrawingAttributes.Width = 10.0f;
            InkCanvasList[SelectIndex].EraserShape = new RectangleStylusShape(10.0, 10.0);
            // EraseByPoint removes only the parts of strokes under the eraser shape, not whole
            // strokes.
            InkCanvasList[SelectIndex].EditingMode = InkCanvasEditingMode.EraseByPoint;
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Image children stay on the page with their Source cleared, including the empty Image
            // every page gets in newInkCanvas, and only then are the strokes removed.
            foreach (var child in InkCanvasList[SelectIndex].Children)
            {
                if(child is System.Windows.Controls.Image)
                {
                    (child as System.Windows.Controls.Image).Source = null;
                }
            }
            InkCanvasList[SelectIndex].Strokes.Clear();
        }

        public void UploadImage_Click(object sender, RoutedEventArgs e)
        {
            // SaveToImage writes the render into the application base directory, the folder the
            // path below reads it from.
            SaveToImage(InkCanvasList[SelectIndex], "upload.png");
            string imagePath = AppDomain.CurrentDomain.BaseDirectory + "\\" + "upload.png";
            byte[] thumbnailByte =ImageUtil.GetThumbnail(imagePath,1);
            // Posts the thumbnail bytes together with Global.ClassId; the boolean result alone
            // decides between the success and the error message.
            bool result = HttpUtil.Post<bool>("biz/insertscreen", Global.ClassId,thumbnailByte);
            if(result)
            {
                // Records that a shared screen is open; CloseUpload_Click clears it again.
                Global.IsOpenServerImage = true;
                MessageBox.Show("已同步画面.", "系统提示");
            }
            else
            {
                MessageBox.Show("同步画面失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void CloseUpload_Click(object sender, RoutedEventArgs e)
        {
            // Only the class id is sent; the flag is cleared only when the server reports success,
            // so a failed close leaves it set.
            bool result = HttpUtil.Post<bool>("biz/closescreen", Global.ClassId);
            if (result)
            {
                Global.IsOpenServerImage = false;
                MessageBox.Show("已关闭同步画面.", "系统提示");
            }
            else
            {
                MessageBox.Show("同步画面关闭失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        /// <summary>
        /// 保存为图片
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="fileName"></param>
        private void SaveToImage(FrameworkElement ui, string fileName)
        {
            // FileMode.Create overwrites the previous render each time. The file lies in the
            // application base directory, whatever the working directory is.
            FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "\\" + fileName, FileMode.Create);
            // Sized to the element's rendered size at 96 DPI, so one pixel equals one
            // device-independent unit; the int cast truncates, e.g. an 800.6 x 600.2 canvas gives
            // an 800 x 600 image. Rendering the canvas includes its Image child as well as its
            // strokes.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)ui.ActualWidth, (int)ui.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(ui);
            System.Windows.Media.Imaging.PngBitmapEncoder encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bmp));
            encoder.Save(fs);
            fs.Close();
        }
        /// <summary>
        /// 导入图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + "\\";
            dlg.Filter = "图像文件|*.png;*.jpg;*.bmp;*gif|所有文件|*.*";
            dlg.RestoreDirectory = true;
            dlg.FilterIndex = 1;
            // Cancelling the dialog leaves the view model's previous ImageBytes unchanged.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The view model receives thumbnail bytes, not the file path.
                _model.ImageBytes = ImageUtil.GetThumbnail(dlg.FileName, 1);
            }
        }


        private void Addboard_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The added page becomes the current one, whichever page was shown before.
            newInkCanvas();
        }

        private void Backboard_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Already on the first page, so there is nothing to go back to.
            if(SelectIndex == 0)
            {
                return;
            }
            else
            {
                SelectIndex--;
                // A WPF element can have only one parent, so the border is emptied before the
                // selected canvas is added; this also detaches the page shown until now.
                border.Children.Clear();
                border.Children.Add(InkCanvasList[SelectIndex]);
                // The counter is 1-based: SelectIndex 1 in a list of 3 shows "2/3".
                count.Text = SelectIndex + 1 + "/" + InkCanvasList.Count;
            }
        }

        private void Nextboard_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Stops at the last page: with 3 pages and SelectIndex 2, the test 2 < 3 holds and
            // nothing changes.
            if(InkCanvasList.Count - 1 < SelectIndex + 1)
            {
                return;
            }
            else
            {
                SelectIndex++;
                border.Children.Clear();
                border.Children.Add(InkCanvasList[SelectIndex]);
                count.Text = SelectIndex + 1 + "/" + InkCanvasList.Count;

            }
        }

        private void newInkCanvas()
        {
            // Each new page starts with a red 3-unit pen and one empty Image child; it replaces
            // the page shown in border, is appended, and becomes current, so the counter reads
            // "n/n".
            InkCanvas newInk = new InkCanvas();
            newInk.DefaultDrawingAttributes = new DrawingAttributes();
            newInk.DefaultDrawingAttributes.Color = Colors.Red;
            newInk.DefaultDrawingAttributes.Width = 3.0f;
            newInk.DefaultDrawingAttributes.Height = 3.0f;
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            newInk.Children.Add(image);
            border.Children.Clear();
            border.Children.Add(newInk);
            InkCanvasList.Add(newInk);
            SelectIndex = InkCanvasList.Count - 1;
            count.Text = InkCanvasList.Count + "/" + InkCanvasList.Count;
        }
    }
}

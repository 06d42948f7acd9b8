/*
 * A small floating window that stays above other windows and offers a screen capture and a way
 * back to the main window. On load it is made topmost and placed using the main window's size, and
 * it subscribes to the events of its own ScreenCaputre. A capture hides it, takes the image,
 * encodes it as JPEG bytes, then closes it, shows the main window, switches to TEACH through the
 * main view's menu command and hands the bytes to the teach view model. Every close shows
 * MainWindow.Wind again.
 */
using RisCaptureLib;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.SOA;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Classroom.ViewModel;
using Bitmap = System.Drawing.Bitmap;
using Clipboard = System.Windows.Clipboard;
using Rectangle = System.Drawing.Rectangle;
using MouseEventHandler = System.Windows.Forms.MouseEventHandler;

namespace Raltador.Classroom
{
    /// <summary>
    /// MinSizeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MinSizeWindow : Window
    {
        /// <summary>
        /// Last known position, kept current by LocationChanged; Move_Click compares it with the
        /// position read before a drag to tell a click from a move.
        /// </summary>
        private double _top = 0;
        private double _left = 0;
        /// <summary>
        /// One capture helper per window; the size of its previous capture is passed back into it
        /// on the next capture.
        /// </summary>
        private readonly ScreenCaputre screenCaputre = new ScreenCaputre();

        //鼠标移动
        private void MinSizeWindow_LocationChanged(object sender, EventArgs e)
        {
            _top = Top;
            _left = Left;
        }
        public MinSizeWindow()
        {
            InitializeComponent();
            // Each new instance replaces the static Wind, which refers to the most recently
            // created window even after it is closed.
            Wind = this;
            this.Loaded += MinSizeWindow_Loaded;
            LocationChanged += MinSizeWindow_LocationChanged;
            Closed += MinSizeWindow_Closed;
        }
        /// <summary>
        /// Runs on every close, including those from the two button handlers, which also show the
        /// main window themselves.
        /// </summary>
        private void MinSizeWindow_Closed(object sender, EventArgs e)
        {
            MainWindow.Wind.Show();
        }

        #region 加载
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);
        const int SWP_SHOWWINDOW = 0x0040;
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

        //窗体加载
        private void MinSizeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var h = new WindowInteropHelper(this).Handle;
            // HWND_TOPMOST keeps the window above non-topmost windows even when it loses focus;
            // the 0,0 position is replaced right after by Top and Left.
            SetWindowPos(h, HWND_TOPMOST, 0, 0, 100, 200, SWP_SHOWWINDOW);
            WindowStartupLocation = WindowStartupLocation.Manual;
            // Placed from the main window's size, not its position: a 1920×1080 main window gives
            // Top 780 and Left 1820.
            Top = MainWindow.Wind.ActualHeight - 300;
            Left = MainWindow.Wind.ActualWidth - 100;
            // Subscribed on load, not in the constructor, so the handlers are attached only once
            // the window has loaded.
            screenCaputre.ScreenCaputred += OnScreenCaputred;
            screenCaputre.ScreenCaputreCancelled += OnScreenCaputreCancelled;
        }
        #endregion

        #region 截屏
        /// <summary>
        /// Shows the window hidden by ButtonCutScreen_Click again; any exception, such as one from
        /// showing a window that is already closed, is discarded.
        /// </summary>
        private void OnScreenCaputreCancelled(object sender, EventArgs e)
        {
            try
            {
                Show();
                Focus();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Null until the first capture, then handed to StartCaputre on each later capture.
        /// </summary>
        private System.Windows.Size? lastSize = null;
        private void OnScreenCaputred(object sender, ScreenCaputredEventArgs e)
        {
            lastSize = new System.Windows.Size(e.Bmp.Width, e.Bmp.Height);
            Show();
            // Puts the image on the clipboard, separately from the byte array that
            // ButtonCutScreen_Click builds from screenCaputre.Bmp.
            Clipboard.SetImage(e.Bmp);
        }

        #region 静态变量
        public static MinSizeWindow Wind { get; set; }
        #endregion
        #endregion

        #region 截屏
        private void OnScreenCapturedBitmap(object sender, ScreenCaputredBitmapEventArgs e)
        {
            Bitmap FoundFaceBitmap = e.bBitMap;
        }
        private void ButtonCutScreen_Click(object sender, RoutedEventArgs e)
        {
            // The last step writes into TeachView.View._model, so a teach view with a model must
            // already exist; otherwise the user is told and nothing is captured.
            if (TeachView.View == null || TeachView.View._model == null)
            {
                System.Windows.MessageBox.Show("请先进入教学模式再执行此操作.", "系统提示", System.Windows.MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            Hide();
            // Blocks the UI thread for half a second after hiding so the window can leave the
            // screen before the capture starts.
            System.Threading.Thread.Sleep(500);
            screenCaputre.StartCaputre(30, lastSize);
            // With no bitmap the method stops here, and only the capture event handlers show the
            // hidden window again.
            if (screenCaputre.Bmp == null)
            {
                return;
            }
            byte[] imageByte = Bitmap2Byte(screenCaputre.Bmp);

            // The TEACH menu command runs first. ImageBytes is set only afterwards, so it reaches
            // TeachView.View as it stands after the switch.
            MainView.View.MainGrid.Children.Clear();
            // Close raises Closed, whose handler already shows the main window before the explicit
            // Show below.
            Close();
            MainWindow.Wind.Show();
            ViewModel.Menu model = new ViewModel.Menu();
            model.FunName = "TEACH";
            MainView.View._model.ClickMenuCommand.Execute(model);
            TeachView.View._model.ImageBytes = imageByte;
        }
        #endregion

        #region 居中窗口
        private void ButtonBackToMain_Click(object sender, RoutedEventArgs e)
        {
            Close();
            MainWindow.Wind.Show();
        }
        private double _oldtop = 0.0;
        private double _oldleft = 0.0;
        private void Move_Click(object sender, MouseButtonEventArgs e)
        {
            _oldtop = Top;
            _oldleft = Left;
            //判断如果不是拖动，则为单机，随后取消显示
            this.DragMove();
            // DragMove returns when the button is released. If LocationChanged left _top and _left
            // equal to the position read before the drag, the window did not move and the press
            // counts as a click. Example: Top 500 before and 450 after gives _top 450 against
            // _oldtop 500, so nothing toggles.
            if (_top == _oldtop && _oldleft == _left)
            {
                // Only Collapsed and Visible are handled; a Hidden stack stays Hidden.
                switch (FunctionButtonStack.Visibility)
                {
                    case Visibility.Collapsed:
                        FunctionButtonStack.Visibility = Visibility.Visible;
                        break;

                    case Visibility.Visible:
                        FunctionButtonStack.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }
        #endregion

        #region 截取全屏
        /// <summary>
        /// 获取全屏快照(错误则返回NULL，正确则返回字节组)
        /// </summary>
        /// <returns></returns>
        public byte[] GetScreenSnapshot()
        {
            byte[] imgBuffer;
            try
            {
                // VirtualScreen spans every monitor and can start at negative coordinates: with a
                // 1920-wide monitor left of the primary, X is -1920 and Width 3840, and
                // CopyFromScreen maps that origin to pixel 0,0 of the bitmap.
                var bounds = System.Windows.Forms.SystemInformation.VirtualScreen;
                // Any failure from creating the bitmap, copying the screen or encoding is caught
                // below and returned as null.
                using (var bmp = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format64bppPArgb))
                {
                    using (var g = System.Drawing.Graphics.FromImage(bmp))
                    {
                        g.CopyFromScreen(bounds.X, bounds.Y, 0, 0, bounds.Size, System.Drawing.CopyPixelOperation.SourceCopy);
                    }
                    imgBuffer = Bitmap2Byte(bmp);
                }
            }
            catch (Exception) { imgBuffer = null; }
            return imgBuffer;
        }
        #endregion

        #region 内部函数
        /// <summary>
        /// Bitmap 2 byte
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        private byte[] Bitmap2Byte(Bitmap bitmap)
        {
            // Encodes as JPEG, rewinds the stream and reads its whole length into an array of
            // exactly that size.
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Jpeg);
                var data = new byte[stream.Length];
                stream.Seek(0, SeekOrigin.Begin);
                stream.Read(data, 0, Convert.ToInt32(stream.Length));
                return data;
            }
        }


        #endregion

    }
}

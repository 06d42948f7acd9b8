// Stand-in for RisCaptureLib (region screen grab used by MinSizeWindow): StartCaputre captures
// nothing and raises ScreenCaputreCancelled, so Bmp stays null.
using System;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace RisCaptureLib
{
    public class ScreenCaputre
    {
        public event EventHandler<ScreenCaputredEventArgs> ScreenCaputred;
        public event EventHandler ScreenCaputreCancelled;

        /// <summary>
        /// 最后截取的图像
        /// </summary>
        public Bitmap Bmp { get; private set; }

        public void StartCaputre(int timeOutSeconds, System.Windows.Size? defaultSize)
        {
            ScreenCaputreCancelled?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ScreenCaputredEventArgs : EventArgs
    {
        public BitmapSource Bmp { get; set; }
    }

    public class ScreenCaputredBitmapEventArgs : EventArgs
    {
        public Bitmap bBitMap { get; set; }
    }
}

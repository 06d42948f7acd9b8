// Stand-in for WPFMediaKit (DirectShow camera): the capture element CameraView shows and the list
// of video inputs CameraViewModel offers. It shows no picture and finds no camera.
using System.Windows;

namespace WPFMediaKit.DirectShow.Controls
{
    public class VideoCaptureElement : FrameworkElement
    {
        /// <summary>
        /// 摄像头名称
        /// </summary>
        public string VideoCaptureSource { get; set; }
    }

    public static class MultimediaUtil
    {
        /// <summary>
        /// 本机视频输入设备名称
        /// </summary>
        public static string[] VideoInputNames => new string[0];
    }
}

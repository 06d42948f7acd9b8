/*
 * Turns a WPF window into a borderless, non-resizable window that covers the primary screen. It
 * clears the window chrome, pins the window to the origin, sizes it to the primary screen and then
 * maximizes it.
 */
using System.Windows;

namespace Raltador.Classroom.Util
{
    /// <summary>
    /// 窗体操作
    /// </summary>
    public static class WindowMethod
    {
        /// <summary>
        /// 无边框全屏显示
        /// </summary>
        public static void GoFullscreen(Window window)
        {
            window.WindowStyle = WindowStyle.None;
            window.ResizeMode = ResizeMode.NoResize;
            window.Left = 0;
            window.Top = 0;
            window.Width = SystemParameters.PrimaryScreenWidth;
            window.Height = SystemParameters.PrimaryScreenHeight;
            window.WindowState = WindowState.Maximized;
        }
    }
}

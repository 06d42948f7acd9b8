/*
 * Shows any element in a transparent, borderless window centred on screen and sized to its
 * content; the window stored in the element's Tag lets that element close it.
 */
using System.Windows;
using System.Windows.Media;

namespace Raltador.Classroom.Controls
{
    /// <summary>
    /// 承载一个视图的无边框弹出窗口；视图的 Tag 指向本窗口，以便视图模型关闭它
    /// </summary>
    public class Alert : Window
    {
        public Alert(FrameworkElement content)
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = content;
            content.Tag = this;
        }
    }
}

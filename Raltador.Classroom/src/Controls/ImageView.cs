/*
 * Displays an image loaded from a URL, capped at the primary screen size; a left click closes the
 * hosting Alert and does nothing when not hosted in one.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Raltador.Classroom.Controls
{
    /// <summary>
    /// 显示一张网络图片，单击关闭承载它的 Alert
    /// </summary>
    public class ImageView : UserControl
    {
        public ImageView(string url)
        {
            MaxWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
            MaxHeight = System.Windows.SystemParameters.PrimaryScreenHeight;
            Content = new Image { Source = new BitmapImage(new Uri(url)) };
            MouseLeftButtonUp += (s, e) => (Tag as Alert)?.Close();
        }
    }
}

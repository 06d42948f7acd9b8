/*
 * Builds an overlay sized to the primary screen, with a centred white waiting text on a dark
 * translucent layer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Raltador.Classroom.Controls
{
    /// <summary>
    /// 等待遮罩：盖住整个屏幕的半透明层
    /// </summary>
    public class MaskView : UserControl
    {
        public MaskView()
        {
            Width = SystemParameters.PrimaryScreenWidth;
            Height = SystemParameters.PrimaryScreenHeight;
            // Alpha 0x80 is 128 of 255, so the black layer is about half transparent.
            Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
            Content = new TextBlock
            {
                Text = "请稍候...",
                Foreground = Brushes.White,
                FontSize = 24,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }
    }
}

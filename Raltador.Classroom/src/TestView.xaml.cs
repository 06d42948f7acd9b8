/*
 * A window that only loads its XAML, with no state or logic of its own.
 */
using System.Windows;

namespace Raltador.Classroom
{
    /// <summary>
    /// TestView.xaml 的交互逻辑
    /// </summary>
    public partial class TestView : Window
    {
        public TestView()
        {
            InitializeComponent();
        }
    }
}

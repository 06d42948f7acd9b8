/*
 * Code-behind with no logic beyond building the XAML-defined content.
 */
using System.Windows.Controls;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// ResourceGroupView.xaml 的交互逻辑
    /// </summary>
    public partial class ResourceGroupView : UserControl
    {
        public ResourceGroupView()
        {
            InitializeComponent();
        }
    }
}

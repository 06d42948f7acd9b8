/*
 * Hosts the homework editing screen. The constructor creates the view model and sets it as the
 * data context before InitializeComponent so XAML bindings find it, then stores the instance in
 * the static View property.
 */
using Raltador.Classroom.ViewModel;
using System.Windows.Controls;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// HomeWorkEditView.xaml 的交互逻辑
    /// </summary>
    public partial class HomeWorkEditView : UserControl
    {
        #region Model
        private HomeWorkEditViewModel _model;
        #endregion

        public static HomeWorkEditView View { get; set; }

        #region ctor
        public HomeWorkEditView()
        {
            _model = new HomeWorkEditViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
        }
        #endregion
    }
}

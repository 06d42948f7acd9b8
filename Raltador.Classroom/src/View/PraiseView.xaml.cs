/*
 * Code-behind for the praise control: it binds a new PraiseViewModel, exposes itself through the
 * static View property and runs InitCommand on load. It passes group check box clicks on to the
 * model.
 */
using System.Windows;
using System.Windows.Controls;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// PraiseView.xaml 的交互逻辑
    /// </summary>
    public partial class PraiseView : UserControl
    {
        /// <summary>
        /// viewmodel
        /// </summary>
        private PraiseViewModel _model;

        /// <summary>
        /// 构造
        /// </summary>
        public PraiseView()
        {
            _model = new PraiseViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += (s, e) => _model.InitCommand.Execute(null);
        }

        /// <summary>
        /// 勾选或取消一个组：组内学生随组的勾选状态一起选中或取消
        /// </summary>
        private void Group_Click(object sender, RoutedEventArgs e)
        {
            // The clicked check box's data context is the Classgroup row it is bound to; the cast
            // throws if another kind of sender or context reaches this handler.
            _model.SelectAllStudent((Classgroup)((CheckBox)sender).DataContext);
        }

        public static PraiseView View { get; set; }
    }
}

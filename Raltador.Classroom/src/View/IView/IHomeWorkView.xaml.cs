/*
 * Hosts a user control whose data context is an IHomeWorkViewModel created in the constructor, and
 * records the most recently built instance in the static View property. On Loaded the control
 * sizes itself 60 units smaller than the main window and runs the model's init command. Each tree
 * selection passes the selected node's Code to the model's question command.
 */
using System.Windows.Controls;
using System.Windows;
using Raltador.Classroom.ViewModel.WE;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Util;
using Raltador.Classroom.Model;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.ViewModel.IViewModel;

namespace Raltador.Classroom.View.IView
{
    /// <summary>
    ///     IHomeWorkView.xaml 的交互逻辑
    /// </summary>
    public partial class IHomeWorkView : UserControl
    {
        public static IHomeWorkView View { get; set; }
        private IHomeWorkViewModel _model;
        public IHomeWorkView()
        {
            _model = new IHomeWorkViewModel();
            DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += IHomeWorkView_Loaded;
        }

        private void IHomeWorkView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }

        private void tvProperties_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // NewValue is null when the tree ends up with no selected item; returning here avoids
            // casting null and reading its Code.
            if (e.NewValue == null)
            {
                return;
            }
            TreeListViewClass node = (TreeListViewClass)e.NewValue;

            _model.GetQuestionCommand.Execute(node.Code);
        }
    }
}

/*
 * Hosts the video list control: the constructor makes a WeClassVideoViewModel the data context and
 * records the instance in the static View property, every Loaded runs the model's init command,
 * and choosing a tree node sends that node's Code to the model's question command.
 */
using System.Windows.Controls;
using System.Windows;
using Raltador.Classroom.ViewModel.WE;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Util;
using Raltador.Classroom.Model;
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.View.WE
{
    /// <summary>
    ///     WeClassVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class WeClassVideoView : UserControl
    {
        public static WeClassVideoView View { get; set; }
        private WeClassVideoViewModel _model;
        public WeClassVideoView()
        {
            _model = new WeClassVideoViewModel();
            DataContext = _model;
            InitializeComponent();
            View = this;
            // Unlike the edit view, init runs on every Loaded, not only the first.
            this.Loaded += (s, e) => _model.InitCommand.Execute(null);
        }
        private void tvProperties_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue == null)
            {
                return;
            }
            TreeListViewClass node = (TreeListViewClass)e.NewValue;
            _model.GetQuestionCommand.Execute(node.Code);
        }
    }
}

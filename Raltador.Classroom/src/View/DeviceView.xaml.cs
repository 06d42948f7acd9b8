/*
 * Sets a new DeviceViewModel as DataContext, records the instance in the static View and runs
 * InitCommand on load; unlike the other views, it does not size itself.
 */
using System.Windows;
using System.Windows.Controls;
using Raltador.Classroom.View;
using Raltador.Classroom.Util;

using Raltador.Classroom.ViewModel;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Biz;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// Interaction logic for DeviceView.xaml
    /// </summary>
    public partial class DeviceView 
    {
        private DeviceViewModel _model;

        public DeviceView()
        {
            _model = new DeviceViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            // Loaded fires again whenever the view re-enters the visual tree, so InitCommand can
            // run more than once per instance.
            this.Loaded += (s, e) => _model.InitCommand.Execute(null);
        }        

        #region 类静态变量
        public static DeviceView View { get; set; }
        #endregion
    }
}

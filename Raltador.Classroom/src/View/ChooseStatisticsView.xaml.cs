/*
 * Sets a ChooseStatisticsViewModel as DataContext before the XAML loads. On each Loaded event it
 * resizes itself to the main window's current ActualWidth and ActualHeight minus 60 and runs the
 * model's InitCommand, so the main window must already be laid out.
 */
using System;
using System.Windows;

using Raltador.Classroom.Util;
using Raltador.Classroom.ViewModel;
using Raltador.Classroom.Model.Biz;
using System.Linq.Expressions;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// ChooseStatisticsView.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseStatisticsView 
    {
        private ChooseStatisticsViewModel _model;

        /// <summary>
        /// The type is passed straight to the view model. View holds the latest instance.
        /// </summary>
        public ChooseStatisticsView(Classwork classwork,string type)
        {
            _model = new ChooseStatisticsViewModel(classwork,type);
            this.DataContext = _model;
            InitializeComponent();
            this.Loaded += ChooseStatisticsView_Loaded;
            View = this;
        }

        /// <summary>
        /// Example: a 1366×768 main window gives 1306×708.
        /// </summary>
        void ChooseStatisticsView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }
        #region 类静态变量
        public static ChooseStatisticsView View { get; set; }
        #endregion
  

    }
}

/*
 * Shows question statistics as a histogram in a user control sized just inside the main window.
 * The constructor passes the statistics list to the view model, binds it and records the instance
 * in the static View property. Once loaded, the control sets its size and then runs the view
 * model's InitCommand.
 */
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.ViewModel;
using System.Collections.Generic;
using Raltador.Classroom.DAL.Biz;
using System.Windows;
using System.Windows.Controls;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// HomeWorkCheckQuestionStatisticsHistogramView.xaml 的交互逻辑
    /// </summary>
    public partial class HomeWorkCheckQuestionStatisticsHistogramView : UserControl
    {
        #region Model
        private HomeWorkCheckQuestionStatisticsHistogramViewModel _model;
        #endregion

        public static HomeWorkCheckQuestionStatisticsHistogramView View { get; set; }

        #region ctor
        public HomeWorkCheckQuestionStatisticsHistogramView(List<StatisticsClass> dataList)
        {
            _model = new HomeWorkCheckQuestionStatisticsHistogramViewModel(dataList);
            this.DataContext = _model;
            InitializeComponent();
            this.Loaded += HomeWorkCheckQuestionStatisticsHistogramView_Loaded;
            View = this;
        }

        private void HomeWorkCheckQuestionStatisticsHistogramView_Loaded(object sender, RoutedEventArgs e)
        {
            // Sizes are read from MainWindow.Wind at load time, when ActualWidth and ActualHeight
            // are known; a 1024×768 window gives a 964×708 control.
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }
        #endregion
    }
}

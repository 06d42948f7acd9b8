/*
 * Shows per-question statistics for the sent questions it is given. The constructor builds and
 * binds the view model from the list and stores the instance in the static View property. On
 * Loaded the control sizes itself 60 units inside the main window before InitCommand runs.
 */
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// HomeWorkCheckQuestionStatisticsView.xaml 的交互逻辑
    /// </summary>
    public partial class HomeWorkCheckQuestionStatisticsView : UserControl
    {
        #region Model
        private HomeWorkCheckQuestionStatisticsViewModel _model;
        #endregion

        public static HomeWorkCheckQuestionStatisticsView View { get; set; }

        #region ctor
        public HomeWorkCheckQuestionStatisticsView(List<Questionsend> dataList)
        {
            _model = new HomeWorkCheckQuestionStatisticsViewModel(dataList);
            this.DataContext = _model;
            InitializeComponent();
            this.Loaded += HomeWorkCheckQuestionStatisticsView_Loaded;
            View = this;
        }

        private void HomeWorkCheckQuestionStatisticsView_Loaded(object sender, RoutedEventArgs e)
        {
            // The size is read at Loaded rather than in the constructor so that the window's
            // actual size is known.
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }
        #endregion
    }
}

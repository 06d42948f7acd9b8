/*
 * Draws a column chart that counts how many class answers gave each distinct answer value for one
 * question. InitCommand starts a background task that immediately marshals all work back to the
 * view's dispatcher, because chart1 belongs to the UI thread. The answer list passed to the
 * constructor is grouped there, and each group becomes one column. ExitCommand closes the Alert
 * kept in the view's Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Visifire.Charts;
using Raltador.Classroom.Controls;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    class QuestionStatisticsViewModel : MvvmNotify
    {
        private List<ClassAnswer> _list;

        private ClassQuestion _question;

        public QuestionStatisticsViewModel(ClassQuestion question, List<ClassAnswer> list)
        {
            _question = question;
            _list = list;

            InitCommand = new MvvmCommand(this.ExeInitCommand);
            ExitCommand = new MvvmCommand(this.ExeExitCommand);
        }

        #region InitCommand

        public MvvmCommand InitCommand { get; private set; }

        private async void ExeInitCommand()
        {
            await Task.Factory.StartNew(() =>
            {
                // Invoke blocks the background task until the chart is rebuilt, so the awaited
                // task finishes only after the series is added.
                QuestionStatisticsView.View.Dispatcher.Invoke(new Action(() =>
                {
                    // Clearing first keeps a repeated Init from stacking a second series on the
                    // old one.
                    QuestionStatisticsView.View.chart1.Series.Clear();
                    QuestionStatisticsView.View.chart1.Titles.Clear();
                    QuestionStatisticsView.View.chart1.AnimationEnabled = false;
                    QuestionStatisticsView.View.chart1.ThemeEnabled = false;
                    QuestionStatisticsView.View.chart1.View3D = false;
                    // Groups keep the order in which each answer first appears; answers A, B, A
                    // give column A with height 2, then column B with height 1.
                    var answerResults = _list.GroupBy(x => x.Answer);
                    DataSeries dataSeries = new DataSeries();
                    dataSeries.RenderAs = Visifire.Charts.RenderAs.Column;
                    dataSeries.Name = "";
                    foreach (var items in answerResults)
                    {
                        List<ClassAnswer> listItems = items.ToList();
                        if (listItems.Count != 0)
                        {
                            DataPoint dataPoint = new DataPoint();
                            dataPoint.AxisXLabel = listItems[0].Answer;
                            dataPoint.YValue = listItems.Count;
                            dataSeries.DataPoints.Add(dataPoint);
                        }
                    }
                    QuestionStatisticsView.View.chart1.Series.Add(dataSeries);
                }));
            });
        }

        #endregion

        #region ExitCommand

        public MvvmCommand ExitCommand { get; private set; }

        private void ExeExitCommand()
        {
            (QuestionStatisticsView.View.Tag as Alert).Close();
        }

        #endregion
    }



}

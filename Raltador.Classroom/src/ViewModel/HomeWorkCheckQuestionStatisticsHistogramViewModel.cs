/*
 * Draws a column chart of statistics rows in the view's chart1 control. The constructor keeps the
 * row list. InitCommand clears the chart and turns off animation, theme and 3D. It then adds three
 * series built by Series, for answer count, correct count and score, all using the rows' names as
 * X labels.
 */
using System;
using System.Collections.Generic;
using Visifire.Charts;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL.Biz;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 统计柱状图ViewModel:每行(学生或题目)的作答数、答对数与得分
    /// </summary>
    internal class HomeWorkCheckQuestionStatisticsHistogramViewModel : MvvmNotify
    {
        private List<StatisticsClass> _dataList;

        public HomeWorkCheckQuestionStatisticsHistogramViewModel(List<StatisticsClass> dataList)
        {
            _dataList = dataList;
            InitCommand = new MvvmCommand(ExeInitCommand);
            ExitCommand = new MvvmCommand(() => ((Alert)HomeWorkCheckQuestionStatisticsHistogramView.View.Tag).Close());
        }

        public MvvmCommand InitCommand { get; private set; }
        private void ExeInitCommand()
        {
            var chart = HomeWorkCheckQuestionStatisticsHistogramView.View.chart1;
            // Clearing first means a second run of InitCommand replaces the series instead of
            // stacking duplicates.
            chart.Series.Clear();
            chart.AnimationEnabled = false;
            chart.ThemeEnabled = false;
            chart.View3D = false;
            chart.Series.Add(Series("作答数", e => e.Count));
            chart.Series.Add(Series("答对数", e => e.TrueCount));
            // The explicit cast fits Point into the double that the selector must return.
            chart.Series.Add(Series("得分", e => (double)e.Point));
        }

        /// <summary>
        /// Builds one column series with one data point per row, in list order, labelled by the
        /// row's Name and valued by the selector; an empty list gives a series with no points.
        /// </summary>
        private DataSeries Series(string name, Func<StatisticsClass, double> value)
        {
            DataSeries series = new DataSeries();
            series.RenderAs = RenderAs.Column;
            series.Name = name;
            foreach (var item in _dataList)
            {
                series.DataPoints.Add(new DataPoint { AxisXLabel = item.Name, YValue = value(item) });
            }
            return series;
        }

        public MvvmCommand ExitCommand { get; private set; }
    }
}

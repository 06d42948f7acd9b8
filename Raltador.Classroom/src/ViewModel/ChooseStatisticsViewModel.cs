/*
 * Shows per-question answer counts for either the choice questions or the true/false questions of
 * one homework. The constructor keeps the homework and the type label. InitCommand picks the
 * server endpoint from the type, posts the homework Id on a worker thread and replaces DataList.
 * HistogramCommand charts the current rows, and ExitCommand closes the hosting Alert.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL.Biz;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 选择题/判断题统计ViewModel:作业中该题型每题的作答人数、答对人数与得分
    /// </summary>
    internal class ChooseStatisticsViewModel : MvvmNotify
    {
        private Classwork _classwork;

        public ChooseStatisticsViewModel(Classwork classwork, string type)
        {
            _classwork = classwork;
            Type = type;
            InitCommand = new MvvmCommand(ExeInitCommand);
            // ToList copies the rows as they are at click time, so a later reload does not change
            // an open chart.
            HistogramCommand = new MvvmCommand(() => new Alert(new HomeWorkCheckQuestionStatisticsHistogramView(DataList.ToList())).ShowDialog());
            ExitCommand = new MvvmCommand(() => ((Alert)ChooseStatisticsView.View.Tag).Close());
        }

        /// <summary>
        /// 题型:选择题 或 判断题
        /// </summary>
        public string Type { get; private set; }

        private ObservableCollection<StatisticsClass> _dataList;
        public ObservableCollection<StatisticsClass> DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }

        public MvvmCommand InitCommand { get; private set; }
        private async void ExeInitCommand()
        {
            // Only the exact label 判断题 selects the true/false endpoint; any other Type, including
            // null, falls through to the choice endpoint.
            string cmd = Type == "判断题" ? "outweb/stclssworkjudge" : "outweb/stclssworkchoose";
            await Task.Factory.StartNew(() =>
            {
                DataList = new ObservableCollection<StatisticsClass>(HttpUtil.Post<List<StatisticsClass>>(cmd, _classwork.Id));
            });
        }

        /// <summary>
        /// 柱状图
        /// </summary>
        public MvvmCommand HistogramCommand { get; private set; }

        public MvvmCommand ExitCommand { get; private set; }
    }
}

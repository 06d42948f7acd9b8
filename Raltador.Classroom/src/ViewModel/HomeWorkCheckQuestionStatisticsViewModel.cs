/*
 * Shows each student's score for one homework, with a switch to corrected scores, a chart and
 * statistics by question type. The homework is taken from the first question sent in the list.
 * InitCommand and ReCommand both go through GetData, which posts the homework Id to their endpoint
 * on a worker thread and replaces DataList. ChooseCommand opens ChooseStatisticsView for the given
 * type, and HistogramCommand charts a copy of the current rows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL.Biz;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 作业成绩统计ViewModel:每个学生的得分与订正得分,选择判断题逐题统计
    /// </summary>
    internal class HomeWorkCheckQuestionStatisticsViewModel : MvvmNotify
    {
        /// <summary>
        /// 下发题目所属的作业
        /// </summary>
        private Classwork _classwork;

        public HomeWorkCheckQuestionStatisticsViewModel(List<Questionsend> dataList)
        {
            // An empty list leaves the homework null; then GetData and ChooseCommand do nothing.
            _classwork = dataList.Count == 0 ? null : dataList[0].Classwork;
            InitCommand = new MvvmCommand(() => GetData("biz/stclssworkscore"));
            ReCommand = new MvvmCommand(() => GetData("biz/restclssworkscore"));
            HistogramCommand = new MvvmCommand(() => new Alert(new HomeWorkCheckQuestionStatisticsHistogramView(DataList.ToList())).ShowDialog());
            ChooseCommand = new MvvmCommand<string>(ExeChooseCommand);
            ExitCommand = new MvvmCommand(() => ((Alert)HomeWorkCheckQuestionStatisticsView.View.Tag).Close());
        }

        private ObservableCollection<StatisticsClass> _dataList;
        /// <summary>
        /// 学生得分
        /// </summary>
        public ObservableCollection<StatisticsClass> DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }

        /// <summary>
        /// 得分
        /// </summary>
        public MvvmCommand InitCommand { get; private set; }

        /// <summary>
        /// 订正得分
        /// </summary>
        public MvvmCommand ReCommand { get; private set; }

        /// <summary>
        /// 柱状图
        /// </summary>
        public MvvmCommand HistogramCommand { get; private set; }

        /// <summary>
        /// 选择题/判断题统计,参数为题型
        /// </summary>
        public MvvmCommand<string> ChooseCommand { get; private set; }
        private void ExeChooseCommand(string type)
        {
            if (_classwork != null)
                new Alert(new ChooseStatisticsView(_classwork, type)).ShowDialog();
        }

        public MvvmCommand ExitCommand { get; private set; }

        /// <summary>
        /// Shared by InitCommand and ReCommand, which differ only in the endpoint passed as cmd;
        /// each call replaces the whole list rather than merging into it.
        /// </summary>
        private async void GetData(string cmd)
        {
            if (_classwork == null)
                return;
            await Task.Factory.StartNew(() =>
            {
                DataList = new ObservableCollection<StatisticsClass>(HttpUtil.Post<List<StatisticsClass>>(cmd, _classwork.Id));
            });
        }
    }
}

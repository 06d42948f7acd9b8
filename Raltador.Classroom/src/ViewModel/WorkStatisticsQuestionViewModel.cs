/*
 * Lists the questions sent with one classwork. InitCommand loads them, ordered by Sort, on a
 * worker task and attaches the Classwork given to the constructor. CheckCommand opens
 * WorkStatisticsView for one question in a modal Alert, and ExitCommand closes this dialog.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 按题交作业统计ViewModel:作业的下发题目,每题打开交作业统计
    /// </summary>
    internal class WorkStatisticsQuestionViewModel : MvvmNotify
    {
        private Classwork _classwork;

        public WorkStatisticsQuestionViewModel(Classwork classwork)
        {
            _classwork = classwork;
            InitCommand = new MvvmCommand(ExeInitCommand);
            // The statistics dialog's result is ignored, and nothing is reloaded when it closes.
            CheckCommand = new MvvmCommand<Questionsend>(e => new Alert(new WorkStatisticsView(e)).ShowDialog());
            ExitCommand = new MvvmCommand(() => ((Alert)WorkStatisticsQuestionView.View.Tag).Close());
        }

        private ObservableCollection<Questionsend> _dataList;
        public ObservableCollection<Questionsend> DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }

        public MvvmCommand InitCommand { get; private set; }
        /// <summary>
        /// 作业全部题目按题序;题目的作业换成完整的作业(短信用到作业名称)
        /// </summary>
        private async void ExeInitCommand()
        {
            await Task.Factory.StartNew(() =>
            {
                var list = HttpUtil.Post<List<Questionsend>>("biz/getquestionsendby_tsql", string.Format("Classwork = '{0}' Order By Sort", _classwork.Id));
                // Every item shares the one Classwork instance this view-model was built with,
                // replacing whatever the server returned.
                list.ForEach(e => e.Classwork = _classwork);
                DataList = new ObservableCollection<Questionsend>(list);
            });
        }

        /// <summary>
        /// 本题交作业统计
        /// </summary>
        public MvvmCommand<Questionsend> CheckCommand { get; private set; }

        public MvvmCommand ExitCommand { get; private set; }
    }
}

/*
 * Lists the recorded submissions of a homework, or of one question sent within it, and plays or
 * closes them. Both public constructors turn their argument into a filter on t_db_resource and
 * chain to the private one, which adds the recording filter and the ordering. InitCommand posts
 * that filter on a worker thread and replaces DataList. PlayCommand opens a player dialog for a
 * row's Mp3Path.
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
    /// 听学生录音ViewModel:作业(或其中一题)里带录音的提交
    /// </summary>
    internal class CheckMp3ViewModel : MvvmNotify
    {
        /// <summary>
        /// 查询条件,作业或作业中的一题
        /// </summary>
        private string _where;

        public CheckMp3ViewModel(Classwork classwork)
            : this(string.Format("t_db_resource.Classwork = '{0}'", classwork.Id))
        {
        }

        public CheckMp3ViewModel(Questionsend send)
            : this(string.Format("t_db_resource.Classwork = '{0}' And t_db_resource.QuestionSend = '{1}'", send.Classwork.Id, send.Id))
        {
        }

        private CheckMp3ViewModel(string where)
        {
            // Keeps only rows with a non-empty Mp3Path, in Id order; e.g. homework Id 7 gives
            // t_db_resource.Classwork = '7' And t_db_resource.Mp3Path <> '' Order By
            // t_db_resource.Id.
            _where = where + " And t_db_resource.Mp3Path <> '' Order By t_db_resource.Id";
            InitCommand = new MvvmCommand(ExeInitCommand);
            PlayCommand = new MvvmCommand<Resource>(e => new Alert(new Mp3PlayView(e.Mp3Path)).ShowDialog());
            // The hosting Alert is kept in the view's Tag, so closing the dialog goes through
            // CheckMp3View.View.
            ExitCommand = new MvvmCommand(() => ((Alert)CheckMp3View.View.Tag).Close());
        }

        private ObservableCollection<Resource> _dataList;
        public ObservableCollection<Resource> DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }

        public MvvmCommand InitCommand { get; private set; }
        private async void ExeInitCommand()
        {
            await Task.Factory.StartNew(() =>
            {
                DataList = new ObservableCollection<Resource>(HttpUtil.Post<List<Resource>>("db/getresourcbysql", _where));
            });
        }

        /// <summary>
        /// 播放录音
        /// </summary>
        public MvvmCommand<Resource> PlayCommand { get; private set; }

        public MvvmCommand ExitCommand { get; private set; }
    }
}

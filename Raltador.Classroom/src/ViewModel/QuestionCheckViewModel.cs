/*
 * Fetches every question of one bank from the server on a background task. It turns each
 * question's relative Image into a full address by prefixing Global.Url, and publishes the result
 * as DataList for binding. InitCommand must run before DataList holds anything, and until then it
 * is null. CheckCommand opens a modal Alert showing one question's image, and ExitCommand closes
 * the Alert stored in the view's Tag.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    class QuestionCheckViewModel : MvvmNotify
    {
        public QuestionCheckViewModel(QuestionBank bank)
        {
            this.Bank = bank;

            InitCommand = new MvvmCommand(this.ExeInitCommand);
            CheckCommand = new MvvmCommand<Question>(this.ExeCheckCommand);
            ExitCommand = new MvvmCommand(this.ExeExitCommand);
        }

        public QuestionBank Bank { get; set; }

        private ObservableCollection<Question> _dataList;

        public ObservableCollection<Question> DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }

        #region InitCommand

        public MvvmCommand InitCommand { get; private set; }

        private async void ExeInitCommand()
        {
            await Task.Factory.StartNew(() =>
                {
                    // The condition text selects rows whose QuestionBank equals Bank.Id, ordered
                    // by Sort; a bank with Id 7 gives "QuestionBank = '7' ORDER BY Sort".
                    DataResults<Question> result = HttpUtil.Post<DataResults<Question>>("db/getquestionbysql", 200, 1, string.Format("QuestionBank = '{0}' ORDER BY Sort", Bank.Id));
                    foreach (var r in result.DataList)
                    {
                        // ImagePath is for display, while Image keeps the relative path that
                        // CheckCommand hands to the image view.
                        r.ImagePath = Global.Url + r.Image;
                    }
                    // Replacing the whole collection goes through the setter, so the change notice
                    // tells bindings to pick up the new list.
                    DataList = new ObservableCollection<Question>(result.DataList);
                });
        }

        #endregion

        #region CheckCommand

        public MvvmCommand<Question> CheckCommand { get; private set; }

        private void ExeCheckCommand(Question question)
        {
            Alert alert = new Alert(new ImageSeeQuestionView(question.Image));
            alert.ShowDialog();
        }

        #endregion



        #region ExitCommand

        public MvvmCommand ExitCommand { get; private set; }

        private void ExeExitCommand()
        {
            (QuestionCheckView.View.Tag as Alert).Close();
        }

        #endregion
    }
}

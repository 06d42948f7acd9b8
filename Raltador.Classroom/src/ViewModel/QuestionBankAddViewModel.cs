/*
 * Edits one question bank in a dialog. InitCommand loads the bank's questions, ordered by Sort,
 * into DataList on a worker task. Add and Edit open QuestionEditView in a nested Alert and reload
 * when it returns true, and Delete asks, posts and then reloads. Save posts the bank and closes
 * with true, and Exit closes with false. Every change reloads the whole list instead of patching
 * DataList.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 编辑套题：改套题名称，增、改、删其中的题目（题目在 QuestionEditView 中编辑）
    /// </summary>
    class QuestionBankAddViewModel : MvvmNotify
    {
        public QuestionBankAddViewModel(QuestionBank bank)
        {
            this.Bank = bank;

            InitCommand = new MvvmCommand(this.ExeInitCommand);
            AddCommand = new MvvmCommand(this.ExeAddCommand);
            EditCommand = new MvvmCommand<Question>(this.ExeEditCommand);
            DeleteCommand = new MvvmCommand<Question>(this.ExeDeleteCommand);
            SaveCommand = new MvvmCommand(this.ExeSaveCommand);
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
                // Page size 200, page 1: only the first 200 questions of a bank are loaded.
                // Bank.Id is formatted, inside quotes, into the where-clause text.
                DataResults<Question> result = HttpUtil.Post<DataResults<Question>>("db/getquestionbysql", 200, 1, string.Format("QuestionBank = '{0}' ORDER BY Sort", Bank.Id));
                // A new collection each time, so the list is rebound instead of receiving item
                // changes.
                DataList = new ObservableCollection<Question>(result.DataList);
            });
        }

        #endregion

        #region AddCommand

        public MvvmCommand AddCommand { get; private set; }

        private void ExeAddCommand()
        {
            // A new question: the editor gets the bank instead of an existing question.
            ShowEdit(new QuestionEditView(Bank));
        }

        /// <summary>
        /// 弹出题目编辑，保存后重新加载题目
        /// </summary>
        private void ShowEdit(QuestionEditView view)
        {
            Alert alert = new Alert(view);
            // ShowDialog blocks until the editor closes. Only a true result reloads the list, so a
            // cancelled edit leaves DataList as it is.
            if (alert.ShowDialog() == true)
            {
                // ExeInitCommand is async void, so this starts the reload and returns before the
                // new list arrives.
                ExeInitCommand();
            }
        }

        #endregion

        #region EditCommand

        public MvvmCommand<Question> EditCommand { get; private set; }

        private void ExeEditCommand(Question question)
        {
            // The editor gets question.Clone() instead of the listed item; after a save the list
            // is reloaded from the server.
            ShowEdit(new QuestionEditView(question.Clone()));
        }

        #endregion

        #region DeleteCommand

        public MvvmCommand<Question> DeleteCommand { get; private set; }

        private void ExeDeleteCommand(Question question)
        {
            // Only OK goes on; Cancel or closing the box leaves the question in place.
            if (MessageBox.Show("是否要删除 [" + question.Name + "] 此题目?", "系统提示", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                return;
            }

            if (HttpUtil.Post<bool>("db/deletequstion", question))
            {
                ExeInitCommand();
            }
            else
            {
                MessageBox.Show("删除失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region SaveCommand

        public MvvmCommand SaveCommand { get; private set; }

        private void ExeSaveCommand()
        {
            // Posts only Bank, which carries the edited name; the questions are not sent here.
            if (HttpUtil.Post<bool>("db/updatequstionbank", Bank))
            {
                (QuestionBankAddView.View.Tag as Alert).DialogResult = true;
                (QuestionBankAddView.View.Tag as Alert).Close();
            }
            else
            {
                MessageBox.Show("编辑失败!", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region ExitCommand

        public MvvmCommand ExitCommand { get; private set; }

        private void ExeExitCommand()
        {
            (QuestionBankAddView.View.Tag as Alert).DialogResult = false;
            (QuestionBankAddView.View.Tag as Alert).Close();
        }

        #endregion
    }
}

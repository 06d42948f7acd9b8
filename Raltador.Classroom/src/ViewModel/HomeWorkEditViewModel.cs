/*
 * Backs the dialog that assigns homework. The teacher types a name and picks a question bank
 * through a nested dialog. Submit posts a new OVERALL Classwork for the current class together
 * with the bank. Every exit goes through Close, which sets the hosting Alert's DialogResult before
 * closing it; the result is true only after a successful submit.
 */
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Classroom.View.IView;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 布置作业ViewModel:选一套题库,作为本班套题练习(OVERALL)下发
    /// </summary>
    internal class HomeWorkEditViewModel : MvvmNotify
    {
        public HomeWorkEditViewModel()
        {
            ChooseCommand = new MvvmCommand(ExeChooseCommand);
            SubmitCommand = new MvvmCommand(ExeSubmitCommand);
            ExitCommand = new MvvmCommand(() => Close(false));
        }

        private string _name;
        /// <summary>
        /// 作业名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }

        private QuestionBank _bank;
        /// <summary>
        /// 选择的题库
        /// </summary>
        public QuestionBank Bank
        {
            get { return _bank; }
            set { _bank = value; RaisePropertyChanged("Bank"); }
        }

        /// <summary>
        /// 选择题库:选中的题库放在弹窗的 Tag 里
        /// </summary>
        public MvvmCommand ChooseCommand { get; private set; }
        private void ExeChooseCommand()
        {
            var alert = new Alert(new IHomeWorkView());
            // Only a true result reads the chosen bank, so cancelling keeps the previous choice; a
            // Tag that is not a QuestionBank sets Bank to null through as.
            if (alert.ShowDialog() == true)
                Bank = alert.Tag as QuestionBank;
        }

        /// <summary>
        /// 下发作业
        /// </summary>
        public MvvmCommand SubmitCommand { get; private set; }
        private void ExeSubmitCommand()
        {
            // Both are required; an empty name or a missing bank stops here, before any request.
            if (string.IsNullOrEmpty(Name) || Bank == null)
            {
                MessageBox.Show("请填写作业名称并选择题库.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var classwork = new Classwork();
            // Only the class Id is filled in; the class and the creator come from the logged-in
            // global state.
            classwork.Class = new Class { Id = Global.ClassId };
            classwork.CreateUser = Global.Operator.User.OriginalId;
            classwork.Name = Name;
            classwork.Type = "OVERALL";
            if (HttpUtil.Post<bool>("biz/addclassworkoverall", classwork, Bank))
            {
                MessageBox.Show("作业布置成功.", "系统提示", MessageBoxButton.OK, MessageBoxImage.None);
                // Closing with true tells the opener that a homework was added.
                Close(true);
            }
            else
            {
                MessageBox.Show("作业布置失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public MvvmCommand ExitCommand { get; private set; }

        private void Close(bool result)
        {
            ((Alert)HomeWorkEditView.View.Tag).DialogResult = result;
            ((Alert)HomeWorkEditView.View.Tag).Close();
        }
    }
}

/*
 * Lists, adds, edits and deletes the groups of the current class through HTTP posts, and exposes
 * that list as a bindable collection. ExeInitCommand fetches the whole list for Global.ClassId and
 * replaces ClassGroupData. Adding or deleting calls it again when the server returns true, and
 * editing calls it once the dialog closes. The list the view shows is therefore rebuilt from the
 * server rather than patched locally. Dialogs and message boxes run on the calling thread, while
 * the fetch runs on a pool thread.
 */
using System;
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
    //学生管理view model
    class StudentViewModel : MvvmNotify
    {
        #region 变量
        /// <summary>
        /// Each reload replaces the collection rather than clearing and refilling it, so the
        /// setter's change notification is what moves the bindings to the new list.
        /// </summary>
        private ObservableCollection<Classgroup> _classGroupData;
        /// <summary>
        /// 班级数据集
        /// </summary>
        public ObservableCollection<Classgroup> ClassGroupData
        {
            get { return _classGroupData; }
            set
            {
                _classGroupData = value;
                RaisePropertyChanged("ClassGroupData");
            }
        }

        private Classgroup _selectClassgroup;
        /// <summary>
        /// 选中分组
        /// </summary>
        public Classgroup SelectClassgroup
        {
            get { return _selectClassgroup; }
            set
            {
                _selectClassgroup = value;
                RaisePropertyChanged("SelectClassgroup");
            }
        }
        #endregion

        public StudentViewModel()
        {
            InitCommand = new MvvmCommand(ExeInitCommand);//页面初始化
            AddCommand = new MvvmCommand(ExeAddCommand);//新增分组
            EditCommand = new MvvmCommand<Classgroup>(ExeEditCommand);//修改分组
            DeleteCommand = new MvvmCommand<Classgroup>(ExeDeleteCommand);//删除分组
            DoubleClickCommand = new MvvmCommand(ExeDoubleClickCommand);//鼠标双击
        }

        #region 页面初始化
        public MvvmCommand InitCommand { get; private set; }
        /// <summary>
        /// Declared async void so the command can fire it without awaiting, which means callers
        /// such as ExeAddCommand return before the reload finishes.
        /// </summary>
        private async void ExeInitCommand()
        {
            await Task.Factory.StartNew(() =>
            {
                // The blocking post runs inside the task so it stays off the UI thread.
                DataResults<Classgroup> dataresult = HttpUtil.Post<DataResults<Classgroup>>("db/getclassgroup",
                    50, 1, string.Empty, Global.ClassId);
                // Assigned from the pool thread, and a fresh collection is built from DataList
                // each time, so anything still holding the old collection keeps the old items.
                ClassGroupData = new ObservableCollection<Classgroup>(dataresult.DataList);
            });
        }
        #endregion

        #region 新增分组信息
        public MvvmCommand AddCommand { get; private set; }
        private void ExeAddCommand()
        {
            Classgroup group = new Classgroup();
            group.Class = new Class() { Id = Global.ClassId };
            group.Name = "新建小组";

            bool result = HttpUtil.Post<bool>("db/addclassgroup", group);
            // On a false result the list is left as it was and no message is shown.
            if (result)
            {
                ExeInitCommand();
            }
        }
        #endregion

        #region 修改分组
        public MvvmCommand<Classgroup> EditCommand { get; private set; }
        private void ExeEditCommand(Classgroup group)
        {
            // The dialog works on a clone, so the bound item in ClassGroupData is not changed in
            // place. ShowDialog blocks until the dialog closes, and the list is then reloaded
            // whether or not anything was saved.
            Alert alert = new Alert(new StudentEditView(group.Clone()));
            alert.ShowDialog();
            ExeInitCommand();
        }
        #endregion

        #region 删除分组
        public MvvmCommand<Classgroup> DeleteCommand { get; private set; }
        private void ExeDeleteCommand(Classgroup group)
        {
            if (MessageBox.Show("是否要删除 [" + group.Name + "] 此分组?", "系统提示", MessageBoxButton.OKCancel,
                MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // Only the id is sent; the group name is used for the confirmation text alone.
                bool result = HttpUtil.Post<bool>("db/deleteclassgroup", group.Id);
                if (result)
                {
                    ExeInitCommand();
                }
                else
                {
                    MessageBox.Show("删除分组失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        #endregion

        #region 鼠标双击列表

        public MvvmCommand DoubleClickCommand { get; private set; }
        private void ExeDoubleClickCommand()
        {

        }
        #endregion

    }
}

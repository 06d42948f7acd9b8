/*
 * Edits one Classgroup through two lists: the class's students returned by the
 * getnogroupingbyclass route, and the group's current members. Rows are picked through their
 * Selected flags, and each list has a select-all toggle. Adding and removing members post to the
 * server and, on success, call ExeInitCommand, which reloads both lists and clears both toggles.
 * SaveGroupCommand posts the edited Classgroup, and CheckCommand opens ResourceView for a member's
 * student Id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 学生编辑视图模型层
    /// </summary>
    internal class StudentEditViewModel : MvvmNotify
    {
        /// <summary>
        /// 带参构造函数
        /// </summary>
        public StudentEditViewModel(Classgroup group)
        {
            // The group must carry an Id and a Class with an Id, since both loads read them.
            Classgroup = group;

            // StudentData is still null here, so this only stores false and raises the
            // notification.
            CheckSelectStudent = false;

            InitCommand        = new MvvmCommand(ExeInitCommand);
            SetGroupCommand    = new MvvmCommand(ExeSetGroupCommand);
            SaveGroupCommand   = new MvvmCommand(ExeSaveGroupCommand);
            SetOutGroupCommand = new MvvmCommand(ExeSetOutGroupCommand);
            CheckCommand       = new MvvmCommand<Groupstudend>(ExeCheckCommand);
            DeleteGroupCommand = new MvvmCommand<Groupstudend>(ExeDeleteGroupCommand);
            ExitCommand        = new MvvmCommand(ExeExitCommand);
        }

        #region 属性相关

        // 分组
        private Classgroup _classgroup;

        /// <summary>
        /// 分组属性
        /// </summary>
        public Classgroup Classgroup
        {
            get { return _classgroup; }

            set
            {
                _classgroup = value;
                RaisePropertyChanged("Classgroup");
            }
        }

        // 学生数据
        private ObservableCollection<Studend> _studentData;

        /// <summary>
        /// 学生属性
        /// </summary>
        public ObservableCollection<Studend> StudentData
        {
            get { return _studentData; }

            set
            {
                _studentData = value;
                RaisePropertyChanged("StudentData");
            }
        }

        // 学生
        private Studend _selectStudent;

        /// <summary>
        /// 学生属性
        /// </summary>
        public Studend SelectStudent
        {
            get { return _selectStudent; }

            set
            {
                _selectStudent = value;
                RaisePropertyChanged("SelectStudent");
            }
        }

        // 选择学生
        private bool _checkSelectStudent;

        /// <summary>
        /// 选择学生属性
        /// </summary>
        public bool CheckSelectStudent
        {
            get { return _checkSelectStudent; }

            set
            {
                _checkSelectStudent = value;

                // Sets Selected on every row currently loaded; when StudentData is null only the
                // flag changes. Selecting single rows later does not update this toggle.
                if (value)
                {
                    if (StudentData != null)
                    {
                        foreach (var student in StudentData)
                        {
                            student.Selected = true;
                        }
                    }
                }
                else
                {
                    if (StudentData != null)
                    {
                        foreach (var student in StudentData)
                        {
                            student.Selected = false;
                        }
                    }
                }

                RaisePropertyChanged("CheckSelectStudent");
            }
        }

        // 选择学生
        private bool _checkSelectGroupStudent;

        /// <summary>
        /// 选择学生属性
        /// </summary>
        public bool CheckSelectGroupStudent
        {
            get { return _checkSelectGroupStudent; }

            set
            {
                _checkSelectGroupStudent = value;

                // Same rule as CheckSelectStudent, applied to the group-member rows.
                if (value)
                {
                    if (GroupstudendData != null)
                    {
                        foreach (var student in GroupstudendData)
                        {
                            student.Selected = true;
                        }
                    }
                }
                else
                {
                    if (GroupstudendData != null)
                    {
                        foreach (var student in GroupstudendData)
                        {
                            student.Selected = false;
                        }
                    }
                }

                RaisePropertyChanged("CheckSelectGroupStudent");
            }
        }

        // 组学生数据
        private ObservableCollection<Groupstudend> _groupstudendData;

        /// <summary>
        /// 组学生属性
        /// </summary>
        public ObservableCollection<Groupstudend> GroupstudendData
        {
            get { return _groupstudendData; }

            set
            {
                _groupstudendData = value;
                // Replaced as a whole on each reload, so earlier Selected marks are lost.
                RaisePropertyChanged("GroupstudendData");
            }
        }

        // 组学生
        private Groupstudend _groupstudend;

        /// <summary>
        /// 组学生属性
        /// </summary>
        public Groupstudend Groupstudend
        {
            get { return _groupstudend; }

            set
            {
                _groupstudend = value;
                RaisePropertyChanged("Groupstudend");
            }
        }

        #endregion

        #region 初始化

        /// <summary>
        /// 初期化命令
        /// </summary>
        public MvvmCommand InitCommand { get; private set; }

        /// <summary>
        /// 执行初始化命令
        /// </summary>
        async void ExeInitCommand()
        {
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Loads run one after the other on a background task. The toggles are cleared only
                // after both loads, so the reset also sets Selected to false on every freshly
                // loaded row.
                LoadStudentData();
                LoadGroupData();
                CheckSelectStudent    = false;
                CheckSelectGroupStudent = false;
            });
        }

        #endregion

        #region 添加组员

        /// <summary>
        /// 添加组员命令
        /// </summary>
        public MvvmCommand SetGroupCommand { get; private set; }

        /// <summary>
        /// 执行添加组员命令
        /// </summary>
        void ExeSetGroupCommand()
        {
            // Collects one new membership record per Selected student. If none is selected, an
            // empty list is still posted.
            var  groupStudents = new List<Groupstudend>();
            foreach (var item in StudentData)
            {
                if (item.Selected)
                {
                    var g = new Groupstudend();
                    // Every new record points at this same Classgroup instance.
                    g.ClassGroup = Classgroup;
                    g.Studend    = item;
                    groupStudents.Add(g);
                }
            }

            var data = HttpUtil.Post<bool>("db/addgroupstudent", groupStudents);
            // On success both lists reload; on false nothing is shown.
            if (data)
            {
                ExeInitCommand();
            }
        }

        #endregion

        #region 保存分组

        /// <summary>
        /// 保存分组命令
        /// </summary>
        public MvvmCommand SaveGroupCommand { get; private set; }

        /// <summary>
        /// 执行保存分组命令
        /// </summary>
        void ExeSaveGroupCommand()
        {
            // Posts the whole Classgroup, including any fields the view has edited. A false result
            // shows no message.
            var data = HttpUtil.Post<bool>("db/updateclassgroup", Classgroup);
            if (data)
            {
                System.Windows.MessageBox.Show("修改成功.", "系统提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);
            }
        }

        #endregion

        #region 批量移除学生

        /// <summary>
        /// 批量移除学生命令
        /// </summary>
        public MvvmCommand SetOutGroupCommand { get; private set; }

        /// <summary>
        /// 执行批量移除学生命令
        /// </summary>
        void ExeSetOutGroupCommand()
        {
            // Collects the Ids of the membership records, not the students' Ids, as strings.
            var ids = new List<string>();
            foreach (var item in GroupstudendData)
            {
                if (item.Selected)
                {
                    ids.Add(item.Id.ToString());
                }
            }

            // Same route as single removal, given every Selected row.
            var data = HttpUtil.Post<bool>("db/deletegroupstudent", ids);
            if (data)
            {
                ExeInitCommand();
            }
        }

        #endregion

        #region 检查

        /// <summary>
        /// 检查命令
        /// </summary>
        public MvvmCommand<Groupstudend> CheckCommand { get; private set; }

        /// <summary>
        /// 执行检查命令
        /// </summary>
        void ExeCheckCommand(Groupstudend group)
        {
            // Passes the student's Id rather than the membership record's Id, and waits for the
            // dialog to close.
            var v = new Controls.Alert(new ResourceView(group.Studend.Id));
            v.ShowDialog();
        }

        #endregion

        #region 移除学生

        /// <summary>
        /// 移除学生命令
        /// </summary>
        public MvvmCommand<Groupstudend> DeleteGroupCommand { get; private set; }

        /// <summary>
        /// 执行移除学生命令
        /// </summary>
        void ExeDeleteGroupCommand(Groupstudend group)
        {
            // Only OK removes the member; Cancel or closing the box does nothing.
            if (System.Windows.MessageBox.Show("是否要移除 [" + group.Studend.Name + "] ?", "系统提示", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
            {
                var ids = new List<string>();
                // A one-item list lets single removal reuse the batch route.
                ids.Add(group.Id.ToString());

                var data = HttpUtil.Post<bool>("db/deletegroupstudent", ids);
                if (data)
                {
                    ExeInitCommand();
                }
            }
        }

        #endregion

        #region 退出

        /// <summary>
        /// 退出命令
        /// </summary>
        public MvvmCommand ExitCommand { get; private set; }

        /// <summary>
        /// 执行退出命令
        /// </summary>
        void ExeExitCommand()
        {
            // Requires StudentEditView.View's Tag to hold the hosting Alert.
            Controls.Alert alert = StudentEditView.View.Tag as Controls.Alert;
            alert.Close();
        }

        #endregion

        #region 获取学生

        // 获取学生数据
        private void LoadStudentData()
        {
            // Queried by the group's class Id.
            var data = HttpUtil.Post<List<Studend>>("db/getnogroupingbyclass", Classgroup.Class.Id);
            StudentData = new ObservableCollection<Studend>(data);
        }

        // 获取组学生数据
        private void LoadGroupData()
        {
            // Queried by the group's own Id; each returned row carries a Studend, which
            // CheckCommand and DeleteGroupCommand read.
            var data = HttpUtil.Post<List<Groupstudend>>("db/getstudentbygroup", Classgroup.Id);
            GroupstudendData = new ObservableCollection<Groupstudend>(data);
        }

        #endregion
    }
}

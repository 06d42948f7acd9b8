/*
 * Lets the user pick a grade and class for this machine and saves that choice against Global.Mac
 * on the server. ExeInitCommand fetches the school by Global.SchoolCode and then its grades. It
 * preselects the grade matching Global.GradeId, and that setter loads ClassData at once, which
 * lets it then preselect the class matching Global.ClassId. GetStudentCommand adds or updates the
 * machine's class record depending on Global.ClassMacId. It then calls the static GetClass, which
 * rewrites the Global class and grade ids and Global.StudentList from the server.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 设置视图模型层
    /// </summary>
    internal class SettingViewModel : MvvmNotify
    {
        /// <summary>
        /// 无参构造函数
        /// </summary>
        public SettingViewModel()
        {
            // Each command is bound to its handler once, here.
            InitCommand = new MvvmCommand(ExeInitCommand);
            GetStudentCommand = new MvvmCommand(ExeGetStudentCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
        }

        #region 属性相关

        // 年级数据
        private ObservableCollection<Grade> _gradeData;

        // 选中的年级
        private Grade _selectGrade;

        /// <summary>
        /// 年级属性
        /// </summary>
        public ObservableCollection<Grade> GradeData
        {
            get { return _gradeData; }

            set
            {
                _gradeData = value;
                RaisePropertyChanged("GradeData");
            }
        }

        /// <summary>
        /// 年级属性
        /// </summary>
        public Grade SelectGrade
        {
            get { return _selectGrade; }

            set
            {
                _selectGrade = value;
                if (value != null)
                {
                    // Class loading runs synchronously on the setter's thread, so ClassData is
                    // filled before the setter returns. ExeInitCommand relies on this to pick a
                    // class straight after picking a grade. A null value leaves the old ClassData
                    // in place.
                    GetClassByGrade(value);
                }

                // Notification is raised after the class list has been replaced.
                RaisePropertyChanged("SelectGrade");
            }
        }

        // 班级数据
        private ObservableCollection<Class> _classData;

        // 选中的班级
        private Class _selectClass;

        /// <summary>
        /// 班级属性
        /// </summary>
        public ObservableCollection<Class> ClassData
        {
            get { return _classData; }

            set
            {
                _classData = value;
                RaisePropertyChanged("ClassData");
            }
        }

        /// <summary>
        /// 班级属性
        /// </summary>
        public Class SelectClass
        {
            get { return _selectClass; }

            set
            {
                _selectClass = value;
                // Only stores the choice; nothing is sent to the server until GetStudentCommand
                // runs.
                RaisePropertyChanged("SelectClass");
            }
        }

        #endregion

        #region 初始化

        /// <summary>
        /// 初始化命令
        /// </summary>
        public MvvmCommand InitCommand { get; private set; }

        /// <summary>
        /// 执行初始化命令
        /// </summary>
        async void ExeInitCommand()
        {
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // 获取WebApi数据
                var schoolData = HttpUtil.Post<School>("db/getschoolbyoid", Global.SchoolCode);
                // Passes 500, 1 and the school's Id, exactly as given, as the request arguments.
                var gradeData  = HttpUtil.Post<List<Grade>>("db/getgrade", 500, 1, schoolData.Id);
                GradeData      = new ObservableCollection<Grade>(gradeData);

                // A GradeId of 0 means no grade is stored. The loop does not break, so if several
                // grades share the Id, the last one stays selected.
                if (Global.GradeId != 0)
                {
                    foreach (var grade in GradeData)
                    {
                        if (grade.Id != Global.GradeId)
                        {
                            continue;
                        }

                        // Setting the grade reloads ClassData through the setter.
                        SelectGrade = grade;
                    }
                }

                if (Global.ClassId != 0)
                {
                    // This return leaves the task's lambda. ClassData is still null when no grade
                    // was selected above.
                    if (ClassData == null) return;
                    foreach (var item in ClassData)
                    {
                        if (item.Id != Global.ClassId)
                        {
                            continue;
                        }

                        // Same last-match-wins rule as the grade loop.
                        SelectClass = item;
                    }
                }
            });
        }

        #endregion

        #region 获取班级学生

        /// <summary>
        /// 获取班级学生命令
        /// </summary>
        public MvvmCommand GetStudentCommand { get; private set; }

        /// <summary>
        /// 执行获取班级学生命令
        /// </summary>
        void ExeGetStudentCommand()
        {
            // Nothing is sent without a class; the user is warned and the method stops.
            if (SelectClass == null)
            {
                System.Windows.MessageBox.Show("请选择班级在执行此操作.", "系统提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return;
            }

            // 如果没设置过班级座位，则新增
            if (Global.ClassMacId == 0)
            {
                // A ClassMacId of 0 means this machine has no saved class record, so a new one is
                // posted without an Id.
                var classm = new Classmac();
                classm.Class = SelectClass;
                classm.PCMac = Global.Mac;

                var isAdd = HttpUtil.Post<bool>("db/addclasspc", classm);
                if (isAdd)
                {
                    // GetClass reads the record back, which sets Global.ClassMacId. Later saves
                    // therefore take the update path.
                    GetClass();
                    System.Windows.MessageBox.Show("设置成功.", "系统提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                }
                else
                {
                    System.Windows.MessageBox.Show("设置失败.", "系统提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                }
            }
            // 否则则修改
            else
            {
                var classm = new Classmac();
                // Updating reuses the existing record Id with the newly chosen class.
                classm.Id = Global.ClassMacId;
                classm.Class = SelectClass;
                classm.PCMac = Global.Mac;

                var isUpdate = HttpUtil.Post<bool>("db/updateclasspc", classm);
                if (isUpdate)
                {
                    GetClass();
                    System.Windows.MessageBox.Show("设置成功.", "系统提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                }
                else
                {
                    System.Windows.MessageBox.Show("设置失败.", "系统提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                }
            }
        }

        // 获取班级数据（登录时 LoginViewModel 也用它恢复本机班级）
        internal static void GetClass()
        {
            // Looks up the class records for this machine's Mac. Only the first record returned is
            // used.
            var classmacData = HttpUtil.Post<List<Classmac>>("db/getclasspc", string.Format("PCMac = '{0}'", Global.Mac));
            if (classmacData != null && classmacData.Count != 0)
            {
                // 是否系统年级班级基础数据
                Global.ClassMacId = classmacData[0].Id;
                // The first record must carry Class and Class.Grade.
                Global.GradeId    = classmacData[0].Class.Grade.Id;

                var grades = HttpUtil.Post<List<Grade>>("db/getgradepc", string.Format("Id = '{0}'", Global.GradeId));
                if (grades != null && grades.Count != 0)
                {
                    // GradeOId is set only when the grade lookup returns a row; otherwise it keeps
                    // its earlier value.
                    Global.GradeOId = grades[0].OriginalId;
                }

                Global.ClassId  = classmacData[0].Class.Id;
                Global.ClassOId = classmacData[0].Class.OriginalId;

                // The bool result of this request is ignored.
                HttpUtil.Post<bool>("db/updateserverstudata", classmacData[0].Class.OriginalId, Global.ClassId);
            }

            // 获取班级学生
            if (Global.ClassId != 0)
            {
                // Runs whenever a ClassId is known, whether it comes from the record just read or
                // from earlier state. The 200, 1, class Id and null arguments are passed as given.
                // DataList becomes Global.StudentList, which ShowStudentViewModel reads.
                var students = HttpUtil.Post<DataResults<Studend>>("db/getstudent", 200, 1, Global.ClassId, null);
                Global.StudentList = students.DataList;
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
            // Ends the whole application, not only this window.
            System.Windows.Application.Current.Shutdown();
        }

        #endregion

        private void GetClassByGrade(Grade grade)
        {
            // Passes 50, 1, the grade Id and null as given. SelectClass is not cleared here, even
            // if it is not in the new list.
            var data  = HttpUtil.Post<List<Class>>("db/getclass", 50, 1, grade.Id, null);
            ClassData = new ObservableCollection<Class>(data);
        }
    }
}

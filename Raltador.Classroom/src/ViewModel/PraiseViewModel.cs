/*
 * Backs a praise screen. The init command loads class groups from the server and takes the global
 * student list. Choosing a group posts its id to fetch that group's members, then narrows the
 * global list to them for display. Selection flags live on the shared Studend objects, so
 * select-all and group selection write through to StudentList. The praise command posts the Mac of
 * every selected student in StudentList. Init must run before a group is chosen or praise is sent,
 * because both loops read StudentList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Raltador.Classroom.Model.Db;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;
using Raltador.Classroom.Util;
using Raltador.Classroom.SOA;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Controls;
using System.Windows.Threading;

namespace Raltador.Classroom.ViewModel
{
    class PraiseViewModel : MvvmNotify
    {
        public PraiseViewModel()
        {
            InitCommand = new MvvmCommand(ExeInitCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
            PraiseCommand = new MvvmCommand(ExePraiseCommand);
        }

        private ObservableCollection<Classgroup> _groupData;
        public ObservableCollection<Classgroup> GroupData
        {
            get { return _groupData; }
            set
            {
                _groupData = value;
                RaisePropertyChanged("GroupData");
            }
        }

        private Classgroup _selectGroup;
        public Classgroup SelectGroup
        {
            get { return _selectGroup; }
            set
            {
                _selectGroup = value;
                // A null selection keeps StudentData showing the previous group's students instead
                // of clearing it.
                if (value != null)
                {
                    SetStudentToGroup(value);
                }
                RaisePropertyChanged("SelectGroup");
            }
        }

        private ObservableCollection<Studend> _studentData;
        public ObservableCollection<Studend> StudentData
        {
            get { return _studentData; }
            set
            {
                _studentData = value;
                RaisePropertyChanged("StudentData");
            }
        }

        private bool _selectStudentAll;
        public bool SelectStudentAll
        {
            get { return _selectStudentAll; }
            set
            {
                _selectStudentAll = value;
                // Only the students currently shown are flagged. Students outside the chosen group
                // keep whatever flag they had.
                if (StudentData != null)
                {
                    SetSelectedStudent(StudentData, value);
                }
                RaisePropertyChanged("SelectStudentAll");
            }
        }


        public List<Studend> StudentList
        {
            get;
            set;
        }

        public MvvmCommand InitCommand { get; private set; }
        private async void ExeInitCommand()
        {
            // The server call runs off the UI thread. GroupData and StudentList are both assigned
            // inside the task.
            await Task.Factory.StartNew(() =>
                {
                    var result = HttpUtil.Post<DataResults<Classgroup>>("db/getclassgroup", 50, 1, string.Empty, Global.ClassId);
                    GroupData = new ObservableCollection<Classgroup>(result.DataList);
                    StudentList = Global.StudentList;
                });
        }

        public MvvmCommand PraiseCommand { get; private set; }
        private void ExePraiseCommand()
        {
            //1.获取选中学生的mac地址
            var macs = new List<string>();
            // A student is sent only when Selected is true and Mac is non-empty, so selected
            // students without a Mac are skipped silently. If none qualify, an empty list is still
            // posted.
            foreach (var item in StudentList)
            {
                if (item.Selected)
                {
                    if (!string.IsNullOrEmpty(item.Mac))
                    {

                        macs.Add(item.Mac);
                    }
                }
            }
            //2.发送表扬请求
            var result = HttpUtil.Post<bool>("biz/addpraise", macs);
            // A false result shows nothing to the user.
            if (result)
            {
                System.Windows.MessageBox.Show("表扬成功.","系统提示",System.Windows.MessageBoxButton.OK,System.Windows.MessageBoxImage.Exclamation);
            }

        }

        public MvvmCommand ExitCommand { get; private set; }
        private void ExeExitCommand()
        {
            ((Alert)View.PraiseView.View.Tag).Close();
        }

        private void SetStudentToGroup(Classgroup group)
        {
            // This call blocks the calling thread. Members are matched to StudentList by Id, so
            // the display holds the same objects as StudentList, in StudentList's order. Members
            // that are missing from StudentList are dropped.
            var students = HttpUtil.Post<List<Groupstudend>>("db/getstudentbygroup", group.Id);
            var list = new List<Studend>();
            foreach (var item in StudentList)
            {
                var studend = students.Find(e => e.Studend.Id == item.Id);
                if (studend != null)
                {
                    list.Add(item);
                }
            }
            StudentData = new ObservableCollection<Studend>(list);
        }
        /// <summary>
        /// The parameter shadows the StudentData property. Each item is looked up by Id in
        /// StudentList, so the flag lands on the object the praise command reads.
        /// </summary>
        private void SetSelectedStudent(ObservableCollection<Studend> StudentData, bool selected)
        {
            foreach (var item in StudentData)
            {
                var s = StudentList.Find(e => e.Id == item.Id);
                if (s != null)
                {
                    s.Selected = selected;
                }
            }
        }
        /// <summary>
        /// Filters the same way as SetStudentToGroup, and also copies the group's Selected onto
        /// each member. For example, checking a group marks all its members for praise, while other
        /// students keep their flags.
        /// </summary>
        public void SelectAllStudent(Classgroup group)
        {

            var students = HttpUtil.Post<List<Groupstudend>>("db/getstudentbygroup", group.Id);
            var list = new List<Studend>();
            foreach (var item in StudentList)
            {
                var studend = students.Find(e => e.Studend.Id == item.Id);
                if (studend != null)
                {
                    item.Selected = group.Selected;
                    list.Add(item);
                }
            }
            StudentData = new ObservableCollection<Studend>(list);
        }
    }
}

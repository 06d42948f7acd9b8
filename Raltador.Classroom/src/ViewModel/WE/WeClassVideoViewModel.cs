/*
 * Drives a page where a grade, a subject and a chapter are picked in turn and the chapter's course
 * points are listed in a tree. Picking a point fills five panels of the view with
 * WeClassVideoEditView editors. InitCommand loads the school's grades and subjects in the
 * background and selects the first of each. Each selection setter starts the next load: a grade or
 * subject reloads the chapters once both are chosen, the first chapter is selected, its points
 * become TreeList, and the first point goes to ExeGetQuestionCommand. So one initial load cascades
 * down to the five panels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View.WE;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel.WE
{
    internal class WeClassVideoViewModel : MvvmNotify
    {
        //年级集合
        private ObservableCollection<Grade> _comboxGradeDataList;
        //学科集合
        private ObservableCollection<Subject> _comboxSubjectDataList;

        public WeClassVideoViewModel()
        {
            InitCommand = new MvvmCommand(ExeInitCommand);
            GetQuestionCommand = new MvvmCommand<string>(ExeGetQuestionCommand);
        }

        public ObservableCollection<Grade> ComboxGradeDataList
        {
            get { return _comboxGradeDataList; }
            set
            {
                _comboxGradeDataList = value;
                RaisePropertyChanged("ComboxGradeDataList");
            }
        }

        public ObservableCollection<Subject> ComboxSubjectDataList
        {
            get { return _comboxSubjectDataList; }
            set
            {
                _comboxSubjectDataList = value;
                RaisePropertyChanged("ComboxSubjectDataList");
            }
        }

        /// <summary>
        /// A non-null grade starts a chapter reload and swaps any shown tree for an empty one, so
        /// the old chapter's points disappear until the new ones arrive; null only clears the
        /// selection.
        /// </summary>
        private Grade _selectGrade;
        public Grade SelectGrade
        {
            get { return _selectGrade; }
            set
            {
                _selectGrade = value;
                if (value != null)
                {
                    GetChapterData(value);
                    if (TreeList != null)
                    {
                        TreeList = new ObservableCollection<TreeListViewClass>();
                    }
                }
                RaisePropertyChanged("SelectGrade");
            }
        }

        private Subject _selectSubject;

        /// <summary>
        /// During InitCommand this is the selection that actually loads chapters, because the grade
        /// is picked before any subject exists.
        /// </summary>
        public Subject SelectSubject
        {
            get { return _selectSubject; }
            set
            {
                _selectSubject = value;
                if (value != null)
                {
                    GetChapterData(value);
                    if (TreeList != null)
                    {
                        TreeList = new ObservableCollection<TreeListViewClass>();
                    }
                }
                RaisePropertyChanged("SelectSubject");
            }
        }

        private ObservableCollection<Chapter> _comboxDataList;

        public ObservableCollection<Chapter> ComboxDataList
        {
            get { return _comboxDataList; }
            set
            {
                _comboxDataList = value;
                RaisePropertyChanged("ComboxDataList");
            }
        }

        private Chapter _selectChapter;
        public Chapter SelectChapter
        {
            get { return _selectChapter; }
            set
            {
                _selectChapter = value;
                if (value != null)
                {
                    SetPointData(value);
                }
                RaisePropertyChanged("SelectChapter");
            }
        }

        private ObservableCollection<TreeListViewClass> _treeList;

        public ObservableCollection<TreeListViewClass> TreeList
        {
            get { return _treeList; }
            set
            {
                _treeList = value;
                RaisePropertyChanged("TreeList");
            }
        }

        public MvvmCommand InitCommand { get; private set; }

        private async void ExeInitCommand()
        {
            // The mask covers the page while both lists load and is closed once the background
            // work ends.
            var mask = new MaskView();
            var alert = new Alert(mask);
            alert.Show();
            await Task.Factory.StartNew(() =>
            {
                ComboxGradeDataList = new ObservableCollection<Grade>(HttpUtil.Post<List<Grade>>("db/getgradebyschoolcode", Global.SchoolCode));
                if (ComboxGradeDataList != null && ComboxGradeDataList.Count != 0)
                {
                    // This starts GetChapterData(Grade), which makes no request yet because
                    // SelectSubject is still null.
                    SelectGrade = ComboxGradeDataList[0];
                }
                ComboxSubjectDataList = new ObservableCollection<Subject>(
             HttpUtil.Post<List<Subject>>("db/getsubjectbysql", string.Format("SchoolOriginalId ='{0}'", Global.SchoolCode)));
                if (ComboxSubjectDataList != null && ComboxSubjectDataList.Count != 0)
                {
                    SelectSubject = ComboxSubjectDataList[0];
                }
            });
            alert.Close();
        }

        public MvvmCommand<string> GetQuestionCommand { get; private set; }

        private void ExeGetQuestionCommand(string point)
        {
            // Dispatcher.Invoke puts the panel changes on the view's thread whichever thread calls
            // this, and waits until they finish.
            WeClassVideoView.View.Dispatcher.Invoke(new Action(() =>
            {
                WeClassVideoView.View.WDYSP.Children.Clear();
                WeClassVideoView.View.XXYSP.Children.Clear();
                WeClassVideoView.View.XSQYSP.Children.Clear();
                WeClassVideoView.View.SJYSP.Children.Clear();
                WeClassVideoView.View.GKYSP.Children.Clear();

                // SelectSubject, SelectChapter and SelectGrade are read without null checks, so
                // all three must be set before a point is chosen. Each panel gets its own editor
                // for the same point, told apart only by the codes 0 to 4.
                string subject = SelectSubject.CourseId;
                string chaptid = SelectChapter.ChapterId;
                WeClassVideoView.View.WDYSP.Children.Add(new WeClassVideoEditView(subject, chaptid, point, "0",SelectGrade.OriginalId));
                WeClassVideoView.View.XXYSP.Children.Add(new WeClassVideoEditView(subject, chaptid, point, "1",SelectGrade.OriginalId));
                WeClassVideoView.View.XSQYSP.Children.Add(new WeClassVideoEditView(subject, chaptid, point, "2",SelectGrade.OriginalId));
                WeClassVideoView.View.SJYSP.Children.Add(new WeClassVideoEditView(subject, chaptid, point, "3",SelectGrade.OriginalId));
                WeClassVideoView.View.GKYSP.Children.Add(new WeClassVideoEditView(subject, chaptid, point, "4",SelectGrade.OriginalId));
            }));

        }

        /// <summary>
        /// Fetches chapters only when a subject is also selected; otherwise ComboxDataList keeps
        /// its previous contents, and the check after the await reselects their first entry if
        /// there is one.
        /// </summary>
        private async void GetChapterData(Grade grade)
        {
            await Task.Factory.StartNew(() =>
            {
                if (SelectSubject != null)
                {
                    ComboxDataList= new ObservableCollection<Chapter>(HttpUtil.Post<List<Chapter>>("db/getchapter", string.Format("SchoolId = '{0}' And GradeId = '{1}' And SubjectId ='{2}'", Global.SchoolCode, grade.OriginalId, SelectSubject.CourseId)));
                }
            });
            if (ComboxDataList != null && ComboxDataList.Count != 0)
            {
                SelectChapter = ComboxDataList[0];
            }
           
        }

        /// <summary>
        /// Mirror of the Grade overload: it needs a selected grade and uses the passed subject's
        /// CourseId.
        /// </summary>
        private async void GetChapterData(Subject subject)
        {
            await Task.Factory.StartNew(() =>
            {
                if (SelectGrade != null)
                {
                    ComboxDataList= new ObservableCollection<Chapter>(HttpUtil.Post<List<Chapter>>("db/getchapter", string.Format("SchoolId = '{0}' And GradeId = '{1}' And SubjectId ='{2}'", Global.SchoolCode, SelectGrade.OriginalId, subject.CourseId)));
                }
            });
            if (ComboxDataList != null && ComboxDataList.Count != 0)
            {
                SelectChapter = ComboxDataList[0];
            }

        }

        /// <summary>
        /// pointList starts empty, so a null chapter or subject gives an empty TreeList and no
        /// panel rebuild.
        /// </summary>
        private async void SetPointData(Chapter chapter)
        {
            var pointList = new List<CoursePoint>();
            await Task.Factory.StartNew(() =>
            {
                if (chapter == null)
                {
                    return;
                }
                if (SelectSubject == null)
                {
                    return;
                }
                // Points come back in PointId order, so the node loaded into the panels is the
                // first point in that order.
                pointList = HttpUtil.Post<List<CoursePoint>>("db/getcoursepoint", string.Format("ChapterId = '{0}' And CourseId = '{1}' Order by PointId", chapter.ChapterId, SelectSubject.CourseId));
            });
            var treeList = new List<TreeListViewClass>();
            foreach (var item in pointList)
            {
                // Each point becomes a top-level node with no children and Type false, so the tree
                // has a single flat level.
                var root = new TreeListViewClass();
                root.Code = item.PointId;
                root.Name = item.PointName;
                root.Type = false;
                root.Children = new List<TreeListViewClass>();
                treeList.Add(root);
            }
            TreeList = new ObservableCollection<TreeListViewClass>(treeList);
            // Only the first point loads automatically; any other point loads when
            // GetQuestionCommand runs with its code.
            if (TreeList != null && TreeList.Count != 0)
            {
                ExeGetQuestionCommand(TreeList[0].Code);
            }
        }
    }
}

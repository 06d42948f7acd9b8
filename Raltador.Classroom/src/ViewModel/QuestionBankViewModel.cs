/*
 * Drives the question bank screen's pickers. Grade and subject lists load on init; choosing either
 * reloads the chapter list and selects its first chapter. Choosing a chapter loads its points into
 * TreeList, and its first point rebuilds the seven type tabs. Each tab is a QuestionBankEditView
 * placed into a named panel of QuestionBankView.View, built from the current subject, chapter,
 * point, type code and grade. The selection setters start the next step themselves, so assigning
 * SelectGrade or SelectSubject cascades down to the tabs, with lookups run on worker tasks that
 * post filter strings to the server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    class QuestionBankViewModel: MvvmNotify
    {
        #region --属性集合--

        ObservableCollection<Grade> _comboxGradeDataList;

        /// <summary>
        /// 筛选年级下拉列表
        /// </summary>
        public ObservableCollection<Grade> ComboxGradeDataList
        {
            get { return _comboxGradeDataList; }
            set
            {
                _comboxGradeDataList = value;
                RaisePropertyChanged("ComboxGradeDataList");
            }
        }

        /// <summary>
        /// Subjects of the current school, filled by ExeInitCommand.
        /// </summary>
        ObservableCollection<Subject> _comboxSubjectDataList;

        public ObservableCollection<Subject> ComboxSubjectDataList
        {
            get { return _comboxSubjectDataList; }
            set
            {
                _comboxSubjectDataList = value;
                RaisePropertyChanged("ComboxSubjectDataList");
            }
        }

        private Grade _selectGrade;

        /// <summary>
        /// 选中年级
        /// </summary>
        public Grade SelectGrade
        {
            get { return _selectGrade; }
            set
            {
                // A non-null grade refetches chapters for it and empties an existing point list so
                // the old chapter's points do not stay visible; null only clears the field.
                _selectGrade = value;
                if (value != null)
                {
                    GetChapterData(value);
                    // Only replaced when a list already exists, so it stays null until the first
                    // points load.
                    if (TreeList != null)
                    {
                        TreeList = new ObservableCollection<TreeListViewClass>();
                    }
                }
                RaisePropertyChanged("SelectGrade");
            }
        }

        private Subject _selectSubject;

        public Subject SelectSubject
        {
            get { return _selectSubject; }
            set {
                // Mirrors SelectGrade: a non-null subject refetches chapters and empties an
                // existing point list.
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

        ObservableCollection<Chapter> _comboxDataList;

        /// <summary>
        /// 章节下拉列表
        /// </summary>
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

        /// <summary>
        /// 选中章节下拉
        /// </summary>
        public Chapter SelectChapter
        {
            get { return _selectChapter; }
            set
            {
                _selectChapter = value;
                // A non-null chapter loads its points, which in turn rebuilds the tabs for the
                // first point.
                if (value != null)
                {
                    this.SetPointData(value);
                }
                RaisePropertyChanged("SelectChapter"); 
            }
        }





        ObservableCollection<TreeListViewClass> _treeList;

        /// <summary>
        /// 知识点列表
        /// </summary>
        public ObservableCollection<TreeListViewClass> TreeList
        {
            get { return _treeList; }
            set
            {
                _treeList = value;
                RaisePropertyChanged("TreeList");
            }
        }

        #endregion

        #region ----构造函数----
        /// <summary>
        /// Only creates the commands; loading waits for InitCommand.
        /// </summary>
        public QuestionBankViewModel()
        {
            InitCommand = new MvvmCommand(ExeInitCommand);
            GetQuestionCommand = new MvvmCommand<string>(ExeGetQuestionCommand);
        }
        #endregion

        public MvvmCommand InitCommand { get; private set; }

        /// <summary>
        /// Shows a mask while grades and subjects load on a worker task. The mask closes when that
        /// task ends, while the chapter, point and tab loads it triggers are async void and may
        /// still be running.
        /// </summary>
        private async void ExeInitCommand()
        {
            //遮罩
            Alert alert = new Alert(new MaskView());
            alert.Show();

            await Task.Factory.StartNew(() =>
            {
                ComboxGradeDataList = new ObservableCollection<Grade>(HttpUtil.Post<List<Grade>>("db/getgradebyschoolcode", Global.SchoolCode));

                if (ComboxGradeDataList != null && ComboxGradeDataList.Count != 0)
                {
                    // Starts a chapter load for this grade, which fetches nothing if SelectSubject
                    // is still null when it runs; the first subject assigned below then starts its
                    // own load with this grade.
                    SelectGrade = ComboxGradeDataList[0];
                }

                // Subjects are filtered on SchoolOriginalId equal to SchoolCode.
                ComboxSubjectDataList = new ObservableCollection<Subject>(HttpUtil.Post<List<Subject>>("db/getsubjectbysql", string.Format("SchoolOriginalId ='{0}'", Global.SchoolCode)));

               if (ComboxSubjectDataList != null && ComboxSubjectDataList.Count != 0)
               {
                   SelectSubject = ComboxSubjectDataList[0];
               }
            });

            alert.Close();
        }

        public MvvmCommand<string> GetQuestionCommand { get; private set; }

        /// <summary>
        /// 获取独立选种资源
        /// </summary>
        /// <param name="point"></param>
        private void ExeGetQuestionCommand(string point)
        {
            // Marshals to the view's dispatcher because the cascade can reach here from a worker
            // thread, e.g. when ExeInitCommand's task assigns SelectSubject.
            View.QuestionBankView.View.Dispatcher.Invoke(new Action(() =>
            {
                // All seven panels are emptied first, so each call leaves exactly one tab view per
                // panel.
                View.QuestionBankView.View.STLX.Children.Clear();
                View.QuestionBankView.View.KHZY.Children.Clear();
                View.QuestionBankView.View.DYCY.Children.Clear();
                View.QuestionBankView.View.YKSJ.Children.Clear();
                View.QuestionBankView.View.QZSJ.Children.Clear();
                View.QuestionBankView.View.QMSJ.Children.Clear();
                View.QuestionBankView.View.ZKSJ.Children.Clear();


                // Subject, chapter and grade come from the current selections at the time of the
                // call; only the point comes from the caller.
                string subject = this.SelectSubject.CourseId;
                string chapter = this.SelectChapter.ChapterId;

                // Each view gets its own type code and the same subject, chapter, point and grade.
                View.QuestionBankView.View.STLX.Children.Add(new QuestionBankEditView(subject, chapter, point, "STLX", this.SelectGrade.OriginalId));
                View.QuestionBankView.View.KHZY.Children.Add(new QuestionBankEditView(subject, chapter, point, "KHZY", this.SelectGrade.OriginalId));
                View.QuestionBankView.View.DYCY.Children.Add(new QuestionBankEditView(subject, chapter, point, "DYCY", this.SelectGrade.OriginalId));

                View.QuestionBankView.View.YKSJ.Children.Add(new QuestionBankEditView(subject, chapter, point, "YKSJ", this.SelectGrade.OriginalId));
                View.QuestionBankView.View.QZSJ.Children.Add(new QuestionBankEditView(subject, chapter, point, "QZSJ", this.SelectGrade.OriginalId));
                View.QuestionBankView.View.QMSJ.Children.Add(new QuestionBankEditView(subject, chapter, point, "QMSJ", this.SelectGrade.OriginalId));
                View.QuestionBankView.View.ZKSJ.Children.Add(new QuestionBankEditView(subject, chapter, point, "ZKSJ", this.SelectGrade.OriginalId));

            }));

        }

        /// <summary>
        /// Used from the SelectGrade setter: fetches chapters for the given grade and the current
        /// subject, then selects the first chapter, which loads its points.
        /// </summary>
        private async void GetChapterData(Grade grade)
        {
            await Task.Factory.StartNew(() =>
            {
                if (SelectSubject != null)
                {
                    ComboxDataList = new ObservableCollection<Chapter>(HttpUtil.Post<List<Chapter>>("db/getchapter"
                        , string.Format("SchoolId = '{0}' And GradeId = '{1}' And SubjectId ='{2}'", Global.SchoolCode, grade.OriginalId, SelectSubject.CourseId)));
                }
            });

            // Runs after the await; if SelectSubject was null, the previous ComboxDataList is kept
            // and its first entry is selected again, reloading its points.
            if (ComboxDataList != null && ComboxDataList.Count != 0)
            {
                SelectChapter = ComboxDataList[0];
            }
        }

        /// <summary>
        /// Counterpart used from the SelectSubject setter, taking the grade from SelectGrade.
        /// </summary>
        private async void GetChapterData(Subject subject)
        {
            await Task.Factory.StartNew(() =>
            {
                if (SelectGrade != null)
                {
                    ComboxDataList = new ObservableCollection<Chapter>(HttpUtil.Post<List<Chapter>>("db/getchapter"
                        , string.Format("SchoolId = '{0}' And GradeId = '{1}' And SubjectId ='{2}'", Global.SchoolCode, SelectGrade.OriginalId,subject.CourseId)));
                }
            });

            if (ComboxDataList != null && ComboxDataList.Count != 0)
            {
                SelectChapter = ComboxDataList[0];
            }
        }

        /// <summary>
        /// Fetches the chapter's points for the selected subject, ordered by PointId, turns each
        /// into a childless tree root, and opens the tabs for the first point.
        /// </summary>
        private async void SetPointData(Chapter chapter)
        {

            // Starts empty, so a null chapter or subject gives an empty TreeList rather than a
            // null one.
            List<CoursePoint> pointList = new List<CoursePoint>();

            //选中章节查询
            await Task.Factory.StartNew(() =>
            {
                if (chapter == null) return;

                if (SelectSubject == null) return;

                pointList = HttpUtil.Post<List<CoursePoint>>("db/getcoursepoint",
                    string.Format("ChapterId = '{0}' And CourseId = '{1}' Order by PointId", chapter.ChapterId,
                        SelectSubject.CourseId));
            });

            //组装数据
            List<TreeListViewClass> treeList = new List<TreeListViewClass>();

            foreach (CoursePoint item in pointList)
            {
                TreeListViewClass root = new TreeListViewClass();
                root.Code = item.PointId;
                root.Name = item.PointName;
                root.Type = false;
                root.Children = new List<TreeListViewClass>();

                treeList.Add(root);
            }

            // Replaced as a whole. When there are no points, the tabs are not rebuilt and keep
            // whatever was shown before.
            TreeList = new ObservableCollection<TreeListViewClass>(treeList);

            if (TreeList != null && TreeList.Count != 0)
            {
                this.ExeGetQuestionCommand(TreeList[0].Code);
            }
        }
    }
}

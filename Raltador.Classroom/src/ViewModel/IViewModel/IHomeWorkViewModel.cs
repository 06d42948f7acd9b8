/*
 * View model for a homework dialog that loads grades and subjects, then chapters, then course
 * points, and finally fills seven question panels on the view. InitCommand starts the chain:
 * choosing a grade or subject triggers a chapter query, selecting a chapter loads its points into
 * TreeList, and the first point's code is used to build the panels. The chapter query runs only
 * once both SelectGrade and SelectSubject are set, and the panel step reads all three selections.
 * Every filter string sent to the HTTP endpoints is built with EscapeSql, and UI panels are
 * touched only through the view's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View.IView;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel.IViewModel
{
    class IHomeWorkViewModel : MvvmNotify
    {
        #region 构造方法

        /// <summary>
        /// Binds each command to its private handler; nothing is loaded until InitCommand is
        /// executed.
        /// </summary>
        public IHomeWorkViewModel()
        {
            InitCommand = new MvvmCommand(ExeInitCommand);
            GetQuestionCommand = new MvvmCommand<string>(ExeGetQuestionCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
        }
        #endregion

        #region 属性
        private ObservableCollection<Grade> _comboxGradeDataList;
        /// <summary>
        /// 年级下拉列表数据
        /// </summary>
        public ObservableCollection<Grade> ComboxGradeDataList
        {
            get { return _comboxGradeDataList; }
            set { _comboxGradeDataList = value; RaisePropertyChanged("ComboxGradeDataList"); }
        }

        private ObservableCollection<Subject> _comboxSubjectDataList;
        /// <summary>
        /// 课程下拉列表数据
        /// </summary>
        public ObservableCollection<Subject> ComboxSubjectDataList
        {
            get { return _comboxSubjectDataList; }
            set { _comboxSubjectDataList = value; RaisePropertyChanged("ComboxSubjectDataList"); }
        }

        private Grade _selectGrade;
        /// <summary>
        /// 选择的年级数据
        /// </summary>
        public Grade SelectGrade
        {
            get { return _selectGrade; }
            set
            {
                _selectGrade = value;
                // A null assignment only stores and notifies, so clearing the grade leaves the
                // chapter list and tree as they were.
                if (value != null)
                {
                    GetChapterData(value);
                    // The tree is replaced with an empty collection only if one was already
                    // assigned; while TreeList is still null it stays null here.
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
        /// 选着的课程数据
        /// </summary>
        public Subject SelectSubject
        {
            get { return _selectSubject; }
            set
            {
                _selectSubject = value;
                if (value != null)
                {
                    // Calls the Subject overload, which queries chapters using the already
                    // selected grade; the grade setter does the mirror-image query.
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
        /// <summary>
        /// 章下拉数据 
        /// </summary>
        public ObservableCollection<Chapter> ComboxDataList
        {
            get { return _comboxDataList; }
            set { _comboxDataList = value; RaisePropertyChanged("ComboxDataList"); }
        }

        private Chapter _selectChapter;
        /// <summary>
        /// 选择的章
        /// </summary>
        public Chapter SelectChapter
        {
            get { return _selectChapter; }
            set
            {
                _selectChapter = value;
                // Runs even for null, because SetPointData returns early for a null chapter or a
                // missing subject.
                SetPointData(value);
                RaisePropertyChanged("SelectChapter");
            }
        }

        private ObservableCollection<TreeListViewClass> _treeList;
        /// <summary>
        /// 章节TreeView数据
        /// </summary>
        public ObservableCollection<TreeListViewClass> TreeList
        {
            get { return _treeList; }
            set { _treeList = value; RaisePropertyChanged("TreeList"); }
        }

        #endregion

        #region 命令
        /// <summary>
        /// 初始化数据
        /// </summary>
        public MvvmCommand InitCommand { get; private set; }

        private async void ExeInitCommand()
        {
            // The HTTP loading runs through Task.Factory.StartNew, so the setters below, and the
            // chapter queries they trigger, run from that task rather than the caller's thread.
            await Task.Factory.StartNew(() =>
            {
                //年级
                ComboxGradeDataList =
                    new ObservableCollection<Grade>(
                        HttpUtil.Post<List<Grade>>("db/getgradebyschoolcode", Global.SchoolCode)
                        );
                if (ComboxGradeDataList != null && ComboxGradeDataList.Count > 0)
                {
                    // On a first init the subject is still null, so the grade overload of
                    // GetChapterData skips its query; the chapter list is fetched once
                    // SelectSubject is set below.
                    SelectGrade = ComboxGradeDataList[0];
                }

                //课程
                ComboxSubjectDataList = new ObservableCollection<Subject>(
                HttpUtil.Post<List<Subject>>("db/getsubjectbysql", string.Format("SchoolOriginalId ='{0}'", EscapeSql(Global.SchoolCode)))
                );
                if (ComboxSubjectDataList != null && ComboxSubjectDataList.Count > 0)
                {
                    SelectSubject = ComboxSubjectDataList[0];
                }
            });
        }

        /// <summary>
        /// 获取指定的题目
        /// </summary>
        public MvvmCommand<string> GetQuestionCommand { get; private set; }

        /// <summary>
        /// Builds one editor per panel from the current subject, chapter and grade plus the point
        /// code; all three selections must be non-null when this runs.
        /// </summary>
        private void ExeGetQuestionCommand(string chapterCode)
        {
            // Dispatcher.Invoke runs the block on the view's dispatcher thread and blocks the
            // caller until it finishes, so callers on background tasks can use it.
            IHomeWorkView.View.Dispatcher.Invoke(() =>
            {
                //清除数据
                IHomeWorkView.View.STLX.Children.Clear();
                IHomeWorkView.View.KHZY.Children.Clear();
                IHomeWorkView.View.DYCY.Children.Clear();
                IHomeWorkView.View.YKSJ.Children.Clear();
                IHomeWorkView.View.QZSJ.Children.Clear();
                IHomeWorkView.View.QMSJ.Children.Clear();
                IHomeWorkView.View.ZKSJ.Children.Clear();

                //根据章节Code查询不同类型题目
                //课程试题练习
                string course = SelectSubject.CourseId;
                string chapter = SelectChapter.ChapterId;
                // Each of the seven panels gets an IHomeWorkViewEdit that differs only in the type
                // code string passed as the fourth argument.
                IHomeWorkView.View.STLX.Children.Add(new IHomeWorkViewEdit(course, chapter, chapterCode, "STLX", SelectGrade.OriginalId));
                //课后作业
                IHomeWorkView.View.KHZY.Children.Add(new IHomeWorkViewEdit(course, chapter, chapterCode, "KHZY", SelectGrade.OriginalId));
                //单元测验
                IHomeWorkView.View.DYCY.Children.Add(new IHomeWorkViewEdit(course, chapter, chapterCode, "DYCY", SelectGrade.OriginalId));
                //预课时间
                IHomeWorkView.View.YKSJ.Children.Add(new IHomeWorkViewEdit(course, chapter, chapterCode, "YKSJ", SelectGrade.OriginalId));
                //前章时间
                IHomeWorkView.View.QZSJ.Children.Add(new IHomeWorkViewEdit(course, chapter, chapterCode, "QZSJ", SelectGrade.OriginalId));
                //前面时间
                IHomeWorkView.View.QMSJ.Children.Add(new IHomeWorkViewEdit(course, chapter, chapterCode, "QMSJ", SelectGrade.OriginalId));
                //正课时间
                IHomeWorkView.View.ZKSJ.Children.Add(new IHomeWorkViewEdit(course, chapter, chapterCode, "ZKSJ", SelectGrade.OriginalId));
            });

        }

        /// <summary>
        /// 退出
        /// </summary>
        public MvvmCommand ExitCommand { get; private set; }

        /// <summary>
        /// Expects the view's Tag to hold the hosting Alert; it is given a false DialogResult
        /// before closing.
        /// </summary>
        private void ExeExitCommand()
        {
            ((Alert)IHomeWorkView.View.Tag).DialogResult = false;
            ((Alert)IHomeWorkView.View.Tag).Close();
        }
        #endregion

        #region 方法
        /// <summary>
        /// 根据选择年级获取章节
        /// </summary>
        private async void GetChapterData(Grade grade)
        {
            // The query runs only if a subject is already chosen; otherwise ComboxDataList keeps
            // whatever list it held before.
            await Task.Factory.StartNew(() =>
            {
                if (SelectSubject != null)
                {
                    //获取章节数据
                    ComboxDataList =
                        new ObservableCollection<Chapter>(
                            HttpUtil.Post<List<Chapter>>(
                                "db/getchapter",
                                        string.Format("SchoolId = '{0}' And GradeId = '{1}' And SubjectId ='{2}'",
                                            EscapeSql(Global.SchoolCode), EscapeSql(grade.OriginalId), EscapeSql(SelectSubject.CourseId))));
                }
            });
            // After the await, the first chapter is selected, which synchronously loads its points
            // and panels through the SelectChapter setter; if the query was skipped, the first
            // item of any earlier list is selected again.
            if (ComboxDataList != null && ComboxDataList.Count > 0)
            {
                SelectChapter = ComboxDataList[0];
            }
        }

        /// <summary>
        /// 根据选择的课程获取章节
        /// </summary>
        private async void GetChapterData(Subject subject)
        {
            // Mirror of the grade overload: it needs SelectGrade to be set and takes the course id
            // from the given subject.
            await Task.Factory.StartNew(() =>
            {
                if (SelectGrade != null)
                {
                    //获取章节数据
                    ComboxDataList =
                        new ObservableCollection<Chapter>(
                            HttpUtil.Post<List<Chapter>>(
                                "db/getchapter",
                                        string.Format("SchoolId = '{0}' And GradeId = '{1}' And SubjectId ='{2}'",
                                            EscapeSql(Global.SchoolCode), EscapeSql(SelectGrade.OriginalId), EscapeSql(subject.CourseId))));
                }
            });
            // Same follow-up as the grade overload, so whichever of grade or subject completes the
            // pair triggers chapter selection.
            if (ComboxDataList != null && ComboxDataList.Count > 0)
            {
                SelectChapter = ComboxDataList[0];
            }
        }

        /// <summary>
        /// 加载知识点
        /// </summary>
        /// <param name="chapter"></param>
        private void SetPointData(Chapter chapter)
        {
            // Both guards leave TreeList and the panels unchanged rather than clearing them.
            if (chapter == null)
            {
                return;
            }

            if (SelectSubject == null)
            {
                return;
            }

            //查询知识点数据
            List<CoursePoint> coursePointList =
                HttpUtil.Post<List<CoursePoint>>(
                    "db/getcoursepoint",
                            string.Format("ChapterId = '{0}' And CourseId = '{1}' Order by PointId", EscapeSql(chapter.ChapterId),
                                EscapeSql(SelectSubject.CourseId)));
            List<TreeListViewClass> tList = new List<TreeListViewClass>();
            foreach (CoursePoint item in coursePointList)
            {
                // Each point becomes a leaf node: Type false and an empty Children list, with the
                // point id as Code.
                TreeListViewClass t = new TreeListViewClass();
                t.Code = item.PointId;
                t.Name = item.PointName;
                t.Type = false;
                t.Children=new List<TreeListViewClass>();
                tList.Add(t);
            }
            // Replacing the whole collection raises one TreeList notification instead of one per
            // added item.
            TreeList = new ObservableCollection<TreeListViewClass>(tList);

            //获取正课试题数据
            if (TreeList != null && TreeList.Count > 0)
            {
                // The first point in PointId order seeds the panels; an empty point list leaves
                // the previous panels in place.
                ExeGetQuestionCommand(TreeList[0].Code);
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(object value)
        {
            // Doubles single quotes so a value stays inside its quoted literal, e.g. O'Neil
            // becomes O''Neil; Convert.ToString turns a null object into an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }
        #endregion
    }
}

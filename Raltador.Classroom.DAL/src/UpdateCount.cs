/*
 * Holds paired integer counters, a Total and a Count each for grades, classes, students, teachers,
 * subjects, chapters and course points, plus an IsUpdating flag. Every property only reads or
 * writes its own field, with no validation, locking or link between a Total and its Count. Callers
 * that share an instance decide when each value is set and read.
 */
namespace Raltador.Classroom.DAL
{
    public class UpdateCount
    {
        /// <summary>
        /// All counters start at 0, and nothing stops a Count from exceeding its Total or going
        /// negative.
        /// </summary>
        private int _gradeTotal;
        private int _gradeCount;
        private int _classTotal;
        private int _classCount;
        private int _studentTotal;
        private int _studentCount;
        private int _teacherTotal;
        private int _teacherCount;
        private int _subjectTotal;
        private int _subjectCount;
        private int _chapterTotal;
        private int _chapterCount;
        private int _coursePointTotal;
        private int _coursePointCount;
        /// <summary>
        /// Starts false, as a bool field would by default. The class never changes it itself, so
        /// only callers set it.
        /// </summary>
        private bool _isUpdating = false;

        public int GradeTotal
        {
            get { return _gradeTotal; }
            set { _gradeTotal = value; }
        }

        public int GradeCount
        {
            get { return _gradeCount; }
            set { _gradeCount = value; }
        }

        public int ClassTotal
        {
            get { return _classTotal; }
            set { _classTotal = value; }
        }

        public int ClassCount
        {
            get { return _classCount; }
            set { _classCount = value; }
        }

        public int StudentTotal
        {
            get { return _studentTotal; }
            set { _studentTotal = value; }
        }

        public int StudentCount
        {
            get { return _studentCount; }
            set { _studentCount = value; }
        }

        public int TeacherTotal
        {
            get { return _teacherTotal; }
            set { _teacherTotal = value; }
        }

        public int TeacherCount
        {
            get { return _teacherCount; }
            set { _teacherCount = value; }
        }

        public int SubjectTotal
        {
            get { return _subjectTotal; }
            set { _subjectTotal = value; }
        }

        public int SubjectCount
        {
            get { return _subjectCount; }
            set { _subjectCount = value; }
        }

        public int ChapterTotal
        {
            get { return _chapterTotal; }
            set { _chapterTotal = value; }
        }

        public int ChapterCount
        {
            get { return _chapterCount; }
            set { _chapterCount = value; }
        }

        public int CoursePointTotal
        {
            get { return _coursePointTotal; }
            set { _coursePointTotal = value; }
        }

        public int CoursePointCount
        {
            get { return _coursePointCount; }
            set { _coursePointCount = value; }
        }

        public bool IsUpdating
        {
            get { return _isUpdating; }
            set { _isUpdating = value; }
        }
    }
}

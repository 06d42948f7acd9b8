/*
 * Holds one chapter record as plain get/set properties, and its TableInfo attribute gives it the
 * name db_chapter. The school, grade, subject and chapter are all kept as string ids, next to a
 * separate int Id. No property raises a change notification.
 */
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_chapter")]
    public class Chapter
    {
        private int _id;
        private string _schoolId;
        private string _gradeId;
        private string _subjectId;
        private string _chapterId;
        private string _chapterName;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string SchoolId
        {
            get { return _schoolId; }
            set { _schoolId = value; }
        }

        public string GradeId
        {
            get { return _gradeId; }
            set { _gradeId = value; }
        }

        public string SubjectId
        {
            get { return _subjectId; }
            set { _subjectId = value; }
        }

        public string ChapterId
        {
            get { return _chapterId; }
            set { _chapterId = value; }
        }

        public string ChapterName
        {
            get { return _chapterName; }
            set { _chapterName = value; }
        }
        /// <summary>
        /// Returns ChapterName, so anything that formats the object as text gets the chapter's
        /// name. It returns null while ChapterName is unset.
        /// </summary>
        public override string ToString()
        {
            return ChapterName;
        }
    }
}

/*
 * Holds one subject record under the TableInfo name db_subject, with course id, name and short
 * name strings. It keeps the school both as a School object and as a SchoolOriginalId string, and
 * nothing here keeps the two in step.
 */
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_subject")]
    public class Subject
    {
        private int _id;
        private string _courseId;
        private string _courseName;
        private string _courseShortName;
        private School _school;
        private string _schoolOriginalId;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string CourseId
        {
            get { return _courseId; }
            set { _courseId = value; }
        }

        public string CourseName
        {
            get { return _courseName; }
            set { _courseName = value; }
        }

        public string CourseShortName
        {
            get { return _courseShortName; }
            set { _courseShortName = value; }
        }

        public School School
        {
            get { return _school; }
            set { _school = value; }
        }

        public string SchoolOriginalId
        {
            get { return _schoolOriginalId; }
            set { _schoolOriginalId = value; }
        }
        /// <summary>
        /// Displays the subject as CourseName, or as null when that is unset.
        /// </summary>
        public override string ToString()
        {
            return CourseName;
        }
    }
}

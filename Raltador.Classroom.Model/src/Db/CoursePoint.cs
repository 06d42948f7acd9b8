/*
 * Holds one course point record under the TableInfo name db_coursepoint, keyed by an int Id, with
 * CourseId, ChapterId and PointId kept as string ids. ToString returns PointName, so the object
 * displays as its name, or as null when no name is set.
 */
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_coursepoint")]
    public class CoursePoint
    {
        private int _id;
        private string _courseId;
        private string _chapterId;
        private string _pointId;
        private string _pointName;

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

        public string ChapterId
        {
            get { return _chapterId; }
            set { _chapterId = value; }
        }

        public string PointId
        {
            get { return _pointId; }
            set { _pointId = value; }
        }

        public string PointName
        {
            get { return _pointName; }
            set { _pointName = value; }
        }
        public override string ToString()
        {
            return PointName;
        }
    }
}

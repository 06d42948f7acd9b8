/*
 * Holds one grade record under the TableInfo name db_grade, with plain properties and no change
 * notification. It refers to its School by an object reference. ClassCount is a stored int, and
 * nothing here keeps it in step with any set of Class objects. ToString returns Name.
 */
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_grade")]
    public class Grade
    {
        private int _id;
        private string _name;
        private int _classcount;
        private School _school;
        private string _originalid;
        private int _sort;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int ClassCount
        {
            get { return _classcount; }
            set { _classcount = value; }
        }

        public School School
        {
            get { return _school; }
            set { _school = value; }
        }

        public string OriginalId
        {
            get { return _originalid; }
            set { _originalid = value; }
        }

        public int Sort
        {
            get { return _sort; }
            set { _sort = value; }
        }
        public override string ToString()
        {
            return Name;
        }
    }
}

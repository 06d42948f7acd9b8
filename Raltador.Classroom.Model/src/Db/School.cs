/*
 * Holds one school record under the TableInfo name db_school: an int Id, a Name and an OriginalId
 * string, as plain get/set properties. Grade and Subject refer to it by object.
 */
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_school")]
    public class School
    {
        private int _id;
        private string _name;
        private string _originalid;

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

        public string OriginalId
        {
            get { return _originalid; }
            set { _originalid = value; }
        }
    }
}

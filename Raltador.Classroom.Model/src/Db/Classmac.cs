/*
 * Links a Class object to a PCMac string under the TableInfo name db_classmac, using plain get/set
 * properties and an int Id.
 */
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_classmac")]
    public class Classmac
    {
        private int _id;
        private Class _class;
        private string _pCMac;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Class Class
        {
            get { return _class; }
            set { _class = value; }
        }

        public string PCMac
        {
            get { return _pCMac; }
            set { _pCMac = value; }
        }
    }
}

/*
 * Holds one class record under the TableInfo name db_class, as plain get/set properties with no
 * change notification. Unlike Chapter, it points to its Grade by an object reference, while
 * OriginalId stays a string and Sort an int. ToString returns Name, so a class displays as its
 * name.
 */
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_class")]
    public class Class
    {
        private int _id;
        /// <summary>
        /// Reference to the owning Grade object. Nothing here fills it, so it stays null until a
        /// caller sets it.
        /// </summary>
        private Grade _grade;
        private string _name;
        private int _stucount;
        private string _roomnum;
        private bool _redflag;
        private string _originalid;
        private int _sort;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Grade Grade
        {
            get { return _grade; }
            set { _grade = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int StuCount
        {
            get { return _stucount; }
            set { _stucount = value; }
        }

        public string RoomNum
        {
            get { return _roomnum; }
            set { _roomnum = value; }
        }

        public bool RedFlag
        {
            get { return _redflag; }
            set { _redflag = value; }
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

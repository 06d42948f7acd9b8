/*
 * Holds one group within a class under the TableInfo name db_classgroup, and derives from
 * MvvmNotify. Only Selected raises a change notification; Id, Class and Name are set silently.
 * Clone makes a shallow copy.
 */
using Raltador.DBHelpers.Attributes;
using Raltador.Mvvm;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_classgroup")]
    public class Classgroup : MvvmNotify
    {
        private int _id;
        private Class _class;
        private string _name;
        private bool _selected;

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

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [FieldInfo(Filter = true)]
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value; RaisePropertyChanged("Selected");
            }
        }


        /// <summary>
        /// MemberwiseClone copies the fields one by one, so the copy shares the same Class object
        /// as the original.
        /// </summary>
        public Classgroup Clone()
        {
            return (Classgroup)this.MemberwiseClone();
        }
    }
}

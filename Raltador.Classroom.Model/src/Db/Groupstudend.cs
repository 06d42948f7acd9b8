/*
 * Pairs a Classgroup with a Studend under the TableInfo name db_groupstudend. Unlike Classgroup,
 * every setter here passes its property name to RaisePropertyChanged, which comes from MvvmNotify.
 */
using Raltador.DBHelpers.Attributes;
using Raltador.Mvvm;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_groupstudend")]
    public class Groupstudend : MvvmNotify
    {
        private int _id;
        private Classgroup _classgroup;
        private Studend _studend;
        private bool _selected;

        public int Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        public Classgroup ClassGroup
        {
            get { return _classgroup; }
            set { _classgroup = value; RaisePropertyChanged("ClassGroup"); }
        }

        public Studend Studend
        {
            get { return _studend; }
            set { _studend = value; RaisePropertyChanged("Studend"); }
        }

        /// <summary>
        /// Selected exists on this pairing and also on Studend and Classgroup. These are three
        /// separate fields, and nothing here keeps them in step.
        /// </summary>
        [FieldInfo(Filter=true)]
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; RaisePropertyChanged("Selected"); }
        }
    }
}

/*
 * Holds one question record under the TableInfo name biz_questionsend, with much the same question
 * fields as Question plus links to a Biz.Classwork and a Biz.Studendwork. It derives from
 * MvvmNotify, but only the setters from Id through Classwork raise a change notification;
 * Studendwork, Status and EditStatus store their values silently. Status and EditStatus are
 * strings marked Filter=true.
 */
using System;
using Raltador.DBHelpers.Attributes;
using Raltador.Mvvm;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name = "biz_questionsend")]
    public class Questionsend : MvvmNotify
    {
        private int _id;
        private string _name;
        private string _type;
        private string _image;
        private bool _multipleChoice;
        private string _chooseTrue;
        private int _answerCount;
        private bool _judgmentTrue;
        /// <summary>
        /// Point is a decimal, the same as in Question.
        /// </summary>
        private decimal _point;
        private int _sort;
        /// <summary>
        /// Both links point to types in the Biz namespace. They are written with qualified names
        /// because that namespace is not imported here.
        /// </summary>
        private Biz.Classwork _classwork;
        private Biz.Studendwork _studendwork;
        /// <summary>
        /// Status is a string here, while Resource keeps a bool Status.
        /// </summary>
        private string _status;
        private string _editStatus;

        public int Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; RaisePropertyChanged("Type"); }
        }

        public string Image
        {
            get { return _image; }
            set { _image = value; RaisePropertyChanged("Image"); }
        }

        public bool MultipleChoice
        {
            get { return _multipleChoice; }
            set { _multipleChoice = value; RaisePropertyChanged("MultipleChoice"); }
        }

        public string ChooseTrue
        {
            get { return _chooseTrue; }
            set { _chooseTrue = value; RaisePropertyChanged("ChooseTrue"); }
        }

        public int AnswerCount
        {
            get { return _answerCount; }
            set { _answerCount = value; RaisePropertyChanged("AnswerCount"); }
        }

        public bool JudgmentTrue
        {
            get { return _judgmentTrue; }
            set { _judgmentTrue = value; RaisePropertyChanged("JudgmentTrue"); }
        }

        public decimal Point
        {
            get { return _point; }
            set { _point = value; RaisePropertyChanged("Point"); }
        }

        public int Sort
        {
            get { return _sort; }
            set { _sort = value; RaisePropertyChanged("Sort"); }
        }

        public Biz.Classwork Classwork
        {
            get { return _classwork; }
            set { _classwork = value; RaisePropertyChanged("Classwork"); }
        }

        /// <summary>
        /// This setter, like those of Status and EditStatus, skips RaisePropertyChanged, so nothing
        /// here raises a notification when these values change.
        /// </summary>
        public Biz.Studendwork Studendwork
        {
            get { return _studendwork; }
            set { _studendwork = value; }
        }

        [FieldInfo(Filter = true)]
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        [FieldInfo(Filter = true)]
        public string EditStatus
        {
            get { return _editStatus; }
            set { _editStatus = value; }
        }
    }
}

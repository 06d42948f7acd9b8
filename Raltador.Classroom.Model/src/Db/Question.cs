/*
 * Holds one question under the TableInfo name db_question, and derives from MvvmNotify so that
 * each setter passes its own property name to RaisePropertyChanged. The question belongs to a
 * QuestionBank through an object reference. ImageBase64 and ImagePath carry FieldInfo Filter=true,
 * next to the plain Image string. Clone gives a shallow copy.
 */
using System;
using Raltador.DBHelpers.Attributes;
using Raltador.Mvvm;
using System.Reflection;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_question")]
    public class Question : MvvmNotify
    {
        private int _id;
        private string _name;
        private string _type;
        private string _image;
        private string _imageBase64;
        private bool _multipleChoice;
        private string _chooseTrue;
        private int _answerCount;
        private bool _judgmentTrue;
        /// <summary>
        /// Point is a decimal here, while the Item type in UploadModel holds it as an int.
        /// </summary>
        private decimal _point;
        private int _sort;
        private QuestionBank _questionBank;
        private string _ImagePath;

        /// <summary>
        /// The names passed to RaisePropertyChanged are string literals. Renaming a property leaves
        /// its literal unchanged unless it is edited by hand.
        /// </summary>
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

        /// <summary>
        /// Filter=true sets ImageBase64 and ImagePath apart from Image, which has no FieldInfo
        /// attribute.
        /// </summary>
        [FieldInfo(Filter=true)]
        public string ImageBase64
        {
            get { return _imageBase64; }
            set { _imageBase64 = value; RaisePropertyChanged("ImageBase64"); }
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

        public QuestionBank QuestionBank
        {
            get { return _questionBank; }
            set { _questionBank = value; RaisePropertyChanged("QuestionBank"); }
        }

        [FieldInfo(Filter=true)]
        public string ImagePath
        {
            get { return _ImagePath; }
            set { _ImagePath = value; RaisePropertyChanged("ImagePath"); }
        }

        /// <summary>
        /// MemberwiseClone copies each field, so the clone refers to the same QuestionBank object.
        /// A change made to that bank through either copy shows in both.
        /// </summary>
        public Question Clone()
        {
            return (Question)this.MemberwiseClone();
        }
    }
}

/*
 * Holds one question bank under the TableInfo name db_questionbank, and derives from MvvmNotify so
 * every setter raises a change notification by its property name. It stores the creator, a sharing
 * flag, and school, grade, subject, chapter and point ids as strings, plus Mp3Path and
 * Mp3PathBase64. CreateUserName and Mp3PathBase64 are marked Filter=true, and CreateTime gets
 * NOW() as its InsertValue. Clone gives a shallow copy.
 */
using System;
using Raltador.DBHelpers.Attributes;
using Raltador.Mvvm;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name = "db_questionbank")]
    public class QuestionBank : MvvmNotify
    {
        private int _id;
        private string _name;
        private bool _isShare;
        private string _createUser;
        private string _createUserName;
        private DateTime _createTime;
        private string _type;
        private string _subjectId;
        private string _chapterId;
        private string _pointId;
        private string _SchoolId;
        private string _GradeId;
        private string _mp3Path;
        private string _mp3PathBase64;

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

        public bool IsShare
        {
            get { return _isShare; }
            set { _isShare = value; RaisePropertyChanged("IsShare"); }
        }

        public string CreateUser
        {
            get { return _createUser; }
            set { _createUser = value; RaisePropertyChanged("CreateUser"); }
        }

        [FieldInfo(Filter = true)]
        public string CreateUserName
        {
            get { return _createUserName; }
            set { _createUserName = value; RaisePropertyChanged("CreateUserName"); }
        }

        /// <summary>
        /// CreateTime is a plain DateTime, so it reads as DateTime.MinValue until a value is set.
        /// The NOW() text is held on the attribute, not in this class.
        /// </summary>
        [FieldInfo(InsertValue = "NOW()")]
        public DateTime CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; RaisePropertyChanged("CreateTime"); }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; RaisePropertyChanged("Type"); }
        }

        /// <summary>
        /// The property is spelled SubJectId, and its notification string uses the same spelling.
        /// Bank in UploadModel also uses this name.
        /// </summary>
        public string SubJectId
        {
            get { return _subjectId; }
            set { _subjectId = value; RaisePropertyChanged("SubJectId"); }
        }

        public string ChapterId
        {
            get { return _chapterId; }
            set { _chapterId = value; RaisePropertyChanged("ChapterId"); }
        }

        public string PointId
        {
            get { return _pointId; }
            set { _pointId = value; RaisePropertyChanged("PointId"); }
        }

        public string SchoolId
        {
            get { return _SchoolId; }
            set { _SchoolId = value; RaisePropertyChanged("SchoolId"); }
        }

        public string GradeId
        {
            get { return _GradeId; }
            set { _GradeId = value; RaisePropertyChanged("GradeId"); }
        }

        public string Mp3Path
        {
            get { return _mp3Path; }
            set { _mp3Path = value; RaisePropertyChanged("Mp3Path"); }
        }

        [FieldInfo(Filter=true)]
        public string Mp3PathBase64
        {
            get { return _mp3PathBase64; }
            set { _mp3PathBase64 = value; RaisePropertyChanged("Mp3PathBase64"); }
        }
        /// <summary>
        /// All fields are strings, a bool, an int and a DateTime, so this shallow copy shares no
        /// mutable object with the original.
        /// </summary>
        public QuestionBank Clone()
        {
            return (QuestionBank)this.MemberwiseClone();
        }
    }
}

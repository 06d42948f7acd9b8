/*
 * Holds one resource record under the TableInfo name db_resource, linking a Biz.Classwork, a
 * Biz.Studendwork, a Questionsend and a Studend through object references. It keeps Answer, Judge
 * and GetPoint alongside ReAnswer, ReJudge and RePoint, together with path and Base64 strings. The
 * EditTime setter also sets Status. Clone gives a shallow copy, and none of the setters raise
 * change notifications.
 */
using System;
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_resource")]
    public class Resource
    {
        private int _id;
        private Biz.Classwork _classwork;
        private Biz.Studendwork _studendwork;
        private Questionsend _questionSend;
        private Studend _studend;
        private string _resourcepath;
        private DateTime _createTime;
        private DateTime? _editTime;
        private string _answer;
        private bool _judge;
        private decimal? _getPoint;
        private string _mp3Path;
        private string _reAnswer;
        private bool _reJudge;
        private decimal? _rePoint;
        private bool _status;
        private string _imageFile;
        private string _resourceBase64;
        private string _pinyin;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Biz.Classwork Classwork
        {
            get { return _classwork; }
            set { _classwork = value; }
        }

        public Biz.Studendwork Studendwork
        {
            get { return _studendwork; }
            set { _studendwork = value; }
        }

        public Questionsend Questionsend
        {
            get { return _questionSend; }
            set { _questionSend = value; }
        }

        public Studend Studend
        {
            get { return _studend; }
            set { _studend = value; }
        }

        public string ResourcePath
        {
            get { return _resourcepath; }
            set { _resourcepath = value; }
        }

        /// <summary>
        /// FieldInfo gives CreateTime NOW() as its InsertValue and CanUpdate=false. It is the only
        /// property here that sets CanUpdate.
        /// </summary>
        [FieldInfo(InsertValue="NOW()",CanUpdate=false)]
        public DateTime CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }

        public DateTime? EditTime
        {
            get { return _editTime; }
            // Setting EditTime also sets Status: any non-null time makes Status true, and null
            // makes it false. Assigning Status before EditTime therefore gets overwritten, so set
            // EditTime first when you assign both.
            set { 
                _editTime = value;
                if (value != null)
                {
                    Status = true;
                }
                else
                {
                    Status = false;
                }
            }
        }

        public string Answer
        {
            get { return _answer; }
            set { _answer = value; }
        }

        public bool Judge
        {
            get { return _judge; }
            set { _judge = value; }
        }

        /// <summary>
        /// GetPoint and RePoint are nullable decimals, so an unset score is null rather than zero.
        /// </summary>
        public decimal? GetPoint
        {
            get { return _getPoint; }
            set { _getPoint = value; }
        }

        public string Mp3Path
        {
            get { return _mp3Path; }
            set { _mp3Path = value; }
        }

        public string ReAnswer
        {
            get { return _reAnswer; }
            set { _reAnswer = value; }
        }

        public bool ReJudge
        {
            get { return _reJudge; }
            set { _reJudge = value; }
        }

        public decimal? RePoint
        {
            get { return _rePoint; }
            set { _rePoint = value; }
        }



        /// <summary>
        /// Status, ImageFile, ResourceBase64 and Pinyin carry Filter=true. Status can also be set
        /// directly, and doing so leaves EditTime unchanged.
        /// </summary>
        [FieldInfo(Filter=true)]
        public bool Status
        {
            get { return _status; }
            set { _status = value; }
        }

        [FieldInfo(Filter = true)]
        public string ImageFile
        {
            get { return _imageFile; }
            set { _imageFile = value; }
        }

        [FieldInfo(Filter = true)]
        public string ResourceBase64
        {
            get { return _resourceBase64; }
            set { _resourceBase64 = value; }
        }

        [FieldInfo(Filter = true)]
        public string Pinyin
        {
            get { return _pinyin; }
            set { _pinyin = value; }
        }

        /// <summary>
        /// Shallow copy: the clone shares the Classwork, Studendwork, Questionsend and Studend
        /// objects with the original.
        /// </summary>
        public Resource Clone()
        {
            return (Resource)this.MemberwiseClone();
        }

    }
}

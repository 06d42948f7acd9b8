/*
 * Mirrors Classwork field for field against the biz_studendwork table, with the same
 * TypeName-deriving Type and QuestionType setters. Of the scoring strings it keeps only Point and
 * RePoint, and it has no Status or GetPoint. As there, assign Type before QuestionType, because
 * the QuestionType setter tests the current Type to decide whether to write a CLASSROOM label.
 */
using System;
using Raltador.DBHelpers.Attributes;
using Raltador.DBHelpers;
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.Model.Biz
{
    /// <summary>
    /// The attribute names biz_studendwork as the table for this class.
    /// </summary>
    [TableInfoAttribute(Name= "biz_studendwork")]
    public class Studendwork
    {
        private int _id;
        private Class _class;
        private String _name;
        private DateTime _createtime;
        /// <summary>
        /// Nullable, so a record can exist with no end time.
        /// </summary>
        private DateTime? _endtime;
        private String _createUser;
        private String _type;
        private string _questionType;
        private Boolean _multipleChoice;
        private string _chooseTrue;
        private bool _judgmentTrue;
        /// <summary>
        /// 题型类别名称
        /// </summary>
        private string _typeName;
        private String _imagePath;
        /// <summary>
        /// 试题地址
        /// </summary>
        private string _imageBase64;
        /// <summary>
        /// 试题数量
        /// </summary>
        private int _count;
        /// <summary>
        /// 使用次数
        /// </summary>
        private int _useCount;
        private String _mp3Path;
       /// <summary>
       /// 点评
       /// </summary>
        private string _Point;
        /// <summary>
        /// 重做
        /// </summary>
        private string _repoint;
        public int Id { get { return _id; } set { _id = value; } }
        public Class Class { get { return _class; } set { _class = value; } }
        public String Name { get { return _name; } set { _name = value; } }
        /// <summary>
        /// NOW() is attached as this column's insert value; until set, the property holds
        /// DateTime's default.
        /// </summary>
        [FieldInfo(InsertValue = "NOW()")]
        public DateTime CreateTime { get { return _createtime; } set { _createtime = value; } }

        public DateTime? EndTime { get { return _endtime; } set { _endtime = value; } }
        public String CreateUser { get { return _createUser; } set { _createUser = value; } }
        public String Type {
            get { return _type; }
            set
            {
                // The value is stored before the switch, so unmatched values are still kept.
                _type = value;
                // Only AFTERSCHOOL and OVERALL write a label; CLASSROOM, null or anything else
                // leaves TypeName unchanged.
                switch (_type)
                { 
                    case "AFTERSCHOOL":
                        this.TypeName = "课后作业";
                        break;

                    case "OVERALL":
                        this.TypeName = "套题练习";
                        break;
                }
            }
        }
        public string QuestionType
        {
            get { return _questionType; }
            set
            {
                // Uses the Type already set; if Type is assigned later, no label is derived from
                // this value.
                if (Type == "CLASSROOM")
                {
                    switch (value)
                    {
                        case "Choose":
                            this.TypeName = "选择题";
                            break;

                        case "Judge":
                            this.TypeName = "判断题";
                            break;
                    }
                    // Checked after the switch, so null or "" yields 主观题, while an unknown value
                    // leaves the previous label. Example: Type "CLASSROOM", QuestionType "Judge"
                    // gives 判断题.
                    if (string.IsNullOrEmpty(value))
                    {
                        this.TypeName = "主观题";
                    }
                }

                // Stored in every case; only the label depends on Type.
                _questionType = value;
            }
        }
        /// <summary>
        /// 是否为多选题
        /// </summary>
        public Boolean MultipleChoice { get { return _multipleChoice; } set { _multipleChoice = value; } }
        /// <summary>
        /// 选择题的正确答案
        /// </summary>
        public string ChooseTrue { get { return _chooseTrue; } set { _chooseTrue = value; } }
        /// <summary>
        /// 判断题的正确答案
        /// </summary>
        public bool JudgmentTrue { get { return _judgmentTrue; } set { _judgmentTrue = value; } }

        /// <summary>
        /// 题型类名
        /// </summary>
        [FieldInfo(Filter=true)]
        public string TypeName { get { return _typeName; } set { _typeName = value; } }

        public String ImagePath { get { return _imagePath; } set { _imagePath = value; } }

        /// <summary>
        /// The Base64 image, counts, label and point strings carry FieldInfo Filter, while the
        /// image and mp3 paths do not.
        /// </summary>
        [FieldInfo(Filter=true)]
        public string ImageBase64 { get { return _imageBase64; } set { _imageBase64 = value; } }
          [FieldInfo(Filter=true)]
        public int Count { get { return _count; } set { _count = value; } }
          [FieldInfo(Filter=true)]
        public int UseCount { get { return _useCount; } set { _useCount = value; } }
        public string Mp3Path { get { return _mp3Path; } set { _mp3Path = value; } }
          //点评结果积分
          [FieldInfo(Filter=true)]
          public string Point { get { return _Point; } set { _Point = value; } }
          /// <summary>
          /// Point and RePoint are plain strings with no numeric checks here.
          /// </summary>
          [FieldInfo(Filter=true)]
          public string RePoint { get { return _repoint; } set { _repoint = value; } }
    }
}

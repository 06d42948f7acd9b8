/*
 * Describes one classwork item mapped to the biz_classwork table: its class, timing, creator,
 * answer key, media paths and scoring strings. Apart from plain accessors, the only logic is in
 * the Type and QuestionType setters, which write a display label into TypeName as a side effect.
 * QuestionType reads the current Type, so callers must assign Type first for a CLASSROOM label to
 * be derived. A later Type assignment can still overwrite that label.
 */
using System;
using Raltador.DBHelpers.Attributes;
using Raltador.DBHelpers;
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.Model.Biz
{
    /// <summary>
    /// The attribute names biz_classwork as the table for this class in the DBHelpers mapping.
    /// </summary>
    [TableInfoAttribute(Name= "biz_classwork")]
    public class Classwork
    {
        private int _id;
        private Class _class;
        private String _name;
        private DateTime _createtime;
        /// <summary>
        /// Nullable, so an item can have no end time, unlike CreateTime, which is a plain DateTime.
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
        /// 任务状态
        /// </summary>
        private string _status;
        /// <summary>
        /// 积分
        /// </summary>
        private string _point;
        /// <summary>
        /// 获取积分百分比 默认80
        /// </summary>
        private string _getpoint;
        /// <summary>
        /// 答案符合的比例 默认80
        /// </summary>
        private string _repoint;
        public int Id { get { return _id; } set { _id = value; } }
        public Class Class { get { return _class; } set { _class = value; } }
        public String Name { get { return _name; } set { _name = value; } }
        /// <summary>
        /// The attribute carries NOW() as this column's insert value; until assigned, the property
        /// holds DateTime's default.
        /// </summary>
        [FieldInfo(InsertValue = "NOW()")]
        public DateTime CreateTime { get { return _createtime; } set { _createtime = value; } }

        public DateTime? EndTime { get { return _endtime; } set { _endtime = value; } }
        public String CreateUser { get { return _createUser; } set { _createUser = value; } }
        public String Type {
            get { return _type; }
            set
            {
                // The value is stored before the switch, so it is kept even when no label matches.
                _type = value;
                // Only AFTERSCHOOL and OVERALL set a label; any other value, including CLASSROOM
                // or null, leaves TypeName as it was rather than clearing it.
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
                // This compares against the current Type, so the label is derived only if Type is
                // already CLASSROOM when this setter runs; setting Type afterwards does not
                // recompute it.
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
                    // This runs after the switch: null or "" gets the 主观题 label, while an unknown
                    // value such as "Fill" leaves TypeName untouched. Example: with Type
                    // "CLASSROOM", QuestionType null gives TypeName "主观题".
                    if (string.IsNullOrEmpty(value))
                    {
                        this.TypeName = "主观题";
                    }
                }

                // Stored whatever Type is, so outside CLASSROOM only the label step is skipped.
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
        /// ImageBase64, Count, UseCount, Status, TypeName and the point strings carry FieldInfo
        /// Filter, unlike ImagePath and Mp3Path beside them.
        /// </summary>
        [FieldInfo(Filter=true)]
        public string ImageBase64 { get { return _imageBase64; } set { _imageBase64 = value; } }
          [FieldInfo(Filter=true)]
        public int Count { get { return _count; } set { _count = value; } }
          [FieldInfo(Filter=true)]
        public int UseCount { get { return _useCount; } set { _useCount = value; } }
        public string Mp3Path { get { return _mp3Path; } set { _mp3Path = value; } }
          [FieldInfo(Filter=true)]
        public string Status { get { return _status; } set { _status = value; } }

          /// <summary>
          /// 积分获得
          /// </summary>
          [FieldInfo(Filter=true)]
          public string Point { get { return _point; } set { _point = value; } }
          /// <summary>
          /// GetPoint, Point and RePoint are held as strings, so nothing in this class checks that
          /// they hold numbers.
          /// </summary>
          [FieldInfo(Filter=true)]
          public string GetPoint { get { return _getpoint; } set { _getpoint = value; } }
          /// <summary>
          /// 满足正确结果百分比
          /// </summary>
          [FieldInfo(Filter=true)]
          public string RePoint { get { return _repoint; } set { _repoint = value; } }
    }
}

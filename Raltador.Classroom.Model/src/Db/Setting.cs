/*
 * Holds one setting under the TableInfo name db_setting: a Name with a Result string, a Remark,
 * and an int Id. The properties are plain and raise no change notification.
 */
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Db
{
    [TableInfo(Name="db_setting")]
    public class Setting
    {
        private int _id;
        private string _name;
        private string _result;
        private string _remark;
        private string _logoBase64;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Result
        {
            get { return _result; }
            set { _result = value; }
        }

        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        /// <summary>
        /// LogoBase64 is the only property here marked Filter=true.
        /// </summary>
        [FieldInfo(Filter=true)]
        public string LogoBase64
        {
            get { return _logoBase64; }
            set { _logoBase64 = value; }
        }
    }
}

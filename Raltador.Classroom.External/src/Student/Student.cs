using System.Collections.Generic;

namespace Raltador.Classroom.External.Student
{
    /// <summary>
    /// Reply listing students; result may be null on failure.
    /// </summary>
    public class Response
    {
        public string retCode { get; set; }
        public string retMsg { get; set; }
        public List<Stu> result { get; set; }
    }

    /// <summary>
    /// One student as the service sends them.
    /// </summary>
    public class Stu
    {
        /// <summary>
        /// 地址
        /// </summary>
        public string address { set; get; }

        /// <summary>
        /// 卡号
        /// </summary>
        public string icCardId { set; get; }

        /// <summary>
        /// 唯一标识
        /// </summary>
        public string id { set; get; }

        /// <summary>
        /// 是否在校
        /// </summary>
        public bool? isAtSchool { set; get; }

        /// <summary>
        /// 名称
        /// </summary>
        public string name { set; get; }

        /// <summary>
        /// 性别
        /// </summary>
        public string sex { set; get; }

        /// <summary>
        /// 终端MAC地址
        /// </summary>
        public string padMac { set; get; }
    }
}

/*
 * Defines the data sent to record one card swap, and the reply that reports whether it worked;
 * every field, including the swap time, is plain text.
 */
namespace Raltador.Classroom.External.AddCardAtt
{
    public class Request
    {
        /// <summary>
        /// These first three fields and timeStamp at the end have no defaults, so any field left
        /// unset stays null.
        /// </summary>
        public string appKey { set; get; }
        public string nonce { set; get; }
        public string accessToken { set; get; }
        /// <summary>
        /// 学生IC卡号
        /// </summary>
        public string icCardId { set; get; }
        /// <summary>
        /// 终端Mac
        /// </summary>
        public string mac { set; get; }
        /// <summary>
        /// 终端IP地址
        /// </summary>
        public string ip { set; get; }
        /// <summary>
        /// 刷卡时间yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string punchTime { set; get; }
        /// <summary>
        /// 学生Id
        /// </summary>
        public string stuId { set; get; }
        public string timeStamp { set; get; }
    }

    /// <summary>
    /// Carries only a code and a message, with no result field.
    /// </summary>
    public class Response
    {
        public string retCode { set; get; }
        public string retMsg { set; get; }
    }
}

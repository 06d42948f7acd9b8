/*
 * Defines the request for sending a message to a class, along with its reply that holds status
 * only. The request names the school, grade, teacher and class, and adds comma-separated student
 * ids and the message content.
 */
namespace Raltador.Classroom.External.SendClassSms
{
    public class Request
    {
        public string appKey { set; get; }
        public string nonce { set; get; }
        public string accessToken { set; get; }
        /// <summary>
        /// Kept as text like appKey, nonce and accessToken; because there are no defaults, any
        /// field left unset stays null.
        /// </summary>
        public string timeStamp { set; get; }
        /// <summary>
        /// 年级
        /// </summary>
        public string gradeSection { get; set; }
        /// <summary>
        /// 学校
        /// </summary>
        public string schId { get; set; }
        /// <summary>
        /// 老师Id
        /// </summary>
        public string teaId { get; set; }
        /// <summary>
        /// 班级Id
        /// </summary>
        public string classId { get; set; }
        /// <summary>
        /// 学生Ids字符串，用逗号隔开
        /// </summary>
        public string stuIds { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string content { get; set; }
    }

    public class Response
    {
        public string retCode { set; get; }
        public string retMsg { set; get; }
    }
}

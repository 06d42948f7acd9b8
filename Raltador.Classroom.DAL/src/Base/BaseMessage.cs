/*
 * Holds a success flag and a message text describing an outcome.
 */
namespace Raltador.Classroom.DAL.Base
{
    /// <summary>
    /// 返回消息基类
    /// </summary>
    public class BaseMessage
    {
        public bool Result { get; set; }
        public string Message { get; set; }
    }
}

/*
 * Routes debug text and exceptions to handlers that the host assigns to the public delegate
 * fields. When no handler is set, each call does nothing. Error(Exception) builds one message from
 * the exception and up to two nested inner exceptions. It sends that message to the print handler
 * with type 2, then passes the original exception to the exception log handler. Print sends type
 * 1. The server time properties are plain static storage with no logic of their own.
 */
using System;

namespace Raltador.SOA.Bridge
{
    /// <summary>
    /// 调试器
    /// </summary>
    public static class Debuger
    {
        #region 委托
        /// <summary>
        /// 打印DEBUGER信息到UI
        /// </summary>
        public static Action<string, int> OnPrintDebugerInfo;
        /// <summary>
        /// 写入异常日志
        /// </summary>
        public static Action<Exception> OnWriteError;
        /// <summary>
        /// Called only from Error(string). Error(Exception) reports through OnWriteError instead.
        /// </summary>
        public static Action<string> OnWriteErrorString;
        #endregion
        #region 变量 - 服务器开始时间 服务器停止时间 服务器运行时间
        private static DateTime _serverStartTime;
        private static DateTime _serverStopTime;
        private static string _serverRunTime;
        #endregion

        #region 公共静态方法
        /// <summary>
        /// 向控件打印Debuger信息
        /// </summary>
        /// <param name="message">内容</param>
        public static void Print(string message)
        { PrintDebugerInfo(message, 1); }
        /// <summary>
        /// 输出异常信息
        /// </summary>
        /// <param name="ex">异常</param>
        public static void Error(Exception ex)
        {
            string msg = "[Debuger Error信息]：" + ex.Message + "\r\n堆栈跟踪：" + ex.StackTrace;
            if (ex.InnerException != null)
            {
                msg += "\r\n[Debuger Error信息](2)：" + ex.InnerException.Message + "\r\n堆栈跟踪：" + ex.InnerException.StackTrace;
                // Stops at the third level, so any deeper inner exceptions are left out of the
                // message.
                if (ex.InnerException.InnerException != null)
                    msg += "\r\n[Debuger Error信息](3)：" + ex.InnerException.InnerException.Message + "\r\n堆栈跟踪：" + ex.InnerException.InnerException.StackTrace;
            }
            PrintDebugerInfo(msg, 2);
            // The log handler gets the exception object itself, not the text assembled above.
            WriteError(ex);
        }
        public static void Error(string msg)
        {
            PrintDebugerInfo(msg, 2);
            WriteErrorString(msg);
        }
        /// <summary>
        /// 打印DEBUGER到控件
        /// </summary>
        /// <param name="msg">内容</param>
        /// <param name="type">类型 1:INFO 2:ERROR</param>
        private static void PrintDebugerInfo(string msg, int type)
        {
            // This null check lets every public method run before any handler is attached.
            if (OnPrintDebugerInfo != null)
                OnPrintDebugerInfo(msg, type);
        }

        /// <summary>
        /// 输出异常信息
        /// </summary>
        /// <param name="ex">异常</param>
        private static void WriteError(Exception ex)
        {
            if (OnWriteError != null)
                OnWriteError(ex);
        }
        private static void WriteErrorString(string errorMsg)
        {
            if (OnWriteErrorString != null)
                OnWriteErrorString(errorMsg);
        }

        /// <summary>
        /// Nothing in this class computes these values; whatever callers set is returned unchanged.
        /// </summary>
        public static DateTime ServerStartTime
        {
            get { return Debuger._serverStartTime; }
            set { Debuger._serverStartTime = value; }
        }

        public static DateTime ServerStopTime
        {
            get { return Debuger._serverStopTime; }
            set { Debuger._serverStopTime = value; }
        }

        public static string ServerRunTime
        {
            get { return Debuger._serverRunTime; }
            set { Debuger._serverRunTime = value; }
        }
        #endregion

    }
}

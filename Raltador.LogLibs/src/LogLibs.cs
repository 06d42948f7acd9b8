/*
 * Buffers log entries in memory and appends them to a per-day text file from a background thread.
 * The constructor builds the path Log\yyyy\yyyyMM\yyyyMMdd\className\ under the application base
 * directory and creates the folder and an empty file if the file is missing. AddLog fills in
 * defaults and enqueues an entry under the lock, and Start launches the polling thread that drains
 * the queue into the file. Nothing is written until Start is called, and Close drops pending
 * entries before stopping the thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Text;

namespace Raltador.LogLibs

{
    public class Log
    {
        #region 查找文件里面是否存在 文件+文件名

        /// <summary>
        /// 查找文件里面是否存在 文件+文件名
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool SearchFile(string path)
        {
            if (File.Exists(path))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// 每个实例自己的全路径
        /// </summary>
        private string _filePath = string.Empty;

        /// <summary>
        /// 定义写入文件对象
        /// </summary>
        private StreamWriter _logStringWrite = null;

        /// <summary>
        /// 缓冲进列队里面
        /// </summary>
        private Queue<LogClass> _listQueue = new Queue<LogClass>();

        /// <summary>
        /// 线程
        /// </summary>
        private Thread thread = null;

        /// <summary>
        /// 线程锁定对象
        /// </summary>
        private object logObj = new object();

        /// <summary>
        /// The date is read once here, so an instance keeps writing to the folder and file of the
        /// day it was constructed.
        /// </summary>
        public Log(string className, string fileName)
        {
            DateTime dateTime = DateTime.Now;

            // Separators are hard-coded backslashes, so this layout follows Windows path rules.
            string fileDir = AppDomain.CurrentDomain.BaseDirectory;
            string folder = string.Empty;

            /**
             * log按年份和月份存储
             * 子文件存储的每天的log信息
             * **/

            //log根文件夹
            fileDir += "\\Log\\";

            //log分年份存储   第一层文件夹   例如：2014
            fileDir += string.Format("{0}\\", dateTime.ToString("yyyy"));

            //log分月份存储   第二层文件夹   例如：201406
            fileDir += string.Format("{0}\\", dateTime.ToString("yyyyMM"));

            //每天的log存储单独一个文件夹   第三层文件夹   
            fileDir += string.Format("{0}\\", dateTime.ToString("yyyyMMdd"));

            //存储这一天的log类型存储单独一个文件夹   第四层文件夹   
            fileDir += string.Format("{0}\\", className);


            // Strips the trailing backslash so folder names the directory itself, before the file
            // name is appended to fileDir.
            folder = fileDir.Substring(0, fileDir.Length - 1);

            //单独通过名字获取文件名称
            if (fileName == null || fileName == string.Empty)
            {
                // A null or empty fileName falls back to the date, so the path ends in
                // className\yyyyMMdd.txt.
                fileDir += string.Format("{0}.txt", dateTime.ToString("yyyyMMdd"));
            }
            else
            {
                fileDir += string.Format("{0}.txt", fileName);
            }

            //查找文件是否存在
            bool result = SearchFile(fileDir);

            //如果文件不存在进行创建文件夹+创建文件       
            if (!result)
            {
                //创建文件夹信息
                Directory.CreateDirectory(folder);

                //创建文件对象信息 
                using (FileStream stream = new FileStream(fileDir, FileMode.OpenOrCreate))
                {
                    // Opening and closing a writer only creates the file; OpenOrCreate leaves an
                    // existing file's contents untouched.
                    using (StreamWriter sWriter = new StreamWriter(stream))
                    {
                        sWriter.Close();
                    }

                    stream.Close();
                }

                // _filePath is set in both branches; WriteLog skips writing while it is empty.
                _filePath = fileDir;
            }
            else
            {
                _filePath = fileDir;
            }
        }

        /// <summary>
        /// 添加log信息
        /// </summary>
        /// <param name="level"></param>
        /// <param name="behavior"></param>
        /// <param name="message"></param>
        public void AddLog(string level, string behavior, string message)
        {
            LogClass log = new LogClass();

            if (level == null || level == string.Empty)
            {
                // A missing level becomes "提示", a missing behavior "消息", and a null message an
                // empty string, so WriteLog never formats a null field.
                log.Level = "提示";
            }
            else
            {
                log.Level = level;
            }

            if (behavior == null || behavior == string.Empty)
            {
                log.Behavior = "消息";
            }
            else
            {
                log.Behavior = behavior;
            }

            if (message == null || message == string.Empty)
            {
                log.Message = "";
            }
            else
            {
                log.Message = message;
            }

            // The writer thread dequeues under the same lock, since Queue<T> does not synchronize
            // concurrent access by itself.
            lock (logObj)
            {
                _listQueue.Enqueue(log);
            }
        }

        public void Start()
        {
            thread = new Thread(ThreadStart);
            // As a background thread it does not keep the process running once foreground threads
            // end, and entries still queued at that point are not written.
            thread.IsBackground = true;
            thread.Start();
        }

        public void Close()
        {
            lock (logObj)
            {
                // The queue is cleared before the thread is stopped, so entries not yet written
                // are dropped rather than flushed.
                _listQueue.Clear();
            }
            if (thread != null && thread.IsAlive)
            {
                thread.Abort();
            }
        }

        private void ThreadStart()
        {
            // Polls every 10 ms while the queue is empty; any exception from WriteLog is caught so
            // the loop keeps running.
            while (true)
            {
                if (_listQueue.Count > 0)
                {
                    try
                    {
                        WriteLog();
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// 写入log
        /// </summary>
        private void WriteLog()
        {
            // Takes the lock once per entry and sleeps 1 ms between entries, so AddLog callers can
            // enqueue while a long queue drains.
            while (_listQueue.Count > 0)
            {
                lock (logObj)
                {
                    try
                    {
                        LogClass log = _listQueue.Dequeue();

                        // A null entry or empty path ends the whole pass; ThreadStart calls
                        // WriteLog again on its next iteration if entries remain.
                        if (log == null)
                            return;

                        if (string.IsNullOrEmpty(_filePath))
                            return;

                        // The file is reopened in append mode for each entry and closed right
                        // after, so no handle stays open between writes.
                        _logStringWrite = new StreamWriter(_filePath, true);

                        StringBuilder strb = new StringBuilder();

                        // Each line is timestamp, [level], [behavior], message, each followed by a
                        // tab; for example, AddLog("", "Save", "ok") writes
                        // "<timestamp>\t[提示]\t[Save]\tok\t".
                        strb.Append(string.Format("{0}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff")) + "\t");
                        strb.Append(string.Format("[{0}]", log.Level) + "\t");
                        strb.Append(string.Format("[{0}]", log.Behavior) + "\t");
                        strb.Append(string.Format("{0}", log.Message) + "\t");

                        _logStringWrite.WriteLine(strb);
                        _logStringWrite.Close();
                        _logStringWrite.Dispose();

                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        if (_logStringWrite != null) _logStringWrite.Dispose();
                    }

                }

                Thread.Sleep(1);
                    
            }
        }
    }

    /// <summary>
    /// One queued entry: AddLog fills its three properties and WriteLog formats them into a line.
    /// </summary>
    class LogClass
    {
        /// <summary>
        /// log的级别
        /// </summary>
        public string Level
        {
            get;
            set;
        }

        /// <summary>
        /// log的行为
        /// </summary>
        public string Behavior
        {
            get;
            set;
        }

        /// <summary>
        /// log的提示信息
        /// </summary>
        public string Message
        {
            get;
            set;
        }
    }

}

/*
 * Holds process-wide state in static members: configuration values, classroom identifiers, the
 * current user, the log, flags, the shared TeachView and a student list. App.OnStartup writes some
 * of these and other code reads them from anywhere without locking, so the last write wins.
 * KillProcess ends processes by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.SOA;
using Raltador.LogLibs;
using Raltador.Classroom.View;
using Raltador.Classroom.ViewModel;
using Raltador.Classroom.Util;
using Raltador.Classroom.Model.Biz;
using System.Windows;
using System.Runtime.CompilerServices;

namespace Raltador.Classroom
{
    public class Global
    {
        public static string AppKey { get; set; }
        public static string AppSecret { get; set; }
        public static string IP { get; set; }
        public static string Url { get; set; }

        public static string SchoolCode { get; set; }

        public static int GradeId { get; set; }

        public static string GradeOId { get; set; }

        public static int ClassId { get; set; }

        public static string ClassOId { get; set; }

        public static int ClassMacId { get; set; }

        /// <summary>
        /// Filled once at startup by App.GetMac.
        /// </summary>
        public static string Mac { get; set; }

        public static Log Log { get; set; }

        public static UserData Operator { get; set; }

        public static bool IsOpenServerImage { get; set; }

        public static bool IsOpenClassWork { get; set; }

        /// <summary>
        /// A plain static field, not a property, starting at 20.
        /// </summary>
        public static int AllPageSize = 20;

        public static List<Studend> StudentList { get; set; }

        public static TeachView teachView { get; set; }

        public static int BlackBoardClassWorkId { get; set; }

        /// <summary>
        /// Names are matched without the .exe extension, as Process.GetProcessesByName expects;
        /// when nothing matches, the loop does nothing.
        /// </summary>
        public static void KillProcess(string processName)
        {
            //得到所有打开的进程   
            try
            {
                foreach (Process thisproc in Process.GetProcessesByName(processName))
                {
                    thisproc.Kill();
                }
            }
            catch (Exception Exc)
            {
                // The first Kill that throws stops the loop, so later processes are left running;
                // the original exception is kept as InnerException.
                throw new Exception("", Exc);
            }
        }

        public static Thread _thread;
    }
}

/*
 * Prepares the shared state in Global at startup: it starts the log, clears the operator, reads
 * AppKey and AppSecret from config.xml, creates the TeachView, stores this machine's MAC address
 * and ends running ffmpeg processes. Only after these steps does it attach a handler that logs
 * UI-thread exceptions, shows them and keeps the application running.
 */
using System;
using System.Management;
using System.Windows;
using Raltador.LogLibs;
using Raltador.Classroom.DAL.Util;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Classroom.Model;
using Raltador.Classroom.Model.Biz;



namespace Raltador.Classroom
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Created and started first because the exception handler attached below writes
            // through Global.Log.
            Global.Log = new Log("", "");
            Global.Log.Start();
            Global.Operator = null;
            Global.AppKey = new XmlConfigUtil("config.xml").Read(new string[] { "AppKey" });
            Global.AppSecret = new XmlConfigUtil("config.xml").Read(new string[] { "AppSecret" });
            Global.teachView = new TeachView();
            Global.Mac = GetMac();
            Global.KillProcess("ffmpeg");

            DispatcherUnhandledException += App_DispatcherUnhandledException;   //捕获全局异常
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Unwraps a single level, so an exception with an inner exception is logged and shown
            // by its inner one.
            Exception exception = e.Exception.InnerException == null ? e.Exception : e.Exception.InnerException;
            Global.Log.AddLog("系统错误", "捕获UI线程异常", exception.Message + "\r\n" + exception.StackTrace);
            // Set before the message box so the dispatcher does not end the application.
            e.Handled = true;
            System.Windows.MessageBox.Show("错误信息：" + exception.Message + "\r\n" + exception.StackTrace, "Sorry,程序发生错误!", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// 获取本机Mac地址
        /// </summary>
        private string GetMac()
        {
            string mac = "";
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                // If several adapters are IP-enabled, the last one enumerated wins; if none is,
                // mac keeps its initial value.
                if ((bool)mo["IPEnabled"])
                {
                    mac = mo["MacAddress"].ToString();
                }
            }
            return mac;
        }
    }
}

/*
 * Broadcasts the teacher's screen to the school's streaming server. Start gets the server host
 * from "ConnIn" in config.xml and pings it. If the ping succeeds, it launches ffmpeg to capture
 * the desktop and push it over RTSP, tells the server the class video is open, and swaps the main
 * window for a MinSizeWindow. Stop asks for confirmation, tells the server the video is closed,
 * and releases and ends the ffmpeg process. The process handle in p is shared between the two, so
 * Start must run before Stop.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model;
using Raltador.Classroom.DAL.Util;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    internal class ObViewModel : MvvmNotify
    {
        /// <summary>
        /// Set by ConvertVideo and released by ExeStopCommand.
        /// </summary>
        private Process p;
        public ObViewModel()
        {
            this.InitCommand = new MvvmCommand(ExeInitCommand);
            this.StartCommand = new MvvmCommand(ExeStartCommand);
            this.StopCommand = new MvvmCommand(ExeStopCommand);
        }

        public MvvmCommand InitCommand { get; private set; }
        private void ExeInitCommand()
        {
           
        }

        public MvvmCommand StartCommand { get; private set; }
        private void ExeStartCommand()
        {
            string ip = new XmlConfigUtil("config.xml").Read("ConnIn").Replace("http://", "").Replace(":1236/", "");
            Ping pingSender = new Ping();
            PingReply reply = null;
            // A PingException is swallowed and leaves reply null, which leads to the warning
            // below.
            try
            {
                reply = pingSender.Send(ip);
            }
            catch (PingException)
            {
            }
            // Streaming only starts when the server host answers a ping, meaning it is reachable
            // on the school network; an unknown host or no network gets the warning below.
            if (reply != null && reply.Status == IPStatus.Success)
            {
                // The encoder and the server notice are started before the main window is hidden.
                ConvertVideo(ip);
                MainWindow.Wind.Hide();
                MinSizeWindow objMin = new MinSizeWindow();
                objMin.Show();
            }
            else { MessageBox.Show("无法访问校内网络，请使用校内网络广播!", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning); }

        }

        public MvvmCommand StopCommand { get; private set; }
        private void ExeStopCommand()
        {
            // Cancel leaves the broadcast running. On OK the server is told first, and then the
            // local encoder is stopped.
            if (MessageBox.Show("是否要关闭广播?", "系统提示", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                HttpUtil.Post<bool>("biz/closeclassvideo", new object[] { Global.ClassId });
                try
                {
                    // Closing p releases only the handle. The KillProcess call is what is meant to
                    // end the encoder, and the catch calls it too, so it runs even if Close or
                    // Dispose throws.
                    p.Close();
                    p.Dispose();
                    Global.KillProcess("ffmpeg");
                }
                catch (Exception)
                {
                    Global.KillProcess("ffmpeg");
                }
            }
        }
        public void ConvertVideo(string ip)
        {
           
                p =new  Process();

                // Expects ffmpeg.exe under ffmpeg\bin in the application's base directory.
                p.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\ffmpeg\\bin\\ffmpeg.exe";

                p.StartInfo.Arguments = string.Format(@"-f dshow -i video=""screen-capture-recorder"" -r 15 -vcodec libx264 -acodec libvo_aacenc -rtsp_transport tcp -f rtsp rtsp://{0}:8554/classlive_{1}.sdp", ip, Global.ClassOId);
                
                // Redirecting stderr requires UseShellExecute to be false. BeginErrorReadLine must
                // come after Start, and it drains ffmpeg's stderr asynchronously into Output.
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                p.ErrorDataReceived += new DataReceivedEventHandler(Output);
                p.Start();
                p.BeginErrorReadLine();
                // Tells the server the class video is open once the process has been started.
                HttpUtil.Post<bool>("biz/openclassvideo", new object[] { Global.ClassId });
           
        }
        /// <summary>
        /// Receives each stderr line from ffmpeg. The body takes no action on the text, so reading
        /// the stream only keeps it drained.
        /// </summary>
        private void Output(object sendProcess, DataReceivedEventArgs output)
        {
            if (!String.IsNullOrEmpty(output.Data))
            {
            }

        }
    }
}

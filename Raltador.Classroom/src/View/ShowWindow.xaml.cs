/*
 * Full-screen window that plays a student's live stream. The constructor sets it fullscreen, then
 * gives it the main window's size and position, and keeps the student passed in. On Loaded a
 * worker reads the ConnIn address from config.xml, strips it to a host and pings it. On success
 * the host and the student's OriginalId form an rtsp address for the image player; otherwise a
 * warning is shown and the window closes.
 */
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.DAL.Util;
using Raltador.Classroom.Util;
using System;
using System.Windows;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// ShowWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShowWindow : Window
    {
        /// <summary>
        /// Only OriginalId is read from this student, to build the stream name.
        /// </summary>
        private Studend _student;

        public ShowWindow(Studend student)
        {
            _student = student;
            InitializeComponent();
            WindowMethod.GoFullscreen(this);
            this.Width = MainWindow.Wind.ActualWidth;
            this.Height = MainWindow.Wind.ActualHeight;
            this.Left = MainWindow.Wind.Left;
            this.Top = MainWindow.Wind.Top;
            // Manual startup location makes WPF keep the Left and Top copied from the main window
            // instead of placing the window itself.
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            this.Loaded += new RoutedEventHandler(ShowWindow_Loaded);
        }

        async void ShowWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await Task.Factory.StartNew(() =>
            {
                var config = new XmlConfigUtil("config.xml");
                string ip = config.Read("ConnIn").Replace("http://", "").Replace(":1236/", "");
                Ping pingSender = new Ping();
                // The ping runs on a worker thread so the UI does not block. Playback starts only
                // when the reply is Success; an unknown host or no network closes the window.
                PingReply reply = null;
                try
                {
                    reply = pingSender.Send(ip);
                }
                catch (PingException)
                {
                }
                if (reply != null && reply.Status == IPStatus.Success)
                {


                    image.Play("rtsp://" + ip + ":554/stulive_" + this._student.OriginalId + ".sdp");//查看学生直播
                }
                else
                {
                    // The MessageBox and Close run through the Dispatcher because this code runs
                    // on a pool thread, not on the thread that owns the window.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show("无法访问校内网络，请用校外网登录!", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        this.Close();
                    }));
                }
            });

        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ShowAll_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}

/*
 * Hosts the full-screen main window and publishes it through the static Wind, which other windows
 * and views read to size themselves and to show it again. ShowView swaps in the main view,
 * registers this machine with the server and starts a background thread. That thread polls the
 * server every 15 seconds, and a null reply or a failed request shows a message and shuts the
 * application down. Closing the window aborts that thread.
 */
using System;
using System.Security.AccessControl;
using System.Threading;
using System.Windows;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Classroom.SOA;
using Raltador.Classroom.ViewModel;
using Raltador.Classroom.Model;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Biz;

namespace Raltador.Classroom
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            SetBorder();
            // Set during construction, before any view loads, since views size themselves from
            // Wind's ActualWidth and ActualHeight.
            Wind = this;
            this.Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;
        }

        public static MainWindow Wind { get; set; }

        /// <summary>
        /// Stops the account check thread if it is still running.
        /// </summary>
        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Global._thread != null && Global._thread.IsAlive)
            {
                Global._thread.Abort();
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowMethod.GoFullscreen(this); // 全屏  
        }

        /// <summary>
        /// 定时检查账号登录状态
        /// </summary>
        private void Check()
        {
            while (true)
            {
                try
                {
                    // A null reply is treated as the account having signed in elsewhere.
                    AndroidMemory ret = HttpUtil.Post<AndroidMemory>("biz/getmemory", Global.Mac);
                    if (ret == null)
                    {
                        // Invoke runs the message box and shutdown on the UI thread and blocks
                        // this thread until they return.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            System.Windows.MessageBox.Show("您的账号已在其他地点登录!", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            Application.Current.Shutdown();
                        }));
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            System.Windows.MessageBox.Show("网络连接中断!", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            Application.Current.Shutdown();
                        }));
                    }
                    catch (Exception)
                    {
                    }
                }
                Thread.Sleep(15000);
            }
        }

        /// <summary>
        /// Maximized and borderless from construction on. Loaded then switches to full screen.
        /// </summary>
        private void SetBorder()
        {
            WindowState = WindowState.Maximized;
            WindowStyle = WindowStyle.None;
        }
        /// <summary>
        /// 窗口显示
        /// </summary>
        public void ShowView()
        {
            this.Content = new MainView();
            // Global.Operator must be set before this call: startup leaves it null, and the User
            // and Userinfo reads would throw.
            HttpUtil.Post<object>("biz/regionpc", Global.Mac, Global.Operator.User.OriginalId, Global.ClassId, Global.Operator.Userinfo.Name);
            Global._thread = new Thread(Check);
            Global._thread.IsBackground = true;
            Global._thread.Start();
        }
    }
}

/*
 * Opens a window that plays a video in the embedded CamWeb browser control. On Loaded it sizes
 * itself 60 units smaller than the main window, writes a per-user registry value for the browser
 * emulation feature keyed by this process's exe name, and then navigates to a page on Global.IP
 * with the file id and play-auth strings as query parameters. When a page finishes loading its
 * scrolling is turned off, and the browser control is disposed on Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Forms;
using Raltador.Classroom.ViewModel;
using System.Windows.Controls;

namespace Raltador.Classroom.View.WE
{
    /// <summary>
    ///     WeClassPlayVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class WeClassPlayVideoView : Window
    {
        private string _fileid;
        private string _playAuth;
        /// <summary>
        ///     构造方法
        /// </summary>
        public WeClassPlayVideoView(string fileid,string playAuth)
        {
            _fileid = fileid;
            _playAuth = playAuth;
            InitializeComponent();
            this.Loaded += WeClassPlayVideoView_Loaded;
            this.Unloaded += WeClassPlayVideoView_Unloaded;
        }

        private void WeClassPlayVideoView_Unloaded(object sender, RoutedEventArgs e)
        {
            CamWeb.Dispose();    
        }

        private void WeClassPlayVideoView_Loaded(object sender, RoutedEventArgs e)
        {

            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;

            ///注册表信息修改所需的 权限。 
            WebBrowserVersionEmulation();
            string url = "http://"+ Global.IP + "/classroom/aliPlayVideo.php?v=" + _fileid + "&p=" + _playAuth;
            CamWeb.Source = new Uri(url);
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 调用  WebBrowser 控件来显示的。然而我想用UC控件的形式，通过UC的 Visibility 属性来控制 UC显示与否。 于是，比较烦恼的情况发生了。就是无法显示 html5 和 css3
        /// </summary>
        static void WebBrowserVersionEmulation()
        {
            // The value name is the process name plus ".exe", e.g. a process named "App" gets the
            // entry "App.exe".
            String appName = System.Diagnostics.Process.GetCurrentProcess().ProcessName + ".exe";

            RegistryKey Regkey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", RegistryKeyPermissionCheck.ReadWriteSubTree);

            // OpenSubKey returns null when the key does not exist; CreateSubKey then makes it, and
            // the null check below skips the write if that also returned null.
            if (Regkey == null)
                Regkey = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION");

            if (Regkey != null)
            {
                Regkey.SetValue(appName, 0x2710, RegistryValueKind.DWord);

                Regkey.Close();
            }
        }

        private void CamWeb_LoadCompleted(object sender, NavigationEventArgs e)
        {


            // Runs after each completed navigation, when the document exists; scrolling is
            // disabled both through the root element's overflow style and the body's scroll
            // attribute.
            mshtml.HTMLDocument doc = (mshtml.HTMLDocument)CamWeb.Document;
            doc.documentElement.style.overflow = "hidden";
            doc.body.setAttribute("scroll", "no");
        }
    }
}

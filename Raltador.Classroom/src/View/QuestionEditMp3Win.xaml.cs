/*
 * Hosts a web page served from Global.IP in the CamWeb browser so audio can be uploaded for a
 * question-bank entry, then saves the uploaded file's path to the server. Loaded navigates the
 * browser. Each LoadCompleted hides the page's scrollbars and, if no poller is alive, starts a
 * background thread. Once a second that thread marshals to the UI thread, reads the page's
 * operation element and toggles the Save and Exit buttons. Save_Click reads the fileUrl element
 * from the same page, stores it on the QuestionBank given to the constructor and posts that
 * object. Unloaded aborts the poller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using mshtml;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// QuestionEditMp3Win.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionEditMp3Win : Window
    {
        /// <summary>
        /// Entry handed in by the caller; Save_Click overwrites its Mp3Path with the page's fileUrl
        /// text and then posts the whole object.
        /// </summary>
        Raltador.Classroom.Model.Db.QuestionBank _bank;
        /// <summary>
        /// Created on the first LoadCompleted to poll the upload page's DOM; a later load keeps the
        /// running one. Its loop has no exit condition, so it runs until aborted on Unloaded.
        /// </summary>
        Thread thread;
        public QuestionEditMp3Win(Raltador.Classroom.Model.Db.QuestionBank bank)
        {
            this._bank = bank;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(QuestionEditMp3Win_Loaded);
            this.Unloaded +=new RoutedEventHandler(QuestionEditMp3Win_Unloaded);
        }

        /// <summary>
        /// Aborts the poller only if it was started and is still running; Abort raises
        /// ThreadAbortException inside it, which is what ends its endless loop.
        /// </summary>
        void QuestionEditMp3Win_Unloaded(object sender, RoutedEventArgs e)
        {
            if (thread!=null)
            {
                if (thread.IsAlive)
                {
                    thread.Abort();
                }
            }

        }

        void QuestionEditMp3Win_Loaded(object sender, RoutedEventArgs e)
        {
            // Navigation waits until the window is loaded; the LoadCompleted that follows is what
            // starts the polling thread.
            string url = "http://" + Global.IP + "/classroom/UploadingAudio.php";
            CamWeb.Source = new Uri(url);
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // The path comes from the text of the page's fileUrl element, so this needs the upload
            // page to be loaded and to contain that id.
            HTMLDocument dom = (HTMLDocument)CamWeb.Document;
            IHTMLElement fileUrlElement = dom.getElementById("fileUrl");
            string fileUrl = fileUrlElement.outerText;
            
            _bank.Mp3Path = fileUrl;

            // A mask alert covers the window while the post runs on a pool thread, which keeps the
            // UI responsive; the mask closes before the result is checked.
            Alert view = new Alert(new MaskView());
            view.Show();
            bool result = false;
            await Task.Factory.StartNew(() =>
            {
                result = HttpUtil.Post<bool>("db/updatequstionbank", _bank);
            });
            view.Close();

            if (result)
            {
                // Setting DialogResult reports success to the caller of ShowDialog; WPF allows
                // this only when the window was opened with ShowDialog.
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                MessageBox.Show("编辑失败!", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }



        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CamWeb_LoadCompleted(object sender, NavigationEventArgs e)
        {
            HTMLDocument dom = (HTMLDocument)CamWeb.Document;
            dom.documentElement.style.overflow = "hidden";
            dom.body.setAttribute("scroll", "no", 1);
            // Polling starts only after the document has loaded, because it reads elements from
            // it. One poller reads whichever document is loaded, so a reload starts no other.
            if (thread == null || !thread.IsAlive)
            {
                thread = new Thread(CheckUpload);
                thread.Start();
            }
        }

        

        private void CheckUpload()
        {
            while (true)
            {
                // Invoke is needed because the DOM and the buttons belong to the UI thread; it
                // blocks this worker until each check has finished.
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        HTMLDocument dom = (HTMLDocument)CamWeb.Document;
                        IHTMLElement operationElement = dom.getElementById("operation");
                        string operation = operationElement.outerText;
                        // Only the texts "0" and "1" change the buttons; any other text leaves
                        // them as they were.
                        if (operation == "0")
                        {
                            Save.IsEnabled = true;
                            Exit.IsEnabled = true;
                        }
                        if (operation == "1")
                        {
                            Save.IsEnabled = false;
                            Exit.IsEnabled = false;
                        }
                    }));
                Thread.Sleep(1000);
            }

        }
    }
}

/*
 * Hosts a forum web page inside a user control. The constructor binds a new view model and records
 * the instance in the static View property, and the Loaded handler builds the page address from
 * shared Global values and sets it as the Source of WebMode.
 */
using Raltador.Classroom.ViewModel;
using Raltador.LogLibs;
using System.Windows.Controls;
using System.Windows;
using System;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// ForumView.xaml 的交互逻辑
    /// </summary>
    public partial class ForumView : UserControl
    {
        #region Model
        private ForumViewModel _model;
        #endregion

        public static ForumView View { get; set; }

        #region ctor
        public ForumView()
        {
            _model = new ForumViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += ForumView_Loaded;
        }

        private void ForumView_Loaded(object sender, RoutedEventArgs e)
        {               
            // The server address is joined in before formatting. The placeholders then take the
            // operator's original id, the class id and the school code, in that order, and t is
            // always 0.
            string url = string.Format("http://"+Global.IP+"/classroom/forum/index.php?u={0}&t=0&c={1}&s={2}", Global.Operator.User.OriginalId,Global.ClassOId,Global.SchoolCode);
            WebMode.Source = new Uri(url);
        }
        #endregion
        #region Method
        private void WebMode_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            
        }
        #endregion
    }
}

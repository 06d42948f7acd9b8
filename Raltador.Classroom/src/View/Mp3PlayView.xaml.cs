/*
 * Code-behind for the audio player control: the file path given to the constructor goes to a new
 * Mp3PlayViewModel, which becomes the data context. The instance is published in the static View
 * property, and InitCommand runs once the control has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// Mp3PlayView.xaml 的交互逻辑：播放套题的音频
    /// </summary>
    public partial class Mp3PlayView : UserControl
    {
        public static Mp3PlayView View { get; set; }

        private Mp3PlayViewModel _model;

        public Mp3PlayView(string path)
        {
            _model = new Mp3PlayViewModel(path);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += Mp3PlayView_Loaded;
        }

        void Mp3PlayView_Loaded(object sender, RoutedEventArgs e)
        {
            _model.InitCommand.Execute(null);
        }
    }
}

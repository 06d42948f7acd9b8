/*
 * Shows a question's image in a dialog. The constructor joins Global.Url and the relative path
 * into ImagePath, which the view binds to. ExitCommand closes the Alert held in
 * ImageSeeQuestionView.View.Tag.
 */
using Raltador.Classroom.Controls;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 查看题目图片：path 为题目的 Image（服务器上的相对路径）
    /// </summary>
    class ImageSeeQuestionViewModel : MvvmNotify
    {
        public ImageSeeQuestionViewModel(string path)
        {
            ImagePath = Global.Url + path;
            ExitCommand = new MvvmCommand(this.ExeExitCommand);
        }

        private string _imagePath;

        public string ImagePath
        {
            get { return _imagePath; }
            set { _imagePath = value; RaisePropertyChanged("ImagePath"); }
        }

        #region ExitCommand

        public MvvmCommand ExitCommand { get; private set; }

        private void ExeExitCommand()
        {
            (ImageSeeQuestionView.View.Tag as Alert).Close();
        }

        #endregion
    }
}

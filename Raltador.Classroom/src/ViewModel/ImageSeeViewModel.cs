/*
 * Lets a teacher mark up a submitted image and upload the result. The constructor points the
 * resource's ImageFile at the server copy. SubmitCommand renders the view's inkCanvas to
 * upload.png in the program folder and posts a copy of Resource, carrying that path and a base64
 * thumbnail, to db/updateresource. On success it closes the Alert with DialogResult true;
 * ExitCommand closes it with false.
 */
using System;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 查看（批阅）学生提交图片视图模型层
    /// </summary>
    internal class ImageSeeViewModel : MvvmNotify
    {
        /// <summary>
        /// 带参构造函数
        /// </summary>
        public ImageSeeViewModel(Resource res)
        {
            // 打开者不一定设置了图片地址（如作业统计），这里由资源路径得出
            res.ImageFile = Global.Url + res.ResourcePath;
            Resource = res;
            SubmitCommand = new MvvmCommand(ExeSubmitCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
        }

        // 资源
        private Resource _resource;

        /// <summary>
        /// 资源属性
        /// </summary>
        public Resource Resource
        {
            get { return _resource; }

            set
            {
                _resource = value;
                RaisePropertyChanged("Resource");
            }
        }

        /// <summary>
        /// 提交批阅命令
        /// </summary>
        public MvvmCommand SubmitCommand { get; private set; }

        /// <summary>
        /// 执行提交批阅命令：图片连同批注存为图片上传，成功后以 true 关闭，打开者据此刷新
        /// </summary>
        void ExeSubmitCommand()
        {
            TeachViewModel.SaveToImage(ImageSeeView.View.inkCanvas, "upload.png");
            string resourcePath = AppDomain.CurrentDomain.BaseDirectory + "\\upload.png";

            // The clone, not the bound Resource, gets the local file path and thumbnail, so a
            // failed upload leaves Resource as it was.
            Resource resource = Resource.Clone();
            resource.ResourcePath = resourcePath;
            // Thumbnail of the saved file from ImageUtil.GetThumbnail (argument 0.8),
            // base64-encoded so it can travel in the posted object.
            resource.ResourceBase64 = Convert.ToBase64String(ImageUtil.GetThumbnail(resourcePath, 0.8));

            if (HttpUtil.Post<bool>("db/updateresource", resource))
            {
                MessageBox.Show("批阅成功.", "系统提示", MessageBoxButton.OK, MessageBoxImage.None);
                ((Alert)ImageSeeView.View.Tag).DialogResult = true;
                ((Alert)ImageSeeView.View.Tag).Close();
            }
            else
            {
                // On failure the dialog stays open, so the teacher can submit again or exit.
                MessageBox.Show("批阅失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 退出命令
        /// </summary>
        public MvvmCommand ExitCommand { get; private set; }

        /// <summary>
        /// 执行退出命令
        /// </summary>
        void ExeExitCommand()
        {
            ((Alert)ImageSeeView.View.Tag).DialogResult = false;
            ((Alert)ImageSeeView.View.Tag).Close();
        }
    }
}

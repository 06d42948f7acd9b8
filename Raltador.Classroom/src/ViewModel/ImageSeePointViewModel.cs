/*
 * Grades one student's answer image. The view shows the image from the server with an ink canvas
 * for marks, and the teacher picks one whole-point score button. Submit renders the canvas, marks
 * included, to a PNG and sends it as Base64 with the chosen score in the same Resource. It then
 * closes the dialog with true so the opener reloads. PointDataClass is the bindable score button.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 主观题批阅ViewModel:在学生答题图片上批注并给分,保存批注后的图片与得分
    /// </summary>
    internal class ImageSeePointViewModel : MvvmNotify
    {
        private Resource _res;

        public ImageSeePointViewModel(Resource res)
        {
            _res = res;
            // The resource path is appended to Global.Url to form the image address.
            ImagePath = Global.Url + res.ResourcePath;
            // 0 到本题满分,每分一个按钮
            decimal full = res.Questionsend == null ? 0 : res.Questionsend.Point;
            PointList = new ObservableCollection<PointDataClass>();
            // Steps of one from zero up to the full mark: a full mark of 3 gives 0, 1, 2, 3, a
            // full mark of 2.5 gives 0, 1, 2, and no question gives only 0.
            for (decimal point = 0; point <= full; point++)
            {
                // The button equal to the stored score starts checked, so a regraded answer shows
                // its earlier score; if no button matches, none is checked.
                PointList.Add(new PointDataClass { Point = point, IsChecked = point == res.GetPoint });
            }
            CheckCommand = new MvvmCommand<PointDataClass>(ExeCheckCommand);
            SubmitCommand = new MvvmCommand(ExeSubmitCommand);
            ExitCommand = new MvvmCommand(() => Close(false));
        }

        /// <summary>
        /// 学生答题图片地址
        /// </summary>
        public string ImagePath { get; private set; }

        /// <summary>
        /// 分数按钮
        /// </summary>
        public ObservableCollection<PointDataClass> PointList { get; private set; }

        /// <summary>
        /// 选择分数,只选中一个
        /// </summary>
        public MvvmCommand<PointDataClass> CheckCommand { get; private set; }
        private void ExeCheckCommand(PointDataClass data)
        {
            foreach (var item in PointList)
            {
                // Every button is set on each click, which keeps at most one checked, like a radio
                // group.
                item.IsChecked = item == data;
            }
        }

        /// <summary>
        /// 保存批注图片与得分
        /// </summary>
        public MvvmCommand SubmitCommand { get; private set; }
        private void ExeSubmitCommand()
        {
            var point = PointList.FirstOrDefault(e => e.IsChecked);
            // Without a checked button there is no score to save, so nothing is rendered or sent.
            if (point == null)
            {
                MessageBox.Show("请选择分数.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var ui = ImageSeePointView.View.inkCanvas;
            // The canvas is captured at its current on-screen size at 96 DPI, which gives one
            // pixel per device-independent unit.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)ui.ActualWidth, (int)ui.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(ui);
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                // The PNG bytes travel inside the Resource as Base64 text.
                _res.ResourceBase64 = Convert.ToBase64String(stream.ToArray());
            }
            // 服务端按此文件名的扩展名保存图片,并换成保存后的路径
            _res.ResourcePath = "check.png";
            // The score and the image go in one post; _res keeps these changes in memory even when
            // the post fails.
            _res.GetPoint = point.Point;
            if (HttpUtil.Post<bool>("db/updateresource", _res))
            {
                MessageBox.Show("批阅成功.", "系统提示", MessageBoxButton.OK, MessageBoxImage.None);
                Close(true);
            }
            else
            {
                MessageBox.Show("批阅失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public MvvmCommand ExitCommand { get; private set; }

        /// <summary>
        /// 关闭;true 时打开者重新加载
        /// </summary>
        private void Close(bool result)
        {
            ((Alert)ImageSeePointView.View.Tag).DialogResult = result;
            ((Alert)ImageSeePointView.View.Tag).Close();
        }
    }

    /// <summary>
    /// 一个分数按钮
    /// </summary>
    public class PointDataClass : MvvmNotify
    {
        /// <summary>
        /// 分数
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// Backing field that lets IsChecked raise change notification, so a button updates when
        /// another one is picked.
        /// </summary>
        private bool _isChecked;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; RaisePropertyChanged("IsChecked"); }
        }
    }
}

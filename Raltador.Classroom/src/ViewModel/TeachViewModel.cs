/*
 * Drives the teaching screen: it opens the modal classroom tools, starts and stops a classroom
 * exercise, and saves the current whiteboard page to the server. Canvas work goes through the
 * static TeachView.View, whose InkCanvasList entry at SelectIndex is the page that both the
 * ImageBytes setter and the board save act on. Global holds the state shared with the rest of the
 * program: the class id, the logged-in operator, whether an exercise is open, and the id of the
 * board record that saved pages attach to. Server calls are blocking HttpUtil posts made on the
 * calling thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    public class TeachViewModel : MvvmNotify
    {
        #region 变量
        /// <summary>
        /// Holds the raw encoded image last pushed into the current page; the decoded bitmap goes
        /// straight to the canvas children and is not kept here.
        /// </summary>
        private byte[] _imageBytes;
        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            set
            {
                _imageBytes = value;
                // A null value clears only the stored bytes. The images already on the canvas keep
                // their previous source, and the change is still announced.
                if (value != null)
                {
                    // BeginInit and EndInit decode the bytes once, and that single BitmapImage
                    // instance is then shared by every Image child of the page.
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.StreamSource = new MemoryStream(value); 
                    bitmap.EndInit();
                    // Only the page at SelectIndex is touched, and only its direct Image children.
                    // Each one is sized to the page's current rendered size, so a page not yet
                    // laid out gives them zero size.
                    foreach (var child in TeachView.View.InkCanvasList[TeachView.View.SelectIndex].Children)
                    {
                        if (child is Image)
                        {
                            ((Image)child).Height = TeachView.View.InkCanvasList[TeachView.View.SelectIndex].ActualHeight;
                            ((Image)child).Width = TeachView.View.InkCanvasList[TeachView.View.SelectIndex].ActualWidth;
                            ((Image)child).Source = bitmap;
                        }
                    }

                }
                RaisePropertyChanged("ImageBytes");
            }
        }

        /// <summary>
        /// Kept after a send so that the stop confirmation can quote the same name.
        /// </summary>
        private string _classWorkName;
        /// <summary>
        /// 课堂练习名称
        /// </summary>
        public string ClassWorkName
        {
            get { return _classWorkName; }
            set
            {
                _classWorkName = value;
                RaisePropertyChanged("ClassWorkName");
            }
        }
        #endregion
        public TeachViewModel()
        {
            InitCommand = new MvvmCommand(ExeInitCommand);
            PraiseCommand = new MvvmCommand(ExePraiseCommand);//课堂表扬
            QuestionCommand = new MvvmCommand(ExeQuestionCommand);//发起抢答
            SendClassWorkCommand = new MvvmCommand(ExeSendClassWorkCommand);//发起课堂练习
            StopClassWorkCommand = new MvvmCommand(ExeStopClassWorkCommand);//停止课堂练习
            RandomCommand = new MvvmCommand(ExeRandomCommand);//随机抽取
            CameraCommand = new MvvmCommand(ExeCameraCommand);//高拍仪
            ShowStudentCommand = new MvvmCommand(ExeShowStudentCommand);//学生同屏
            SaveBoardCommand = new MvvmCommand(ExeSaveBoardCommand);//保存板书
        }

        #region 页面初始化

        public MvvmCommand InitCommand { get; private set; }
        private void ExeInitCommand()
        {

        }
        #endregion

        #region 课堂表扬

        public MvvmCommand PraiseCommand { get; private set; }
        private void ExePraiseCommand()
        {
            // Each tool opens as a modal Alert, so the teaching screen waits until the tool window
            // closes.
            Alert alert = new Alert(new PraiseView());
            alert.ShowDialog();
        }
        #endregion

        #region 发起抢答
        public MvvmCommand QuestionCommand { get; private set; }
        private void ExeQuestionCommand()
        {
            Alert alert = new Alert(new QuestionView());
            alert.ShowDialog();
        }
        #endregion

        #region 发起课堂练习

        public MvvmCommand SendClassWorkCommand { get; private set; }
        private void ExeSendClassWorkCommand()
        {
            // The name is generated, not typed: the operator's display name, a 14-digit local
            // timestamp and a fixed suffix. Two sends within the same second therefore share a
            // name.
            ClassWorkName = Global.Operator.Userinfo.Name + " 【" +
                DateTime.Now.ToString("yyyyMMddHHmmss") + "】 - 主观题";
            if (string.IsNullOrEmpty(ClassWorkName))
            {
                MessageBox.Show("请填写课堂练习名称.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if(MessageBox.Show("是否要发起课堂练习 [" + ClassWorkName + "]?", "系统提示", MessageBoxButton.OKCancel,
                MessageBoxImage.Question)==MessageBoxResult.OK)
            {

                // Tagged CLASSROOM to set it apart from the BLACKBOARD records that the board save
                // creates; the creator is the operator's OriginalId.
                Classwork classwork = new Classwork();
                classwork.Class = new Class() { Id = Global.ClassId };
                classwork.CreateUser = Global.Operator.User.OriginalId;
                classwork.Name = ClassWorkName;
                classwork.Type = "CLASSROOM";

                // Global.IsOpenClassWork changes only when the server returns true. A failed send
                // leaves the flag as it was, although ClassWorkName already holds the new name.
                bool result = HttpUtil.Post<bool>("biz/sendclasswork", Global.ClassId, classwork);
                if (result)
                {
                    Global.IsOpenClassWork = true;
                    MessageBox.Show("课堂练习已发起.", "系统提示", MessageBoxButton.OK, MessageBoxImage.None);
                }
                else
                {
                    MessageBox.Show("课堂练习已发起失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        #endregion
        #region 停止课堂练习

        public MvvmCommand StopClassWorkCommand { get; private set; }
        private void ExeStopClassWorkCommand()
        {
            if (MessageBox.Show("是否要停止课堂练习 [" + ClassWorkName + "] ?", "系统提示", MessageBoxButton.OKCancel,
                MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // Only the class id is sent here; no exercise name or id goes with it, and
                // ClassWorkName serves the prompt alone.
                bool result = HttpUtil.Post<bool>("biz/closeclasswork", Global.ClassId);
                if (result)
                {
                    Global.IsOpenClassWork = false;
                    MessageBox.Show("课堂练习已停止.", "系统提示", MessageBoxButton.OK, MessageBoxImage.None);
                }
                else
                {
                    MessageBox.Show("课堂练习停止失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        #endregion

        #region 随机抽取

        public MvvmCommand RandomCommand { get; private set; }
        private void ExeRandomCommand()
        {
            Alert alert = new Alert(new RandomView());
            alert.ShowDialog();
        }
        #endregion

        #region 高拍仪
        public MvvmCommand CameraCommand { get; private set; }
        private void ExeCameraCommand()
        {
            Alert alert = new Alert(new CameraView());
            alert.ShowDialog();
        }
        #endregion

        #region 学生同屏
        public MvvmCommand ShowStudentCommand { get; private set; }
        private void ExeShowStudentCommand()
        {
            Alert alert = new Alert(new ShowStudentView());
            alert.ShowDialog();
        }
        #endregion

        #region 板书保存
        public MvvmCommand SaveBoardCommand { get; private set; }
        private void ExeSaveBoardCommand()
        {
            //获取API数据
            if (Global.BlackBoardClassWorkId == 0)
            {
                // A zero id means no board record exists yet. One is created and then looked up to
                // learn its id, and that id is cached in Global so later saves go straight to the
                // upload branch below.
                Classwork classwork = new Classwork();
                classwork.Class = new Class() { Id = Global.ClassId };
                classwork.CreateUser = Global.Operator.User.OriginalId;
                classwork.Name = DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + Global.Operator.Userinfo.Name;
                classwork.Type = "BLACKBOARD";

                bool result = HttpUtil.Post<bool>("biz/addclasswork", classwork);
                if (result)
                {
                    string type = "BLACKBOARD";
                    // The lookup filters on the same fields that were just posted. Single quotes
                    // in the name are doubled, so a name such as a'b is written as 'a''b' inside
                    // the quoted literal.
                    string whereStr = string.Format("Class = '{0}' And Type ='{1}' And CreateUser = '{2}' And Name ='{3}'",
                        Global.ClassId, type, Global.Operator.User.OriginalId,
                        classwork.Name == null ? null : classwork.Name.Replace("'", "''"));
                    // When several records match, the first is taken. When none match, nothing is
                    // uploaded, no message appears and the id stays zero, so the next save creates
                    // another record.
                    List<Classwork> list = HttpUtil.Post<List<Classwork>>("biz/getglasswork", whereStr);
                    if (list != null && list.Count > 0)
                    {
                        Global.BlackBoardClassWorkId = list[0].Id;

                        // Renders the current page to upload.png, overwriting it on every save,
                        // then reads that file back through GetThumbnail with the factor 0.8.
                        SaveToImage(TeachView.View.InkCanvasList[TeachView.View.SelectIndex], "upload.png");
                        string resourcePath = AppDomain.CurrentDomain.BaseDirectory + "\\upload.png";
                        byte[] bytes = ImageUtil.GetThumbnail(resourcePath, 0.8);

                        Resource resource = new Resource();
                        resource.Classwork = new Classwork() { Id = Global.BlackBoardClassWorkId };
                        // ResourcePath carries the local file path, while the image content itself
                        // travels as Base64 in ResourceBase64.
                        resource.ResourcePath = resourcePath;
                        resource.ResourceBase64 = Convert.ToBase64String(bytes);

                        bool success = HttpUtil.Post<bool>("biz/resourceadd", resource);
                        if (success)
                        {
                            MessageBox.Show("板书已保存成功.", "系统提示", MessageBoxButton.OK, MessageBoxImage.None);
                        }
                        else
                        {
                            MessageBox.Show("板书保存失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.None);
                        }
                    }
                }
                else
                {
                    // This message appears only when creating the record fails; upload results get
                    // their own messages above.
                    MessageBox.Show("保存失败请重试.", "系统提示", MessageBoxButton.OK, MessageBoxImage.None);
                    return;
                }
            }
            else
            {
                // Repeats the upload from the first branch, attaching another image to the cached
                // board record.
                SaveToImage(TeachView.View.InkCanvasList[TeachView.View.SelectIndex], "upload.png");
                string resourcePath = AppDomain.CurrentDomain.BaseDirectory + "\\upload.png";
                byte[] bytes = ImageUtil.GetThumbnail(resourcePath, 0.8);

                Resource resource = new Resource();
                resource.Classwork = new Classwork() { Id = Global.BlackBoardClassWorkId };
                resource.ResourcePath = resourcePath;
                resource.ResourceBase64 = Convert.ToBase64String(bytes);

                bool success = HttpUtil.Post<bool>("biz/resourceadd", resource);
                if (success)
                {
                    MessageBox.Show("板书已保存成功.", "系统提示", MessageBoxButton.OK, MessageBoxImage.None);
                }
                else
                {
                    MessageBox.Show("板书保存失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.None);
                }
            }
        }

        /// <summary>
        /// Writes the element's current appearance as a PNG file. The pixel size is the rendered
        /// size truncated to whole pixels, so 800.7 by 600.2 becomes 800 by 600, and at 96 dpi one
        /// device-independent unit maps to one pixel.
        /// </summary>
        internal static void SaveToImage(FrameworkElement ui, string fileName)
        {
            // The file lies in the application base directory, where the callers read it back.
            FileStream fileStream = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "\\" + fileName, FileMode.Create);
            //获取需要导出的控件  
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)ui.ActualWidth, (int)ui.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            // Render draws the element as it is currently laid out, including its ink strokes and
            // child images.
            bmp.Render(ui);
            BitmapEncoder encoder = new PngBitmapEncoder();

            encoder.Frames.Add(BitmapFrame.Create(bmp));
            encoder.Save(fileStream);

            // Closing flushes the encoded PNG to disk before the callers read the same path back.
            fileStream.Close();
        }

        #endregion
    }
}

/*
 * Drives a camera capture dialog. Init lists the DirectShow video input names and selects the
 * first one, and that selection, through the SelectCamera setter, points the capture element on
 * CameraView.View at that device. Capture renders the element's current picture to JPEG bytes,
 * hands them to TeachView's model, and then closes the dialog. Every step reaches the UI through
 * static View properties, so CameraView.View must be set, and its Tag must hold the hosting Alert,
 * before any command runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using WPFMediaKit.DirectShow.Controls;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    internal class CameraViewModel : MvvmNotify
    {
        private ObservableCollection<string> _cameraData;
        private string _selectCamera;

        public CameraViewModel()
        {
            InitCommand = new MvvmCommand(ExeInitCommand);
            CutCommand = new MvvmCommand(ExeCutCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
        }

        public ObservableCollection<string> CameraData
        {
            get { return _cameraData; }
            set
            {
                _cameraData = value;
                RaisePropertyChanged("CameraData");
            }
        }

        public string SelectCamera
        {
            get { return _selectCamera; }
            set
            {
                _selectCamera = value;
                // A null or empty selection is stored but leaves the capture source as it was.
                if (!string.IsNullOrEmpty(value))
                {
                    StartCamera(value);
                }
                RaisePropertyChanged("SelectCamera");
            }
        }

        public MvvmCommand InitCommand { get; private set; }

        private void ExeInitCommand()
        {
            LoadCamera();
        }

        public MvvmCommand CutCommand { get; private set; }

        private void ExeCutCommand()
        {
            // The bitmap size is the element's layout size truncated to whole pixels; at 96 DPI
            // one unit is one pixel, so 640.7 by 480 gives 640 by 480.
            RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)CameraView.View.Vce.ActualWidth,(int)CameraView.View.Vce.ActualHeight,
                96, 96, System.Windows.Media.PixelFormats.Default);
            // Layout is run again at the current size just before rendering, so the captured frame
            // reflects that layout.
            CameraView.View.Vce.Measure(CameraView.View.Vce.RenderSize);
            CameraView.View.Vce.Arrange(new Rect(CameraView.View.Vce.RenderSize));
            renderTarget.Render(CameraView.View.Vce);

            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(renderTarget));

            byte[] imgBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                imgBytes = ms.ToArray();
            }

            // Replaces any image already held by the teaching view's model, then the dialog
            // closes.
            TeachView.View._model.ImageBytes = imgBytes;

            ExeExitCommand();
        }

        public MvvmCommand ExitCommand { get; private set; }

        private void ExeExitCommand()
        {
            ((Controls.Alert)CameraView.View.Tag).Close();
        }

        private void LoadCamera()
        {
            var list = new List<string>();
            // With no video inputs, CameraData and SelectCamera keep their previous values, which
            // are null on a fresh model.
            if (MultimediaUtil.VideoInputNames.Length > 0)
            {
                foreach (var name in MultimediaUtil.VideoInputNames)
                {
                    list.Add(name);
                }
                this.CameraData = new ObservableCollection<string>(list);
                // Assigning through the property, not the field, is what starts the first camera.
                this.SelectCamera = CameraData.First();
            }
        }

        private void StartCamera(string name)
        {
            CameraView.View.Vce.VideoCaptureSource = name;   
        }
    }
}

/*
 * Provides two classroom pickers. RandomCommand flashes random student names for about three
 * seconds and leaves the last one shown. StartTimeCommand asks the server to start a quick-answer
 * round, then polls each second until a name comes back, showing elapsed time meanwhile. Both run
 * on worker tasks and hide the start control through IsBegin while busy. The isopen flag is shared
 * between the polling loop and ExitCommand, which clears it to stop the loop.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    class RandomViewModel : MvvmNotify
    {
        #region 绑定属性
        private string _getName;

        public string GetName
        {
            get { return _getName; }
            set
            {
                _getName = value;
                this.RaisePropertyChanged("GetName");
            }
        }
        private Visibility _isBegin;

        public Visibility IsBegin
        {
            get { return _isBegin; }
            set
            {
                _isBegin = value;
                this.RaisePropertyChanged("IsBegin");
            }
        }
        private int _min;

        public int Min
        {
            get { return _min; }
            set
            {
                _min = value;
                this.RaisePropertyChanged("Min");
            }
        }
        private int _sec;

        public int Sec
        {
            get { return _sec; }
            set
            {
                _sec = value;
                this.RaisePropertyChanged("Sec");
            }
        }
        #endregion

        #region 命令绑定
        public RandomViewModel()
        {
            Min = 0;
            Sec = 0;
            InitCommand = new MvvmCommand(ExeInitCommand);
            RandomCommand = new MvvmCommand(ExeRandomCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
            StartTimeCommand = new MvvmCommand(ExeStartTimeCommand);
        }

        public MvvmCommand InitCommand { get; private set; }

        private void ExeInitCommand()
        {
        }

        public MvvmCommand RandomCommand { get; private set; }

        private void ExeRandomCommand()
        {
            // With no students there is nothing to pick, so the command returns without hiding the
            // start control.
            if (Global.StudentList == null || Global.StudentList.Count == 0)
                return;
            Task.Factory.StartNew(() =>
            {
                IsBegin = Visibility.Hidden;
                // Thirty picks spaced 100 ms apart take about three seconds; the upper bound of
                // Next is exclusive, so k always indexes a valid student.
                for (int i = 0; i < 30; i++)
                {
                    Random r = new Random();
                    int k = r.Next(0, Global.StudentList.Count);
                    GetName = Global.StudentList[k].Name;
                    System.Threading.Thread.Sleep(100);
                }
                
                IsBegin = Visibility.Visible;
            });
        }

        public MvvmCommand StartTimeCommand { get; private set; }

        private bool isopen = true;
        private void ExeStartTimeCommand()
        {
            //初始化一些参数
            Min = 0;
            Sec = 0;
            // Reset so that a new round polls again after an earlier round stopped.
            isopen = true;
            //发送抢答射频
            bool sent = HttpUtil.Post<bool>("biz/sendquickanswer", Global.ClassId);
            if (sent)
            {
                Task.Factory.StartNew(() =>
                {
                    IsBegin = Visibility.Hidden;
                    while (isopen)
                    {
                        string str = HttpUtil.Post("biz/getquickanswer", Global.ClassId);
                        // The response is a JSON string; a non-empty value is the first
                        // responder's name, which replaces the timer text and ends the loop.
                        str = JsonConvert.DeserializeObject<string>(str);
                        if (!string.IsNullOrEmpty(str))
                        {
                            GetName = str;
                            isopen = false;
                            break;
                        }
                        if (Sec < 60)
                        {
                            Sec++;
                        }
                        if (Sec >= 60)
                        {
                            Sec = 0;
                            Min++;
                        }
                        // Elapsed time is shown without zero padding; for example, Min 1 and Sec 5
                        // display as "1:5".
                        GetName = Min + ":" + Sec;
                        System.Threading.Thread.Sleep(1000);
                    }

                    IsBegin = Visibility.Visible;
                });
            }
            else
            {
                MessageBox.Show("发送失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            
        }

        public MvvmCommand ExitCommand { get; private set; }

        private void ExeExitCommand()
        {
            // Clearing isopen stops the polling loop at its next check, before the dialog closes
            // with a false result.
            isopen = false;
            ((Alert)RandomView.View.Tag).DialogResult = false;
            ((Alert)RandomView.View.Tag).Close();
        }
        #endregion
    }
}

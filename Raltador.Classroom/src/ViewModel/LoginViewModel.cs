/*
 * Logs a user in. LoginCommand receives the PasswordBox itself, because its Password property
 * cannot be bound. It checks both fields, then sets Global.IP and Global.Url from ConnIn in
 * config.xml and posts the code and password to rbac/login. On success it fills Global, loads the
 * class through SettingViewModel.GetClass and shows the main view; every failure only sets
 * Message.
 */
using System.Windows.Controls;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.DAL.Util;
using Raltador.Classroom.Util;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 登录视图模型：登录成功后设置 Global，恢复本机班级，再显示主视图
    /// </summary>
    internal class LoginViewModel : MvvmNotify
    {
        private string _code;
        private string _message;

        public LoginViewModel()
        {
            LoginCommand = new MvvmCommand<PasswordBox>(ExeLoginCommand);
        }

        /// <summary>
        /// 账号
        /// </summary>
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                RaisePropertyChanged("Code");
            }
        }

        /// <summary>
        /// 登录失败时的提示
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
            }
        }

        public MvvmCommand<PasswordBox> LoginCommand { get; private set; }

        /// <summary>
        /// Global.IP 是 ConnIn 去掉 "http://" 与 ":1236/" 后的主机（门户页面在它的 80 端口），
        /// Global.Url 是 ConnIn 本身（服务端在其下提供 Upload/ 里的文件）
        /// </summary>
        private void ExeLoginCommand(PasswordBox pass)
        {
            if (string.IsNullOrEmpty(Code) || string.IsNullOrEmpty(pass.Password))
            {
                Message = "请输入账号和密码.";
                return;
            }
            string connIn = new XmlConfigUtil("config.xml").Read("ConnIn");
            Global.IP = connIn.Replace("http://", "").Replace(":1236/", "");
            Global.Url = connIn;

            UserData data = HttpUtil.Post<UserData>("rbac/login", Code, pass.Password);
            // A rejected login is reported through Result, and the server's Message is shown as it
            // is.
            if (!data.Result)
            {
                Message = data.Message;
                return;
            }
            // Global is filled before GetClass and ShowView run, so both of them can read the
            // logged-in user and school.
            Global.Operator = data;
            Global.SchoolCode = data.User.School;
            SettingViewModel.GetClass();
            MainWindow.Wind.ShowView();
        }
    }
}

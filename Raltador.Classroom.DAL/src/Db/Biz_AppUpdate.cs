namespace Raltador.Classroom.DAL.Db
{
	/// <summary>
	/// 版本更新管理
	/// </summary>
	public class Biz_AppUpdate
	{
		/// <summary>
		/// Each string field stays null until set, and no setter checks its value.
		/// </summary>
		private string _appName;
		private string _apkName;
		private string _verName;
		/// <summary>
		/// Held as text. This class does no parsing or ordering of version codes.
		/// </summary>
		private string _verCode;
		private string _filePath;
        /// <summary>
        /// Kept as an int, not a bool. Nothing here limits it to 0 or 1, and a new record holds 0.
        /// </summary>
        private int _update;

		/// <summary>
		/// APP名称
		/// </summary>
		public string AppName
		{
			set{ _appName=value;}
			get{return _appName;}
		}
		/// <summary>
		/// APK包名
		/// </summary>
		public string ApkName
		{
			set{ _apkName=value;}
			get{return _apkName;}
		}
		/// <summary>
		/// 版本名称
		/// </summary>
		public string VerName
		{
			set{ _verName=value;}
			get{return _verName;}
		}
		/// <summary>
		/// 版本号
		/// </summary>
		public string VerCode
		{
			set{ _verCode=value;}
			get{return _verCode;}
		}
		/// <summary>
		/// 下载路径
		/// </summary>
		public string FilePath
		{
			set{ _filePath=value;}
			get{return _filePath;}
		}
        /// <summary>
        /// 是否强制更新
        /// </summary>
        public int Update
        {
            set { _update = value; }
            get { return _update; }
        }
	}
}

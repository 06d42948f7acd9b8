using System.Collections.Specialized;

namespace Raltador.SOA.Bridge
{
    /// <summary>
    /// HTTP请求
    /// </summary>
    public abstract class IHttp
    {
        /// <summary>
        /// Post
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postData"></param>
        /// <returns></returns>
        public abstract string ExecutePost(string url, string postData, int? deviceCount);
        /// <summary>
        /// GET
        /// </summary>
        /// <param name="url"></param>
        /// <param name="getData"></param>
        /// <returns></returns>
        public abstract string ExecuteGet(string url, NameValueCollection getData, int? deviceCount);
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <returns></returns>
        public abstract string DownloadFolder();
    }
}

// Stand-in for the RTSP player control ShowWindow hosts (named image): Play plays nothing and
// answers false.
using System.Windows.Controls;

namespace RtspPlayer
{
    public class RtspPlayerControl : UserControl
    {
        /// <summary>
        /// 播放 RTSP 流
        /// </summary>
        public bool Play(string url)
        {
            return false;
        }
    }
}

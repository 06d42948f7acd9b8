using Raltador.Mvvm;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 互动讨论视图模型：页面由 ForumView 在浏览器控件中打开门户的 forum/index.php，这里没有数据或命令
    /// </summary>
    internal class ForumViewModel : MvvmNotify
    {
    }
}

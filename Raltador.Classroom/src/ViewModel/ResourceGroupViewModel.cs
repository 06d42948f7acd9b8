/*
 * Binds an initialization command whose handler does nothing, so this view model exposes no state
 * and running the command has no effect.
 */
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Util;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    class ResourceGroupViewModel : MvvmNotify
    {
        #region 绑定属性

        #endregion

        #region 命令绑定

        public ResourceGroupViewModel()
        {
            InitCommand = new MvvmCommand(ExeInitCommand);
        }

        public MvvmCommand InitCommand { get; private set; }

        private void ExeInitCommand()
        {
        }
        #endregion
    }
}

/*
 * A view model for a dialog, built with a path kept in _path. Its Exit command closes the Alert
 * window found in Mp3PlayView.View.Tag.
 */
using System.Net.NetworkInformation;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
   internal class Mp3PlayViewModel: MvvmNotify
    {
       public Mp3PlayViewModel(string Path) {
           _path = Path;
           this.InitCommand = new MvvmCommand(ExeInitCommand);
           this.ExitCommand = new MvvmCommand(ExeExitCommand);
           
       }
       public string _path
       {
           get;
           set;
       }

       public MvvmCommand InitCommand { get; private set; }
       private void ExeInitCommand() {
          
       }

        public MvvmCommand ExitCommand { get; private set; }
        /// <summary>
        /// Mp3PlayView.View.Tag must hold the Alert that hosts the view. DialogResult is set to
        /// false before closing, so the dialog reports a cancel result.
        /// </summary>
        private void ExeExitCommand() {
            ((Alert)Mp3PlayView.View.Tag).DialogResult = false; 
            ((Alert)Mp3PlayView.View.Tag).Close();
        }
    }
}

/*
 * Holds one row of the homework statistics list, pairing a student and a resource with a status
 * and a homework-check value. Rows arrive deserialized from the statistics request, and each
 * setter raises a change notice under its own property name so that bound rows refresh.
 */
using Raltador.Classroom.Model.Db;
using Raltador.Mvvm;

namespace Raltador.Classroom.ViewModel
{
    public class WorkData : MvvmNotify
    {
        private Studend _studend;
        /// <summary>
        /// 学生
        /// </summary>
        public Studend Studend
        {
            get { return _studend; }
            set
            {
                _studend = value;

                RaisePropertyChanged("Studend");
            }
        }

        private Resource _resource;
        /// <summary>
        /// 资源
        /// </summary>
        public Resource Resource
        {
            get { return _resource; }
            set
            {
                _resource = value;

                RaisePropertyChanged("Resource");
            }
        }


        private string _status;
        /// <summary>
        /// 状态
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;

                RaisePropertyChanged("Status");
            }
        }


        /// <summary>
        /// Kept as a string rather than a bool, so a binding or comparison must use the text the
        /// server sends.
        /// </summary>
        private string _isGetHomeWork;
        /// <summary>
        /// 作业面批
        /// </summary>
        public string IsGetHomeWork
        {
            get { return _isGetHomeWork; }
            set
            {
                _isGetHomeWork = value;

                RaisePropertyChanged("IsGetHomeWork");
            }
        }
    }
}

/*
 * A bindable menu entry. FunName is the key the main view model's click handler switches on.
 * Image, ClickImage and MenuName are display data, and Click marks the selected entry. Every
 * setter stores the value and raises PropertyChanged with the property's name, so a bound view
 * redraws whenever MainViewModel toggles Click.
 */
using Raltador.Mvvm;

namespace Raltador.Classroom.ViewModel
{
    public class Menu : MvvmNotify
    {
        private string _funName;
        private string _image;
        private string _menuName;
        private bool _click;
        private string _clickImage;
        public string FunName
        {
            get
            {
                return _funName;
            }
            set
            {
                _funName = value;

                RaisePropertyChanged("FunName");
            }
        }

        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;

                RaisePropertyChanged("Image");    
            }
        }

        public string MenuName
        {
            get
            {
                return _menuName;
            }
            set
            {
                _menuName = value;

                RaisePropertyChanged("MenuName");
            }
        }

        /// <summary>
        /// MainViewModel sets this on every item after each navigation. The setter raises the
        /// change notification even when the value does not change.
        /// </summary>
        public bool Click
        {
            get
            {
                return _click;
            }
            set
            {
                _click = value;

                RaisePropertyChanged("Click");
            }
        }

        public string ClickImage
        {
            get
            {
                return _clickImage;
            }
            set
            {
                _clickImage = value;

                RaisePropertyChanged("ClickImage");
            }
        }
    }
}

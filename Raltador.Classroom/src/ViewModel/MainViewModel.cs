/*
 * Builds the main window's navigation menu and swaps the page shown in MainView.View.MainGrid when
 * a menu item is clicked. ExeInitCommand builds thirteen Menu items and picks a first page from
 * Global.ClassId and Global.GradeId, checking the grade against the server's list. When a class is
 * set, it also loads that class's students, sorted by pinyin initials, into Global.StudentList.
 * ExeClickMenuCommand checks the shared Global flags for the chosen entry, loads its page through
 * LoadView, and marks that item as the only selected one. MenuData stays null until InitCommand
 * has run, and the click handler loops over it, so InitCommand must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.View;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Util;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;
using Newtonsoft.Json;
using System.Net.NetworkInformation;

namespace Raltador.Classroom.ViewModel
{
    public class MainViewModel : MvvmNotify
    {
        /// <summary>
        /// Backing field for MenuData, null until ExeInitCommand assigns a full collection.
        /// </summary>
        private ObservableCollection<Menu> _menuData;
        /// <summary>
        /// Only wires the commands. No server call or page load happens until InitCommand is
        /// executed.
        /// </summary>
        public MainViewModel()
        {
            this.InitCommand = new MvvmCommand(ExeInitCommand);
            this.ClickMenuCommand = new MvvmCommand<Menu>(ExeClickMenuCommand);
        }

        /// <summary>
        /// The collection is replaced as a whole, never edited in place, so the change notification
        /// in the setter is what makes the binding pick up a new menu.
        /// </summary>
        public ObservableCollection<Menu> MenuData
        {
            get
            {
                return _menuData;
            }
            set
            {
                _menuData = value;

                RaisePropertyChanged("MenuData");
            }
        }

        public MvvmCommand InitCommand { get; private set; }
        /// <summary>
        /// Network calls here run on the calling thread, and the page is chosen before the menu is
        /// published, so the first Click flags are already on the items when MenuData is assigned.
        /// </summary>
        private void ExeInitCommand()
        {
            List<Menu> list = new List<Menu>();

            // FunName is the key ExeClickMenuCommand switches on, so each must be unique and match
            // a case there. The other strings are display data for the binding.
            Menu WEMenu = new Menu() { FunName = "WE", Image = "../ImageSource/MicroClassroomFree.png", MenuName = "微课天地", ClickImage = "../ImageSource/MicroClassroom.png" };
            Menu QcMenu = new Menu() { FunName = "QUESTION", Image = "../ImageSource/ic_free.png", MenuName = "题库管理", ClickImage = "../ImageSource/ic_activty.png" };
            Menu MacMenu = new Menu() { FunName = "DEVICE", Image = "../ImageSource/ic_mac_free.png", MenuName = "设备管理", ClickImage = "../ImageSource/ic_mac@2x.png" };
            Menu TeachMenu = new Menu() { FunName = "TEACH", Image = "../ImageSource/ic_class@2x.png", MenuName = "教学模式", ClickImage = "../ImageSource/ic_class_on@2x.png" };
            Menu BokeMenu = new Menu() { FunName = "FORUM", Image = "../ImageSource/page_2.png", MenuName = "互动讨论", ClickImage = "../ImageSource/page_1.png" };
            Menu NewsMenu = new Menu() { FunName = "BROADCAST", Image = "../ImageSource/ic_news_free@2x.png", MenuName = "广播模式", ClickImage = "../ImageSource/ic_news_active@2x.png" };
            Menu UserMenu = new Menu() { FunName = "STUDENT", Image = "../ImageSource/ic_user@2x.png", MenuName = "学员管理", ClickImage = "../ImageSource/ic_user_on.png" };
            Menu PageMenu = new Menu() { FunName = "BLACKBOARD", Image = "../ImageSource/ic_page_free@2x.png", MenuName = "课堂板书", ClickImage = "../ImageSource/ic_page_actve@2x.png" };
            Menu WeWorkMenu = new Menu() { FunName = "CLASSWORK", Image = "../ImageSource/ic_work_free@2x.png", MenuName = "课堂练习", ClickImage = "../ImageSource/ic_work_activity@2x.png" };
            Menu HomeMenu = new Menu() { FunName = "HOMEWORK", Image = "../ImageSource/ic_26_free@2x.png", MenuName = "课后作业", ClickImage = "../ImageSource/ic_26_activity@2x.png" };
            Menu SetMenu = new Menu() { FunName = "SETTING", Image = "../ImageSource/ic_set@2x.png", MenuName = "设置", ClickImage = "../ImageSource/settings - on.png" };
            Menu MinMenu = new Menu() { FunName = "MINSIZE", Image = "../ImageSource/ic_minimize@2x.png", MenuName = "最小化", ClickImage = "../ImageSource/ic_minimize@2x.png" };
            Menu OffMenu = new Menu() { FunName = "SHUTDOWN", Image = "../ImageSource/ic_buttun_off@2x.png", MenuName = "退出程序", ClickImage = "../ImageSource/ic_buttun_off@2x.png" };
            // ClassId 0 means no class is set up yet, so the settings page opens and the settings
            // item starts selected.
            if (Global.ClassId == 0)
            {
                SetMenu.Click = true;
                LoadView(new Classroom.View.SettingView());
            }
            else
            {
                // The grade request uses school.Id from the first reply, so these two posts must
                // run in this order.
                School school = HttpUtil.Post<School>("db/getschoolbyoid", new object[] { Global.SchoolCode });
                List<Grade> listGrade = HttpUtil.Post<List<Grade>>("db/getgrade", new object[] { 500, 1, school.Id });
                // A stored GradeId missing from the server's grade list resets both GradeId and
                // ClassId to 0. For example, GradeId 7 with no grade 7 returned sends the user to
                // settings, and the student load below is skipped.
                if (Global.GradeId != 0)
                {
                    Grade objGrade = listGrade.Find(e => e.Id == Global.GradeId);
                    if (objGrade == null)
                    {
                        Global.GradeId = 0;
                        Global.ClassId = 0;
                        SetMenu.Click = true;
                        LoadView(new Classroom.View.SettingView());
                    }
                    else
                    {
                        TeachMenu.Click = true;
                        // The teaching page is the shared Global.teachView instance, not a new
                        // one, so its state carries over between visits. The other pages are
                        // constructed fresh.
                        LoadView(Global.teachView);
                    }
                }
                else
                {
                    // With a class set but GradeId 0, the grade check is skipped and the teaching
                    // page opens directly.
                    TeachMenu.Click = true;
                    LoadView(Global.teachView);
                }
            }
            // The add order is the display order of the menu.
            list.Add(WEMenu);
            list.Add(QcMenu);
            list.Add(MacMenu);
            list.Add(TeachMenu);
            list.Add(BokeMenu);
            list.Add(NewsMenu);
            list.Add(UserMenu);
            list.Add(PageMenu);
            list.Add(WeWorkMenu);
            list.Add(HomeMenu);
            list.Add(SetMenu);
            list.Add(MinMenu);
            list.Add(OffMenu);

            MenuData = new ObservableCollection<Menu>(list);
            // Reads ClassId after the grade check, which may have reset it to 0.
            if (Global.ClassId != 0)
            {
                // Only DataList of the reply is used. Each student gets its name's pinyin initials
                // so the list can be sorted below.
                DataResults<Studend> studendResult = HttpUtil.Post<DataResults<Studend>>("db/getstudent", new object[] { 200, 1, Global.ClassId, null });
                foreach (var item in studendResult.DataList)
                {
                    item.Pinyin = PinYinLib.Pinyin.GetInitials(item.Name);
                }
                Global.StudentList = studendResult.DataList;
            }
            // The sort also runs when no fetch happened in this call, on whatever list Global
            // already holds. Ordering uses string.Compare on the initials, which is
            // culture-sensitive.
            if (Global.StudentList != null)
            {
                Global.StudentList.Sort((x, y) => string.Compare(x.Pinyin, y.Pinyin));
            }
        }

        public MvvmCommand<Menu> ClickMenuCommand { get; private set; }
        /// <summary>
        /// Most entries require a class to be set (ClassId not 0) and no interactive task open
        /// (IsOpenClassWork or IsOpenServerImage). If a check fails, a warning is shown and the
        /// method returns before the selection update, so the previous item stays selected. SETTING
        /// and SHUTDOWN skip the class check, while HOMEWORK and MINSIZE skip the task check. A
        /// FunName with no case loads nothing but still moves the selection.
        /// </summary>
        private void ExeClickMenuCommand(Menu menu)
        {
            switch (menu.FunName)
            {
                case "WE":
                    if (Global.ClassId == 0)
                    {
                        MessageBox.Show("请先设置班级信息.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (Global.IsOpenClassWork || Global.IsOpenServerImage)
                    {
                        MessageBox.Show("请先关闭互动任务再执行此操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    LoadView(new Classroom.View.WE.WeClassVideoView());
                    break;
                case "QUESTION":
                    // The user with Code "admin" can open the question bank before any class is
                    // set. Every other user needs ClassId set first. Both paths still require no
                    // interactive task to be open.
                    if (Global.Operator.User.Code != "admin")
                    {
                        if (Global.ClassId == 0)
                        {
                            MessageBox.Show("请先设置班级信息.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        if (Global.IsOpenClassWork || Global.IsOpenServerImage)
                        {
                            MessageBox.Show("请先关闭互动任务再执行此操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        LoadView(new Classroom.View.QuestionBankView());
                    }
                    else
                    {
                        if (Global.IsOpenClassWork || Global.IsOpenServerImage)
                        {
                            MessageBox.Show("请先关闭互动任务再执行此操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                        LoadView(new Classroom.View.QuestionBankView());
                    }
                    break;
                case "DEVICE":
                    if (Global.ClassId == 0)
                    {
                        MessageBox.Show("请先设置班级信息.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (Global.IsOpenClassWork || Global.IsOpenServerImage)
                    {
                        MessageBox.Show("请先关闭互动任务再执行此操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    LoadView(new Classroom.View.DeviceView());
                    break; 
                case "TEACH":
                    if (Global.ClassId == 0)
                    {
                        MessageBox.Show("请先设置班级信息.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (Global.IsOpenClassWork || Global.IsOpenServerImage)
                    {
                        MessageBox.Show("请先关闭互动任务再执行此操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // Reuses the same Global.teachView instance that ExeInitCommand may have
                    // loaded.
                    LoadView(Global.teachView);
                    break;
                case "FORUM":
                    if (Global.ClassId == 0)
                    {
                        MessageBox.Show("请先设置班级信息.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (Global.IsOpenClassWork || Global.IsOpenServerImage)
                    {
                        MessageBox.Show("请先关闭互动任务再执行此操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    LoadView(new Classroom.View.ForumView());
                    break;
                case "BROADCAST":
                     if (Global.ClassId == 0)
                    {
                        MessageBox.Show("请先设置班级信息.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (Global.IsOpenClassWork || Global.IsOpenServerImage)
                    {
                        MessageBox.Show("请先关闭互动任务再执行此操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    LoadView(new Classroom.View.ObView());
                    break;
                case "STUDENT":
                    if (Global.ClassId == 0)
                    {
                        MessageBox.Show("请先设置班级信息.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (Global.IsOpenClassWork || Global.IsOpenServerImage)
                    {
                        MessageBox.Show("请先关闭互动任务再执行此操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    LoadView(new Classroom.View.StudentView());
                    break;
                case "BLACKBOARD":
                    if (Global.ClassId == 0)
                    {
                        MessageBox.Show("请先设置班级信息.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (Global.IsOpenClassWork || Global.IsOpenServerImage)
                    {
                        MessageBox.Show("请先关闭互动任务再执行此操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    LoadView(new Classroom.View.ClassBlackBoardView());
                    break;
                case "SETTING":
                    if (Global.IsOpenClassWork || Global.IsOpenServerImage)
                    {
                        MessageBox.Show("请先关闭互动任务再执行此操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    LoadView(new Classroom.View.SettingView());
                    break;
                case "CLASSWORK":
                     if (Global.ClassId == 0)
                    {
                        MessageBox.Show("请先设置班级信息.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (Global.IsOpenClassWork || Global.IsOpenServerImage)
                    {
                        MessageBox.Show("请先关闭互动任务再执行此操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    LoadView(new Classroom.View.ClassworkView());
                    break;
                // Homework opens even while an interactive task is running. Only the class check
                // applies.
                case "HOMEWORK":
                    if (Global.ClassId == 0)
                    {
                        MessageBox.Show("请先设置班级信息.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    LoadView(new Classroom.View.HomeWorkView());
                    break;
                case "MINSIZE":
                    if (Global.ClassId == 0)
                    {
                        MessageBox.Show("请先设置班级信息.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // Minimizing hides the main window and opens a MinSizeWindow. The page grid is
                    // left as it was.
                    MainWindow.Wind.Hide();
                    MinSizeWindow objMin = new MinSizeWindow();
                    objMin.Show();
                    break;
                case "SHUTDOWN":
                    if (Global.IsOpenClassWork || Global.IsOpenServerImage)
                    {
                        MessageBox.Show("请先关闭互动任务再执行此操作.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // Cancel leaves the program running. OK first asks Global.KillProcess to end
                    // "ffmpeg", the encoder that ObViewModel starts for broadcasting, and then
                    // shuts the application down.
                    if (MessageBox.Show("是否要退出程序?", "系统提示", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        Global.KillProcess("ffmpeg");
                        Application.Current.Shutdown();
                    }
                    break;
            }
            // SHUTDOWN and MINSIZE do not change which page is shown, so the selection update is
            // skipped and the current item stays selected.
            if (menu.FunName == "SHUTDOWN" || menu.FunName == "MINSIZE")
            {
                return;
            }
            else
            {
                // Because FunName values are unique in MenuData, exactly one item ends up with
                // Click true.
                foreach (Menu item in MenuData)
                {
                    if (item.FunName != menu.FunName)
                    {
                        item.Click = false;
                    }
                    else
                        item.Click = true;
                }
            }
        }

        /// <summary>
        /// Clearing before adding keeps exactly one page in MainGrid at a time.
        /// </summary>
        private void LoadView(UserControl control)
        {
            MainView.View.MainGrid.Children.Clear();
            MainView.View.MainGrid.Children.Add(control);
        }

        /// <summary>
        /// Empties the page area without loading a replacement.
        /// </summary>
        public void ClearView()
        {
            MainView.View.MainGrid.Children.Clear();
        }
    }
}

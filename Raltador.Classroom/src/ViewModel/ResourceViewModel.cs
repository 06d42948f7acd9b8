/*
 * Loads a list of Resource records from the server and exposes it for binding, with commands to
 * open one record in a modal Alert and to close the Alert that hosts this view. Which constructor
 * was used decides the query: a student id, a Classwork or a Questionsend, checked in that order
 * by ExeInitCommand. ExeInitCommand runs on a thread-pool task. It posts a filter clause, then
 * sets ImageFile, Pinyin, a placeholder Studend and Status on each item, sorts by Pinyin and
 * replaces ResourceData as a whole. ExeCheckCommand reloads the list when its dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;
using PinYinLib;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 资源视图模型层
    /// </summary>
    class ResourceViewModel : MvvmNotify
    {
        // 学生ID
        public int _studentId;

        // 课程对象
        public Classwork _classwork;

        // 题目发送
        public Questionsend _send;

        /// <summary>
        /// 带参构造函数
        /// </summary>
        public ResourceViewModel(int studentId)
        {
            // Only _studentId is set and _classwork and _send stay null. A non-zero id takes the
            // first branch of ExeInitCommand; with 0, no branch runs and ResourceData stays null.
            this._studentId = studentId;
            InitCommand = new MvvmCommand(ExeInitCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
            CheckCommand = new MvvmCommand<Model.Db.Resource>(ExeCheckCommand);
        }

        /// <summary>
        /// 带参构造函数2
        /// </summary>
        /// <param name="send"></param>
        public ResourceViewModel(Model.Db.Questionsend send)
        {
            // With _studentId 0 and _classwork null, ExeInitCommand takes the Questionsend branch.
            // A non-null _send also makes ExeCheckCommand open ImageSeePointView instead of
            // ImageSeeView.
            this._send = send;
            InitCommand = new MvvmCommand(ExeInitCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
            CheckCommand = new MvvmCommand<Model.Db.Resource>(ExeCheckCommand);
        }

        /// <summary>
        /// 带参构造函数3
        /// </summary>
        /// <param name="classwork"></param>
        public ResourceViewModel(Model.Biz.Classwork classwork)
        {
            // _studentId stays 0, so ExeInitCommand takes the Classwork branch.
            this._classwork = classwork;
            InitCommand = new MvvmCommand(ExeInitCommand);
            ExitCommand = new MvvmCommand(ExeExitCommand);
            CheckCommand = new MvvmCommand<Model.Db.Resource>(ExeCheckCommand);
        }

        // 资源数据
        private ObservableCollection<Resource> _resourceData;

        /// <summary>
        /// 资源数据属性
        /// </summary>
        public ObservableCollection<Resource> ResourceData
        {
            get { return _resourceData; }

            set 
            {
                this._resourceData = value;
                // The setter runs on the background task in ExeInitCommand. Because the whole
                // collection is swapped rather than edited in place, the binding sees a single
                // property change.
                base.RaisePropertyChanged("ResourceData");
            }
        }

        /// <summary>
        /// 界面初始化命令
        /// </summary>
        public MvvmCommand InitCommand { get; private set; }

        /// <summary>
        /// 执行界面初始化命令
        /// </summary>
        async void ExeInitCommand()
        {
            // The caller gets control back at this await, so a caller such as ExeCheckCommand
            // returns before the reload has finished.
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // 获取WebApi数据
                if (_studentId != 0)
                {
                    List<Resource> resourceDataTemp = new List<Resource>();
                    // Selects this student's resources created within the 30 days before the
                    // current local time, formatted to the second, with the highest Id first.
                    resourceDataTemp = HttpUtil.Post<List<Resource>>("db/getresourcbysql",
                        string.Format("t_db_resource.Studend = '{0}' And t_db_resource.CreateTime >='{1}' Order By t_db_resource.Id Desc", _studentId, DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd HH:mm:ss")));

                    // 设置URL
                    foreach (Resource resource in resourceDataTemp)
                    {
                        // Plain concatenation: no separator is added between Global.Url and
                        // ResourcePath.
                        resource.ImageFile = Global.Url + resource.ResourcePath;

                        if (resource.Studend == null)
                        {
                            resource.Studend = new Studend { Name = resource.CreateTime.ToString("yyyy-MM-dd HH:mm:ss") };
                        }
                        else
                        {
                            // These Pinyin initials are the sort key used once both loops have
                            // run.
                            if (!string.IsNullOrEmpty(resource.Studend.Name))
                                resource.Pinyin = PinYinLib.Pinyin.GetInitials(resource.Studend.Name);
                        }
                    }
                    // After this loop the list is sorted with string.Compare on Pinyin. That
                    // comparison is culture-sensitive and puts a null key before any other.
                    // List.Sort is not stable, so items with equal keys may lose the server's Id
                    // order.
                    foreach (var resource in resourceDataTemp)
                    {
                        if (resource.EditTime != null)
                        {
                            // Only items with an EditTime are set to true; the others keep the
                            // Status they arrived with.
                            resource.Status = true;
                        }
                    }
                    // 排序
                    if (resourceDataTemp != null) resourceDataTemp.Sort((x, y) => string.Compare(x.Pinyin, y.Pinyin));
                    // 给资源数据赋值
                    ResourceData = new ObservableCollection<Resource>(resourceDataTemp);
                }
                else if (_classwork != null)
                {
                    List<Resource> resourceDataTemp = new List<Resource>();
                    // BLACKBOARD classwork asks for ascending Id and every other type asks for
                    // descending Id. The Pinyin sort applies afterwards in both cases.
                    if (_classwork.Type == "BLACKBOARD")
                    {
                        resourceDataTemp = HttpUtil.Post<List<Resource>>("db/getresourcbysql", string.Format("t_db_resource.Classwork = '{0}' Order By t_db_resource.Id", _classwork.Id));
                    }
                    else
                    {
                        resourceDataTemp = HttpUtil.Post<List<Resource>>("db/getresourcbysql", string.Format("t_db_resource.Classwork = '{0}' Order By t_db_resource.Id Desc", _classwork.Id));
                    }

                    // 设置URL
                    foreach (Resource resource in resourceDataTemp)
                    {
                        // Same per-item preparation as the student branch: image address,
                        // placeholder name for an item with no student, and Pinyin initials.
                        resource.ImageFile = Global.Url + resource.ResourcePath;

                        if (resource.Studend == null)
                        {
                            resource.Studend = new Studend { Name = resource.CreateTime.ToString("yyyy-MM-dd HH:mm:ss") };
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(resource.Studend.Name))
                                resource.Pinyin = PinYinLib.Pinyin.GetInitials(resource.Studend.Name);
                        }
                    }

                    foreach (var resource in resourceDataTemp)
                    {
                        if (resource.EditTime != null)
                        {
                            // The same EditTime rule as the student branch.
                            resource.Status = true;
                        }
                    }
                    // 排序
                    if (resourceDataTemp != null) resourceDataTemp.Sort((x, y) => string.Compare(x.Pinyin, y.Pinyin));
                    // 给资源数据赋值
                    ResourceData = new ObservableCollection<Resource>(resourceDataTemp);
                }
                else if (_send != null)
                {
                    List<Resource> resourceDataTemp = new List<Resource>();
                    // Filters on both the Classwork Id of the send and the send's own Id, in
                    // ascending Id order. _send.Classwork must be non-null here.
                    resourceDataTemp = HttpUtil.Post<List<Resource>>("db/getresourcbysql", string.Format("t_db_resource.Classwork = '{0}' And t_db_resource.QuestionSend = '{1}' Order By t_db_resource.Id", _send.Classwork.Id, _send.Id));

                    // 设置URL
                    foreach (Resource resource in resourceDataTemp)
                    {
                        // Same per-item preparation as the other two branches.
                        resource.ImageFile = Global.Url + resource.ResourcePath;

                        if (resource.Studend == null)
                        {
                            resource.Studend = new Studend { Name = resource.CreateTime.ToString("yyyy-MM-dd HH:mm:ss") };
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(resource.Studend.Name))
                                resource.Pinyin = PinYinLib.Pinyin.GetInitials(resource.Studend.Name);
                        }
                    }

                    foreach (var resource in resourceDataTemp)
                    {
                        if (resource.EditTime != null)
                        {
                            // The same EditTime rule as the other branches.
                            resource.Status = true;
                        }
                    }
                    // 排序
                    if (resourceDataTemp != null) resourceDataTemp.Sort((x, y) => string.Compare(x.Pinyin, y.Pinyin));
                    // 给资源数据赋值
                    ResourceData = new ObservableCollection<Resource>(resourceDataTemp);
                }

            });
        }

        /// <summary>
        /// 查看命令
        /// </summary>
        public MvvmCommand<Model.Db.Resource> CheckCommand { get; private set; }

        /// <summary>
        /// 执行查看命令
        /// </summary>
        void ExeCheckCommand(Model.Db.Resource res)
        {
            // The mode fixed by the constructor picks the viewer: ImageSeePointView for a
            // Questionsend, ImageSeeView otherwise.
            if (_send != null)
            {
                Alert alert = new Alert(new ImageSeePointView(res));
                var dialogResult = alert.ShowDialog();
                // ShowDialog returns bool?, so false and null both leave the list as it is.
                if (dialogResult == true)
                {
                    // The reload runs on its own task. This method returns before ResourceData is
                    // replaced.
                    ExeInitCommand();
                }
            }
            else
            {
                Alert alert = new Alert(new ImageSeeView(res));
                var dialogResult = alert.ShowDialog();
                if (dialogResult == true)
                {
                    ExeInitCommand();
                }
            }
        }

        /// <summary>
        /// 退出命令
        /// </summary>
        public MvvmCommand ExitCommand { get; private set; }

        /// <summary>
        /// 执行退出命令
        /// </summary>
        void ExeExitCommand()
        {
            // Requires ResourceView.View's Tag to hold the Alert that hosts this view. If it does
            // not, the as-cast gives null.
            Alert alert = ResourceView.View.Tag as Alert;
            alert.Close();
        }
    }
}

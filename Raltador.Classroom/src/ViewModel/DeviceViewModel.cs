/*
 * Manages the school's tablet devices page by page on top of PagingViewModel. GetPageData posts
 * the page size and page number, then sets NowPage, MaxPage and DeviceData from the reply. Add,
 * save and delete each post to the server and then reload: add goes back to page 1, while save and
 * delete stay on NowPage. NewDevice is the form object for the next device and is replaced after a
 * successful add.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 设备管理：学校平板分页列出，新增、在表格中修改后保存、删除
    /// </summary>
    internal class DeviceViewModel : PagingViewModel
    {
        private ObservableCollection<Device> _deviceData;
        /// <summary>
        /// Starts as an empty Device so the add form binds to an object before anything is typed.
        /// </summary>
        private Device _newDevice = new Device();

        public DeviceViewModel()
        {
            AddCommand = new MvvmCommand(ExeAddCommand);
            SaveCommand = new MvvmCommand(ExeSaveCommand);
            DeleteCommand = new MvvmCommand<Device>(ExeDeleteCommand);
        }

        #region 属性
        /// <summary>
        /// 当前页设备
        /// </summary>
        public ObservableCollection<Device> DeviceData
        {
            get { return _deviceData; }
            set
            {
                _deviceData = value;
                RaisePropertyChanged("DeviceData");
            }
        }

        /// <summary>
        /// 待新增的设备（IP、MAC）
        /// </summary>
        public Device NewDevice
        {
            get { return _newDevice; }
            set
            {
                _newDevice = value;
                RaisePropertyChanged("NewDevice");
            }
        }

        #endregion

        #region 新增、保存、删除
        public MvvmCommand AddCommand { get; private set; }
        private void ExeAddCommand()
        {
            if (HttpUtil.Post<bool>("db/adddevice", NewDevice))
            {
                // A fresh object clears the bound form through the NewDevice change notification,
                // and the list is then reloaded from page 1.
                NewDevice = new Device();
                GetPageData(1);
            }
            else
            {
                MessageBox.Show("新增设备失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// 表格中修改过的当前页设备一并提交
        /// </summary>
        public MvvmCommand SaveCommand { get; private set; }
        private void ExeSaveCommand()
        {
            // There is nothing to send when the page is empty or not yet loaded.
            if (DeviceData == null || DeviceData.Count == 0)
                return;
            // The whole current page is sent, edited rows or not, as a list copy of the
            // collection.
            bool result = HttpUtil.Post<bool>("db/updatesdevice", DeviceData.ToList());
            MessageBox.Show(result ? "保存成功." : "保存失败.", "系统提示", MessageBoxButton.OK, result ? MessageBoxImage.Information : MessageBoxImage.Hand);
            // Reloading shows the stored values whether or not the save succeeded.
            GetPageData(NowPage);
        }

        public MvvmCommand<Device> DeleteCommand { get; private set; }
        private void ExeDeleteCommand(Device device)
        {
            // Any answer but OK, including closing the box, cancels the delete.
            if (MessageBox.Show("是否要删除设备 [" + device.Mac + "]?", "系统提示", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                return;
            if (HttpUtil.Post<bool>("db/deletedevice", device.Id))
            {
                GetPageData(NowPage);
            }
            else
            {
                MessageBox.Show("删除设备失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        #endregion

        #region 翻页
        /// <summary>
        /// db/getdevice 应答 RowCount（总行数），总页数按 Global.AllPageSize 算出，至少 1 页
        /// </summary>
        protected override async void GetPageData(int page)
        {
            await Task.Factory.StartNew(() =>
            {
                var result = HttpUtil.Post<DataResult<Device>>("db/getdevice", Global.AllPageSize, page);
                // NowPage, MaxPage and DeviceData are all set on the worker thread, after the
                // reply arrives.
                NowPage = page;
                // Ceiling division with a floor of one: 25 rows at 10 per page gives (25 + 9) / 10
                // = 3 pages, and 0 rows still gives 1 page.
                MaxPage = Math.Max(1, (result.RowCount + Global.AllPageSize - 1) / Global.AllPageSize);
                DeviceData = new ObservableCollection<Device>(result.DataList);
            });
        }
        #endregion
    }
}

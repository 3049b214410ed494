/*
 * Lets the user build a list of Lua script files, reorder or remove them, and pass the
 * configuration on through NavigationViewModel. Page load sends OPEN through PageCmd. OPEN starts
 * the page thread once, sets mre, switches the shared mix-button mode to association and enables
 * the page. CLOSE resets mre and disables the page. While a device is connected, PageThread_Proc
 * writes a short three-byte report into that connection's send buffer and raises its association
 * trigger flag. NavigationViewModel.Instance and its connection list are state shared with the
 * other mix-button pages.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows;
namespace RenraDex.Keyboard.U98
{
    public class MB_AssociateViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance. The setter can replace it, and assigning null
        /// makes the next read build a fresh one.
        /// </summary>
        private static MB_AssociateViewModel _Instance = null;
        public static MB_AssociateViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MB_AssociateViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }


        /// <summary>
        /// Each item is one chosen script file. ADD, DELETE and the MOVE commands edit this
        /// collection in place, so the bound list updates through the collection's own change
        /// events and Notify is not called for them.
        /// </summary>
        private ObservableCollection<MixButtomAssociate> _AssociateList = new ObservableCollection<MixButtomAssociate>();
        public ObservableCollection<MixButtomAssociate> AssociateList
        {
            get
            {
                return _AssociateList;
            }
            set
            {
                _AssociateList = value;
                Notify("AssociateList");
            }
        }

        /// <summary>
        /// One dialog object is reused by every ADD, and its folder and filter are set again before
        /// each show.
        /// </summary>
        OpenFileDialog dialog = new OpenFileDialog();

        /// <summary>
        /// Incremented on every selection change and on every OPEN.
        /// </summary>
        uint pageTaskID = 0;
        /// <summary>
        /// -1 means no row is selected. DELETE and both MOVE commands check this before they touch
        /// the list.
        /// </summary>
        private int _ListSelectIndex = -1;
        public int ListSelectIndex
        {
            get
            {
                return _ListSelectIndex;
            }
            set
            {
                pageTaskID++;
                this._ListSelectIndex = value;
                Notify("ListSelectIndex");
            }
        }



        private Visibility _SelectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get
            {
                return _SelectorVisible;
            }
            set
            {
                _SelectorVisible = value;
                Notify("SelectorVisible");
            }
        }






        #region SourceDownload
        private Helpers.RelayCommand _SourceChanged;
        public Helpers.RelayCommand SourceChanged
        {
            get
            {
                return _SourceChanged;
            }
            set
            {
                _SourceChanged = value;
            }
        }


        public void SourceChanged_Execute(object parameter)
        {
           
        }
        #endregion
        public override void UnloadedCmd_Execute(object parameter)
        {
            Clear();
            CurPage = null;
        }
        /// <summary>
        /// Sends the OPEN name through PageCmd, so loading the page takes the same path as an
        /// explicit OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MB_AssociatePageCmd.OPEN.ToString());
        }
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an enum member, matched case-insensitively, so
            // "open" works. A non-string throws InvalidCastException, and an unknown name makes
            // Enum.Parse throw ArgumentException.
            MB_AssociatePageCmd targetEnum = (MB_AssociatePageCmd)Enum.Parse(typeof(MB_AssociatePageCmd), (string)parameter, true);
            switch (targetEnum)
            {
                case MB_AssociatePageCmd.OPEN:
                    pageTaskID++;
                    // The page thread is created only on the first OPEN, with argument 30. Later
                    // OPENs reuse it and only set mre.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ASSOCIATE;
                    newTaskID++;
                    IsEnabled = true;
                    SendCSConfig();
                    break;
                case MB_AssociatePageCmd.ADD:                                               //添加按键
                    dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    dialog.Filter = "脚本代码文件(*.lua)|*.lua";
                    if (dialog.ShowDialog() == true)
                    {
                        string StrNoExt = System.IO.Path.GetFileNameWithoutExtension(dialog.SafeFileName);
                        // Count - 1 + 1 + 1 equals Count + 1, so with two entries already listed
                        // the new one gets 3, which is its one-based position when it is added.
                        // The shown name drops the extension, so macro.lua becomes macro.
                        AssociateList.Add(new MixButtomAssociate(AssociateList.Count - 1 + 1 + 1, dialog.FileName, StrNoExt, 0));
                    }
                    break;
                case MB_AssociatePageCmd.APPLAY:                                            //应用配置
                    NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1, false, null);
                    break;
                case MB_AssociatePageCmd.DELETE:                                            //删除关联按键
                    // Does nothing on an empty list or when no row is selected (index -1).
                    if(AssociateList.Count > 0 && ListSelectIndex >= 0)
                    {
                        AssociateList.RemoveAt(ListSelectIndex);
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_UP:                                           //关联按键上移
                    // Index 0 is already at the top, so only rows from index 1 upward can move up.
                    if(AssociateList.Count > 0 && ListSelectIndex > 0)
                    {
                        AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_DOWN:                                         //关联按键下移
                    // With 3 entries only indices 0 and 1 can move down, and the last row stays
                    // where it is.
                    if(AssociateList.Count > 0 && ListSelectIndex >=0 && ListSelectIndex < AssociateList.Count - 1)
                    {
                        AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);
                    }
                    break;
                case MB_AssociatePageCmd.CLOSE:                                             //关闭界面
                    // This undoes OPEN's mre.Set and IsEnabled = true. The thread object and
                    // MB_Mode are left unchanged.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MB_AssociatePageCmd.SUB_CLOSE_OVER:                                   //脚本编辑完成
                    CurPage = null;
                    SendCSConfig();
                    break;
                default:
                    break;
            }
        }


        private void SendCSConfig()
        {

        }
        private void Clear()
        {

        }
        #region 测试命令
        /// <summary>
        /// Does nothing while conn_index is -1. Otherwise it fills bytes 0 to 2 of the slot at
        /// writeAddr and advances writeAddr modulo 512, so slot 511 wraps to 0. It then sets
        /// is_asso_mode_trig on the same connection entry.
        /// </summary>
        public override void PageThread_Proc()
        {
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0D;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].is_asso_mode_trig = true;
            }
        }
        #endregion
    }
}

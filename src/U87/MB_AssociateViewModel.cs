/*
 * Keeps a list of associated programs for a page and drives the keyboard's associate mode. Page
 * commands arrive as strings through PageCmd_Execute. OPEN starts or resumes the page thread,
 * switches the shared NavigationViewModel into associate mode and reloads settings. ADD, DELETE,
 * MOVE_UP and MOVE_DOWN edit AssociateList at ListSelectIndex, and APPLAY hands the associate
 * memory area to NavigationViewModel.MemToBinFile. PageThread_Proc queues a three-byte report into
 * the active connection's send ring and flags that connection.
 */
using Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Win32;
using System.IO;
namespace RenraDex.Keyboard.U87
{
    public class MB_AssociateViewModel : Helpers.ViewModelBase
    {
        #region 单实例模式

        /// <summary>
        /// Created on the first read of Instance. A value assigned through the setter replaces it
        /// for every later caller.
        /// </summary>
        static MB_AssociateViewModel instance = null;
        uint runFirstFlag = 0;
        
        public static MB_AssociateViewModel Instance { get { if (instance == null) { instance = new MB_AssociateViewModel(); } return instance; } set { instance = value; } }

        #endregion

        #region 属性变量区
        /// <summary>
        /// ADD, DELETE and the MOVE commands change this collection in place, so bound views update
        /// through the collection's own change events and not through NotifyChanged.
        /// </summary>
        private ObservableCollection<MixButtomAssociate> _associateList = new ObservableCollection<MixButtomAssociate>();
        /// <summary>
        /// One dialog is kept for the page's lifetime, so its state from the last pick stays on it.
        /// ADD resets InitialDirectory and Filter before each showing.
        /// </summary>
        private OpenFileDialog selctOpenFileDialog = new OpenFileDialog();
        /// <summary>
        /// -1 means no row is selected. DELETE and MOVE_DOWN need at least 0, and MOVE_UP needs at
        /// least 1.
        /// </summary>
        private int _ListSelectIndex = -1;
        private Visibility _SelectorVisible = Visibility.Hidden;
        #endregion


        #region 属性Get Set 方法
        public ObservableCollection<MixButtomAssociate> AssociateList
        {
            get
            {
                return _associateList;
            }
            set
            {
                _associateList = value;
                NotifyChanged("AssociateList");
            }
        }
        public int ListSelectIndex
        {
            get
            {
                            return _ListSelectIndex;

            }
            set
            {
                runFirstFlag++;
                _ListSelectIndex = value;
                NotifyChanged("ListSelectIndex");
            }
        }
        public Visibility SelectorVisible
        {
            get { return _SelectorVisible; }
            set
            {
                _SelectorVisible = value;
                NotifyChanged("SelectorVisible");
            }
        }
        //模式选择控件更改
        private RelayCommand sourceChanged;
        public RelayCommand SourceChanged
        {
            get { return sourceChanged;}
            set { sourceChanged = value;}
        }
        public void SourceChanged_Execute(object parameter)
        {
        }

        #endregion
        #region 页面公用方法
        public override void UnloadedCmd_Execute(object parameter)
        {
            SaveConfigureFromFile();
            CurPage = null;
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            //解析参数
            MB_AssociatePageCmd data = (MB_AssociatePageCmd)Enum.Parse(typeof(MB_AssociatePageCmd), (string)parameter, true);
            switch (data)
            {
                #region 页面
                case MB_AssociatePageCmd.OPEN:
                    runFirstFlag++;
                    // The page thread is created only on the first OPEN; later OPENs reuse it.
                    if (tPage == null) { PageThreadInit(30); }
                    // mre is set here and reset by CLOSE, so the two bracket the time the page is
                    // active.
                    mre.Set(); NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ASSOCIATE; newTaskID++; IsEnabled = true;
                    GetConfigureFromFile();
                    break;
                case MB_AssociatePageCmd.ADD:
                    //弹出自选文件选择窗口
                    selctOpenFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    selctOpenFileDialog.Filter = "应用程序(*.exe)|*.exe";
                    if (selctOpenFileDialog.ShowDialog() == true)
                    {
                        // SafeFileName holds only the file name, so picking tool.exe gives "tool",
                        // while FileName below keeps the full path.
                        string mingc = Path.GetFileNameWithoutExtension(selctOpenFileDialog.SafeFileName);
                        // The first argument works out to Count + 1. With two rows already present
                        // it is 3, a 1-based number for the new last row.
                        AssociateList.Add(new MixButtomAssociate((AssociateList.Count-1 + 1 + 1), selctOpenFileDialog.FileName, mingc, 0));
                    }
                    break;
                case MB_AssociatePageCmd.APPLAY:
                    // Passes the associate memory area with false and null; what gets written is
                    // decided inside MemToBinFile.
                    NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1,false, null);
                    break;
                case MB_AssociatePageCmd.DELETE:
                    // With an empty list or nothing selected (-1), the command does nothing.
                    if (AssociateList.Count > 0 && ListSelectIndex >= 0)
                    {
                        AssociateList.RemoveAt(ListSelectIndex);
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_UP:
                    // Row 0 cannot move up, so with the selection at index 2 the row moves to
                    // index 1.
                    if (AssociateList.Count > 0 && ListSelectIndex >0)
                    {
                        AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_DOWN:
                    // The last row cannot move down. With 3 rows, index 2 fails the Count-1 test,
                    // while index 1 moves to 2.
                    if (AssociateList.Count > 0 && ListSelectIndex >=0 && ListSelectIndex < (AssociateList.Count-1))
                    {
                        AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);
                    }
                    break;
                case MB_AssociatePageCmd.CLOSE:
                    mre.Reset(); IsEnabled = false;
                    break;
                #endregion
                #region  子页面
                case MB_AssociatePageCmd.SUB_CLOSE_OVER:
                    // After a sub-page closes, the page drops it and reloads settings, as OPEN
                    // does.
                    CurPage = null;GetConfigureFromFile();
                    break;
                #endregion
                default:
                    break;
            }
        }

        private void GetConfigureFromFile()
        {
        }
        private void SaveConfigureFromFile()
        {
        }
        #endregion
        #region 页面线程
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no active connection, so nothing is queued.
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                // Bytes 0 to 2 of the slot at writeAddr form this report. Only the third byte
                // differs across the mode pages (13 here, 18 blink, 3 breath, 15 bump, 14 cross).
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 13;

                // The slot is filled before writeAddr steps on. The index wraps at 512, so 511
                // becomes 512 and then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].is_asso_mode_trig = true;
            }
        }
        #endregion
    }
}

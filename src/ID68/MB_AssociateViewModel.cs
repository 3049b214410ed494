/*
 * Keeps an editable list of program or batch-file entries for one keyboard page and drives it
 * through named string commands sent to PageCmd. Loading the page runs OPEN, which initializes the
 * page thread only while tPage is null, sets mre, switches NavigationViewModel's MB_Mode and
 * enables the page. CLOSE resets mre and disables the page again. ADD, DELETE, MOVE_UP and
 * MOVE_DOWN edit AssociateList in place, with ListSelectIndex as the selected row. APPLAY passes
 * the stored data to NavigationViewModel.MemToBinFile, and PageThread_Proc queues a short fixed
 * record for the active connection and sets that connection's is_asso_mode_trig.
 */
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace RenraDex.Keyboard.ID68
{
    public class MB_AssociateViewModel : Helpers.ViewModelBase
    {
        #region 命令 

        public Helpers.RelayCommand SourceChanged { get; set; }

        private uint listChangedCount = 0;
        #endregion
        #region 单例模式构造对象
        private static MB_AssociateViewModel _Instance;
        /// <summary>
        /// Creates the shared instance on the first read; the public setter can replace it, and
        /// later reads then return the replacement.
        /// </summary>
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
        #endregion
        #region 绑定属性
        //按键列表
        public ObservableCollection<MixButtomAssociate> AssociateList
        {
            get
            {
                return _AssociateList;
            }
            set
            {
                _AssociateList = value;
                OnPropertyChanged(nameof(AssociateList));
            }
        }
        private ObservableCollection<MixButtomAssociate> _AssociateList = new ObservableCollection<MixButtomAssociate>();
        //列表选择
        public int ListSelectIndex
        {
            get
            {
                return _ListSelectIndex;
            }
            set
            {
                // Counts and notifies on every assignment, even when the new index equals the
                // current one.
                listChangedCount++;
                _ListSelectIndex = value;
                OnPropertyChanged(nameof(ListSelectIndex));
            }
        }

        //选择器可见性
        public Visibility SelectorVisible
        {
            get
            {
                return _Selector_Visible;
            }
            set
            {
                _Selector_Visible = value;
                OnPropertyChanged(nameof(SelectorVisible));
            }
        }
        #endregion
        #region 内部变量
        OpenFileDialog openFileDialog = new OpenFileDialog();
        /// <summary>
        /// -1 means no row is selected; DELETE, MOVE_UP and MOVE_DOWN each check for a valid index
        /// before touching the list.
        /// </summary>
        private int _ListSelectIndex = -1;
        private Visibility _Selector_Visible = Visibility.Hidden;

        #endregion
        #region 命令动作
        public void SourceChanged_Execute(object parameter)
        {
        }
        #endregion
        #region 构造函数
        public MB_AssociateViewModel()
        {

        }
        #endregion

        #region 内部动作
        private void OnSecondPageInit()
        {
        }

        private void BackupATOS()
        {
        }

        /// <summary>
        /// Unlike CLOSE, unloading does not reset mre or IsEnabled; it only runs BackupATOS and
        /// then clears CurPage.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            BackupATOS();
            CurPage = null;
        }
        #endregion

        #region 页面控制命令  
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
            // Parsing ignores case, so "open" selects OPEN. A string that matches no member makes
            // Enum.Parse throw, and a non-string parameter fails the cast.
            MB_AssociatePageCmd cmd = (MB_AssociatePageCmd)Enum.Parse(typeof(MB_AssociatePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MB_AssociatePageCmd.OPEN:
                    listChangedCount++;
                    // The page thread is set up only while tPage is null, so a later OPEN reuses
                    // it and only sets mre again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ASSOCIATE;
                    newTaskID++;
                    IsEnabled = true;
                    OnSecondPageInit();
                    break;
                case MB_AssociatePageCmd.ADD:
                    {
                        openFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                        openFileDialog.Filter = "可执行文件(*.exe;*.bat)|*.exe;*.bat|所有文件(*.*)|*.*";
                        // ShowDialog returns a nullable bool; comparing it with true treats both
                        // false and null as a cancel, and nothing is added.
                        if (true == openFileDialog.ShowDialog())
                        {
                            // SafeFileName has no folder part, so tool.exe gives the display name
                            // tool, while FileName keeps the full path.
                            string exeName = Path.GetFileNameWithoutExtension(openFileDialog.SafeFileName);
                            // The first argument works out to Count + 1: 1 for an empty list, 3
                            // when two entries exist. Removing or moving rows does not renumber
                            // the entries already in the list.
                            AssociateList.Add(new MixButtomAssociate(AssociateList.Count - 1 + 1 + 1, openFileDialog.FileName, exeName, 0));
                        }
                    }
                    break;
                case MB_AssociatePageCmd.APPLAY:
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1, false, null);
                    }
                    break;
                case MB_AssociatePageCmd.DELETE:
                    if (AssociateList.Count > 0 && ListSelectIndex >= 0)
                    {
                        AssociateList.RemoveAt(ListSelectIndex);
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_UP:
                    if (AssociateList.Count > 0 && ListSelectIndex > 0)
                    {
                        AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_DOWN:
                    // The last row cannot move down: with three entries, index 2 fails index <
                    // Count-1 and the list stays as it is.
                    if (AssociateList.Count > 0 && ListSelectIndex >= 0 && ListSelectIndex < AssociateList.Count-1)
                    {
                        AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);
                    }
                    break;
                case MB_AssociatePageCmd.CLOSE:
                    {
                        mre.Reset();
                        IsEnabled = false;
                    }
                    break;
                case MB_AssociatePageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    OnSecondPageInit();
                    break;
                default:
                    break;
            }

        }

        #endregion

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Fills the first three columns of the row at writeAddr in the active connection's
                // send buffer; no other column of that row is written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 13;
                // Advances the write position modulo 512, so after row 511 the next record goes
                // into row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].is_asso_mode_trig = true;
            }
        }
    }


}

/*
 * Backs the page that keeps a list of GIF files and switches the mixed button mode to association.
 * Commands arrive as strings through PageCmd_Execute. The list commands edit AssociateList by
 * adding, deleting or moving entries. OPEN calls PageThreadInit once and sets mre, and CLOSE
 * resets mre. When a connection is selected, PageThread_Proc writes a 3-byte mode record into that
 * connection's 512-row send ring and flags the connection.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using RenraDex.Keyboard.Mix64;
using Microsoft.Win32;
using System.IO;

namespace RenraDex.Keyboard.Mix64
{
    public class MB_AssociateViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance. Assigning Instance replaces it, and assigning
        /// null makes the next read build a fresh view model.
        /// </summary>
        static MB_AssociateViewModel _instance;
        /// <summary>
        /// Incremented on every ListSelectIndex assignment and on every OPEN command.
        /// </summary>
        uint sourceChangCount = 0;

        public static MB_AssociateViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_AssociateViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// Entries keep the order shown in the list. ADD appends, MOVE_UP and MOVE_DOWN swap
        /// neighbours, and DELETE removes the selected entry.
        /// </summary>
        ObservableCollection<MixButtomAssociate> _associateList = new ObservableCollection<MixButtomAssociate>();
        public ObservableCollection<MixButtomAssociate> AssociateList
        {
            get { return _associateList; }
            set
            {
                _associateList = value;
                NotifyPropertyChanged("AssociateList");
            }
        }
        /// <summary>
        /// One dialog is kept for the view model's lifetime, so each ADD reopens the same instance.
        /// InitialDirectory is set back to the desktop before every showing.
        /// </summary>
        OpenFileDialog fileDialog = new OpenFileDialog();

        /// <summary>
        /// -1 means nothing is selected. DELETE, MOVE_UP and MOVE_DOWN all test the index before
        /// touching the list.
        /// </summary>
        int _listSelectIndex = -1;
        public int ListSelectIndex
        {
            get { return _listSelectIndex; }
            set
            {
                sourceChangCount++;
                _listSelectIndex = value;
                NotifyPropertyChanged("ListSelectIndex");

            }
        }

        Visibility _selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set
            {
                _selectorVisible = value;
                NotifyPropertyChanged("SelectorVisible");
            }
        }

        RelayCommand _sourceChanged;

        public RelayCommand SourceChanged
        {
            get { return _sourceChanged; }
            set { _sourceChanged = value; }
        }

        public void SourceChanged_Execute(object parameter)
        {

        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            DoDisable();
            CurPage = null;
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Goes through PageCmd so that loading takes the same OPEN path as a command sent from
            // the view.
            PageCmd.Execute(MB_AssociatePageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" and "OPEN" both match. A name that is not a member
            // makes Enum.Parse throw, and a non-string parameter fails the cast before parsing.
            MB_AssociatePageCmd IDStr = (MB_AssociatePageCmd)Enum.Parse(typeof(MB_AssociatePageCmd), (string)parameter, true);
            switch (IDStr)
            {
                case MB_AssociatePageCmd.OPEN:
                    {
                        sourceChangCount++;
                        // PageThreadInit runs only while tPage is still null, so only the first
                        // OPEN creates it. Later opens just set mre again.
                        if (tPage == null)
                        {
                            PageThreadInit((int)FPSType.MB);
                        }
                        mre.Set();
                        NavigationViewModel.Instance.MB_Mode = (byte)MB_MODE_CMD.ASSOCIATE;
                        newTaskID++;                        
                        IsEnabled = true;
                        DoEnable();
                    }
                    break;
                case MB_AssociatePageCmd.ADD:
                    {
                        fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        fileDialog.Filter = "表情文件(*.gif)|*.gif|All Files(*.*)|*.*";
                        // ShowDialog returns a nullable bool, so a cancelled or closed dialog
                        // (false or null) adds nothing.
                        if (fileDialog.ShowDialog() == true)
                        {
                            string name = Path.GetFileNameWithoutExtension(fileDialog.SafeFileName);
                            // Count + 1 gives a 1-based number, so with two entries already listed
                            // the new one gets 3. The name drops folder and extension, while
                            // FileName keeps the full path.
                            AssociateList.Add(new MixButtomAssociate(AssociateList.Count + 1, fileDialog.FileName, name, 0));

                        }

                    }
                    break;
                case MB_AssociatePageCmd.APPLAY:
                    {
                        NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1, false, null);
                    }
                    break;
                case MB_AssociatePageCmd.DELETE:
                    {
                        if (AssociateList.Count > 0 && ListSelectIndex >= 0)
                        {
                            AssociateList.RemoveAt(ListSelectIndex);
                        }
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_UP:
                    {
                        // Index 0 is already at the top, so only indices from 1 up move. With
                        // three entries, index 2 becomes index 1.
                        if (AssociateList.Count > 0 && ListSelectIndex > 0)
                        {
                            AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);
                        }
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_DOWN:
                    {
                        // The last entry cannot go lower. With three entries only indices 0 and 1
                        // pass, and Move(1, 2) swaps the last two.
                        if (AssociateList.Count > 0 && ListSelectIndex >= 0 && ListSelectIndex < AssociateList.Count - 1)
                        {
                            AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);
                        }
                    }
                    break;
                case MB_AssociatePageCmd.CLOSE:
                    // Counterpart of mre.Set in OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MB_AssociatePageCmd.CLEAR:
                    break;
                case MB_AssociatePageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    DoEnable();
                    break;
                case MB_AssociatePageCmd.SELECTOR_OPEN:
                case MB_AssociatePageCmd.SELECTOR_RETURN:
                case MB_AssociatePageCmd.SUB_CLOSE:
                    break;
            }
        }

        void DoEnable()
        {

        }

        void DoDisable()
        {

        }

        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each record is one row of sendBuf.data, chosen by writeAddr. The association
                // record fills only bytes 0 to 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;   //长度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;   //类型
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)MB_MODE_CMD.ASSOCIATE;     //状态模式

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The ring has 512 rows, so after row 511 writeAddr becomes 512 and wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Set only after the record is queued, and only on the connection at conn_index.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].is_asso_mode_trig = true;
            }
        }
    }
}

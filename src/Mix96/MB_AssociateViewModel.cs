/*
 * Backs the MB associate page, a user-edited list of MixButtomAssociate entries built from files
 * picked in a file dialog. Loaded issues OPEN, which starts the base page thread once, sets mre,
 * switches NavigationViewModel into associate mode and bumps newTaskID. The other commands add,
 * delete or reorder entries by ListSelectIndex, or hand the list off through MemToBinFile.
 * PageThread_Proc queues one report on the active connection and flags it as associate-mode
 * triggered.
 */
using RenraDex.Keyboard.Mix96;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.IO;
using Microsoft.Win32;

namespace RenraDex.Keyboard.Mix96
{
    public class MB_AssociateViewModel : Helpers.ViewModelBase
    {
        ObservableCollection<MixButtomAssociate> associateList = new ObservableCollection<MixButtomAssociate>();
        OpenFileDialog myOpenFileDialog1 = new OpenFileDialog();

        private static MB_AssociateViewModel instance = null;
        public static MB_AssociateViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MB_AssociateViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Incremented by every ListSelectIndex set and by every OPEN.
        /// </summary>
        uint SelectedIndexChangedCnt = 0;

        public ObservableCollection<MixButtomAssociate> AssociateList
        {
            get { return associateList; }
            set
            {
                associateList = value;
                OnPropertyChanged("AssociateList");
            }
        }
        /// <summary>
        /// -1 means no selection. DELETE, MOVE_UP and MOVE_DOWN all check for it before touching
        /// the list.
        /// </summary>
        int listSelectIndex = -1;
        public int ListSelectIndex
        {
            get { return listSelectIndex; }
            set
            {
                SelectedIndexChangedCnt++;
                listSelectIndex = value;
                OnPropertyChanged("ListSelectIndex");
            }
        }

        Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set
            {
                selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }

        Helpers.RelayCommand sourceChanged;
        public Helpers.RelayCommand SourceChanged
        {
            get { return sourceChanged; }
            set { sourceChanged = value; }
        }

        public void SourceChanged_Execute(object parameter)
        {
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            PageThread_Exit();
            CurPage = null;
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
            return;
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; a name not in MB_AssociatePageCmd throws ArgumentException.
            MB_AssociatePageCmd cmd = (MB_AssociatePageCmd)Enum.Parse(typeof(MB_AssociatePageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_AssociatePageCmd.OPEN:


                    SelectedIndexChangedCnt++;
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ASSOCIATE;


                    ++newTaskID;

                    IsEnabled = true;

                    RunPageThread();
                    break;
                case MB_AssociatePageCmd.ADD:
                    // The dialog object is a field, so settings and the last chosen file carry
                    // over between ADD commands; each ADD resets the start folder to the desktop.
                    myOpenFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                    myOpenFileDialog1.Filter = "文本文件(*.TXT) | *.txt|所有文件(*.*)|*.*";
                    if (myOpenFileDialog1.ShowDialog() == true)
                    {
                        // SafeFileName has no folder, and the extension is then dropped, e.g.
                        // "tool.exe" becomes "tool". The full path goes in through FileName.
                        string exe = Path.GetFileNameWithoutExtension(myOpenFileDialog1.SafeFileName);
                        // The first argument is the 1-based position at the time of adding, e.g. a
                        // third entry gets 3. DELETE and the moves later shift entries without
                        // changing this number.
                        this.AssociateList.Add(new MixButtomAssociate(AssociateList.Count + 1, myOpenFileDialog1.FileName, exe, 0));
                    }
                    break;
                case MB_AssociatePageCmd.APPLAY:
                    // Hands the list off through NavigationViewModel.MemToBinFile for the
                    // MB_ASSOCIATE_M1 slot.
                    NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1, false, null);
                    break;
                case MB_AssociatePageCmd.DELETE:
                    if ((AssociateList.Count > 0) && ListSelectIndex >= 0)
                        AssociateList.RemoveAt(ListSelectIndex);
                    break;
                case MB_AssociatePageCmd.MOVE_UP:
                    // Requiring index > 0 keeps the first entry in place. Index 2 moves to 1, and
                    // ListSelectIndex is not updated here.
                    if ((AssociateList.Count > 0) && ListSelectIndex > 0)
                        AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);
                    break;
                case MB_AssociatePageCmd.MOVE_DOWN:
                    // Requiring index < Count - 1 keeps the last entry in place; with 3 entries,
                    // index 1 moves to 2 but index 2 is refused.
                    if ((AssociateList.Count > 0) && ListSelectIndex >= 0 && ListSelectIndex < AssociateList.Count - 1)
                        AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);
                    break;
                case MB_AssociatePageCmd.CLOSE:
                    // Resetting mre parks the page thread without ending it, and a later OPEN sets
                    // it again.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MB_AssociatePageCmd.SELECTOR_OPEN:
                    break;
                case MB_AssociatePageCmd.SELECTOR_RETURN:
                    break;
                case MB_AssociatePageCmd.SUB_CLOSE:
                    break;
                case MB_AssociatePageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    RunPageThread();
                    break;
                case MB_AssociatePageCmd.CLEAR:
                    break;
                default:
                    break;
            }
        }

        private void RunPageThread()
        {
            ;
        }
        private void PageThread_Exit()
        {
            ;
        }

        /// <summary>
        /// Queues report 0x08, 0x05, 0x0d into the send ring at writeAddr and wraps writeAddr
        /// modulo 512. It then sets is_asso_mode_trig on that same connection entry; nothing
        /// happens while conn_index is -1.
        /// </summary>
        public override void PageThread_Proc()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x05;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0d;      
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].is_asso_mode_trig = true;
            }
        }
    }
}

/*
 * Backs a page that keeps an ordered list of user-picked files and drives it through string
 * commands. LoadedCmd_Execute routes into PageCmd_Execute with "OPEN". That command starts the
 * page thread once, signals mre, sets NavigationViewModel's MB_Mode and enables the page, while
 * "CLOSE" resets mre and disables it. ADD, DELETE, MOVE_UP and MOVE_DOWN edit AssociateList in
 * place at ListSelectIndex, and APPLAY hands over to NavigationViewModel.MemToBinFile.
 * PageThread_Proc queues a three-byte report into the active connection's send ring and then flags
 * that connection with is_asso_mode_trig.
 */
using System;
using RenraDex.Helpers;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.Windows;

namespace RenraDex.Keyboard.M96F
{
    public class MB_AssociateViewModel : ViewModelBase
    {
        private static MB_AssociateViewModel _instance;
        /// <summary>
        /// Created on the first read and shared by every later caller; the setter can swap in a
        /// different instance.
        /// </summary>
        public static MB_AssociateViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MB_AssociateViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        private ObservableCollection<MixButtomAssociate> _AssociateList = new ObservableCollection<MixButtomAssociate>();

        /// <summary>
        /// One dialog object is kept for the page's lifetime and reconfigured on each ADD.
        /// </summary>
        private OpenFileDialog OpenFile = new OpenFileDialog();

        /// <summary>
        /// Replacing the whole collection raises a change notice. Add, RemoveAt and Move on the
        /// existing collection rely on ObservableCollection's own change events instead.
        /// </summary>
        public ObservableCollection<MixButtomAssociate> AssociateList
        {
            get
            {
                return _AssociateList;
            }
            set
            {
                _AssociateList = value;
                NotifyPropertyChanged("AssociateList");
            }
        }
        
        /// <summary>
        /// -1 means no row is selected; DELETE, MOVE_UP and MOVE_DOWN each test it before touching
        /// the list.
        /// </summary>
        private int _ListSelectIndex = -1;

        private uint mytest;

        public int ListSelectIndex
        {
            get
            {
                return _ListSelectIndex;
            }
            set
            {
                mytest++;
                _ListSelectIndex = value;
                NotifyPropertyChanged("ListSelectIndex");
            }
        }

        private System.Windows.Visibility _SelectorVisible = System.Windows.Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get
            {
                return _SelectorVisible;
            }
            set
            {
                _SelectorVisible = value;
                NotifyPropertyChanged("SelectorVisible");
            }
        }
        private RelayCommand _SourceChanged;
        public RelayCommand SourceChanged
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

        /// <summary>
        /// Runs new_associate_task before CurPage is cleared.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            new_associate_task();
            CurPage = null;
        }

        /// <summary>
        /// Goes through the PageCmd command rather than calling PageCmd_Execute directly, so
        /// loading and an explicit "OPEN" take the same path.
        /// </summary>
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
            // Parsing ignores case, so "open" and "OPEN" both match. A name outside
            // MB_AssociatePageCmd makes Enum.Parse throw, and a non-string parameter fails the
            // cast.
            switch((MB_AssociatePageCmd)Enum.Parse(typeof(MB_AssociatePageCmd), (string)parameter,true))
            {
                case MB_AssociatePageCmd.OPEN:
                    {
                        mytest++;
                        // The page thread is built only on the first OPEN; later OPENs reuse it
                        // and just signal mre again.
                        if (tPage == null)
                        {
                            PageThreadInit(30);
                        }
                        mre.Set();

                        // The mode is stored on the shared NavigationViewModel, so other pages see
                        // this page as the active one.
                        NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ASSOCIATE;
                        newTaskID++;
                        IsEnabled = true;
                        CloseSelector();
                    }
                    break;
                case MB_AssociatePageCmd.ADD:
                    {
                        OpenFile.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                        OpenFile.Filter = "所有文件(*.*)|*.*";
                        if (OpenFile.ShowDialog() == true)
                        {
                            string tmpstr = System.IO.Path.GetFileNameWithoutExtension(OpenFile.SafeFileName);
                            // Each entry gets Count + 1 at the moment it is added, plus the full
                            // path and the file name without extension. For example, picking
                            // "C:\a\b.txt" with two entries present gives number 3 and name "b".
                            // DELETE and the moves do not renumber entries.
                            AssociateList.Add(new MixButtomAssociate(AssociateList.Count + 1, OpenFile.FileName, tmpstr, 0));
                        }
                    }
                    break;
                case MB_AssociatePageCmd.APPLAY:
                    NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1, false, null);
                    break;
                case MB_AssociatePageCmd.DELETE:
                    {
                        // Example: with 3 entries and ListSelectIndex 1, the second entry is
                        // removed.
                        if (AssociateList.Count > 0 && ListSelectIndex >= 0)
                        {
                            AssociateList.RemoveAt(ListSelectIndex);
                        }
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_UP:
                    {
                        // Index 0 is already the top row, so it is left in place.
                        if ((AssociateList.Count > 0) && (ListSelectIndex > 0))
                        {
                            AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);
                        }
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_DOWN:
                    {
                        // The last row cannot move down: with 4 entries, index 3 fails the check
                        // against Count - 1 = 3.
                        if ((AssociateList.Count > 0) && (ListSelectIndex >= 0) && (ListSelectIndex < (AssociateList.Count - 1)))
                        {
                            AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);
                        }
                    }
                    break;
                case MB_AssociatePageCmd.CLOSE:
                    // Undoes the Set done by OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MB_AssociatePageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    CloseSelector();
                    break;
            }
        }

        void CloseSelector()
        {

        }
        void new_associate_task()
        {

        }
        public override void PageThread_Proc()
        {

            // conn_index -1 means no active connection, so nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // sendBuf.data is addressed as [slot, byte]; bytes 0 to 2 of the slot at writeAddr
                // get fixed values.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)13;
                // Steps to the next slot and wraps at 512, so a write after slot 511 lands in slot
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Set on the same connection entry right after the report has been queued.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].is_asso_mode_trig = true;
            }
        }

    }
}

/*
 * Keeps an ordered list of .bin file entries for the associate page. While the page is open, the
 * base class's page thread can queue a fixed three-byte record into the active connection's send
 * ring. PageCmd_Execute dispatches named commands. OPEN starts the page thread once, sets the
 * shared MB_Mode and enables the page; ADD, DELETE and the two MOVE commands edit AssociateList in
 * place; CLOSE only resets mre and disables the page. The connection list, the active index and
 * the mode all live in NavigationViewModel.Instance.
 */
using Helpers;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace RenraDex.Keyboard.MC65
{
    public class MB_AssociateViewModel : ViewModelBase
    {
        private static MB_AssociateViewModel _instance = null;
        /// <summary>
        /// Built lazily on the first read; the setter can replace or clear it, after which the next
        /// read builds a fresh instance.
        /// </summary>
        public static MB_AssociateViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MB_AssociateViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        private ObservableCollection<MixButtomAssociate> _associateList = new ObservableCollection<MixButtomAssociate>();
        public ObservableCollection<MixButtomAssociate> AssociateList
        {
            get { return _associateList; }
            set { _associateList = value; RaisePropertyChanged(nameof(AssociateList)); }
        }

        private OpenFileDialog openFileDialog = new OpenFileDialog();

        private uint eventUpdCnt = 0;
        /// <summary>
        /// -1 means no row is selected, and DELETE and both MOVE commands do nothing while the
        /// index is negative.
        /// </summary>
        private int _listSelectIndex = -1; 
        public int ListSelectIndex
        {
            get { return _listSelectIndex; }
            set { eventUpdCnt++; _listSelectIndex = value; RaisePropertyChanged(nameof(ListSelectIndex)); }
        }

        private Visibility _selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set { _selectorVisible = value; RaisePropertyChanged(nameof(SelectorVisible)); }
        }

        public RelayCommand SourceChanged { get; set; }
        public void SourceChanged_Execute(object parameter)
        {
            
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            CloseDongleConnHandle();
            CurPage = null;
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs the same OPEN sequence as an explicit OPEN command.
            PageCmd.Execute("OPEN");
        }

        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" matches OPEN. A name outside MB_AssociatePageCmd
            // makes Enum.Parse throw ArgumentException, and a non-string parameter fails the cast.
            MB_AssociatePageCmd type = (MB_AssociatePageCmd)Enum.Parse(typeof(MB_AssociatePageCmd), (string)parameter, true);

            switch (type)
            {
                case MB_AssociatePageCmd.OPEN:
                    
                    eventUpdCnt++;
                    // The page thread is created only once; later OPENs reuse it and only set mre
                    // again.
                    if (tPage == null)
                    {
                        PageThreadInit(30);
                    }
                    mre.Set();

                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ASSOCIATE;
                    newTaskID++;
                    IsEnabled = true;

                    ApplyAssoListFileSetting();
 
                    break;
                case MB_AssociatePageCmd.ADD:
                    openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    openFileDialog.Filter = "bin files (*.bin)|*.bin";
                    if (openFileDialog.ShowDialog() == true)
                    {
                        string tmpAssoName = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.SafeFileName);
                        // The number is Count + 1 at the moment of adding, and DELETE and MOVE do
                        // not renumber. With two entries, picking Macro.bin adds entry 3 with the
                        // full path and the name Macro.
                        AssociateList.Add(new MixButtomAssociate(AssociateList.Count + 1, openFileDialog.FileName, tmpAssoName, 0));
                    }

                    break;
                case MB_AssociatePageCmd.APPLAY:
                     
                    NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1, false, null);

                    break;
                case MB_AssociatePageCmd.DELETE:

                    if (AssociateList.Count > 0 && ListSelectIndex >= 0)
                        AssociateList.RemoveAt(ListSelectIndex);

                    break;
                case MB_AssociatePageCmd.MOVE_UP:

                    // Index 0 is already the top row, so only indices from 1 upward move.
                    if(AssociateList.Count > 0 && ListSelectIndex > 0)
                        AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);

                    break;
                case MB_AssociatePageCmd.MOVE_DOWN:

                    // With three entries, index 1 moves to 2, while index 2 is the last row and
                    // stays put.
                    if (AssociateList.Count > 0 && ListSelectIndex >= 0 && ListSelectIndex < AssociateList.Count - 1) 
                        AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);

                    break;
                case MB_AssociatePageCmd.CLOSE:

                    // CLOSE leaves tPage in place, so a later OPEN finds it non-null and skips
                    // PageThreadInit.
                    mre.Reset();
                    IsEnabled = false; 
                    break;
                case MB_AssociatePageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    ApplyAssoListFileSetting();
                    break;
            }
        }

        private void CloseDongleConnHandle()
        {
       
        }

        private void ApplyAssoListFileSetting()
        {

        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means no active connection, so nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                var conn = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index];

                // Fills the row at writeAddr in the two-dimensional data array, then advances
                // writeAddr modulo 512, so slot 511 wraps to 0.
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 0] = 0x08;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 1] = 0x05;
                conn.hidDev.sendBuf.data[conn.hidDev.sendBuf.writeAddr, 2] = 0x0D;
                conn.hidDev.sendBuf.writeAddr++;
                conn.hidDev.sendBuf.writeAddr %= 512;
                // The flag is set on the connection object itself, after the record has been
                // queued.
                conn.is_asso_mode_trig = true;
            }
        }
    }
}

/*
 * Backs the page that holds a list of wave-file entries and, while the page is open, queues rows
 * for the active keyboard connection. PageCmd_Execute turns each command string into an
 * MB_AssociatePageCmd and edits AssociateList in place at ListSelectIndex, so the view must select
 * a row before DELETE or a move has any effect. OPEN creates the page thread once, sets mre and
 * puts MB_Mode on the shared NavigationViewModel. CLOSE resets mre and clears IsEnabled.
 * PageThread_Proc writes into the send ring of the connection chosen by conn_index.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Net.Sockets;
using RenraDex.Keyboard.SK75;
using System.Windows.Controls;
using System.IO;
using Microsoft.Win32;

namespace RenraDex.Keyboard.SK75
{
    public class MB_AssociateViewModel : ViewModelBase
    {
        private static MB_AssociateViewModel _Instance;
        /// <summary>
        /// Created on first read. The public setter can swap the instance, and after it is set to
        /// null the next read builds a new one.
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
        /// <summary>
        /// ADD, DELETE and the moves edit this collection in place, so each change raises
        /// collection notifications. Assigning a whole new collection goes through the setter and
        /// raises AssociateList instead.
        /// </summary>
        private ObservableCollection<MixButtomAssociate> _associateList = new ObservableCollection<MixButtomAssociate>();
        public ObservableCollection<MixButtomAssociate> AssociateList
        {
            get { return _associateList; }
            set
            {
                _associateList = value;
                OnPropertyChanged("AssociateList");
            }
        }
        /// <summary>
        /// One dialog is reused for every ADD, but its folder and filter are set again before each
        /// show.
        /// </summary>
        OpenFileDialog selectFileDialog = new OpenFileDialog();
        private uint cycleCnt = 0;
        /// <summary>
        /// -1 means no row is selected. DELETE and MOVE_DOWN test for &gt;= 0 and MOVE_UP for &gt;
        /// 0, so these commands do nothing until the view sets a row.
        /// </summary>
        private int _listSelectIndex = -1;
        public int ListSelectIndex
        {
            get { return _listSelectIndex; }
            set
            {
                cycleCnt++;
                _listSelectIndex = value;
                OnPropertyChanged("ListSelectIndex");
            }
        }

        private Visibility _selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return _selectorVisible; }
            set
            {
                _selectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }
        private RelayCommand sourceChanged;
        /// <summary>
        /// Has no change notification, so a binding only sees the command if it is assigned before
        /// the view binds.
        /// </summary>
        public RelayCommand SourceChanged
        {
            get { return sourceChanged; }
            set { sourceChanged = value; }
        }
        public void SourceChanged_Execute(object parameter)
        {
            
        }
        /// <summary>
        /// Unloading clears CurPage but sends no CLOSE, so mre and IsEnabled stay as OPEN left them
        /// until a CLOSE command arrives.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            StopWaveOut();
            CurPage = null;
        }

        /// <summary>
        /// Sends the open constant through PageCmd, so page load goes through the same Enum.Parse
        /// and switch as button commands.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(StrConvertEnum.MB_ASSOCIATE_OPEN);
        }

        /// <summary>
        /// Always true, so the commands stay enabled whatever the list state; each case guards
        /// itself.
        /// </summary>
        public override bool PageCmd_CanExecute(object parameter)
        {
            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A non-string parameter fails the cast with
            // InvalidCastException, and a name that is not an MB_AssociatePageCmd member makes
            // Enum.Parse throw.
            MB_AssociatePageCmd cmd = (MB_AssociatePageCmd)Enum.Parse(typeof(MB_AssociatePageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MB_AssociatePageCmd.OPEN:
                    cycleCnt++;
                    // The thread is created only while tPage is null, so later OPENs reuse it. The
                    // mre.Set here is undone by mre.Reset in CLOSE.
                    if (tPage == null) { PageThreadInit(30); }
                    mre.Set();
                    // 0x0d is the same value PageThread_Proc writes into byte 2 of every row.
                    NavigationViewModel.Instance.MB_Mode = 0x0d;
                    newTaskID++;
                    IsEnabled = true;
                    ReadPageData();
                    break;
                case MB_AssociatePageCmd.ADD:
                    selectFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    selectFileDialog.Filter = "Wave File(*.wav)|*.wav";

                    if (selectFileDialog.ShowDialog() == true)
                    {
                        // SafeFileName has no folder, and the extension is stripped for the
                        // display name, so song.wav gives song. The full path is passed separately
                        // as FileName.
                        var file_name = Path.GetFileNameWithoutExtension(selectFileDialog.SafeFileName);
                        // A new entry is numbered one past the current count, so with two entries
                        // the added one gets 3.
                        var list_count = AssociateList.Count;
                        AssociateList.Add(new MixButtomAssociate(list_count + 1, selectFileDialog.FileName , file_name , 0));
                    }
                    break;
                case MB_AssociatePageCmd.APPLAY:
                    NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1, false, null);
                    break;
                case MB_AssociatePageCmd.DELETE:
                    // The guard stops an empty list or an unselected row; otherwise the index is
                    // used as the view set it.
                    if (AssociateList.Count > 0 && ListSelectIndex >= 0)
                    {
                        AssociateList.RemoveAt(ListSelectIndex);
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_UP:
                    // Row 0 is already at the top, so only a selection of 1 or more moves. For
                    // example, index 2 moves to 1, and the row that was at 1 drops to 2.
                    if (AssociateList.Count > 0 && ListSelectIndex > 0)
                    {
                        AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_DOWN:
                    // The last row cannot move down. With three entries, index 1 moves to 2, while
                    // index 2 fails the Count - 1 test and nothing happens.
                    if (AssociateList.Count > 0 && ListSelectIndex >= 0 && ListSelectIndex < AssociateList.Count - 1)
                    {
                        AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);
                    }
                    break;
                case MB_AssociatePageCmd.CLOSE:
                    // AssociateList and the selection are kept, so they are still there at the
                    // next OPEN.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MB_AssociatePageCmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    ReadPageData();
                    break;
            }
        }
        private void ReadPageData()
        {

        }

        void StopWaveOut()
        {
        }
        public override void PageThread_Proc()
        {
            // A conn_index of -1 means there is no connection, and then nothing is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each row of sendBuf.data is one report. Bytes 0 to 2 all go into the row at
                // writeAddr, and writeAddr is advanced only after that.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0d;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // writeAddr wraps at 512, so the rows form a ring: 511 becomes 512, then 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // The connection entry gets this flag each time a row is queued.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].is_asso_mode_trig = true;
            }
        }
    }
}

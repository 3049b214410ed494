/*
 * Keeps a list of mp3 or wav files picked by the user and queues a fixed three-byte row for the
 * connected device. Commands arrive as strings through PageCmd_Execute. OPEN creates the page
 * thread once, sets the shared MB_Mode to associate and enables the page. ADD, DELETE, MOVE_UP and
 * MOVE_DOWN edit AssociateList at ListSelectIndex, APPLAY passes the stored data to
 * NavigationViewModel.MemToBinFile, and CLOSE resets mre and disables the page. PageThread_Proc
 * writes one row into the active connection's 512-row send ring and then sets that connection's
 * is_asso_mode_trig flag.
 */
namespace RenraDex.Keyboard.MOON65
{
    using RenraDex.Helpers;
    using Microsoft.Win32;
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Windows;

    public class MB_AssociateViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first get.
        /// </summary>
        private static MB_AssociateViewModel _instance;
        /// <summary>
        /// One dialog object serves every ADD, so its InitialDirectory and Filter are set again
        /// before each ShowDialog.
        /// </summary>
        private OpenFileDialog fileselecter = new OpenFileDialog();
        private RelayCommand _sourceChanged;
        private ObservableCollection<MixButtomAssociate> _associateList = new ObservableCollection<MixButtomAssociate>();
        /// <summary>
        /// -1 means nothing is selected; DELETE and both moves treat any negative value as no
        /// selection.
        /// </summary>
        private int _listSelectIndex = -1;
        private Visibility _selectorVisible = Visibility.Hidden;
        private uint ch;

        /// <summary>
        /// The first get creates the shared instance and later gets return that same object. The
        /// setter replaces it, and assigning null makes the next get create a new one.
        /// </summary>
        public static MB_AssociateViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MB_AssociateViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// The setter raises the change notice so bindings follow a replaced collection; adds,
        /// removals and moves inside the current collection notify through ObservableCollection
        /// itself.
        /// </summary>
        public ObservableCollection<MixButtomAssociate> AssociateList
        {
            get => _associateList;
            set
            {
                _associateList = value;
                this.RaisePropertyChanged("AssociateList");
            }
        }

        /// <summary>
        /// The change notice is raised on every set, even when the value is unchanged.
        /// </summary>
        public int ListSelectIndex
        {
            get => _listSelectIndex;
            set
            {
                ch++;
                _listSelectIndex = value;
                this.RaisePropertyChanged("ListSelectIndex");
            }
        }

        public Visibility SelectorVisible
        {
            get => _selectorVisible;
            set
            {
                _selectorVisible = value;
                this.RaisePropertyChanged("SelectorVisible");
            }
        }

        public RelayCommand SourceChanged
        {
            get => _sourceChanged;
            set => _sourceChanged = value;
        }

        public void SourceChanged_Execute(object parameter)
        {
        }

        /// <summary>
        /// On unload the view is cleared and CurPage dropped; mre is left as it is, since only
        /// CLOSE resets it.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            ClearView();
            CurPage = null;
        }

        /// <summary>
        /// Loading goes through the same command path as a bound OPEN, so GlobalValue.PAGE_CMD_OPEN
        /// must parse as mb_asso_page_cmd.OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute(GlobalValue.PAGE_CMD_OPEN);
        }

        public override bool PageCmd_CanExecute(object parameter) => true;

        /// <summary>
        /// The parameter must be a string naming an mb_asso_page_cmd member, matched ignoring case.
        /// A non-string throws InvalidCastException, null throws ArgumentNullException, and an
        /// unknown name makes Enum.Parse throw ArgumentException.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((mb_asso_page_cmd)Enum.Parse(typeof(mb_asso_page_cmd), (string)parameter, true))
            {
                case mb_asso_page_cmd.OPEN:
                    ch++;
                    // Only the first OPEN creates the thread; later OPENs reuse it and set mre
                    // again.
                    if (tPage == null)
                        PageThreadInit(30);
                    mre.Set();
                    // MB_Mode lives on NavigationViewModel, so opening this page replaces the mode
                    // another page set.
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ASSOCIATE;
                    ++newTaskID;
                    IsEnabled = true;
                    UpdateView();
                    break;
                case mb_asso_page_cmd.ADD:
                    // The dialog starts in the user's desktop folder and offers mp3 as the first
                    // filter choice and wav as the second.
                    fileselecter.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    fileselecter.Filter = "Mp3 files (*.mp3)|*.mp3|Wav files (*.wav)|*.wav";
                    // ShowDialog returns false or null when the user cancels, and nothing is added
                    // in that case.
                    if (fileselecter.ShowDialog() != true)
                        break;
                    // SafeFileName has no folder part, so for song.mp3 the display name is song;
                    // the full path is passed separately as FileName.
                    var name = Path.GetFileNameWithoutExtension(fileselecter.SafeFileName);
                    // The first argument is Count + 1, so with two entries listed the new one gets
                    // 3. The number is fixed when the entry is added, and DELETE and the moves do
                    // not renumber it.
                    AssociateList.Add(new MixButtomAssociate(AssociateList.Count + 1, fileselecter.FileName, name, 0));
                    break;
                case mb_asso_page_cmd.APPLAY:
                    NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1, false, null);
                    break;
                case mb_asso_page_cmd.DELETE:
                    // Removal needs a non-empty list and a selection.
                    if (AssociateList.Count <= 0 || ListSelectIndex < 0)
                        break;
                    AssociateList.RemoveAt(ListSelectIndex);
                    break;
                case mb_asso_page_cmd.MOVE_UP:
                    // Index 0 is already at the top, so only indexes from 1 up can move; with
                    // index 2 selected, that item trades places with the one at 1.
                    if (AssociateList.Count <= 0 || ListSelectIndex <= 0)
                        break;
                    AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);
                    break;
                case mb_asso_page_cmd.MOVE_DOWN:
                    // The last index cannot move down: with Count 3 only indexes 0 and 1 pass, and
                    // index 1 moves to 2.
                    if (AssociateList.Count <= 0 || ListSelectIndex < 0 || ListSelectIndex >= AssociateList.Count - 1)
                        break;
                    AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);
                    break;
                case mb_asso_page_cmd.CLOSE:
                    // Undoes OPEN by resetting mre and disabling the page. The thread object
                    // stays, so the next OPEN reuses it.
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case mb_asso_page_cmd.SUB_CLOSE_OVER:
                    CurPage = null;
                    UpdateView();
                    break;
            }
        }

        private void UpdateView()
        {
        }

        private void ClearView()
        {
        }

        public override void PageThread_Proc()
        {
            // A conn_index of -1 means there is no active connection, so nothing is queued and
            // writeAddr stays put.
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            // Only columns 0 to 2 of the row at writeAddr are written here.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 13;
            // Advances the write position by one row and wraps 511 back to 0, so data is used as a
            // ring of 512 rows.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr + 1) % 512;
            // The connection is flagged after its row has been queued.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].is_asso_mode_trig = true;
        }
    }
}

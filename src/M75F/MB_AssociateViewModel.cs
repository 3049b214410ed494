/*
 * Keeps an ordered list of executables chosen through a file dialog and queues a fixed record for
 * the active device connection. One shared instance, created on first use, is reached through
 * Instance. PageCmd_Execute takes command names as strings. OPEN prepares the page thread and sets
 * the mode. ADD, DELETE, MOVE_UP and MOVE_DOWN edit AssociateList around ListSelectIndex. APPLAY
 * calls NavigationViewModel.MemToBinFile with MB_ASSOCIATE_M1, and CLOSE resets mre and disables
 * the page. PageThread_Proc writes the record into the connection's 512-row send buffer and raises
 * that connection's is_asso_mode_trig flag.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using RenraDex.Helpers;
using Microsoft.Win32;

namespace RenraDex.Keyboard.M75F {
    public class MB_AssociateViewModel : ViewModelBase {
        /// <summary>
        /// Built by the Instance getter on first read. If the setter stores null, the next read
        /// builds a fresh instance.
        /// </summary>
        private static MB_AssociateViewModel _instance;
        public static MB_AssociateViewModel Instance {
            get {
                if (_instance == null)
                    _instance = new MB_AssociateViewModel();
                return _instance;
            }
            set {
                _instance = value;
            }
        }
        /// <summary>
        /// ADD, DELETE and the moves change this collection in place, so bindings get item-level
        /// change notices. Replacing the whole collection raises AssociateList instead.
        /// </summary>
        private ObservableCollection<MixButtomAssociate> _associateList = new ObservableCollection<MixButtomAssociate>();
        public ObservableCollection<MixButtomAssociate> AssociateList {
            get {
                return _associateList;
            }
            set {
                _associateList = value;
                OnPropertyChanged("AssociateList");
            }
        }
        /// <summary>
        /// A single dialog is reused for every ADD, and ADD sets its start folder and filter again
        /// before each ShowDialog.
        /// </summary>
        OpenFileDialog open_dialog = new OpenFileDialog();
        uint update_id = 0;
        /// <summary>
        /// -1 means no selection, and DELETE and the moves check for it before touching
        /// AssociateList. Every set also increments update_id, as OPEN does.
        /// </summary>
        private int _ListSelectIndex = -1;
        public int ListSelectIndex {
            get {
                return _ListSelectIndex;
            }
            set {
                update_id++;
                _ListSelectIndex = value;
                OnPropertyChanged("ListSelectIndex");
            }
        }
        private Visibility _SelectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible {
            get {
                return _SelectorVisible;
            }
            set {
                _SelectorVisible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }
        private RelayCommand _SourceChanged;
        public RelayCommand SourceChanged {
            get {
                return _SourceChanged;
            }
            set {
                _SourceChanged = value;
            }
        }
        public void SourceChanged_Execute(object parameter) {
        }

        public MB_AssociateViewModel() {
        }

        public override void UnloadedCmd_Execute(object parameter) {
            dropAllEvents();
            CurPage = null;
        }

        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute(MB_AssociatePageCmd.OPEN.ToString());
        }

        public override bool PageCmd_CanExecute(object parameter) {
            return true;
        }

        public override void PageCmd_Execute(object parameter) {
            // Matching ignores case, so "open" and "OPEN" both select OPEN. A name with no enum
            // member makes Enum.Parse throw, and a non-string parameter fails the cast.
            MB_AssociatePageCmd actionParam = (MB_AssociatePageCmd)Enum.Parse(typeof(MB_AssociatePageCmd), (string)parameter, true);
            switch (actionParam) {
                case MB_AssociatePageCmd.OPEN:
                    update_id++;
                    // The page thread is built only on the first OPEN, and later OPENs reuse it
                    // and set mre again. IsEnabled is switched on last, after the mode and
                    // newTaskID change.
                    if (tPage == null) PageThreadInit(30);
                    mre.Set();
                    NavigationViewModel.Instance.MB_Mode = (int)MB_MODE_CMD.ASSOCIATE;
                    newTaskID++;
                    IsEnabled = true;

                    refreshCurrent();
                    break;
                case MB_AssociatePageCmd.ADD:
                    open_dialog.InitialDirectory= Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    open_dialog.Filter = "exe|*.exe";
                    if (open_dialog.ShowDialog() == true) {
                        // SafeFileName carries only the file name, so picking tool.exe gives the
                        // label tool, while FileName keeps the full path.
                        String name = Path.GetFileNameWithoutExtension(open_dialog.SafeFileName);
                        // The id works out to Count + 1: with two entries the new one gets 3.
                        // DELETE and the moves do not renumber existing ids.
                        AssociateList.Add(new MixButtomAssociate(AssociateList.Count - 1 + 1 + 1, open_dialog.FileName, name, 0));
                    }
                    break;
                case MB_AssociatePageCmd.APPLAY:
                    NavigationViewModel.Instance.MemToBinFile(NavigationViewModel.MEM_NUM.MB_ASSOCIATE_M1, false, null);
                    break;
                case MB_AssociatePageCmd.DELETE:
                    if (AssociateList.Count > 0 && ListSelectIndex >= 0) {
                        AssociateList.RemoveAt(ListSelectIndex);
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_UP:
                    // Index 0 is excluded, so the top entry cannot go higher; from index 2 the
                    // entry moves to slot 1. ListSelectIndex is not updated by the move.
                    if (AssociateList.Count > 0 && ListSelectIndex > 0) {
                        AssociateList.Move(ListSelectIndex, ListSelectIndex - 1);
                    }
                    break;
                case MB_AssociatePageCmd.MOVE_DOWN:
                    // With three entries, index 1 moves to 2, and index 2 is rejected because it
                    // is already last.
                    if (AssociateList.Count > 0 && ListSelectIndex >= 0 && ListSelectIndex < AssociateList.Count - 1) {
                        AssociateList.Move(ListSelectIndex, ListSelectIndex + 1);
                    }
                    break;
                case MB_AssociatePageCmd.CLOSE:
                    mre.Reset();
                    IsEnabled = false;
                    break;
                case MB_AssociatePageCmd.SUB_CLOSE_OVER:
                    CurPage = null;

                    refreshCurrent();
                    break;
                default:
                    break;
            }
        }
        private void refreshCurrent() {
        }
        private void dropAllEvents() {
        }
        public override void PageThread_Proc() {
            if (NavigationViewModel.Instance.conn_index != -1) {
                // Fills only the first three columns of the row at writeAddr in the active
                // connection's send buffer; the rest of that row is left as it was.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 5;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 13;
                // The row must be complete before writeAddr advances. The modulo wraps it, so 511
                // becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Set on every call made while a connection is active, right after the record is
                // queued.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].is_asso_mode_trig = true;
            }
        }
    }
}

/*
 * Edits the media or browser function of the physical key currently selected in
 * FullKeyProgViewModel and sends it to the connected device. OPEN clones that key's media setting
 * from NavigationViewModel.fullKeyProg into mediaKey and sets the matching MediaKey_Checked flag.
 * Each button click runs MeidaKeyCmd with a letter, which rewrites mediaKey's index and data. SAVE
 * resets the key's program and modifier data, stores mode MEDIA and a copy of mediaKey in the
 * table, queues a SETPROG record in the device send ring buffer and reloads the key. Closing or
 * unloading deselects the current key, and unloading also clears pressed keys and every flag.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Helpers;

namespace RenraDex.Keyboard.Pro64
{
    public class MediaModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field of the shared instance; it stays null until Instance is first read or
        /// assigned.
        /// </summary>
        private static MediaModeViewModel _instance = null;
        public static MediaModeViewModel Instance
        {
            // The instance is created lazily on first read, and the setter lets another instance
            // replace it.
            get 
            {
                if (_instance == null) _instance = new MediaModeViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// One flag per option button: OPEN maps volume/media values to slots 0-8 and browser
        /// values to slots 9-11, and slots 12-14 are never set here. Writing an element raises no
        /// PropertyChanged, so callers must raise it themselves.
        /// </summary>
        private bool[] _mediaKey_Checked = new bool[15];

        public bool[] MediaKey_Checked 
        {
            get { return _mediaKey_Checked; }
            set { _mediaKey_Checked = value; RaisePropertyChanged("MediaKey_Checked"); }
        }

        public MediaModeViewModel()
        {
            // The command is built in the constructor so the page can bind to MeidaKeyCmd from the
            // start.
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        /// <summary>
        /// Working copy that the buttons edit; only MediaModeSave copies it into the key table.
        /// </summary>
        private MediaKey mediaKey;

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // The selection is cleared only when a current key exists, since curKey can be null.
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            FullKeyProgViewModel.Instance.KeyDownClear();
            // Flags are cleared element by element without a change notification, so the next OPEN
            // starts from all false before it sets one.
            for (int i = 0; i < MediaKey_Checked.Length; i++)
            {
                MediaKey_Checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MediaModePageCmd, matched without regard to
            // case; any other text makes Enum.Parse throw.
            MediaModePageCmd pageCmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case MediaModePageCmd.OPEN:
                    // curPhyRow and curPhyCol select the key, and cloning keeps button edits out
                    // of the table until SAVE.
                    mediaKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // Index 1 is read as a volume/media code and index 2 as a browser code. Data 0
                    // under index 1 sets slot 0, and any other index or unmatched data sets no
                    // flag.
                    if (mediaKey.index == 1)
                    {
                        switch (mediaKey.data)
                        {
                            case 0:
                                MediaKey_Checked[0] = true;
                                break;
                            case VOLUME_CONTROLS.VOLUME_MUTE:
                                MediaKey_Checked[1] = true;
                                break;
                            case VOLUME_CONTROLS.VOLUME_DOWN:
                                MediaKey_Checked[2] = true;
                                break;
                            case VOLUME_CONTROLS.VOLUME_UP:
                                MediaKey_Checked[3] = true;
                                break;
                            case VOLUME_CONTROLS.MEDIA_NEXT:
                                MediaKey_Checked[4] = true;
                                break;
                            case VOLUME_CONTROLS.MEDIA_PREV:
                                MediaKey_Checked[5] = true;
                                break;
                            case VOLUME_CONTROLS.MEDIA_STOP:
                                MediaKey_Checked[6] = true;
                                break;
                            case VOLUME_CONTROLS.MEDIA_PLAY_PAUSE:
                                MediaKey_Checked[7] = true;
                                break;
                            case VOLUME_CONTROLS.MEDIA_SELECT:
                                MediaKey_Checked[8] = true;
                                break;
                            default:
                                break;
                        }
                    }
                    else if (mediaKey.index == 2)
                    {
                        switch (mediaKey.data)
                        {
                            case BROWSER.REFRESH:
                                MediaKey_Checked[9] = true;
                                break;
                            case BROWSER.HOMEPAGE:
                                MediaKey_Checked[10] = true;
                                break;
                            case BROWSER.SEARCH:
                                MediaKey_Checked[11] = true;
                                break;
                            default:
                                break;
                        }
                    }
                    // Raised by hand because the element writes above raise nothing.
                    RaisePropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // The key is saved first and only then deselected.
                    MediaModeSave();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                case MediaModePageCmd.CLOSE:
                    // Closing discards the edits in mediaKey; the table keeps its old setting.
                    IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
            }
        }

        private RelayCommand _meidaKeyCmd;

        public RelayCommand MeidaKeyCmd
        {
            get { return _meidaKeyCmd; }
            set { _meidaKeyCmd = value; }
        }
        public void MeidaKeyCmd_Execute(object parameter)
        {
            mediaKey.is_up_clear = 1;
            string str = parameter.ToString();
            switch (str)
            {
                case "A":
                    mediaKey.index = (byte)CKCodeIndex.VOLUME;
                    mediaKey.data = VOLUME_CONTROLS.NO_EVENT;
                    break;
                case "B":
                    mediaKey.index = (byte)CKCodeIndex.VOLUME;
                    mediaKey.data = VOLUME_CONTROLS.VOLUME_MUTE;
                    mediaKey.is_up_clear = 1;
                    break;
                case "C":
                    mediaKey.index = (byte)CKCodeIndex.VOLUME;
                    mediaKey.data = VOLUME_CONTROLS.VOLUME_DOWN;
                    mediaKey.is_up_clear = 1;
                    break;
                case "D":
                    mediaKey.index = (byte)CKCodeIndex.VOLUME;
                    mediaKey.data = VOLUME_CONTROLS.VOLUME_UP;
                    mediaKey.is_up_clear = 1;
                    break;
                case "E":
                    mediaKey.index = (byte)CKCodeIndex.VOLUME;
                    mediaKey.data = VOLUME_CONTROLS.MEDIA_NEXT;
                    break;
                case "F":
                    mediaKey.index = (byte)CKCodeIndex.VOLUME;
                    mediaKey.data = VOLUME_CONTROLS.MEDIA_PREV;
                    break;
                case "H":
                    mediaKey.index = (byte)CKCodeIndex.VOLUME;
                    mediaKey.data = VOLUME_CONTROLS.MEDIA_STOP;
                    break;
                case "G":
                    mediaKey.index = (byte)CKCodeIndex.VOLUME;
                    mediaKey.data = VOLUME_CONTROLS.MEDIA_PLAY_PAUSE;
                    break;
                case "I":
                    mediaKey.index = (byte)CKCodeIndex.VOLUME;
                    mediaKey.data = VOLUME_CONTROLS.MEDIA_SELECT;
                    break;
                case "J":
                    mediaKey.index = (byte)CKCodeIndex.BROWSER;
                    mediaKey.data = BROWSER.REFRESH;
                    break;
                case "K":
                    mediaKey.index = (byte)CKCodeIndex.BROWSER;
                    mediaKey.data = BROWSER.HOMEPAGE;
                    break;
                case "L":
                    mediaKey.index = (byte)CKCodeIndex.BROWSER;
                    mediaKey.data = BROWSER.SEARCH;
                    break;
            }
        }


        /// <summary>
        /// The only check is conn_index not being -1. The table is updated before the record is
        /// built, so UpdateAllStep runs after the table holds the new setting.
        /// </summary>
        private void MediaModeSave()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The key's program and modifier data are reset before it becomes a media key.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // The table gets its own copy, so later button clicks on the page don't change it.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)KeyMode.MEDIA;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = mediaKey.Clone();                
                // Record layout in the send ring buffer: byte 0 report id, 1 SETPROG, 2 zero, 3
                // row, 4 column, 5 lock and mode, 6 to 8 media index, data and is_up_clear, 18 and
                // 19 the step count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)DevRptID.OTHER_DATA1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)CMD.SETPROG;
                UInt16 step = FullKeyProgViewModel.Instance.UpdateAllStep();
                // The step count is stored low byte first: 0x0123 puts 0x23 in byte 18 and 0x01 in
                // byte 19.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // Lock goes in the high nibble and mode in the low nibble: locked 1 with mode 3
                // gives 0x13.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4 | NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode); // (lock << 4 | mode)
                // The media fields come from mediaKey, the same values as the copy just stored in
                // the table.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = mediaKey.index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = mediaKey.data;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = mediaKey.is_up_clear;
                // writeAddr advances and wraps at 512 only after every byte of the record has been
                // written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // ReloadKey runs last, once the table and the queued record both hold the new
                // setting.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

/*
 * Edits the media function of the currently selected physical key and sends it to the connected
 * device. Open takes a clone of the key's media setting from NavigationViewModel.fullKeyProg into
 * curMediaKey and ticks the matching MediaKey_Checked flag. Each button click runs
 * MeidaKeyCmd_Execute, which sets the index/data pair in that working copy. Save resets the key's
 * other settings, stores the copy with mode 0x02, queues a report in the device's send ring and
 * reloads the key. Close only deselects the key, and unload also clears the highlights and the
 * flags.
 */
using System;

namespace RenraDex.Keyboard.SK68
{
    public class MediaModeViewModel : Helpers.ViewModelBase
    {
        private static MediaModeViewModel _instance = null;
        /// <summary>
        /// Created on first read if nothing has been assigned; the setter can replace it.
        /// </summary>
        public static MediaModeViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MediaModeViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// Working copy being edited; the stored key setting changes only in SaveData.
        /// </summary>
        private MediaKey curMediaKey;

        public MediaModeViewModel()
        {
            // The command bound to every media button; its parameter names the function to select.
            MeidaKeyCmd = new Helpers.RelayCommand(MeidaKeyCmd_Execute);
        }
        /// <summary>
        /// One flag per media button. Open can only set flags 0 to 11, so flags 12 to 14 stay false
        /// here.
        /// </summary>
        private bool[] _MediaKey_Checked = new bool[15] { false, false, 
                                                           false, false, 
                                                           false, false, 
                                                           false, false, 
                                                           false, false, 
                                                           false, false, 
                                                           false, false, 
                                                           false };
        /// <summary>
        /// Writing single elements does not go through this setter, so callers that change elements
        /// must raise the notification themselves, as Open does.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get { return _MediaKey_Checked; }
            set
            {
                _MediaKey_Checked = value;
                OnPropertyChanged(nameof(MediaKey_Checked));
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // curKey can be null if no key was selected, so it is checked before being deselected.
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
            // Flags are cleared in place here because Open only ever sets one flag and never
            // clears the others.
            for (int i = 0; i < MediaKey_Checked.Length; i++)
            {
                MediaKey_Checked[i] = false;
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "Open" selects OPEN; a string naming no member makes
            // Enum.Parse throw.
            MediaModePageCmd cmdParam = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmdParam)
            {
                case MediaModePageCmd.OPEN:
                    // The clone lets button clicks change curMediaKey without touching the stored
                    // key until Save.
                    curMediaKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // For index 1 the data value maps to a flag: 0x00→0, 0x02→1, 0x04→2, 0x01→3,
                    // 0x08→4, 0x10→5, 0x20→6, 0x40→7, 0x80→8. Any other value ticks nothing.
                    if (curMediaKey.index ==1)
                    {
                        if (curMediaKey.data == 0x00)
                            MediaKey_Checked[0] = true;
                        else if (curMediaKey.data == 0x02)
                            MediaKey_Checked[1] = true;
                        else if (curMediaKey.data == 0x04)
                            MediaKey_Checked[2] = true;
                        else if (curMediaKey.data == 0x01)
                            MediaKey_Checked[3] = true;
                        else if (curMediaKey.data == 0x08)
                            MediaKey_Checked[4] = true;
                        else if (curMediaKey.data == 0x10)
                            MediaKey_Checked[5] = true;
                        else if (curMediaKey.data == 0x20)
                            MediaKey_Checked[6] = true;
                        else if (curMediaKey.data == 0x40)
                            MediaKey_Checked[7] = true;
                        else if (curMediaKey.data == 0x80)
                            MediaKey_Checked[8] = true;
                    }
                    else if (curMediaKey.index == 0x02)
                    {
                        // For index 2: 0x02→9, 0x08→10, 0x04→11. Other indexes or values leave
                        // every flag false.
                        if (curMediaKey.data == 0x02)
                            MediaKey_Checked[9] = true;
                        else if (curMediaKey.data == 0x08)
                            MediaKey_Checked[10] = true;
                        else if (curMediaKey.data == 0x04)
                            MediaKey_Checked[11] = true;
                    }
                    // The elements above were set directly, so the array is re-announced to update
                    // the bound check boxes.
                    OnPropertyChanged(nameof(MediaKey_Checked));
                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // SaveData runs before the key is deselected; with no connection it does
                    // nothing, but the key is still deselected.
                    SaveData();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                default:
                    break;
            }
        }

        private Helpers.RelayCommand _MeidaKeyCmd;
        public Helpers.RelayCommand MeidaKeyCmd
        {
            get { return _MeidaKeyCmd; }
            set
            {
                _MeidaKeyCmd = value;
            }
        }
        /// <summary>
        /// Only the working copy changes here, so nothing is stored or sent until Save. The values
        /// match Open's mapping; for example, "MUTE" gives index 1, data 0x02, which Open shows as
        /// flag 1.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            // Set before the switch, so every path leaves is_up_clear at 1, including an unknown
            // parameter, which keeps the previous index and data.
            curMediaKey.is_up_clear = 1;
            switch (parameter.ToString())
            {
                case "NONE":
                    curMediaKey.index = 0x01;
                    curMediaKey.data = 0x00;
                    break;
                case "BALANCE":
                    curMediaKey.index = 0x01;
                    curMediaKey.data = 0x01;
                    curMediaKey.is_up_clear = 1;
                    break;
                case "MUTE":
                    curMediaKey.index = 0x01;
                    curMediaKey.data = 0x02;
                    curMediaKey.is_up_clear = 1;
                    break;
                case "VOL-":
                    curMediaKey.index = 0x01;
                    curMediaKey.data = 0x04;
                    curMediaKey.is_up_clear = 1;
                    break;
                case "VOL+":
                    curMediaKey.index = 0x01;
                    curMediaKey.data = 0x08;
                    break;
                case "PLAY":
                    curMediaKey.index = 0x01;
                    curMediaKey.data = 0x10;
                    break;
                case "STOP":
                    curMediaKey.index = 0x01;
                    curMediaKey.data = 0x20;
                    break;
                case "NEXT":
                    curMediaKey.index = 0x01;
                    curMediaKey.data = 0x40;
                    break;
                case "PREV":
                    curMediaKey.index = 0x01;
                    curMediaKey.data = 0x80;
                    break;
                case "CALC":
                    curMediaKey.index = 0x02;
                    curMediaKey.data = 0x02;
                    break;
                case "MAIL":
                    curMediaKey.index = 0x02;
                    curMediaKey.data = 0x08;
                    break;
                case "EXPLORER":
                    curMediaKey.index = 0x02;
                    curMediaKey.data = 0x04;
                    break;
                default:
                    break;
            }
        }
        void SaveData()
        {
            // Nothing is stored or sent while no device is connected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Both resets run before mode and media are written, so anything they set for
                // those two fields on this key is replaced by the next two lines.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0x02;
                // A clone of the working copy is stored, and the report below reads from
                // curMediaKey.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = curMediaKey.Clone();

                // The report fills the sendBuf row at writeAddr. Bytes 0 and 1 hold the fixed
                // values 0x08 and 0x03; byte 2 is 0; bytes 3 and 4 are row and col; byte 5 packs
                // the lock and mode; bytes 6 to 8 hold the media fields; bytes 18 and 19 hold the
                // value returned by UpdateAllStep.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                // Called after the key's mode and media are stored. The ushort is split low byte
                // first: for example, 0x1234 puts 0x34 in byte 18 and 0x12 in byte 19.
                ushort dpi = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)((dpi & 0x00FF) >> 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)((dpi & 0xFF00) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // locked goes in the high nibble and mode in the low nibble; for example, locked 1
                // with mode 0x02 gives 0x12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4 | NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curMediaKey.index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = curMediaKey.data;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = curMediaKey.is_up_clear;
                // Advancing writeAddr makes the row available to the sender, and the modulo wraps
                // the 512-row ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Reloads the key only after the report has been queued, so the display reflects
                // the stored media setting.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

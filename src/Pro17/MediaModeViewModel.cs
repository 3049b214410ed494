/*
 * Edits the media or app-launch function of the key currently selected in FullKeyProgViewModel and
 * sends it to the device. On open, it clones that key's media setting and marks the matching entry
 * of a flag array that the view reads. Command clicks change only the clone. Saving resets the
 * key's other programming, sets its mode to 2, stores the clone and queues one packet in the
 * device send ring before reloading the key. Flags are cleared on unload rather than on open, so a
 * flag set on one open stays set until the view unloads.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.Pro17
{
    public class MediaModeViewModel : ViewModelBase
    {
        private static MediaModeViewModel _instance = null;
        /// <summary>
        /// Working copy cloned from the selected key on OPEN. MeidaKeyCmd_Execute changes it, and
        /// MediaModeSave stores a further clone, so the stored key is untouched until save.
        /// </summary>
        private MediaKey _mediaKey;

        /// <summary>
        /// Created on first read; the setter can replace the shared instance.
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
        /// One flag per choice in the view. Entries 0-8 match the index 1 media values and entries
        /// 9-11 the index 2 launch values, in the order of the OPEN switch; entries 12-14 are not
        /// set by this class.
        /// </summary>
        private bool[] _mediaKeyChecked = new bool[15];
        public MediaModeViewModel()
        {
            // MeidaKeyCmd receives the choice name as its parameter.
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);

        }
        /// <summary>
        /// The setter replaces the array and notifies. OPEN instead edits elements in place and
        /// raises the notification itself.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get
            {
                return _mediaKeyChecked;
            }
            set
            {
                _mediaKeyChecked = value;
                RaisePropertyChanged(() => MediaKey_Checked);
            }
        }

        /// <summary>
        /// Runs the OPEN branch of PageCmd_Execute each time the view loads.
        /// </summary>
        public override void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute(MediaModePageCmd.OPEN.ToString());
        }
        /// <summary>
        /// Deselects the current key, clears highlights and resets every flag in place without
        /// notifying, so the next OPEN starts from all false.
        /// </summary>
        public override void UnloadedCmd_Execute(Object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
            for (int i = 0; i < _mediaKeyChecked.Length; ++i)
            {
                _mediaKeyChecked[i] = false;
            }
        }
        /// <summary>
        /// parameter must be a string naming a MediaModePageCmd, matched ignoring case. Any other
        /// string makes Enum.Parse throw, and a non-string makes the cast throw.
        /// </summary>
        public override void PageCmd_Execute(Object parameter)
        {
            var cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case (MediaModePageCmd.OPEN):
                    // curPhyRow and curPhyCol select the key in fullKeyProg. Clone keeps edits
                    // made here from reaching the stored key before save.
                    _mediaKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // index 1 selects the MediaKeyState group and index 2 the MediaKeyVKState
                    // group. Any other index, or unmatched data, leaves every flag false; for
                    // example, index 2 with LAUNCH_APP2 sets only flag 10.
                    if (_mediaKey.index == 1)
                    {
                        switch (_mediaKey.data)
                        {
                            case (byte)MediaKeyState.PLAY_STOP:
                                _mediaKeyChecked[0] = true;
                                break;
                            case (byte)MediaKeyState.PAUSE:
                                _mediaKeyChecked[1] = true;
                                break;
                            case (byte)MediaKeyState.NEXT:
                                _mediaKeyChecked[2] = true;
                                break;
                            case (byte)MediaKeyState.PREV:
                                _mediaKeyChecked[3] = true;
                                break;
                            case (byte)MediaKeyState.VOL_ADD:
                                _mediaKeyChecked[4] = true;
                                break;
                            case (byte)MediaKeyState.VOL_SUB:
                                _mediaKeyChecked[5] = true;
                                break;
                            case (byte)MediaKeyState.MEDIA:
                                _mediaKeyChecked[6] = true;
                                break;
                            case (byte)MediaKeyState.EMAIL:
                                _mediaKeyChecked[7] = true;
                                break;
                            case (byte)MediaKeyState.CALC:
                                _mediaKeyChecked[8] = true;
                                break;
                        }
                    }
                    else if (_mediaKey.index == 2)
                    {
                        switch (_mediaKey.data)
                        {
                            case (byte)MediaKeyVKState.LAUNCH_APP1:
                                _mediaKeyChecked[9] = true;
                                break;
                            case (byte)MediaKeyVKState.LAUNCH_APP2:
                                _mediaKeyChecked[10] = true;
                                break;
                            case (byte)MediaKeyVKState.LAUNCH_MAIL:
                                _mediaKeyChecked[11] = true;
                                break;
                        }
                    }
                    // Elements were changed in place, so the notification is raised explicitly for
                    // the view to re-read the flags.
                    RaisePropertyChanged(() => MediaKey_Checked);
                    IsEnabled = true;
                    break;
                // Saves, then deselects the key; IsEnabled is left as it was.
                case (MediaModePageCmd.SAVE):
                    MediaModeSave();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                // Edits to the clone are discarded: nothing is written, the page is disabled and
                // the key is deselected.
                case (MediaModePageCmd.CLOSE):
                    IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }

        }
        public RelayCommand MeidaKeyCmd { get; set; }
        /// <summary>
        /// Maps a choice name to index and data on the working copy. Matching is case-sensitive, an
        /// unknown name leaves index and data as they were, and a null parameter throws at
        /// ToString. is_up_clear is set to 1 on every call before the switch.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            _mediaKey.is_up_clear = 1;
            switch (parameter.ToString())
            {
                case "PlayOrStop":
                    _mediaKey.index = 1;
                    _mediaKey.data = (byte)MediaKeyState.PLAY_STOP;
                    break;
                case "Pause":
                    _mediaKey.index = 1;
                    _mediaKey.data = (byte)MediaKeyState.PAUSE;
                    _mediaKey.is_up_clear = 1;
                    break;
                case "Next":
                    _mediaKey.index = 1;
                    _mediaKey.data = (byte)MediaKeyState.NEXT;
                    _mediaKey.is_up_clear = 1;
                    break;
                case "Prev":
                    _mediaKey.index = 1;
                    _mediaKey.data = (byte)MediaKeyState.PREV;
                    _mediaKey.is_up_clear = 1;
                    break;
                case "VolAdd":
                    _mediaKey.index = 1;
                    _mediaKey.data = (byte)MediaKeyState.VOL_ADD;
                    break;
                case "VolSub":
                    _mediaKey.index = 1;
                    _mediaKey.data = (byte)MediaKeyState.VOL_SUB;
                    break;
                case "Media":
                    _mediaKey.index = 1;
                    _mediaKey.data = (byte)MediaKeyState.MEDIA;
                    break;
                case "Email":
                    _mediaKey.index = 1;
                    _mediaKey.data = (byte)MediaKeyState.EMAIL;
                    break;
                case "Calc":
                    _mediaKey.index = 1;
                    _mediaKey.data = (byte)MediaKeyState.CALC;
                    break;
                case "App1":
                    _mediaKey.index = 2;
                    _mediaKey.data = (byte)MediaKeyVKState.LAUNCH_APP1;
                    break;
                case "App2":
                    _mediaKey.index = 2;
                    _mediaKey.data = (byte)MediaKeyVKState.LAUNCH_APP2;
                    break;
                case "Mail":
                    _mediaKey.index = 2;
                    _mediaKey.data = (byte)MediaKeyVKState.LAUNCH_MAIL;
                    break;
            }
        }
        /// <summary>
        /// Runs only while a connection is selected. Key_ProgReset and Key_ModReset clear the key's
        /// other settings before mode 2 and the new media are stored, and UpdateAllStep is called
        /// after those resets.
        /// </summary>
        void MediaModeSave()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = _mediaKey.Clone();

                // Packet in the send-ring row at writeAddr: byte 0 is 0x08, byte 1 is 3, byte 2 is
                // 0, and bytes 3 and 4 are the physical row and column. Byte 5 holds locked in the
                // high nibble and mode in the low nibble, bytes 6-8 hold index, data and
                // is_up_clear, and bytes 18-19 hold the step value.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                // Stored low byte first, so 0x0123 gives byte 18 = 0x23 and byte 19 = 0x01.
                UInt16 cur_step_index = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(cur_step_index);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(cur_step_index >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // With locked 1 and mode 2, this byte is (1 << 4) | 2 = 0x12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | (NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = _mediaKey.index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = _mediaKey.data;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = _mediaKey.is_up_clear;
                // writeAddr advances only after the row is complete and wraps at 512, so 511
                // becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // ReloadKey runs last, after both the fullKeyProg entry and the packet have been
                // updated.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

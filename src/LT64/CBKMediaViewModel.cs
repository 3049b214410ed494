/*
 * Edits the media-key action of one combo-key slot and sends it to the connected device. OPEN
 * clones the slot's stored media key into media_key and ticks the matching MediaKey_Checked entry.
 * MeidaKeyCmd then overwrites that copy's index and data from a button name. SAVE resets the slot
 * through ComboKeyProgViewModel, stores the copy together with trigger keys from CBKTrigViewModel,
 * and queues three packets into the device's 512-slot send ring. Nothing reaches the device before
 * SAVE, and nothing at all while conn_index is -1.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.LT64
{
    public class CBKMediaViewModel : ViewModelBase
    {
        private static CBKMediaViewModel _instance = null;

        public static CBKMediaViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CBKMediaViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Each flag drives one media button's checked state. OPEN sets only entries 0 to 11, and
        /// their order does not follow the data bit values (see the switch in OPEN).
        /// </summary>
        private bool[] media_key_checked = new bool[15];

        /// <summary>
        /// This is a working copy, not a reference into cbkProg. Button clicks change only this
        /// copy, and the stored slot changes only when SAVE passes it to SendMediaData.
        /// </summary>
        MediaKey media_key;
        public CBKMediaViewModel()
        {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        public bool[] MediaKey_Checked
        {
            get
            {
                return media_key_checked;
            }
            set
            {
                media_key_checked = value;
                OnPropertyChanged("MediaKey_Checked");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MediaModePageCmd.OPEN.ToString());
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Deselects the key being edited and clears ComboKeyProgViewModel's key-down state.
            if (ComboKeyProgViewModel.Instance.curKey != null) {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();
            // OPEN only ever sets flags and never clears them, so this loop stops the previous
            // key's flag from carrying over. The array is cleared in place with no notification;
            // the next OPEN raises one.
            for (int i = 0; i < media_key_checked.Length; i++) {
                media_key_checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, and an unknown name throws.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    {
                        // Cloning means a later CLOSE, with no SAVE, leaves the stored slot
                        // untouched.
                        media_key = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();
                        // Group 1 values are single bits, except play, which is 0x00. The checked
                        // order differs from the bit order: data 0x01 (written by W_STOP) ticks
                        // entry 3, while 0x02 (W_PREV) ticks entry 1. Any other data leaves every
                        // flag off.
                        if (media_key.index == 0x01)
                        {
                            switch (media_key.data)
                            {
                                case 0x00:
                                    media_key_checked[0] = true;
                                    break;
                                case 0x02:
                                    media_key_checked[1] = true;
                                    break;
                                case 0x04:
                                    media_key_checked[2] = true;
                                    break;
                                case 0x01:
                                    media_key_checked[3] = true;
                                    break;
                                case 0x08:
                                    media_key_checked[4] = true;
                                    break;
                                case 0x10:
                                    media_key_checked[5] = true;
                                    break;
                                case 0x20:
                                    media_key_checked[6] = true;
                                    break;
                                case 0x40:
                                    media_key_checked[7] = true;
                                    break;
                                case 0x80:
                                    media_key_checked[8] = true;
                                    break;
                                default:break;
                            }
                        }
                        else if (media_key.index == 0x02)
                        {
                            // Group 2 maps 0x02 to entry 9, 0x08 to entry 10 and 0x04 to entry 11.
                            // An index other than 1 or 2 ticks nothing.
                            switch (media_key.data)
                            {
                                case 0x02:
                                    media_key_checked[9] = true;
                                    break;
                                case 0x08:
                                    media_key_checked[10] = true;
                                    break;
                                case 0x04:
                                    media_key_checked[11] = true;
                                    break;
                                default:break;
                            }
                        }
                        // The array's contents changed but the array reference did not, so the
                        // notification is raised by hand.
                        OnPropertyChanged("MediaKey_Checked");
                        IsEnabled = true;
                        break;
                    }
                case MediaModePageCmd.SAVE:
                    {
                        // PressMediaKey does nothing when no device is connected, but the key is
                        // deselected either way.
                        PressMediaKey();
                        if (ComboKeyProgViewModel.Instance.curKey != null) {
                            ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                        break;
                    }
                case MediaModePageCmd.CLOSE:
                    {
                        // CLOSE only disables and deselects. media_key keeps its edits until the
                        // next OPEN replaces it.
                        IsEnabled = false;
                        if (ComboKeyProgViewModel.Instance.curKey != null) {
                            ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                        break;
                    }
            }
        }
        public RelayCommand MeidaKeyCmd { get; set; }

        /// <summary>
        /// Each button name sets the pair (index, data) that OPEN decodes: group 1 uses index 1,
        /// and mail, calc and my-computer use index 2. A name that matches no case leaves media_key
        /// unchanged. MediaKey_Checked is not updated here, and a null parameter throws at
        /// ToString.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string str = parameter.ToString();
            switch (str)
            {
                case "W_PLAY":
                    {
                        media_key.index = 1;
                        media_key.data = 0x00;
                        break;
                    }
                case "W_STOP":
                    {
                        media_key.index = 1;
                        media_key.data = 0x01;
                        break;
                    }
                case "W_PREV":
                    {
                        media_key.index = 1;
                        media_key.data = 0x02;
                        break;
                    }
                case "W_NEXT":
                    {
                        media_key.index = 1;
                        media_key.data = 0x04;
                        break;
                    }
                case "W_PAUSE":
                    {
                        media_key.index = 1;
                        media_key.data = 0x08;
                        break;
                    }
                case "W_MUTE":
                    {
                        media_key.index = 1;
                        media_key.data = 0x10;
                        break;
                    }
                case "W_VOLUME_UP":
                    {
                        media_key.index = 1;
                        media_key.data = 0x20;
                        break;
                    }
                case "W_VOLUME_DOWN":
                    {
                        media_key.index = 1;
                        media_key.data = 0x40;
                        break;
                    }
                case "W_MEDIAPLAY":
                    {
                        media_key.index = 1;
                        media_key.data = 0x80;
                        break;
                    }
                case "W_MAIL":
                    {
                        media_key.index = 2;
                        media_key.data = 0x02;
                        break;
                    }
                case "W_CALC":
                    {
                        media_key.index = 2;
                        media_key.data = 0x08;
                        break;
                    }
                case "W_MYCOMPUTER":
                    {
                        media_key.index = 2;
                        media_key.data = 0x04;
                        break;
                    }
                default: break;
            }
        }

        /// <summary>
        /// Writes the key into cbkProg slot index, then queues three consecutive ring slots. The
        /// first two carry the trigger keys, tagged 1 and 2 in byte 2. The third carries cmd and
        /// the key settings. Every slot starts with 8 and 13. writeAddr ends three past where it
        /// began, modulo 512. This method does not check conn_index, so callers must ensure it is
        /// not -1.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd)
        {
            ushort val;
            // The five trigger keys are copied from CBKTrigViewModel's current combo key, so they
            // must be set up before SAVE.
            for (int j = 0; j < 5; j++) {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] = CBKTrigViewModel.Instance.cur_cbk.trig_key[j];
            }
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();
            // UpdateCntStep returns a 16-bit value that goes little-endian into bytes 3 and 4 of
            // all three packets; 0x1234 gives 0x34 then 0x12.
            val = ComboKeyProgViewModel.Instance.UpdateCntStep();
            for (int j = 0; j < 2; j++) {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)val;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(val >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(j + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // The first pass sends keys 0 to 2 in bytes 8 to 19. The second covers k = 3 to 5,
                // but k < 5 drops key 5, so keys 3 and 4 fill bytes 8 to 15. Each key takes 4
                // little-endian bytes: 0x00012345 becomes 45 23 01 00.
                for (int k = j * 3; k < (j * 3 + 3) ; k++)
                {
                    if (k < 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (k - j * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[k];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (k - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[k] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (k - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[k] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (k - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[k] >> 24);
                    }
                }
                // The advance wraps at 512, so a packet written at slot 511 leaves the next one at
                // slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            // This final packet reuses val and adds key_cnt in byte 5, cmd in byte 2, the slot in
            // byte 6, then is_actived, mode, media index and media data in bytes 7 to 10. It reads
            // these values back from cbkProg after they were written at the top of the method.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(val);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(val >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        private void PressMediaKey()
        {
            // A conn_index of -1 means no device is selected. In that case nothing is reset, sent
            // or refreshed, and EnabledLevel is left alone.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is decremented before the send, and nothing in this method restores
                // it.
                MainWindowViewModel.Instance.EnabledLevel--;
                // The slot's program and mode are reset first; SendMediaData then fills in the
                // trigger keys, mode and media for the same slot.
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                
                // new_cbk_index is truncated to a byte for both the resets and the send, so all
                // three act on the same slot number.
                SendMediaData(media_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                // The combo-key list is refreshed after the three packets are queued.
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
    }
}

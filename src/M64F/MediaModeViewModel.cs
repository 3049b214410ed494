/*
 * Edits the media function of the currently selected physical key and programs it into the
 * connected keyboard. OPEN clones the key's stored MediaKey into a working copy and ticks the
 * matching entry of MediaKey_Checked. The buttons bound to MeidaKeyCmd then rewrite the copy's
 * index and data. SAVE resets the key's program and modifiers, marks it MEDIA, stores a clone of
 * the copy and queues one packet through SendMediaData before reloading the key. Unloading
 * deselects the key and clears every check flag ready for the next OPEN.
 */
using System;
using System.Runtime;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M64F
{
    public class MediaModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first read; the setter replaces the shared instance, and later
        /// reads return whatever was assigned.
        /// </summary>
        private static MediaModeViewModel _instance = null;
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
            set
            { 
                _instance = value;
            }
        }

        /// <summary>
        /// Holds fifteen flags, of which OPEN sets only indexes 0 to 11: 0 to 8 for the
        /// system-control values and 9 to 11 for the consumer-control values. Elements are changed
        /// in place, so a change notification must be raised afterwards for the bindings to see
        /// them.
        /// </summary>
        private Boolean[] mediaKey_Checked = new Boolean[15];
        public Boolean[] MediaKey_Checked
        {
            set
            { 
                mediaKey_Checked = value;
                OnPropertyChanged("MediaKey_Checked");
            }
            get { return mediaKey_Checked; }
        }

        /// <summary>
        /// Working copy assigned on OPEN; MeidaKeyCmd_Execute and SAVE both expect OPEN to have run
        /// first.
        /// </summary>
        private MediaKey mediakey;

        public MediaModeViewModel()
        {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // The selected key is deselected on unload as well as on SAVE and CLOSE.
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
            // The flags are cleared here rather than on OPEN, which sets only one flag and relies
            // on the rest already being false. No notification is raised here; the next OPEN
            // raises it.
            for (int i = 0; i < mediaKey_Checked.Length; i++)
            {
                mediaKey_Checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            MediaModePageCmd pageCmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (String)parameter, true);
            switch (pageCmd)
            {
                case MediaModePageCmd.OPEN:
                {
                    // Button clicks edit this clone, so the stored key stays unchanged if the page
                    // is closed without SAVE.
                    mediakey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // Example: index SYSTEM_CONTROL with data VOLUME_MUTE ticks flag 2, and a
                    // value that neither switch matches ticks nothing.
                    if (mediakey.index == (Byte)(MV_t.SYSTEM_CONTROL))
                    {
                        switch (mediakey.data)
                        {
                            case (Byte)(SYSTEM_CTR_t.VOLUME_UP):
                            {
                                mediaKey_Checked[0] = true;
                                break;
                            }
                            case (Byte)(SYSTEM_CTR_t.VOLUME_DOWN):
                            {
                                mediaKey_Checked[1] = true;
                                break;
                            }
                            case (Byte)(SYSTEM_CTR_t.VOLUME_MUTE):
                            {
                                mediaKey_Checked[2] = true;
                                break;
                            }
                            case (Byte)(SYSTEM_CTR_t.BRIGHT_UP):
                            {
                                mediaKey_Checked[3] = true;
                                break;
                            }
                            case (Byte)(SYSTEM_CTR_t.BRIGHT_DOWN):
                            {
                                mediaKey_Checked[4] = true;
                                break;
                            }
                            case (Byte)(SYSTEM_CTR_t.CONNECT):
                            {
                                mediaKey_Checked[5] = true;
                                break;
                            }
                            case (Byte)(SYSTEM_CTR_t.SLEEP):
                            {
                                mediaKey_Checked[6] = true;
                                break;
                            }
                            case (Byte)(SYSTEM_CTR_t.POWER):
                            {
                                mediaKey_Checked[7] = true;
                                break;
                            }
                            case (Byte)(SYSTEM_CTR_t.WAKE):
                            {
                                mediaKey_Checked[8] = true;
                                break;
                            }
                            default:
                            {
                                break;
                            }
                        }
                    }
                    else if (mediakey.index == (Byte)(MV_t.CONSUMER_CONTROL))
                    {
                        switch (mediakey.data)
                        {
                            case (Byte)(CSM_CTR_t.SHUT):
                            {
                                mediaKey_Checked[9] = true;
                                break;
                            }
                            case (Byte)(CSM_CTR_t.PLAY_PAUSE):
                            {
                                mediaKey_Checked[10] = true;
                                break;
                            }
                            case (Byte)(CSM_CTR_t.STOP):
                            {
                                mediaKey_Checked[11] = true;
                                break;
                            }
                            default:
                            {
                                break;
                            }
                        }
                    }

                    // A single notification after the in-place writes lets the bound check boxes
                    // re-read the whole array.
                    OnPropertyChanged("MediaKey_Checked");
                    this.IsEnabled = true;
                    break;
                }
                case  MediaModePageCmd.SAVE:
                {
                    // SAVE leaves IsEnabled unchanged; only CLOSE clears it.
                    MediaKeySave();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                }
                case MediaModePageCmd.CLOSE:
                {
                    this.IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                }
                default:
                    break;
            }
        }

        private RelayCommand meidaKeyCmd;
        public RelayCommand MeidaKeyCmd
        {
            get { return meidaKeyCmd; }
            set { meidaKeyCmd = value; }
        }
        /// <summary>
        /// Maps a button's string parameter to an index and data pair on the working copy, in the
        /// same order as OPEN's flags. An unknown string leaves the copy unchanged. The check flags
        /// are not updated here, and nothing is sent until SAVE.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            switch (parameter.ToString())
            {
                case "VOLUME_UP":
                {
                    mediakey.index = (Byte)(MV_t.SYSTEM_CONTROL);
                    mediakey.data = (Byte)(SYSTEM_CTR_t.VOLUME_UP);
                    break;
                }
                case "VOLUME_DOWN":
                {
                    mediakey.index = (Byte)(MV_t.SYSTEM_CONTROL);
                    mediakey.data = (Byte)(SYSTEM_CTR_t.VOLUME_DOWN);
                    break;
                }
                case "VOLUME_MUTE":
                {
                    mediakey.index = (Byte)(MV_t.SYSTEM_CONTROL);
                    mediakey.data = (Byte)(SYSTEM_CTR_t.VOLUME_MUTE);
                    break;
                }
                case "BRIGHT_UP":
                {
                    mediakey.index = (Byte)(MV_t.SYSTEM_CONTROL);
                    mediakey.data = (Byte)(SYSTEM_CTR_t.BRIGHT_UP);
                    break;
                }
                case "BRIGHT_DOWN":
                {
                    mediakey.index = (Byte)(MV_t.SYSTEM_CONTROL);
                    mediakey.data = (Byte)(SYSTEM_CTR_t.BRIGHT_DOWN);
                    break;
                }
                case "CONNECT":
                {
                    mediakey.index = (Byte)(MV_t.SYSTEM_CONTROL);
                    mediakey.data = (Byte)(SYSTEM_CTR_t.CONNECT);
                    break;
                }
                case "SLEEP":
                {
                    mediakey.index = (Byte)(MV_t.SYSTEM_CONTROL);
                    mediakey.data = (Byte)(SYSTEM_CTR_t.SLEEP);
                    break;
                }
                case "POWER":
                {
                    mediakey.index = (Byte)(MV_t.SYSTEM_CONTROL);
                    mediakey.data = (Byte)(SYSTEM_CTR_t.POWER);
                    break;
                }
                case "WAKE":
                {
                    mediakey.index = (Byte)(MV_t.SYSTEM_CONTROL);
                    mediakey.data = (Byte)(SYSTEM_CTR_t.WAKE);
                    break;
                }
                case "SHUT":
                {
                    mediakey.index = (Byte)(MV_t.CONSUMER_CONTROL);
                    mediakey.data = (Byte)(CSM_CTR_t.SHUT);
                    break;
                }
                case "PLAY_PAUSE":
                {
                    mediakey.index = (Byte)(MV_t.CONSUMER_CONTROL);
                    mediakey.data = (Byte)(CSM_CTR_t.PLAY_PAUSE);
                    break;
                }    
                case "STOP":
                {
                    mediakey.index = (Byte)(MV_t.CONSUMER_CONTROL);
                    mediakey.data = (Byte)(CSM_CTR_t.STOP);
                    break;
                }
                default:
                    break;
            }
        }

        /// <summary>
        /// Fills the slot at writeAddr in the device send ring and then queues it. conn_index is
        /// used unchecked, so callers must make sure a connection is selected.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, Byte phy_row, Byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (Byte)(0x08);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // UpdateAllStep is called first, and its 16-bit result goes little-endian into bytes 4
            // and 5: 0x0123 becomes 0x23 followed by 0x01.
            UInt16 step_total = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(step_total);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(step_total >> 8);
            // Byte 2 carries the command and bytes 6 and 7 the physical row and column; byte 3 is
            // not written here.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (Byte)(prog_cmd);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // locked goes in the upper four bits and mode in the lower four, so locked 1 with mode
            // 2 gives 0x12. The mode must already be set, as MediaKeySave does before calling.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (Byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | (NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode));
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;
            // Advancing writeAddr queues the slot, and the modulo wraps the index within 512
            // slots.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        private void MediaKeySave()
        {
            // Without a selected connection nothing changes: the key is neither edited nor sent.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Key_ProgReset and Key_ModReset run on the current key before its mode becomes
                // MEDIA and its media value is replaced.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (Byte)(KEY_MODE.MEDIA);
                // Stores a copy of the edited key, so later button clicks before the next OPEN
                // leave the stored key as saved.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = mediakey.Clone();
                // The packet is built from the working copy and the key's freshly set mode;
                // ReloadKey then runs for the same row and column.
                SendMediaData(mediakey, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

    }
}

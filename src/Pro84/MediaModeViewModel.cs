/*
 * Edits the media function assigned to the currently selected physical key and sends it to the
 * device. OPEN clones the key's media entry from NavigationViewModel.fullKeyProg into
 * tmp_media_key and ticks the matching slot of MediaKey_Checked. Each MeidaKeyCmd call rewrites
 * tmp_media_key's index and data from a command name. SAVE resets the key's other programming,
 * sets it to mode 2, stores a clone of tmp_media_key and queues one packet in the device send
 * ring. CLOSE and unload deselect the current key, and unload also clears the ticks.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Pro84
{
    public class MediaModeViewModel : ViewModelBase
    {
        #region Singleton
        /// <summary>
        /// Lazily created on the first read of Instance; the setter can replace it, and later reads
        /// return whatever was set.
        /// </summary>
        private static MediaModeViewModel instance = null;

        public static MediaModeViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MediaModeViewModel();
                return instance;
            }

            set
            {
                instance = value;
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// The constructor only wires MeidaKeyCmd; page state is loaded by OPEN, not here.
        /// </summary>
        public MediaModeViewModel()
        {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }
        #endregion

        #region Binding Variable
        /// <summary>
        /// Fifteen toggle slots. OPEN sets at most one of slots 0–11 and never clears any, so it
        /// relies on unload to have reset them; slots 12–14 are not set by OPEN.
        /// </summary>
        private bool[] mediaKey_checked = new bool[15]{ false,false,false,false,
                                                    false,false,false,false,
                                                    false,false,false,false,
                                                    false,false,false };
        /// <summary>
        /// Assigning a new array raises the change, but writing elements does not, so OPEN raises
        /// MediaKey_Checked by hand after ticking.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get
            {
                return mediaKey_checked;
            }
            set
            {
                mediaKey_checked = value;
                OnPropertyChanged("MediaKey_Checked");
            }
        }
        /// <summary>
        /// Working media entry; OPEN fills it from the key's entry through Clone, MeidaKeyCmd edits
        /// it, and PageSave stores a further Clone of it.
        /// </summary>
        private MediaKey tmp_media_key;
        #endregion

        #region UI Event
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Deselects the current key if there is one, clears key highlights and unticks all fifteen
        /// slots in place, without a change notification.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {

            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            FullKeyProgViewModel.Instance.KeyDownClear();

            for (int i = 0; i < mediaKey_checked.Length; i++)
                mediaKey_checked[i] = false;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MediaModePageCmd value, matched
            // case-insensitively; other strings make Enum.Parse throw ArgumentException.
            MediaModePageCmd state = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (state)
            {
                case MediaModePageCmd.OPEN:
                    {
                        // curPhyRow and curPhyCol must already point at the key chosen on the
                        // full-key page, since they index the table here and both the table and
                        // the packet in PageSave.
                        tmp_media_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                        // index picks a group and data a value in it. In group 1 the slot order is
                        // not the bit order: data 0x00, 0x02, 0x04, 0x01 map to slots 0, 1, 2, 3,
                        // then 0x08 through 0x80 map to slots 4 through 8. For example index 1,
                        // data 0x04 ticks slot 2. Unlisted data values and indexes other than 1
                        // and 2 tick nothing.
                        if (tmp_media_key.index == 1)
                        {
                            switch (tmp_media_key.data)
                            {
                                case 0x00:
                                    MediaKey_Checked[0] = true;
                                    break;
                                case 0x02:
                                    MediaKey_Checked[1] = true;
                                    break;
                                case 0x04:
                                    MediaKey_Checked[2] = true;
                                    break;
                                case 0x01:
                                    MediaKey_Checked[3] = true;
                                    break;
                                case 0x08:
                                    MediaKey_Checked[4] = true;
                                    break;
                                case 0x10:
                                    MediaKey_Checked[5] = true;
                                    break;
                                case 0x20:
                                    MediaKey_Checked[6] = true;
                                    break;
                                case 0x40:
                                    MediaKey_Checked[7] = true;
                                    break;
                                case 0x80:
                                    MediaKey_Checked[8] = true;
                                    break;

                            }
                        }
                        else if (tmp_media_key.index == 2)
                        {
                            // Group 2 maps data 0x02, 0x08 and 0x04 to slots 9, 10 and 11.
                            switch (tmp_media_key.data)
                            {
                                case 0x02:
                                    MediaKey_Checked[9] = true;
                                    break;
                                case 0x08:
                                    MediaKey_Checked[10] = true;
                                    break;
                                case 0x04:
                                    MediaKey_Checked[11] = true;
                                    break;

                            }
                        }
                        OnPropertyChanged("MediaKey_Checked");
                        IsEnabled = true;
                        break;
                    }
                case MediaModePageCmd.SAVE:
                    {
                        // SAVE stores and sends first, then deselects the key; unlike CLOSE it
                        // leaves IsEnabled unchanged.
                        PageSave();
                        if (FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                        break;
                    }

                case MediaModePageCmd.CLOSE:
                    {
                        IsEnabled = false;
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



        public RelayCommand MeidaKeyCmd { get; set; }
        /// <summary>
        /// Turns a button's command parameter into tmp_media_key's index and data, using the same
        /// pairs that OPEN decodes: "PlayPause" gives index 1, data 0x04, which OPEN maps back to
        /// slot 2. is_up_clear is set to 1 first, so every call leaves it 1, and the tick array is
        /// not updated here. A null parameter throws NullReferenceException at ToString.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            tmp_media_key.is_up_clear = 0x01;
            string mediaData = parameter.ToString();
            // Names are matched exactly and case-sensitively; "playpause" or any other unknown
            // name falls to default and leaves index and data as they were.
            switch (mediaData)
            {
                case ("Stop"):
                    {
                        tmp_media_key.index = 0x01;
                        tmp_media_key.data = 0x00;
                        break;
                    }
                case ("Rewind"):
                    {
                        tmp_media_key.index = 0x01;
                        tmp_media_key.data = 0x01;
                        tmp_media_key.is_up_clear = 0x01;
                        break;
                    }
                case ("FastForward"):
                    {
                        tmp_media_key.index = 0x01;
                        tmp_media_key.data = 0x02;
                        tmp_media_key.is_up_clear = 0x01;
                        break;
                    }
                case ("PlayPause"):
                    {
                        tmp_media_key.index = 0x01;
                        tmp_media_key.data = 0x04;
                        tmp_media_key.is_up_clear = 0x01;
                        break;
                    }
                case ("Mute"):
                    {
                        tmp_media_key.index = 0x01;
                        tmp_media_key.data = 0x08;
                        break;
                    }
                case ("VolDown"):
                    {
                        tmp_media_key.index = 0x01;
                        tmp_media_key.data = 0x10;
                        break;
                    }
                case ("VolUp"):
                    {
                        tmp_media_key.index = 0x01;
                        tmp_media_key.data = 0x20;
                        break;
                    }
                case ("Message"):
                    {
                        tmp_media_key.index = 0x01;
                        tmp_media_key.data = 0x40;
                        break;
                    }
                case ("Calculator"):
                    {
                        tmp_media_key.index = 0x01;
                        tmp_media_key.data = 0x80;
                        break;
                    }
                // Index 2 entries are the ones OPEN decodes in its second switch.
                case ("Home"):
                    {
                        tmp_media_key.index = 0x02;
                        tmp_media_key.data = 0x02;
                        break;
                    }
                case ("Browser"):
                    {
                        tmp_media_key.index = 0x02;
                        tmp_media_key.data = 0x08;
                        break;
                    }
                case ("Search"):
                    {
                        tmp_media_key.index = 0x02;
                        tmp_media_key.data = 0x04;
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Nothing is stored or sent when no connection is selected (conn_index -1).
        /// </summary>
        private void PageSave()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is decremented once per save that reaches this block.
                MainWindowViewModel.Instance.EnabledLevel--;
                // Both resets run before mode is assigned, so the key ends this method in mode 2
                // whatever the resets changed.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                // A copy of the clone is stored, so later button clicks before the next OPEN do
                // not change the saved entry.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = tmp_media_key.Clone();

                // Send Full Key Programming CMD
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                // Bytes 0 and 1 of the current send-ring row hold 0x08 and 0x03; the rest of the
                // row carries the key's new entry.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;

                // The checksum is taken only after the table entry holds the new mode and media.
                // It is split low byte first: 0x1234 puts 0x34 in byte 18 and 0x12 in byte 19.
                // Byte 2 is then set to zero.
                ushort check_sum = FullKeyProgViewModel.Instance.UpdateAllStep();

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(check_sum);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(check_sum >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;

                // Byte 3 gets the row and byte 4 the col, although col is written first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // Byte 5 packs locked into the high nibble and mode into the low one, so locked 1
                // with mode 2 gives 0x12. Bytes 6, 7 and 8 carry the media index, data and
                // is_up_clear read back from the table entry stored above, not from tmp_media_key.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.data;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.is_up_clear;
                // Moves to the next of 512 rows in the send ring, wrapping 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // ReloadKey runs last, after the table entry and the packet are both updated, for
                // the same row and col.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }

}

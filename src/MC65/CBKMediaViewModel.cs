/*
 * Edits the media-key action of one combo-key slot and writes it to the keyboard. OPEN clones the
 * stored media entry of the slot chosen in ComboKeyProgViewModel (new_cbk_index) into
 * edit_mediaKey and ticks the matching flag in MediaKey_Checked. MeidaKeyCmd then overwrites that
 * entry's index/data pair from the chosen label. SAVE resets the slot, refills it from
 * CBKTrigViewModel's trigger keys plus the edited entry, and queues three rows into the
 * connection's sendBuf ring. Unload, SAVE and CLOSE each deselect the current key; unload also
 * clears every flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Helpers;
using System.Windows.Controls.Primitives;

namespace RenraDex.Keyboard.MC65 
{
    public class CBKMediaViewModel : Helpers.ViewModelBase
    {
        #region--------Instance--------
        /// <summary>
        /// per-instance
        /// </summary>
        private static CBKMediaViewModel instance = null;
        /// <summary>
        /// Lazily created singleton; the setter can replace it.
        /// </summary>
        public static CBKMediaViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CBKMediaViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion

        public CBKMediaViewModel()
        {
            // Binds the picker's command to MeidaKeyCmd_Execute, which receives a label string
            // such as "Mute" as its parameter.
            MeidaKeyCmd = new RelayCommand(this.MeidaKeyCmd_Execute);
        }

        /// <summary>
        /// One flag per media action, indexed as in the OPEN mapping: 0-8 for index 1 and 9-11 for
        /// index 2. Elements are changed in place, so bindings see them only when
        /// "MediaKey_Checked" is raised by hand.
        /// </summary>
        bool[] mediaKey_checked = new bool[15];
        public bool[] MediaKey_Checked
        {
            get { return mediaKey_checked; }
            set
            {
                mediaKey_checked = value;
                OnPropertyChanged("MediaKey_Checked");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clears the combo-key list's selection and its key-down state before the flags are
            // wiped.
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();
            // The flags are wiped here because OPEN only ever sets one to true; without this, a
            // flag left from an earlier slot would stay ticked.
            for (int i = 0; i < mediaKey_checked.Length; i++)
            {
                mediaKey_checked[i] = false;
            }
        }      

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. An unknown name or a non-string parameter throws before any
            // state changes.
            MediaModePageCmd mediaCmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (mediaCmd)
            {
                case MediaModePageCmd.OPEN:
                    {
                        // new_cbk_index picks the slot; edit_mediaKey holds its Clone() and
                        // receives every edit until SAVE sends it.
                        edit_mediaKey = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();
                        // Maps the stored pair back to a flag, the reverse of MeidaKeyCmd_Execute.
                        // Index 1 uses data 0x00, 0x01, 0x02, 0x04 and the bits 0x08 to 0x80;
                        // index 2 uses 0x02, 0x04 and 0x08. For example, index 1 with data 0x10
                        // ticks flag 5 (Next Track). Any other index or data leaves every flag
                        // false. Change both tables together.
                        if (edit_mediaKey.index == 1)
                        {
                            switch (edit_mediaKey.data)
                            {
                                case 0x00:
                                    mediaKey_checked[0] = true;
                                    break;
                                case 0x02:
                                    mediaKey_checked[1] = true;
                                    break;
                                case 0x04:
                                    mediaKey_checked[2] = true;
                                    break;
                                case 0x01:
                                    mediaKey_checked[3] = true;
                                    break;
                                case 0x08:
                                    mediaKey_checked[4] = true;
                                    break;
                                case 0x10:
                                    mediaKey_checked[5] = true;
                                    break;
                                case 0x20:
                                    mediaKey_checked[6] = true;
                                    break;
                                case 0x40:
                                    mediaKey_checked[7] = true;
                                    break;
                                case 0x80:
                                    mediaKey_checked[8] = true;
                                    break;
                            }
                        }
                        else if (edit_mediaKey.index == 2)
                        {
                            switch (edit_mediaKey.data)
                            {
                                case 0x02:
                                    mediaKey_checked[9] = true;
                                    break;
                                case 0x08:
                                    mediaKey_checked[10] = true;
                                    break;
                                case 0x04:
                                    mediaKey_checked[11] = true;
                                    break;
                            }
                        }
                        // Raised once after the flag is set, because the array reference itself
                        // has not changed.
                        OnPropertyChanged("MediaKey_Checked");
                        IsEnabled = true;
                    }
                    break;
                case MediaModePageCmd.SAVE:
                    {
                        // SaveToDevice does nothing without a connection, but the key is
                        // deselected either way.
                        SaveToDevice();
                        if (ComboKeyProgViewModel.Instance.curKey != null)
                        {
                            ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    // CLOSE sends nothing; edit_mediaKey is replaced by the next OPEN.
                    IsEnabled = false;
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Working copy of the media action: set by OPEN, changed by MeidaKeyCmd_Execute and sent
        /// by SAVE.
        /// </summary>
        MediaKey edit_mediaKey;

        RelayCommand meidaKeyCmd;
        public RelayCommand MeidaKeyCmd
        {
            get
            {
                return meidaKeyCmd;
            }
            set
            {
                meidaKeyCmd = value;
            }
        }

        public void MeidaKeyCmd_Execute(object parameter)
        {
            // Labels are matched exactly and case-sensitively, and an unknown label leaves
            // edit_mediaKey as it was. A null parameter throws at ToString. The pairs here must
            // mirror the OPEN mapping so that a saved action ticks its own button when the page is
            // reopened.
            string strPara = parameter.ToString();
            switch (strPara)
            {
                case "Volume +":
                    {
                        edit_mediaKey.index = 1;
                        edit_mediaKey.data = 0x00;
                    }
                    break;
                case "Volume -":
                    {
                        edit_mediaKey.index = 1;
                        edit_mediaKey.data = 0x02;
                    }
                    break;
                case "Mute":
                    {
                        edit_mediaKey.index = 1;
                        edit_mediaKey.data = 0x04;
                    }
                    break;
                case "Play/Pause":
                    {
                        edit_mediaKey.index = 1;
                        edit_mediaKey.data = 0x01;
                    }
                    break;
                case "Prev Track":
                    {
                        edit_mediaKey.index = 1;
                        edit_mediaKey.data = 0x08;
                    }
                    break;
                case "Next Track":
                    {
                        edit_mediaKey.index = 1;
                        edit_mediaKey.data = 0x10;
                    }
                    break;
                case "Record":
                    {
                        edit_mediaKey.index = 1;
                        edit_mediaKey.data = 0x20;
                    }
                    break;
                case "Mail":
                    {
                        edit_mediaKey.index = 1;
                        edit_mediaKey.data = 0x40;
                    }
                    break;
                case "Calculator":
                    {
                        edit_mediaKey.index = 1;
                        edit_mediaKey.data = 0x80;
                    }
                    break;
                case "Low Brightness":
                    {
                        edit_mediaKey.index = 2;
                        edit_mediaKey.data = 0x02;
                    }
                    break;
                case "High Brightness":
                    {
                        edit_mediaKey.index = 2;
                        edit_mediaKey.data = 0x08;
                    }
                    break;
                case "Search":
                    {
                        edit_mediaKey.index = 2;
                        edit_mediaKey.data = 0x04;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes a media action into slot index of the shared combo-key program and queues it as
        /// three rows for the connected device. conn_index is used as a list index without a check,
        /// so the caller must have ruled out -1, as SaveToDevice does.
        /// </summary>
        public void SendMediaData(MediaKey _media_key,byte index, CBK_CMD cmd)
        {
            // Fills the program slot before anything is sent. The five trigger keys and the mode
            // come from CBKTrigViewModel's cur_cbk, is_actived is forced to 1, and the media entry
            // is cloned from the argument.
            for (int i = 0; i < 5; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];
            }
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();
            // len is taken only after the slot is filled. It goes low byte first into bytes 3 and
            // 4 of all three rows: 0x0123 gives 0x23, then 0x01.
            UInt16 len = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Two part rows carry the five 32-bit trigger keys, up to three per row. Byte 2 is the
            // part number (1 or 2) and byte 6 is the slot index. Row 1 holds keys 0-2 at offsets
            // 8, 12 and 16. Row 2 holds keys 3-4 at offsets 8 and 12, and trigIndex 5 reaches the
            // break.
            for (int loop = 0; loop < 2; loop++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)len;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(len >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(loop + 1);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                for (int trigIndex = loop * 3; trigIndex < ((loop * 3) + 3); trigIndex++)
                {
                    if (trigIndex < 5)
                    {
                        // Each key is stored low byte first at offset 8 + 4*k, where k is its
                        // place in the row; 0x00041E02 becomes 02 1E 04 00.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + ((trigIndex - (loop * 3)) * 4)] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[trigIndex];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + ((trigIndex - (loop * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[trigIndex] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + ((trigIndex - (loop * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[trigIndex] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                        data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + ((trigIndex - (loop * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[trigIndex] >> 24);
                    }
                    else
                        break;
                }
                // Each row claims one ring slot, and writeAddr wraps modulo 512, so 511 advances
                // to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }


            // The closing row carries the command in byte 2, key_cnt in byte 5 and the slot index
            // in byte 6. Bytes 7 to 10 hold the slot's is_actived, mode, media index and media
            // data, read back from the slot just filled.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)len;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(len >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        private void SaveToDevice()
        {
            // With conn_index at -1, nothing is reset or sent.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The order matters: the slot is reset with CBK_ProgReset and CBK_ModReset first,
                // then SendMediaData refills and queues it, and UpdateCBKList runs last, once the
                // program slot holds the new values.
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                // new_cbk_index is cast to byte here, so only its low eight bits reach
                // SendMediaData.
                SendMediaData(edit_mediaKey, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
    }
}

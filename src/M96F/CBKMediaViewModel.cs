/*
 * Edits which media key a combo-key slot sends, and pushes the result to the connected device.
 * OPEN reads the slot chosen by ComboKeyProgViewModel.Instance.new_cbk_index into store_media_key
 * and turns its index/data pair into one flag in MediaKey_Checked. Each button routed through
 * MeidaKeyCmd then overwrites that pair. SAVE runs UpdateConfig, which resets the slot, calls
 * SendMediaData to fill cbkProg and queue three report rows, and refreshes the combo list. State
 * is shared with NavigationViewModel, ComboKeyProgViewModel and CBKTrigViewModel through their
 * Instance singletons.
 */
using RenraDex.Helpers;
using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.Protocol;
using System.Windows.Media.Effects;

namespace RenraDex.Keyboard.M96F
{
    public class CBKMediaViewModel : ViewModelBase
    {
        private static CBKMediaViewModel _instance = null;

        /// <summary>
        /// Working media key for the open slot. It is null until the first OPEN, so
        /// MeidaKeyCmd_Execute needs OPEN to have run first. Only SAVE moves it into cbkProg.
        /// </summary>
        private MediaKey store_media_key;

        /// <summary>
        /// One flag per media choice for the view. OPEN sets at most one of entries 0 to 11 and
        /// never clears the others, so clearing relies on UnloadedCmd_Execute.
        /// </summary>
        private bool[] mediaKey_Check = new bool[15];
        private RelayCommand _mediaKeyCmd;


        /// <summary>
        /// Same lazy singleton as the other page models: created on first read, and replaceable
        /// through the setter.
        /// </summary>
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
            set { _instance = value; }
        }

        public CBKMediaViewModel()
        {
            // The command is created in the constructor, so it exists before any view binds to
            // MeidaKeyCmd.
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }
        public bool[] MediaKey_Checked
        {
            get { return mediaKey_Check; }
            set
            {
                mediaKey_Check = value;
                OnPropertyChanged("MediaKey_Checked");
            }
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }


        public override void UnloadedCmd_Execute(object parameter)
        {
              
            // Deselects the key being edited and calls KeyDownClear on ComboKeyProgViewModel, so
            // the next visit starts with no key selected.
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            ComboKeyProgViewModel.Instance.KeyDownClear();

            // Clears the flags in place without raising MediaKey_Checked; the notification comes
            // from the next OPEN.
            for (int i = 0; i < mediaKey_Check.Length; i++)
            {
                mediaKey_Check[i] = false;
            }
        }


        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case. A non-string parameter, or a name not in MediaModePageCmd,
            // throws.
            MediaModePageCmd _cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);

            switch (_cmd)
            {
                case MediaModePageCmd.OPEN:
                    {

                        // Takes the value returned by Clone() on the slot's media key. The slot's
                        // entry in cbkProg is reassigned only by SendMediaData on SAVE.
                        store_media_key = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();

                        // Index 1 pairs map to flags 0 to 8 and index 2 pairs map to flags 9 to
                        // 11. For example, index 1 with data 0x20 sets flag 6, and index 2 with
                        // 0x08 sets flag 10. Any other index or data leaves every flag false.
                        if (store_media_key.index == 1)
                        {
                            switch (store_media_key.data)
                            {
                                case 0x00:
                                    mediaKey_Check[0] = true;
                                    break;
                                case 0x02:
                                    mediaKey_Check[1] = true;
                                    break;
                                case 0x04:
                                    mediaKey_Check[2] = true;
                                    break;
                                case 0x01:
                                    mediaKey_Check[3] = true;
                                    break;
                                case 0x08:
                                    mediaKey_Check[4] = true;
                                    break;
                                case 0x10:
                                    mediaKey_Check[5] = true;
                                    break;
                                case 0x20:
                                    mediaKey_Check[6] = true;
                                    break;
                                case 0x40:
                                    mediaKey_Check[7] = true;
                                    break;
                                case 0x80:
                                    mediaKey_Check[8] = true;
                                    break;
                            }
                        }
                        else if (store_media_key.index == 2)
                        {
                            switch (store_media_key.data)
                            {
                                case 0x02:
                                    mediaKey_Check[9] = true;
                                    break;
                                case 0x08:
                                    mediaKey_Check[10] = true;
                                    break;
                                case 0x04:
                                    mediaKey_Check[11] = true;
                                    break;
                            }
                        }

                        // Raised after the switch because the array was changed in place and its
                        // reference stayed the same.
                        OnPropertyChanged("MediaKey_Checked");
                        IsEnabled = true;
                        break;
                    }

                case MediaModePageCmd.SAVE:
                    {
                        // SAVE writes and sends, then deselects the key, but leaves IsEnabled as
                        // it is, unlike CLOSE.
                        UpdateConfig();

                        if (ComboKeyProgViewModel.Instance.curKey != null)
                        {
                            ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }

                        break;
                    }

                case MediaModePageCmd.CLOSE:
                    {
                        // CLOSE sends nothing and writes nothing back to cbkProg; the next OPEN
                        // reloads store_media_key from the slot.
                        IsEnabled = false;
                        if(ComboKeyProgViewModel.Instance.curKey != null)
                        {
                            ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                        break;
                    }

            }
        }

        public RelayCommand MeidaKeyCmd
        {
            get { return _mediaKeyCmd; }
            set { _mediaKeyCmd = value; }
        }
        /// <summary>
        /// Each known button name sets the index/data pair that OPEN maps back to the same flag.
        /// For example, MPKEY_CONSUMER_PLAY_PAUSE gives index 1 and data 0x20, which is flag 6.
        /// Nothing is sent here; the pair waits for SAVE.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string _key = parameter.ToString();

            switch (_key)
            {
                case "MPKEY_UNKNOW":
                    {
                        store_media_key.index = 1;
                        store_media_key.data = 0X00;
                        break;
                    }
                case "MPKEY_CONSUMER_BASS_BOOST":
                    {
                        store_media_key.index = 1;
                        store_media_key.data = 0X02;
                        break;
                    }
                case "MPKEY_INDEX1_DATA04":
                    {
                        store_media_key.index = 1;
                        store_media_key.data = 0X04;
                        break;
                    }
                case "MPKEY_CONSUMER_MUTE":
                    {
                        store_media_key.index = 1;
                        store_media_key.data = 0X01;
                        break;
                    }
                case "MPKEY_CONSUMER_VOLUME_DECREMENT":
                    {
                        store_media_key.index = 1;
                        store_media_key.data = 0X08;
                        break;
                    }
                case "MPKEY_CONSUMER_VOLUME_INCREMENT":
                    {
                        store_media_key.index = 1;
                        store_media_key.data = 0X10;
                        break;
                    }
                case "MPKEY_CONSUMER_PLAY_PAUSE":
                    {
                        store_media_key.index = 1;
                        store_media_key.data = 0X20;
                        break;
                    }
                case "MPKEY_CONSUMER_STOP":
                    {
                        store_media_key.index = 1;
                        store_media_key.data = 0X40;
                        break;
                    }
                case "MPKEY_CONSUMER_REWIND":
                    {
                        store_media_key.index = 1;
                        store_media_key.data = 0X80;
                        break;
                    }
                case "MPKEY_CONSUMER_SCAN_NEXT_TRACK":
                    {
                        store_media_key.index = 2;
                        store_media_key.data = 0X02;
                        break;
                    }
                case "MPKEY_CONSUMER_SCAN_PREVIOUS_TRACK":
                    {
                        store_media_key.index = 2;
                        store_media_key.data = 0X08;
                        break;
                    }
                case "MPKEY_CONSUMER_BASS_BOOST_UP":
                    {
                        store_media_key.index = 2;
                        store_media_key.data = 0X04;
                        break;
                    }

                // An unknown name leaves store_media_key unchanged.
                default:
                    {
                        break;
                    }

            }
        }
        /// <summary>
        /// Stores the edited slot into cbkProg.key[index], then queues three rows in the
        /// connection's send ring. The first two carry the six trigger keys, three per row, and the
        /// last carries the slot settings. It indexes fastConnList with conn_index without checking
        /// it, so callers must first make sure a connection exists, as UpdateConfig does.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd)
        {
            //db key is actived
            for (int i = 0; i < 6; i++)
            {
                // Trigger keys and mode come from CBKTrigViewModel.Instance.cur_cbk, not from this
                // page, and is_actived is set to 1.
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];
            }
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;

            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();

            // prog_cnt from UpdateCntStep goes into column 3 (low byte) and column 4 (high byte)
            // of every row. For example, 0x0102 is written as 0x02 then 0x01.
            UInt16 prog_cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Pass 0 writes part number 1 in column 2 and trigger keys 0 to 2; pass 1 writes 2 and
            // keys 3 to 5. Column 6 holds the slot index in both rows.
            for (int count_index = 0; count_index < 2; count_index++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)prog_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(prog_cnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(count_index + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                for (int key_index = count_index * 3; key_index < (count_index * 3 + 3); key_index++)
                {
                    if (key_index < 6)
                    {
                        // Each key takes four columns starting at column 8, low byte first. Key 4
                        // in pass 1 starts at 8 + (4 - 3) * 4, so it fills columns 12 to 15. A
                        // value of 0x00A1B2C3 is stored as C3, B2, A1, 00.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (key_index - count_index * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[key_index];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (key_index - count_index * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[key_index] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (key_index - count_index * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[key_index] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (key_index - count_index * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[key_index] >> 24);
                    }
                }

                // Advances one row per pass, wrapping at 512 like the other writers of this ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // Final row: the same 8 and 13 header and prog_cnt, but column 2 carries cmd instead
            // of a part number. Column 5 holds key_cnt, and columns 7 to 10 hold the active flag,
            // the mode and the media index and data just stored.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)prog_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(prog_cnt >> 8);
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

        private void UpdateConfig()
        {
            // With no connection nothing happens: the slot is not reset, cbkProg is not updated
            // and the list is not refreshed. This guard is also what keeps SendMediaData from
            // indexing fastConnList with -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {

                // Lowers EnabledLevel by one before the resets and sends.
                MainWindowViewModel.Instance.EnabledLevel -= 1;

                // Runs in a fixed order: the slot is reset by both reset calls, then written and
                // queued by SendMediaData, then the combo list is refreshed.
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                SendMediaData(store_media_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);

                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
    }
}

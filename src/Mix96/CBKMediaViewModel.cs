/*
 * Lets the user edit the media action of one combo-key slot and writes that action to the
 * connected device. Loading the page runs OPEN, which copies the slot's media setting from
 * NavigationViewModel's program into tmp_media_key and shows it as one checked entry in
 * MediaKey_Checked. MeidaKeyCmd then rewrites tmp_media_key from a name string. SAVE stores the
 * result in the program and queues three rows into the active connection's circular send buffer.
 * The slot is always ComboKeyProgViewModel's new_cbk_index, and the trigger keys and mode come
 * from CBKTrigViewModel.Instance.cur_cbk, so both must be set before SAVE.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.Mix96
{
    public class CBKMediaViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the shared instance; the getter creates it on first access, and the
        /// setter can replace it. Instances built through the public constructor stay separate from
        /// it unless assigned here.
        /// </summary>
        private static Mix96.CBKMediaViewModel _instance;
        public static Mix96.CBKMediaViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Mix96.CBKMediaViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// Working media setting between OPEN and SAVE: OPEN fills it from the program slot,
        /// MeidaKeyCmd_Execute edits its index and data, and SAVE passes it to SendMediaData.
        /// </summary>
        MediaKey tmp_media_key;
        private RelayCommand meidiaKeyCmd;
        /// <summary>
        /// One flag per selectable media action: positions 0 to 8 follow the callback values TMMD,
        /// MUTE, VOLU, VOLD, STOP, NEXT, BACK, PLAY and PAUSE, and positions 9 to 11 follow the
        /// mode values NULL, SHIFT and WIN.
        /// </summary>
        private bool[] mediaKey_checked = new bool[15];

        public CBKMediaViewModel()
        {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }
        
        /// <summary>
        /// The setter raises the change only when the whole array is replaced. In-place writes do
        /// not raise it, so OPEN raises it explicitly after marking an entry, and the unload
        /// clearing is not announced.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get { return mediaKey_checked; }
            set 
            { 
                mediaKey_checked = value;
                RaisePropertyChanged("MediaKey_Checked");
            }
        }

       
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs OPEN through PageCmd, which parses the command name.
            PageCmd.Execute(MediaModePageCmd.OPEN.ToString());
        }

        /// <summary>
        /// Deselects the current key, clears pressed keys and resets every flag, so that the next
        /// OPEN, which only sets one flag to true, starts from an all-false array.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            ComboKeyProgViewModel.Instance.KeyDownClear();
            // Clears the array in place without raising MediaKey_Checked; the view picks up the
            // cleared state when OPEN raises the change on the next visit.
            for (int i = 0; i < mediaKey_checked.Length; i++)
            {
                mediaKey_checked[i] = false;
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MediaModePageCmd member, matched
            // case-insensitively; any other text makes Enum.Parse throw before the switch runs.
            MediaModePageCmd media_page_cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (media_page_cmd)
            {
                case MediaModePageCmd.OPEN:
                    // Takes the slot's media through Clone, so later button presses edit
                    // tmp_media_key and not the stored program until SAVE writes it back.
                    tmp_media_key = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();
                    // Turns the stored index/data pair into one checked flag. For example, index
                    // MEDIA_CSC_CLLBK with data VOLU sets position 2. A data value matching none
                    // of the listed cases leaves every flag false.
                    if (tmp_media_key.index == (int)MediaFnCmd.MEDIA_CSC_CLLBK)
                    {
                        switch (tmp_media_key.data)
                        {
                            case (int)MediaCscCllbk.TMMD:
                                mediaKey_checked[0] = true;
                                break;
                            case (int)MediaCscCllbk.MUTE:
                                mediaKey_checked[1] = true;
                                break;
                            case (int)MediaCscCllbk.VOLU:
                                mediaKey_checked[2] = true;
                                break;
                            case (int)MediaCscCllbk.VOLD:
                                mediaKey_checked[3] = true;
                                break;
                            case (int)MediaCscCllbk.STOP:
                                mediaKey_checked[4] = true;
                                break;
                            case (int)MediaCscCllbk.NEXT:
                                mediaKey_checked[5] = true;
                                break;
                            case (int)MediaCscCllbk.BACK:
                                mediaKey_checked[6] = true;
                                break;
                            case (int)MediaCscCllbk.PLAY:
                                mediaKey_checked[7] = true;
                                break;
                            case (int)MediaCscCllbk.PAUSE:
                                mediaKey_checked[8] = true;
                                break;
                        }
                    }
                    // A mode setting maps to positions 9 to 11; because the index cannot equal
                    // both commands, at most one flag is set per OPEN.
                    if (tmp_media_key.index == (int)MediaFnCmd.MEDIA_CSE_MODE)
                    {
                        switch (tmp_media_key.data)
                        {
                            case (int)MediaCseMode.NULL:
                                mediaKey_checked[9] = true;
                                break;
                            case (int)MediaCseMode.SHIFT:
                                mediaKey_checked[10] = true;
                                break;
                            case (int)MediaCseMode.WIN:
                                mediaKey_checked[11] = true;
                                break;
                        }
                    }
                    // Needed because the writes above change the existing array in place, which
                    // the property setter does not see.
                    RaisePropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                // Saves, then deselects the current key but leaves IsEnabled unchanged. If no
                // connection is selected, SendMediaData does nothing, but the key is still
                // deselected.
                case MediaModePageCmd.SAVE:
                    SendMediaData();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }

                    break;
                // Disables the page and deselects the key without writing tmp_media_key anywhere,
                // so unsaved edits are dropped on the next OPEN.
                case MediaModePageCmd.CLOSE:
                    IsEnabled = false;
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }
       
        /// <summary>
        /// Command exposed for the media buttons; the constructor binds it to MeidaKeyCmd_Execute.
        /// </summary>
        public RelayCommand MeidaKeyCmd
        {
            get
            {
                return meidiaKeyCmd;
            }
            set
            {
                meidiaKeyCmd = value;
            }
        }
        /// <summary>
        /// Sets both index and data of tmp_media_key, so it depends on OPEN having filled
        /// tmp_media_key first.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            // Calls ToString on the parameter, so a null parameter throws here.
            string media_key = parameter.ToString();
            // Names are matched case-sensitively. An unknown name changes nothing, and the
            // checkbox flags are not updated by this method.
            switch (media_key)
            {
                case "TMMD":
                    tmp_media_key.index = (byte)MediaFnCmd.MEDIA_CSC_CLLBK;
                    tmp_media_key.data = (byte)MediaCscCllbk.TMMD;
                    break;
                case "MUTE":
                    tmp_media_key.index = (byte)MediaFnCmd.MEDIA_CSC_CLLBK;
                    tmp_media_key.data = (byte)MediaCscCllbk.MUTE;
                    break;
                case "VOLU":
                    tmp_media_key.index = (byte)MediaFnCmd.MEDIA_CSC_CLLBK;
                    tmp_media_key.data = (byte)MediaCscCllbk.VOLU;
                    break;
                case "VOLD":
                    tmp_media_key.index = (byte)MediaFnCmd.MEDIA_CSC_CLLBK;
                    tmp_media_key.data = (byte)MediaCscCllbk.VOLD;
                    break;
                case "STOP":
                    tmp_media_key.index = (byte)MediaFnCmd.MEDIA_CSC_CLLBK;
                    tmp_media_key.data = (byte)MediaCscCllbk.STOP;
                    break;
                case "NEXT":
                    tmp_media_key.index = (byte)MediaFnCmd.MEDIA_CSC_CLLBK;
                    tmp_media_key.data = (byte)MediaCscCllbk.NEXT;
                    break;
                case "BACK":
                    tmp_media_key.index = (byte)MediaFnCmd.MEDIA_CSC_CLLBK;
                    tmp_media_key.data = (byte)MediaCscCllbk.BACK;
                    break;
                case "PLAY":
                    tmp_media_key.index = (byte)MediaFnCmd.MEDIA_CSC_CLLBK;
                    tmp_media_key.data = (byte)MediaCscCllbk.PLAY;
                    break;
                case "PAUSE":
                    tmp_media_key.index = (byte)MediaFnCmd.MEDIA_CSC_CLLBK;
                    tmp_media_key.data = (byte)MediaCscCllbk.PAUSE;
                    break;
                case "NULL":
                    tmp_media_key.index = (byte)MediaFnCmd.MEDIA_CSE_MODE;
                    tmp_media_key.data = (byte)MediaCseMode.NULL;
                    break;
                case "SHIFT":
                    tmp_media_key.index = (byte)MediaFnCmd.MEDIA_CSE_MODE;
                    tmp_media_key.data = (byte)MediaCseMode.SHIFT;
                    break;
                case "WIN":
                    tmp_media_key.index = (byte)MediaFnCmd.MEDIA_CSE_MODE;
                    tmp_media_key.data = (byte)MediaCseMode.WIN;
                    break;
            }
        }
        /// <summary>
        /// Writes the slot into the program and queues three rows in the connection's send buffer:
        /// two rows with the six trigger keys and one row with the slot settings and cmd. It uses
        /// fastConnList[conn_index] without checking conn_index, so callers must ensure a
        /// connection is selected.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd)
        {
            ushort cnt_step;
            // Copies exactly six trigger keys from the trigger page's current combo key into the
            // slot.
            for (int i = 0; i < 6; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];
            }
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();
            // The step count returned here is sent in bytes 3 and 4 of all three rows.
            cnt_step = ComboKeyProgViewModel.Instance.UpdateCntStep();
            // Two rows of three trigger keys each: n = 0 carries keys 0 to 2, and n = 1 carries
            // keys 3 to 5.
            for (int n = 0; n < 2; n++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
                // The ushort is split low byte first. For example, cnt_step 0x0123 gives byte 3 =
                // 0x23 and byte 4 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt_step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((cnt_step >> 8) & 0xFF);
                // Byte 2 holds the row number, 1 or 2, which tells the two trigger rows apart from
                // the final row, whose byte 2 is cmd.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(n + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // Each key takes four bytes, low byte first, starting at byte 8 + 4·(j − 3n). For
                // example, on row n = 1, key 4 lands at bytes 12 to 15, and a value 0x00012345 is
                // written as 0x45, 0x23, 0x01, 0x00.
                for (int j = n * 3; j < (n * 3) + 3; j++)
                {
                    if (j < 6)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (8 + ((j - (n * 3)) * 4))] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (9 + ((j - (n * 3)) * 4))] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8) & 0xFF);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (10 + ((j - (n * 3)) * 4))] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16) & 0xFF);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (11 + ((j - (n * 3)) * 4))] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24) & 0xFF);
                    }
                }

                // The buffer is used as a ring of 512 rows. If writeAddr starts at 511, the three
                // rows go to 511, 0 and 1, and writeAddr ends at 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }


            // Final row: same header and step count as the trigger rows, followed by the slot
            // settings.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt_step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((cnt_step >> 8) & 0xFF);
            // Byte 5 carries the program's key count, which only this row sends.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            // Byte 2 is the caller's command, for example CBK_SET from the private overload.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Runs only when a connection is selected (conn_index is not -1). It lowers EnabledLevel,
        /// resets the slot with the two reset calls, refills the slot and queues it with CBK_SET,
        /// and then refreshes the list.
        /// </summary>
        private void SendMediaData()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // new_cbk_index is cast to byte here and below, so only values from 0 to 255 keep
                // naming the same slot in the program and in byte 6 of the rows.
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                // Runs after both resets, so the slot's trigger keys, mode and media are then set
                // again from cur_cbk and tmp_media_key.
                SendMediaData(tmp_media_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
    }
}

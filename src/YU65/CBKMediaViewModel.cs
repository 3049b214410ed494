/*
 * Lets the user pick a media or launch function for one combo-key slot of the keyboard and sends
 * that choice to the device. OPEN takes a copy of the slot's stored media entry and marks its
 * checkbox flag. Button clicks through MeidaKeyCmd rewrite that copy, and SAVE resets the slot,
 * adds the trigger keys and mode from CBKTrigViewModel, and queues three HID reports in the
 * connection's circular send buffer. State is shared with NavigationViewModel (program table,
 * connections), ComboKeyProgViewModel (selected slot, current key) and CBKTrigViewModel. OPEN must
 * run before any button command or save, because it sets the working copy.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.YU65
{
    public class CBKMediaViewModel : ViewModelBase
    {
        #region Singleton

        /// <summary>
        /// Instance creates the object on first read. The setter can replace it, and after
        /// assigning null the next read builds a fresh one.
        /// </summary>
        private static CBKMediaViewModel instance;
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
            set { instance = value; }
        }

        #endregion

        /// <summary>
        /// Each flag is indexed by a Yu65MediaKeyType value cast to byte. Flags are set to true
        /// only by OPEN and cleared only in UnloadedCmd_Execute.
        /// </summary>
        private bool[] mediaKeyChecked = new bool[15];    //MeidaButton的Check属性集合,响应顺序CD~eMail

        /// <summary>
        /// Working copy of the selected slot's media entry. It is null until the first OPEN, is
        /// rewritten by MeidaKeyCmd_Execute and is sent by SaveMediaKey.
        /// </summary>
        private MediaKey mediaKey;

        private RelayCommand meidaKeyCmd;


        public CBKMediaViewModel()
        {
            // Wires the button command to MeidaKeyCmd_Execute, which receives the button's
            // parameter text.
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        /// <summary>
        /// Only replacing the whole array raises the change event here. Element writes made
        /// elsewhere notify nothing on their own, which is why OPEN raises the event itself.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get { return mediaKeyChecked; }
            set
            {
                mediaKeyChecked = value;
                RaisePropertyChanged("MediaKey_Checked");
            }
        }

        /// <summary>
        /// Sends the "OPEN" text through PageCmd. It matches the OPEN case below, so each load of
        /// the view reads the slot again.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Drops the key selection and its key-down state, then clears the flags in place. The
        /// clearing is needed because OPEN only ever sets one flag to true. Without it, a flag left
        /// from an earlier visit would stay checked next to the new one.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();

            for (int i = 0; i < mediaKeyChecked.Length; i++)
                mediaKeyChecked[i] = false;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" and "OPEN" both match. Text that names no
            // MediaModePageCmd member makes Enum.Parse throw, and a parameter that is not a string
            // fails the cast.
            MediaModePageCmd pageCmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), ((string)parameter), true);

            switch (pageCmd)
            {
                case MediaModePageCmd.OPEN:
                    // The page works on the Clone() result, so button edits stay in mediaKey. They
                    // reach the program table only when SAVE runs SendMediaData.
                    this.mediaKey = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();

                    // The index byte picks the code table that data is matched against, and each
                    // branch compares data only with its own table. If the index is neither
                    // CONSUMER nor LANCH, or the code matches no case, no flag is set and every
                    // button shows unchecked.
                    if (this.mediaKey.index == (byte)MediaKeyIndex.CONSUMER)
                    {
                        switch (this.mediaKey.data)
                        {
                            case (byte)Yu65MeidaCONSUMERCode.CD:
                                mediaKeyChecked[(byte)RenraDex.Keyboard.YU65.Yu65MediaKeyType.CD] = true;
                                break;

                            case ((byte)Yu65MeidaCONSUMERCode.BACK):
                                mediaKeyChecked[(byte)RenraDex.Keyboard.YU65.Yu65MediaKeyType.BACK] = true;
                                break;

                            case ((byte)Yu65MeidaCONSUMERCode.PAUSE):
                                mediaKeyChecked[(byte)RenraDex.Keyboard.YU65.Yu65MediaKeyType.PAUSE] = true;
                                break;

                            case ((byte)Yu65MeidaCONSUMERCode.NEXT):
                                mediaKeyChecked[(byte)RenraDex.Keyboard.YU65.Yu65MediaKeyType.NEXT] = true;
                                break;

                            case ((byte)Yu65MeidaCONSUMERCode.STOP):
                                mediaKeyChecked[(byte)RenraDex.Keyboard.YU65.Yu65MediaKeyType.STOP] = true;
                                break;

                            case ((byte)Yu65MeidaCONSUMERCode.SHUT):
                                mediaKeyChecked[(byte)RenraDex.Keyboard.YU65.Yu65MediaKeyType.SHUT] = true;
                                break;

                            case ((byte)Yu65MeidaCONSUMERCode.ADD):
                                mediaKeyChecked[(byte)RenraDex.Keyboard.YU65.Yu65MediaKeyType.ADD] = true;
                                break;

                            case ((byte)Yu65MeidaCONSUMERCode.DCR):
                                mediaKeyChecked[(byte)RenraDex.Keyboard.YU65.Yu65MediaKeyType.DCR] = true;
                                break;

                            case ((byte)Yu65MeidaCONSUMERCode.MUTE):
                                mediaKeyChecked[(byte)RenraDex.Keyboard.YU65.Yu65MediaKeyType.MUTE] = true;
                                break;
                        }
                    }
                    else if (this.mediaKey.index == ((byte)MediaKeyIndex.LANCH))
                    {
                        switch (this.mediaKey.data)
                        {
                            case ((byte)Yu65MeidaLANCHCode.Kernel):
                                mediaKeyChecked[(byte)RenraDex.Keyboard.YU65.Yu65MediaKeyType.Kernel] = true;
                                break;

                            case ((byte)Yu65MeidaLANCHCode.MAIL):
                                mediaKeyChecked[(byte)RenraDex.Keyboard.YU65.Yu65MediaKeyType.MAIL] = true;
                                break;

                            case ((byte)Yu65MeidaLANCHCode.FILE):
                                mediaKeyChecked[(byte)RenraDex.Keyboard.YU65.Yu65MediaKeyType.FILE] = true;
                                break;
                        }
                    }

                    // The elements were changed in place, so the event is raised by hand to make
                    // bindings read the array again.
                    RaisePropertyChanged("MediaKey_Checked");
                    this.IsEnabled = true;

                    break;

                case MediaModePageCmd.SAVE:
                    // SaveMediaKey does nothing when no connection is selected, but the current
                    // key is still deselected. Unlike CLOSE, IsEnabled is left as it is.
                    SaveMediaKey();

                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;

                case MediaModePageCmd.CLOSE:
                    // Disables the page without sending anything, so edits in mediaKey are dropped
                    // until the next OPEN takes a new copy.
                    this.IsEnabled = false;
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }

                    break;
            }
        }

        public RelayCommand MeidaKeyCmd
        {
            get { return meidaKeyCmd; }
            set { meidaKeyCmd = value; }
        }

        /// <summary>
        /// Maps the button's parameter text to an index and data pair on the working copy. Matching
        /// is exact and case-sensitive, so "KERNEL" matches but "Kernel" does not, and unknown text
        /// leaves the copy unchanged. Nothing is sent and no flag is touched here. mediaKey is set
        /// by OPEN, so this must run after it.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string _cmd = parameter.ToString();

            switch (_cmd)
            {
                case "CD":
                    mediaKey.index = (byte)MediaKeyIndex.CONSUMER;
                    mediaKey.data = (byte)Yu65MeidaCONSUMERCode.CD;
                    break;

                case "MUTE":
                    mediaKey.index = (byte)MediaKeyIndex.CONSUMER;
                    mediaKey.data = (byte)Yu65MeidaCONSUMERCode.MUTE;
                    break;

                case "ADD":
                    mediaKey.index = (byte)MediaKeyIndex.CONSUMER;
                    mediaKey.data = (byte)Yu65MeidaCONSUMERCode.ADD;
                    break;

                case "DCR":
                    mediaKey.index = (byte)MediaKeyIndex.CONSUMER;
                    mediaKey.data = (byte)Yu65MeidaCONSUMERCode.DCR;
                    break;

                case "BACK":
                    mediaKey.index = (byte)MediaKeyIndex.CONSUMER;
                    mediaKey.data = (byte)Yu65MeidaCONSUMERCode.BACK;
                    break;

                case "STOP":
                    mediaKey.index = (byte)MediaKeyIndex.CONSUMER;
                    mediaKey.data = (byte)Yu65MeidaCONSUMERCode.STOP;
                    break;

                case "PAUSE":
                    mediaKey.index = (byte)MediaKeyIndex.CONSUMER;
                    mediaKey.data = (byte)Yu65MeidaCONSUMERCode.PAUSE;
                    break;

                case "NEXT":
                    mediaKey.index = (byte)MediaKeyIndex.CONSUMER;
                    mediaKey.data = (byte)Yu65MeidaCONSUMERCode.NEXT;
                    break;

                case "SHUT":
                    mediaKey.index = (byte)MediaKeyIndex.CONSUMER;
                    mediaKey.data = (byte)Yu65MeidaCONSUMERCode.SHUT;
                    break;

                case "KERNEL":
                    mediaKey.index = (byte)MediaKeyIndex.LANCH;
                    mediaKey.data = (byte)Yu65MeidaLANCHCode.Kernel;
                    break;

                case "MAIL":
                    mediaKey.index = (byte)MediaKeyIndex.LANCH;
                    mediaKey.data = (byte)Yu65MeidaLANCHCode.MAIL;
                    break;

                case "FILE":
                    mediaKey.index = (byte)MediaKeyIndex.LANCH;
                    mediaKey.data = (byte)Yu65MeidaLANCHCode.FILE;
                    break;
            }
        }

        /// <summary>
        /// Writes the trigger keys, mode and media into the program table entry at index, then
        /// queues three reports. The first two carry the trigger keys and the third carries cmd,
        /// the key count, the active flag, the mode and the media pair. Every report starts with
        /// MASTER_PROC and CBK in bytes 0 and 1, and holds the slot number in byte 6.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd)
        {
            UInt16 _cbk_len;

            // Copies the five triggers from CBKTrigViewModel.cur_cbk into the table entry. From
            // here on the packets read the table, not the trigger page.
            for (int i = 0; i < 5; i++)
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];

            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;

            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;

            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();

            // UpdateCntStep returns a 16-bit length that goes into bytes 3 and 4 of every report,
            // low byte first. For example, 0x0123 is written as 0x23, then 0x01.
            _cbk_len = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Two trigger reports are built. Byte 2 holds the report number, 1 or 2, so the
            // reports can be told apart.
            for (int cnt = 0; cnt < 2; cnt++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(_cbk_len);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((_cbk_len) >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(cnt + 1);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                // With cnt 0, k runs 0 to 2 and lands in columns 8, 12 and 16. With cnt 1, k runs
                // 3 to 5, but the k < 5 test skips 5, so keys 3 and 4 land in columns 8 and 12.
                // Each 32-bit trigger value is spread over four bytes, low byte first.
                for (int k = cnt * 3; k < cnt * 3 + 3; k++)
                {
                    if (k < 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (k - cnt * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[k];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (k - cnt * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[k] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (k - cnt * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[k] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (k - cnt * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[k] >> 24);
                    }
                }

                // Moves to the next row of the send buffer. From row 511, adding 1 gives 512, and
                // % 512 brings it back to 0, so the buffer is used as a ring of 512 rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += (byte)1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // The closing report repeats the header and length. Byte 5 carries the program's
            // key_cnt.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(_cbk_len);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((_cbk_len) >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;

            // Byte 2 holds the command here instead of a report number. SaveMediaKey passes
            // CBK_SET.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            // is_actived was set to 1 at the top of this method, so the report always marks the
            // slot as active.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;

            // Bytes 9 and 10 carry the media index and code table value, read back from the table
            // entry just written. They are not taken from the _media_key argument directly.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;

            // Same advance and wrap as above, so three rows are used in total per call.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += (byte)1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Runs only when conn_index is not -1, since the reports go to fastConnList[conn_index].
        /// The program and mode of the slot are reset first. SendMediaData then rewrites that
        /// entry's triggers, mode and media and queues the reports, and UpdateCBKList runs last so
        /// the list shows the entry after it is written.
        /// </summary>
        private void SaveMediaKey()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is decremented on MainWindowViewModel before any work starts. The
                // change is skipped when no connection is selected.
                MainWindowViewModel.Instance.EnabledLevel--;
                // new_cbk_index is cast to byte here and in the send call. The same value chooses
                // the table entry and fills byte 6 of every report.
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                SendMediaData(mediaKey, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);

                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
    }
}

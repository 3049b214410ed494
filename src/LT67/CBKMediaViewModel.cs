/*
 * Edits the media or system key assigned to one combo-key slot and sends it to the connected
 * device. OPEN clones the stored media key of the slot picked by
 * ComboKeyProgViewModel.new_cbk_index and marks the matching checkbox flag. Button presses then
 * rewrite only that clone through MeidaKeyCmd_Execute. SAVE goes through _save_data, which first
 * checks for a connection, then resets the slot, writes the trigger keys, mode and the clone into
 * it through SendMediaData, and queues three rows into the device's 512-row send ring. Unloading
 * clears the key selection and every flag, so each visit starts fresh.
 */
using RenraDex.Keyboard.Class;
using RenraDex.Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.LT67
{
    public class CBKMediaViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily by the Instance getter; the setter can replace it.
        /// </summary>
        private static CBKMediaViewModel _instance;

        public CBKMediaViewModel()
        {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        public static CBKMediaViewModel Instance
        {
            get
            {
                if (_instance == null)

                    _instance = new CBKMediaViewModel();

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Working copy of the slot's media key. Edits land here and reach cbkProg only when SAVE
        /// passes it to SendMediaData, which stores its own clone.
        /// </summary>
        private MediaKey _media_key_cur;
        /// <summary>
        /// One flag per checkbox. OPEN sets at most one of flags 0 to 11: nine consumer codes and
        /// three system codes. Flags 12 to 14 are never set here.
        /// </summary>
        bool[] _mediaKey_checked = new bool[15];
        RelayCommand _media_key_cmd;
        public bool[] MediaKey_Checked
        {
            get { return _mediaKey_checked; }
            set { _mediaKey_checked = value; RaisePropertyChanged("MediaKey_Checked"); }
        }
        public override void LoadedCmd_Execute(object parameter) //page loaded command
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter) //page unloaded command
        {
            // Clears the highlighted key and held keys on the combo-key page, then clears every
            // flag in place. No notification is raised here; the change reaches bindings at the
            // next OPEN's RaisePropertyChanged.
            if (ComboKeyProgViewModel.Instance.curKey != null)
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            ComboKeyProgViewModel.Instance.KeyDownClear(); ;
            for (int i = 0; i < _mediaKey_checked.Length; i++)
                _mediaKey_checked[i] = false;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MediaModePageCmd, in any letter case.
            // Otherwise Enum.Parse throws.
            MediaModePageCmd cmd = ((MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true));
            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    // The stored key is cloned, so pressing buttons and then CLOSE leaves cbkProg
                    // untouched.
                    _media_key_cur = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();
                    // A flag is set only when both index and data match a listed case. For
                    // example, Consumer with CC_MUTE sets flag 5. A code missing from the switch
                    // leaves every flag false.
                    if (_media_key_cur.index == (byte)MEDIA_INDEX.Consumer)
                    {
                        switch (_media_key_cur.data)
                        {
                            case (byte)Consumer_Type.CC_MY_COMPUTER:
                                _mediaKey_checked[0] = true;
                                break;
                            case (byte)Consumer_Type.CC_CALCULATOR:
                                _mediaKey_checked[1] = true;
                                break;
                            case (byte)Consumer_Type.CC_EMAIL:
                                _mediaKey_checked[2] = true;
                                break;
                            case (byte)Consumer_Type.CC_PLAY_PAUSE:
                                _mediaKey_checked[3] = true;
                                break;
                            case (byte)Consumer_Type.CC_STOP:
                                _mediaKey_checked[4] = true;
                                break;
                            case (byte)Consumer_Type.CC_MUTE:
                                _mediaKey_checked[5] = true;
                                break;
                            case (byte)Consumer_Type.CC_VOLUME_UP:
                                _mediaKey_checked[6] = true;
                                break;
                            case (byte)Consumer_Type.CC_VOLUME_DOWN:
                                _mediaKey_checked[7] = true;
                                break;
                            case (byte)Consumer_Type.CC_SEARCH:
                                _mediaKey_checked[8] = true;
                                break;
                        }
                    }
                    else if (_media_key_cur.index == (byte)MEDIA_INDEX.System)
                    {
                        switch (_media_key_cur.data)
                        {
                            case (byte)HidCode_System.LOGOFF:
                                _mediaKey_checked[9] = true;
                                break;
                            case (byte)HidCode_System.REST:
                                _mediaKey_checked[10] = true;
                                break;
                            case (byte)HidCode_System.PD:
                                _mediaKey_checked[11] = true;
                                break;
                        }
                    }
                    // The array is changed in place, so the notification is raised explicitly to
                    // make bindings read it again.
                    RaisePropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                // SAVE sends only if a device is connected and clears the selection, but it leaves
                // IsEnabled as it was. CLOSE disables the page without sending anything.
                case MediaModePageCmd.SAVE:
                    _save_data();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                case MediaModePageCmd.CLOSE:
                    IsEnabled = false;
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
            }
        }
        public RelayCommand MeidaKeyCmd
        {
            get { return _media_key_cmd; }
            set { _media_key_cmd = value; }
        }
        public void MeidaKeyCmd_Execute(object parameter)
        {
            // Each button name sets an index and data pair. For example, "VOLUMEUP" gives Consumer
            // with CC_VOLUME_UP, which OPEN would show as flag 6. An unlisted name leaves the key
            // unchanged, and a null parameter throws at ToString.
            string key = parameter.ToString();
            switch (key)
            {
                case "LOCK":
                    _media_key_cur.index = (byte)MEDIA_INDEX.System;
                    _media_key_cur.data = (byte)HidCode_System.LOGOFF;
                    break;
                case "BACKWARD":
                    _media_key_cur.index = (byte)MEDIA_INDEX.System;
                    _media_key_cur.data = (byte)HidCode_System.REST;
                    break;
                case "AIRPLANE":
                    _media_key_cur.index = (byte)MEDIA_INDEX.System;
                    _media_key_cur.data = (byte)HidCode_System.PD;
                    break;
                case "MYCOM":
                    _media_key_cur.index = (byte)MEDIA_INDEX.Consumer;
                    _media_key_cur.data = (byte)Consumer_Type.CC_MY_COMPUTER;
                    break;
                case "CALCULATOR":
                    _media_key_cur.index = (byte)MEDIA_INDEX.Consumer;
                    _media_key_cur.data = (byte)Consumer_Type.CC_CALCULATOR;
                    break;
                case "MAIL":
                    _media_key_cur.index = (byte)MEDIA_INDEX.Consumer;
                    _media_key_cur.data = (byte)Consumer_Type.CC_EMAIL;
                    break;
                case "SEARCH":
                    _media_key_cur.index = (byte)MEDIA_INDEX.Consumer;
                    _media_key_cur.data = (byte)Consumer_Type.CC_SEARCH;
                    break;
                case "PLAY":
                    _media_key_cur.index = (byte)MEDIA_INDEX.Consumer;
                    _media_key_cur.data = (byte)Consumer_Type.CC_PLAY_PAUSE;
                    break;
                case "STOP":
                    _media_key_cur.index = (byte)MEDIA_INDEX.Consumer;
                    _media_key_cur.data = (byte)Consumer_Type.CC_STOP;
                    break;
                case "MUTE":
                    _media_key_cur.index = (byte)MEDIA_INDEX.Consumer;
                    _media_key_cur.data = (byte)Consumer_Type.CC_MUTE;
                    break;
                case "VOLUMEUP":
                    _media_key_cur.index = (byte)MEDIA_INDEX.Consumer;
                    _media_key_cur.data = (byte)Consumer_Type.CC_VOLUME_UP;
                    break;
                case "VOLUMEDOWN":
                    _media_key_cur.index = (byte)MEDIA_INDEX.Consumer;
                    _media_key_cur.data = (byte)Consumer_Type.CC_VOLUME_DOWN;
                    break;
            }
        }
        /// <summary>
        /// Commits the five trigger keys and the mode from CBKTrigViewModel.cur_cbk, plus a clone
        /// of _media_key, into slot index, and marks the slot active. It then queues two trigger
        /// rows and one settings row. It indexes fastConnList by conn_index with no check and takes
        /// no lock, so callers must first make sure a device is connected.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd)
        {
            UInt16 cnt_step; 
            
            for (int i = 0; i < 5; i++)
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();
            // cnt_step goes into every row as two bytes, low byte at offset 3 and high byte at
            // offset 4. For example, 0x0123 is written as 0x23 then 0x01.
            cnt_step = ComboKeyProgViewModel.Instance.UpdateCntStep();
            // Two trigger rows are written, with byte 2 set to 1 or 2 to number them. Row 1
            // carries trigger keys 0 to 2 and row 2 carries keys 3 and 4.
            for (int r = 0; r < 2; r++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt_step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt_step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(r + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // Each trigger key takes four little-endian bytes starting at offset 8. For
                // example, r=1 and i=4 gives 8+(4-3)*4=12, so that key fills offsets 12 to 15.
                // With r=1, i=5 fails the i<5 test, so row 2 fills only offsets 8 to 15.
                for (int i = r * 3; i < r * 3 + 3; i++)
                {
                    if (i < 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (i - r * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[i];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (i - r * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (i - r * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (i - r * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 24);
                    }
                }
                // Each row is finished before writeAddr moves on, and the index wraps at 512, as
                // in the final row below.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            // Final row: cmd at offset 2, cnt_step at 3 and 4, key_cnt at 5, slot at 6, the active
            // flag at 7, mode at 8, and the media index and data at 9 and 10.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt_step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt_step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt; //CBK_PROG
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index; //index
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        private void _save_data()
        {
            // With no device connected nothing happens. This check is what keeps SendMediaData
            // from indexing fastConnList with -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--; ;
                // Both reset calls run on the slot before SendMediaData writes its new values into
                // it. UpdateCBKList runs last, after the slot holds the saved key.
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                SendMediaData(_media_key_cur, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
    }
}

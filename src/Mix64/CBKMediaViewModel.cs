/*
 * Edits the media-key setting of one combo key and sends it to the connected HID device. On open,
 * it clones the media entry of the combo key at ComboKeyProgViewModel's new_cbk_index and turns
 * its index/data pair into one checked button slot. Button commands then rewrite that working
 * copy. On save, the copy is written into the shared program in NavigationViewModel and three rows
 * are queued in the device's 512-row send ring buffer. mediaKeyTmp is only assigned by OPEN, so
 * OPEN has to run before the buttons or SAVE use it. Unloading clears the checked flags and the
 * selection of the current key.
 */
using System;

using System.Windows;
using System.Windows.Input;

using System.Timers;

using RenraDex.Helpers;
using RenraDex.Keyboard;

namespace RenraDex.Keyboard.Mix64
{
    public class CBKMediaViewModel : ViewModelBase
    {
        static private CBKMediaViewModel _Instance = null;
        /// <summary>
        /// Creates an instance on the first get if none is set. The setter can replace the instance
        /// or set it to null, and a null is replaced by a fresh instance on the next get.
        /// </summary>
        static public CBKMediaViewModel Instance
        {
            set { _Instance = value; }
            get
            {
                if (_Instance == null)
                {
                    _Instance = new CBKMediaViewModel();
                }

                return _Instance;
            }
        }

        #region "Property"

        /// <summary>
        /// Working copy of the selected key's media entry. It is taken with Clone() on OPEN, edited
        /// by MeidaKeyCmd_Execute and passed to SendMediaData by SaveMediaKeyAction.
        /// </summary>
        MediaKey mediaKeyTmp;
        /// <summary>
        /// One flag per media button, indexed by the slot numbers in the OPEN mapping. Slots 0–8
        /// hold index 1 values and slots 9–11 hold index 2 values; the shown code never sets slots
        /// 12–14. The OPEN and unload code write elements in place and bypass this setter.
        /// </summary>
        bool[] _MediaKey_Checked = new bool[15];
        public bool[] MediaKey_Checked { get => _MediaKey_Checked; set { _MediaKey_Checked = value; OnPropertyChanged("MediaKey_Checked"); } }

        #endregion "Property"
        #region "Command"

        /// <summary>
        /// Command for the media buttons. Its parameter is the button name, which
        /// MeidaKeyCmd_Execute turns into an index/data pair.
        /// </summary>
        Helpers.RelayCommand _MeidaKeyCmd; 
        public Helpers.RelayCommand MeidaKeyCmd { get => _MeidaKeyCmd; set => _MeidaKeyCmd = value; }


        #endregion "Command"

        #region "Method"
        public CBKMediaViewModel() : base()
        {
            MeidaKeyCmd = new Helpers.RelayCommand(new Action<object>(MeidaKeyCmd_Execute));
        }

        /// <summary>
        /// Loading the page runs the OPEN branch. Enum.Parse ignores case, so "open" matches
        /// MediaModePageCmd.OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }

        /// <summary>
        /// OPEN only ever sets flags to true. Clearing every flag here is what stops slots from
        /// older opens staying checked the next time the page loads.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // 取消当前鼠标按键的checked状态
            if (ComboKeyProgViewModel.Instance.curKey != null)
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            // KeyDownClear is called on ComboKeyProgViewModel when leaving the page; what it
            // clears is defined there.
            ComboKeyProgViewModel.Instance.KeyDownClear();
            for (int j = 0; j < _MediaKey_Checked.Length; j++)
                _MediaKey_Checked[j] = false;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string: any other type throws InvalidCastException. A name
            // that matches no MediaModePageCmd member throws ArgumentException from Enum.Parse.
            MediaModePageCmd newParameter = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (newParameter)
            {
                case MediaModePageCmd.OPEN:
                    // Takes the media entry of the combo key that ComboKeyProgViewModel currently
                    // points at. The index must be valid for cbkProg.key.
                    mediaKeyTmp = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();
                    // At most one slot is set. For example, index 1 with data 0x10 checks slot 5.
                    // An index other than 1 or 2, or a data value not listed below, leaves every
                    // flag false.
                    if (mediaKeyTmp.index == 1)
                    {
                        switch (mediaKeyTmp.data)
                        {
                            case 0x00:
                                _MediaKey_Checked[0] = true;
                                break;
                            case 0x02:
                                _MediaKey_Checked[1] = true;
                                break;
                            case 0x04:
                                _MediaKey_Checked[2] = true;
                                break;
                            // Data 0x01 maps to slot 3, while 0x02 and 0x04 map to slots 1 and 2.
                            // This matches the button order in MeidaKeyCmd_Execute, where
                            // MEDIA_KEY_04 is data 1.
                            case 0x01:
                                _MediaKey_Checked[3] = true;
                                break;
                            case 0x08:
                                _MediaKey_Checked[4] = true;
                                break;
                            case 0x10:
                                _MediaKey_Checked[5] = true;
                                break;
                            case 0x20:
                                _MediaKey_Checked[6] = true;
                                break;
                            case 0x40:
                                _MediaKey_Checked[7] = true;
                                break;
                            case 0x80:
                                _MediaKey_Checked[8] = true;
                                break;
                        }
                    }
                    else if (mediaKeyTmp.index == 2)
                    {
                        // Index 2 has its own small table: data 0x02 maps to slot 9, 0x08 to slot
                        // 10 and 0x04 to slot 11. These match MEDIA_KEY_10 to MEDIA_KEY_12 in
                        // MeidaKeyCmd_Execute.
                        switch (mediaKeyTmp.data)
                        {
                            case 0x02:
                                _MediaKey_Checked[9] = true;
                                break;
                            case 0x08:
                                _MediaKey_Checked[10] = true;
                                break;
                            case 0x04:
                                _MediaKey_Checked[11] = true;
                                break;
                        }
                    }
                    // The elements were changed in place, so the change is announced here
                    // explicitly.
                    OnPropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;

                case MediaModePageCmd.SAVE:
                    // Saving does nothing when no device is connected, but the current key is
                    // still deselected below.
                    SaveMediaKeyAction();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;

                case MediaModePageCmd.CLOSE:
                    // Disables the page and drops the key selection without sending anything. Any
                    // edits made to mediaKeyTmp are left unsaved.
                    IsEnabled = false;
                    // 取消当前鼠标按键的checked状态
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
            }
        }

        /// <summary>
        /// Sets the working copy from a button name. For example, MEDIA_KEY_11 gives index 2 with
        /// data 8, which OPEN maps back to slot 10. An unknown name leaves mediaKeyTmp unchanged.
        /// The checked flags are not touched here.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            String newParameter = parameter.ToString();
            switch (newParameter)
            {
                case "MEDIA_KEY_01":
                    mediaKeyTmp.index = 1;
                    mediaKeyTmp.data = 0;
                    break;
                case "MEDIA_KEY_02":
                    mediaKeyTmp.index = 1;
                    mediaKeyTmp.data = 2;
                    break;
                case "MEDIA_KEY_03":
                    mediaKeyTmp.index = 1;
                    mediaKeyTmp.data = 4;
                    break;
                case "MEDIA_KEY_04":
                    mediaKeyTmp.index = 1;
                    mediaKeyTmp.data = 1;
                    break;
                case "MEDIA_KEY_05":
                    mediaKeyTmp.index = 1;
                    mediaKeyTmp.data = 8;
                    break;
                case "MEDIA_KEY_06":
                    mediaKeyTmp.index = 1;
                    mediaKeyTmp.data = 16;
                    break;
                case "MEDIA_KEY_07":
                    mediaKeyTmp.index = 1;
                    mediaKeyTmp.data = 32;
                    break;
                case "MEDIA_KEY_08":
                    mediaKeyTmp.index = 1;
                    mediaKeyTmp.data = 64;
                    break;
                case "MEDIA_KEY_09":
                    mediaKeyTmp.index = 1;
                    mediaKeyTmp.data = 128;
                    break;
                case "MEDIA_KEY_10":
                    mediaKeyTmp.index = 2;
                    mediaKeyTmp.data = 2;
                    break;
                case "MEDIA_KEY_11":
                    mediaKeyTmp.index = 2;
                    mediaKeyTmp.data = 8;
                    break;
                case "MEDIA_KEY_12":
                    mediaKeyTmp.index = 2;
                    mediaKeyTmp.data = 4;
                    break;
            }
        }

        /// <summary>
        /// Writes the edited key into the program entry at index, then appends three rows to the
        /// ring buffer. The first two rows carry the five trigger keys, and the last row carries
        /// cmd and the key's settings.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd)
        {
            ushort cnt_all;
            // The five trigger keys come from CBKTrigViewModel's cur_cbk, not from this page. They
            // are copied into the program before anything is sent, because the rows below read
            // them back from cbkProg.
            for (int i = 0; i < 5; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];
            }
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;

            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();

            // cnt_all is read once, after the entry is filled in, and the same value is written
            // into bytes 3–4 of all three rows.
            cnt_all = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Writes two trigger rows. Bytes 0–1 hold 0x08 and 0x0D, byte 2 holds the row number
            // (1 or 2), bytes 3–4 hold cnt_all low byte first, and byte 6 holds the key index. For
            // example, cnt_all 300 (0x012C) is stored as 0x2C and then 0x01.
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt_all;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt_all >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // Row 1 carries trigger keys 0–2 and row 2 carries keys 3–5. Key 5 does not exist,
                // so the j < 5 check skips it, and row 2 holds only keys 3 and 4.
                for (int j = i * 3; j < i * 3 + 3; j++)
                {
                    if (j < 5)
                    {
                        // Each trigger key takes 4 bytes, starting at offset 8, 12 or 16 of the
                        // row, low byte first. For example, 0x00012345 is stored as 0x45, 0x23,
                        // 0x01, 0x00.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }
                // writeAddr moves to the next row and wraps from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // The final row uses the same 0x08 and 0x0D header, with cmd in byte 2 instead of a
            // row number.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt_all;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt_all >> 8);
            // Byte 5 holds the program's key_cnt and byte 7 holds is_actived, which was set to 1
            // above.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            // Bytes 9 and 10 carry the media index/data pair, for example 1 and 0x10 for the
            // button that OPEN maps to slot 5.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }



        // 保存按键
        private void SaveMediaKeyAction()
        {
            // 是否有设备连接
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel on the main window is lowered before the send sequence starts.
                MainWindowViewModel.Instance.EnabledLevel--;

                // Resets the program and mode of the selected key through ComboKeyProgViewModel
                // before the new media data is sent. new_cbk_index is narrowed to a byte for these
                // calls and for the send.
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                // Sends the working copy with CBK_SET, then refreshes the combo-key list so it
                // shows the updated program.
                SendMediaData(mediaKeyTmp, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }

        #endregion "Method"
    }
}

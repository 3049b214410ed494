/*
 * Edits the media-key action of one combo-key slot and sends it to the connected device. OPEN
 * copies the slot's MediaKey from NavigationViewModel's cbkProg and ticks the matching entry in
 * MediaKey_Checked; button presses through MeidaKeyCmd change only that copy. SAVE goes through
 * CBK_MEDIA_SAVE. It resets the slot through ComboKeyProgViewModel and stores the copy, with
 * trigger keys from CBKTrigViewModel, into cbkProg. It then queues three records into the send
 * ring and refreshes the combo-key list. The slot is always ComboKeyProgViewModel's new_cbk_index,
 * and MediaCmd1 and MediaCmd2 give the array position for each index/data pair.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.M64F
{
    public class CBKMediaViewModel : ViewModelBase
    {
        private static CBKMediaViewModel _Instance;
        /// <summary>
        /// One flag per button in 15 slots; MediaCmd1 uses 0 to 8 and MediaCmd2 uses 9 to 11, so 12
        /// to 14 are not used by either enum.
        /// </summary>
        private bool[] _MediaKey_Checked = new bool[15];
        /// <summary>
        /// Working copy edited by the buttons; set on OPEN and written into the program only on
        /// SAVE.
        /// </summary>
        private MediaKey _mediaKey;
        private RelayCommand _MeidaKeyCmd;

        /// <summary>
        /// Lazily creates one shared instance; the setter lets a caller replace it.
        /// </summary>
        public static CBKMediaViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new CBKMediaViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        public CBKMediaViewModel()
        {
            // Bound once here, so the command exists before any view binds to it.
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        public bool[] MediaKey_Checked
        {
            get { return (_MediaKey_Checked); }
            set
            {
                // Replacing the whole array raises a change, but writing an element in place does
                // not, which is why OPEN raises MediaKey_Checked by hand.
                _MediaKey_Checked = value;
                RaisePropertyChanged("MediaKey_Checked");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Leaving the page deselects the current key, clears the keys held down and unticks
            // every media button, so the next OPEN starts from an all-false array.
            if (ComboKeyProgViewModel.Instance.curKey != null) ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            ComboKeyProgViewModel.Instance.KeyDownClear();
            for (int i = 0; i < MediaKey_Checked.Length; i++)
            {
                MediaKey_Checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; an unknown name throws and a non-string parameter fails the
            // cast.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    // Clone keeps button edits out of cbkProg until SAVE copies the result back.
                    _mediaKey = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();

                    #region 初始化選擇顯示
                    // Maps the stored index/data pair to one tick, e.g. index 0x01 with data 0x10
                    // ticks Volume_Up at position 5; a pair not listed here ticks nothing.
                    if (_mediaKey.index == 0x01)
                    {
                        if (_mediaKey.data == 0x00) MediaKey_Checked[(int)MediaCmd1.None] = true;
                        else if (_mediaKey.data == 0x02) MediaKey_Checked[(int)MediaCmd1.Stop] = true;
                        else if (_mediaKey.data == 0x04) MediaKey_Checked[(int)MediaCmd1.Next] = true;
                        else if (_mediaKey.data == 0x01) MediaKey_Checked[(int)MediaCmd1.Play_Pause] = true;
                        else if (_mediaKey.data == 0x08) MediaKey_Checked[(int)MediaCmd1.Prev] = true;
                        else if (_mediaKey.data == 0x10) MediaKey_Checked[(int)MediaCmd1.Volume_Up] = true;
                        else if (_mediaKey.data == 0x20) MediaKey_Checked[(int)MediaCmd1.Volume_Down] = true;
                        else if (_mediaKey.data == 0x40) MediaKey_Checked[(int)MediaCmd1.Mute] = true;
                        else if (_mediaKey.data == 0x80) MediaKey_Checked[(int)MediaCmd1.Rewind] = true;
                    }
                    else if (_mediaKey.index == 0x02)
                    {
                        // For index 0x02 the data values 0x02, 0x08 and 0x04 map to Exit, End and
                        // Back, positions 9, 10 and 11.
                        if (_mediaKey.data == 0x02) MediaKey_Checked[(int)MediaCmd2.Exit] = true;
                        else if (_mediaKey.data == 0x08) MediaKey_Checked[(int)MediaCmd2.End] = true;
                        else if (_mediaKey.data == 0x04) MediaKey_Checked[(int)MediaCmd2.Back] = true;
                    }
                    #endregion
                    // Needed because the branches above changed array elements in place.
                    RaisePropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // Saves first, then clears the key selection; IsEnabled is left as it is on
                    // this path.
                    CBK_MEDIA_SAVE();
                    if (ComboKeyProgViewModel.Instance.curKey!=null) ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                case MediaModePageCmd.CLOSE:
                    // Closing drops the edited copy without writing it to cbkProg.
                    IsEnabled = false;
                    if (ComboKeyProgViewModel.Instance.curKey != null) ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
            }
        }

        public RelayCommand MeidaKeyCmd
        {
            get { return _MeidaKeyCmd; }
            set { _MeidaKeyCmd = value; }
        }
        /// <summary>
        /// Each button name sets index and data on the working copy only; an unlisted name leaves
        /// it unchanged, MediaKey_Checked is not touched here, and a null parameter throws on
        /// ToString.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string btn = parameter.ToString();
            switch (btn)
            {
                #region 媒體控制鍵1
                // Each index 0x01 button carries a single bit in data, except None, which is 0x00.
                case "MediaKeyButton_None":
                    _mediaKey.index = 0x01;
                    _mediaKey.data = 0x00;
                    break;
                case "MediaKeyButton_Stop":
                    _mediaKey.index = 0x01;
                    _mediaKey.data = 0x02;
                    break;
                case "MediaKeyButton_Next":
                    _mediaKey.index = 0x01;
                    _mediaKey.data = 0x04;
                    break;
                case "MediaKeyButton_Play_Pause":
                    _mediaKey.index = 0x01;
                    _mediaKey.data = 0x01;
                    break;
                case "MediaKeyButton_Prev":
                    _mediaKey.index = 0x01;
                    _mediaKey.data = 0x08;
                    break;
                case "MediaKeyButton_Volume_Up":
                    _mediaKey.index = 0x01;
                    _mediaKey.data = 0x10;
                    break;
                case "MediaKeyButton_Volume_Down":
                    _mediaKey.index = 0x01;
                    _mediaKey.data = 0x20;
                    break;
                case "MediaKeyButton_Mute":
                    _mediaKey.index = 0x01;
                    _mediaKey.data = 0x40;
                    break;
                case "MediaKeyButton_Rewind":
                    _mediaKey.index = 0x01;
                    _mediaKey.data = 0x80;
                    break;
                #endregion
                #region 媒體控制鍵2
                // Index 0x02 buttons reuse data values of index 0x01 buttons, so index is what
                // tells them apart.
                case "MediaKeyButton_Exit":
                    _mediaKey.index = 0x02;
                    _mediaKey.data = 0x02;
                    break;
                case "MediaKeyButton_End":
                    _mediaKey.index = 0x02;
                    _mediaKey.data = 0x08;
                    break;
                case "MediaKeyButton_Back":
                    _mediaKey.index = 0x02;
                    _mediaKey.data = 0x04;
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Stores the key in cbkProg, then queues three records into the active connection's send
        /// ring: two carrying the five trigger keys and one carrying the slot settings. It reads
        /// conn_index without checking it; CBK_MEDIA_SAVE calls it only when conn_index is not -1.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd)
        {
            int i, j;
            UInt16 crc;

            // Trigger keys come from CBKTrigViewModel's current entry, not from the media copy.
            for (i = 0; i < 5; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];
            }
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            // Cloned so later edits to the working copy do not reach the stored program.
            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();

            // crc is taken after the slot is filled, and the same value goes into bytes 3 and 4 of
            // all three records, low byte first: 0x1234 gives 0x34 then 0x12.
            crc = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Two records, marked 1 and 2 in byte 2, carry the five trigger keys, three per
            // record.
            for (j = 0; j < 2; j++)
            {
                // Bytes 0 and 1 hold 8 and 13 in every record this method writes.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(crc);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(crc >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(j + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // Record 1 holds keys 0 to 2 and record 2 holds keys 3 and 4; i = 5 fails the
                // check below, so offsets 16 to 19 of record 2 are not written here.
                for (i = j * 3; i < j * 3 + 3; i++)
                {
                    if (i < 5)
                    {
                        // Each 32-bit key fills four bytes, low first, at 8 + 4 × position within
                        // the record; key 4 is position 1 of record 2, so it fills bytes 12 to 15.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (i - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (i - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (i - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (i - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 24);
                    }
                }
                // Each record takes one slot; writeAddr wraps at 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }


            // Third record: byte 2 carries cmd instead of a part number, alongside key count,
            // slot, active flag, mode, media index and media data.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(crc);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(crc >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mode);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// 關閉并保存媒體控制功能
        /// </summary>
        private void CBK_MEDIA_SAVE()
        {
            // Does nothing while no connection is selected; otherwise lowers MainWindowViewModel's
            // EnabledLevel by one and runs the save steps below in order.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // The slot's program and mode are reset before the new media data is queued.
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                // The slot number is new_cbk_index narrowed to a byte.
                SendMediaData(_mediaKey, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
    }

    /// <summary>Index into MediaKey_Checked of each media-key button (index 0x01 functions).</summary>
    public enum MediaCmd1
    {
        /// <summary>
        /// Positions 0 to 8 in declaration order, which is not the order of the data bits;
        /// Play_Pause is position 3 but data 0x01.
        /// </summary>
        None, Stop, Next, Play_Pause, Prev, Volume_Up, Volume_Down, Mute, Rewind
    }

    /// <summary>Index into MediaKey_Checked of each index 0x02 button, after MediaCmd1's.</summary>
    public enum MediaCmd2
    {
        /// <summary>
        /// Exit is 9, End 10 and Back 11; End holds data 0x08 and Back holds 0x04.
        /// </summary>
        Exit = 9, End, Back
    }
}

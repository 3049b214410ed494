/*
 * Edits which media or extended function a single combo-key slot sends, shows the choice as a row
 * of checkbox flags, and queues the result to the connected device. OPEN reads the slot chosen by
 * ComboKeyProgViewModel.new_cbk_index into media_key and ticks the matching flag.
 * MeidaKeyCmd_Execute then rewrites media_key's index and data from the clicked button's name.
 * SAVE resets the slot through ComboKeyProgViewModel, then SendMediaData fills the slot from
 * CBKTrigViewModel.cur_cbk and media_key and queues three reports into the send ring; the key list
 * is refreshed last. Unloading deselects the current key and clears every flag.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK75
{
    public class CBKMediaViewModel : ViewModelBase
    {
        //恒定实例
        private static CBKMediaViewModel Instance_reg;
        /// <summary>
        /// Created on first read; the setter can replace the stored instance.
        /// </summary>
        public static CBKMediaViewModel Instance
        {
            get
            {
                if (Instance_reg == null)
                    Instance_reg = new CBKMediaViewModel();
                return CBKMediaViewModel.Instance_reg;
            }
            set { CBKMediaViewModel.Instance_reg = value; }
        }

        /// <summary>
        /// Working value edited by button clicks; it is stored into cbkProg only when SAVE passes
        /// it to SendMediaData.
        /// </summary>
        MediaKey media_key;


        #region 界面UI切换
        /// <summary>
        /// Fifteen flags, though OPEN only ever sets entries 0 to 11. Writing an element raises no
        /// notification, which is why OPEN raises MediaKey_Checked by hand after filling it.
        /// </summary>
        bool[] mediaKey_checked = new bool[15];
        public bool[] MediaKey_Checked
        {
            get { return mediaKey_checked; }
            set { mediaKey_checked = value; OnPropertyChanged("MediaKey_Checked"); }
        }
        #endregion
        #region override
        public CBKMediaViewModel()
        {
            // Bound once at construction, so every button on the page shares one handler keyed by
            // its parameter string.
            MeidaKeyCmd = new RelayCommand(this.MeidaKeyCmd_Execute);
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (ComboKeyProgViewModel.Instance.curKey != null)
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;   //解除选中状态

            // Clears every flag without a notification. This matters because OPEN only sets the
            // one matching flag and never clears the others, so a tick left from the previous slot
            // would otherwise survive.
            ComboKeyProgViewModel.Instance.KeyDownClear();
            //UI按键状态复位
            for (int i = 0; i < mediaKey_checked.Length; i++)
            {
                mediaKey_checked[i] = false;
            }
        }

        //针对parameter进行处理：页面跳转导向
        public override void PageCmd_Execute(object parameter)
        {
            //判断toggle切换
            MediaModePageCmd type = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            // The parameter must be a string naming a MediaModePageCmd member, matched ignoring
            // case; any other value throws before this switch is reached.
            switch (type)
            {
                case MediaModePageCmd.OPEN:
                    //绑定数据
                    media_key = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();
                    //选中状态
                    if (media_key.index == 1)
                    {
                        // Index 1 values map to flags out of bit order: 0x00 ticks 0, 0x02 ticks
                        // 1, 0x04 ticks 2 and 0x01 ticks 3, while 0x08 to 0x80 tick 4 to 8 in
                        // order. A value with no case, such as 0x03, leaves every flag clear.
                        switch (media_key.data)
                        {
                            case 0x00: mediaKey_checked[0] = true; break;
                            case 0x02: mediaKey_checked[1] = true; break;
                            case 0x04: mediaKey_checked[2] = true; break;
                            case 0x01: mediaKey_checked[3] = true; break;
                            case 0x08: mediaKey_checked[4] = true; break;
                            case 0x10: mediaKey_checked[5] = true; break;
                            case 0x20: mediaKey_checked[6] = true; break;
                            case 0x40: mediaKey_checked[7] = true; break;
                            case 0x80: mediaKey_checked[8] = true; break;
                            default: break;
                        }
                    }
                    else if (media_key.index == 2)
                    {
                        // Index 2 uses flags 9 to 11, again not in bit order: 0x02 ticks 9, 0x08
                        // ticks 10 and 0x04 ticks 11. Any other index leaves all flags clear.
                        switch (media_key.data)
                        {
                            case 0x02: mediaKey_checked[9] = true; break;
                            case 0x08: mediaKey_checked[10] = true; break;
                            case 0x04: mediaKey_checked[11] = true; break;
                            default: break;
                        }
                    }

                    OnPropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:

                    // SAVE leaves IsEnabled as it is and deselects the key only after queuing;
                    // CLOSE below disables the page without sending anything.
                    SendMediadataSave();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;   //解除选中状态
                    break;
                case MediaModePageCmd.CLOSE:
                    IsEnabled = false;
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;   //解除选中状态
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 光标切换页面
        private RelayCommand _MeidaKeyCmd;
        public RelayCommand MeidaKeyCmd
        {
            get { return _MeidaKeyCmd; }
            set { _MeidaKeyCmd = value; }
        }

        public void MeidaKeyCmd_Execute(object parameter)
        {
            // Only rewrites media_key: nothing is sent and no flag changes, so the choice reaches
            // the device only on SAVE. An unknown name leaves media_key unchanged. Example:
            // "EM_Browser" sets index 2 and data 0x08, which OPEN would later show as flag 10.
            string param = parameter.ToString();
            switch (param)
            {
                case "Media_Volume_Down": media_key.index = 1; media_key.data = 0x00; break;
                case "Media_Volume_Up": media_key.index = 1; media_key.data = 0x01; break;
                case "Media_Mute": media_key.index = 1; media_key.data = 0x02; break;
                case "Media_Search": media_key.index = 1; media_key.data = 0x04; break;
                case "Media_Stop": media_key.index = 1; media_key.data = 0x08; break;
                case "Media_Pre": media_key.index = 1; media_key.data = 0x10; break;
                case "Media_Play": media_key.index = 1; media_key.data = 0x20; break;
                case "Media_Next": media_key.index = 1; media_key.data = 0x40; break;
                case "Media_Mail": media_key.index = 1; media_key.data = 0x80; break;
                case "EM_Calculate": media_key.index = 2; media_key.data = 0x02; break;
                case "EM_MyPC": media_key.index = 2; media_key.data = 0x04; break;
                case "EM_Browser": media_key.index = 2; media_key.data = 0x08; break;
                default: break;
            }
        }
        #endregion

        #region 数据获取与发送区域
        /// <summary>
        /// Fills slot index of cbkProg from CBKTrigViewModel.cur_cbk and _media_key and marks it
        /// active with 0x01. It then queues three send-ring slots: two carrying the trigger keys
        /// and one carrying the slot settings, with cmd in byte 2. The crc returned by
        /// UpdateCntStep is read once, after the slot is filled, and written low byte first into
        /// bytes 3 and 4 of all three reports.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd)
        {
            for (int i = 0; i < 6; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];
            }
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 0x01;
            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;

            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();

            ushort crc = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Two trigger reports, numbered 1 and 2 in byte 2, each hold three of the six trigger
            // keys: pass 0 covers keys 0 to 2 and pass 1 covers keys 3 to 5. Bytes 0, 1 and 6
            // carry 0x08, 0x0d and the slot index.
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)crc;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(crc >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                for (int j = i * 3; j < i * 3 + 3; j++)
                {
                    if (j < 6)
                    {
                        // Each key takes four bytes starting at 8 + 4 × its position within the
                        // report, least significant byte first; a key of 0x00012345 in position 1
                        // lands as 45 23 01 00 in bytes 12 to 15.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }
                // Every report advances writeAddr by one and wraps it modulo 512, so three reports
                // starting at 510 fill slots 510, 511 and 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            // The final report carries the command code in byte 2 and key_cnt in byte 5. From byte
            // 6 onward it holds the slot index, active flag, mode, media index and media data.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)crc;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(crc >> 8);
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


        private void SendMediadataSave()
        {
            // Nothing is reset or sent while conn_index is -1, so SAVE without a connected device
            // only deselects the key.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // These steps run in a set order. EnabledLevel is lowered, then the slot's program
                // and mode are reset. Next the SET reports are queued for new_cbk_index, and the
                // combo-key list is refreshed last.
                MainWindowViewModel.Instance.EnabledLevel--;
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                SendMediaData(media_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);//-------媒体键
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
        #endregion
    }
}

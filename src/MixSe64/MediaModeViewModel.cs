/*
 * Edits the media action of the currently selected physical key and sends it to the device. OPEN
 * clones the key's MediaKey from NavigationViewModel.Instance.fullKeyProg into _tmp_mediaKey and
 * ticks the checkbox in MediaKey_Checked that matches its index and data. MeidaKeyCmd rewrites
 * _tmp_mediaKey each time the user picks an option. SAVE resets the key's program and mode, stores
 * a clone of the edited value with mode 2, queues a single-key packet through SendMediaData and
 * reloads the key. OPEN only sets flags, so stale ticks are cleared by unload, which resets all
 * 15.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MixSe64
{
    public class MediaModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; the setter can replace it.
        /// </summary>
        private static MediaModeViewModel _instance;
        public static MediaModeViewModel Instance
        {
            get
            {
                if(null==_instance)
                {
                    _instance = new MediaModeViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }
        //媒体模式数据结构

        private bool[] _mediaChecked = new bool[15];
        /// <summary>
        /// Working copy edited by MeidaKeyCmd. It is cloned on OPEN and again on SAVE, so later
        /// edits never alter the stored key's media object.
        /// </summary>
        private MediaKey _tmp_mediaKey;

        /// <summary>
        /// Wires the media option command to MeidaKeyCmd_Execute.
        /// </summary>
        public MediaModeViewModel()
        {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }
        /// <summary>
        /// Exposes the array itself. Writing an element raises nothing, so OPEN raises a change for
        /// the whole property after ticking.
        /// </summary>
        public bool[] MediaKey_Checked {
            get { return _mediaChecked; }
            set { _mediaChecked = value;   NotifyPropertyChanged("MediaKey_Checked"); }
        }

        /// <summary>
        /// Loading the view runs the OPEN branch.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Deselects the current key and clears the key highlights. All flags are then zeroed in
        /// place without a change notification.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (null != FullKeyProgViewModel.Instance.curKey)
            { 
                FullKeyProgViewModel.Instance.curKey.IsSelected = false; 
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
            for (int i = 0; i < _mediaChecked.Length; i++)
            {
                _mediaChecked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsed case-insensitively; an unknown name throws ArgumentException.
            MediaModePageCmd cmd_enum = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd_enum)
            {
                //打开视图
                case MediaModePageCmd.OPEN:
                    {
                        // The key at curPhyRow and curPhyCol is cloned, so changes stay local
                        // until SAVE.
                        _tmp_mediaKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                        // For index 1 the data values map to slots as follows: 0 to 0, 2 to 1, 4
                        // to 2, 1 to 3, 8 to 4, 16 to 5, 32 to 6, 64 to 7, 128 to 8. Any other
                        // data ticks nothing.
                        if (_tmp_mediaKey.index == 1)
                        {
                            switch (_tmp_mediaKey.data)
                            {
                                //循环上一曲
                                case 0:
                                    {
                                        _mediaChecked[0] = true;
                                    }
                                    break;
                                //快退
                                case 2:
                                    {
                                        _mediaChecked[1] = true;

                                    }
                                    break;
                                //快进
                                case 4:
                                    {
                                        _mediaChecked[2] = true;

                                    }
                                    break;
                                //播放下一曲
                                case 1:
                                    {
                                        _mediaChecked[3] = true;

                                    }
                                    break;
                                //音量增加	
                                case 8:
                                    {
                                        _mediaChecked[4] = true;

                                    }
                                    break;
                                //音量减少
                                case 16:
                                    {
                                        _mediaChecked[5] = true;

                                    }
                                    break;
                                //静音
                                case 32:
                                    {
                                        _mediaChecked[6] = true;

                                    }
                                    break;
                                //停止播放
                                case 64:
                                    {
                                        _mediaChecked[7] = true;

                                    }
                                    break;
                                //播放暂停
                                case 128:
                                    {
                                        _mediaChecked[8] = true;
                                    }
                                    break;
                            }
                        }
                        else if (_tmp_mediaKey.index == 2)
                        {
                            // For index 2: 0x02 to slot 9, 0x08 to slot 10, 0x04 to slot 11. Slots
                            // 12 to 14 are never ticked here, and other index values tick nothing.
                            switch (_tmp_mediaKey.data)
                            {
                                //邮件
                                case 0x02:
                                    {
                                        _mediaChecked[9] = true;
                                    }
                                    break;
                                //Launch 图像浏览器
                                case 0x08:
                                    {
                                        _mediaChecked[10] = true;

                                    }
                                    break;
                                //Consumer Control Configuration 	声音设置
                                case 0x04:
                                    {
                                        _mediaChecked[11] = true;

                                    }
                                    break;
                            }
                        }

                        // A single notification for the whole array rebinds every checkbox.
                        NotifyPropertyChanged("MediaKey_Checked");
                        IsEnabled = true;
                    }
                    break;
                //保存数据
                case MediaModePageCmd.SAVE:
                    {
                        // Saves first, then deselects the current key. IsEnabled is left
                        // unchanged.
                        MediaModeViewModel_SaveCmd();
                        if (null != FullKeyProgViewModel.Instance.curKey)
                        { FullKeyProgViewModel.Instance.curKey.IsSelected = false; }
                    }
                    break;
                //关闭视图
                case MediaModePageCmd.CLOSE:
                    {
                        // CLOSE discards _tmp_mediaKey edits; the stored key is untouched.
                        IsEnabled = false;
                        if (null != FullKeyProgViewModel.Instance.curKey)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                    }
                    break;
            }

        }
        //MediaKey_Checked 命令
        public RelayCommand MeidaKeyCmd { get; set; }

        /// <summary>
        /// Maps the option name to an index and data pair. For example, "Media_Key_3" sets index 1
        /// and data 4. An unrecognised name leaves _tmp_mediaKey unchanged, and a null parameter
        /// throws on ToString.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string str = parameter.ToString();
            switch (str)
            {
                case "Media_Key_0":
                    _tmp_mediaKey.index = 1;
                    _tmp_mediaKey.data = 0;
                    break;
                case "Media_Key_1":
                    _tmp_mediaKey.index = 1;
                    _tmp_mediaKey.data = 1;
                    break;
                case "Media_Key_2":
                    _tmp_mediaKey.index = 1;
                    _tmp_mediaKey.data = 2;
                    break;
                case "Media_Key_3":
                    _tmp_mediaKey.index = 1;
                    _tmp_mediaKey.data = 4;
                    break;
                case "Media_Key_4":
                    _tmp_mediaKey.index = 1;
                    _tmp_mediaKey.data = 8;
                    break;
                case "Media_Key_5":
                    _tmp_mediaKey.index = 1;
                    _tmp_mediaKey.data = 16;
                    break;
                case "Media_Key_6":
                    _tmp_mediaKey.index = 1;
                    _tmp_mediaKey.data = 32;
                    break;
                case "Media_Key_7":
                    _tmp_mediaKey.index = 1;
                    _tmp_mediaKey.data = 64;
                    break;
                case "Media_Key_8":
                    _tmp_mediaKey.index = 1;
                    _tmp_mediaKey.data = 128;
                    break;
                // Options 9 to 11 switch to index 2, matching the second group that OPEN decodes.
                case "Media_Key_9":
                    _tmp_mediaKey.index = 2;
                    _tmp_mediaKey.data = 2;
                    break;
                case "Media_Key_10":
                    _tmp_mediaKey.index = 2;
                    _tmp_mediaKey.data = 8;
                    break;
                case "Media_Key_11":
                    _tmp_mediaKey.index = 2;
                    _tmp_mediaKey.data = 4;
                    break;
            }

        }
        /// <summary>
        /// 数据写入FIFO
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Fills the slot at writeAddr as follows: columns 0 and 1 are the header; 2 is
            // prog_cmd; 4 and 5 are the step count; 6 is the row; 7 is the column; 8 is locked and
            // mode; 9 and 10 are the media index and data. Column 3 is not written. conn_index
            // must point at a connection that has a hidDev.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            // The step count is stored low byte first. For example, 300 (0x012C) puts 0x2C in
            // column 4 and 0x01 in column 5.
            ushort step_index = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)step_index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(step_index >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Packs locked into the high nibble and mode into the low nibble. locked 1 with mode 2
            // gives 0x12.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;

            // Advances the send ring and wraps at 512, so slot 511 is followed by 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// 保存设备配置
        /// </summary>
        private void MediaModeViewModel_SaveCmd()
        {
            // Only conn_index is checked here; SendMediaData then dereferences that connection's
            // hidDev.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Both resets run before the new mode and media are assigned, so no earlier
                // setting of this key remains alongside the media action.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);//配置重置
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);//模式重置
                // Mode 2 is set before SendMediaData so that column 8 of the packet carries it.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;//选择配置模式
                // A clone is stored, so later edits to _tmp_mediaKey do not reach the saved key.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = _tmp_mediaKey.Clone();
                SendMediaData(_tmp_mediaKey, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                // Reloads the key after sending so the grid shows its new configuration.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

/*
 * Backs the page that assigns a media or system function to the key selected on the
 * FullKeyProgViewModel grid. Opening loads the key's stored MediaKey into medKey and ticks the
 * matching entry in MediaKey_Checked, and each MeidaKeyCmd run rewrites medKey's index and data.
 * Saving resets the key's program and modifier state, stores mode 2 and the media value in the
 * full key map, queues a single-key program packet in the device send buffer and reloads the key.
 * Unloading deselects the key, clears key-down highlights and unticks every radio entry.
 */
using System;
using System.Windows.Input;


namespace RenraDex.Keyboard.Mix96
{
    public class MediaModeViewModel : Helpers.ViewModelBase
    {
        // Singleton
        private static MediaModeViewModel _instance;
        /// <summary>
        /// Created on first read and replaceable through the setter, so every caller reaches the
        /// shared instance through this property.
        /// </summary>
        public static MediaModeViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MediaModeViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        #region Radio Button Field
        /// <summary>
        /// Working value edited by MeidaKeyCmd_Execute; it is loaded from the key map on OPEN and
        /// stored back as medKey.Clone() on save.
        /// </summary>
        private MediaKey medKey;
        /// <summary>
        /// Fifteen radio flags. OPEN ticks at most one of entries 0 to 11 (0 to 8 consumer, 9 to 11
        /// system), and this class never sets entries 12 to 14.
        /// </summary>
        private bool[] _mediakey_checked = new bool[15];
        public bool[] MediaKey_Checked
        {
            get { return _mediakey_checked; }
            set
            {
                _mediakey_checked = value;
                OnPropertyChanged("MediaKey_Checked");
            }
        }
        #endregion

        /// <summary>
        /// Wires the media buttons' command to MeidaKeyCmd_Execute.
        /// </summary>
        public MediaModeViewModel()
        {
            MeidaKeyCmd = new Helpers.RelayCommand(MeidaKeyCmd_Execute);
        }

        #region 页面事件处理函数
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        /// <summary>
        /// Deselects the grid key and clears highlights, then unticks every flag in place without
        /// raising a change, so the next OPEN starts from all false.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            FullKeyProgViewModel.Instance.KeyDownClear();

            for (int i = 0; i < _mediakey_checked.Length; i++)
            {
                _mediakey_checked[i] = false;
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsed case-insensitively; an unknown name throws from Enum.Parse instead of
            // reaching the default branch.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    // Reads the MediaKey of the key at curPhyRow and curPhyCol.
                    medKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();

                    #region 判断当前的多媒体键值
                    // Maps the stored pair back to a radio entry, in the order of the button names
                    // in MeidaKeyCmd_Execute: Play, Paused, Quit, Stoped, Ffw, Rew, Scanf,
                    // Play_To, Pause_To, then K_Ffw, K_Rew, K_Scanf. For example, index 0x01 with
                    // data 0x04 ticks entry 2, and any unlisted pair ticks nothing.
                    if (medKey.index == 0x01)    // 消费键
                    {
                        switch (medKey.data)
                        {
                            case 0x00: _mediakey_checked[0] = true; break;
                            case 0x02: _mediakey_checked[1] = true; break;
                            case 0x04: _mediakey_checked[2] = true; break;
                            case 0x01: _mediakey_checked[3] = true; break;
                            case 0x08: _mediakey_checked[4] = true; break;
                            case 0x10: _mediakey_checked[5] = true; break;
                            case 0x20: _mediakey_checked[6] = true; break;
                            case 0x40: _mediakey_checked[7] = true; break;
                            case 0x80: _mediakey_checked[8] = true; break;
                            default: break;
                        }
                    }
                    else if (medKey.index == 0x02)   // 系统键
                    {
                        switch (medKey.data)
                        {
                            case 0x02: _mediakey_checked[9] = true; break;
                            case 0x08: _mediakey_checked[10] = true; break;
                            case 0x04: _mediakey_checked[11] = true; break;
                            default: break;
                        }
                    }
                    #endregion

                    // The flags were changed in place, so the change is raised explicitly to make
                    // the bound array be read again.
                    OnPropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                // SAVE stores, sends and deselects the key, but unlike CLOSE it leaves IsEnabled
                // unchanged.
                case MediaModePageCmd.SAVE:
                    SaveToKeyMap();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                default: break;
            }
        }

        #endregion

        #region 页面专属事件
        private Helpers.RelayCommand _meidatKeyCmd;
        public Helpers.RelayCommand MeidaKeyCmd
        {
            get { return _meidatKeyCmd; }
            set { _meidatKeyCmd = value; }
        }
        /// <summary>
        /// Each button name sets the pair that OPEN later maps back to the same entry; "Quit", for
        /// example, sets index 0x01 and data 0x04, which ticks entry 2. Unknown names leave medKey
        /// unchanged, and the parameter must not be null because ToString is called on it.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string para = parameter.ToString();
            switch (para)
            {
                case "Play": medKey.index = 0x01; medKey.data = 0x00; break;
                case "Stoped": medKey.index = 0x01; medKey.data = 0x01; break;
                case "Paused": medKey.index = 0x01; medKey.data = 0x02; break;
                case "Quit": medKey.index = 0x01; medKey.data = 0x04; break;
                case "Ffw": medKey.index = 0x01; medKey.data = 0x08; break;
                case "Rew": medKey.index = 0x01; medKey.data = 0x10; break;
                case "Scanf": medKey.index = 0x01; medKey.data = 0x20; break;
                case "Play_To": medKey.index = 0x01; medKey.data = 0x40; break;
                case "Pause_To": medKey.index = 0x01; medKey.data = 0x80; break;
                case "K_Ffw": medKey.index = 0x02; medKey.data = 0x02; break;
                case "K_Rew": medKey.index = 0x02; medKey.data = 0x08; break;
                case "K_Scanf": medKey.index = 0x02; medKey.data = 0x04; break;
                default:break;
            }
        }
        #endregion

        #region 页面数据发送
        /// <summary>
        /// Fills the next send-buffer entry: bytes 0 and 1 are 8 and 3, byte 2 is the command,
        /// bytes 4 and 5 hold UpdateAllStep's value, bytes 6 and 7 are row and column, byte 8 packs
        /// locked and mode, and bytes 9 and 10 are the media index and data. conn_index and hidDev
        /// are used without checks, so callers need an open connection.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;

            // The 16-bit value is stored low byte first; 0x1234 puts 0x34 in byte 4 and 0x12 in
            // byte 5.
            ushort verify = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)verify;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(verify >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Locked goes in the high nibble and mode in the low nibble, so locked 1 with mode 2
            // packs to 0x12.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;
            // Moves to the next send-buffer entry, wrapping at 512 so entry 511 is followed by 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion

        #region 数据保存
        private void SaveToKeyMap()
        {
            // Runs only when a connection index is set; it then lowers MainWindowViewModel's
            // EnabledLevel by one.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The resets run before mode 2 and the media value are written, so SendMediaData
                // reads the new mode when it packs byte 8.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // 保存 keymap
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = this.medKey.Clone();
                // 保存数据到键盘
                SendMediaData(medKey, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);

                // Refreshes the key at the same row and column after its stored entry holds the
                // new media setting.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
        #endregion
    }
}

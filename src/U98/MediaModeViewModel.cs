/*
 * Edits the media assignment of the key at FullKeyProgViewModel.curPhyRow and curPhyCol. OPEN
 * fills cur_mediaKey from that key's Clone() in NavigationViewModel.fullKeyProg and ticks the
 * matching MediaKey_Checked flag. Button commands then change cur_mediaKey by name. SAVE resets
 * the key, stores mode 0x02 and a clone of cur_mediaKey, and queues a device packet through
 * SendMediaData. Unload and CLOSE deselect the current key; unload also clears every flag.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.U98
{
    #region mediaModeViewModel
    public class MediaModeViewModel : Helpers.ViewModelBase
    {
        #region 变量和属性
        private static MediaModeViewModel _instance;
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

        /// <summary>
        /// Fifteen flags bound to the media buttons; OPEN sets at most one of indexes 0 to 11 and
        /// never clears any, so stale ticks are removed on unload.
        /// </summary>
        private bool[] _MediaKey_Checked = new bool[15] { false, false, false, false, false, false, false, false, false, false, false, false, false, false, false };
        public bool[] MediaKey_Checked
        {
            get
            {
                return _MediaKey_Checked;
            }
            set
            {
                _MediaKey_Checked = value;
                this.RaisePropertyChanged("MediaKey_Checked");
            }
        }

        /// <summary>
        /// Set from Clone() on OPEN and changed by button commands; SAVE stores a fresh Clone() of
        /// it into fullKeyProg.
        /// </summary>
        MediaKey cur_mediaKey;
        private Helpers.RelayCommand _meidaKeyCmd;
        #endregion

        #region 构造函数和界面事件
        public MediaModeViewModel()
        {
            this.MeidaKeyCmd = new Helpers.RelayCommand(MeidaKeyCmd_Execute);
        }

        //页面加载
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load runs the OPEN branch, passing the command as a string.
            this.PageCmd.Execute("OPEN");
        }

        //卸载页面
        public override void UnloadedCmd_Execute(object parameter)
        {
            //清除当前状态
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                // Unselects the key being edited in the full-keyboard view, if one is set.
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            FullKeyProgViewModel.Instance.KeyDownClear();

            // Flags are cleared in place without a change notification; OPEN raises
            // MediaKey_Checked after setting its own flag.
            for (int i = 0; i < _MediaKey_Checked.Length; i++)
            {
                _MediaKey_Checked[i] = false;
            }
        }

        //界面状态
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; an unknown name throws, and a parameter that is not a string
            // fails the cast.
            MediaModePageCmd pageCmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);

            switch (pageCmd)
            {
                case MediaModePageCmd.OPEN:

                    // curPhyRow and curPhyCol must already point at the key being edited.
                    cur_mediaKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();

                    // Group 0x01 uses data 0x00 and single bits 0x01 to 0x80. Each value ticks the
                    // flag for the button that MeidaKeyCmd_Execute maps to it; for example, data
                    // 0x02, which VOLUME_UP produces, ticks flag 1.
                    if (cur_mediaKey.index == 0x01)     //消费性
                    {
                        switch (cur_mediaKey.data)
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
                    else if (cur_mediaKey.index == 0x02)  //系统性
                    {
                        // Group 0x02: 0x02 ticks flag 9, 0x08 flag 10 and 0x04 flag 11, matching
                        // MY_PC, EXPLORER and BROWSER below; any other index or data leaves every
                        // flag false.
                        switch (cur_mediaKey.data)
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

                    //刷新
                    this.RaisePropertyChanged("MediaKey_Checked");
                    this.IsEnabled = true;
                    break;

                case MediaModePageCmd.SAVE:
                    // Stores and sends first, then deselects; unlike CLOSE, it does not set
                    // IsEnabled to false.
                    DataProcessForSave();       //处理保存
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;

                case MediaModePageCmd.CLOSE:
                    this.IsEnabled = false;
                    //清除当前状态
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }

                    break;
            }
        }

        public Helpers.RelayCommand MeidaKeyCmd
        {
            get { return this._meidaKeyCmd; }
            set { this._meidaKeyCmd = value; }
        }

        //多媒体按键命令
        public void MeidaKeyCmd_Execute(object parameter)
        {
            // A null parameter throws on ToString. An unknown name leaves cur_mediaKey unchanged,
            // and the flags in MediaKey_Checked are not updated here.
            string key = parameter.ToString();

            switch (key)
            {
                case "KEY_NONE":
                    // The empty choice is stored as group 0x01 with data 0x00, which OPEN shows as
                    // flag 0.
                    cur_mediaKey.index = 0x01;
                    cur_mediaKey.data = 0x00;
                    break;
                case "MUTE":
                    cur_mediaKey.index = 0x01;
                    cur_mediaKey.data = 0x01;
                    break;
                case "VOLUME_UP":
                    cur_mediaKey.index = 0x01;
                    cur_mediaKey.data = 0x02;
                    break;
                case "VOLUME_DOWN":
                    cur_mediaKey.index = 0x01;
                    cur_mediaKey.data = 0x04;
                    break;
                case "NEXT":
                    cur_mediaKey.index = 0x01;
                    cur_mediaKey.data = 0x08;
                    break;
                case "PLAY_PAUSE":
                    cur_mediaKey.index = 0x01;
                    cur_mediaKey.data = 0x10;
                    break;
                case "STOP":
                    cur_mediaKey.index = 0x01;
                    cur_mediaKey.data = 0x20;
                    break;
                case "PRE":
                    cur_mediaKey.index = 0x01;
                    cur_mediaKey.data = 0x40;
                    break;
                case "EJECT":
                    cur_mediaKey.index = 0x01;
                    cur_mediaKey.data = 0x80;
                    break;
                case "MY_PC":
                    // These three buttons use group 0x02; the rest use group 0x01.
                    cur_mediaKey.index = 0x02;
                    cur_mediaKey.data = 0x02;
                    break;
                case "EXPLORER":
                    cur_mediaKey.index = 0x02;
                    cur_mediaKey.data = 0x08;
                    break;
                case "BROWSER":
                    cur_mediaKey.index = 0x02;
                    cur_mediaKey.data = 0x04;
                    break;
            }
        }
        #endregion

        #region 操作数据处理
        //发送数据
        public void SendMediaData(MediaKey _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // conn_index must not be -1 because it indexes fastConnList directly;
            // DataProcessForSave checks this first. Bytes 0 and 1 hold the fixed header 0x08,
            // 0x03.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            ushort step;
            step = FullKeyProgViewModel.Instance.UpdateAllStep();
            // Bytes 4 and 5 hold the step count from UpdateAllStep, low byte first; for example,
            // step 0x0123 gives 0x23 then 0x01.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(step >> 8);
            // Byte 2 is the PROG_CMD, byte 6 the row and byte 7 the column.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Byte 8 packs locked into the high nibble and mode into the low; for example, locked
            // 1 with mode 2 gives 0x12. Mode is read from fullKeyProg, so the caller must store it
            // before calling.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4 | NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode);
            // Bytes 9 and 10 carry the media group and value.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;
            // writeAddr advances only after the row is filled and wraps at 512.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        //数据处理保存
        private void DataProcessForSave()
        {
            // With no connection selected, the key is neither changed in fullKeyProg nor sent.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Both resets run before mode is written, so they cannot override mode 0x02, which
                // SendMediaData then reads into byte 8.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0x02;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = cur_mediaKey.Clone();
                // Sends cur_mediaKey itself, whose values match the clone just stored.
                SendMediaData(cur_mediaKey, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);

                // ReloadKey runs last, after the app data and the send buffer hold the new value.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
        #endregion
    }
    #endregion
}

/*
 * Edits the media function of the currently selected physical key and programs it into the
 * connected device. OPEN takes a Clone of the key's stored media value from
 * NavigationViewModel.fullKeyProg into temp_media_key and ticks the matching entry of
 * MediaKey_Checked. The buttons then run MeidaKeyCmd, which overwrites the index and data pair in
 * temp_media_key. SAVE calls EditedComplete, which resets the key, gives it mode 2 with the new
 * media value, queues a single-key program packet through SendMediaData and reloads the key's
 * display. CLOSE and Unloaded deselect the key; Unloaded also clears the highlights and every
 * check flag.
 */
using System.Windows;
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.XKL68
{
    public class MediaModeViewModel : Helpers.ViewModelBase
    {
        private static MediaModeViewModel _instance;
        /// <summary>
        /// Working copy of the selected key's media value. Edits land here and reach fullKeyProg
        /// only in EditedComplete, so CLOSE leaves the stored key unchanged.
        /// </summary>
        MediaKey temp_media_key;
        /// <summary>
        /// One flag per media choice, exposed through MediaKey_Checked. OPEN sets positions 0 to 11
        /// according to the table below, and Unloaded clears all fifteen.
        /// </summary>
        bool[] _media_key_Checked = new bool[15];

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
        public MediaModeViewModel()
        {
            // The command is created in the constructor so the buttons have it before the page
            // loads.
            MeidaKeyCmd = new Helpers.RelayCommand(MeidaKeyCmd_Execute);
        }
        public bool[] MediaKey_Checked
        {
            get
            {
                return _media_key_Checked;
            }
            set
            {
                // Replacing the array raises the change event; writing single elements does not,
                // so OPEN raises it itself after filling.
                _media_key_Checked = value;
                RaisePropertyChanged("MediaKey_Checked");
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
            // This clearing matters because OPEN sets only one flag and never clears the others.
            // Without it, a choice made for the previous key would stay ticked.
            for (int i = 0; i < _media_key_Checked.Length; i++)
            {
                _media_key_Checked[i] = false;
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MediaModePageCmd member, matched
            // case-insensitively, or Enum.Parse throws.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    /* 打开后,先备份当前修改前的值,万一失败需要还原 */
                    temp_media_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    /* 然后还要将原始值刷新到__MediaModeWindow界面界面值 */
                    if (temp_media_key.index == 0x01)
                    {
                        // The index 0x01 group maps data values to positions 0 to 8. A data value
                        // not listed here leaves every flag clear.
                        if (temp_media_key.data == 0x00)
                        {
                            /* LOC */
                            _media_key_Checked[0] = true;
                        }
                        else if (temp_media_key.data == 0x02)
                        {
                            /* NUM */
                            _media_key_Checked[1] = true;
                        }
                        else if (temp_media_key.data == 0x04)
                        {
                            /* SCR */
                            _media_key_Checked[2] = true;
                        }
                        else if (temp_media_key.data == 0x01)
                        {
                            /* Esc */
                            _media_key_Checked[3] = true;
                        }
                        else if (temp_media_key.data == 0x08)
                        {
                            /* VolDec */
                            _media_key_Checked[4] = true;
                        }
                        else if (temp_media_key.data == 0x10)
                        {
                            /* VolInc */
                            _media_key_Checked[5] = true;
                        }
                        else if (temp_media_key.data == 0x20)
                        {
                            /* PageUp */
                            _media_key_Checked[6] = true;
                        }
                        else if (temp_media_key.data == 0x40)
                        {
                            /* PageDown */
                            _media_key_Checked[7] = true;
                        }
                        else if (temp_media_key.data == 0x80)
                        {
                            /* UsbAud */
                            _media_key_Checked[8] = true;
                        }
                    }
                    else if (temp_media_key.index == 0x02)
                    {
                        // The index 0x02 group maps to positions 9 to 11. With any other index,
                        // nothing is ticked.
                        if (temp_media_key.data == 0x02)
                        {
                            /* Play */
                            _media_key_Checked[9] = true;
                        }
                        else if (temp_media_key.data == 0x08)
                        {
                            /* Pause */
                            _media_key_Checked[10] = true;
                        }
                        else if (temp_media_key.data == 0x04)
                        {
                            /* Stop */
                            _media_key_Checked[11] = true;
                        }
                    }
                    // Raised once after filling, because element writes alone do not notify the
                    // view.
                    RaisePropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // The key is committed and sent first; only then is the selection highlight
                    // removed.
                    EditedComplete();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    // Nothing is written back, so temp_media_key is simply replaced on the next
                    // OPEN.
                    IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                default:
                    break;
            }
        }
        #region _MeidaKeyCmd
        Helpers.RelayCommand _MeidaKeyCmd;
        public Helpers.RelayCommand MeidaKeyCmd
        {
            get
            {
                return _MeidaKeyCmd;
            }
            set
            {
                _MeidaKeyCmd = value;
            }
        }
        /// <summary>
        /// Maps a button's name to the index and data pair stored in temp_media_key. It is the
        /// reverse of the table in OPEN, so both must change together. For example, "Pause" gives
        /// index 0x02 and data 0x08, which OPEN shows as position 10. Unknown names leave
        /// temp_media_key as it was, and a null parameter throws on ToString.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string para_str = parameter.ToString();
            switch (para_str)
            {
                case "Lock":
                    temp_media_key.index = 0x01;
                    temp_media_key.data = 0x00;
                    break;
                case "NumLock":
                    temp_media_key.index = 0x01;
                    temp_media_key.data = 0x02;
                    break;
                case "ScrollLock":
                    temp_media_key.index = 0x01;
                    temp_media_key.data = 0x04;
                    break;
                case "Esc":
                    temp_media_key.index = 0x01;
                    temp_media_key.data = 0x01;
                    break;
                case "VolumeDec":
                    temp_media_key.index = 0x01;
                    temp_media_key.data = 0x08;
                    break;
                case "VolumeInc":
                    temp_media_key.index = 0x01;
                    temp_media_key.data = 0x10;
                    break;
                case "PageUp":
                    temp_media_key.index = 0x01;
                    temp_media_key.data = 0x20;
                    break;
                case "PageDown":
                    temp_media_key.index = 0x01;
                    temp_media_key.data = 0x40;
                    break;
                case "UsbAud":
                    temp_media_key.index = 0x01;
                    temp_media_key.data = 0x80;
                    break;
                case "Play":
                    temp_media_key.index = 0x02;
                    temp_media_key.data = 0x02;
                    break;
                case "Pause":
                    temp_media_key.index = 0x02;
                    temp_media_key.data = 0x08;
                    break;
                case "Stop":
                    temp_media_key.index = 0x02;
                    temp_media_key.data = 0x04;
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Writes one program packet into the row at writeAddr of the device's 512-row send ring,
        /// then advances writeAddr, wrapping 511 to 0. It does not check conn_index, so it must be
        /// called only while a device is connected.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            // The step count from UpdateAllStep is split little-endian over bytes 4 and 5; for
            // example, 0x0123 gives 0x23 and then 0x01.
            ushort step = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Byte 8 packs locked into the high nibble and mode into the low nibble, both read
            // from fullKeyProg, so the key's mode must already be set. For example, locked 1 with
            // mode 2 gives 0x12.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | (NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode));
            // Bytes 9 and 10 carry the media pair; byte 3 is not written here.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Commits only while a device is connected, and lowers MainWindowViewModel's EnabledLevel
        /// counter before the key is rewritten.
        /// </summary>
        private void EditedComplete()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                /* 先清空 */
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // Both the program data and the mode data are reset before mode 2 is set, so no
                // earlier setting on this key remains alongside the media value.
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                /* 模式设置 */
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0x02;
                // The key is stored through Clone of temp_media_key, and the same temp value is
                // passed to SendMediaData, so the stored pair and the sent pair match.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = temp_media_key.Clone();
                /* 设置信息 */
                SendMediaData(temp_media_key,FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                /* 刷新显示 */
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

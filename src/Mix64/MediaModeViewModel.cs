/*
 * Lets the user assign a media or system function to the selected physical key and program it into
 * the connected device. OPEN clones the key's stored MediaKey into a working copy and turns its
 * index/data pair into one flag of MediaKey_Checked for the bound controls. MeidaKeyCmd_Execute
 * overwrites the working pair from the string of the chosen control. SAVE resets the key's
 * program, stores a clone with mode 2, queues the device record through SendMediaData and reloads
 * the key. Unloading deselects the key, clears highlighted keys and clears the flags.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.Mix64
{
    public class MediaModeViewModel : ViewModelBase
    {
        private static MediaModeViewModel _instance;

        /// <summary>
        /// Lazily creates the shared instance on first read; the setter can replace it for later
        /// reads.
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

        /** 绑定控件实体 */
        private MediaKey _media_key;

        public MediaModeViewModel()
        {
            // MeidaKeyCmd is wired here, so bound controls can pick a function as soon as the page
            // exists.
            this._meidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        /// <summary>
        /// Fifteen flags, one per choice on the page; OPEN sets at most one of them true and relies
        /// on unload having cleared them all beforehand.
        /// </summary>
        private Boolean[] _mediaKey_Checked = new bool[15];
        public Boolean[] MediaKey_Checked
        {
            // The getter hands out the same array, so changing its elements raises no
            // notification; OPEN raises it by hand after setting a flag.
            get
            {
                return _mediaKey_Checked;
            }
            set
            {
                _mediaKey_Checked = value;
                this.OnPropertyChanged("MediaKey_Checked");
            }
        }

        public override void LoadedCmd_Execute(Object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(Object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
            // The flags are reset in place, without a change notification, ready for the next
            // OPEN.
            for (int i = 0; i < _mediaKey_Checked.Length; i++)
            {
                _mediaKey_Checked[i] = false;
            }
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // Parsing ignores case; a string naming no MediaModePageCmd makes Enum.Parse throw.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), ((String)parameter), true);
            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    // A clone is edited so choices made before SAVE or CLOSE leave the stored key
                    // untouched.
                    _media_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // Index 1 selects among flags 0 to 8 and index 2 among flags 9 to 11; a pair
                    // matching no case leaves every flag false. Within index 1, data 0x00 maps to
                    // flag 0, 0x02 to flag 1, 0x04 to flag 2, 0x01 to flag 3, and 0x08 up to 0x80
                    // to flags 4 to 8, so data 0x20 checks flag 6.
                    if (_media_key.index == 1)
                    {
                        switch (_media_key.data)
                        {
                            case 0x00:
                                _mediaKey_Checked[0] = true;
                                break;
                            case 0x02:
                                _mediaKey_Checked[1] = true;
                                break;
                            case 0x04:
                                _mediaKey_Checked[2] = true;
                                break;
                            case 0x01:
                                _mediaKey_Checked[3] = true;
                                break;
                            case 0x08:
                                _mediaKey_Checked[4] = true;
                                break;
                            case 0x10:
                                _mediaKey_Checked[5] = true;
                                break;
                            case 0x20:
                                _mediaKey_Checked[6] = true;
                                break;
                            case 0x40:
                                _mediaKey_Checked[7] = true;
                                break;
                            case 0x80:
                                _mediaKey_Checked[8] = true;
                                break;
                            default:
                                break;
                        }
                    }
                    else if (_media_key.index == 0x02)
                    {
                        // Data 0x02 checks flag 9, 0x08 flag 10 and 0x04 flag 11.
                        switch (_media_key.data)
                        {
                            case 0x02:
                                _mediaKey_Checked[9] = true;
                                break;
                            case 0x08:
                                _mediaKey_Checked[10] = true;
                                break;
                            case 0x4:
                                _mediaKey_Checked[11] = true;
                                break;
                            default:
                                break;
                        }
                    }
                    this.OnPropertyChanged("MediaKey_Checked");
                    this.IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // Saving keeps the page enabled and only deselects the key afterwards.
                    MeidaModeSaveCmd_Execute();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    this.IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }

        private RelayCommand _meidaKeyCmd;
        public RelayCommand MeidaKeyCmd
        {
            get { return _meidaKeyCmd; }
            set { _meidaKeyCmd = value; }
        }
        /// <summary>
        /// Only the working copy changes; nothing reaches the stored table or the device until
        /// SAVE. An unrecognised string leaves the pair as it was. For example, M_VOLUME_UP gives
        /// index 0x01 with data 0x20, which OPEN later shows as flag 6.
        /// </summary>
        public void MeidaKeyCmd_Execute(Object parameter)
        {
            String str = parameter.ToString();
            switch (str)
            {
                case GlobalString.M_PLAY:
                    this._media_key.index = 0x01;
                    this._media_key.data = 0x00;
                    break;
                case GlobalString.M_PLAY_PAUSE:
                    this._media_key.index = 0x01;
                    this._media_key.data = 0x01;
                    break;
                case GlobalString.M_STOP:
                    this._media_key.index = 0x01;
                    this._media_key.data = 0x02;
                    break;
                case GlobalString.M_NEXT:
                    this._media_key.index = 0x01;
                    this._media_key.data = 0x04;
                    break;
                case GlobalString.M_PREVIOUS:
                    this._media_key.index = 0x01;
                    this._media_key.data = 0x08;
                    break;
                case GlobalString.M_MUTE:
                    this._media_key.index = 0x01;
                    this._media_key.data = 0x10;
                    break;
                case GlobalString.M_VOLUME_UP:
                    this._media_key.index = 0x01;
                    this._media_key.data = 0x20;
                    break;
                case GlobalString.M_VOLUME_DOWN:
                    this._media_key.index = 0x01;
                    this._media_key.data = 0x40;
                    break;
                case GlobalString.M_OPEN:
                    this._media_key.index = 0x01;
                    this._media_key.data = 0x80;
                    break;
                case GlobalString.M_MYCOMPUTER:
                    this._media_key.index = 0x02;
                    this._media_key.data = 0x02;
                    break;
                case GlobalString.M_WWW:
                    this._media_key.index = 0x02;
                    this._media_key.data = 0x08;
                    break;
                case GlobalString.M_MAIL:
                    this._media_key.index = 0x02;
                    this._media_key.data = 0x04;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes one record into the slot at the send buffer's write address, then advances that
        /// address. conn_index is used directly as an index, so callers check for a connection
        /// first.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // 先计算需要传递的字节数
            ushort total = FullKeyProgViewModel.Instance.UpdateAllStep();
            // The total from UpdateAllStep is stored low byte first: 0x0123 becomes 0x23 at offset
            // 4 and 0x01 at offset 5. It is taken at send time, after the save has reset and
            // updated the key.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(total);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(total >> 8);
            // Offset 2 carries the caller's program command; offsets 6 and 7 carry row, then
            // column.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Offset 8 packs locked into the high nibble and mode into the low one, so locked 1
            // with mode 2 gives 0x12. Offsets 9 and 10 carry the media pair.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;

            // The write address wraps at 512, so slot 511 is followed by slot 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /** 功能代码 */
        /** 媒体模式下的保存按键 */
        private void MeidaModeSaveCmd_Execute()
        {
            // Without a connection (conn_index -1), nothing is stored or sent.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // 处理按键表
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // Together with Key_ProgReset above, this clears the key's earlier settings before
                // its mode is set to 2, so they do not remain alongside the media function.
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                // A clone of the working copy is stored, so later edits to _media_key do not
                // change the stored key without a save.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = _media_key.Clone();
                /** 发送媒体模式下的按键，主要为二级功能表，此项不改动 */
                SendMediaData(_media_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                // The key is reloaded from the updated table after its record has been queued.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }




    }
}

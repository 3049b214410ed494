/*
 * Edits the media function assigned to the physical key selected in FullKeyProgViewModel, where
 * each function is a pair of bytes, index and data. OPEN reads the key's stored pair and ticks the
 * matching entry of MediaKey_Checked. MeidaKeyCmd writes the pair for a clicked button into a
 * working copy. SAVE resets the key, stores the pair with mode 2 and queues one programming packet
 * in the device send ring. SAVE, CLOSE and unload deselect the key, and unload also clears the
 * ticks so the next OPEN starts blank.
 */
using System;
using System.Windows;
using System.Windows.Input;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M96F
{
    public class MediaModeViewModel : ViewModelBase
    {
        private static MediaModeViewModel _instance = null;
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
            set { _instance = value; }
        }

        /// <summary>
        /// One flag per media button; OPEN sets at most one of entries 0 to 11 and unload clears
        /// them all.
        /// </summary>
        bool[] _MediaKey_Checked = new bool[15];
        /// <summary>
        /// Working copy of the key's media pair, taken on OPEN and changed by MeidaKeyCmd; the key
        /// itself is updated only on SAVE.
        /// </summary>
        MediaKey cur_media_key;
        RelayCommand _MeidaKeyCmd;
        public MediaModeViewModel()
        {
            // Each button click passes its name as the command parameter.
            MeidaKeyCmd = new RelayCommand((obj) => MeidaKeyCmd_Execute(obj));
        }

        #region 属性定义
        /// <summary>
        /// Elements are changed in place, which by itself raises no notification, so OPEN raises
        /// MediaKey_Checked after setting them.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get { return _MediaKey_Checked; }
            set
            {
                _MediaKey_Checked = value;
                RaisePropertyChanged("MediaKey_Checked");
            }
        }
        #endregion

        #region 命令定义

        /// <summary>
        /// 页面完成载入 命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 页面完成卸载 命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            //取消选中
            if(FullKeyProgViewModel.Instance.curKey != null)
            {
                // Removes the selection highlight from the key that was being edited.
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            //清除按键状态
            FullKeyProgViewModel.Instance.KeyDownClear();

            // Clears every flag, because the next OPEN only ever sets entries to true.
            for (int i = 0; i < MediaKey_Checked.Length; i++)
            {
                MediaKey_Checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MediaModePageCmd member, matched ignoring
            // case; an unknown name makes Enum.Parse throw.
            MediaModePageCmd cmd = (MediaModePageCmd)System.Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MediaModePageCmd.OPEN:     /* 打开 */
                    // Reads the stored pair of the key at curPhyRow, curPhyCol.
                    cur_media_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();

                    // Maps the stored pair to a flag, the reverse of MeidaKeyCmd_Execute: index 1
                    // with data 4 ticks entry 2, and index 2 with data 8 ticks entry 10. A pair
                    // with no match, including any other index, ticks nothing.
                    if (cur_media_key.index == 1)
                    {
                        switch (cur_media_key.data)
                        {
                            case 0:
                                MediaKey_Checked[0] = true;
                                break;
                            case 2:
                                MediaKey_Checked[1] = true;
                                break;
                            case 4:
                                MediaKey_Checked[2] = true;
                                break;
                            case 1:
                                MediaKey_Checked[3] = true;
                                break;
                            case 8:
                                MediaKey_Checked[4] = true;
                                break;
                            case 16:
                                MediaKey_Checked[5] = true;
                                break;
                            case 32:
                                MediaKey_Checked[6] = true;
                                break;
                            case 64:
                                MediaKey_Checked[7] = true;
                                break;
                            case 128:
                                MediaKey_Checked[8] = true;
                                break;
                            default:
                                break;
                        }
                    }
                    else if (cur_media_key.index == 2)
                    {
                        switch (cur_media_key.data)
                        {
                            case 2:
                                MediaKey_Checked[9] = true;
                                break;
                            case 8:
                                MediaKey_Checked[10] = true;
                                break;
                            case 4:
                                MediaKey_Checked[11] = true;
                                break;
                            default:
                                break;
                        }
                    }

                    RaisePropertyChanged("MediaKey_Checked");

                    IsEnabled = true;
                    break;

                case MediaModePageCmd.SAVE:     /* 保存 */
                    SendData_SetMediaMode();
                    // SAVE sends first and then deselects the key; IsEnabled is left unchanged.
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;

                case MediaModePageCmd.CLOSE:    /* 关闭 */
                    IsEnabled = false;

                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }

        public RelayCommand MeidaKeyCmd
        {
            get { return _MeidaKeyCmd; }
            set { _MeidaKeyCmd = value; }
        }

        /// <summary>
        /// Only records the chosen pair in the working copy; an unknown name changes nothing, and a
        /// null parameter throws on ToString. Example: MediaRefreshCK sets index 2 and data 2,
        /// which OPEN later shows as entry 9.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string cmd = parameter.ToString();

            switch (cmd)
            {
                case "MediaMuteCK":
                    cur_media_key.index = 1;
                    cur_media_key.data = 0;
                    break;

                case "MediaVolumeDecreaseCK":
                    cur_media_key.index = 1;
                    cur_media_key.data = 2;
                    break;

                case "MediaVolumeIncreaseCK":
                    cur_media_key.index = 1;
                    cur_media_key.data = 4;
                    break;

                case "MediaPlayCK":
                    cur_media_key.index = 1;
                    cur_media_key.data = 1;
                    break;

                case "MediaStopCK":
                    cur_media_key.index = 1;
                    cur_media_key.data = 8;
                    break;

                case "MediaForwardCK":
                    cur_media_key.index = 1;
                    cur_media_key.data = 16;
                    break;

                case "MediaPrevCK":
                    cur_media_key.index = 1;
                    cur_media_key.data = 32;
                    break;

                case "MediaHomepageCK":
                    cur_media_key.index = 1;
                    cur_media_key.data = 64;
                    break;

                case "MediaSearchCK":
                    cur_media_key.index = 1;
                    cur_media_key.data = 128;
                    break;

                case "MediaRefreshCK":
                    cur_media_key.index = 2;
                    cur_media_key.data = 2;
                    break;

                case "MediaFavoritesCK":
                    cur_media_key.index = 2;
                    cur_media_key.data = 8;
                    break;

                case "MediaApplicationCK":
                    cur_media_key.index = 2;
                    cur_media_key.data = 4;
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Queues one programming packet for a single key in the current row of the connected
        /// device's 512-row send ring. It uses conn_index without checking it, so callers must have
        /// a connection. Byte 0 is 8, byte 1 is 3, byte 2 is the PROG_CMD, bytes 4-5 are the
        /// offset, byte 6 is the row, byte 7 the column, byte 8 the locked and mode fields, and
        /// bytes 9-10 the media index and data. Byte 3 is not written here.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // The offset is stored low byte first: 0x0123 puts 0x23 in byte 4 and 0x01 in byte 5.
            ushort offset = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)offset;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(offset >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // locked goes in the high nibble and mode in the low one, so locked 1 with mode 2
            // gives 0x12. This reads the stored key, so its mode must be set before the call.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;

            // Advancing writeAddr after all bytes are written makes the packet the next ring
            // entry; 511 wraps to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// 保存多媒体模式数据
        /// </summary>
        void SendData_SetMediaMode()
        {
            //连接了设备
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Runs only when a connection index is set; EnabledLevel is decremented before the
                // key is reprogrammed.
                MainWindowViewModel.Instance.EnabledLevel--;

                // Key_ProgReset and Key_ModReset run on the key first. Mode 2 and the new pair are
                // then stored on the key, so SendMediaData reads mode 2 when building byte 8.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = cur_media_key.Clone();

                // Sent with PROG_SINGE_SET for just this key; ReloadKey then runs for the same row
                // and column.
                SendMediaData(cur_media_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

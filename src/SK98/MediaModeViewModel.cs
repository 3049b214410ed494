/*
 * Edits the media or application function bound to the currently selected physical key and sends
 * it to the connected device. OPEN clones that key's media setting from
 * NavigationViewModel.fullKeyProg and ticks the matching MediaKey_Checked entry for the view.
 * Choices made on the page go through MeidaKeyCmd, which only rewrites media_key as an index and
 * data pair. SAVE runs the key resets, stores media_key with mode 0x02, writes one packet into the
 * device send buffer and reloads the key. CLOSE and unload deselect the key, and unload also
 * clears every tick.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK98
{
    public class MediaModeViewModel : ViewModelBase
    {
        private static MediaModeViewModel _instance;

        /// <summary>
        /// Set at OPEN from the selected key and changed by MeidaKeyCmd_Execute. Update_Media_Key
        /// stores a Clone of it back into fullKeyProg.
        /// </summary>
        private MediaKey media_key;
        /// <summary>
        /// One flag per choice. OPEN sets only entries 0 to 11, so the last three of the 15 are
        /// never set in this class.
        /// </summary>
        bool[] mediaKey_Checked = new bool[15];
        private RelayCommand _MeidaKeyCmd;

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
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        public bool[] MediaKey_Checked
        {
            get
            {
                return this.mediaKey_Checked;
            }

            set
            {
                // Replacing the array raises a change notification, but writing single elements
                // does not. OPEN and unload write elements, which is why OPEN calls NotifyChanged
                // itself.
                this.mediaKey_Checked = value;
                NotifyChanged("MediaKey_Checked");
            }
        }

        // 例程命令
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Deselects the current key when there is one.
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
            // Clears every flag so the next OPEN starts with nothing ticked. No change
            // notification is raised here.
            for (int i = 0; i < mediaKey_Checked.Length; i++)
            {
                mediaKey_Checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MediaModePageCmd member, matched without
            // regard to case. A null or unknown name makes the cast or Enum.Parse throw.
            MediaModePageCmd conv_item = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (conv_item)
            {
                case MediaModePageCmd.OPEN:
                    // curPhyRow and curPhyCol select the key being edited. Update_Media_Key uses
                    // the same pair, so it must not change before SAVE.
                    media_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // Index 1 is the group handled first and index 2 the second group, and each
                    // known data value ticks exactly one flag. Example: index 1 with data 0x20
                    // ticks entry 6. Flags are only set here, never cleared, so this relies on
                    // unload having cleared them. An unknown index or data value leaves everything
                    // unticked.
                    if (media_key.index == 1)
                    {
                        switch (media_key.data)
                        {
                            // Data 0 maps to entry 0 only in the first group. In the second group,
                            // data 0 ticks nothing.
                            case 0x00:
                                mediaKey_Checked[0] = true;        //全部未勾选
                                break;
                            case 0x02:        //播放暂停
                                mediaKey_Checked[1] = true;
                                break;
                            case 0x04:        //停止
                                mediaKey_Checked[2] = true;
                                break;
                            case 0x01:       //上一曲
                                mediaKey_Checked[3] = true;
                                break;
                            case 0x08:      //下一曲
                                mediaKey_Checked[4] = true;
                                break;
                            case 0x10:     //音量减
                                mediaKey_Checked[5] = true;
                                break;
                            case 0x20:     //音量加
                                mediaKey_Checked[6] = true;
                                break;
                            case 0x40:     //静音
                                mediaKey_Checked[7] = true;
                                break;
                            case 0x80:    //波形
                                mediaKey_Checked[8] = true;
                                break;
                            default:
                                break;
                        }
                    }
                    else if (media_key.index == 2)
                    {
                        switch (media_key.data)
                        {
                            case 0x02:    //邮件
                                mediaKey_Checked[9] = true;
                                break;
                            case 0x08:    //计算器
                                mediaKey_Checked[10] = true;
                                break;
                            // 0x04 in the second group is the value MeidaKeyCmd_Execute stores for
                            // MEIDA_WEB.
                            case 0x04:
                                mediaKey_Checked[11] = true;
                                break;
                            default:
                                break;
                        }
                    }
                    // The element writes above raise no change events, so this single notification
                    // refreshes the bindings to the array.
                    NotifyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    {
                        // The write runs first and the key is deselected afterwards. Without a
                        // connection Update_Media_Key does nothing, but the key is still
                        // deselected.
                        Update_Media_Key();
                        if (FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                    }
                    break;
                // Edits to media_key are dropped, and the next OPEN reloads the setting from
                // fullKeyProg.
                case MediaModePageCmd.CLOSE:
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

        public RelayCommand MeidaKeyCmd
        {
            get
            {
                return this._MeidaKeyCmd;
            }
            set
            {
                this._MeidaKeyCmd = value;
            }
        }
        /// <summary>
        /// Only edits media_key, and nothing reaches the device until SAVE. is_up_clear becomes 1
        /// for every call, even when the name is not recognised, in which case index and data keep
        /// their old values. Example: "MEIDA_VOLUME_INCREMENT" gives index 1 and data 0x20. The
        /// parameter must not be null, and names are compared as exact, case-sensitive strings.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            media_key.is_up_clear = 1;             //直接设置清空
            switch (parameter.ToString())
            {
                case "NO_FUNCTION":
                    media_key.index = 1;
                    media_key.data = 0;
                    break;
                case "MEDIA_PLAY_PAUSE":
                    media_key.index = 1;
                    media_key.data = 2;
                    media_key.is_up_clear = 1;
                    break;
                case "MEDIA_STOP":
                    media_key.index = 1;
                    media_key.data = 4;
                    media_key.is_up_clear = 1;
                    break;
                // The MEIDA spelling is part of the exact string that callers must pass.
                case "MEIDA_PREVIOUS":
                    media_key.index = 1;
                    media_key.data = 1;
                    break;
                case "MEIDA_NEXT":
                    media_key.index = 1;
                    media_key.data = 8;
                    break;
                case "MEIDA_VOLUME_DECREMENT":
                    media_key.index = 1;
                    media_key.data = 0x10;
                    break;
                case "MEIDA_VOLUME_INCREMENT":
                    media_key.index = 1;
                    media_key.data = 0x20;
                    break;
                case "MEIDA_MUTE":
                    media_key.index = 1;
                    media_key.data = 0x40;
                    break;
                case "MEIDA_WAVEFORM":
                    media_key.index = 1;
                    media_key.data = 0x80;
                    break;

                // Second group: these values go with index 2 and match the mapping OPEN uses for
                // entries 9 to 11.
                case "MEIDA_EMAIL":
                    media_key.index = 2;
                    media_key.data = 0x02;
                    break;
                case "MEIDA_CALC":
                    media_key.index = 2;
                    media_key.data = 0x08;
                    break;
                case "MEIDA_WEB":
                    media_key.index = 2;
                    media_key.data = 0x04;
                    break;

                default:
                    break;
            }
        }

        //更新媒体键数据
        private void Update_Media_Key()
        {
            // Nothing happens when conn_index is -1, and EnabledLevel is not decremented either.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;        //退回选项卡layer标记
                ////锁定原有的键解除，直接恢复   0x0501 06
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // Key_ProgReset and Key_ModReset run on the same key before its mode and media are
                // overwritten below.
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);       //锁定键只能改为编程模式

                // This mode value is packed into byte 5 of the packet, together with locked.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0x02;       //编程锁定写入参数
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = media_key.Clone();


                // Packet layout in the current send-buffer row: bytes 0 and 1 are the header, byte
                // 2 is 0, byte 3 is the row and byte 4 the column. Byte 5 holds locked and mode,
                // bytes 6 to 8 hold index, data and is_up_clear, and bytes 0x12 and 0x13 hold the
                // 16-bit value returned by UpdateAllStep.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                // Called after the new mode and media are stored in fullKeyProg, so its result is
                // computed with this key already updated.
                ushort crc = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x12] = (byte)crc;
                // The value is stored low byte first: 0x1234 puts 0x34 at 0x12 and 0x12 at 0x13.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x13] = (byte)(crc >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // locked goes in the high four bits and mode in the low four bits, so locked 1
                // with mode 2 gives 0x12. Both values must fit in four bits for the two parts not
                // to overlap.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = media_key.index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = media_key.data;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = media_key.is_up_clear;

                // Advances only after the row is filled. The modulo wraps the 512-row ring, so row
                // 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Reloads the on-screen key for the same row and column from the updated entry.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }

        }
    }
}

/*
 * Edits the multimedia function of the key selected in FullKeyProgViewModel and writes it to the
 * connected device. OPEN loads the stored media entry of the key at curPhyRow, curPhyCol into
 * curMediaKey and checks the matching entry of MediaKey_Checked. MeidaKeyCmd rewrites the index
 * and data of curMediaKey from the text of the button that was pressed. SAVE marks the key as mode
 * 2, stores the media entry, fills one slot of the device send ring buffer and reloads the key.
 * Leaving the page deselects the key and clears every checked flag.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK61
{
    public class MediaModeViewModel : ViewModelBase
    {
        //*********************************single instance begin*********************************//
        static MediaModeViewModel _instance = null;
        /// <summary>
        /// Lazily creates one shared view model on the first get; the setter can replace it.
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
        //*********************************single instance end*********************************//

        MediaKey curMediaKey;

        public MediaModeViewModel()
        {
            // The command is created once here; every button press goes to MeidaKeyCmd_Execute.
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }


        //multimedia按键对照表
        bool[] _MediaKey_Checked = new bool[15];                         //多功能界面按键checked状态
        /// <summary>
        /// OPEN sets only entries 0 to 11; entries 12 to 14 are never set in this class. Element
        /// writes do not raise change notification, so OPEN raises it itself.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get { return _MediaKey_Checked; }
            set
            {
                _MediaKey_Checked = value;
                OnPropertyChanged("MediaKey_Checked");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Clears the flags without raising notification. The next OPEN starts from all false and
        /// then raises the notification.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            FullKeyProgViewModel.Instance.KeyDownClear();

            for (int i = 0; i < _MediaKey_Checked.Length; i++)
            {
                _MediaKey_Checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse; an unknown name throws ArgumentException.
            MediaModePageCmd _para = (MediaModePageCmd)(Enum.Parse(typeof(MediaModePageCmd), ((string)parameter), true));
            switch (_para)
            {
                case MediaModePageCmd.OPEN:
                    {
                        // curMediaKey comes from Clone() of the stored entry, and SAVE later
                        // writes back Clone() of curMediaKey, not curMediaKey itself.
                        curMediaKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                        // Index 1 maps each data value to a flag from 0 to 8; for example, data
                        // 0x10 checks flag 5. Index 2 maps to flags 9 to 11; for example, 0x08
                        // checks flag 10. Any other index or value checks nothing. Flags are only
                        // set here and never cleared, so earlier checks must already have been
                        // cleared by UnloadedCmd_Execute.
                        if (curMediaKey.index == 0x01)
                        {
                            switch (curMediaKey.data)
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
                                default:
                                    break;
                            }
                        }
                        else if (curMediaKey.index == 0x02)
                        {
                            switch (curMediaKey.data)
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
                                default:
                                    break;
                            }
                        }
                        // Needed because the array elements were changed in place and the property
                        // setter was not used.
                        OnPropertyChanged("MediaKey_Checked");

                        IsEnabled = true;
                    }
                    break;
                case MediaModePageCmd.SAVE:
                    {
                        // The key is deselected only after saving, since MediaModeSaveOption reads
                        // curPhyRow and curPhyCol. SAVE leaves IsEnabled unchanged.
                        MediaModeSaveOption();

                        if (FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        if (FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private RelayCommand _MeidaKeyCmd;           //功能快控制命令
        public RelayCommand MeidaKeyCmd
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
        //多功能界面响应函数
        public void MeidaKeyCmd_Execute(object parameter)
        {
            curMediaKey.is_up_clear = 1;
            string s = parameter.ToString();//转换string类型
            switch (s)//按功能分配编码
            {
                case "Switch Layout":
                    {
                        curMediaKey.index = 1;
                        curMediaKey.data = 0x00;
                        break;
                    }
                case "Web Home Page":
                    {
                        curMediaKey.index = 1;
                        curMediaKey.data = 0x01;
                        curMediaKey.is_up_clear = 1;
                        break;
                    }
                case "Search":
                    {
                        curMediaKey.index = 1;
                        curMediaKey.data = 0x02;
                        curMediaKey.is_up_clear = 1;
                        break;
                    }
                case "My Computer":
                    {
                        curMediaKey.index = 1;
                        curMediaKey.data = 0x04;
                        curMediaKey.is_up_clear = 1;
                        break;
                    }
                case "File All":
                    {
                        curMediaKey.index = 1;
                        curMediaKey.data = 0x08;
                        break;
                    }
                case "File Previous":
                    {
                        curMediaKey.index = 1;
                        curMediaKey.data = 0x10;
                        break;
                    }
                case "File Next":
                    {
                        curMediaKey.index = 1;
                        curMediaKey.data = 0x20;
                        break;
                    }
                case "File Play/Pause":
                    {
                        curMediaKey.index = 1;
                        curMediaKey.data = 0x40;
                        break;
                    }
                case "File Stop":
                    {
                        curMediaKey.index = 1;
                        curMediaKey.data = 0x80;
                        break;
                    }
                case "Volume +":
                    {
                        curMediaKey.index = 2;
                        curMediaKey.data = (0x02);
                        break;
                    }
                case "Volume -":
                    {
                        curMediaKey.index = 2;
                        curMediaKey.data = (0x08);
                        break;
                    }
                case "Mute":
                    {
                        curMediaKey.index = 2;
                        curMediaKey.data = (0x04);
                        break;
                    }
                default:
                    break;
            }

        }


        /// <summary>
        /// Runs only when a device index is selected; the send code indexes
        /// fastConnList[conn_index].hidDev directly.
        /// </summary>
        private void MediaModeSaveOption()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The key's program and modifier settings are reset before it is switched to media
                // mode and given its new entry.
                MainWindowViewModel.Instance.EnabledLevel -= 1;

                //随后发送键盘单键信息
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;      //多媒体模式
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = curMediaKey.Clone();

                // Slot layout: bytes 0 and 1 are 0x08 and 0x03, byte 2 is 0, byte 3 is the row,
                // byte 4 is the column, byte 5 is the lock and mode, bytes 6 to 8 are the media
                // fields, and bytes 18 and 19 are allStep.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                // UpdateAllStep is called after the key has been switched to mode 2 with its new
                // media entry.
                ushort allStep = FullKeyProgViewModel.Instance.UpdateAllStep();
                // allStep is stored low byte first. Example: 300, which is 0x012C, gives byte 18 =
                // 0x2C and byte 19 = 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(allStep);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(allStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // Packs lock into the high nibble and mode into the low nibble. Example: locked 1
                // with mode 2 gives 0x12. A mode above 15 would overlap the lock bits.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | (NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curMediaKey.index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = curMediaKey.data;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = curMediaKey.is_up_clear;
                // Moves to the next of the 512 ring slots, wrapping from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Reloads the key at the saved row and column from the updated key table.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

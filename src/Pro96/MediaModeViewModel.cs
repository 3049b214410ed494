/*
 * Edits the multimedia function of the physical key currently selected on the full-key page, then
 * saves it to the connected device. OPEN clones that key's media record into _media and checks the
 * matching option in MediaKey_Checked. Each button press goes through MeidaKeyCmd, which rewrites
 * the index and data of _media. SAVE stores a clone of _media in NavigationViewModel.fullKeyProg,
 * switches the key to multimedia mode, queues a packet in the device's send buffer, and reloads
 * the key. CLOSE and unloading deselect the key, and unloading also clears the flags.
 */
using RenraDex.Helpers;
using System;


namespace RenraDex.Keyboard.Pro96
{
    public class MediaModeViewModel : ViewModelBase
    {
        private static MediaModeViewModel _Instance;
        public static MediaModeViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MediaModeViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Holds 15 option flags. OPEN sets at most one of indices 0 to 11, and this class never
        /// sets indices 12 to 14.
        /// </summary>
        bool[] _MediaKey_Checked = new bool[15];

        public bool[] MediaKey_Checked
        {
            get { return _MediaKey_Checked; }
            set { _MediaKey_Checked = value; OnPropertyChanged("MediaKey_Checked"); }
        }

        /// <summary>
        /// Working copy edited by the buttons. SaveCurrent stores a clone of it, so the stored key
        /// is untouched until SAVE.
        /// </summary>
        MediaKey _media;

        public MediaModeViewModel()
        {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }


        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");

        }
        

        /// <summary>
        /// Deselects the key, clears highlights and resets every flag. No notification is raised
        /// here; the next OPEN raises it.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {


            // 取消选中
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;

            }

            FullKeyProgViewModel.Instance.KeyDownClear();

            for (int i = 0; i < _MediaKey_Checked.Length; i++)
                _MediaKey_Checked[i] = false;
        }


        public override void PageCmd_Execute(object parameter)
        {
            // Matching ignores case. An unknown string makes Enum.Parse throw, and a parameter
            // that is not a string makes the cast throw.
            MediaModePageCmd command = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd),
                (String)parameter, true);
            switch (command)
            {
                //页面打开开始
                case MediaModePageCmd.OPEN:
                    
                                        
                        // Cloning keeps button presses from reaching the stored key before SAVE.
                        _media = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                       

                        // Index 1 maps data to flags by value: 0, 2, 4 and 1 go to flags 0 to 3,
                        // and 8, 16, 32, 64 and 128 go to flags 4 to 8. Index 2 maps 2, 8 and 4 to
                        // flags 9, 10 and 11. Any other pair checks nothing. For example, index 1
                        // with data 16 checks flag 5.
                        if (_media.index == 1)
                        {
                            if (_media.data == 0)           // 播放/暂停
                            {
                                _MediaKey_Checked[0] = true;
                            }
                            else if (_media.data == 2)      // 停止
                            {
                                _MediaKey_Checked[1] = true;
                            }
                            else if (_media.data == 4)      // 上一曲
                            {
                                _MediaKey_Checked[2] = true;
                            }
                            else if (_media.data == 1)      // 下一曲
                            {
                                _MediaKey_Checked[3] = true;
                            }
                            else if (_media.data == 8)      // 音量+
                            {
                                _MediaKey_Checked[4] = true;
                            }
                            else if (_media.data == 16)     // 音量-
                            {
                                _MediaKey_Checked[5] = true;
                            }
                            else if (_media.data == 32)     // 关机
                            {
                                _MediaKey_Checked[6] = true;
                            }
                            else if (_media.data == 64)     // 计算器
                            {
                                _MediaKey_Checked[7] = true;
                            }
                            else if (_media.data == 128)    // 音乐
                            {
                                _MediaKey_Checked[8] = true;
                            }
                        }
                        else if (_media.index == 2)
                        {
                            if (_media.data == 2)           // 灯效模式
                            {
                                _MediaKey_Checked[9] = true;
                            }
                            else if (_media.data == 8)      // 背光亮度
                            {
                                _MediaKey_Checked[10] = true;
                            }
                            else if (_media.data == 4)      // 灯光颜色
                            {
                                _MediaKey_Checked[11] = true;
                            }
                        }

                        // The array is changed in place, so listeners are told explicitly.
                        OnPropertyChanged("MediaKey_Checked");


                    IsEnabled = true;


                    break;
                //页面打开结束
                case MediaModePageCmd.SAVE:

                    // The key is deselected after saving. SaveCurrent itself does not depend on
                    // IsSelected.
                    SaveCurrent();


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
            }
        }
        RelayCommand _MeidaKeyCmd;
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


        /// <summary>
        /// Each option string sets the index and data pair that OPEN maps back to the same flag;
        /// for example, the volume-down string gives index 1 and data 16. The value is stored only
        /// when SAVE runs.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
             

            // Set before the switch, so every button leaves is_up_clear at 1. A string that
            // matches no case still sets it while leaving index and data unchanged.
            _media.is_up_clear = 1;
            String str = parameter.ToString();
            switch (str)
            {
                case KeyDef.MEDIA_KEY_PLAY_PAUSE_STR:
                    _media.index = 1;
                    _media.data = 0;
                    break;
                case KeyDef.MEDIA_KEY_STOP_STR:
                    _media.index = 1;
                    _media.data = 2;
                    _media.is_up_clear = 1;
                    break;
                case KeyDef.MEDIA_KEY_PRE_STR:
                    _media.index = 1;
                    _media.data = 4;
                    _media.is_up_clear = 1;
                    break;
                case KeyDef.MEDIA_KEY_NEXT_STR:
                    _media.index = 1;
                    _media.data = 1;
                    _media.is_up_clear = 1;
                    break;
                case KeyDef.MEDIA_KEY_VOLUME_STR:
                    _media.index = 1;
                    _media.data = 8;
                    break;
                case KeyDef.MEDIA_KEY_ASS_VOLUME_STR:
                    _media.index = 1;
                    _media.data = 16;
                    break;
                case KeyDef.MEDIA_KEY_SHUTDOWN_STR:
                    _media.index = 1;
                    _media.data = 32;
                    break;
                case KeyDef.MEDIA_KEY_CALCULATION_STR:
                    _media.index = 1;
                    _media.data = 64;
                    break;
                case KeyDef.MEDIA_KEY_MUIC_STR:
                    _media.index = 1;
                    _media.data = 128;
                    break;
                case KeyDef.MEDIA_KEY_LED_STR:
                    _media.index = 2;
                    _media.data = 2;
                    break;
                case KeyDef.MEDIA_KEY_BACK_LIGHT_STR:
                    _media.index = 2;
                    _media.data = 8;
                    break;
                case KeyDef.MEDIA_KEY_COLOR_STR:
                    _media.index = 2;
                    _media.data = 4;
                    break;

            }
        }
        private void SaveCurrent()
        {
            // Only the selected connection index is checked here. Nothing happens when it is -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                //更新keypg
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow,
                                                            FullKeyProgViewModel.Instance.curPhyCol);

                // Called after Key_ProgReset for the same key, before the key is switched to
                // multimedia mode.
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow,
                                                           FullKeyProgViewModel.Instance.curPhyCol);

                // Stores a copy of the working object, so later button clicks on this page do not
                // change the stored key until the next SAVE.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)KeyMode.multimedia;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = _media.Clone();

                //调用函数发送当前修改
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                // Bytes 0 and 1 form this row's header, 8 and 3 here; the layer-key page uses 8
                // and 12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;

                // Called after the key record has been updated. Its 16-bit result is carried in
                // bytes 18 and 19.
                ushort doCrc = FullKeyProgViewModel.Instance.UpdateAllStep();

                // Stored low byte first. For example, 0x1234 puts 0x34 in byte 18 and 0x12 in byte
                // 19.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)doCrc;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(doCrc >> 8);

                // Byte 2 is 0, then byte 3 holds the row and byte 4 holds the column of the key
                // being saved.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (FullKeyProgViewModel.Instance.curPhyCol);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (FullKeyProgViewModel.Instance.curPhyRow);
                // Packs locked into the high nibble and mode into the low nibble. For example,
                // locked 1 and mode 5 give 0x15.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4
                                                                                | NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode));
                // Bytes 6 to 8 carry the media index, data and is_up_clear that were just stored.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (_media.index);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (_media.data);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (_media.is_up_clear);

                // Publishes the row and wraps the write index at 512, the same ring size the
                // layer-key page uses.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Reloads the saved key only after the packet has been queued.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol); 
            }
        }
    }
}

/*
 * Edits the media action, a consumer or graphic code, assigned to the physical key currently
 * selected in FullKeyProgViewModel. OPEN clones that key's stored MediaKey into Key_Media and
 * marks the matching flag in a 15-element bool array that the page binds to. MeidaKeyCmd rewrites
 * Key_Media from a shortcut name. SAVE resets the key's programming and modifiers, switches it to
 * mode 2, stores a clone of Key_Media, queues one sendBuf entry through SendMediaData and reloads
 * the key. Unloaded clears the selection, the highlights and all flags.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace RenraDex.Keyboard.ID68
{
    public class MediaModeViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first get of Instance; the setter can replace it.
        /// </summary>
        static MediaModeViewModel instance = null;
        public new static MediaModeViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MediaModeViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        /// <summary>
        /// Working value taken with Clone() on OPEN. It is stored back, again through Clone(), only
        /// by Click_BtnMeidaSave.
        /// </summary>
        private MediaKey Key_Media;
        /// <summary>
        /// Check flags for the page. OPEN sets at most one of indices 0 to 11 and never clears any
        /// of them; only UnloadedCmd_Execute resets them.
        /// </summary>
        bool[] ct = new bool[15];
        public MediaModeViewModel():base()
        {
            MeidaKeyCmd = new Helpers.RelayCommand(new Action<object>(MeidaKeyCmd_Execute));
        }
        /// <summary>
        /// Returns the array itself, so changing an element raises no notification. OPEN therefore
        /// raises MediaKey_Checked explicitly after marking a flag.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get
            {
                return ct;
            }
            set
            {
                ct = value;
                OnPropertyChanged(nameof(MediaKey_Checked));
            }
        }

        #region Cmd
        //Loaded
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(MediaModePageCmd.OPEN.ToString());
        }
        //Unloaded
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unloaded deselects the current key and clears the key-down highlights before
            // resetting the flags.
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();

            //全清空状态
            for (int i = 0; i < ct.Length; i++)
            {
                ct[i] = false;
            }
        }

        //Page Cmd
        public override void PageCmd_Execute(object parameter)
        {
            // Parsed case-insensitively. A string that names no member makes Enum.Parse throw.
            MediaModePageCmd _tmp = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (_tmp)
            {
                case MediaModePageCmd.OPEN:
                    // The key is addressed by the physical row and column selected in
                    // FullKeyProgViewModel.
                    Key_Media = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // Consumer codes map to flags 0 to 8 in this order: OFF, PLAY, PAUSE, NEXT,
                    // PREVIOUS, MUTE, INC, DEC, OTHERS. Graphic UP, DOWN and LEFT map to 9, 10 and
                    // 11. A data value not listed here marks no flag.
                    if (Key_Media.index == MEDIA_DEVICE.CONSUMER_DEVICE)
                    {
                        switch(Key_Media.data)
                        {
                            case CONSUMER_DEVICE.CONSUMER_OFF:
                                ct[0] = true;break;
                            case CONSUMER_DEVICE.CONSUMER_PLAY:
                                ct[1] = true; break;
                            case CONSUMER_DEVICE.CONSUMER_PAUSE:
                                ct[2] = true; break;
                            case CONSUMER_DEVICE.CONSUMER_NEXT:
                                ct[3] = true; break;
                            case CONSUMER_DEVICE.CONSUMER_PREVIOUS:
                                ct[4] = true; break;
                            case CONSUMER_DEVICE.CONSUMER_MUTE:
                                ct[5] = true; break;
                            case CONSUMER_DEVICE.CONSUMER_INC:
                                ct[6] = true; break;
                            case CONSUMER_DEVICE.CONSUMER_DEC:
                                ct[7] = true; break;
                            case CONSUMER_DEVICE.CONSUMER_OTHERS:
                                ct[8] = true; break;
                        }
                    }
                    else if(Key_Media.index == MEDIA_DEVICE.GRAHPHIC_DEVICE)
                    {
                        switch(Key_Media.data)
                        {
                            case GRAPHIC_DEVICE.GRAPHIC_UP:
                                ct[9] = true; break;
                            case GRAPHIC_DEVICE.GRAPHIC_DOWN:
                                ct[10] = true; break;
                            case GRAPHIC_DEVICE.GRAPHIC_LEFT:
                                ct[11] = true; break;
                        }
                    }
                    OnPropertyChanged(nameof(MediaKey_Checked));
                    IsEnabled = true;
                    break;
                // SAVE leaves IsEnabled unchanged; only CLOSE clears it. Both cases deselect the
                // current key.
                case MediaModePageCmd.SAVE:
                    Click_BtnMeidaSave();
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

        #region MeidaKeyCmd
        Helpers.RelayCommand meidaKeyCmd;
        public Helpers.RelayCommand MeidaKeyCmd
        {
            get
            {
                return meidaKeyCmd;
            }
            set
            {
                meidaKeyCmd = value;
            }
        }
        public void MeidaKeyCmd_Execute(object parameter)
        {
            // The command parameter is compared by its ToString() text with each shortcut name. A
            // null parameter throws here, and a name matching none of the branches leaves
            // Key_Media unchanged.
            string _tmp = parameter.ToString();
            if(_tmp == BaseNavigationPage.ShortCutName.MEDIA_OFF.ToString())
            {
                Key_Media.index = MEDIA_DEVICE.CONSUMER_DEVICE; Key_Media.data = CONSUMER_DEVICE.CONSUMER_OFF;
            }
            else if (_tmp == BaseNavigationPage.ShortCutName.MEDIA_PLAY.ToString())
            {
                Key_Media.index = MEDIA_DEVICE.CONSUMER_DEVICE; Key_Media.data = CONSUMER_DEVICE.CONSUMER_PLAY;
            }
            else if (_tmp == BaseNavigationPage.ShortCutName.MEDIA_PAUSE.ToString())
            {
                Key_Media.index = MEDIA_DEVICE.CONSUMER_DEVICE; Key_Media.data = CONSUMER_DEVICE.CONSUMER_PAUSE;
            }
            else if (_tmp == BaseNavigationPage.ShortCutName.MEDIA_STOP.ToString())
            {
                Key_Media.index = MEDIA_DEVICE.CONSUMER_DEVICE; Key_Media.data = CONSUMER_DEVICE.CONSUMER_NEXT;
            }
            else if (_tmp == BaseNavigationPage.ShortCutName.MEDIA_PREVIOUS.ToString())
            {
                Key_Media.index = MEDIA_DEVICE.CONSUMER_DEVICE; Key_Media.data = CONSUMER_DEVICE.CONSUMER_PREVIOUS;
            }
            else if (_tmp == BaseNavigationPage.ShortCutName.MEDIA_MUTE.ToString())
            {
                Key_Media.index = MEDIA_DEVICE.CONSUMER_DEVICE; Key_Media.data = CONSUMER_DEVICE.CONSUMER_MUTE;
            }
            else if (_tmp == BaseNavigationPage.ShortCutName.MEDIA_INC.ToString())
            {
                Key_Media.index = MEDIA_DEVICE.CONSUMER_DEVICE; Key_Media.data = CONSUMER_DEVICE.CONSUMER_INC;
            }
            else if (_tmp == BaseNavigationPage.ShortCutName.MEDIA_DEC.ToString())
            {
                Key_Media.index = MEDIA_DEVICE.CONSUMER_DEVICE; Key_Media.data = CONSUMER_DEVICE.CONSUMER_DEC;
            }
            else if (_tmp == BaseNavigationPage.ShortCutName.MEDIA_OTHERS.ToString())
            {
                Key_Media.index = MEDIA_DEVICE.CONSUMER_DEVICE; Key_Media.data = CONSUMER_DEVICE.CONSUMER_OTHERS;
            }
            else if (_tmp == BaseNavigationPage.ShortCutName.GRAPHIC_UP.ToString())
            {
                Key_Media.index = MEDIA_DEVICE.GRAHPHIC_DEVICE; Key_Media.data = GRAPHIC_DEVICE.GRAPHIC_UP;
            }
            else if (_tmp == BaseNavigationPage.ShortCutName.GRAPHIC_DOWN.ToString())
            {
                Key_Media.index = MEDIA_DEVICE.GRAHPHIC_DEVICE; Key_Media.data = GRAPHIC_DEVICE.GRAPHIC_DOWN;
            }
            else if (_tmp == BaseNavigationPage.ShortCutName.GRAPHIC_LEFT.ToString())
            {
                Key_Media.index = MEDIA_DEVICE.GRAHPHIC_DEVICE; Key_Media.data = GRAPHIC_DEVICE.GRAPHIC_LEFT;
            }
        }
        #endregion

        #endregion
        //发送媒体的数据到下位机
        public void SendMediaData(MediaKey _media_key,byte phy_row, byte phy_col,PROG_CMD prog_cmd)
        {
            // Fills one sendBuf entry. Byte 2 holds prog_cmd, and bytes 4 and 5 hold data_len low
            // byte first, so 0x0123 becomes 0x23 then 0x01. Bytes 6 and 7 hold row and column,
            // byte 8 packs locked into the high nibble and mode into the low one (locked 1, mode 2
            // gives 0x12), and bytes 9 and 10 hold the media index and data. It assumes conn_index
            // is valid, which the caller checks.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//按键设置接口
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;//按键命令代码

            // The result of UpdateAllStep is used as the length written into bytes 4 and 5.
            ushort data_len = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)data_len;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(data_len >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(prog_cmd);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Reads locked and mode from the stored key rather than from the parameter, so the
            // caller must update the stored key before calling.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | (NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode));
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;

            // Advancing writeAddr adds the finished entry to the 512-entry ring. The modulo wraps
            // 511 back to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// 按键媒体保存
        /// </summary>
        void Click_BtnMeidaSave()
        {
            // Runs only while a connection index is set.
            if(NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // Mode and media are stored before SendMediaData so that byte 8 of the packet
                // already reads mode 2. ReloadKey runs last so the board shows the saved state.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = Key_Media.Clone();
                SendMediaData(Key_Media, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

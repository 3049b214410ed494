/*
 * Edits the media-key function of the selected physical key at FullKeyProgViewModel.curPhyRow and
 * curPhyCol. OPEN takes a clone of that key's MediaKey from NavigationViewModel.fullKeyProg and
 * checks the flag matching its index and data pair so the view shows the current choice.
 * MeidaKeyCmd_Execute then sets the index and data on that working copy as the user picks. SAVE
 * runs KeyModCfg, which resets the key, marks it mode 2, stores the media and queues a single-key
 * program report through SendMediaData. Unload and CLOSE deselect the key; unload also clears the
 * flags and key highlights.
 */
using System;

namespace RenraDex.Keyboard.YU65
{
    public class MediaModeViewModel : Helpers.ViewModelBase
    {
        private static MediaModeViewModel instance;
        private MediaKey mediaKey;
        /// <summary>
        /// One flag per media choice shown by the view; OPEN sets only indices 0 to 11, so 12 to 14
        /// stay false.
        /// </summary>
        private bool[] mediaKeyChecked = new bool[15] { false, false, false, false, false, false, false, false, false, false, false, false, false, false, false };
        private Helpers.RelayCommand meidaKeyCmd;
        public static MediaModeViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MediaModeViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Wires MeidaKeyCmd to MeidaKeyCmd_Execute, which takes a media name string such as PLAY.
        /// </summary>
        public MediaModeViewModel()
        {
            MeidaKeyCmd = new Helpers.RelayCommand(MeidaKeyCmd_Execute);
        }

        /// <summary>
        /// The code here edits this array in place rather than through the setter and raises the
        /// notification itself.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get { return mediaKeyChecked; }
            set
            {
                mediaKeyChecked = value;
                OnPropertyChanged("MediaKey_Checked");
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Leaving the page deselects the key, clears highlighted keys and resets every flag; OPEN
        /// only ever sets flags, so this is where they are cleared.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
            for (int i = 0; i < mediaKeyChecked.Length; i++)
            {
                mediaKeyChecked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses case-insensitively; a string that is not a MediaModePageCmd name makes
            // Enum.Parse throw.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    // mediaKey is the Clone of the key's stored media; MeidaKeyCmd edits it and
                    // KeyModCfg stores a Clone of it back on SAVE.
                    mediaKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // Flag order doesn't follow the data values: for index 1, data 0 marks flag 0
                    // (PLAY), 2 flag 1 (NEXT), 4 flag 2 (STOP), 1 flag 3 (PRE), then 8 through 128
                    // mark flags 4 to 8. A value not listed leaves every flag false.
                    if (mediaKey.index == 0x01)
                    {
                        switch (mediaKey.data)
                        {
                            case 0:
                                mediaKeyChecked[0] = true;
                                break;
                            case 2:
                                mediaKeyChecked[1] = true;
                                break;
                            case 4:
                                mediaKeyChecked[2] = true;
                                break;
                            case 1:
                                mediaKeyChecked[3] = true;
                                break;
                            case 8:
                                mediaKeyChecked[4] = true;
                                break;
                            case 16:
                                mediaKeyChecked[5] = true;
                                break;
                            case 32:
                                mediaKeyChecked[6] = true;
                                break;
                            case 64:
                                mediaKeyChecked[7] = true;
                                break;
                            case 128:
                                mediaKeyChecked[8] = true;
                                break;
                            default:
                                break;
                        }
                    }
                    else if (mediaKey.index == 0x02)
                    {
                        // Index 2 values map to flags 9 to 11: data 2 (MY_COMPUTER) to 9, 8
                        // (INTERNET) to 10 and 4 (WWW_SEARCH) to 11.
                        switch (mediaKey.data)
                        {
                            case 2:
                                mediaKeyChecked[9] = true;
                                break;
                            case 8:
                                mediaKeyChecked[10] = true;
                                break;
                            case 4:
                                mediaKeyChecked[11] = true;
                                break;
                            default:
                                break;
                        }
                    }
                    // The array was changed in place, so the property is notified explicitly to
                    // refresh bindings.
                    OnPropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // Sends first and then deselects the key; unlike CLOSE, SAVE leaves IsEnabled
                    // as it is.
                    KeyModCfg();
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
                default:
                    break;
            }
        }

        public Helpers.RelayCommand MeidaKeyCmd
        {
            get { return meidaKeyCmd; }
            set { meidaKeyCmd = value; }
        }

        /// <summary>
        /// Maps a media name to an index and data pair on the working mediaKey; index 1 values are
        /// single bits except PLAY's 0, and an unknown name leaves mediaKey unchanged. Nothing is
        /// sent until SAVE.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string mediaKeyType = parameter.ToString();
            switch (mediaKeyType)
            {
                case "PLAY":                                
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x00;
                    break;
                case "PRE":                                 
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x01;
                    break;
                case "NEXT":                                
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x02;
                    break;
                case "STOP":                                
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x04;
                    break;
                case "VOL_DOWN":                            
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x08;
                    break;
                case "VOL_UP":                              
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x10;
                    break;
                case "MUTE":                                
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x20;
                    break;
                case "MAIL":                                
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x40;
                    break;
                case "CALCULATOR":                          
                    mediaKey.index = 0x01;
                    mediaKey.data = 0x80;
                    break;
                case "MY_COMPUTER":                         
                    mediaKey.index = 0x02;
                    mediaKey.data = 0x02;
                    break;
                case "INTERNET":                            
                    mediaKey.index = 0x02;
                    mediaKey.data = 0x08;
                    break;
                case "WWW_SEARCH":                          
                    mediaKey.index = 0x02;
                    mediaKey.data = 0x04;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fills one row of the device send ring: byte 0 is 0x08, byte 1 is 0x03, byte 2 the
        /// PROG_CMD, bytes 4 and 5 the step, 6 and 7 the row and col, 8 the lock and mode byte, 9
        /// and 10 the media index and data; byte 3 is not written. It needs a valid conn_index and
        /// hidDev.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;

            // The 16-bit result of UpdateAllStep goes out low byte first: 0x0123 gives byte 4 =
            // 0x23 and byte 5 = 0x01.
            UInt16 step = FullKeyProgViewModel.Instance.UpdateAllStep();

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(step >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(prog_cmd);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Lock goes in the high nibble and mode in the low one, both read from fullKeyProg
            // rather than from the arguments, so the key's mode must be set before this call;
            // locked 1 with mode 2 gives 0x12.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = ((byte)(((uint)NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | ((uint)NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode << 0)));

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (_media_key.index);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (_media_key.data);

            // Advances the write position, wrapping after 512 rows.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Applies the working media choice to the selected key only when a device is connected,
        /// after lowering EnabledLevel. The resets run before mode and media are assigned, and mode
        /// 2 is set before SendMediaData reads it for byte 8; ReloadKey comes last.
        /// </summary>
        private void KeyModCfg()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0x2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = mediaKey.Clone();
                SendMediaData(mediaKey, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

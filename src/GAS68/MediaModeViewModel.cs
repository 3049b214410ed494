/*
 * Edits the media or launch action assigned to the physical key at FullKeyProgViewModel's
 * curPhyRow and curPhyCol. OPEN takes a Clone() of that key's MediaKey and ticks the one entry of
 * MediaKey_Checked matching its index/data pair. MeidaKeyCmd rewrites the working MediaKey as the
 * user picks an action. SAVE resets the key's program and modifier data, stores the MediaKey with
 * mode 2, queues one report into the device send buffer and reloads the key. CLOSE and unload
 * deselect the key, and unload also clears every checkbox flag.
 */
using System;
using System.Windows;
using RenraDex.Helpers;
using System.Windows.Input;

namespace RenraDex.Keyboard.GAS68
{
    /// <summary>
    /// Page view model for the media-key editor, reached through the Instance singleton.
    /// </summary>
    public class MediaModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; the setter can swap in another object.
        /// </summary>
        private static MediaModeViewModel _instance;
        public static MediaModeViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MediaModeViewModel();
                }
                return MediaModeViewModel._instance;
            }
            set
            {
                MediaModeViewModel._instance = value;
            }
        }

        /// <summary>
        /// Fifteen flags, of which OPEN only sets entries 0 to 11; their order follows the cases of
        /// MeidaKeyCmd_Execute from Next_Track through LAUNCHMAIL.
        /// </summary>
        private bool[] _mediaKey_Checked = new bool[15];
        public MediaModeViewModel()
        {
            // Binds the action buttons to MeidaKeyCmd_Execute.
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        /// <summary>
        /// OPEN changes entries in place and then raises the change for the whole array so bindings
        /// read it again.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get { return _mediaKey_Checked; }
            set { _mediaKey_Checked = value; OnPropertyChanged("MediaKey_Checked"); }
        }



        #region 页面加载
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        #endregion

        #region 页面卸载
        /// <summary>
        /// OPEN only sets one flag to true and never clears the others, so resetting them all here
        /// keeps the previous key's tick from carrying over. This loop raises no change
        /// notification; the next OPEN does.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
            for(int i=0;i< _mediaKey_Checked.Length;i++)
            {
                _mediaKey_Checked[i] = false;
            }
        }
        #endregion

        /// <summary>
        /// Working MediaKey taken with Clone() on OPEN; MeidaKeyCmd edits it and SAVE stores a
        /// Clone() of it back.
        /// </summary>
        private MediaKey mediaKey;
        private RelayCommand meidaKeyCmd;
        #region 命令按钮
        public override void PageCmd_Execute(object parameter)
        {
            MediaModePageCmd cmd_tmp = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd_tmp)
            {
                case MediaModePageCmd.OPEN:
                    // Maps the stored pair back to a checkbox, the reverse of MeidaKeyCmd_Execute.
                    // Example: index 1 with data 1 (PlayPause) ticks entry 3, and index 2 with
                    // data 8 (LAUNCHBROWSER) ticks entry 10. Any other pair ticks nothing.
                    mediaKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    if (mediaKey.index == 1)
                    {
                        switch (mediaKey.data)
                        {
                            case 0:
                                _mediaKey_Checked[0] = true;
                                break;
                            case 2:
                                _mediaKey_Checked[1] = true;
                                break;
                            case 4:
                                _mediaKey_Checked[2] = true;
                                break;
                            case 1:
                                _mediaKey_Checked[3] = true;
                                break;
                            case 8:
                                _mediaKey_Checked[4] = true;
                                break;
                            case 16:
                                _mediaKey_Checked[5] = true;
                                break;
                            case 32:
                                _mediaKey_Checked[6] = true;
                                break;
                            case 64:
                                _mediaKey_Checked[7] = true;
                                break;
                            case 128:
                                _mediaKey_Checked[8] = true;
                                break;
                            default:
                                break;
                        }
                    }
                    else if(mediaKey.index == 2)
                    {
                        switch (mediaKey.data)
                        {
                            case 2:
                                _mediaKey_Checked[9] = true;
                                break;
                            case 8:
                                _mediaKey_Checked[10] = true;
                                break;
                            case 4:
                                _mediaKey_Checked[11] = true;
                                break;
                            default:
                                break;
                        }
                    }
                    OnPropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // Saving writes the device report first and then deselects the key on the
                    // layout.
                    SetMediaMode();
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
        #endregion
        public RelayCommand MeidaKeyCmd
        {
            get { return meidaKeyCmd; }
            set { meidaKeyCmd = value; }
        }
        /// <summary>
        /// is_up_clear is set to 1 before the switch, so every action stores 1 and the repeated
        /// assignments in some cases change nothing. An unrecognised parameter leaves index and
        /// data as they were but still sets is_up_clear to 1.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            mediaKey.is_up_clear = 1;
            switch (parameter.ToString())
            {
                case "Next_Track":
                    mediaKey.index = 1;
                    mediaKey.data = 0;
                    break;
                case "Prev_Track":
                    mediaKey.index = 1;
                    mediaKey.data = 2;
                    mediaKey.is_up_clear = 1;
                    break;
                case "STOP":
                    mediaKey.index = 1;
                    mediaKey.data = 4;
                    mediaKey.is_up_clear = 1;
                    break;
                case "PlayPause":
                    mediaKey.index = 1;
                    mediaKey.data = 1;
                    break;
                case "Mute":
                    mediaKey.index = 1;
                    mediaKey.data = 8;
                    mediaKey.is_up_clear = 1;
                    break;
                case "Volume_Up":
                    mediaKey.index = 1;
                    mediaKey.data = 16;
                    break;
                case "Volume_Down":
                    mediaKey.index = 1;
                    mediaKey.data = 32;
                    break;
                case "FastForward":
                    mediaKey.index = 1;
                    mediaKey.data = 64;
                    break;
                case "FastBackward":
                    mediaKey.index = 1;
                    mediaKey.data = 128;
                    break;
                case "RUNCMD":
                    mediaKey.index = 2;
                    mediaKey.data = 2;
                    break;
                case "LAUNCHBROWSER":
                    mediaKey.index = 2;
                    mediaKey.data = 8;
                    break;
                case "LAUNCHMAIL":
                    mediaKey.index = 2;
                    mediaKey.data = 4;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs only when conn_index is not -1. It rewrites the selected key entry and then fills
        /// one send-buffer row for that key.
        /// </summary>
        private void SetMediaMode()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The key's program and modifier data are reset before mode 2 and the media action
                // are stored, so the key is left holding only the media action.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = mediaKey.Clone();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                // Called after the key entry has been updated. Its 16-bit result is stored low
                // byte first: 0x1234 gives 0x34 at offset 18 and 0x12 at offset 19.
                ushort crc = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(crc);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(crc >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // Offset 5 packs locked into the high nibble and mode into the low nibble, e.g.
                // locked 1 with mode 2 gives 0x12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked<<4)| NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode);
                // Offsets 6 to 8 carry the media index, data and is_up_clear; offsets 3 and 4 hold
                // row and col.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (mediaKey.index);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (mediaKey.data);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (mediaKey.is_up_clear);
                // The write index wraps from 511 back to 0 in the 512-row send ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Reloads the key from the updated key table so its shown state matches what was
                // queued.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

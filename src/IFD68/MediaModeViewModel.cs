/*
 * Lets the user give the key currently selected in FullKeyProgViewModel a media or
 * application-control function and writes it to the connected device. OPEN clones the key's stored
 * media setting into _currMediaCtrl and ticks the flag in MediaKey_Checked that matches its index
 * and data codes. Each button runs MeidaKeyCmd_Execute, which rewrites _currMediaCtrl according to
 * the button's name. SAVE resets the key's programming, stores mode 2 and a clone of the media
 * setting in NavigationViewModel.fullKeyProg, queues one record in the device send ring buffer,
 * and reloads the key. Unload and close clear the key selection.
 */
using Helpers;
using System;

namespace RenraDex.Keyboard.IFD68
{
    public class MediaModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first read; the setter lets other code replace the shared instance.
        /// </summary>
        private static MediaModeViewModel _instance;
        public static MediaModeViewModel Instance
        {
            get => MediaModeViewModel._instance == null ? MediaModeViewModel._instance = new MediaModeViewModel() : MediaModeViewModel._instance;
            set => MediaModeViewModel._instance = value;
        }

        public MediaModeViewModel()
        {
            // Wires MeidaKeyCmd to MeidaKeyCmd_Execute so each media button passes its name as the
            // parameter.
            MeidaKeyCmd = new RelayCommand(new Action<object>(this.MeidaKeyCmd_Execute));
        }

        #region Property Definitions
        /// <summary>
        /// One flag per media button. OPEN sets at most one of slots 0 to 11; slots 12 to 14 are
        /// not written in this class.
        /// </summary>
        private bool[] _media_key_checked = new bool[15] {
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false
        };

        /// <summary>
        /// The setter raises a notification, but OPEN and unload change elements in place, so OPEN
        /// raises the notification itself after setting a flag.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get { return _media_key_checked; }
            set
            {
                _media_key_checked = value;
                this.NotifyPropertyChanged("MediaKey_Checked");
            }
        }
        /// <summary>
        /// The working media setting. index selects the code group (1 or 2), data selects the code
        /// within that group, and is_up_clear is sent as byte 8. OPEN and the buttons fill it, and
        /// SaveCtrl stores it.
        /// </summary>
        private MediaKey _currMediaCtrl;
        #endregion

        #region Command Definitions
        /// <summary>
        /// Runs OPEN when the page loads.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Deselects the key, clears the highlights and resets every flag. OPEN only sets flags and
        /// never clears them, so it relies on this reset to start with none ticked.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;

            FullKeyProgViewModel.Instance.KeyDownClear();

            for (int i = 0; i < MediaKey_Checked.Length; i++)
            {
                MediaKey_Checked[i] = false;
            }
        }

        /// <summary>
        /// 页面全局命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a MediaModePageCmd member, matched ignoring
            // case; Enum.Parse throws for any other name.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    {
                        // Takes a clone of the setting stored for the key at curPhyRow, curPhyCol;
                        // the buttons edit _currMediaCtrl, and SaveCtrl stores it back.
                        _currMediaCtrl = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();

                        // Maps codes to flags so the matching button shows as chosen. Group 1 maps
                        // data 0, 2, 4, 1, 8, 16, 32, 64 and 128 to slots 0 to 8, and group 2 maps
                        // data 2, 8 and 4 to slots 9, 10 and 11. For example, group 1 with data
                        // 32, which MeidaKeyCmd_Execute writes for MULTIMEDIA_MUTE, ticks slot 6.
                        // Any other index or data leaves all flags false.
                        if (_currMediaCtrl.index == 1)
                        {
                            switch (_currMediaCtrl.data)
                            {
                                case 0: MediaKey_Checked[0] = true; break;
                                case 2: MediaKey_Checked[1] = true; break;
                                case 4: MediaKey_Checked[2] = true; break;
                                case 1: MediaKey_Checked[3] = true; break;
                                case 8: MediaKey_Checked[4] = true; break;
                                case 16: MediaKey_Checked[5] = true; break;
                                case 32: MediaKey_Checked[6] = true; break;
                                case 64: MediaKey_Checked[7] = true; break;
                                case 128: MediaKey_Checked[8] = true; break;
                            }
                        }
                        else if (_currMediaCtrl.index == 2)
                        {
                            switch (_currMediaCtrl.data)
                            {
                                case 2: MediaKey_Checked[9] = true; break;
                                case 8: MediaKey_Checked[10] = true; break;
                                case 4: MediaKey_Checked[11] = true; break;
                            }
                        }

                        NotifyPropertyChanged("MediaKey_Checked");
                        this.IsEnabled = true;
                    }
                    break;

                case MediaModePageCmd.SAVE:
                    // Saves first, then deselects the key; the page stays enabled.
                    SaveCtrl();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;

                case MediaModePageCmd.CLOSE:
                    {
                        // Disables the page and deselects the key without saving.
                        this.IsEnabled = false;
                        if (FullKeyProgViewModel.Instance.curKey != null)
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
        /// Sets index and data for the button named by parameter. These values must match OPEN's
        /// table so that a saved choice is ticked again when the page reopens. is_up_clear becomes
        /// 1 on every call, including calls with unlisted names, which leave index and data
        /// unchanged.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            _currMediaCtrl.is_up_clear = 1;

            switch (parameter.ToString())
            {
                case "MULTIMEDIA_PLAY_PAUSE":
                    {
                        _currMediaCtrl.index = 1;
                        _currMediaCtrl.data = 0;
                    }
                    break;
                case "MULTIMEDIA_STOP":
                    {
                        _currMediaCtrl.index = 1;
                        _currMediaCtrl.data = 1;
                        _currMediaCtrl.is_up_clear = 1;
                    }
                    break;
                case "MULTIMEDIA_PRE_TRACK":
                    {
                        _currMediaCtrl.index = 1;
                        _currMediaCtrl.data = 2;
                        _currMediaCtrl.is_up_clear = 1;
                    }
                    break;
                case "MULTIMEDIA_NEXT_TRACK":
                    {
                        _currMediaCtrl.index = 1;
                        _currMediaCtrl.data = 4;
                        _currMediaCtrl.is_up_clear = 1;
                    }
                    break;
                case "MULTIMEDIA_VOLUME_DOWN":
                    {
                        _currMediaCtrl.index = 1;
                        _currMediaCtrl.data = 8;
                    }
                    break;
                case "MULTIMEDIA_VOLUME_UP":
                    {
                        _currMediaCtrl.index = 1;
                        _currMediaCtrl.data = 16;
                    }
                    break;
                case "MULTIMEDIA_MUTE":
                    {
                        _currMediaCtrl.index = 1;
                        _currMediaCtrl.data = 32;
                    }
                    break;
                case "MULTIMEDIA_LOUDNESS":
                    {
                        _currMediaCtrl.index = 1;
                        _currMediaCtrl.data = 64;
                    }
                    break;
                case "MULTIMEDIA_SELECT":
                    {
                        _currMediaCtrl.index = 1;
                        _currMediaCtrl.data = 128;
                    }
                    break;
                case "AC_PROJECT":
                    {
                        // Group 2 reuses data values from group 1, such as 2, 4 and 8, and the two
                        // groups are told apart only by index.
                        _currMediaCtrl.index = 2;
                        _currMediaCtrl.data = 2;
                    }
                    break;
                case "AC_DESKTOP_SHOW_ALL_WINDOWS":
                    {
                        _currMediaCtrl.index = 2;
                        _currMediaCtrl.data = 8;
                    }
                    break;
                case "AC_BROWSER_MINIMIZE":
                    {
                        _currMediaCtrl.index = 2;
                        _currMediaCtrl.data = 4;
                    }
                    break;
            }

        }


        //修改指定按键编程 
        private void SaveCtrl()
        {
            // Requires a selected connection (conn_index not -1). EnabledLevel is lowered by one
            // before the record is queued.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;

                ushort tmpAll;

                // Resets the key's existing programming before the media setting is stored, so the
                // key ends up with mode 2 and the new media value.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                //将按键键值恢复为单功能键
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                // Mode 2 is the value this page stores; it is also packed into byte 5 of the
                // record below.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = _currMediaCtrl.Clone();


                // Builds one record at writeAddr in the send ring buffer of the connected device,
                // with 8 in byte 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;//修改按键编程为常规键或多功能键

                // The 16-bit result of UpdateAllStep goes into bytes 18 and 19, low byte first, so
                // 0x0123 gives 0x23 then 0x01.
                tmpAll = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                   NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(tmpAll);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)((tmpAll >> 8));// step id

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                // Byte 3 holds the row and byte 4 the column, although the column is written
                // first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // Byte 5 packs locked into the high nibble and mode into the low nibble, so locked
                // 1 with mode 2 gives 0x12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4 | NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode);


                // Bytes 6 to 8 carry the media index, data and is_up_clear taken from
                // _currMediaCtrl.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = _currMediaCtrl.index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = _currMediaCtrl.data;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = _currMediaCtrl.is_up_clear;


                // writeAddr moves on only after every field is set, and it wraps at 512, so slot
                // 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Reloads the edited key in FullKeyProgViewModel after the record is queued.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

        #endregion
    }
}

/*
 * Edits the media function assigned to the currently selected physical key. OPEN loads that key's
 * media setting from the shared fullKeyProg table and sets the matching checkbox flag. Each button
 * press runs MeidaKeyCmd and overwrites the working copy with a fixed index and data pair. SAVE
 * resets the key, marks it as media mode, stores the working copy and queues one packet for the
 * device. MeidaKeyCmd needs _MediaKey_Modify to be set, so OPEN must run before it.
 */
using RenraDex.Helpers;
using System;
using System.Windows.Input;

namespace RenraDex.Keyboard.Mon65
{
    public class MediaModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created singleton with no locking around creation.
        /// </summary>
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
            set
            {
                _instance = value;
            }
        }


        /*=================================================*/
        private bool[] _MediaKey_Checked = new bool[15];
        /// <summary>
        /// One flag per media button; OPEN sets at most one of indices 0 to 11, and the remaining
        /// entries stay false.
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

        /// <summary>
        /// Working copy of the selected key's media setting; it stays null until the first OPEN.
        /// </summary>
        private MediaKey _MediaKey_Modify = null;

        public MediaModeViewModel()
        {
            // Button presses bind to this command, and the button's parameter string picks the
            // function.
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page always runs the OPEN path.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // The board selection is dropped when the page unloads.
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            FullKeyProgViewModel.Instance.KeyDownClear();
            // The flags are cleared on unload because OPEN only sets one flag and never clears the
            // others.
            for (var i = 0; i < _MediaKey_Checked.Length; i++)
            {
                _MediaKey_Checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case is ignored when parsing; an unknown name throws, and SAVE or CLOSE-like names
            // with no matching member do nothing.
            MediaModePageCmd action = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);//字符串转枚举 
            switch (action)
            {
                case MediaModePageCmd.OPEN:
                    // The media setting is read from the key at curPhyRow and curPhyCol, so that
                    // key must be chosen before the page opens.
                    _MediaKey_Modify = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    //restore MediaModeView selection
                    if (_MediaKey_Modify.index == 1)
                    {
                        // For index 1, each data value maps to one checkbox slot, matching
                        // MeidaKeyCmd: 0x00 P, 0x02 S, 0x04 EJECT, 0x01 B, 0x08 PREVIOUS, and so
                        // on up to 0x80 VOLUMEUP in slot 8.
                        switch (_MediaKey_Modify.data)
                        {
                            case 0x00: MediaKey_Checked[0] = true; break;
                            case 0x02: MediaKey_Checked[1] = true; break;
                            case 0x04: MediaKey_Checked[2] = true; break;
                            case 0x01: MediaKey_Checked[3] = true; break;
                            case 0x08: MediaKey_Checked[4] = true; break;
                            case 0x10: MediaKey_Checked[5] = true; break;
                            case 0x20: MediaKey_Checked[6] = true; break;
                            case 0x40: MediaKey_Checked[7] = true; break;
                            case 0x80: MediaKey_Checked[8] = true; break;
                            default: break;
                        }
                    }
                    else if (_MediaKey_Modify.index == 2)
                    {
                        // For index 2, slots 9 to 11 are CALL (0x0002), MAIL (0x0008) and MUSIC
                        // (0x0004); any other index or data value leaves every flag false.
                        switch (_MediaKey_Modify.data)
                        {
                            case 0x0002: MediaKey_Checked[9] = true; break;
                            case 0x0008: MediaKey_Checked[10] = true; break;
                            case 0x0004: MediaKey_Checked[11] = true; break;
                            default: break;
                        }
                    }
                    // The flags were changed inside the array, so no setter ran, and the binding
                    // is refreshed by hand.
                    OnPropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // Saving runs before the selection is dropped, because MEDIA_SAVE reads
                    // curPhyRow and curPhyCol.
                    MEDIA_SAVE();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    // CLOSE writes nothing, so changes held in _MediaKey_Modify are discarded.
                    IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }



        private RelayCommand _MeidaKeyCmd;
        public RelayCommand MeidaKeyCmd
        {
            get { return _MeidaKeyCmd; }
            set { _MeidaKeyCmd = value; }
        }
        /// <summary>
        /// Each button replaces the whole index and data pair, so only the last button pressed
        /// before SAVE counts.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            // is_up_clear is set to 1 for every parameter, including unknown ones.
            _MediaKey_Modify.is_up_clear = 1;
            // An unrecognised parameter falls through to default and leaves index and data
            // unchanged.
            switch (parameter.ToString())
            {
                case "P":
                    {
                        _MediaKey_Modify.index = 1;
                        _MediaKey_Modify.data = 0x00;

                    }
                    break;
                case "B":
                    {
                        _MediaKey_Modify.index = 1;
                        _MediaKey_Modify.data = 0x01;
                        _MediaKey_Modify.is_up_clear = 1;
                    }
                    break;
                case "S":
                    {
                        _MediaKey_Modify.index = 1;
                        _MediaKey_Modify.data = 0x02;
                        _MediaKey_Modify.is_up_clear = 1;
                    }
                    break;
                case "EJECT":
                    {
                        _MediaKey_Modify.index = 1;
                        _MediaKey_Modify.data = 0x04;
                        _MediaKey_Modify.is_up_clear = 1;
                    }
                    break;
                case "PREVIOUS":
                    {
                        _MediaKey_Modify.index = 1;
                        _MediaKey_Modify.data = 0x08;
                    }
                    break;
                case "NEXT":
                    {
                        _MediaKey_Modify.index = 1;
                        _MediaKey_Modify.data = 0x10;
                    }
                    break;
                case "STOP":
                    {
                        _MediaKey_Modify.index = 1;
                        _MediaKey_Modify.data = 0x20;
                    }
                    break;
                case "MUTE":
                    {
                        _MediaKey_Modify.index = 1;
                        _MediaKey_Modify.data = 0x40;
                    }
                    break;
                case "VOLUMEUP":
                    {
                        _MediaKey_Modify.index = 1;
                        _MediaKey_Modify.data = 0x80;
                    }
                    break;
                case "CALL":
                    {
                        _MediaKey_Modify.index = 2;
                        _MediaKey_Modify.data = 0x0002;
                    }
                    break;
                case "MAIL":
                    {
                        _MediaKey_Modify.index = 2;
                        _MediaKey_Modify.data = 0x0008;
                    }
                    break;
                case "MUSIC":
                    {
                        _MediaKey_Modify.index = 2;
                        _MediaKey_Modify.data = 0x0004;
                    }
                    break;
                default:
                    break;
            }
        }
        private void MEDIA_SAVE()
        {
            // Only a connected device gets the update, and the table is left unchanged otherwise.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // The key's program and modifier settings are reset first, so media mode replaces
                // any earlier assignment.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                // Mode 2 marks the key as a media key; the same value goes into the low nibble of
                // byte 5 below.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                // A Clone of the working copy is stored, so the table entry is a separate object
                // from _MediaKey_Modify.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = _MediaKey_Modify.Clone();

                // Bytes 0 and 1 form the packet header for a single-key update.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (0x08);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (0x03);
                // The value returned by UpdateAllStep is written little-endian into bytes 18 and
                // 19; for example, 0x0123 gives 0x23 then 0x01.
                var delay = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)delay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(delay >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                // Column goes in byte 4 and row in byte 3, even though the column is written
                // first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // Locked goes in the high nibble and mode in the low nibble; for example, locked 1
                // with mode 2 gives 0x12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode);
                // Bytes 6, 7 and 8 carry the media index, the data and the is_up_clear flag, each
                // cast to one byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (_MediaKey_Modify.index);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (_MediaKey_Modify.data);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (_MediaKey_Modify.is_up_clear);
                // Advancing writeAddr queues the packet, and it wraps from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // The board key is reloaded from the updated table, so the board shows the new
                // media assignment.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

    }
}

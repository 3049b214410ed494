/*
 * Edits the media function of the currently selected key and sends it to the keyboard. OPEN clones
 * the key's stored MediaKey and ticks the checkbox slot that matches its index and data. Each
 * MeidaKeyCmd call overwrites the clone's index and data. SAVE resets the key, stores the clone
 * with mode 2, fills one send-buffer row and reloads the key. CLOSE and unload only drop the
 * selection; unload also clears the checkbox flags and key-down marks.
 */
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Management;
using System.Web;

namespace RenraDex.Keyboard.M75F
{
    public class MediaModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on first read; the setter replaces the shared instance for every later reader.
        /// </summary>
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

        private static MediaModeViewModel instance;

        /// <summary>
        /// The command is created here, so MeidaKeyCmd is non-null from the first read.
        /// </summary>
        public MediaModeViewModel()
        {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);

        }

        /// <summary>
        /// One flag per checkbox; OPEN sets at most one of slots 0 to 11, and unload clears all 15.
        /// </summary>
        private bool[] MeidaKey_CheckedSource = new bool[15];
        public bool[] MediaKey_Checked
        {
            get
            {
                return MeidaKey_CheckedSource;
            }

            set
            {
                MeidaKey_CheckedSource = value;
                OnPropertyChanged("MediaKey_Checked");
            }
        }


        /// <summary>
        /// MediaKey being edited: taken with Clone on OPEN, changed by MeidaKeyCmd_Execute, and
        /// stored with Clone on SAVE.
        /// </summary>
        private MediaKey media;
        RelayCommand _MeidaKey_Command;
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        /// <summary>
        /// Deselects the current key, clears key-down marks and resets every checkbox flag. No
        /// notification is raised here; the next OPEN raises one for the whole array.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();

            for (int i = 0; i < MeidaKey_CheckedSource.Length; i++)
            {
                MeidaKey_CheckedSource[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse throws ArgumentException for a name that matches no MediaModePageCmd
            // member.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    // The key at curPhyRow and curPhyCol is read from fullKeyProg. Flags set by an
                    // earlier OPEN are not cleared here.
                    media = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();

                    // For index 1, data 0, 2, 4 and 1 go to slots 0 to 3, and the single bits 8 to
                    // 128 go to slots 4 to 8. For example, data 32 ticks slot 6; any other data
                    // ticks nothing.
                    if (media.index == 1)
                    {
                        switch (media.data)
                        {
                            case 0:
                                MeidaKey_CheckedSource[0] = true;
                                break;
                            case 2:
                                MeidaKey_CheckedSource[1] = true;
                                break;
                            case 4:
                                MeidaKey_CheckedSource[2] = true;
                                break;
                            case 1:
                                MeidaKey_CheckedSource[3] = true;
                                break;
                            case 8:
                                MeidaKey_CheckedSource[4] = true;
                                break;

                            case 16:
                                MeidaKey_CheckedSource[5] = true;
                                break;
                            case 32:
                                MeidaKey_CheckedSource[6] = true;
                                break;
                            case 64:
                                MeidaKey_CheckedSource[7] = true;
                                break;
                            case 128:
                                MeidaKey_CheckedSource[8] = true;
                                break;

                            default:
                                break;
                        }

                    }
                    else if (media.index == 2)
                    {
                        // For index 2, data 2, 8 and 4 go to slots 9 to 11. Any other index or
                        // data leaves the flags as they were.
                        switch (media.data)
                        {
                            case 2:
                                MeidaKey_CheckedSource[9] = true;
                                break;

                            case 8:
                                MeidaKey_CheckedSource[10] = true;
                                break;

                            case 4:
                                MeidaKey_CheckedSource[11] = true;
                                break;

                            default:
                                break;
                        }
                    }



                    // One notification covers the whole array, because elements were changed in
                    // place.
                    OnPropertyChanged("MediaKey_Checked");

                    IsEnabled = true;
                    break;


                case MediaModePageCmd.SAVE:
                    // The key is stored and sent first, then deselected; IsEnabled is left as it
                    // was.
                    AddStepDisplayToDriver();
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


        /// <summary>
        /// Command whose parameter names the chosen media function.
        /// </summary>
        public RelayCommand MeidaKeyCmd
        {
            get
            {
                return _MeidaKey_Command;
            }

            set
            {
                _MeidaKey_Command = value;
            }
        }

        /// <summary>
        /// Maps a function name to a MediaKey index and data pair; for example, "Consumer.Eject"
        /// gives index 1 and data 0x40. Unknown names leave media unchanged, and nothing is sent
        /// until SAVE. A null parameter throws at ToString.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string _param = parameter.ToString();
            switch (_param)
            {
                case "Consumer.VolumeIncrement":
                    media.index = 1;
                    media.data = 0X00;
                    break;
                case "Consumer.VolDown":
                    media.index = 1;
                    media.data = 0X01;
                    break;
                case "Consumer.Mute":
                    media.index = 1;
                    media.data = 0X02;
                    break;
                case "Consumer.CDTrackDecrement":
                    media.index = 1;
                    media.data = 0X04;
                    break;
                case "Consumer.CDTrackIncrement":
                    media.index = 1;
                    media.data = 0X08;
                    break;
                case "Consumer.CDStop":
                    media.index = 1;
                    media.data = 0X10;
                    break;
                case "Consumer.Play/Pause":
                    media.index = 1;
                    media.data = 0X20;
                    break;
                case "Consumer.Eject":
                    media.index = 1;
                    media.data = 0X40;
                    break;
                case "Consumer.Email":
                    media.index = 1;
                    media.data = 0X80;
                    break;
                // Index 2 values reuse data bytes already used with index 1; for example, Modify
                // and Mute both use 0x02. The index is therefore needed to tell them apart.
                case "Consumer.Modify":
                    media.index = 2;
                    media.data = 0X02;
                    break;
                case "Consumer.Browser":
                    media.index = 2;
                    media.data = 0X08;
                    break;
                case "Consumer.Search":
                    media.index = 2;
                    media.data = 0X04;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Fills the current send-buffer row with one key's media setting. Bytes 0 and 1 hold 8 and
        /// 3, and byte 2 holds the PROG_CMD. Bytes 4 and 5 hold the UpdateAllStep size, low byte
        /// first, and bytes 6 and 7 hold row and column. Byte 8 holds locked and mode, and bytes 9
        /// and 10 hold the media index and data.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // The ushort is split into two bytes; for example, 0x0123 is written as 0x23 in byte 4
            // and 0x01 in byte 5.
            ushort size = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(size);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(size >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(prog_cmd);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;

            // Locked goes in the high nibble and mode in the low nibble, so locked 1 with mode 2
            // gives 0x12.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | (NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode));
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (_media_key.index);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (_media_key.data);
            // Moves to the next row of the 512-row ring; the modulo wraps 511 to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Runs only when a device entry is selected. Key_ProgReset and Key_ModReset run first.
        /// Mode 2 and a clone of media are stored before SendMediaData, because that method reads
        /// mode and locked back from fullKeyProg.
        /// </summary>
        private void AddStepDisplayToDriver()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = media.Clone();
                // The packet is queued with PROG_SINGE_SET for this one key, then ReloadKey runs
                // for the same row and column.
                SendMediaData(media, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

    }
}

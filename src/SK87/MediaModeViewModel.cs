/*
 * Edits the media or DPI function assigned to the currently selected physical key and queues it
 * for the connected device. OPEN loads the key's stored media setting into media_key and checks
 * the matching box in MediaKey_Checked. Button commands rewrite media_key's index and data. SAVE
 * runs config, which resets the key's other programming, stores mode 2 and the media setting in
 * the shared key table, appends one packet to the device's 512-entry send ring and reloads the
 * key. Unloading deselects the key, clears highlights and unchecks every box.
 */
using System;
using System.Windows;

namespace RenraDex.Keyboard.SK87
{
    public class MediaModeViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created lazily on first read with no locking; the public setter lets the shared instance
        /// be replaced.
        /// </summary>
        public static MediaModeViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MediaModeViewModel();
                return instance;
            }
            set { instance = value; }
        }

        private static MediaModeViewModel instance = null;    

        /// <summary>
        /// Fifteen check states bound by position; OPEN sets at most one, using entries 0 to 8 for
        /// index 1 codes and 9 to 11 for index 2 codes, and entries 12 to 14 are never set here.
        /// </summary>
        private bool[] media_key_checked = new bool[15]; public bool[] MediaKey_Checked { get { return media_key_checked; } set { media_key_checked = value; RaisePropertyChanged("MediaKey_Checked"); } }

        /// <summary>
        /// Working media setting: index picks the code group, 1 for the media commands and 2 for
        /// the DPI ones, and data the code within it.
        /// </summary>
        private MediaKey media_key;

        private Helpers.RelayCommand meidaKeyCmd; public Helpers.RelayCommand MeidaKeyCmd { get { return meidaKeyCmd; } set { meidaKeyCmd = value; } }

        public MediaModeViewModel() { MeidaKeyCmd = new Helpers.RelayCommand(MeidaKeyCmd_Execute); }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Deselects the key in the shared keyboard view.
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();

            // Clearing here matters because OPEN sets one entry and clears none; without it a
            // previous key's choice would stay checked.
            for (int i = 0; i < this.media_key_checked.Length; i++) { this.media_key_checked[i] = false; } 
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; an unknown name or a non-string parameter (which becomes null)
            // makes Enum.Parse throw.
            MediaModePageCmd mode = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), parameter as string, true);
            switch (mode)
            {
                case MediaModePageCmd.OPEN:
                    // The key's stored setting is read through Clone at the selected physical row
                    // and col.
                    media_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // Maps the stored code back to a box position: index 1 with data 0x02 (what
                    // VOL_DOWN stores) checks box 1, and index 2 with data 0x04 (DPI_CYCLE) checks
                    // box 11. An unlisted code or any other index checks nothing.
                    if (media_key.index == 1)
                    {
                        switch (media_key.data)
                        {
                            case 0: media_key_checked[0] = true; break;
                            case 2: media_key_checked[1] = true; break;
                            case 4: media_key_checked[2] = true; break;
                            case 1: media_key_checked[3] = true; break;
                            case 8: media_key_checked[4] = true; break;
                            case 0x10: media_key_checked[5] = true; break;
                            case 0x20: media_key_checked[6] = true; break;
                            case 0x40: media_key_checked[7] = true; break;
                            case 0x80: media_key_checked[8] = true; break;
                            default: break;
                        }
                    }
                    else if (media_key.index == 2)
                    {
                        switch (media_key.data)
                        {
                            case 2: media_key_checked[9] = true; break;
                            case 8: media_key_checked[10] = true; break;
                            case 4: media_key_checked[11] = true; break;
                            default: break;
                        }
                    }
                    // The array is changed in place, so the notification is raised by hand.
                    RaisePropertyChanged("MediaKey_Checked");
                    this.IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // Without a connection config does nothing, yet the key is still deselected.
                    config();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    this.IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Only changes media_key; nothing reaches the device or the key table until SAVE.
        /// is_up_clear is set to 1 before the switch, so every choice leaves it at 1, and an
        /// unknown name leaves index and data unchanged.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            media_key.is_up_clear = 1;
            switch (parameter.ToString())
            { 
                case "NONE":			media_key.index = 1; media_key.data = 0x00;break;
                case "VOL_MUTE":		media_key.index = 1; media_key.data = 0x01; media_key.is_up_clear = 1;break;
                case "VOL_DOWN":		media_key.index = 1; media_key.data = 0x02; media_key.is_up_clear = 1;break;
                case "VOL_UP":			media_key.index = 1; media_key.data = 0x04; media_key.is_up_clear = 1;break;
                case "WEIATONEXT":	    media_key.index = 1; media_key.data = 0x08;break;
                case "WEIATOPRE":	    media_key.index = 1; media_key.data = 0x10;break;
                case "WEIATOPLAY_PAUSE":media_key.index = 1; media_key.data = 0x20;break;
                case "WEIATOSTOP":	    media_key.index = 1; media_key.data = 0x40;break;
                case "BRIGHT_UP":	    media_key.index = 1; media_key.data = 0x80;break;


                case "DPI_UP":			media_key.index = 2; media_key.data = 0x02;break;
                case "DPI_DOWN":		media_key.index = 2; media_key.data = 0x08;break;
                case "DPI_CYCLE":		media_key.index = 2; media_key.data = 0x04;break;
                default: break;
            }
        }

        /// <summary>
        /// Only checks that a connection index is set before writing into that entry's send ring.
        /// </summary>
        private void config()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // Both resets run before the new mode and media are written into the table.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = media_key.Clone();

                // The packet starts with two fixed header bytes at the current write slot.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;

                // Called after the table entry is updated; its 16-bit result is stored low byte
                // first in bytes 18 and 19, so 0x0123 gives 0x23 then 0x01.
                ushort funcall = FullKeyProgViewModel.Instance.UpdateAllStep();

                //保存值
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)funcall;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(funcall >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;      //col
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;      //row
                // Byte 5 packs locked into the high nibble and mode into the low one; locked 1
                // with mode 2 gives 0x12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode);

                // Bytes 6 to 8 carry the media index, code and is_up_clear.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = media_key.index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = media_key.data;   
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = media_key.is_up_clear;

                // Advancing the write index publishes the packet; after slot 511 it wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Runs last, once both the table and the send ring hold the new setting.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

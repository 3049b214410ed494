/*
 * Lets the user give the key at curPhyRow, curPhyCol one of the media options listed in
 * MeidaKeyCmd_Execute, then queues that setting to the connected device. OPEN takes the key's
 * stored media through Clone and checks the matching entry of MediaKey_Checked. MeidaKeyCmd
 * changes only that working media. SAVE calls Key_Media_DataSend, which stores the media in the
 * key table with mode 2, queues one sendBuf row and reloads the key; CLOSE leaves the table
 * unchanged. OPEN must run before MeidaKeyCmd, because media is assigned only there.
 */
using System;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.IFDNL68
{
    public class MediaModeViewModel : ViewModelBase
    {
        private static MediaModeViewModel _Instance = null;
        /// <summary>
        /// Created on the first get if none exists; assigning the property swaps the shared
        /// instance.
        /// </summary>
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
            set { _Instance = value; }
        }

        public MediaModeViewModel() : base()
        {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        /// <summary>
        /// Holds fifteen flags, one per checkbox. OPEN only ever sets entries 0 to 11 and never
        /// clears any, which is why UnloadedCmd resets them all.
        /// </summary>
        private bool[] _MediaKey_Checked = new bool[15];
        public bool[] MediaKey_Checked
        {
            get { return _MediaKey_Checked; }
            set
            {
                _MediaKey_Checked = value;
                Refresh(nameof(MediaKey_Checked));
            }
        }

        /// <summary>
        /// Working copy that MeidaKeyCmd edits; it is null until the first OPEN.
        /// </summary>
        private MediaKey media;

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Deselects the current key and clears the key-down highlights, so the board is left with
        /// no key selected after the page unloads.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;

            FullKeyProgViewModel.Instance.KeyDownClear();

            // OPEN only sets flags to true, so without this reset an entry checked earlier would
            // still be checked the next time the page opens.
            for (int i = 0; i < MediaKey_Checked.Length; i++)
                MediaKey_Checked[i] = false;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // parameter must be a string that names a MediaModePageCmd, matched
            // case-insensitively; any other value makes the cast or Enum.Parse throw.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    media = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // index picks the group and data picks the entry within it. For example, index
                    // 1 with data 0x04 checks entry 2, and index 2 with data 0x08 checks entry 10.
                    // Any other index or data leaves every flag false.
                    if (media.index == 1)
                    {
                        switch (media.data)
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
                        }
                    }
                    else if (media.index == 2)
                    {
                        switch (media.data)
                        {
                            case 0x02: MediaKey_Checked[9] = true; break;
                            case 0x08: MediaKey_Checked[10] = true; break;
                            case 0x04: MediaKey_Checked[11] = true; break;
                        }
                    }

                    // Setting array elements raises no change notification, so the whole property
                    // is refreshed once after the switch.
                    Refresh(nameof(MediaKey_Checked));
                    IsEnabled = true;
                    break;
                // Sends first and then deselects the key; IsEnabled is not changed here.
                case MediaModePageCmd.SAVE:
                    Key_Media_DataSend();
                    if(FullKeyProgViewModel.Instance.curKey!=null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                case MediaModePageCmd.CLOSE:
                    IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
            }
        }

        public RelayCommand MeidaKeyCmd { get; set; }
        /// <summary>
        /// is_up_clear is set to 1 before the switch for every parameter, so every choice ends with
        /// it at 1. A string that is not listed leaves index and data as they were.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            media.is_up_clear = 1;

            string parm = parameter.ToString();
            // Index 1 covers the volume and transport options plus Refresh, each a single bit in
            // data except Mute at 0x00. Index 2 covers Calculator, Search and Email.
            switch (parm)
            {
                case "Mute":
                    media.index = 1;
                    media.data = 0x00;
                    break;
                case "VolumeUp":
                    media.index = 1;
                    media.data = 0x01;
                    media.is_up_clear = 1;
                    break;
                case "VolumeDown":
                    media.index = 1;
                    media.data = 0x02;
                    media.is_up_clear = 1;
                    break;
                case "Previous":
                    media.index = 1;
                    media.data = 0x04;
                    media.is_up_clear = 1;
                    break;
                case "Play":
                    media.index = 1;
                    media.data = 0x08;
                    break;
                case "Pause":
                    media.index = 1;
                    media.data = 0x10;
                    break;
                case "Stop":
                    media.index = 1;
                    media.data = 0x20;
                    break;
                case "Next":
                    media.index = 1;
                    media.data = 0x40;
                    break;
                case "Refresh":
                    media.index = 1;
                    media.data = 0x80;
                    break;
                case "Calculator":
                    media.index = 2;
                    media.data = 0x02;
                    break;
                case "Search":
                    media.index = 2;
                    media.data = 0x08;
                    break;
                case "Email":
                    media.index = 2;
                    media.data = 0x04;
                    break;
            }
        }

        /// <summary>
        /// Runs only when conn_index is not -1. Resets the key's prog and mod settings, stores mode
        /// 2 and media, builds one sendBuf row and reloads the key.
        /// </summary>
        private void Key_Media_DataSend()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                // mode and media are stored before UpdateAllStep runs and before byte 5 is built,
                // so both work from mode 2 and the new media.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = media.Clone();


                // Bytes 0 and 1 take the fixed values 8 and 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;

                // The 16-bit value is stored low byte first: 0x1234 puts 0x34 in byte 18 and 0x12
                // in byte 19.
                UInt16 crc = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)((crc));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(crc >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // locked goes into the high nibble and mode into the low nibble; locked 1 with
                // mode 2 gives 0x12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | (NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (media.index);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (media.data);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (media.is_up_clear);

                // Moves on to the next sendBuf row, wrapping at 512, so row 511 is followed by row
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // ReloadKey gets the same row and col after the key table already holds the new
                // mode and media.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

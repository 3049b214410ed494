/*
 * Edits the media function assigned to the currently selected key and sends it to the connected
 * device. A media setting is a pair: index picks a group (1 or 2) and data picks a value inside
 * it. OPEN takes the key's stored setting through Clone into current_media_key and ticks the
 * matching entry of MediaKey_Checked. MeidaKeyCmd changes only current_media_key from a button
 * name. SAVE resets the key, marks it mode 2, stores the setting, queues a packet through
 * SendMediaData and reloads the key.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace RenraDex.Keyboard
{
    public class MediaModeViewModel : Helpers.ViewModelBase
    {
        private static MediaModeViewModel instance;
        /// <summary>
        /// Lazily created shared instance; the setter allows replacement, and a get after setting
        /// null builds a new one.
        /// </summary>
        public static MediaModeViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new MediaModeViewModel();

                return instance;
            }
            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// One flag per media button; there are 15 entries and OPEN can set the first 12. Changing
        /// an element raises no notification, so OPEN raises MediaKey_Checked itself after filling
        /// the array.
        /// </summary>
        private bool[] _MediaKey_Checked = new bool[15];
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
        /// The setting being edited; it only reaches the stored key and the device on SAVE.
        /// </summary>
        MediaKey current_media_key;
        
        public MediaModeViewModel()
        {
            MeidaKeyCmd = new Helpers.RelayCommand(MeidaKeyCmd_Execute);
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }
        /// <summary>
        /// Clears the key selection and highlights and sets every flag false. This is needed
        /// because OPEN only ever sets flags to true, so an earlier pick would otherwise still show
        /// on the next open.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            FullKeyProgViewModel.Instance.KeyDownClear();
            for(int i=0;i<MediaKey_Checked.Length;i++)
            {
                MediaKey_Checked[i] = false;
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            // parameter must be a string naming a MediaModePageCmd member; case is ignored, and an
            // unknown name makes Enum.Parse throw.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    current_media_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();

                    // Maps the stored pair to a checkbox slot. The slot order differs from the
                    // value order: index 1 with data 2 ticks slot 1, while data 1 ticks slot 3. An
                    // index or data value not listed leaves every flag false.
                    if(current_media_key.index==1)
                    {
                        switch (current_media_key.data)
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
                    else if(current_media_key.index==2)
                    {
                        // Group 2: data 0x02, 0x08 and 0x04 tick slots 9, 10 and 11.
                        switch(current_media_key.data)
                        {
                            case 0x02: MediaKey_Checked[9] = true; break;
                            case 0x08: MediaKey_Checked[10] = true; break;

                            case 0x04: MediaKey_Checked[11] = true; break;
                        }
                    }
                    OnPropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:

                    SaveMediaKey();
                    // The key selection is cleared on both SAVE and CLOSE; only CLOSE sets
                    // IsEnabled to false.
                    if (FullKeyProgViewModel.Instance.curKey != null)
                       FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                case MediaModePageCmd.CLOSE:
                    IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
            }
        }

        public Helpers.RelayCommand MeidaKeyCmd { get; set; }
        /// <summary>
        /// Turns a button name into the pair SAVE will store, the reverse of OPEN's mapping. For
        /// example "MUTE" gives index 1, data 0x40, which OPEN shows as slot 7. Names are
        /// case-sensitive, and an unknown name leaves current_media_key unchanged.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string media_str  = parameter.ToString();
            switch (media_str)
            {
                case "HOME":
                    current_media_key.index = 1;
                    current_media_key.data =  0 ;
                    break;
                case "MusicPlay":
                    current_media_key.index = 1;
                    current_media_key.data = 1;
                    break;
                case "MusicNext":
                    current_media_key.index = 1;
                    current_media_key.data = 2;
                    break;
                case "MusicPre":
                    current_media_key.index = 1;
                    current_media_key.data = 4;
                    break;
                case "MusicSTOP":
                    current_media_key.index = 1;
                    current_media_key.data = 0x8;
                    break;
                case "VOLADD":
                    current_media_key.index = 1;
                    current_media_key.data = 0x10;
                    break;
                case "VOLSUB":
                    current_media_key.index = 1;
                    current_media_key.data = 0x20;
                    break;
                case "MUTE":
                    current_media_key.index = 1;
                    current_media_key.data = 0x40;
                    break;
                case "EMAIL":
                    current_media_key.index = 1;
                    current_media_key.data = 0x80;
                    break;

                case "CALC":
                    current_media_key.index = 2;
                    current_media_key.data = 0x2;
                    break;
                case "MYCOM":
                    current_media_key.index = 2;
                    current_media_key.data = 0x8;
                    break;

                case "FIND":
                    current_media_key.index = 2;
                    current_media_key.data = 0x4;
                    break;
            }
        }

         /// <summary>
         /// Writes one record into the device send ring and moves writeAddr on, wrapping at 512.
         /// Layout: byte 0 = 0x08, byte 1 = 0x03, byte 2 = prog_cmd, bytes 4 and 5 = address from
         /// UpdateAllStep, bytes 6 and 7 = row and col, byte 8 = key flags, bytes 9 and 10 = media
         /// index and data. Byte 3 is not written here. conn_index must point at an entry with a
         /// HID device.
         /// </summary>
         public void SendMediaData(MediaKey _media_key,byte phy_row,byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;

            // The 16-bit address is split low byte first: 0x0123 puts 0x23 in byte 4 and 0x01 in
            // byte 5.
            ushort addr = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)addr;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(addr >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;

            // locked goes in the high nibble and mode in the low one, both read from the stored
            // key. The caller therefore has to set mode before this call; locked 1 with mode 2
            // gives 0x12.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] =(byte)( ((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | (NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode)));
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;
            
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Runs only when a connection is selected.
        /// </summary>
        void SaveMediaKey()
        {           
            if(NavigationViewModel.Instance.conn_index!=-1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Mode 2 and the media pair are written after these resets and before
                // SendMediaData, which reads mode from fullKeyProg for byte 8.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;

                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = current_media_key.Clone();
                // PROG_SINGE_SET goes out as byte 2 of the record.
                SendMediaData(current_media_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                // The key is reloaded last, after the stored values and the packet are in place.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

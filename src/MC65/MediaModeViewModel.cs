/*
 * Edits the media or application action assigned to the currently selected physical key and sends
 * it to the connected device. OPEN clones the key's stored media setting into temp and ticks the
 * matching flag in MediaKey_Checked. Each MeidaKeyCmd call overwrites temp with an index and data
 * pair. SAVE resets the key's programme, stores a clone of temp with mode 2 and queues one report
 * through SendMediaData. Unload clears the flag array so the next OPEN starts from all false.
 */
using System;

namespace RenraDex.Keyboard.MC65 {
    public class MediaModeViewModel : Helpers.ViewModelBase {
        private static MediaModeViewModel _instance = null;

        /// <summary>
        /// A clone of the selected key's setting, so edits stay out of the shared table until
        /// SaveProg stores a new clone.
        /// </summary>
        private MediaKey temp;
        public static MediaModeViewModel Instance {
            get {
                if (_instance == null)
                    _instance = new MediaModeViewModel();
                return _instance;
            }

            set {
                _instance = value;
            }
        }

        /// <summary>
        /// One flag per choice shown in the view; OPEN ticks at most one of indexes 0 to 11.
        /// </summary>
        private bool[] _media_key_checked = new bool[15] { false, false, false, false, false, false, false, false, false, false, false, false, false, false, false };
        public MediaModeViewModel() {

            MeidaKeyCmd = new Helpers.RelayCommand(MeidaKeyCmd_Execute);
        }

        /// <summary>
        /// The setter raises a change notification, but OPEN and unload change elements in place
        /// instead of assigning a new array.
        /// </summary>
        public bool[] MediaKey_Checked {
            get {
                return _media_key_checked;
            }
            set {
                _media_key_checked = value;
                OnPropertyChanged(nameof(MediaKey_Checked));
            }
        }

        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Deselects the current key, clears the highlights and resets every flag without raising a
        /// notification.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter) {
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            FullKeyProgViewModel.Instance.KeyDownClear();
            for (int i = 0; i < _media_key_checked.Length; i++) {
                _media_key_checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter) {
            var content = parameter;

            // The name is matched case-insensitively; an unknown name makes Enum.Parse throw.
            switch ((MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)content, true)) {
                case MediaModePageCmd.OPEN:

                    temp = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // Index 1 and index 2 use separate data tables, matching the pairs written by
                    // MeidaKeyCmd_Execute. Flag order differs from bit order: data 0x02 ticks flag
                    // 1 but data 0x01 ticks flag 3. An unrecognised pair ticks nothing.
                    if (temp.index == 0x01) {
                        switch (temp.data) {
                            case 0x00:
                                _media_key_checked[0] = true; break;
                            case 0x02:
                                _media_key_checked[1] = true; break;
                            case 0x04:
                                _media_key_checked[2] = true; break;
                            case 0x01:
                                _media_key_checked[3] = true; break;
                            case 0x08:
                                _media_key_checked[4] = true; break;
                            case 0x10:
                                _media_key_checked[5] = true; break;
                            case 0x20:
                                _media_key_checked[6] = true; break;
                            case 0x40:
                                _media_key_checked[7] = true; break;
                            case 0x80:
                                _media_key_checked[8] = true; break;
                        }
                    } else if (temp.index == 0x02) {
                        switch (temp.data) {
                            case 0x02:
                                _media_key_checked[9] = true; break;
                            case 0x08:
                                _media_key_checked[10] = true; break;
                            case 0x04:
                                _media_key_checked[11] = true; break;
                        }
                    }

                    // The elements were changed in place, so the property is announced explicitly
                    // so the view reads the array again.
                    OnPropertyChanged(nameof(MediaKey_Checked));

                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // Saving also deselects the current key but leaves the page enabled.
                    SaveProg();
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


        #region 命令
        public Helpers.RelayCommand MeidaKeyCmd {
            get;
            set;
        }
        /// <summary>
        /// The parameter's string form selects the pair, and an unlisted string leaves temp
        /// unchanged. Only temp changes here; nothing is sent until SAVE.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter) {
            switch (parameter.ToString()) {
                case "MEDIA_PLAY":
                    temp.index = 0x01;
                    temp.data = 0x00;
                    break;
                case "MEDIA_STOP":
                    temp.index = 0x01;
                    temp.data = 0x01;
                    break;
                case "MEDIA_PRE":
                    temp.index = 0x01;
                    temp.data = 0x02;
                    break;
                case "MEDIA_NEXT":
                    temp.index = 0x01;
                    temp.data = 0x04;
                    break;
                case "VOLUME_LOW":
                    temp.index = 0x01;
                    temp.data = 0x08;
                    break;
                case "VOLUME_HIGH":
                    temp.index = 0x01;
                    temp.data = 0x10;
                    break;
                case "VOLUME_OFF":
                    temp.index = 0x01;
                    temp.data = 0x20;
                    break;
                case "MEDIA_MUTE":
                    temp.index = 0x01;
                    temp.data = 0x40;
                    break;
                case "MEDIA_PP":
                    temp.index = 0x01;
                    temp.data = 0x80;
                    break;
                case "A_HOME":
                    temp.index = 0x02;
                    temp.data = 0x02;
                    break;
                case "A_EMAIL":
                    temp.index = 0x02;
                    temp.data = 0x08;
                    break;
                case "A_BROWSER":
                    temp.index = 0x02;
                    temp.data = 0x04;
                    break;

            }
        }
        #endregion

        /// <summary>
        /// Fills the current send-ring slot: bytes 0 and 1 hold the header, byte 2 the command,
        /// bytes 4 and 5 the id, 6 the row, 7 the column, 8 the lock and mode, and 9 and 10 the
        /// media pair. Byte 3 is not written. It indexes fastConnList by conn_index directly, and
        /// SaveProg checks that conn_index is not -1 before calling.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd) {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;

            // The id is stored low byte first, so id 0x0123 writes 0x23 to byte 4 and then 0x01 to
            // byte 5.
            ushort progId = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)progId;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(progId >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // locked fills the high nibble and mode the low nibble, so locked 1 with mode 2 gives
            // 0x12. SaveProg sets mode before calling, so the new mode is the one sent.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;


    // Moves to the next of 512 ring slots, so slot 511 wraps to 0.
    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Needs a connection. It lowers EnabledLevel, then clears the key's previous programme and
        /// modifier setup before marking the key as mode 2. It stores a fresh clone so that later
        /// edits to temp do not reach the table.
        /// </summary>
        void SaveProg() {
            if (NavigationViewModel.Instance.conn_index != -1) {

                MainWindowViewModel.Instance.EnabledLevel--;


                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);


                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0x02;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = temp.Clone();





                //发送数据
                SendMediaData(temp, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);

                // Reloads the key so the on-screen keyboard shows the new setting.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }


    }
}

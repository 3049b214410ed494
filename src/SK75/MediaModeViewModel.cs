/*
 * Edits the media-key assignment of the physical key selected in FullKeyProgViewModel by curPhyRow
 * and curPhyCol. OPEN clones that key's MediaKey into media and ticks the matching checkbox, and
 * each MeidaKeyCmd button rewrites media's index and data. SAVE resets the key, sets its mode to
 * 0x02, stores a clone of media, queues one packet through SendMediaData and reloads the key.
 * Edits go to the copy taken on OPEN, and only SAVE writes them back, so CLOSE leaves the stored
 * key as it was.
 */
using System;
using System.Windows;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK75
{
    public class MediaModeViewModel : ViewModelBase
    {
        #region  单例模式

        private static MediaModeViewModel _instance;

        /// <summary>
        /// Created on first read when unset; the setter replaces the shared instance.
        /// </summary>
        public static MediaModeViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MediaModeViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        #endregion

        #region 变量

        /// <summary>
        /// One flag per checkbox; this class only sets entries 0 through 11, from the key's media
        /// index and data.
        /// </summary>
        private bool[] isKeyChecked = new bool[15];
        /// <summary>
        /// Working copy of the selected key's MediaKey, taken on OPEN and changed by
        /// MeidaKeyCmd_Execute.
        /// </summary>
        private MediaKey media;
        #endregion

        #region 属性

        /// <summary>
        /// Hands out the array itself, so changes to single elements reach the view only when the
        /// change is raised for the whole property, as OPEN does.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get => isKeyChecked;
            set
            {
                isKeyChecked = value;
                OnPropertyChanged(nameof(MediaKey_Checked));
            }
        }

        #endregion

        #region  构造函数

        public MediaModeViewModel()
        {
            // The command's parameter is turned into text and matched against the labels in
            // MeidaKeyCmd_Execute.
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        #endregion

        #region 绑定命令
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Deselects the current key and sets every checkbox flag to false, so the next OPEN starts
        /// with none ticked.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null) FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            FullKeyProgViewModel.Instance.KeyDownClear();

            for (var i = 0; i < isKeyChecked.Length; i++) isKeyChecked[i] = false;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse of the command text; text that names no MediaModePageCmd
            // member makes Enum.Parse throw.
            var pageCmd = (MediaModePageCmd) Enum.Parse(typeof(MediaModePageCmd), (string) parameter, true);

            switch (pageCmd)
            {
                case MediaModePageCmd.OPEN:
                {
                    // Works on a clone of the MediaKey stored for the selected row and col.
                    media = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                    // Index 0x01 maps each data value to one of checkboxes 0 to 8, and index 0x02
                    // maps to checkboxes 9 to 11; any other pair ticks nothing. Example: index
                    // 0x01 with data 0x20 ticks entry 6, and index 0x02 with data 0x08 ticks entry
                    // 10. Entries already true are not cleared here.
                    if (media.index == 0x01)
                        switch (media.data)
                        {
                            case 0x00:
                                isKeyChecked[0] = true;
                                break;
                            case 0x02:
                                isKeyChecked[1] = true;
                                break;
                            case 0x04:
                                isKeyChecked[2] = true;
                                break;
                            case 0x01:
                                isKeyChecked[3] = true;
                                break;
                            case 0x08:
                                isKeyChecked[4] = true;
                                break;
                            case 0x10:
                                isKeyChecked[5] = true;
                                break;
                            case 0x20:
                                isKeyChecked[6] = true;
                                break;
                            case 0x40:
                                isKeyChecked[7] = true;
                                break;
                            case 0x80:
                                isKeyChecked[8] = true;
                                break;
                        }
                    else if (media.index == 0x02)
                        switch (media.data)
                        {
                            case 0x02:
                                isKeyChecked[9] = true;
                                break;
                            case 0x08:
                                isKeyChecked[10] = true;
                                break;
                            case 0x04:
                                isKeyChecked[11] = true;
                                break;
                        }

                    // Raised once after the elements were written directly, so the checkboxes
                    // refresh together.
                    OnPropertyChanged(nameof(MediaKey_Checked));

                    IsEnabled = true;
                    break;
                }
                case MediaModePageCmd.SAVE:
                {
                    SaveCmd();
                    // Deselects the key after saving; unlike CLOSE, SAVE leaves IsEnabled as it
                    // is.
                    if (FullKeyProgViewModel.Instance.curKey != null) FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                }
                case MediaModePageCmd.CLOSE:
                {
                    IsEnabled = false;
                    if (FullKeyProgViewModel.Instance.curKey != null) FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                }
            }
        }

        public RelayCommand MeidaKeyCmd { get; set; }

        /// <summary>
        /// Matches the label exactly and case-sensitively, and an unknown label leaves media
        /// unchanged. Only the working copy changes, so nothing reaches the device until SAVE.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            var str = parameter.ToString();
            switch (str)
            {
                case "VOLUME DOWN":
                    media.index = 0x01;
                    media.data = 0x00;
                    break;
                case "MUTE":
                    media.index = 0x01;
                    media.data = 0x01;
                    break;
                case "VOLUME UP":
                    media.index = 0x01;
                    media.data = 0x02;
                    break;
                case "PREVIOUS SONG":
                    media.index = 0x01;
                    media.data = 0x04;
                    break;
                case "STOP":
                    media.index = 0x01;
                    media.data = 0x08;
                    break;
                case "PLAY / PAUSE":
                    media.index = 0x01;
                    media.data = 0x10;
                    break;
                case "NEXT SONG":
                    media.index = 0x01;
                    media.data = 0x20;
                    break;
                case "MY COMPUTER":
                    media.index = 0x01;
                    media.data = 0x40;
                    break;
                case "CALCULATOR":
                    media.index = 0x01;
                    media.data = 0x80;
                    break;
                case "MAIL":
                    media.index = 0x02;
                    media.data = 0x02;
                    break;
                case "FILE":
                    media.index = 0x02;
                    media.data = 0x08;
                    break;
                case "BROWSER":
                    media.index = 0x02;
                    media.data = 0x04;
                    break;
            }
        }

        /// <summary>
        /// Fills the packet row at the send ring's writeAddr and then advances writeAddr, which
        /// queues it. Layout: 0x08, 0x03, prog_cmd, byte 3 left as it is, step low and high byte,
        /// row, col, locked in the high nibble with mode in the low nibble, then media index and
        /// data. Assumes conn_index names a connection that has a HID device.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            // Only the low 16 bits of the step count are sent, low byte first: 300 (0x012C) gives
            // byte 4 = 0x2C and byte 5 = 0x01.
            var step = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte) step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte) (step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte) prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // locked is shifted into the high nibble and ORed with mode; locked 1 with mode 2
            // gives 0x12. A mode above 0x0F would overlap locked's bits.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte) (NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4 | NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;

            //发送数据
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            // Wraps writeAddr within the 512-row ring once the row is complete, so 511 becomes 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Runs only when a connection is selected; the HID device itself is not checked before
        /// SendMediaData uses it.
        /// </summary>
        private void SaveCmd()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The key's program and modifier settings are reset before mode becomes 0x02 and
                // the media copy is stored.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0x02;
                // Stores a Clone() of media rather than the working copy that MeidaKeyCmd_Execute
                // keeps editing.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = media.Clone();

                // Sent as PROG_SINGE_SET for this one position, after which ReloadKey is called
                // for the same row and col.
                SendMediaData(media, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
        #endregion
    }
}

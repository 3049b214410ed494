/*
 * Edits the media function of the key at FullKeyProgViewModel.Instance.curPhyRow and curPhyCol,
 * and sends it to the connected device. A media function is an index group (1 or 2) plus a data
 * value, held in _cacheMedia while it is edited. OPEN loads the key's MediaKey through Clone and
 * ticks the matching MediaKey_Checked entry. MeidaKeyCmd then rewrites _cacheMedia from the
 * pressed button's string. SAVE resets the key's program, marks it mode 2, stores a clone of the
 * cache and queues one device frame through SendMediaData.
 */
using RenraDex.Keyboard.Class;
using RenraDex.Common;
using RenraDex.Helpers;
using System;
using System.Windows.Input;
using System.Management;
using System.Windows;

namespace RenraDex.Keyboard.LT67
{
    public class MediaModeViewModel : ViewModelBase
    {
        /// <summary>
        /// DataSource
        /// </summary>
        private static MediaModeViewModel _instance;
        /// <summary>
        /// Creates the shared instance on the first read; the setter lets another instance replace
        /// it.
        /// </summary>
        public static MediaModeViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new MediaModeViewModel();
                return _instance;
            }
            set { _instance = value; }
        }
        /// <summary>
        /// One flag per media button; OPEN ticks at most one of positions 0 to 11, and UnloadedCmd
        /// clears them all.
        /// </summary>
        private bool[] _MediaKey_Checked = new bool[15];
        private RelayCommand _MeidaKeyCmd;
        /// <summary>
        /// Pending selection; changes stay here until SAVE stores a clone into fullKeyProg.
        /// </summary>
        private MediaKey _cacheMedia;


        public MediaModeViewModel()
        {
            // Buttons bound to MeidaKeyCmd pass their media name as the command parameter.
            this.MeidaKeyCmd = new RelayCommand(new Action<object>(this.MeidaKeyCmd_Execute));
        }

        public bool[] MediaKey_Checked { get => _MediaKey_Checked; set => this.SetProperty(ref _MediaKey_Checked, value, () => this.MediaKey_Checked); }


        public override void LoadedCmd_Execute(object parameter)
        {
            // PageCmd_Execute parses this value as a MediaModePageCmd name.
            base.PageCmd.Execute(LT_NotchPod.PG_KEY_LAYER_OPEN);
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
            // OPEN only sets a flag and never clears the others, so this reset must happen before
            // the next OPEN; the array changes in place without a notice.
            for (int i = 0; i < _MediaKey_Checked.Length; i++)
            {
                _MediaKey_Checked[i] = false;
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            // parameter must be a string naming a MediaModePageCmd member, with case ignored;
            // Enum.Parse throws on any other name.
            MediaModePageCmd cmd = (MediaModePageCmd)System.Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);

            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    {
                        _cacheMedia = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();
                        // Index 1 data is 0 or a single bit. The box order differs from the bit
                        // order: data 2 ticks box 1 and data 1 ticks box 3. Any other value ticks
                        // nothing.
                        if (_cacheMedia.index == 1)
                        {
                            switch (_cacheMedia.data)
                            {
                                case 0:
                                    _MediaKey_Checked[0] = true;
                                    break;
                                case 2:
                                    _MediaKey_Checked[1] = true;
                                    break;
                                case 4:
                                    _MediaKey_Checked[2] = true;
                                    break;
                                case 1:
                                    _MediaKey_Checked[3] = true;
                                    break;
                                case 8:
                                    _MediaKey_Checked[4] = true;
                                    break;
                                case 16:
                                    _MediaKey_Checked[5] = true;
                                    break;
                                case 32:
                                    _MediaKey_Checked[6] = true;
                                    break;
                                case 64:
                                    _MediaKey_Checked[7] = true;
                                    break;
                                case 128:
                                    _MediaKey_Checked[8] = true;
                                    break;
                            }
                        }
                        else if (_cacheMedia.index == 2)
                        {
                            switch (_cacheMedia.data)
                            {
                                case 2:
                                    _MediaKey_Checked[9] = true;
                                    break;
                                case 8:
                                    _MediaKey_Checked[10] = true;
                                    break;
                                case 4:
                                    _MediaKey_Checked[11] = true;
                                    break;
                            }
                        }
                        // Changing array elements in place raises no notice, so the whole property
                        // is announced again.
                        this.PropertyChange(() => this.MediaKey_Checked);
                        this.IsEnabled = true;
                    }
                    break;
                case MediaModePageCmd.SAVE:
                    {
                        // The key is deselected after saving, so the next OPEN depends on a new
                        // curKey choice.
                        save();
                        if (FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    {
                        // CLOSE leaves both _cacheMedia and the stored key unchanged.
                        IsEnabled = false;
                        if (FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                    }
                    break;
            }
        }

        #region "AlarmCMD"
        public RelayCommand MeidaKeyCmd
        {
            get => _MeidaKeyCmd;
            set
            {
                _MeidaKeyCmd = value;
            }
        }
        /// <summary>
        /// The parameter's string form selects an index and data pair; an unknown string leaves
        /// _cacheMedia unchanged, and MediaKey_Checked is never updated here. Example:
        /// "Media.Music.PAUSE" gives index 2, data 4.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string state = parameter.ToString();

            switch (state)
            {
                case "Media.Sys.RESERVED":
                    _cacheMedia.index = 1;
                    _cacheMedia.data = 0;
                    break;
                case "Media.Sys.MUTE":
                    _cacheMedia.index = 1;
                    _cacheMedia.data = 1;
                    break;
                case "Media.Sys.VOL_DOWN":
                    _cacheMedia.index = 1;
                    _cacheMedia.data = 2;
                    break;
                case "Media.Sys.VOL_UP":
                    _cacheMedia.index = 1;
                    _cacheMedia.data = 4;
                    break;
                case "Media.Sys.LIGHT_UP":
                    _cacheMedia.index = 1;
                    _cacheMedia.data = 8;
                    break;
                case "Media.Sys.LIGHT_DOWN":
                    _cacheMedia.index = 1;
                    _cacheMedia.data = 16;
                    break;
                case "Media.Sys.BATTERY":
                    _cacheMedia.index = 1;
                    _cacheMedia.data = 32;
                    break;
                case "Media.Sys.LOCK":
                    _cacheMedia.index = 1;
                    _cacheMedia.data = 64;
                    break;
                case "Media.Sys.MENU":
                    _cacheMedia.index = 1;
                    _cacheMedia.data = 128;
                    break;
                case "Media.Music.NEXT":
                    _cacheMedia.index = 2;
                    _cacheMedia.data = 2;
                    break;
                case "Media.Music.PRE":
                    _cacheMedia.index = 2;
                    _cacheMedia.data = 8;
                    break;
                case "Media.Music.PAUSE":
                    _cacheMedia.index = 2;
                    _cacheMedia.data = 4;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Queues one frame for a single key into the device's sendBuf. conn_index must point at an
        /// entry that has a hidDev, because nothing here checks it. Layout: bytes 0 and 1 are fixed
        /// header bytes, 2 is the command, 4 and 5 a 16-bit length, 6 the row, 7 the col, 8 lock
        /// and mode, and 9 and 10 the media pair.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;

            // The length goes in low byte first; for example, 300 gives 44 at byte 4 and 1 at byte
            // 5.
            ushort uSendLen = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)uSendLen;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(uSendLen >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // locked fills the high nibble and mode the low one; for example, locked 1 and mode 2
            // give 0x12.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4 | NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].mode);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _media_key.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _media_key.data;

            // writeAddr wraps at 512 rows, and every byte of the frame is written before the index
            // advances.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

        }

        /// <summary>
        /// Runs only when conn_index is not -1; otherwise the selection is dropped with no message.
        /// </summary>
        private void save()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // 将此前存储的键盘编程清楚
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // SendMediaData reads mode back into byte 8, so mode 2 must be stored before the
                // send below.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = _cacheMedia.Clone();

                SendMediaData(_cacheMedia, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                // Reloads the key after the send so its view reflects the stored media setting.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

    }
}

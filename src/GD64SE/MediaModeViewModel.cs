/*
 * Edits the media assignment of the physical key selected in FullKeyProgViewModel (curPhyRow,
 * curPhyCol) and sends it to the connected device. OPEN takes a Clone of that key's media entry
 * into _media and turns its index and data into at most one checked slot of MediaKey_Checked for
 * the view. MeidaKeyCmd then rewrites _media from the chosen label. SAVE resets the key, stores
 * mode 2 and a Clone of _media into NavigationViewModel.fullKeyProg, queues one packet in the
 * device's 512-slot send ring and calls ReloadKey. CLOSE disables the page and deselects the key,
 * and unloading also clears the checked slots.
 */
using System;
using System.Windows.Input;
using RenraDex.Helpers;


namespace RenraDex.Keyboard.GD64SE
{
    public class MediaModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared instance; the Instance setter can replace
        /// it.
        /// </summary>
        private static MediaModeViewModel _Instance;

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
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Working media entry; the stored key changes only when SaveSetting assigns a Clone of it,
        /// so CLOSE leaves the stored entry as it was.
        /// </summary>
        private MediaKey _media;
        private RelayCommand _MeidaKeyCmd;

        public MediaModeViewModel()
        {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Deselects the key, clears the highlights and unchecks every slot; OPEN relies on this,
        /// because it only sets flags and never clears them.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            FullKeyProgViewModel.Instance.KeyDownClear();

            for (int i = 0; i < this.MediaKey_Checked.Length; i++)
            {
                this.MediaKey_Checked[i] = false;
            }
        }

        /// <summary>
        /// Has fifteen slots, of which OPEN sets at most one, and only within 0–11; elements are
        /// written in place and announced with RaisePropertyChanged.
        /// </summary>
        private bool[] _MediaKey_Checked = new bool[15];
        public bool[] MediaKey_Checked
        {
            get
            {
                return _MediaKey_Checked;
            }
            set
            {
                _MediaKey_Checked = value;
                RaisePropertyChanged("MediaKey_Checked");
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Matches the parameter case-insensitively against MediaModePageCmd names; a string
            // that matches none makes Enum.Parse throw.
            MediaModePageCmd button = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (button)
            {
                case MediaModePageCmd.OPEN:
                    _media = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media.Clone();

                    // With index 1, data maps to slots 0–8; with index 2, it maps to slots 9–11.
                    // For example, index 1 with data 0x01 checks slot 3, and index 2 with data
                    // 0x08 checks slot 10. Any other index or data value leaves every slot
                    // unchecked.
                    if (_media.index == 0x01)
                    {
                        switch (_media.data)
                        {
                            case 0x00:
                                _MediaKey_Checked[0] = true;
                                break;
                            case 0x02:
                                _MediaKey_Checked[1] = true;
                                break;
                            case 0x04:
                                _MediaKey_Checked[2] = true;
                                break;
                            case 0x01:
                                _MediaKey_Checked[3] = true;
                                break;
                            case 0x08:
                                _MediaKey_Checked[4] = true;
                                break;
                            case 0x10:
                                _MediaKey_Checked[5] = true;
                                break;
                            case 0x20:
                                _MediaKey_Checked[6] = true;
                                break;
                            case 0x40:
                                _MediaKey_Checked[7] = true;
                                break;
                            case 0x80:
                                _MediaKey_Checked[8] = true;
                                break;
                        }
                    }
                    else if (_media.index == 0x02)
                    {
                        switch(_media.data)
                        {
                            case 0x02:
                                _MediaKey_Checked[9] = true;
                                break;
                            case 0x04:
                                _MediaKey_Checked[11] = true;
                                break;
                            case 0x08:
                                _MediaKey_Checked[10] = true;
                                break;
                        }
                    }

                    // The slots were set through the field, so the change is raised explicitly for
                    // the binding.
                    RaisePropertyChanged("MediaKey_Checked");
                    this.IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // Saves first and then deselects the key; unlike CLOSE, SAVE does not set
                    // IsEnabled to false.
                    SaveSetting();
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
            }
        }


        /// <summary>
        /// Created in the constructor; each invocation runs MeidaKeyCmd_Execute with the command
        /// parameter.
        /// </summary>
        public RelayCommand MeidaKeyCmd
        {
            get 
            { 
                return _MeidaKeyCmd; 
            }
            set
            {
                _MeidaKeyCmd = value;
            }
        }

        /// <summary>
        /// The parameter's text picks index and data. is_up_clear is set to 1 on every call,
        /// including for labels that match no case, which leave index and data unchanged. A null
        /// parameter throws on ToString.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            _media.is_up_clear = 1;
            switch (parameter.ToString())
            {
                case "尔多桌面":
                    _media.index = 1;
                    _media.data = 0x00;
                    break;
                case "下一曲":
                    _media.index = 1;
                    _media.data = 0x01;
                    _media.is_up_clear = 1;
                    break;
                case "上一曲":
                    _media.index = 1;
                    _media.data = 0x02;
                    _media.is_up_clear = 1;
                    break;
                case "停止播放":
                    _media.index = 1;
                    _media.data = 0x04;
                    _media.is_up_clear = 1;
                    break;
                case "音量加":
                    _media.index = 1;
                    _media.data = 0x08;
                    break;
                case "音量减":
                    _media.index = 1;
                    _media.data = 0x10;
                    break;
                case "播放暂停":
                    _media.index = 1;
                    _media.data = 0x20;
                    break;
                case "静音":
                    _media.index = 1;
                    _media.data = 0x40;
                    break;
                case "EMAIL":
                    _media.index = 1;
                    _media.data = 0x80;
                    break;
                // The three index 2 labels set data 0x02, 0x08 and 0x04, which OPEN shows as slots
                // 9, 10 and 11 in that order.
                case "主页":
                    _media.index = 2;
                    _media.data = 0x02;
                    break;
                case "搜索":
                    _media.index = 2;
                    _media.data = 0x08;
                    break;
                case "返回":
                    _media.index = 2;
                    _media.data = 0x04;
                    break;
            }
        }

        /// <summary>
        /// Requires only a selected connection (conn_index not -1). The key is reset and given mode
        /// 2 and the new media, then the send-ring slot at writeAddr is filled and the index
        /// advanced.
        /// </summary>
        private void SaveSetting()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // Both resets run before mode and media are assigned, so those assignments are the
                // last changes to the key entry before the packet is built.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 2;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].media = _media.Clone();


                // Bytes 0 and 1 carry the fixed 0x08, 0x03 header.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;

                // Called after the key entry is updated; the 16-bit result goes into bytes 18 and
                // 19, low byte first, so 0x0123 gives 0x23 then 0x01.
                ushort progAttr = FullKeyProgViewModel.Instance.UpdateAllStep();

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(progAttr);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(progAttr >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;

                // Byte 3 is the row and byte 4 the column; writing them in this order does not
                // change the result.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;

                // Byte 5 packs locked into the high four bits and mode into the low four, so mode
                // 2 with locked 1 gives 0x12; a mode above 15 would reach the locked bits.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] =
                    (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) |
                               (NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode << 0));

                // Bytes 6 to 8 carry the working entry's index, data and is_up_clear.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = _media.index;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = _media.data;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = _media.is_up_clear;

                // Advances to the next of 512 ring slots, wrapping 511 to 0, only after every byte
                // of this slot is written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Calls ReloadKey for the selected key once the table and the packet are updated.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

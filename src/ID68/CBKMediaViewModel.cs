/*
 * Edits the media-key action of one combo key. OPEN takes a Clone of the stored media setting at
 * ComboKeyProgViewModel.Instance.new_cbk_index and ticks the matching slot in MediaKey_Checked.
 * MeidaKeyCmd then rewrites that object's index/data pair as the user picks a key. SAVE, when a
 * connection exists, resets the combo key's program and mode, writes the trigger keys and media
 * pair back into cbkProg, and queues three reports into the device's send ring. Unloading
 * deselects the current key, clears pressed keys and unticks every slot.
 */
using Helpers;
using System;
using System.Windows.Controls;

namespace RenraDex.Keyboard.ID68
{
    public class CBKMediaViewModel :ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance, which the Instance setter can replace.
        /// </summary>
        private static CBKMediaViewModel _viewModel;

        public static CBKMediaViewModel Instance
        {
            get
            {
                if (_viewModel == null)
                {
                    _viewModel = new CBKMediaViewModel();
                }
                return _viewModel;
            }
            set
            {
                _viewModel = value;
            }
        }

        /// <summary>
        /// Fifteen flags bound as the media checkbox states. OPEN sets at most one of slots 0 to
        /// 11, and slots 12 to 14 are never set here.
        /// </summary>
        private bool[] _CheckedStats = new bool[15];
        /// <summary>
        /// MediaKey勾选状态_checked
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get
            {
                return _CheckedStats;
            }
            set
            {
                this._CheckedStats = value;  // Setter
                OnPropertyChanged("MediaKey_Checked");
            }
        }

        private MediaKey _mediakey;

        private RelayCommand _meidaKeyCmd;

        public CBKMediaViewModel()
        {
            MeidaKeyCmd = new RelayCommand(new Action<object>(MeidaKeyCmd_Execute));
        }

        public override void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute("OPEN");
        }      

        public override void UnloadedCmd_Execute(Object parameter)
        {
            // Deselects the key being edited and clears pressed keys, so leaving the page leaves
            // no key highlighted.
            if(ComboKeyProgViewModel.Instance.curKey!=null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();

            // OPEN only sets a flag and never clears the others, so clearing here keeps a later
            // OPEN from also showing an earlier selection. No notification is raised here; the
            // next OPEN raises it.
            for (int i = 0; i < _CheckedStats.Length; i++)
            {
                _CheckedStats[i] = false;
            }
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // Case-insensitive parse, and an unknown name makes Enum.Parse throw.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MediaModePageCmd.OPEN:
                    //首先获取用户的当前媒体键设置,然后设置媒体键的选中项
                    _mediakey = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();
                    // Slots follow the cases of MeidaKeyCmd_Execute. For index 1, data 0x00, 0x02,
                    // 0x04, 0x01, 0x08, 0x10, 0x20, 0x40 and 0x80 map to slots 0 to 8. For index
                    // 2, data 0x02, 0x08 and 0x04 map to slots 9 to 11. For example, MUTE stores
                    // index 1 with data 0x04 and reopens as slot 2. Any other pair ticks nothing.
                    if(_mediakey.index == 1)
                    {
                        switch(_mediakey.data)
                        {
                            case 0x00: _CheckedStats[0] = true; break;
                            case 0x02: _CheckedStats[1] = true; break;
                            case 0x04: _CheckedStats[2] = true; break;
                            case 0x01: _CheckedStats[3] = true; break;
                            case 0x08: _CheckedStats[4] = true; break;
                            case 0x10: _CheckedStats[5] = true; break;
                            case 0x20: _CheckedStats[6] = true; break;
                            case 0x40: _CheckedStats[7] = true; break;
                            case 0x80: _CheckedStats[8] = true; break;
                        }
                    }
                    else if (_mediakey.index == 2)
                    {
                        switch (_mediakey.data)
                        {
                            case 0x02: _CheckedStats[9] = true; break;
                            case 0x08: _CheckedStats[10] = true; break;
                            case 0x04: _CheckedStats[11] = true; break;
                        }
                    }
                    // Raised once after filling, because elements were set directly and the
                    // property itself was never reassigned.
                    OnPropertyChanged("MediaKey_Checked");
                    IsEnabled = true;

                    break;
                case MediaModePageCmd.SAVE:
                    MediaKeyToggle();//媒体键设置已经生效

                    // The key is deselected after SAVE whether or not MediaKeyToggle sent
                    // anything.
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }

                    break;
                case MediaModePageCmd.CLOSE:
                    // CLOSE disables the page and deselects the key without sending anything, so
                    // changes held in _mediakey are not stored.
                    IsEnabled = false;
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }

        public RelayCommand MeidaKeyCmd
        {
            get
            {
                return _meidaKeyCmd;
            }

            set
            {
                _meidaKeyCmd = value;
            }
        }

        /// <summary>
        /// 当选择不同的媒体键，执行这一个命令控制f
        /// </summary>
        /// <param name="parameter"></param>
        public void MeidaKeyCmd_Execute(Object parameter)
        {
            // Relies on OPEN having set _mediakey first. Each name sets the index/data pair that
            // OPEN decodes back into a checkbox slot, and an unlisted name leaves the pair
            // unchanged. Nothing reaches the device until SAVE.
            switch (parameter.ToString())
            {
                case "VOLUME_INCREASE":
                    _mediakey.index = 0x01;
                    _mediakey.data = 0x00;
                    break;
                case "VOLUME_DECREASE":
                    _mediakey.index = 0x01;
                    _mediakey.data = 0x02;
                    break;
                case "MUTE":
                    _mediakey.index = 0x01;
                    _mediakey.data = 0x04;
                    break;
                case "PLAY":
                    _mediakey.index = 0x01;
                    _mediakey.data = 0x01;
                    break;
                case "PAUSE":
                    _mediakey.index = 0x01;
                    _mediakey.data = 0x08;
                    break;
                case "STOP":
                    _mediakey.index = 0x01;
                    _mediakey.data = 0x10;
                    break;
                case "NEXT":
                    _mediakey.index = 0x01;
                    _mediakey.data = 0x20;
                    break;
                case "PREVIOUS":
                    _mediakey.index = 0x01;
                    _mediakey.data = 0x40;
                    break;
                case "STOP/EJECT":
                    _mediakey.index = 0x01;
                    _mediakey.data = 0x80;
                    break;
                case "WWW":
                    _mediakey.index = 0x02;
                    _mediakey.data = 0x02;
                    break;
                case "MAIL":
                    _mediakey.index = 0x02;
                    _mediakey.data = 0x08;
                    break;
                case "COMPUTER":
                    _mediakey.index = 0x02;
                    _mediakey.data = 0x04;
                    break;

            }
        }

        /// <summary>
        /// 发送配置数据
        /// </summary>
        public void SendMediaData(MediaKey _media_key,byte index,CBK_CMD cmd)
        {
            // Requires NavigationViewModel.Instance.conn_index to name a connection.
            // MediaKeyToggle checks that it is not -1 before calling.
            ushort cnt;

                //下载配置数据
                for (int n = 0; n < 5; n++)
                {
                    // Copies the five trigger key codes from the trigger page's current combo key
                    // into the stored entry, which the reports below read back.
                    NavigationViewModel.Instance.cbkProg.key[index].trig_key[n] = CBKTrigViewModel.Instance.cur_cbk.trig_key[n];
                }
                // Marks the entry active and stores its mode and a Clone of the media pair. The
                // closing report sends these stored values.
                NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;
                NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
                NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();

                // One cnt from UpdateCntStep goes into all three reports, low byte in column 3 and
                // high byte in column 4, so 0x0123 is written as 0x23 then 0x01.
                cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();

                // Two trigger reports, numbered 1 and 2 in column 2, carry three keys each at
                // most. With k = 0 they carry keys 0 to 2, and with k = 1 keys 3 and 4; i = 5
                // fails the i < 5 test.
                for (int k = 0; k < 2; k++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(k + 1);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;            //组合键索引
                    for (int i = k * 3; i < ((k * 3) + 3); i++)
                    {
                        if (i < 5)
                        {
                            // Each key takes four bytes, lowest first, from column 8 + 4 × its
                            // place in the report. So key 4, second in report 2, fills columns 12
                            // to 15, and 0x00001234 is written as 0x34, 0x12, 0x00, 0x00.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + ((i - (k * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i]);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + ((i - (k * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + ((i - (k * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + ((i - (k * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 24);
                        }
                    }
                    // Advancing after each report gives every report its own row, and the modulo
                    // wraps row 511 back to 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }

                // The closing report carries the command in column 2, key_cnt in column 5 and the
                // combo index in column 6. The active flag, mode and media index/data pair go in
                // columns 7 to 10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;         //is_actived
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;//Key_Mode
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        private void MediaKeyToggle()
        {
            // With conn_index at -1 nothing is reset, stored or sent, and the pair chosen in
            // _mediakey is not kept.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel mpvsl = MainWindowViewModel.Instance;
                mpvsl.EnabledLevel--;
                // Program and mode for the edited index are reset first. SendMediaData then
                // refills that entry and queues the CBK_SET reports, and UpdateCBKList runs after
                // the entry has been rewritten.
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                SendMediaData(_mediakey,(byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
    }
}

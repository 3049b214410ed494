/*
 * Edits the media-key action of one combo-key program slot and queues it for the keyboard. OPEN
 * takes a working copy of the slot's media key and ticks the one check flag that matches its index
 * and data. Each MeidaKeyCmd call rewrites that copy. On SAVE with a connection, the slot is reset
 * through ComboKeyProgViewModel. The copy and the trigger keys from CBKTrigViewModel are then
 * written into the shared program, and three entries are queued on the connection's 512-slot send
 * ring. OPEN and SAVE both read the slot from ComboKeyProgViewModel.new_cbk_index, so it must not
 * change between them.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Helpers;

using Microsoft.Win32;

namespace RenraDex.Keyboard.M75F {
    public class CBKMediaViewModel : ViewModelBase {
        #region singleton
        private static CBKMediaViewModel _instance = null;

        /// <summary>
        /// Creates the shared instance on first read; the setter lets another object replace it.
        /// </summary>
        public static CBKMediaViewModel Instance {
            get {
                if (_instance == null) {
                    _instance = new CBKMediaViewModel();
                }
                return _instance;
            }
            set {
                _instance = value;
            }
        }
        #endregion

        /// <summary>
        /// Working media key for the open slot; MeidaKeyCmd writes here and SAVE passes it to
        /// SendMediaData. It is null until the first OPEN assigns it, so MeidaKeyCmd_Execute needs
        /// an OPEN first.
        /// </summary>
        private MediaKey mediaKey_info;

        /// <summary>
        /// Wires MeidaKeyCmd to MeidaKeyCmd_Execute with no can-execute callback.
        /// </summary>
        public CBKMediaViewModel() {
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }


        #region IsMediaKeyChecked
        /// <summary>
        /// Fifteen flags, one per media option on the page. The setter notifies, but writing an
        /// element does not, which is why OPEN raises MediaKey_Checked itself after ticking a flag.
        /// </summary>
        private bool[] _IsMediaKeyChecked = new bool[15] {
            false,false,false,false,false,false,false,false,
            false,false,false,false,false,false,false
        };
        public bool[] MediaKey_Checked {
            get {
                return _IsMediaKeyChecked;
            }
            set {
                _IsMediaKeyChecked = value;
                OnPropertyChanged("MediaKey_Checked");
            }
        }
        #endregion

        #region ------ LoadedCmd

        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute("OPEN");
        }

        #endregion

        #region ------ UnloadedCmd
        /// <summary>
        /// OPEN only ever sets one flag to true, so clearing every flag here keeps the previous
        /// slot's tick from showing next time. The method also deselects the current key and calls
        /// KeyDownClear on the shared combo-key view model.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter) {
            if (ComboKeyProgViewModel.Instance.curKey != null) {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();
            for (int i = 0; i < MediaKey_Checked.Length; i++) {
                MediaKey_Checked[i] = false;
            }
        }
        #endregion

        #region PageCmd
        public override void PageCmd_Execute(object parameter) {
            MediaModePageCmd type = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (type) {
                case MediaModePageCmd.OPEN: {
                        // The working copy comes from the program slot chosen by new_cbk_index.
                        mediaKey_info = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();

                        // Maps the (index, data) pair to a flag. Index 1 covers flags 0 to 8 and
                        // index 2 covers flags 9 to 11. For example, index 1 with data 0x08 ticks
                        // flag 4, and index 2 with data 0x04 ticks flag 11. Data 0x00 ticks flag 0
                        // while 0x01 ticks flag 3. A pair matching no case leaves every flag
                        // clear.
                        if (mediaKey_info.index == 1) {
                            switch (mediaKey_info.data) {
                                case 0x00:
                                    MediaKey_Checked[0] = true;
                                    break;
                                case 0x02:
                                    MediaKey_Checked[1] = true;
                                    break;
                                case 0x04:
                                    MediaKey_Checked[2] = true;
                                    break;
                                case 0x01:
                                    MediaKey_Checked[3] = true;
                                    break;
                                case 0x08:
                                    MediaKey_Checked[4] = true;
                                    break;
                                case 0x10:
                                    MediaKey_Checked[5] = true;
                                    break;
                                case 0x20:
                                    MediaKey_Checked[6] = true;
                                    break;
                                case 0x40:
                                    MediaKey_Checked[7] = true;
                                    break;
                                case 0x80:
                                    MediaKey_Checked[8] = true;
                                    break;
                            }
                        } else if (mediaKey_info.index == 2) {
                            switch (mediaKey_info.data) {
                                case 0x02: {
                                        MediaKey_Checked[9] = true;
                                        break;
                                    }
                                case 0x08: {
                                        MediaKey_Checked[10] = true;
                                        break;
                                    }
                                case 0x04: {
                                        MediaKey_Checked[11] = true;
                                        break;
                                    }
                            }
                        }
                        // Raised by hand because setting an array element does not pass through
                        // the property setter.
                        OnPropertyChanged("MediaKey_Checked");
                        IsEnabled = true;
                        break;
                    }
                case MediaModePageCmd.SAVE: {
                        // acceptChange does nothing without a connection; the key is deselected
                        // either way.
                        acceptChange();
                        if (ComboKeyProgViewModel.Instance.curKey != null) {
                            ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                        break;
                    }
                case MediaModePageCmd.CLOSE: {
                        // Only CLOSE disables the page; SAVE leaves IsEnabled as it was.
                        IsEnabled = false;

                        if (ComboKeyProgViewModel.Instance.curKey != null) {
                            ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                        break;
                    }

            }
        }
        #endregion

        #region MeidaKeyCmd
        private RelayCommand _MeidaKeyCmd;
        public RelayCommand MeidaKeyCmd {
            get {
                return _MeidaKeyCmd;
            }
            set {
                _MeidaKeyCmd = value;
            }
        }

        /// <summary>
        /// Turns the chosen option into an index/data pair on the working copy; nothing is queued
        /// until SAVE. The parameter's text is compared with strings fetched by number. Text
        /// matching none leaves the copy unchanged, and a null parameter throws on ToString. The
        /// pairs set here are the same ones OPEN reads back into flags.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter) {
            string par = parameter.ToString();
            switch (par) {
                case string s when s == ObfuscatorRuntime.HiddenStrings.Get(11746): {
                        mediaKey_info.index = 1;
                        mediaKey_info.data = 0x00;
                        break;
                    }
                case string s when s == ObfuscatorRuntime.HiddenStrings.Get(24908): {
                        mediaKey_info.index = 1;
                        mediaKey_info.data = 0x01;
                        break;
                    }
                case string s when s == ObfuscatorRuntime.HiddenStrings.Get(24928): {
                        mediaKey_info.index = 1;
                        mediaKey_info.data = 0x02;
                        break;
                    }
                case string s when s == ObfuscatorRuntime.HiddenStrings.Get(24944): {
                        mediaKey_info.index = 1;
                        mediaKey_info.data = 0x04;
                        break;
                    }
                case string s when s == ObfuscatorRuntime.HiddenStrings.Get(24964): {
                        mediaKey_info.index = 1;
                        mediaKey_info.data = 0x08;
                        break;
                    }
                case string s when s == ObfuscatorRuntime.HiddenStrings.Get(24984): {
                        mediaKey_info.index = 1;
                        mediaKey_info.data = 0x10;
                        break;
                    }
                case string s when s == ObfuscatorRuntime.HiddenStrings.Get(24996): {
                        mediaKey_info.index = 1;
                        mediaKey_info.data = 0x20;
                        break;
                    }
                case string s when s == ObfuscatorRuntime.HiddenStrings.Get(25008): {
                        mediaKey_info.index = 1;
                        mediaKey_info.data = 0x40;
                        break;
                    }
                case string s when s == ObfuscatorRuntime.HiddenStrings.Get(25038): {
                        mediaKey_info.index = 1;
                        mediaKey_info.data = 0x80;
                        break;
                    }
                case string s when s == ObfuscatorRuntime.HiddenStrings.Get(25060): {
                        mediaKey_info.index = 2;
                        mediaKey_info.data = 0x02;
                        break;
                    }
                case string s when s == ObfuscatorRuntime.HiddenStrings.Get(25102): {
                        mediaKey_info.index = 2;
                        mediaKey_info.data = 0x08;
                        break;
                    }
                case string s when s == ObfuscatorRuntime.HiddenStrings.Get(25082): {
                        mediaKey_info.index = 2;
                        mediaKey_info.data = 0x04;
                        break;
                    }

            }
        }
        #endregion
        #region CallMediaKeyCmd
        /// <summary>
        /// Copies the six trigger keys and the mode from CBKTrigViewModel.cur_cbk, plus a clone of
        /// _media_key, into program slot index and marks it active. It then queues three entries on
        /// the active connection's send ring. conn_index is not checked here, so callers must
        /// ensure a connection exists, as acceptChange does.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd) {
            ushort check_sum;//检验和
            for (int i = 0; i < 6; i++) {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];
            }
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();

            // Taken after the slot is rewritten. Its low byte goes to offset 3 and its high byte
            // to offset 4 of every entry, so 0x1234 is sent as 0x34 then 0x12.
            check_sum = ComboKeyProgViewModel.Instance.UpdateCntStep();    //检验和

            // Two trigger entries, numbered 1 and 2 at offset 2, each carrying three 32-bit
            // trigger keys.
            for (int i = 0; i < 2; i++) {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)check_sum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(check_sum >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                // Entry i carries keys i*3 to i*3+2, little-endian at offsets 8, 12 and 16. For i
                // = 1, key 4 lands at 8 + (4 - 3) * 4 = 12 through 15, and a key of 0x00010203 is
                // written as 03, 02, 01, 00.
                for (int j = i * 3; j < (i * 3) + 3; j++) {
                    if (j < 6) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + ((j - (i * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + ((j - (i * 3)) * 4)] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8));
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + ((j - (i * 3)) * 4)] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16));
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + ((j - (i * 3)) * 4)] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24));
                    }
                }
                // Each entry takes its own slot; the modulo wraps 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }



            // Third entry, queued after both trigger entries. Offset 2 holds the command byte in
            // place of an entry number. It adds key_cnt at offset 5, the active flag at 7, the
            // mode at 8, and the media index and data at 9 and 10.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)check_sum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(check_sum >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

        }
        #endregion

        #region 方法
        /// <summary>
        /// Runs only when conn_index is not -1. The slot's program and mode are reset through
        /// ComboKeyProgViewModel before SendMediaData rewrites that slot, then the list is
        /// refreshed. new_cbk_index is cast to byte the same way for the resets and the send, so
        /// all three act on one slot.
        /// </summary>
        private void acceptChange() {
            if (NavigationViewModel.Instance.conn_index != -1) {
                MainWindowViewModel.Instance.EnabledLevel--;
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                SendMediaData(mediaKey_info, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
        #endregion
    }
}

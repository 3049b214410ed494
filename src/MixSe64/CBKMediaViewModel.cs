/*
 * Edits the media-key action of one combo-key slot and writes it to the connected device. OPEN
 * clones the slot's media key from the shared program into a working copy and turns its index/data
 * pair into one checked flag. Button clicks through MeidaKeyCmd change only that working copy.
 * SAVE runs SetIntoKeyBoard, which resets the slot and then calls SendMediaData: it stores the
 * triggers, mode and media key in the program and queues three rows into the connection's circular
 * send buffer. State is shared through the singletons of this and the other view models.
 */
using System;
using System.Windows.Input;

using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

using RenraDex.Helpers;

namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// 程序 ViewModel
    /// </summary>
    public class CBKMediaViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on first read of Instance; the setter lets other code replace the shared
        /// instance.
        /// </summary>
        private static CBKMediaViewModel instance;
        public static CBKMediaViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CBKMediaViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Working copy of the slot's media key, filled by a Clone on OPEN so edits leave the
        /// program unchanged until SendMediaData clones it back; MeidaKeyCmd_Execute and
        /// SetIntoKeyBoard rely on OPEN having set it first.
        /// </summary>
        private MediaKey cur_media_key;

        /// <summary>
        /// One flag per media button; OPEN uses entries 0 to 11 only and sets entries to true,
        /// while clearing happens only in UnloadedCmd_Execute.
        /// </summary>
        bool[] media_key_checked = new bool[15];

        public CBKMediaViewModel()
        {
            MeidaKeyCmd = new RelayCommand(new Action<object>(MeidaKeyCmd_Execute));
        }

        /// <summary>
        /// The array is handed out by reference, so changing an element raises no notification;
        /// OPEN raises OnPropertyChanged itself after setting flags, and UnloadedCmd_Execute clears
        /// elements without raising it.
        /// </summary>
        public bool[] MediaKey_Checked
        {
            get
            {
                return media_key_checked;
            }
            set
            {
                media_key_checked = value;
                OnPropertyChanged(nameof(MediaKey_Checked));
            }
        }

        /// <summary>
        /// Loaded 指令函数
        /// </summary>
        /// <param name="parameter">传入的指令参数</param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page goes through the same path as an explicit OPEN, so the slot is read
            // from the program each time the page appears.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Unloaded 指令函数
        /// </summary>
        /// <param name="parameter">传入的指令参数</param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Deselects the chosen key, clears key-down state and resets every flag so the next
            // OPEN starts from all false.
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            ComboKeyProgViewModel.Instance.KeyDownClear();

            for (int i = 0; i < media_key_checked.Length; i++)
            {
                media_key_checked[i] = false;
            }
        }

        /// <summary>
        /// 程序页面的指令函数
        /// </summary>
        /// <param name="parameter">传入的指令参数</param>
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse, so "open" and "OPEN" both work; the parameter must be a
            // string naming a MediaModePageCmd member, otherwise the cast or Enum.Parse throws.
            MediaModePageCmd modePageCmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (modePageCmd)
            {
                case MediaModePageCmd.OPEN:
                    // The slot is picked by ComboKeyProgViewModel's new_cbk_index, which must be
                    // set before OPEN runs.
                    cur_media_key = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();

                    // Index 1 values map to flags 0 to 8 in the order data 0, 2, 4, 1, 8, 16, 32,
                    // 64, 128; for example data 0x10, set by "PreTrack", checks flag 5. Data
                    // outside these values leaves every flag false.
                    if (cur_media_key.index == 1)
                    { 
                        switch (cur_media_key.data)
                        {
                            case 0:
                                media_key_checked[0] = true;
                                break;
                            case 2:
                                media_key_checked[1] = true;
                                break;
                            case 4:
                                media_key_checked[2] = true;
                                break;
                            case 1:
                                media_key_checked[3] = true;
                                break;
                            case 8:
                                media_key_checked[4] = true;
                                break;
                            case 16:
                                media_key_checked[5] = true;
                                break;
                            case 32:
                                media_key_checked[6] = true;
                                break;
                            case 64:
                                media_key_checked[7] = true;
                                break;
                            case 128:
                                media_key_checked[8] = true;
                                break;
                        }
                    }
                    else if(cur_media_key.index == 2)
                    {
                        // Index 2 values map to flags 9 to 11: 2 ("Mail") gives 9, 8 ("WWW") gives
                        // 10, 4 ("Calculator") gives 11.
                        switch (cur_media_key.data)
                        {
                            case 2:
                                media_key_checked[9] = true;                      
                                break;
                            case 8:
                                media_key_checked[10] = true;
                                break;
                            case 4:
                                media_key_checked[11] = true;
                                break;
                        }
                    }

                    OnPropertyChanged(nameof(MediaKey_Checked));

                    // The page becomes editable only after the working copy is loaded.
                    IsEnabled = true;
                    break;

                // SAVE writes the working copy and deselects the key but leaves IsEnabled as it
                // is.
                case MediaModePageCmd.SAVE:
                    SetIntoKeyBoard();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;

                // CLOSE drops the edits: cur_media_key is not written anywhere.
                case MediaModePageCmd.CLOSE:
                    IsEnabled = false;
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }

            return;
        }

        private RelayCommand meidaKeyCmd;
        /// <summary>
        /// 自定义媒体按键的指令
        /// </summary>
        public RelayCommand MeidaKeyCmd
        {
            get
            {
                return meidaKeyCmd;
            }
            set
            {
                meidaKeyCmd = value;
            }
        }
        /// <summary>
        /// Maps a button name to an index/data pair on the working copy; index 1 uses single-bit
        /// data except Vol+ at 0, and an unknown name leaves the copy unchanged. The flags in
        /// MediaKey_Checked are not updated here.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string str_parameter = parameter.ToString();
            switch (str_parameter)
            {
                case "Vol+": cur_media_key.index = 1; cur_media_key.data = 0; break;
                case "Vol-": cur_media_key.index = 1; cur_media_key.data = 1; break;
                case "Mute": cur_media_key.index = 1; cur_media_key.data = 0x02; break;
                case "Eject": cur_media_key.index = 1; cur_media_key.data = 0x04; break;
                case "NextTrack": cur_media_key.index = 1; cur_media_key.data = 0x08; break;
                case "PreTrack": cur_media_key.index = 1; cur_media_key.data = 0x10; break;
                case "Stop": cur_media_key.index = 1; cur_media_key.data = 0x20; break;
                case "PlayPause": cur_media_key.index = 1; cur_media_key.data = 0x40; break;
                case "Fast": cur_media_key.index = 1; cur_media_key.data = 0x80; break;
                case "Mail": cur_media_key.index = 2; cur_media_key.data = 0x02; break;
                case "WWW": cur_media_key.index = 2; cur_media_key.data = 0x08; break;
                case "Calculator": cur_media_key.index = 2; cur_media_key.data = 0x04; break;
            }
        }

        /// <summary>
        /// Writes the slot into the shared program and then queues three rows: two carrying the
        /// five trigger keys and a last one carrying cmd, mode and the media key.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd)
        {
            // The five trigger keys and the mode come from CBKTrigViewModel's current combo, not
            // from this page.
            for (int i = 0; i < 5; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];
            }
            // Marks the slot as in use; this value is sent as byte 7 of the last row.
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;

            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;

            // Cloned so later edits to cur_media_key do not alter the stored program.
            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();

            // Fetched once, so all three rows carry the same step value.
            ushort step = ComboKeyProgViewModel.Instance.UpdateCntStep();
            for (int i = 0; i < 2; i++)
            {
                // Rows 0 and 1 share the header: byte 0 is 0x08, byte 1 is 0x0d, byte 2 is the
                // part number 1 or 2 and byte 6 is the slot index.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
                // Step is written little-endian: step 0x0102 gives byte 3 = 0x02 and byte 4 =
                // 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // Part i carries trigger keys i*3 to i*3+2: part 1 gets keys 0 to 2, part 2 gets
                // keys 3 and 4, because cnt 5 fails the cnt < 5 check.
                for (int cnt = i * 3; cnt < i * 3 + 3; cnt++)
                {
                    if (cnt < 5)
                    {
                        // Each key takes four bytes, little-endian, from offset 8 of the row; a
                        // key of 0x00000104 becomes 04 01 00 00, and the second key of a part
                        // starts at offset 12.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (cnt - i * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[cnt];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (cnt - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[cnt] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (cnt - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[cnt] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (cnt - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[cnt] >> 24);
                    }
                }

                // Advances to the next row, wrapping so that 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // Last row: byte 2 holds cmd instead of a part number, byte 5 holds key_cnt and bytes
            // 7 to 10 hold is_actived, mode, media index and media data.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;

            // Same advance and wrap as for the trigger rows.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Does nothing when conn_index is -1, so the program keeps its old data when no device is
        /// connected.
        /// </summary>
        private void SetIntoKeyBoard()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
                return;

            // Lowers MainWindowViewModel's EnabledLevel before the write starts.
            MainWindowViewModel.Instance.EnabledLevel--;

            // The program reset and the mode reset both run before SendMediaData, so the slot's
            // new data is written after them; the slot is again new_cbk_index, which is cast to
            // byte.
            ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
            ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
            SendMediaData(cur_media_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);

            // Refreshes the combo-key list after the program slot has been rewritten.
            ComboKeyProgViewModel.Instance.UpdateCBKList();
        }


    }
}

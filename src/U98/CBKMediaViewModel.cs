/*
 * Edits which media key one combo-key slot sends, and pushes that choice to the connected device.
 * OPEN clones the stored MediaKey of slot new_cbk_index from NavigationViewModel.cbkProg into
 * media_key and checks the matching flag in MediaKey_Checked. MeidaKeyCmd_Execute then changes
 * only that clone. SAVE runs Save_Changes, which resets the slot and calls SendMediaData.
 * SendMediaData copies the trigger keys, mode and media back into cbkProg and queues three rows on
 * the device send ring, after which the combo-key list is refreshed. Unloading, SAVE and CLOSE all
 * deselect ComboKeyProgViewModel's current key.
 */
using System;
using System.Windows.Input;
using System.Windows;

using RenraDex.Helpers;

namespace RenraDex.Keyboard.U98
{
    public class CBKMediaViewModel : ViewModelBase
    {
        #region Constructor

        /// <summary>
        /// Backing field for Instance, created on the first get unless the setter has put another
        /// instance in place.
        /// </summary>
        private static CBKMediaViewModel instance;
        /// <summary>
        /// Working copy edited by MeidaKeyCmd_Execute. It is cloned from cbkProg on OPEN and cloned
        /// again into cbkProg by SendMediaData, so edits reach the stored key only through SAVE.
        /// </summary>
        private MediaKey media_key;
        private RelayCommand meidiaKeyCmd;

        public CBKMediaViewModel()
        {
            // The command is built once here and exposed through MeidaKeyCmd, and every invocation
            // runs MeidaKeyCmd_Execute with the bound parameter.
            MeidaKeyCmd = new RelayCommand(MeidaKeyCmd_Execute);
        }

        #endregion
        #region Singleton

        public static CBKMediaViewModel Instance
        {
            get { return instance ?? (instance = new CBKMediaViewModel()); }
            set { instance = value; }
        }

        #endregion
        #region Properties

        /// <summary>
        /// One flag per selectable entry; slot k matches the parameter "Mk" of MeidaKeyCmd_Execute
        /// for k from 0 to 11.
        /// </summary>
        bool[] mediaKey_Checked = new bool[15];
        public bool[] MediaKey_Checked
        {
            get
            {
                return mediaKey_Checked;
            }
            set
            {
                mediaKey_Checked = value;
                SetProperty("MediaKey_Checked");
            }
        }

        #endregion
        #region Commands

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unloading deselects the current key, clears the key-down state held by
            // ComboKeyProgViewModel and unchecks every slot. The next OPEN therefore starts from
            // all false and sets at most one flag.
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();
            // The flags are cleared in place with no notification here; OPEN raises
            // MediaKey_Checked once it has set the new flag.
            for (int i = 0; i < mediaKey_Checked.Length; i++)
            {
                mediaKey_Checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so the "Open" from LoadedCmd_Execute maps to OPEN; a name
            // outside MediaModePageCmd makes Enum.Parse throw.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MediaModePageCmd.OPEN:

                    // Cloning keeps the stored key unchanged while the user tries other entries;
                    // nothing in cbkProg changes until SAVE.
                    media_key = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();

                    // The mapping must be the inverse of MeidaKeyCmd_Execute: for example M1
                    // writes data 2, and data 2 checks slot 1. The check order is 0, 2, 4, 1, 8,
                    // 16 and so on.
                    if (media_key.index == 1)
                    {
                        // A data value not listed, for example 3, leaves every flag false, so the
                        // page opens with nothing checked.
                        switch (media_key.data)
                        {
                            case 0:
                                mediaKey_Checked[0] = true;
                                break;
                            case 2:
                                mediaKey_Checked[1] = true;
                                break;
                            case 4:
                                mediaKey_Checked[2] = true;
                                break;
                            case 1:
                                mediaKey_Checked[3] = true;
                                break;
                            case 8:
                                mediaKey_Checked[4] = true;
                                break;
                            case 16:
                                mediaKey_Checked[5] = true;
                                break;
                            case 32:
                                mediaKey_Checked[6] = true;
                                break;
                            case 64:
                                mediaKey_Checked[7] = true;
                                break;
                            case 128:
                                mediaKey_Checked[8] = true;
                                break;
                            default:
                                break;
                        }
                    }

                    // With index 2, data 8 maps to slot 10 and data 4 to slot 11, which matches
                    // what M10 and M11 write.
                    if (media_key.index == 2)
                    {
                        switch (media_key.data)
                        {
                            case 2:
                                mediaKey_Checked[9] = true;
                                break;
                            case 8:
                                mediaKey_Checked[10] = true;
                                break;
                            case 4:
                                mediaKey_Checked[11] = true;
                                break;
                            default:
                                break;
                        }
                    }

                    // The array is changed in place, so the property is raised by name to make
                    // bindings read it again.
                    SetProperty("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // Save_Changes does nothing while no device is connected. IsEnabled is left as
                    // it is and only the key selection is cleared.
                    Save_Changes();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    // Closing sends nothing; media_key edits stay only in the clone and are
                    // replaced on the next OPEN.
                    IsEnabled = false;
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                default:
                    break;
            }
        }

        public RelayCommand MeidaKeyCmd
        {
            get
            {
                return meidiaKeyCmd;
            }
            set
            {
                meidiaKeyCmd = value;
            }
        }
        /// <summary>
        /// Each parameter sets both index and data on the clone, and unknown parameters fall to
        /// default, leaving it unchanged. Any pair written here has to match a case in the OPEN
        /// switch; otherwise a saved key reopens with no flag checked.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            string para = parameter.ToString();
            switch (para)
            {
                case "M0":
                    media_key.index = 1;
                    media_key.data = 0;
                    break;
                case "M1":
                    media_key.index = 1;
                    media_key.data = 2;
                    break;
                case "M2":
                    media_key.index = 1;
                    media_key.data = 4;
                    break;
                case "M3":
                    media_key.index = 1;
                    media_key.data = 1;
                    break;
                case "M4":
                    media_key.index = 1;
                    media_key.data = 8;
                    break;
                case "M5":
                    media_key.index = 1;
                    media_key.data = 16;
                    break;
                case "M6":
                    media_key.index = 1;
                    media_key.data = 32;
                    break;
                case "M7":
                    media_key.index = 1;
                    media_key.data = 64;
                    break;
                case "M8":
                    media_key.index = 1;
                    media_key.data = 128;
                    break;
                case "M9":
                    media_key.index = 2;
                    media_key.data = 2;
                    break;
                case "M10":
                    media_key.index = 2;
                    media_key.data = 8;
                    break;
                case "M11":
                    media_key.index = 2;
                    media_key.data = 4;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Needs conn_index other than -1, because the rows index fastConnList with it directly;
        /// Save_Changes checks this before calling. The six trigger keys and the mode come from
        /// CBKTrigViewModel.cur_cbk, not from the arguments; only the media, slot and command are
        /// passed in.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd)
        {
            ushort step;
            for (int j = 0; j < 6; j++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] = CBKTrigViewModel.Instance.cur_cbk.trig_key[j];
            }
            // After these lines, slot index in cbkProg holds the full key that the rows below
            // send, so the device and the local copy agree.
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();
            // One step value is written into all three rows, low byte at offset 3 and high byte at
            // offset 4: for example, 0x0102 gives 0x02 then 0x01.
            step = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Two rows carry the six trigger keys, three per row. Byte 2 holds the part number 1
            // or 2, and byte 6 holds the slot.
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 1] = (byte)MASTER_CMD.CBK;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 3] = (byte)step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 4] = (byte)(step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 2] = (byte)(i + 1);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 6] = index;
                // Row i holds keys 3i to 3i+2, each as four little-endian bytes starting at offset
                // 8. For i = 1, keys 3, 4 and 5 land at offsets 8, 12 and 16, and a key of
                // 0x00012345 is written as 45 23 01 00.
                for (int j = i * 3; j < (i * 3 + 3); j++)
                {
                    if (j < 6)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                            writeAddr, 8 + (j - i * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                            writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                            writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                            data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                            writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }

                // Each row advances writeAddr modulo 512, so the three rows use consecutive ring
                // slots and wrap from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }


            // The third row carries cmd in byte 2 instead of a part number. It also sets key_cnt
            // at offset 5 and the slot's active flag, mode, media index and media data at offsets
            // 7 to 10.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                writeAddr, 1] = (byte)MASTER_CMD.CBK;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                writeAddr, 3] = (byte)step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                writeAddr, 4] = (byte)(step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;


            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                    writeAddr, 6] = index;
            // is_actived was set to 1 at the top of this method, so this byte is 1 on every call.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            // These come from the clone stored into cbkProg above, so they equal _media_key's
            // index and data.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Nothing is reset, sent or refreshed while conn_index is -1. The slot goes through
        /// CBK_ProgReset and CBK_ModReset before the new rows are queued, and the list is refreshed
        /// only after the send rows are in the ring.
        /// </summary>
        void Save_Changes()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                // The same new_cbk_index read for the resets picks the slot written here, so
                // resets and data apply to one slot.
                SendMediaData(media_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);

                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
        #endregion
    }
}

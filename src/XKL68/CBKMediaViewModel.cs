/*
 * Lets the user choose a media action for one combo key and sends that choice to a connected
 * keyboard. Opening the page clones the key's stored media setting and ticks the matching slot in
 * the check array. Command calls then edit only that clone. Saving resets the key through
 * ComboKeyProgViewModel, writes its trigger keys, mode and media back into the shared program, and
 * queues three rows in the active connection's 512-row send ring. Unloading the page deselects the
 * key and clears every tick, because opening only sets one slot.
 */
using RenraDex.Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.XKL68
{
    public class CBKMediaViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance, created on the first get if none has been assigned; the setter can
        /// replace it, while the public constructor can still make separate instances.
        /// </summary>
        private static CBKMediaViewModel _instance = null;
        public static CBKMediaViewModel Instance
        {
            set { CBKMediaViewModel._instance = value; }
            get
            {
                if (CBKMediaViewModel._instance == null)
                {
                    CBKMediaViewModel._instance = new CBKMediaViewModel();
                }
                return CBKMediaViewModel._instance;
            }
        }

        /// <summary>
        /// One flag per media choice for the view; OPEN sets at most one slot (0 to 11), and the
        /// slots are cleared only on unload.
        /// </summary>
        private bool[] _mediaKey_Checked = new bool[15];
        /// <summary>
        /// Working copy of the selected key's media (index picks a group, data the action in it);
        /// it stays apart from the stored program until SAVE copies it back.
        /// </summary>
        private MediaKey _curMedia;

        public CBKMediaViewModel()
        {
            this.MeidaKeyCmd = new RelayCommand(new Action<object>(this.MeidaKeyCmd_Execute));
        }

        public bool[] MediaKey_Checked
        {
            get { return _mediaKey_Checked; }
            set
            {
                this._mediaKey_Checked = value;
                this.OnPropertyChanged("MediaKey_Checked");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Opening the view runs the OPEN branch of PageCmd_Execute, which loads and ticks the
            // current choice.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Deselects the key and clears pressed keys before leaving, so the next open starts
            // with no key highlighted.
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();

            // OPEN never clears old ticks, so clearing every slot here keeps two choices from
            // showing as ticked on the next open; no change notice is raised for this.
            for (int i = 0; i < _mediaKey_Checked.Length; i++)
            {
                _mediaKey_Checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also works; a string naming no member throws, and a
            // null or non-string parameter throws too.
            MediaModePageCmd cmd = (MediaModePageCmd)Enum.Parse(typeof(MediaModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case MediaModePageCmd.OPEN:

                    // A clone is taken so that command clicks can change _curMedia without
                    // touching the stored key before SAVE.
                    this._curMedia = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.Clone();

                    // Maps the stored pair to a slot; for example index 1 with data 8 ticks slot
                    // 4, and index 2 with data 4 ticks slot 11. Any other index, or a data value
                    // with no case, ticks nothing.
                    if (this._curMedia.index == 1)
                    {
                        switch (this._curMedia.data)
                        {
                            case 0:
                                this._mediaKey_Checked[0] = true;
                                break;
                            case 2:
                                this._mediaKey_Checked[1] = true;
                                break;
                            case 4:
                                this._mediaKey_Checked[2] = true;
                                break;
                            case 1:
                                this._mediaKey_Checked[3] = true;
                                break;
                            case 8:
                                this._mediaKey_Checked[4] = true;
                                break;
                            case 16:
                                this._mediaKey_Checked[5] = true;
                                break;
                            case 32:
                                this._mediaKey_Checked[6] = true;
                                break;
                            case 64:
                                this._mediaKey_Checked[7] = true;
                                break;
                            case 128:
                                this._mediaKey_Checked[8] = true;
                                break;
                        }
                    }
                    else if (this._curMedia.index == 2)
                    {
                        switch (this._curMedia.data)
                        {
                            case 2:
                                this._mediaKey_Checked[9] = true;
                                break;
                            case 8:
                                this._mediaKey_Checked[10] = true;
                                break;
                            case 4:
                                this._mediaKey_Checked[11] = true;
                                break;
                        }
                    }
                    // Setting an element of the array does not raise a change notice by itself, so
                    // the whole property is announced here.
                    this.OnPropertyChanged("MediaKey_Checked");
                    this.IsEnabled = true;
                    break;
                case MediaModePageCmd.SAVE:
                    // The save only reaches the program and device when a connection is chosen;
                    // the key is deselected either way, and the page stays enabled.
                    this.MediaMappingSave();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case MediaModePageCmd.CLOSE:
                    // Only CLOSE turns the page off; _curMedia keeps its edits but is replaced by
                    // a fresh clone on the next OPEN.
                    this.IsEnabled = false;
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }

        private RelayCommand _meidaKeyCmd;
        public RelayCommand MeidaKeyCmd
        {
            get { return _meidaKeyCmd; }
            set { this._meidaKeyCmd = value; }
        }

        /// <summary>
        /// Turns a button tag into an (index, data) pair on _curMedia; for example "Ev" gives (1,
        /// 8) and "Ej2" gives (2, 4). An unknown tag leaves the pair as it was, and a null
        /// parameter throws on ToString.
        /// </summary>
        public void MeidaKeyCmd_Execute(object parameter)
        {
            switch (parameter.ToString())
            {
                case "Em":
                    this._curMedia.index = 1;
                    this._curMedia.data = 0;
                    break;
                case "Ed":
                    this._curMedia.index = 1;
                    this._curMedia.data = 1;
                    break;
                case "En":
                    this._curMedia.index = 1;
                    this._curMedia.data = 2;
                    break;
                case "Ec":
                    this._curMedia.index = 1;
                    this._curMedia.data = 4;
                    break;
                case "Ev":
                    this._curMedia.index = 1;
                    this._curMedia.data = 8;
                    break;
                case "El":
                    this._curMedia.index = 1;
                    this._curMedia.data = 16;
                    break;
                case "Ez":
                    this._curMedia.index = 1;
                    this._curMedia.data = 32;
                    break;
                case "Ex":
                    this._curMedia.index = 1;
                    this._curMedia.data = 64;
                    break;
                case "Ej":
                    this._curMedia.index = 1;
                    this._curMedia.data = 128;
                    break;
                case "Em2":
                    this._curMedia.index = 2;
                    this._curMedia.data = 2;
                    break;
                case "Ed2":
                    this._curMedia.index = 2;
                    this._curMedia.data = 8;
                    break;
                case "Ej2":
                    this._curMedia.index = 2;
                    this._curMedia.data = 4;
                    break;
            }
        }

        /// <summary>
        /// Copies the trigger setup from CBKTrigViewModel and the given media into program entry
        /// index, then writes three rows into the send ring: two rows carrying the five trigger
        /// keys, then one row with the command and the key settings.
        /// </summary>
        public void SendMediaData(MediaKey _media_key, byte index, CBK_CMD cmd)
        {
            // Exactly five trigger keys are copied, matching the five the two rows below can hold.
            for (int i = 0; i < 5; ++i)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];
            }
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.Clone();

            // The same step count goes into every row, low byte in column 3 and high byte in
            // column 4; for example 0x0102 gives 0x02 then 0x01.
            ushort cnt_step = ComboKeyProgViewModel.Instance.UpdateCntStep();
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt_step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt_step >> 8);
                // Column 2 numbers the trigger rows 1 and 2, while the last row puts the command
                // there instead.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = Convert.ToByte(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // Row i carries keys 3i to 3i+2, four bytes each with the low byte first, from
                // column 8; row 0 holds keys 0 to 2 in columns 8 to 19, and row 1 holds keys 3 and
                // 4 in columns 8 to 15.
                for (byte j = (byte)(i * 3); j < ((byte)(i * 3) + 3); j++)
                {
                    // Key 5 would fall in row 1 but does not exist, so only five keys are written
                    // and columns 16 to 19 of row 1 are left as they were.
                    if (j < 5)
                    {
                        // For example, a key value of 0x00012345 in row 1, slot 0 writes 0x45,
                        // 0x23, 0x01 and 0x00 to columns 8 to 11.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }
                // Moves to the next row of the ring; the modulo wraps row 511 back to 0, so a full
                // ring writes over its oldest rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // The last row sends the settings just stored in the program: the active flag, mode
            // and media index and data in columns 7 to 10.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt_step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt_step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;  //按键数量
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;
            // The write address ends one past this row, so the next caller starts on a fresh row.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        private void MediaMappingSave()
        {
            // A conn_index of -1 marks no chosen connection; then nothing is reset, sent or
            // refreshed.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // The key index is cast to byte, so values above 255 wrap. Both resets run before
                // SendMediaData, so the trigger keys, mode, media and active flag it writes are
                // the last values set on that program entry.
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                // CBK_SET goes into column 2 of the last row; the working copy is cloned again
                // inside, so later edits to _curMedia do not reach the stored entry.
                this.SendMediaData(this._curMedia, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                // The list is refreshed last, after the program entry holds the new media setting.
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
    }
}

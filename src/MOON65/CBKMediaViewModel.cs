/*
 * Assigns a media function to one programmed combo key and writes that key into the connected
 * device's send buffer. On OPEN, the page clones the media setting of the entry at
 * ComboKeyProgViewModel.Instance.new_cbk_index into tmpmedia and ticks the matching flag in
 * MediaKey_Checked. MeidaKeyCmd then overwrites tmpmedia from the chosen function's name. SAVE
 * copies tmpmedia, plus the trigger keys and mode held by CBKTrigViewModel, into the program entry
 * and queues three rows in the HID send ring buffer. State is shared through singleton view
 * models, so OPEN must run before MeidaKeyCmd or SAVE touch tmpmedia.
 */
using System;

namespace RenraDex.Keyboard.MOON65
{
    public class CBKMediaViewModel : Helpers.ViewModelBase
    {
        private static CBKMediaViewModel _instance;
        /// <summary>
        /// Created lazily on first read. The setter can replace the instance, and storing null
        /// makes the next read build a fresh one.
        /// </summary>
        public static CBKMediaViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CBKMediaViewModel();
                }

                return _instance;
            }

            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// One flag per selectable media function, indexed by the numeric value of a media_key_cmd
        /// member. Those values must stay below 15, the array length, or OPEN throws
        /// IndexOutOfRangeException. Elements are written in place, so the property setter's change
        /// notification does not fire for them.
        /// </summary>
        private bool[] _MediaKey_Checked = new bool[15];
        /// <summary>
        /// Working copy edited by MeidaKeyCmd_Execute. It is a clone taken on OPEN, so edits reach
        /// the program entry only when SAVE passes it to SendMediaData, which stores a further
        /// clone.
        /// </summary>
        private media_key tmpmedia;

        private Helpers.RelayCommand _meidaKeyCmd;

        public Helpers.RelayCommand MeidaKeyCmd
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

        public CBKMediaViewModel()
        {
            // Every execution of this command goes to MeidaKeyCmd_Execute with the command
            // parameter, which names the chosen media function.
            MeidaKeyCmd = new Helpers.RelayCommand(MeidaKeyCmd_Execute);
        }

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

        public override void LoadedCmd_Execute(object parameter)
        {
            // Passes "OPEN" to PageCmd, the same string PageCmd_Execute parses to load tmpmedia
            // and tick the current flag.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Drops the key selection and the key-down state, then resets every media flag. OPEN
            // only ever sets flags, so this loop is what keeps a previous choice from staying
            // ticked.
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            ComboKeyProgViewModel.Instance.KeyDownClear();
            for (int i = 0; i < MediaKey_Checked.Length; i++)
            {
                MediaKey_Checked[i] = false;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A string that names no media_key_page_cmd member makes
            // Enum.Parse throw ArgumentException, and a non-string parameter fails the cast with
            // InvalidCastException.
            media_key_page_cmd cmd = (media_key_page_cmd)Enum.Parse(typeof(media_key_page_cmd), (string)parameter, true);
            switch (cmd)
            {
                case media_key_page_cmd.OPEN:
                    // Clones the media value of the entry being edited, so changes made before
                    // SAVE leave the stored program untouched.
                    tmpmedia = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].media.clone();
                    // The index byte picks the group (MEDIA_KEY_01 or MEDIA_KEY_02) and the data
                    // byte picks the function within it. A flag is ticked only when both bytes
                    // match a listed pair; any other value leaves every flag as it was. For
                    // example, index MEDIA_KEY_02 with data MEDIA_KEY_02_BROWSER_BACK sets
                    // MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_02_BROWSER_BACK].
                    if (tmpmedia.index == Convert.ToByte(media_key_cmd.MEDIA_KEY_01))
                    {
                        switch ((media_key_value)tmpmedia.data)
                        {
                            case media_key_value.MEDIA_KEY_01_MUTE:
                                MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_01_MUTE] = true;
                                break;
                            case media_key_value.MEDIA_KEY_01_VOLUME_DOWN:
                                MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_01_VOLUME_DOWN] = true;
                                break;
                            case media_key_value.MEDIA_KEY_01_VOLUME_UP:
                                MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_01_VOLUME_UP] = true;
                                break;
                            case media_key_value.MEDIA_KEY_01_PLAY_PAUSE:
                                MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_01_PLAY_PAUSE] = true;
                                break;
                            case media_key_value.MEDIA_KEY_01_NEXT:
                                MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_01_NEXT] = true;
                                break;
                            case media_key_value.MEDIA_KEY_01_PREVIOUS:
                                MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_01_PREVIOUS] = true;
                                break;
                            case media_key_value.MEDIA_KEY_01_STOP:
                                MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_01_STOP] = true;
                                break;
                            case media_key_value.MEDIA_KEY_01_MENU:
                                MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_01_MENU] = true;
                                break;
                            case media_key_value.MEDIA_KEY_01_EMAIL:
                                MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_01_EMAIL] = true;
                                break;
                        }
                    }
                    else if (tmpmedia.index == Convert.ToByte(media_key_cmd.MEDIA_KEY_02))
                    {
                        switch ((media_key_value)tmpmedia.data)
                        {
                            case media_key_value.MEDIA_KEY_02_BROWSER_HOME:
                                MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_02_BROWSER_HOME] = true;
                                break;
                            case media_key_value.MEDIA_KEY_02_BROWSER_BACK:
                                MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_02_BROWSER_BACK] = true;
                                break;
                            case media_key_value.MEDIA_KEY_02_BROWSER_FORWARD:
                                MediaKey_Checked[(int)media_key_cmd.MEDIA_KEY_02_BROWSER_FORWARD] = true;
                                break;
                        }
                    }
                    // The array elements were changed in place above, so the notification is
                    // raised by hand for bindings to see the new flag.
                    RaisePropertyChanged("MediaKey_Checked");
                    IsEnabled = true;
                    break;
                // Stores and queues the edit, then deselects the current key. Unlike CLOSE, it
                // leaves IsEnabled unchanged.
                case media_key_page_cmd.SAVE:
                    MediaKey_Save();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                // Disables the page and drops the key selection without saving. tmpmedia keeps its
                // edits until the next OPEN replaces it.
                case media_key_page_cmd.CLOSE:
                    IsEnabled = false;
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }

        public void MeidaKeyCmd_Execute(object parameter)
        {
            // Calling ToString on a null parameter throws NullReferenceException. A name not
            // listed below leaves tmpmedia unchanged. Each case sets the group in index and the
            // function in data, and none of them update MediaKey_Checked.
            string evt = parameter.ToString();

            switch (evt)
            {
                case "MEDIA_KEY_01_MUTE":
                    tmpmedia.index = (byte)media_key_cmd.MEDIA_KEY_01;
                    tmpmedia.data = (byte)media_key_value.MEDIA_KEY_01_MUTE;
                    break;
                case "MEDIA_KEY_01_VOLUME_DOWN":
                    tmpmedia.index = (byte)media_key_cmd.MEDIA_KEY_01;
                    tmpmedia.data = (byte)media_key_value.MEDIA_KEY_01_VOLUME_DOWN;
                    break;
                case "MEDIA_KEY_01_VOLUME_UP":
                    tmpmedia.index = (byte)media_key_cmd.MEDIA_KEY_01;
                    tmpmedia.data = (byte)media_key_value.MEDIA_KEY_01_VOLUME_UP;
                    break;
                case "MEDIA_KEY_01_PLAY_PAUSE":
                    tmpmedia.index = (byte)media_key_cmd.MEDIA_KEY_01;
                    tmpmedia.data = (byte)media_key_value.MEDIA_KEY_01_PLAY_PAUSE;
                    break;
                case "MEDIA_KEY_01_NEXT":
                    tmpmedia.index = (byte)media_key_cmd.MEDIA_KEY_01;
                    tmpmedia.data = (byte)media_key_value.MEDIA_KEY_01_NEXT;
                    break;
                case "MEDIA_KEY_01_PREVIOUS":
                    tmpmedia.index = (byte)media_key_cmd.MEDIA_KEY_01;
                    tmpmedia.data = (byte)media_key_value.MEDIA_KEY_01_PREVIOUS;
                    break;
                case "MEDIA_KEY_01_STOP":
                    tmpmedia.index = (byte)media_key_cmd.MEDIA_KEY_01;
                    tmpmedia.data = (byte)media_key_value.MEDIA_KEY_01_STOP;
                    break;
                case "MEDIA_KEY_01_MENU":
                    tmpmedia.index = (byte)media_key_cmd.MEDIA_KEY_01;
                    tmpmedia.data = (byte)media_key_value.MEDIA_KEY_01_MENU;
                    break;
                case "MEDIA_KEY_01_EMAIL":
                    tmpmedia.index = (byte)media_key_cmd.MEDIA_KEY_01;
                    tmpmedia.data = (byte)media_key_value.MEDIA_KEY_01_EMAIL;
                    break;
                case "MEDIA_KEY_02_BROWSER_HOME":
                    tmpmedia.index = (byte)media_key_cmd.MEDIA_KEY_02;
                    tmpmedia.data = (byte)media_key_value.MEDIA_KEY_02_BROWSER_HOME;
                    break;
                case "MEDIA_KEY_02_BROWSER_BACK":
                    tmpmedia.index = (byte)media_key_cmd.MEDIA_KEY_02;
                    tmpmedia.data = (byte)media_key_value.MEDIA_KEY_02_BROWSER_BACK;
                    break;
                case "MEDIA_KEY_02_BROWSER_FORWARD":
                    tmpmedia.index = (byte)media_key_cmd.MEDIA_KEY_02;
                    tmpmedia.data = (byte)media_key_value.MEDIA_KEY_02_BROWSER_FORWARD;
                    break;
            }
        }

        public void SendMediaData(media_key _media_key, byte index, CBK_CMD cmd)
        {
            // Copies all five trigger keys from the trigger page's current combo key into the
            // program entry, marks the entry active and takes its mode. The media value is stored
            // as a clone, so later edits to _media_key do not reach the entry.
            for (int i = 0; i < 5; i++)
            {
                NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] = CBKTrigViewModel.Instance.cur_cbk.trig_key[i];
            }
            NavigationViewModel.Instance.cbkProg.key[index].is_actived = (byte)IS_KEY_ACTIVED._ACTIVED;
            NavigationViewModel.Instance.cbkProg.key[index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            NavigationViewModel.Instance.cbkProg.key[index].media = _media_key.clone();

			// One segment count is taken here and written into all three rows below.
			ushort cmd_seg_cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();

			// Two trigger rows are written. Byte 0 is 0x08, byte 1 is the CBK master command, byte
			// 2 is the page number 1 or 2, bytes 3 and 4 hold the segment count low byte first,
			// and byte 6 holds the key index.
			for (byte page = 0; page < 2; page++)
			{
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(cmd_seg_cnt & 0xFF);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((cmd_seg_cnt >> 8) & 0xFF);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(page + 1);
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
				// Page 0 covers trig_key 0 to 2 and page 1 covers 3 to 5, with 5 skipped because
				// only five keys exist. Each key takes four bytes, least significant first,
				// starting at offset 8. For example, trig_key[4] on page 1 starts at 8 + (4 - 3) *
				// 4 = 12 and fills bytes 12 to 15.
				for (int i = page * 3; i < (page * 3) + 3; i++)
				{
					if (i < 5)
					{
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + ((i - (3 * page)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] & 0xFF);
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + ((i - (3 * page)) * 4)] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 8) & 0xFF);
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + ((i - (3 * page)) * 4)] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 16) & 0xFF);
						NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + ((i - (3 * page)) * 4)] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 24) & 0xFF);
					}
				}

				// writeAddr indexes rows of a 512-row ring, and the modulo wraps it. Starting at
				// 510, the three rows go to 510, 511 and 0, and writeAddr ends at 1.
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
				NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

			}

			// The final row carries the command. Byte 2 holds cmd in place of a page number, and
			// byte 5 holds the program's key count. Bytes 6 to 10 hold the index, active flag,
			// mode, media group and media function, all read back from the entry just filled.
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(cmd_seg_cnt & 0xFF);
			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((cmd_seg_cnt >> 8) & 0xFF);

			NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].media.index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].media.data;
            // The method only fills rows and advances writeAddr; it makes no transfer call itself.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }


        private void MediaKey_Save()
        {
            // The guard keeps SendMediaData from indexing fastConnList with -1. When it fails,
            // nothing is reset, stored or queued, yet SAVE in PageCmd_Execute still deselects the
            // key.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // Both resets for the entry run before SendMediaData fills it and queues its rows.
                // UpdateCBKList runs last, once the entry holds the new media value.
                ComboKeyProgViewModel.Instance.CBK_ProgReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                SendMediaData(tmpmedia, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
    }
}

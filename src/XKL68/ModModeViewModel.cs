/*
 * Edits what one selected physical key sends, for the XKL68 keyboard. PageCmd OPEN copies the
 * key's current mod entry into mod_key and shows it as text in DesContent. The user can then press
 * a key, which a Hook captures and a background thread passes to HookKeyProc or HookKeyboradProc,
 * or pick a mouse action through ModMouseCmd. Each of these overwrites mod_key. On SAVE,
 * SaveConfig picks a mode, stores mod_key in NavigationViewModel's key table and queues it as one
 * record in the connected device's send buffer. OPEN must run first, because it creates mod_key,
 * the worker thread and the event that wakes it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using RenraDex.Helpers;
using RenraDex.Keyboard.XKL68;

namespace RenraDex.Keyboard.XKL68
{
    public class ModModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance. It stays null until the first get, and the public setter can
        /// replace it.
        /// </summary>
        private static ModModeViewModel instance;
        /// <summary>
        /// Creates one instance lazily on first read and returns it after that. The constructor is
        /// public too, so other instances built with new are not this one.
        /// </summary>
        public static ModModeViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ModModeViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        public ModModeViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// Backing field for IsHookStop. While true, both capture handlers ignore every event from
        /// the FIFOs.
        /// </summary>
        private bool _isHookStop;
        /// <summary>
        /// Gate read by the worker thread's handlers. Unlike the other properties it raises no
        /// PropertyChanged, so bindings are not told when it changes.
        /// </summary>
        public bool IsHookStop
        {
            get { return _isHookStop; }
            set
            {
                _isHookStop = value;
            }
        }

        /// <summary>
        /// Backing field for DesContent. It holds the display name of whatever mod_key currently
        /// maps to.
        /// </summary>
        private string _desContent;
        public string DesContent
        {
            get { return _desContent; }
            set
            {
                // Also set from the worker thread in the capture handlers, so PropertyChanged can
                // be raised off the UI thread.
                _desContent = value;
                OnPropertyChanged("DesContent");
            }
        }


        /// <summary>
        /// Backing field for IsHot. At save time it decides whether the key is stored as mode 2
        /// with a repeat interval.
        /// </summary>
        private bool _isHot;
        public bool IsHot
        {
            get { return _isHot; }
            set
            {
                // Turning IsHot on resets Interval to 24. Callers that want a stored interval must
                // set Interval after IsHot, as OPEN does.
                _isHot = value;
                if (_isHot == true)
                {
                    Interval = 24;
                }
                OnPropertyChanged("IsHot");
            }
        }

        /// <summary>
        /// Backing field for Interval. It is 16 bits wide and is split into two bytes by
        /// SendModData.
        /// </summary>
        private UInt16 _interval;
        public UInt16 Interval
        {
            get { return _interval; }
            set
            {
                _interval = value;
                OnPropertyChanged("Interval");
            }
        }

        /// <summary>
        /// Replaced and cleared from the UI thread and read by thd_Run on the worker thread. While
        /// it is null the worker only sleeps.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working copy of the selected key's mod entry. It is created in OPEN and written back to
        /// the key table only by SaveConfig.
        /// </summary>
        private ModKey mod_key;
        /// <summary>
        /// Background reader of the hook FIFOs. It is started once by the first OPEN and never
        /// replaced.
        /// </summary>
        private System.Threading.Thread thd;
        /// <summary>
        /// Manual-reset event that the worker waits on. It is created in StartThread and set in
        /// OPEN, and is never reset in this class.
        /// </summary>
        private ManualResetEvent evt;

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs the same path as an explicit OPEN command.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Releases the capture hook first, so the worker stops getting new events while the
            // page tears down.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // A conn_index of -1 means no device is selected. The end-capture command is sent only
            // when a device exists and has a hidDev.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }

            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            // Going through the setter raises PropertyChanged. Setting IsHot to false leaves
            // Interval unchanged.
            if (IsHot == true)
            {
                IsHot = false;
            }

            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the string parameter case-insensitively into a ModModePageCmd. A value that
            // names no member makes Enum.Parse throw.
            ModModePageCmd enumValue = (ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);
            switch (enumValue)
            {
                case ModModePageCmd.OPEN:
                    // Takes Clone() of the stored entry, so edits made before SAVE go to mod_key
                    // rather than to the key table entry.
                    mod_key = NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    // Type 0 is a key mapping, shown by its keyRow and keyCol in keyStr. Any other
                    // type is read as a mouse action.
                    if (mod_key.type == 0)
                    {
                        DesContent = KeyList.keyStr[mod_key.keyRow, mod_key.keyCol].ToString();
                    }
                    else
                    {
                        // Only the first nonzero mouse field is shown, checked in the order
                        // button, wheel, X, Y. This matches ModMouseCmd_Execute, which leaves
                        // exactly one of them nonzero.
                        if (mod_key.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[mod_key.mouseButton];
                        }
                        else if (mod_key.mouseWheel != 0)
                        {
                            // The wheel byte is read as signed. For example 0xFF becomes -1 and
                            // shows wheel-down, while 1 shows wheel-up.
                            if ((sbyte)mod_key.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if (mod_key.mouseX != 0)
                        {
                            // The 16-bit movement is read as signed. For example 0xFFF8 becomes -8
                            // and shows left, while 8 shows right.
                            if ((Int16)mod_key.mouseX > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (mod_key.mouseY != 0)
                        {
                            // Same signed reading on Y. A positive value shows down and a negative
                            // one such as 0xFFF8 (-8) shows up.
                            if ((Int16)mod_key.mouseY > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            } 
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                    }
                    if (mod_key.mode == 2)
                    {
                        // IsHot is set before Interval because the IsHot setter forces Interval to
                        // 24. The reverse order would lose the stored interval.
                        IsHot = true;
                        Interval = mod_key.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }
                    // Indexes fastConnList with conn_index directly. Unlike UnloadedCmd_Execute,
                    // this path does not check conn_index for -1.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    // StartThread must run before evt.Set() below, because it is what creates evt.
                    // Later OPENs reuse the running thread.
                    if (thd == null)
                    {
                        StartThread();
                    }
                    // The new hook becomes visible to the worker through the hook field once evt
                    // is set.
                    hook = new Hook(HookMode.KB);
                    evt.Set();
                    this.IsEnabled = true;

                    break;

                case ModModePageCmd.SAVE:
                    // Stops capture before saving, so no key event can overwrite mod_key while
                    // SaveConfig reads it.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    // SaveConfig does nothing if no device is connected. The key is still
                    // deselected below either way.
                    SaveConfig();

                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }

                    break;

                case ModModePageCmd.CLOSE:
                    // Unlike SAVE, CLOSE discards mod_key's edits: nothing is written to the key
                    // table or the device.
                    this.IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            };
        }

        private RelayCommand _modMouseCmd;
        public RelayCommand ModMouseCmd
        {
            get { return _modMouseCmd; }
            set { _modMouseCmd = value; }
        }

        /// <summary>
        /// Sets mod_key to a mouse action. It relies on OPEN having created mod_key.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            // Clears every mouse field first, so exactly one field is nonzero for a known
            // parameter. For an unknown parameter all are zero and DesContent is left as it was.
            mod_key.type = 1;
            mod_key.mouseButton = 0;
            mod_key.mouseWheel = 0;
            mod_key.mouseY = 0;
            mod_key.mouseX = 0;
            switch (parameter.ToString())
            {
                case "left":
                    // Button values 1, 2 and 4 are stored in mouseButton and are also used as
                    // indexes into mouseStr.
                    mod_key.mouseButton = 1;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "right":
                    mod_key.mouseButton = 2;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "middle":
                    mod_key.mouseButton = 4;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "wheelup":
                    mod_key.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "wheeldown":
                    // Stored as a byte. 0xFF reads back as -1 through the sbyte cast in OPEN.
                    mod_key.mouseWheel = 0xFF;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "up":
                    // Stored as a 16-bit value. 0xFFF8 reads back as -8 through the Int16 cast in
                    // OPEN, so up is a step of 8 in the negative direction.
                    mod_key.mouseY = 0xFFF8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "down":
                    mod_key.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "left1":
                    // Same encoding on X: 0xFFF8 is -8 for left, and 8 is right.
                    mod_key.mouseX = 0xFFF8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "right1":
                    mod_key.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
                default:
                    break;
            };
        }

        /// <summary>
        /// Runs on the worker thread for each type-0 entry in hookFIFO. wParam 0x0100 and 0x0104
        /// are handled as key-down and 0x0101 and 0x0105 as key-up, and any other value is ignored.
        /// </summary>
        void HookKeyProc(int wParam, int hwnd)
        {
            if (!IsHookStop)
            {
                if ((wParam == 0x0100) || (wParam == 0x0104))
                {
                    // The low byte of hwnd indexes VK_TO_INDEX for a row and column. A value of
                    // 0xFF in either one marks a code with no cell, and that event is dropped.
                    byte row = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];
                    if ((row != 0xFF) && (col != 0xFF))
                    {

                        mod_key.type = 0;
                        // EnterDetected receives row and col by ref and may change them. mod_key
                        // and the highlighted cell use the values after that call.
                        KeyList.EnterDetected(hwnd, ref row, ref col);
                        mod_key.keyRow = row;
                        mod_key.keyCol = col;

                        DesContent = KeyList.keyStr[row, col].ToString();
                        // Dispatcher.Invoke blocks the worker until the UI thread has set
                        // IsKeyDown.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }

                else if ((wParam == 0x0101) || (wParam == 0x0105))
                {
                    byte row = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];
                    if ((row != 0xFF) && (col != 0xFF))
                    {

                        // The release path calls EnterDetected with the same hwnd as the press, so
                        // the same grid cell is cleared. mod_key is not touched on release.
                        KeyList.EnterDetected(hwnd, ref row, ref col);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Handles entries from clickKeyboardFIFO, which already carry a row and column, so no
        /// VK_TO_INDEX lookup is done. A state of 1 is a press and any other value a release.
        /// </summary>
        void HookKeyboradProc(byte state, byte row, byte col)
        {
            if (!IsHookStop)
            {
                if (state == 1)
                {
                    mod_key.type = 0;
                    mod_key.keyRow = row;
                    mod_key.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    });
                }               
            }
        }

        /// <summary>
        /// Creates evt unsignaled, so the new thread blocks in WaitOne until OPEN calls Set.
        /// </summary>
        void StartThread()
        {
            evt = new ManualResetEvent(false);
            thd = new System.Threading.Thread(thd_Run);
            thd.Priority = ThreadPriority.BelowNormal;
            thd.Start();
        }

        /// <summary>
        /// Writes one record for the key at phy_row and phy_col into the current device's send
        /// buffer, at row writeAddr. It sends nothing itself and has no null or -1 check on the
        /// connection.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte phy_row, byte phy_col,PROG_CMD prog_cmd)
        {
            // Bytes 0 and 1 are fixed values, and byte 2 is prog_cmd. Bytes 4 and 5 hold the step
            // count from UpdateAllStep, low byte first. For example, 0x0123 steps gives 0x23 then
            // 0x01.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            UInt16 steps = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(steps);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(steps >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            // Byte 6 is the physical row and byte 7 the physical column, written in that order in
            // the record even though col is assigned first.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;

            // The key's locked value goes into the upper four bits of byte 8, with zero in the
            // lower four. For example, a locked value of 1 gives 0x10.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | 0);

            // Byte 9 is the type and byte 16 the mode. Bytes 10 to 15 depend on the type, and for
            // any type other than 0 or 1 they are left as they were in that buffer row.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _mod_key.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = _mod_key.mode;
            if (_mod_key.type == 0)
            {
                // Key mappings use bytes 10 and 11 for keyRow and keyCol. Bytes 12 to 15 are not
                // rewritten on this path.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.keyCol;
            }
            else if (_mod_key.type == 1)
            {
                // Mouse actions use byte 10 for the button and bytes 11 to 14 for X then Y, each
                // low byte first, and byte 15 for the wheel. For example, X = 0xFFF8 gives 0xF8
                // then 0xFF.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)_mod_key.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(_mod_key.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)_mod_key.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(_mod_key.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = _mod_key.mouseWheel;
            }
            // The interval goes in bytes 17 and 18, low byte first, for every type and mode.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(_mod_key.interval);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(_mod_key.interval >> 8);

            // Moves to the next buffer row and wraps at 512, so a write at row 511 is followed by
            // one at row 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Commits mod_key to the selected key and queues it for the device. It does nothing while
        /// conn_index is -1.
        /// </summary>
        void SaveConfig()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;
                // Resets the key's prog and media settings before the mod entry is stored.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // Picks the mode. Hot keys get mode 2 with the current Interval. Otherwise the
                // mode is 0 only for a type-0 mapping whose keyCol equals curPhyCol and whose
                // keyRow equals curPhyRow + 1, and 1 in every other case. For example, with
                // curPhyRow 2 and curPhyCol 5, key 3,5 gives mode 0 and key 2,5 gives mode 1.
                if (IsHot == true)
                {
                    mod_key.mode = 2;
                    mod_key.interval = Interval;
                }
                else
                {
                    if ((mod_key.keyCol != FullKeyProgViewModel.Instance.curPhyCol) ||
                        (mod_key.keyRow != FullKeyProgViewModel.Instance.curPhyRow + 1) || (mod_key.type == 1))
                    {
                        mod_key.mode = 1;
                    }
                    else
                    {
                        mod_key.mode = 0;
                    }
                }
                // The table is updated before SendModData, which reads this key's locked value
                // from the same table.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = mod_key;
                SendModData(mod_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                // Runs after the record is queued, to refresh how this key is shown.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

        /// <summary>
        /// Worker loop. It waits on evt, which stays set after the first OPEN, and then takes at
        /// most one entry from each FIFO per pass, followed by a 1 ms sleep.
        /// </summary>
        void thd_Run()
        {
            while (true)
            {
                evt.WaitOne();
                Hook hook = this.hook;
                // hook is replaced and set to null from the UI thread, so it is read once per pass
                // into a local, and the null check and the reads below see the same value.
                if (hook != null)
                {
                    // Equal read and write addresses mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            HookKeyProc(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        // Advances the read address only after the handler returns, wrapping at
                        // MAX_PROG_STEP. The same rule applies to clickKeyboardFIFO below.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            HookKeyboradProc(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // Keeps the loop from spinning at full speed while the FIFOs are empty or hook is
                // null.
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}

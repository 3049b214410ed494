/*
 * Runs the page that picks the output (the "mod") for one combo-key slot, taking either a physical
 * keystroke, a click on the on-screen keyboard, or a mouse action chosen through ModMouseCmd. OPEN
 * clones the slot's ModKey into _modKey, shows its description, puts the device into hook mode,
 * starts the worker thread on the first call and creates a keyboard Hook. The worker thread drains
 * the hook's two ring buffers and writes each pressed key into _modKey and DesContent. SAVE copies
 * the trigger keys and the edited _modKey into cbkProg, then queues three HID packets in the
 * device's send ring. _modKey and the hook field are shared between the UI thread and the worker
 * thread.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.XKL68
{
    /// <summary>
    /// Keeps a single working copy of the slot's output, so edits stay local until SAVE writes them
    /// back.
    /// </summary>
    public class CBKModViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it is created on first read and can be replaced through the
        /// setter.
        /// </summary>
        private static CBKModViewModel _instance;

        /// <summary>
        /// While true, both bKeyProc and ClickKey ignore all input; changing it raises no property
        /// notification.
        /// </summary>
        private bool _isHookStop;
        private string _desContent;
        private bool _isHot;
        /// <summary>
        /// Repeat interval for speed mode; it goes to the device as two little-endian bytes at
        /// offsets 17 and 18.
        /// </summary>
        private UInt16 _interval;

        /// <summary>
        /// OPEN replaces this, and SAVE, CLOSE and unload set it to null; the worker thread copies
        /// it into a local before each pass.
        /// </summary>
        public Hook hook;

        private RelayCommand _modMouseCmd;
        /// <summary>
        /// Cloned from cbkProg on OPEN and cloned back by XKL68BackData, so the stored program
        /// changes only on SAVE.
        /// </summary>
        private ModKey _modKey;

        /// <summary>
        /// Created once by HookInit; later OPENs check it to avoid starting a second worker.
        /// </summary>
        private Thread myThread;
        /// <summary>
        /// Starts unsignalled, so the worker blocks until the first OPEN; nothing in this class
        /// resets it, so once set the worker keeps polling.
        /// </summary>
        private ManualResetEvent mSignal;

        public static CBKModViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CBKModViewModel();
                }

                return _instance;
            }
            set { _instance = value; }
        }

        public CBKModViewModel()
        {
            // Binds the mouse-choice buttons to ModMouseCmd_Execute; the other page commands come
            // from ViewModelBase.
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        public bool IsHookStop
        {
            get
            {
                return _isHookStop;
            }
            set
            {
                _isHookStop = value;
            }
        }

        public string DesContent
        {
            get { return _desContent; }

            set
            {
                _desContent = value;
                OnPropertyChanged("DesContent");
            }
        }

        public bool IsHot
        {
            get { return _isHot; }

            // Turning speed mode on resets Interval to 24, so any caller that wants another value
            // must assign Interval after IsHot, as OPEN does.
            set
            {
                _isHot = value;

                if (_isHot)
                {
                    Interval = 24;
                }

                OnPropertyChanged("IsHot");
            }
        }

        public UInt16 Interval
        {
            get { return _interval; }

            set
            {
                _interval = value;
                OnPropertyChanged("Interval");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Each page load runs the OPEN branch, which reloads _modKey from the currently
            // selected slot.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Tears down the capture state without saving: drops the hook, tells the device hook mode
        /// has ended, deselects the key, leaves speed mode and clears the key-down highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // conn_index of -1 means no device is selected; it is checked before indexing
            // fastConnList.
            if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            // The guard skips a needless property-change event when speed mode is already off.
            if (IsHot)
            {
                IsHot = false;
            }

            ComboKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is parsed case-insensitively, so "open" and "OPEN" both match;
            // a name outside ModModePageCmd makes Enum.Parse throw.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    // A clone, so key presses captured later do not touch cbkProg until SAVE.
                    _modKey = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();

                    // Keyboard outputs are described by row and column. For mouse outputs the
                    // first non-zero field wins, in the order button, wheel, X, Y; if all are
                    // zero, DesContent keeps its previous text.
                    if (_modKey.type == (int)ModType.MOD_KEYBOARD)
                    {
                        DesContent = KeyList.keyStr[_modKey.keyRow, _modKey.keyCol].ToString();
                    }
                    else
                    {
                        if (_modKey.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[_modKey.mouseButton];
                        }
                        else if (_modKey.mouseWheel != 0)
                        {
                            // The wheel is stored as a byte, so a stored 0xFF becomes -1 here and
                            // selects wheel down.
                            if ((SByte)_modKey.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if (_modKey.mouseX != 0)
                        {
                            // X and Y are stored as UInt16, so 0xFFF8 becomes -8 here and selects
                            // left (or up for Y).
                            if ((Int16)_modKey.mouseX > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (_modKey.mouseY != 0)
                        {
                            if ((Int16)_modKey.mouseY > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                    }

                    if (_modKey.mode == (int)KeyModType.MOD_SPEED)
                    {
                        // Must come before Interval: setting IsHot to true writes 24, and the next
                        // line replaces it with the stored value.
                        IsHot = true;
                        Interval = _modKey.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }

                    // Requires conn_index to point at an entry of fastConnList; only hidDev is
                    // null-checked here.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }

                    // The worker thread is started once and reused by every later OPEN.
                    if (myThread == null)
                    {
                        HookInit();
                    }
                    // A keyboard-mode hook is created, and then the signal releases the worker,
                    // which reads this.hook on its next pass.
                    hook = new Hook(HookMode.KB);
                    mSignal.Set();
                    IsEnabled = true;
                    break;
                case ModModePageCmd.SAVE:
                    // The hook is dropped before saving, so no captured key can change _modKey
                    // while it is being written back.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SaveMod();

                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case ModModePageCmd.CLOSE:
                    // CLOSE discards edits: _modKey is never copied back, so cbkProg keeps its old
                    // output.
                    IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }

        public RelayCommand ModMouseCmd
        {
            get { return _modMouseCmd; }
            set { _modMouseCmd = value; }
        }

        /// <summary>
        /// Switches the output to the mouse and clears all four mouse fields, so only one is
        /// non-zero; this matches the single-field order OPEN reads back. An unknown parameter
        /// leaves a mouse output with every field zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            _modKey.type = (byte)ModType.MOD_MOUSE;
            _modKey.mouseButton = 0;
            _modKey.mouseWheel = 0;
            _modKey.mouseY = 0;
            _modKey.mouseX = 0;

            switch (parameter.ToString())
            {
                case "L":
                    // Button codes 1, 2 and 4 are also the mouseStr indexes used for their text,
                    // so OPEN can look them up directly.
                    _modKey.mouseButton = 1;
                    DesContent = KeyList.mouseStr[_modKey.mouseButton];
                    break;

                case "R":
                    _modKey.mouseButton = 2;
                    DesContent = KeyList.mouseStr[_modKey.mouseButton];
                    break;

                case "M":
                    _modKey.mouseButton = 4;
                    DesContent = KeyList.mouseStr[_modKey.mouseButton];
                    break;

                case "WU":
                    _modKey.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;

                case "WD":
                    // -1 stored as a byte is 0xFF, which OPEN reads back through the SByte cast as
                    // a negative value, meaning wheel down.
                    _modKey.mouseWheel = unchecked((byte)-1);
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;

                case "MU":
                    // Each move is 8 units; -8 as UInt16 is 0xFFF8, and a negative Y means up,
                    // matching the Int16 check in OPEN.
                    _modKey.mouseY = unchecked((UInt16)(-8));
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;

                case "MD":
                    _modKey.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;

                case "ML":
                    _modKey.mouseX = unchecked((UInt16)(-8));
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;

                case "MR":
                    _modKey.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }

        /// <summary>
        /// Runs on the worker thread for each hook entry. The low byte of the key code indexes
        /// VK_TO_INDEX; a row or column of 0xff means the key is not on this layout, and the entry
        /// is dropped. Only key-down changes _modKey; key-up only clears the on-screen highlight.
        /// </summary>
        private void bKeyProc(int Msg, int vkCode)
        {
            byte row, col;

            if (IsHookStop == false)
            {
                if ((Msg == Hook.WM_KEYDOWN) || (Msg == Hook.WM_SYSKEYDOWN))
                {
                    // Masking with 0xff keeps the index within the table's 256 rows whatever the
                    // key code holds.
                    row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                    if ((row != 0xff) && (col != 0xff))
                    {
                        _modKey.type = (byte)ModType.MOD_KEYBOARD;
                        // Called with row and column by reference, so the adjusted position is
                        // what gets stored and highlighted.
                        KeyList.EnterDetected(vkCode, ref row, ref col);
                        _modKey.keyRow = row;
                        _modKey.keyCol = col;
                        DesContent = KeyList.keyStr[row, col].ToString();

                        // Invoke is synchronous, so the worker waits until the UI thread has
                        // applied the highlight before it reads the next entry.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                else if ((Msg == Hook.WM_KEYUP) || (Msg == Hook.WM_SYSKEYUP))
                {
                    row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                    if ((row != 0xff) && (col != 0xff))
                    {
                        KeyList.EnterDetected(vkCode, ref row, ref col);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Same as the key-down and key-up handling in bKeyProc, but row and column arrive already
        /// resolved from the click FIFO; state 1 is a press and any other value is a release.
        /// </summary>
        private void ClickKey(byte state, byte row, byte col)
        {
            if (IsHookStop == false)
            {
                if (state == 1)
                {
                    _modKey.type = (byte)ModType.MOD_KEYBOARD;
                    _modKey.keyRow = row;
                    _modKey.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    });
                }
            }
        }

        #region 线程
        private void HookInit()
        {
            mSignal = new ManualResetEvent(false);
            myThread = new Thread(SerialThreadProcedure);
            // Below-normal priority keeps the 1 ms polling loop from competing with the UI thread.
            myThread.Priority = ThreadPriority.BelowNormal;
            myThread.Start();
        }
        #endregion

        /// <summary>
        /// Writes three consecutive slots of the device's 512-slot send ring, all read from
        /// cbkProg.key[index], so XKL68BackData must run first. Each slot starts with 8 and 13,
        /// carries the same counter from UpdateCntStep as little-endian bytes 3 and 4, and has the
        /// slot index in byte 6.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte index, CBK_CMD cmd)
        {
            UInt16 crc = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Two trigger packets, with byte 2 set to 1 and then 2. Packet 1 carries
            // trig_key[0..2] at bytes 8–19. Packet 2 carries trig_key[3] at byte 8 and trig_key[4]
            // at byte 12, because j=5 is skipped by the j<5 check. Each UInt32 is written
            // little-endian.
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)crc;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(crc >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                for (int j = i * 3; j < (i * 3 + 3); j++)
                {
                    if (j < 5)
                    {
                        // Offset is 8 plus four times the position within this packet; for example
                        // i=1, j=4 gives 8+(4-3)*4 = 12.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }

                // Advances to the next slot and wraps from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // The third packet carries the command and the output: byte 2 the command, byte 5
            // key_cnt, byte 7 is_actived, byte 8 the key mode, byte 9 the output type and byte 16
            // the output mode.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)crc;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(crc >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].mod.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[index].mod.mode;

            // Bytes 10–15 depend on the output type: a keyboard output uses row and column at 10
            // and 11; a mouse output uses button at 10, X at 11–12, Y at 13–14 (both
            // little-endian) and wheel at 15.
            if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == (byte)ModType.MOD_KEYBOARD)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol;
            }
            else if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == (byte)ModType.MOD_MOUSE)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel;
            }

            // The interval is always sent, even when the output mode is general and not speed.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.interval;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Writes the page's edits into the selected slot of cbkProg. The trigger array is cloned
        /// from CBKTrigViewModel so later edits there do not alias the stored program. The slot is
        /// marked active in MOD mode, and the output mode and interval are taken from IsHot and
        /// Interval.
        /// </summary>
        private void XKL68BackData()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (UInt32[])((CBKTrigViewModel.Instance.cur_cbk.trig_key).Clone());

            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;

            if (IsHot)
            {
                _modKey.mode = (byte)KeyModType.MOD_SPEED;
                _modKey.interval = Interval;
            }
            else
            {
                _modKey.mode = (byte)KeyModType.MOD_GENERAL;
            }

            // Stored as a clone, so further changes to _modKey after saving do not reach cbkProg.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = _modKey.Clone();
        }

        /// <summary>
        /// Saves only while a device is selected. It first resets any earlier mod or media data for
        /// the slot, then copies the edits into cbkProg, queues the packets and refreshes the list.
        /// XKL68BackData must come before SendModData, because the packets are built from cbkProg.
        /// </summary>
        private void SaveMod()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lowers the main window's enabled level before the device traffic is queued.
                MainWindowViewModel.Instance.EnabledLevel--;

                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                XKL68BackData();

                SendModData(_modKey, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);

                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }

        /// <summary>
        /// Worker loop that never exits. Each pass takes at most one entry from each FIFO and then
        /// sleeps about 1 ms. Entries whose type is not 0 are still consumed, so the read position
        /// keeps pace with the writer.
        /// </summary>
        private void SerialThreadProcedure()
        {
            while (true)
            {
                mSignal.WaitOne();
                // A local copy, so setting this.hook to null on the UI thread during a pass cannot
                // cause a null dereference partway through.
                Hook hook = this.hook;

                if ((hook != null))
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's wParam is passed as the message and its hwnd field as
                            // the key code, which is the order bKeyProc expects.
                            bKeyProc(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        hook.hookFIFO.readAddr++;
                        // The read position wraps at the hook's MAX_PROG_STEP, the same size the
                        // writer wraps at.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            ClickKey(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                System.Threading.Thread.Sleep(1);
            }
        }
    }
}

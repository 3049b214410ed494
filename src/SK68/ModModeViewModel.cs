/*
 * Lets the user choose what the selected key sends instead of itself: another key, captured
 * through a keyboard hook, or a mouse action picked through ModMouseCmd. The choice is then stored
 * in the key table and queued for the connected device. OPEN copies the key's current ModKey into
 * the shared mod field, shows its description, creates a Hook and starts a polling worker thread.
 * The worker drains the hook FIFOs and rewrites mod and DesContent, while the UI thread can
 * rewrite mod through ModMouseCmd. SAVE hands mod to PageSave, and CLOSE or unloading discards the
 * hook. OPEN must run first, because mod stays null until it does.
 */
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.SK68
{
    /// <summary>
    /// Page view model for the key-remap mode. Page lifecycle and commands come from ViewModelBase
    /// overrides, and keyboard capture runs on a worker thread that this class owns.
    /// </summary>
    public class ModModeViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared instance; the setter can replace it.
        /// </summary>
        private static ModModeViewModel _Instance = null;
        /// <summary>
        /// Read by the worker thread's handlers; while true, hook events are still drained from the
        /// FIFOs but otherwise ignored.
        /// </summary>
        private bool _IsHookStop = false;
        private string _DesContent = "";
        /// <summary>
        /// Backing field for IsHot; when true, PageSave stores the mapping as mode 2 together with
        /// Interval.
        /// </summary>
        private bool _IsHot = false;
        /// <summary>
        /// Repeat interval saved with a mode-2 mapping; PageSave sends it as two little-endian
        /// bytes.
        /// </summary>
        private ushort _Interval = 0;
        /// <summary>
        /// Current capture hook, or null when none is active. The worker thread copies this
        /// reference once per pass, so clearing it here only stops polling from the next pass on.
        /// </summary>
        public Hook hook;

        public static ModModeViewModel Instance
        {
            set
            {
                _Instance = value;
            }
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ModModeViewModel();
                }
                return _Instance;
            }
        }

        public ModModeViewModel()
        {
            // Binds the mouse-action buttons to ModMouseCmd_Execute, which overwrites the mouse
            // fields of mod.
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        #region Properity
        public bool IsHookStop
        {
            get
            {
                return _IsHookStop;
            }

            // Raises no PropertyChanged, so bindings do not see changes to this flag; only the
            // hook handlers read it.
            set
            {
                _IsHookStop = value;
            }
        }

        public string DesContent
        {
            get
            {
                return _DesContent;
            }

            set
            {
                _DesContent = value;
                OnPropertyChanged("DesContent");
            }
        }

        public bool IsHot
        {
            get
            {
                return _IsHot;
            }

            // Switching on forces Interval to 24, so a new mode-2 mapping starts from that value.
            // OPEN sets Interval again right after setting IsHot, which keeps a stored interval
            // from being lost to this default.
            set
            {
                _IsHot = value;
                if (_IsHot)
                {
                    Interval = 24;
                }
                OnPropertyChanged("IsHot");
            }
        }

        public ushort Interval
        {
            get
            {
                return _Interval;
            }

            set
            {
                _Interval = value;
                OnPropertyChanged("Interval");
            }
        }

        #endregion
        #region Loaded和Unloaded事件处理
        /// <summary>
        /// Page load always goes through the OPEN path; the string is parsed case-insensitively
        /// into ModModePageCmd.OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        /// <summary>
        /// Teardown when the page leaves: drops the hook, signals the device if one is connected,
        /// clears the key selection, turns off IsHot and clears the on-screen key-down highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            
            // HookClear is called before the reference is nulled so the hook releases its
            // resources; the worker thread then finds null and skips polling.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // conn_index of -1 means no device is connected, so the check has to come before
            // indexing fastConnList.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            // Going through the setter raises PropertyChanged so the view drops its hot-mode
            // state.
            if (IsHot)
            {
                IsHot = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse with ignoreCase true maps "Open", "open" and so on to the same value. A
            // string that names no member throws ArgumentException before the switch is reached.
            ModModePageCmd ptype = (ModModePageCmd)(System.Enum.Parse(typeof(ModModePageCmd), (String)parameter, true));
            switch (ptype)
            {
                case ModModePageCmd.OPEN:
                    {
                        // Works on a clone, so edits made before SAVE leave the stored key table
                        // unchanged; CLOSE simply drops the clone.
                        mod = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                        // type 0 is a key mapping described by its keyStr entry; any other type is
                        // a mouse action. That action is described by the first non-zero field,
                        // checked in the order button, wheel, X, Y.
                        if (mod.type == 0)
                        {
                            DesContent = KeyList.keyStr[mod.keyRow, mod.keyCol].ToString();
                        }
                        else
                        {
                            if (mod.mouseButton != 0)
                            {
                                DesContent = KeyList.mouseStr[mod.mouseButton];
                            }
                            else if (mod.mouseWheel != 0)
                            {
                                // The wheel byte is read as signed: 1 means up and 255 casts to
                                // -1, which means down. ModMouseCmd stores these same two values.
                                if ((sbyte)(mod.mouseWheel) > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                                }
                            }
                            else if (mod.mouseX != 0)
                            {
                                // Movement is stored as an unsigned 16-bit pattern. 65528 cast to
                                // Int16 is -8, which means left; 8 means right.
                                if ((Int16)(mod.mouseX) > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];

                                }
                            }
                            else if (mod.mouseY != 0)
                            {
                                // Same signed reading for Y: 65528 gives -8, which means up, and 8
                                // means down, matching ModMouseCmd's "Up" and "Down".
                                if ((Int16)(mod.mouseY) > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                                }
                            }
                        }
                        // Mode 2 restores hot mode with its saved interval. IsHot must be set
                        // first, because its setter writes the default of 24, which the next line
                        // then replaces.
                        if (mod.mode == 2)
                        {
                            IsHot = true;
                            Interval = mod.interval;
                        }
                        else
                        {
                            IsHot = false;
                        }
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The worker thread is created once and reused across later OPENs; the
                        // KeyThread null check prevents a second thread.
                        if (KeyThread == null)
                        {
                            ThreadCreate();
                        }
                        // A fresh keyboard hook for each OPEN. The worker picks it up through the
                        // hook field once the event below lets it run.
                        hook = new Hook(HookMode.KB);
                        // The event is never reset by the code shown, so after the first OPEN the
                        // worker's WaitOne returns at once and its loop is paced by Sleep(1).
                        KeyThrdEvent.Set();
                        IsEnabled = true;
                        break;
                    }
                case ModModePageCmd.SAVE:
                    {
                        // Hook is discarded before saving so no captured key can change mod while
                        // PageSave copies and sends it.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                        PageSave();
                        if (FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                        break;
                    }

                // Leaves without saving: the clone in mod is abandoned and the key table keeps its
                // previous mapping.
                case ModModePageCmd.CLOSE:
                    {
                        IsEnabled = false;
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
                    }

                default:
                    {
                        break;
                    }
            }
        }
        #endregion

        #region Button Commands

        private Helpers.RelayCommand _ModMouseCmd;

        public Helpers.RelayCommand ModMouseCmd
        {
            get
            {
                return _ModMouseCmd;
            }

            set
            {
                _ModMouseCmd = value;
            }
        }

        /// <summary>
        /// Turns mod into a mouse action (type 1). Every mouse field is zeroed first so that only
        /// the one chosen below is non-zero, which is what OPEN's decoding expects. An unknown
        /// parameter leaves all of them zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            mod.type = 1;
            mod.mouseButton = 0;
            mod.mouseWheel = 0;
            mod.mouseY = 0;
            mod.mouseX = 0;
            switch (parameter.ToString())
            {
                case "Left":
                    {
                        // Button values 1, 2 and 4 also serve as indexes into mouseStr for the
                        // description.
                        mod.mouseButton = 1;
                        DesContent = KeyList.mouseStr[mod.mouseButton];
                        break;
                    }
                case "Right":
                    {
                        mod.mouseButton = 2;
                        DesContent = KeyList.mouseStr[mod.mouseButton];
                        break;
                    }
                case "Center":
                    {
                        mod.mouseButton = 4;
                        DesContent = KeyList.mouseStr[mod.mouseButton];
                        break;
                    }
                case "WheelUP":
                    {
                        mod.mouseWheel = 1;
                        DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                        break;
                    }
                case "WheelDown":
                    {
                        // 255 is the byte form of -1, which OPEN reads back through its sbyte cast
                        // as wheel down.
                        mod.mouseWheel = 255;
                        DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        break;
                    }
                case "Up":  //向前
                    {
                        // 65528 is the 16-bit pattern of -8. PageSave sends it as low byte 0xF8
                        // and high byte 0xFF.
                        mod.mouseY = 65528;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        break;
                    }
                case "Down": //向后
                    {
                        mod.mouseY = 8;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        break;
                    }
                case "Left2":
                    {
                        mod.mouseX = 65528;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        break;
                    }
                case "Right2":
                    {
                        mod.mouseX = 8;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on the worker thread for one keyboard FIFO entry. hwnd carries the key code, whose
        /// low byte indexes VK_TO_INDEX. A 0xff row or column marks a code with no key position,
        /// and that entry is skipped.
        /// </summary>
        void KeyboardHookIoHanding(int wParam, int hwnd)
        {
            if (!IsHookStop)
            {
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    byte idxrow = KeyList.VK_TO_INDEX[hwnd & 0x0ff, 0];
                    byte idxcol = KeyList.VK_TO_INDEX[hwnd & 0x0ff, 1];
                    if (idxrow != 0xff && idxcol != 0xff)
                    {
                        mod.type = 0;
                        // May rewrite the looked-up row and column through ref before they are
                        // stored, using the full hwnd value rather than only its low byte.
                        KeyList.EnterDetected(hwnd, ref idxrow, ref idxcol);
                        mod.keyRow = idxrow;
                        mod.keyCol = idxcol;
                        DesContent = KeyList.keyStr[idxrow, idxcol].ToString();
                        // Invoke is synchronous, so the worker waits until the UI thread has lit
                        // the key on the on-screen keyboard.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[idxrow, idxcol].IsKeyDown = true;
                        }));
                    }
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    // Key-up only clears the highlight; mod keeps the last key pressed, so that
                    // key is what SAVE stores.
                    byte idxrow = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                    byte idxcol = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];
                    if (idxrow != 0xff && idxcol != 0xff)
                    {
                        KeyList.EnterDetected(hwnd, ref idxrow, ref idxcol);
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[idxrow, idxcol].IsKeyDown = false;
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Handles one entry from the click FIFO, which already carries a key position. state 1 is
        /// a press, which selects that key as the target; any other state only clears its
        /// highlight.
        /// </summary>
        void MouseHookIoHanding(byte state, byte row, byte col)
        {
            if (!IsHookStop)
            {
                if (state == 1)
                {
                    mod.type = 0;
                    mod.keyRow = row;
                    mod.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }));
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    }));
                }
            }
        }

        /// <summary>
        /// Starts unsignaled so the worker blocks until OPEN sets the event. Below-normal priority
        /// keeps the 1 ms polling loop from competing with the UI.
        /// </summary>
        void ThreadCreate()
        {
            KeyThrdEvent = new ManualResetEvent(false);
            KeyThread = new Thread(new ThreadStart(KeyThrdSub));
            KeyThread.Priority = ThreadPriority.BelowNormal;
            KeyThread.Start();
        }

        /// <summary>
        /// Does nothing without a connection. Otherwise it stores mod into the key table for the
        /// selected physical key and writes one 20-byte command row into the device send ring.
        /// </summary>
        void PageSave()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;
                // Clears any program or media assignment on the key so that only the remap written
                // below applies to it.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                if (IsHot)
                {
                    mod.mode = 2;
                    mod.interval = Interval;
                }
                else
                {
                    // A type-0 mapping whose keyRow equals curPhyRow+1 and whose keyCol equals
                    // curPhyCol points back at the same key and gets mode 0; anything else gets
                    // mode 1. For curPhyRow 2 and curPhyCol 5, a target of row 3, column 5 gives
                    // mode 0, while row 2, column 5 gives mode 1.
                    if(mod.keyCol != FullKeyProgViewModel.Instance.curPhyCol || mod.keyRow != FullKeyProgViewModel.Instance.curPhyRow+1 || mod.type == 1)
                        mod.mode = 1;
                    else
                        mod.mode = 0;
                }
                // The key's own mode is reset to 0 and a clone of mod is stored, so later edits to
                // mod cannot change the table through a shared reference.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = mod.Clone();
                // Bytes 0 and 1 are fixed header values written into the row at writeAddr; the
                // remaining bytes follow in the order below.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                // UpdateAllStep runs after the table update, so the 16-bit value in bytes 18 and
                // 19 (low byte first) reflects the new mapping.
                ushort profilecrc = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(profilecrc);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(profilecrc >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                // Byte 3 is the physical row and byte 4 the physical column.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // The key's locked value is placed in the high nibble, and the low nibble is 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = mod.type;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = mod.keyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = mod.mouseButton;
                // 16-bit values are split low byte first. mouseX 65528 becomes 248 in byte 10 and
                // 255 in byte 11; an interval of 24 becomes 24 and 0 in bytes 16 and 17.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)mod.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(mod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)mod.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(mod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = mod.mouseWheel;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = mod.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)mod.interval;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(mod.interval >> 8);
                // The send buffer is a ring of 512 rows. Advancing writeAddr publishes this row,
                // and the modulo wraps 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Refreshes the on-screen key from the updated table.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

        #endregion

        /// <summary>
        /// Worker loop that, once the event is set, polls both hook FIFOs about once per
        /// millisecond. Each pass handles at most one entry from each FIFO, so a burst of events is
        /// worked off over several passes.
        /// </summary>
        void KeyThrdSub()
        {
            while (true)
            {
                KeyThrdEvent.WaitOne();

                // A local copy, so a concurrent HookClear followed by nulling the field on the UI
                // thread cannot turn the reference null partway through this pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // The FIFO is a ring: equal read and write indexes mean it is empty, and
                    // readAddr wraps at MAX_PROG_STEP once the entry is consumed.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            KeyboardHookIoHanding(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {

                            }
                        }
                        hook.hookFIFO.readAddr += 1;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Second ring, fed with key positions rather than key codes, handled the same
                    // way and sharing the same wrap size.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            MouseHookIoHanding(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true)
                            {

                            }
                        }
                        hook.clickKeyboardFIFO.readAddr += 1;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }
        /// <summary>
        /// Working copy of the mapping being edited. It is null until OPEN runs, and both the UI
        /// thread and the worker thread write to it.
        /// </summary>
        ModKey mod;
        /// <summary>
        /// Created once by ThreadCreate and never replaced, which is how OPEN tells whether the
        /// worker is already running.
        /// </summary>
        Thread KeyThread;
        /// <summary>
        /// Gate the worker waits on before each pass; OPEN sets it, and after that it stays open.
        /// </summary>
        ManualResetEvent KeyThrdEvent;
    }
}

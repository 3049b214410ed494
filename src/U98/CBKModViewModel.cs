/*
 * Lets the user pick the single key or mouse action a combo-key slot should emit, then writes that
 * choice into the shared program and queues it for the connected device. Opening the page clones
 * the slot's stored mod into mod_key, shows its text in DesContent, and starts a keyboard hook. A
 * below-normal-priority worker thread drains the hook's FIFOs and rewrites mod_key as keys are
 * pressed, while ModMouseCmd does the same for mouse actions chosen in the UI. Saving runs Equal,
 * which stores the edited mod and calls SendModData to write three records into the device's
 * 512-slot ring send buffer. The hook is dropped on save, close and unload, and the worker thread
 * stays alive between page visits.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// View model for the mod page; much of its state is read from and written to the
    /// NavigationViewModel and ComboKeyProgViewModel singletons.
    /// </summary>
    public class CBKModViewModel : Helpers.ViewModelBase
    {
        //Singleton
        private static CBKModViewModel _instance;

        /// <summary>
        /// Creates the instance lazily on first read; the setter can replace it, and later reads
        /// then return the replacement.
        /// </summary>
        public static CBKModViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new CBKModViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        private bool _is_hook_stop;
        /// <summary>
        /// Checked by both event handlers before any work, so setting it true makes queued hook
        /// events get consumed and discarded; it raises no change notification.
        /// </summary>
        public bool IsHookStop
        {
            get { return _is_hook_stop; }
            set { _is_hook_stop = value; }
        }
        private string _des_content;
        public string DesContent
        {
            get
            {
                return _des_content;
            }
            set
            {
                _des_content = value;
                OnPropertyChanged("DesContent");
            }
        }
        private bool _is_hot;
        /// <summary>
        /// Turning it on always resets Interval to 24 and raises Interval's change, so a caller
        /// that wants a stored interval must assign Interval after setting IsHot.
        /// </summary>
        public bool IsHot
        {
            get
            {
                return _is_hot;
            }
            set
            {
                _is_hot = value;
                if (_is_hot == true)
                {
                    Interval = 24;
                }
                OnPropertyChanged("IsHot");
            }
        }
        private ushort _interval;
        /// <summary>
        /// Only read by Equal while IsHot is true, where it becomes the stored mod's interval.
        /// </summary>
        public ushort Interval
        {
            get
            {
                return _interval;
            }
            set
            {
                _interval = value;
                OnPropertyChanged("Interval");
            }
        }
        //hook
        public Hook hook;        //钩子
        /// <summary>
        /// Stays null until the first OPEN, which is how OPEN knows to start the worker only once.
        /// </summary>
        private Thread hookProcess;
        /// <summary>
        /// Created together with the thread; once OPEN sets it, it is never reset, so the worker
        /// stops blocking and polls every 1 ms from then on.
        /// </summary>
        private ManualResetEvent hookProcessEvent;
        public CBKModViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Enum.Parse below ignores case, so "open" selects ModModePageCmd.OPEN.
            PageCmd.Execute("open");
        }

        /// <summary>
        /// Undoes what OPEN set up: removes the hook, sends HOOK_ED_CMD to pair with OPEN's
        /// HOOK_OP_CMD, deselects the current key, turns IsHot off and clears the on-screen
        /// key-down marks.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (this.hook != null)
            {
                this.hook.HookClear();
                this.hook = null;
            }
            //cancel hide to tray
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsHot == true)
            {
                IsHot = false;
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();
        }
        /// <summary>
        /// Working copy of the slot's mod; edits go here and reach the stored program only when
        /// SAVE clones it back in Equal.
        /// </summary>
        ModKey mod_key;
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse throws for a string that names no ModModePageCmd member, and the cast
            // throws if the parameter is not a string.
            switch ((ModModePageCmd)System.Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    // Cloned so that key presses and mouse picks made before SAVE leave the stored
                    // program unchanged.
                    mod_key = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();
                    // Text is chosen in priority order: a key, then a button, wheel, X move and Y
                    // move. A mouse mod with all of these zero leaves DesContent as it was.
                    if (mod_key.type == 0) //key
                    {
                        DesContent = KeyList.keyStr[mod_key.keyRow, mod_key.keyCol].ToString();
                    }
                    else if (mod_key.mouseButton != 0)//mouse
                    {
                        DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    }
                    else if (mod_key.mouseWheel != 0)
                    {
                        // The byte is read as signed, so 0x01 gives +1 and wheel up, and 0xff
                        // gives -1 and wheel down, matching what ModMouseCmd_Execute writes.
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
                        // Read as a signed 16-bit value: 0x0008 is +8 and shows as right, while
                        // 0xfff8 is -8 and shows as left.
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
                        // Same signed reading as X: 0x0008 is down, 0xfff8 is up.
                        if ((Int16)mod_key.mouseY > 0)
                        {
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        }
                        else
                        {
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        }
                    }
                    if (mod_key.mode == 2)
                    {
                        // IsHot's setter writes 24 into Interval, so the stored interval has to be
                        // assigned after it, on the next line.
                        IsHot = true;
                        Interval = mod_key.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }
                    //prevent hide to tray
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        // This indexes fastConnList with conn_index before any -1 check, so OPEN
                        // expects a connection to be selected.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    if (hookProcess == null)
                    {
                        // Starts the worker on the first OPEN only; later opens reuse the same
                        // thread and event.
                        HookProcess();
                    }
                    hook = new Hook(HookMode.KB);
                    // Releases the worker; since a ManualResetEvent stays signalled until Reset,
                    // this only matters the first time.
                    hookProcessEvent.Set();

                    IsEnabled = true;
                    break;
                case ModModePageCmd.SAVE:
                    // The hook is dropped before Equal, so no key event can change mod_key while
                    // it is being committed.
                    if (this.hook != null)
                    {
                        this.hook.HookClear();
                        this.hook = null;
                    }
                    //equal
                    Equal();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                // Discards the edit: mod_key is never copied back, so the stored program keeps its
                // earlier mod.
                case ModModePageCmd.CLOSE:
                    IsEnabled = false;
                    if (this.hook != null)
                    {
                        this.hook.HookClear();
                        this.hook = null;
                    }
                    //reset curKey
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }

        public Helpers.RelayCommand ModMouseCmd { get; set; }
        /// <summary>
        /// Makes mod_key a mouse mod and zeroes all four mouse fields, so only the one action
        /// picked below is encoded. For a parameter not listed, the type is still set to 1 with
        /// every field zero and DesContent is left as it was.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            mod_key.type = 1;//mouse
            mod_key.mouseButton = 0;
            mod_key.mouseWheel = 0;
            mod_key.mouseY = 0;
            mod_key.mouseX = 0;
            switch (parameter.ToString())
            {
                case "LeftButton":
                    // The button values 0x01, 0x02 and 0x04 are written to the device and also
                    // serve as indexes into KeyList.mouseStr.
                    mod_key.mouseButton = 0x01;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "RightButton":
                    mod_key.mouseButton = 0x02;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "MiddleButton":
                    mod_key.mouseButton = 0x04;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "WheelUp":
                    mod_key.mouseWheel = 0x01;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "WheelDown":
                    mod_key.mouseWheel = 0xff;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "Up":
                    // 0xfff8 is -8 as a signed 16-bit value, the negative of the 0x0008 used for
                    // Down; OPEN decodes the sign the same way.
                    mod_key.mouseY = (ushort)(0xfff8);
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "Down":
                    mod_key.mouseY = 0x0008;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "Left":
                    mod_key.mouseX = (ushort)(0xfff8);
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "Right":
                    mod_key.mouseX = (ushort)(0x0008);
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }

        /// <summary>
        /// Handles one keyboard-hook message on the worker thread; hwnd carries the key code, and
        /// only its low byte is used to look up the matrix position.
        /// </summary>
        private void HookPro(int wParam, int hwnd)
        {
            if (IsHookStop == true)
            {
                return;
            }
            // Press and release messages share the lookup, but only a press changes mod_key and
            // DesContent; a release only clears the on-screen mark.
            if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)//press
            {
                byte row = 0xff;
                byte col = 0xff;
                // The table yields a row and column for each key code, with 0xff meaning unmapped.
                // For example, hwnd 0x1A5 is masked to 0xA5, and the row and column are read from
                // entry 0xA5.
                row = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                col = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];
                if (row != 0xff && col != 0xff)
                {
                    mod_key.type = 0;
                    // Called with ref arguments, so it can move row and col to another cell before
                    // they are stored and displayed.
                    KeyList.EnterDetected(hwnd, ref row, ref col);
                    mod_key.keyRow = row;
                    mod_key.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();

                    // pkb is bound to the UI, so the change is sent to the dispatcher thread;
                    // Invoke blocks the worker until the UI thread has applied it.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    });
                }
            }
            else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)//release
            {
                byte row = 0xff;
                byte col = 0xff;
                row = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                col = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];
                if (row != 0xff && col != 0xff)
                {
                    // Run on release as well, so the same cell that was marked on press gets
                    // cleared.
                    KeyList.EnterDetected(hwnd, ref row, ref col);

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    });
                }
            }
        }

        /// <summary>
        /// Handles events from the on-screen keyboard, which already carry matrix coordinates, so
        /// unlike HookPro it needs no key-code lookup or adjustment.
        /// </summary>
        private void ClickKeyboardPro(byte state, byte row, byte col)
        {
            if (IsHookStop == true)
            {
                return;
            }
            // Any state other than 0x01 counts as a release.
            if (state == 0x01)//press
            {
                mod_key.type = 0;
                mod_key.keyRow = row;
                mod_key.keyCol = col;
                DesContent = KeyList.keyStr[row, col].ToString();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                });
            }
            else//release
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                });
            }
        }
        #region hookThread
        /// <summary>
        /// Called once from OPEN. The event starts unsignalled, so the new thread blocks in WaitOne
        /// until OPEN calls Set.
        /// </summary>
        private void HookProcess()
        {
            hookProcessEvent = new ManualResetEvent(false);
            hookProcess = new Thread(new ThreadStart(HookPro_CB));
            hookProcess.Priority = ThreadPriority.BelowNormal;
            hookProcess.Start();
        }

        /// <summary>
        /// Writes three consecutive records into the current device's ring send buffer. All three
        /// carry the same cbk_cnt, split low byte first into bytes 3 and 4; for example, 0x0123
        /// gives 0x23 and 0x01. The first two records hold the trigger keys and the third holds the
        /// slot's settings and mod.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte index, CBK_CMD cmd)
        {
            ushort cbk_cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();
            // Pass k writes 1 or 2 into byte 2 and trigger keys 3k to 3k+2, so the six keys are
            // split over two records.
            for (int k = 0; k < 2; k++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cbk_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cbk_cnt >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(k + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                // Each uint trigger key takes four little-endian bytes starting at offset 8. For
                // example, when k is 1 and i is 4, the offset is 8 + (1 << 2) = 12, so the key
                // fills bytes 12 to 15.
                for (int i = k * 3; i < k * 3 + 3; i++)
                {
                    if (i < 6)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + ((i - k * 3) << 2)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + ((i - k * 3) << 2)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + ((i - k * 3) << 2)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + ((i - k * 3) << 2)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 24);
                    }
                }

                // Moves to the next slot and wraps at 512, so a write at slot 511 is followed by
                // slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // The third record has the same header as the first two, but byte 2 holds the command,
            // and bytes 5, 7 and 8 hold the key count, the active flag and the slot mode.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cbk_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cbk_cnt >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].mod.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[index].mod.mode;
            // Bytes 10 to 15 depend on the mod type: a key uses row and column in 10 and 11, while
            // a mouse mod uses the button, X and Y in little-endian order, and then the wheel.
            if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 0)//key
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol);
            }
            else if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel);
            }

            // The 16-bit interval is written low byte first into bytes 17 and 18 for every mod
            // type, whatever its mode.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        /// <summary>
        /// Commits mod_key to the slot being edited and queues it for the device. Nothing happens
        /// while conn_index is -1.
        /// </summary>
        private void Equal()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                //Clear Other CBK Mod
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                //Set CBK Mod
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;
                // Mode 2 keeps the interval from the page; mode 1 leaves mod_key.interval at
                // whatever value it already had.
                if (IsHot == true)
                {
                    mod_key.mode = 2;
                    mod_key.interval = Interval;
                }
                else
                {
                    mod_key.mode = 1;
                }
                // A clone is stored, so later edits to mod_key do not reach the program before the
                // next SAVE.
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = mod_key.Clone();
                // Runs after the slot is fully updated, because SendModData reads the stored
                // program rather than its mod argument.
                SendModData(mod_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);

                //Mod Variables to Display
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
        //hook event thread
        private void HookPro_CB()
        {
            while (true)
            {
                hookProcessEvent.WaitOne();
                // A local copy is taken so that the UI thread setting this.hook to null partway
                // through a pass cannot change which FIFOs this pass reads.
                Hook hook = this.hook;
                if (hook != null)
                {
                    //process keyboard
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0x00)
                        {
                            HookPro(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        // The read address wraps at MAX_PROG_STEP; for example, if that were 100,
                        // entry 99 would be followed by entry 0.
                        hook.hookFIFO.readAddr %= (hook.MAX_PROG_STEP);
                    }

                    //process click keyboard
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0x00)
                        {
                            ClickKeyboardPro(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                             hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                             hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= (hook.MAX_PROG_STEP);
                    }
                }
                Thread.Sleep(1);
            }
        }
        #endregion
    }
}

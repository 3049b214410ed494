/*
 * Lets the user change what one physical key does, replacing it with another key or a mouse
 * action, and sends the result to the connected device. OPEN copies the key's current mod from the
 * shared key table into a working copy, shows its label, puts the device into hook mode and starts
 * a keyboard hook plus a background thread that reads the hook's queues. Key presses and mouse
 * commands then rewrite the working copy and its label. SAVE writes a copy back into the table,
 * queues one record in the device send buffer and reloads the key, while CLOSE and unloading drop
 * the hook without saving. The current key position and connection come from the
 * NavigationViewModel and FullKeyProgViewModel singletons.
 */
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.U87
{
    public class ModModeViewModel : Helpers.ViewModelBase
    {

        #region 单例模式

        static private ModModeViewModel _instance;
        /// <summary>
        /// Built on the first read when the field is null. The setter can replace it, and assigning
        /// null makes the next read build a fresh instance.
        /// </summary>
        public static ModModeViewModel Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new ModModeViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        #region 构造函数
        public ModModeViewModel()
        {
            // Created in the constructor so the bound mouse buttons have a command as soon as the
            // view model exists.
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        #endregion

        #region 字段

        /// <summary>
        /// Read by the worker thread on every pass through a local copy. Null means no key capture
        /// is happening, and SAVE, CLOSE and Unloaded all set it back to null after clearing it.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Working copy of the key's mod. OPEN clones it from the table, so edits here leave the
        /// stored key unchanged until SaveMod clones it back. The mouse command and both detection
        /// callbacks dereference it, so OPEN must run before any of them.
        /// </summary>
        private ModKey storeMod;

        /// <summary>
        /// Created on the first OPEN only. Later OPENs reuse the same thread.
        /// </summary>
        private Thread modThrdDetected;

        /// <summary>
        /// Created unsignaled together with the thread. The worker blocks on it until OPEN sets it,
        /// and no shown code resets it.
        /// </summary>
        private ManualResetEvent thrdManuEvt;

        #endregion

        #region 属性

        /// <summary>
        /// When true, both detection callbacks drop their events. It raises no change notification.
        /// </summary>
        private bool _IsHookStop = false;
        public bool IsHookStop
        {
            get { return _IsHookStop; }
            set { _IsHookStop = value; }
        }


        private string _DesContent;
        public string DesContent
        {
            get { return _DesContent; }
            set
            {
                _DesContent = value;
                RaisePropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Setting it to true also resets Interval to 24. Setting it to false leaves Interval as it
        /// was.
        /// </summary>
        private bool _IsHot = false;
        public bool IsHot
        {
            get { return _IsHot; }
            set
            {
                _IsHot = value;
                if (_IsHot)
                {
                    Interval = 24;
                }
                RaisePropertyChanged("IsHot");
            }
        }

        /// <summary>
        /// Starts at 24. SaveMod copies it into the mod, and SendModData sends it as two
        /// little-endian bytes.
        /// </summary>
        private ushort _Interval = 24;
        public ushort Interval
        {
            get { return _Interval; }
            set
            {
                _Interval = value;
                RaisePropertyChanged("Interval");
            }
        }

        #endregion

        ///********UI事件********///
        #region 命令

        public override void LoadedCmd_Execute(object parameter)
        {
            // Runs the full OPEN setup each time the page loads.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Undoes OPEN when the page goes away: drops the hook, tells the device to leave hook
        /// mode, deselects the key, turns hot mode off and clears the key-down highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // A conn_index of -1 means no device is connected, so there is no hidDev to reach.
            if(Keyboard.U87.NavigationViewModel.Instance.conn_index != -1)
            {
                if(Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }

            if(Keyboard.U87.FullKeyProgViewModel.Instance.curKey != null)
            {
                Keyboard.U87.FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            if(IsHot == true)
            {
                IsHot = false;
            }
            Keyboard.U87.FullKeyProgViewModel.Instance.KeyDownClear();
        }

        #endregion

        #region 设置命令

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" and "OPEN" both match. The parameter must be a
            // string naming a ModModePageCmd member, or the parse throws.
            switch((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN://打开
                    {
                        // Clone of the mod at the selected physical key, so changes stay local
                        // until SAVE.
                        storeMod = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();

                        // Picks the label by priority: type 0 means a keyboard key, otherwise the
                        // first non-zero of button, wheel, X and Y. If every mouse field is zero,
                        // DesContent keeps its previous text.
                        if(storeMod.type == 0)
                        {
                            DesContent = KeyList.keyStr[storeMod.keyRow, storeMod.keyCol].ToString();
                        }
                        else if(storeMod.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[storeMod.mouseButton];
                        }
                        else if(storeMod.mouseWheel != 0)
                        {
                            // Wheel values are stored unsigned. Read as a signed byte, the 255 set
                            // by WHEEL_DOWN becomes -1 and means down, while 1 means up.
                            if((sbyte)storeMod.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if(storeMod.mouseX != 0)
                        {
                            // X and Y are stored as unsigned 16-bit values. Cast to short, 65528
                            // becomes -8 (left or up) and 8 stays positive (right or down).
                            if((short)storeMod.mouseX > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if(storeMod.mouseY != 0)
                        {
                            if((short)storeMod.mouseY > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }

                        // IsHot is set before Interval because setting IsHot to true resets
                        // Interval to 24. The stored interval must be assigned afterwards so it
                        // wins.
                        if(storeMod.mode == 2)
                        {
                            IsHot = true;
                            Interval = storeMod.interval;
                        }
                        else
                        {
                            IsHot = false;
                        }

                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            // Switches the device into hook mode while this page is capturing
                            // keys.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        if(modThrdDetected == null)
                        {
                            // Starts the worker only once. The thread and its event then stay
                            // alive across later OPENs.
                            Thread_Start();
                        }

                        // Each OPEN makes a new keyboard hook before signaling the worker, so the
                        // worker's first pass finds queues to read.
                        hook = new Hook(HookMode.KB);
                        thrdManuEvt.Set();

                        IsEnabled = true;
                    }
                    break;
                case ModModePageCmd.SAVE://保存
                    {
                        // The hook is dropped before saving, so the worker's next pass sees null
                        // and stops feeding key presses into the working copy.
                        if(hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }

                        SaveMod();

                        if(FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                    }
                    break;
                case ModModePageCmd.CLOSE://关闭
                    {
                        // Closes without saving. Because the working copy is a clone, the stored
                        // key keeps its old mod.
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
                    }
                    break;
            }
        }

        private Helpers.RelayCommand _ModMouseCmd;
        public Helpers.RelayCommand ModMouseCmd
        {
            get { return _ModMouseCmd; }
            set { _ModMouseCmd = value; }
        }
        
        /// <summary>
        /// Turns the working copy into a mouse mod. All mouse fields are cleared first so only the
        /// chosen action remains, which keeps OPEN's priority check unambiguous later. keyRow and
        /// keyCol are left as they were. An unknown parameter leaves the fields cleared and the
        /// label unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            storeMod.type = 1;
            storeMod.mouseButton = 0;
            storeMod.mouseWheel = 0;
            storeMod.mouseY = 0;
            storeMod.mouseX = 0;

            switch (parameter.ToString())
            {
                case "L_BUTTON"://鼠标左键
                    {
                        // The button values 1, 2 and 4 also serve as the indexes into mouseStr for
                        // their labels.
                        storeMod.mouseButton = 1;
                        DesContent = KeyList.mouseStr[storeMod.mouseButton];
                    }
                    break;
                case "R_BUTTON"://鼠标右键
                    {
                        storeMod.mouseButton = 2;
                        DesContent = KeyList.mouseStr[storeMod.mouseButton];
                    }
                    break;
                case "M_BUTTON"://鼠标中键
                    {
                        storeMod.mouseButton = 4;
                        DesContent = KeyList.mouseStr[storeMod.mouseButton];
                    }
                    break;
                case "WHEEL_UP"://滚轮上
                    {
                        storeMod.mouseWheel = 1;
                        DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    }
                    break;
                case "WHEEL_DOWN"://滚轮下
                    {
                        // 255 is -1 as a signed byte, which OPEN reads back as wheel down.
                        storeMod.mouseWheel = 255;
                        DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    }
                    break;
                case "MOUSE_UP"://鼠标上
                    {
                        // 65528 is 0xFFF8, which is -8 as a signed 16-bit value. SendModData sends
                        // it as 0xF8 followed by 0xFF.
                        storeMod.mouseY = 65528;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    }
                    break;
                case "MOUSE_DOWN"://鼠标下
                    {
                        storeMod.mouseY = 8;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    }
                    break;
                case "MOUSE_LEFT"://鼠标左
                    {
                        storeMod.mouseX = 65528;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    }
                    break;
                case "MOUSE_RIGHT"://鼠标右
                    {
                        storeMod.mouseX = 8;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    }
                    break;
            }
        }

        #endregion

        #region 功能函数

        /// <summary>
        /// Runs on the worker thread for each keyboard hook entry. msg is the entry's wParam and
        /// vkCode its hwnd field. The low byte of vkCode indexes VK_TO_INDEX, and 0xFF in either
        /// coordinate marks an unmapped key, which is ignored.
        /// </summary>
        private void keyboarHookDetection(int msg, int vkCode)
        {
            if(IsHookStop == true)
            {
                return;
            }

            if ((msg == Hook.WM_KEYDOWN) || (msg == Hook.WM_SYSKEYDOWN))//WM_KEYDOWN / WM_SYSKEYDOWN
            {
                byte row = KeyList.VK_TO_INDEX[vkCode&0xFF, 0];
                byte col = KeyList.VK_TO_INDEX[vkCode&0xFF, 1];

                if (row == 0xFF || col == 0xFF)//无效按键
                {
                    return;
                }

                // The type is set to 0 only after the key proves valid. Stale mouse fields do not
                // matter, because type 0 is checked first everywhere else.
                storeMod.type = 0;

                // May rewrite row and col by reference for this vkCode, so the stored key and the
                // highlighted cell use the adjusted position.
                KeyList.EnterDetected(vkCode, ref row, ref col);

                storeMod.keyRow = row;
                storeMod.keyCol = col;

                DesContent = KeyList.keyStr[row, col].ToString();

                // The key cells are updated through the UI dispatcher. Invoke is synchronous, so
                // the worker waits until the UI thread has applied the change.
                App.Current.Dispatcher.Invoke(()=> 
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                });
            }
            else if ((msg == Hook.WM_KEYUP) || (msg == Hook.WM_SYSKEYUP))//WM_KEYUP / WM_SYSKEYUP
            {
                byte row = KeyList.VK_TO_INDEX[vkCode&0xFF, 0];
                byte col = KeyList.VK_TO_INDEX[vkCode&0xFF, 1];

                if (row == 0xFF || col == 0xFF)//无效按键
                {
                    return;
                }

                // Applies the same adjustment on release, so the key-up clears the same cell that
                // key-down lit. A release never changes the working copy.
                KeyList.EnterDetected(vkCode, ref row, ref col);

                App.Current.Dispatcher.Invoke(()=> 
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                });
            }
        }

        /// <summary>
        /// Handles entries from the click-keyboard queue. A state of 0x01 is a press, which records
        /// the key and lights it, and any other state only clears the highlight. row and col are
        /// used exactly as queued.
        /// </summary>
        private void clickKeyboardDetection(byte st, byte row, byte col)
        {
            if(IsHookStop == true)
            {
                return;
            }

            if(st == 0x01)
            {
                storeMod.type = 0;

                storeMod.keyRow = row;
                storeMod.keyCol = col;

                DesContent = KeyList.keyStr[row, col].ToString();

                App.Current.Dispatcher.Invoke(() => 
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                });
            }
            else
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                });
            }
        }

        #endregion

        #region 线程函数

        private void Thread_Start()
        {
            // The event exists before the thread starts, so the worker's first WaitOne has an
            // object to wait on.
            thrdManuEvt = new ManualResetEvent(false);
            modThrdDetected = new Thread(ModThreadDetection);
            modThrdDetected.Priority = ThreadPriority.BelowNormal;
            modThrdDetected.Start();
        }

        /// <summary>
        /// Polling loop. It waits for the event, then takes a local copy of hook so a concurrent
        /// reset to null cannot change it mid-pass. Each queue is a ring buffer that is empty when
        /// readAddr equals writeAddr, and at most one entry per queue is handled per pass before a
        /// 1 ms sleep.
        /// </summary>
        private void ModThreadDetection()
        {
            while (true)
            {
                thrdManuEvt.WaitOne();
                Hook hook = this.hook;

                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            keyboarHookDetection(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        
                        // Moves the read index on and wraps it at MAX_PROG_STEP. For example, with
                        // MAX_PROG_STEP 100, index 99 goes to 0.
                        hook.hookFIFO.readAddr++;
                        if (hook.hookFIFO.readAddr >= hook.MAX_PROG_STEP)
                        {
                            hook.hookFIFO.readAddr = 0;
                        }
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            clickKeyboardDetection(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        
                        hook.clickKeyboardFIFO.readAddr++;
                        if (hook.clickKeyboardFIFO.readAddr >= hook.MAX_PROG_STEP)
                        {
                            hook.clickKeyboardFIFO.readAddr = 0;
                        }
                    }
                }

                Thread.Sleep(1);//线程挂起1ms
            }
        }

        #endregion

        #region 发送函数

        /// <summary>
        /// Fills the send buffer slot at writeAddr of the current connection's device, then moves
        /// to the next slot. Byte 2 holds the command and bytes 4-5 the step total, little-endian.
        /// Bytes 6-7 hold the physical row and column, 8 the lock flag, 9 the type, 10-15 the
        /// payload, 16 the mode and 17-18 the interval.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            //设置发送缓冲区
            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // Recomputes the step total across all keys before it is sent. For example, 300 is
            // split into bytes 44 and 1.
            ushort sum = Keyboard.U87.FullKeyProgViewModel.Instance.UpdateAllStep();
            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(sum);
            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(sum >> 8);
            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // The key's lock value goes into the high nibble. The low nibble is always 0.
            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((Keyboard.U87.NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | (0));
            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _mod_key.type;
            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = _mod_key.mode;
            // Type 0 sends the target key's row and column in bytes 10-11. Type 1 sends the
            // button, X low/high, Y low/high and the wheel in bytes 10-15.
            if (_mod_key.type == 0)
            {
                Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.keyRow;
                Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.keyCol;
            }
            else if (_mod_key.type == 1)
            {
                Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.mouseButton;
                Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(_mod_key.mouseX);
                Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(_mod_key.mouseX >> 8);
                Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(_mod_key.mouseY);
                Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(_mod_key.mouseY >> 8);
                Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = _mod_key.mouseWheel;
            }

            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)_mod_key.interval;
            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(_mod_key.interval >> 8);

            // The slot is fully written before writeAddr moves past it. The index wraps from 511
            // back to 0.
            Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            if (Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr >= 512)
            {
                Keyboard.U87.NavigationViewModel.Instance.fastConnList[Keyboard.U87.NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = 0;
            }
        }

        #endregion

        /// <summary>
        /// Does nothing without a connection. Otherwise it clears the key's macro and media
        /// programming, settles the mod's mode, stores a copy in the table, sends it and refreshes
        /// the key.
        /// </summary>
        private void SaveMod()
        {
            if(Keyboard.U87.NavigationViewModel.Instance.conn_index != -1)
            {
                --MainWindowViewModel.Instance.EnabledLevel;

                Keyboard.U87.FullKeyProgViewModel.Instance.Key_ProgReset(Keyboard.U87.FullKeyProgViewModel.Instance.curPhyRow, Keyboard.U87.FullKeyProgViewModel.Instance.curPhyCol);
                Keyboard.U87.FullKeyProgViewModel.Instance.Key_MediaReset(Keyboard.U87.FullKeyProgViewModel.Instance.curPhyRow, Keyboard.U87.FullKeyProgViewModel.Instance.curPhyCol);

                // Hot mode saves mode 2 with the current Interval.
                if (IsHot == true)
                {
                    storeMod.mode = 2;
                    storeMod.interval = Interval;
                }
                else
                {
                    // Mode 0 is chosen only for a keyboard target whose column equals the current
                    // column and whose row is the current row plus one. For example, a key at 2,5
                    // mapped to key 3,5 gets mode 0, and any other target gets mode 1.
                    if ((storeMod.keyCol == Keyboard.U87.FullKeyProgViewModel.Instance.curPhyCol && storeMod.keyRow == Keyboard.U87.FullKeyProgViewModel.Instance.curPhyRow + 1) && storeMod.type != 1)
                    {
                        storeMod.mode = 0;
                    }
                    else
                    {
                        storeMod.mode = 1;
                    }
                }

                Keyboard.U87.NavigationViewModel.Instance.fullKeyProg.key[Keyboard.U87.FullKeyProgViewModel.Instance.curPhyRow, Keyboard.U87.FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                // A clone is stored so later changes to the working copy cannot alter the table
                // entry.
                Keyboard.U87.NavigationViewModel.Instance.fullKeyProg.key[Keyboard.U87.FullKeyProgViewModel.Instance.curPhyRow, Keyboard.U87.FullKeyProgViewModel.Instance.curPhyCol].mod = storeMod.Clone();

                // Sent with the same working copy, so the device receives exactly what was stored.
                SendModData(storeMod, Keyboard.U87.FullKeyProgViewModel.Instance.curPhyRow, Keyboard.U87.FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);

                Keyboard.U87.FullKeyProgViewModel.Instance.ReloadKey(Keyboard.U87.FullKeyProgViewModel.Instance.curPhyRow, Keyboard.U87.FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

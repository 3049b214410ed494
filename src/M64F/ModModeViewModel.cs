/*
 * A WPF view model for remapping the selected key on the M64F keyboard page to another key or a
 * mouse action. Opening the page clones the key's stored mapping into modKey, tells the connected
 * device to start hooking, and starts a worker thread that drains the Hook's two FIFOs. Physical
 * or clicked key presses rewrite modKey from that thread, and the mouse command rewrites it from
 * the UI. Saving writes the clone back into fullKeyProg and queues a single-key record in the
 * device's send ring buffer. Unloading, closing or saving drops the hook.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using RenraDex.Helpers;
using System.Windows.Interop;
using System.Windows.Threading;

namespace RenraDex.Keyboard.M64F
{
    public class ModModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Win32 keyboard message IDs that ModResolve compares against. The SYS variants arrive for
        /// keys pressed together with Alt.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Backing field for the lazily created shared instance. The setter can replace it, and the
        /// next read after a null assignment builds a fresh one.
        /// </summary>
        private static ModModeViewModel mParent = null;
        public static ModModeViewModel Instance
        {
            get
            {
                if (mParent == null)
                    mParent = new ModModeViewModel();
                return mParent;
            }
            set
            {
                mParent = value;
            }
        }

        public ModModeViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// When true, ModResolve and ClickKeyResolve return at once. The worker still advances the
        /// FIFO read pointers, so events that arrive during the stop are consumed and lost rather
        /// than deferred.
        /// </summary>
        private bool _isHookStop = false;
        public bool IsHookStop
        {
            get { return _isHookStop; }
            set { _isHookStop = value; }
        }

        private string _desContent;
        public string DesContent
        {
            get { return _desContent; }
            set
            {
                _desContent = value;
                RaisePropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Repeat ("hot") mode flag. Switching it on resets Interval to 24 as a default, so code
        /// that wants a stored interval must set Interval after IsHot, as OPEN does.
        /// </summary>
        private bool _isHot;
        public bool IsHot
        {
            get { return _isHot; }
            set
            {
                _isHot = value;
                if (_isHot == true)
                    Interval = 24;
                RaisePropertyChanged("IsHot");
            }
        }

        /// <summary>
        /// Repeat interval shown in the UI. On save it is copied into modKey.interval only while
        /// IsHot is true.
        /// </summary>
        private ushort _interval;
        public ushort Interval
        {
            get { return _interval; }
            set
            {
                _interval = value;
                RaisePropertyChanged("Interval");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Leaving the page drops the hook and sends HOOK_ED_CMD only when a connection exists
        /// (conn_index is not -1). It also deselects the key, turns off repeat mode and clears the
        /// key-down highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            if (IsHot == true)
            {
                IsHot = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// The string parameter is parsed case-insensitively into ModModePageCmd, so "open" and
        /// "OPEN" both work. Enum.Parse throws for a string that matches no member.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    // A clone is edited so the stored mapping stays untouched until SAVE. CLOSE
                    // can therefore discard edits just by dropping the hook.
                    modKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    // The description comes from the first non-zero field in the order button,
                    // wheel, X, Y. A mouse mapping with all of them zero leaves DesContent
                    // unchanged.
                    if (modKey.type == 0)
                    {
                        DesContent = KeyList.keyStr[modKey.keyRow, modKey.keyCol].ToString();
                    }
                    else if (modKey.mouseButton != 0)
                    {
                        DesContent = KeyList.mouseStr[modKey.mouseButton];
                    }
                    else if (modKey.mouseWheel != 0)
                    {
                        // The wheel byte is read as signed, so a stored 1 is up and 255 (which is
                        // -1) is down.
                        if ((sbyte)modKey.mouseWheel > 0)
                            DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                        else
                            DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    }
                    else if (modKey.mouseX != 0)
                    {
                        // mouseX is read as a 16-bit signed value, so 8 means right and 65528
                        // (which is -8) means left. mouseY below uses the same rule for down and
                        // up.
                        if ((short)modKey.mouseX > 0)
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                        else
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    }
                    else if (modKey.mouseY != 0)
                    {
                        if ((short)modKey.mouseY > 0)
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        else
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    }

                    // IsHot is set before Interval, because setting IsHot to true first forces
                    // Interval to 24. The stored interval then overwrites that default.
                    if (modKey.mode == (byte)KeyMode.KEY_REPEAT_MODE)
                    {
                        IsHot = true;
                        Interval = modKey.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }

                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }

                    // The worker thread is created only on the first OPEN and keeps running
                    // afterwards. Later openings only install a new Hook and signal the event.
                    if (thread_fifoOp == null)
                    {
                        ThreadCreate();
                    }
                    hook = new Hook(HookMode.KB);
                    // This releases the worker's WaitOne. A ManualResetEvent stays signalled until
                    // reset, so from then on the worker loops roughly every millisecond.
                    hook_mutex.Set();
                    IsEnabled = true;
                    break;
                case ModModePageCmd.SAVE:
                    // The hook is cleared before saving so that no further key events can change
                    // modKey while it is being written back.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    Save_SynSetCurKeyData();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                case ModModePageCmd.CLOSE:
                    // CLOSE neither writes modKey back nor sends anything. The edits made since
                    // OPEN are simply abandoned.
                    IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
            }
        }

        public RelayCommand ModMouseCmd
        {
            get;
            set;
        }
        /// <summary>
        /// This rewrites modKey as a mouse action (type 1) and zeroes every mouse field first, so
        /// exactly one action survives. An unrecognised parameter leaves an all-zero mouse mapping
        /// and keeps the old description. A null parameter throws at ToString.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            modKey.type = 1;
            modKey.mouseButton = 0;
            modKey.mouseWheel = 0;
            modKey.mouseY = 0;
            modKey.mouseX = 0;
            switch (parameter.ToString())
            {
                case "WHELLDOWN":
                    // 255 is -1 as a signed byte, which OPEN reads back as wheel down.
                    modKey.mouseWheel = 255;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "WHELLUP":
                    modKey.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "LEFT":
                    // 65528 is -8 as a 16-bit signed value, so the pointer steps 8 units left. UP
                    // uses the same value on the Y axis.
                    modKey.mouseX = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "RIGHT":
                    modKey.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
                case "UP":
                    modKey.mouseY = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "DOWN":
                    modKey.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "LBUTTON":
                    // For the button cases the button value doubles as the index into mouseStr: 1,
                    // 2 and 4 here.
                    modKey.mouseButton = 1;
                    DesContent = KeyList.mouseStr[modKey.mouseButton];
                    break;
                case "RBUTTON":
                    modKey.mouseButton = 2;
                    DesContent = KeyList.mouseStr[modKey.mouseButton];
                    break;
                case "MBUTTON":
                    modKey.mouseButton = 4;
                    DesContent = KeyList.mouseStr[modKey.mouseButton];
                    break;
            }
        }

        Thread thread_fifoOp = null;
        /// <summary>
        /// The event is created before the thread starts because HookFIFO_Op waits on it
        /// immediately. BelowNormal priority keeps the polling loop behind UI work.
        /// </summary>
        void ThreadCreate()
        {
            hook_mutex = new ManualResetEvent(false);
            thread_fifoOp = new Thread(HookFIFO_Op);
            thread_fifoOp.Priority = ThreadPriority.BelowNormal;
            thread_fifoOp.Start();
        }

        public Hook hook;

        /// <summary>
        /// The working mapping shared by the UI thread (the mouse command, SAVE) and the worker
        /// thread (ModResolve, ClickKeyResolve). It is only valid after OPEN has cloned it.
        /// </summary>
        private ModKey modKey;
        private ManualResetEvent hook_mutex;
        /// <summary>
        /// Runs on the worker thread. The low byte of vkCode indexes VK_TO_INDEX to get a layout
        /// row and column, and 255 in either one means the key has no position, so the event is
        /// ignored. EnterDetected receives row and column by reference and may change them before
        /// use.
        /// </summary>
        void ModResolve(int msg, int vkCode)
        {
            if (IsHookStop)
                return;

            if (msg == WM_KEYDOWN || msg == WM_SYSKEYDOWN)
            {
                byte key_row, key_col;
                key_row = KeyList.VK_TO_INDEX[vkCode & (ushort)(0x00FF), 0];
                key_col = KeyList.VK_TO_INDEX[vkCode & (ushort)(0x00FF), 1];
                if (key_row != 255 && key_col != 255)
                {
                    // A key-down turns the mapping into a plain key (type 0) pointing at the
                    // pressed position. The highlight is set through the UI dispatcher because the
                    // pkb cells belong to the UI thread.
                    modKey.type = 0;
                    KeyList.EnterDetected(vkCode, ref key_row, ref key_col);
                    modKey.keyRow = key_row;
                    modKey.keyCol = key_col;
                    DesContent = KeyList.keyStr[key_row, key_col].ToString();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsKeyDown = true;
                    });
                }
            }
            else if (msg == WM_KEYUP || msg == WM_SYSKEYUP)
            {
                byte key_row, key_col;
                key_row = KeyList.VK_TO_INDEX[vkCode & (ushort)(0x00FF), 0];
                key_col = KeyList.VK_TO_INDEX[vkCode & (ushort)(0x00FF), 1];
                if (key_row != 255 && key_col != 255)
                {
                    // A key-up only clears the highlight and never changes modKey. It runs the
                    // same EnterDetected adjustment so it releases the same cell that the key-down
                    // set.
                    KeyList.EnterDetected(vkCode, ref key_row, ref key_col);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsKeyDown = false;
                    });
                }
            }
        }

        /// <summary>
        /// Handles keys clicked on the on-screen keyboard. It behaves like ModResolve, but the row
        /// and column arrive directly. State 1 is a press, and any other value is treated as a
        /// release.
        /// </summary>
        void ClickKeyResolve(byte state, byte row, byte col)
        {
            if (IsHookStop)
                return;

            if (state == 1)
            {
                modKey.type = 0;
                modKey.keyRow = row;
                modKey.keyCol = col;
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

        /// <summary>
        /// Each pass takes at most one entry from the keyboard-hook FIFO and one from the click
        /// FIFO. A FIFO is empty when readAddr equals writeAddr. The read pointer wraps modulo
        /// MAX_PROG_STEP, so with a size of N, index N-1 is followed by 0.
        /// </summary>
        void HookFIFO_Op()
        {
            while (true)
            {
                hook_mutex.WaitOne();
                // The field is copied into a local so that SAVE, CLOSE or unload setting this.hook
                // to null mid-pass cannot break the pass. The pass finishes on the old Hook
                // object.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            // The entry's wParam field is passed as the message ID and its hwnd
                            // field as the virtual-key code.
                            ModResolve(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == (byte)Hook.ClickType.KEYBOARD)
                        {
                            ClickKeyResolve(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Builds one record in slot writeAddr of the connected device's send ring buffer, then
        /// advances writeAddr modulo 512 (slot 511 is followed by 0). Multi-byte values are stored
        /// low byte first. For example, a step count of 0x0123 puts 0x23 at offset 4 and 0x01 at
        /// offset 5. This requires an active connection, because conn_index is used without a
        /// check.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x00] = 0x08; //写入FIFO的数据长度
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x01] = 0x03; //写入FIFO的buf id

            // UpdateAllStep is called here, after the caller has reset the key's program and media
            // data, so the count reflects that reset.
            ushort step_num = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x04] = (byte)step_num;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x05] = (byte)(step_num >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x02] = (byte)prog_cmd; //写入FIFO的命令

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x07] = phy_col; //单键设置的列
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x06] = phy_row; //单键设置的行
            // The locked value sits in the upper nibble. For example, locked 1 gives 0x10.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x08] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4); //锁定值

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x09] = _mod_key.type;     //type
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x10] = _mod_key.mode;           //mode
            // Offsets 0x0A to 0x0F carry either the key position or the mouse fields, depending on
            // type. The two layouts share the same bytes.
            if (_mod_key.type == (byte)KEY_TYPE.KEY)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0A] = _mod_key.keyRow;  //keyRow
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0B] = _mod_key.keyCol;  //keyCol
            }
            else if (_mod_key.type == (byte)KEY_TYPE.MOUSE)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0A] = _mod_key.mouseButton; //mouseButton
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0B] = (byte)_mod_key.mouseX;  //mouseX_L
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0C] = (byte)(_mod_key.mouseX >> 8);  //mouseX_H
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0D] = (byte)_mod_key.mouseY;  //mouseY_L
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0E] = (byte)(_mod_key.mouseY >> 8);  //mouseY_H
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0F] = _mod_key.mouseWheel; //mouseWheel
            }
            // The interval goes out for every mode, split into two bytes. For example, 24 gives
            // 0x18 at 0x11 and 0x00 at 0x12.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x11] = (byte)_mod_key.interval;       //interval
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x12] = (byte)(_mod_key.interval >> 8);//interval
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Does nothing without a connection. Otherwise it lowers MainWindowViewModel.EnabledLevel
        /// by one, wipes the key's program and media settings, picks modKey.mode, stores a clone as
        /// the key's MOD mapping, sends it, and redraws the key.
        /// </summary>
        void Save_SynSetCurKeyData()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel mainWindowVM = MainWindowViewModel.Instance;
                mainWindowVM.EnabledLevel--;

                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                // The mode is chosen in three ways. Repeat mode takes the UI interval. A key
                // mapping that points to the same column and one row below the key's own physical
                // row gets press mode. Anything else, including every mouse mapping, gets simulate
                // mode. For example, physical (2,5) mapped to key (3,5) is press mode, while
                // mapped to (3,6) it is simulate mode.
                if (IsHot == true)
                {
                    modKey.mode = (byte)KeyMode.KEY_REPEAT_MODE;
                    modKey.interval = Interval;
                }
                else
                {
                    if (modKey.keyCol == FullKeyProgViewModel.Instance.curPhyCol && modKey.keyRow == FullKeyProgViewModel.Instance.curPhyRow + 1 && modKey.type != (byte)KEY_TYPE.MOUSE)
                        modKey.mode = (byte)KeyMode.KEY_PRESS_MODE;
                    else
                        modKey.mode = (byte)KeyMode.KEY_SIMULATE_MODE;
                }

                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)KEY_MODE.MOD;
                // A clone is stored so that later edits to modKey (a new OPEN, the mouse command)
                // cannot alter the saved mapping.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = modKey.Clone();
                SendModData(modKey, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);

                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }

    /// <summary>
    /// ModKey.mode: 0 the key keeps its own position, 1 it plays the mapped key or mouse action,
    /// 2 it repeats every interval ms while held.
    /// </summary>
    public enum KeyMode
    {
        /// <summary>
        /// Written into ModKey.mode by Save_SynSetCurKeyData and checked by OPEN. Only the value 2
        /// restores IsHot and Interval.
        /// </summary>
        KEY_PRESS_MODE = 0,
        KEY_SIMULATE_MODE = 1,
        KEY_REPEAT_MODE = 2,
    }
}

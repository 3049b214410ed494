/*
 * Lets the user edit the mod (secondary) action of the key selected in FullKeyProgViewModel, and
 * writes that action to the connected device. PageCmd "Open" clones the stored ModKey into
 * mod_key, shows a description of it in DesContent, and starts a Hook. It also starts, on the
 * first open only, a background thread that drains the hook's two ring buffers into the keyboard
 * and clicked-key callbacks. Those callbacks overwrite mod_key, and ModMouseCmd does the same for
 * mouse actions. "Save" picks a mode, stores a clone back into fullKeyProg and queues a packet in
 * the device send buffer through SendModData.
 */
using System;
using System.Threading;

using System.Windows;
using RenraDex.Helpers;
using RenraDex.Keyboard.SK75;

namespace RenraDex.Keyboard.SK75
{
    public class ModModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared instance returned by Instance.
        /// </summary>
        static ModModeViewModel mInstance = null;
        /// <summary>
        /// When true, both hook callbacks return at once, so captured input stops changing mod_key.
        /// </summary>
        bool mIsHookStop = false;

        string mDesContent = null;
        bool mIsHot;
        UInt16 mInterval;

        public Hook hook = null;

        RelayCommand mModMouseCmd;

        /// <summary>
        /// Working copy of the selected key's mod setting; it is a clone, so edits reach the stored
        /// configuration only on SAVE.
        /// </summary>
        ModKey mod_key;

        /// <summary>
        /// Created once by HookThreadInit and reused across later OPEN commands; hook_event wakes
        /// it.
        /// </summary>
        Thread hook_recv_thread = null;
        ManualResetEvent hook_event = null;

        /// <summary>
        /// Returns the shared instance, creating it on first read; the setter can replace it.
        /// </summary>
        static public ModModeViewModel Instance
        {
            get
            {
                if(mInstance == null)
                {
                    mInstance = new ModModeViewModel();
                }
                return mInstance;
            }
            set { mInstance = value; }
        }

        public ModModeViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        public bool IsHookStop
        {
            get { return mIsHookStop; }
            set { mIsHookStop = value; }
        }

        public string DesContent
        {
            get { return mDesContent; }
            set
            {
                mDesContent = value;
                RaisePropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Setting true also resets Interval to 24, so any caller that wants a different interval
        /// must assign it after IsHot.
        /// </summary>
        public bool IsHot
        {
            get { return mIsHot; }
            set
            {
                mIsHot = value;
                if (mIsHot == true)
                {
                    Interval = 24;
                }
                RaisePropertyChanged("IsHot");
            }
        }
        public UInt16 Interval
        {
            get { return mInterval; }
            set
            {
                mInterval = value;
                RaisePropertyChanged("Interval");
            }

        }

        /// <summary>
        /// Opening the view runs the OPEN branch of PageCmd_Execute.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("Open");
        }

        /// <summary>
        /// Leaving the view tears down capture. It drops the hook, sends HOOK_ED_CMD if a device is
        /// connected, deselects the key and clears IsHot, and it does all this without saving.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            /* 按下一个组合键时弹起 这个if就能用 */
            if(hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            if(FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if(IsHot == true)
            {
                IsHot = false;
            }
            /* 防止按下快捷键还在键盘上 导致保存进FLASH的状态是按下的 */
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// The parameter string is parsed case-insensitively, so "Open" selects OPEN; a string that
        /// names no ModModePageCmd member makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ModModePageCmd)(Enum.Parse(typeof(ModModePageCmd), (string)parameter, true)))
            {
                case ModModePageCmd.OPEN:
                    // Cloned so that changes from the hook or the mouse buttons stay in mod_key
                    // until SAVE copies them back.
                    mod_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    if(mod_key.type == (byte)KEY_TYPE.KEY)
                    {
                        DesContent = KeyList.keyStr[mod_key.keyRow, mod_key.keyCol].ToString();
                    }
                    else
                    {
                        // For non-KEY types, the first non-zero field wins in this order: button,
                        // wheel, X, then Y. For example, mouseWheel 255 cast to SByte is -1, which
                        // selects WHEEL_DOWN_INDEX.
                        if (mod_key.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[mod_key.mouseButton];
                        }
                        else if(mod_key.mouseWheel != 0)
                        {
                            if((SByte)mod_key.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if(mod_key.mouseX != 0)
                        {
                            // The 16-bit value is read as signed: 65528 becomes -8 (pointer left)
                            // and 8 stays positive (pointer right).
                            if((Int16)mod_key.mouseX > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if(mod_key.mouseY != 0)
                        {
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
                    /* 读取IsHot */
                    if(mod_key.mode == (byte)KeyMode.MODE_HOT)
                    {
                        // IsHot must be set before Interval, because setting it to true forces
                        // Interval to 24; the stored interval then overrides that default.
                        IsHot = true;
                        Interval = mod_key.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }

                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    
                    /* only one thread */
                    if(hook_recv_thread == null)
                    {
                        // Only the first OPEN starts the thread; later opens reuse it and swap in
                        // a new Hook through the hook field.
                        HookThreadInit();
                    }
                    // The thread reads this.hook on each pass, so the new instance is picked up
                    // without restarting the thread.
                    hook = new Hook(HookMode.KB);
                    // The event is never reset in this class, so after the first Set the thread
                    // keeps looping about once per millisecond.
                    hook_event.Set();

                    /* 当前窗口为模式页下 */
                    IsEnabled = true;
                    break;
                case ModModePageCmd.SAVE:
                    // The hook is cleared before saving, so no captured key can change mod_key
                    // while Save_ProgCmd reads it.
                    if(hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    Save_ProgCmd();

                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case ModModePageCmd.CLOSE:
                    // CLOSE drops the hook and selection without saving, so the cloned mod_key is
                    // discarded on the next OPEN.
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
                default:
                    break;
            }
        }

        public RelayCommand ModMouseCmd
        {
            get { return mModMouseCmd; }
            set { mModMouseCmd = value; }
        }

        /// <summary>
        /// Handles the mouse-action buttons. Every mouse field is zeroed first so that only the
        /// chosen action is non-zero, which matches the priority order used to describe it on OPEN.
        /// An unmatched parameter leaves all the fields zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            /* init */
            mod_key.type = 1;
            mod_key.mouseButton = 0;
            mod_key.mouseWheel = 0;
            mod_key.mouseY = 0;
            mod_key.mouseX = 0;

            switch (parameter.ToString())
            {               
                case "左键":
                    // Buttons are coded as 1, 2 and 4, one bit each, and the same value indexes
                    // KeyList.mouseStr.
                    mod_key.mouseButton = (byte)1;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "右键":
                    mod_key.mouseButton = (byte)2;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "中键":
                    mod_key.mouseButton = (byte)4;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "滚轮向上":
                    mod_key.mouseWheel = (byte)1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "滚轮向下":
                    // 255 is read back as the signed byte -1, the opposite of 1 for wheel up.
                    mod_key.mouseWheel = (byte)255;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "指针向上":
                    // 65528 is -8 as a signed 16-bit value, so up and left move by 8 in the
                    // negative direction and down and right by +8.
                    mod_key.mouseY = (UInt16)65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "指针向下":
                    mod_key.mouseY = (UInt16)8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "指针向左":
                    mod_key.mouseX = (UInt16)65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "指针向右":
                    mod_key.mouseX = (UInt16)8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
                default:
                    break;
            }
        }

        
        /// <summary>
        /// Runs on the hook thread for keyboard entries. On a press it maps the virtual key to a
        /// row and column, stores them in mod_key and shows the key as down. On a release it only
        /// clears the key-down highlight.
        /// </summary>
        void hook_kb_callback(Int32 state, Int32 vkCode)
        {
            if(mIsHookStop == true)
            {
                return;
            }

            /* pressDown */
            if (state == Hook.WM_KEYDOWN || state == Hook.WM_SYSKEYDOWN)
            {
                // Only the low byte of vkCode indexes the table; a row or column of 0xFF means the
                // key has no mapping and is ignored.
                byte row1 = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
                byte col1 = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];

                if (row1 == 0xFF || col1 == 0xFF)
                {
                    return;
                }

                mod_key.type = (byte)KEY_TYPE.KEY;
                // row1 and col1 are passed by ref, so KeyList.EnterDetected can replace the
                // indexes based on vkCode before they are stored.
                KeyList.EnterDetected(vkCode, ref row1, ref col1);
                mod_key.keyRow = row1;
                mod_key.keyCol = col1;
                /* 按键内容 */
                DesContent = KeyList.keyStr[row1, col1].ToString();

                // The pkb key state is changed through the dispatcher so that the update runs on
                // the UI thread.
                App.Current.Dispatcher.Invoke(() =>
                {
                    FullKeyProgViewModel.Instance.pkb[row1, col1].IsKeyDown = true;
                });

            }
            /* pressUp*/
            else if (state == Hook.WM_KEYUP || state == Hook.WM_SYSKEYUP )
            {
                byte row = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
                byte col = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];

                if (row == 0xFF || col == 0xFF)
                {
                    return;
                }

                // The release path applies the same adjustment, so it clears the same pkb entry
                // the press set.
                KeyList.EnterDetected(vkCode, ref row, ref col);
                App.Current.Dispatcher.Invoke(() =>
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                });

            }
        }

        /// <summary>
        /// Handles entries from clickKeyboardFIFO, where row and col are already key indexes. State
        /// 1 assigns that key to mod_key with type 0; any other state only clears the highlight.
        /// </summary>
        void hook_mouse_calback(byte state, byte row, byte col)
        {
            if (mIsHookStop == true)
            {
                return;
            }

            if(state == 1)
            {
                mod_key.type = 0;
                mod_key.keyRow = row;
                mod_key.keyCol = col;

                DesContent = KeyList.keyStr[row, col].ToString();

                App.Current.Dispatcher.Invoke(() =>
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                });
            }
            else
            {
                /* 松键 */
                App.Current.Dispatcher.Invoke(() =>
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                });
            }
            
        }
        #region thread
        /* thread data */
        void thread_ModMode()
        {
            // Each pass consumes at most one entry from each FIFO and then sleeps 1 ms. A FIFO is
            // empty when its read and write indexes are equal.
            while (true)
            {
                /* block */
                hook_event.WaitOne();

                /* 解析 */
                Hook hook = this.hook;
                // The field is copied to a local first, so an OPEN, SAVE or CLOSE that replaces or
                // nulls it mid-pass does not affect this iteration.
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        /* 此实例的回调函数 */
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            hook_kb_callback(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }

                        /* 取出数据 */
                        hook.hookFIFO.readAddr++;
                        // The read index wraps at MAX_PROG_STEP; for example, with a size of 256,
                        // index 255 advances to 0.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == (byte)Hook.ClickType.KEYBOARD)
                        {
                            hook_mouse_calback(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }

                        /* 取出数据 */
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                Thread.Sleep(1);
            }
        }
        #endregion

        #region hook_prog
        /// <summary>
        /// The event starts unsignaled, so the thread blocks until OPEN calls Set. The thread runs
        /// at below-normal priority.
        /// </summary>
        void HookThreadInit()
        {
            hook_event = new ManualResetEvent(false);

            hook_recv_thread = new Thread(thread_ModMode);
            hook_recv_thread.Priority = ThreadPriority.BelowNormal;
            hook_recv_thread.Start();
        }

        #endregion

        /// <summary>
        /// Fills the send-buffer slot at writeAddr with one programming packet for key (phy_row,
        /// phy_col) and then advances writeAddr. It needs a valid conn_index with a non-null
        /// hidDev.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)3;

            // The step count is split little-endian across bytes 4 and 5; for example, 300 gives
            // 0x2C then 0x01.
            UInt16 step = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(step >> 8);


            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                           .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // The lock value goes in the upper nibble of byte 8, so locked 1 is sent as 0x10.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _mod_key.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = _mod_key.mode;

            /* 一般键 */
            if (_mod_key.type == (byte)KEY_TYPE.KEY)
            {
                // For a key action, bytes 10 and 11 carry the target row and column; for a mouse
                // action, bytes 10 to 15 carry the button, X and Y (each low byte first) and the
                // wheel.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.keyCol;
            }
            else if (_mod_key.type == (byte)KEY_TYPE.MOUSE)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(_mod_key.mouseX);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(_mod_key.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(_mod_key.mouseY);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(_mod_key.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = _mod_key.mouseWheel;
            }

            // The interval is sent low byte first; 24 gives 24 then 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(_mod_key.interval);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(_mod_key.interval >> 8);

            // writeAddr is advanced only after every byte of the slot is written, and it wraps at
            // 512, so slot 511 is followed by slot 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev
                            .sendBuf.writeAddr %= 512;
        }

        
        #region prog_save_ui
        /// <summary>
        /// Returns without doing anything if no device is connected. Otherwise it resets the
        /// selected key's programming and media data, chooses a mode for mod_key, stores a clone in
        /// fullKeyProg, queues the packet and reloads the key view.
        /// </summary>
        void Save_ProgCmd()
        {
            if (NavigationViewModel.Instance.conn_index == -1 || NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev == null)
            {
                /* 设备未连接 */
                return;
            }
            MainWindowViewModel.Instance.EnabledLevel--;

            /* 刷新基础 */
            FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

            // Mode selection: hot wins. Otherwise the mode is COMB for a mouse action or for any
            // key other than the one at (curPhyRow + 1, curPhyCol), and NONE for that key. For
            // example, with curPhyRow 2 and curPhyCol 5, a KEY action at row 3, column 5 gets
            // MODE_NONE.
            if (mIsHot == true)
            {
                mod_key.mode = (byte)KeyMode.MODE_HOT;
                mod_key.interval = Interval;
            }
            else if (mod_key.keyCol != FullKeyProgViewModel.Instance.curPhyCol || mod_key.keyRow != (FullKeyProgViewModel.Instance.curPhyRow + 1) || mod_key.type == (byte)KEY_TYPE.MOUSE)
            {
                mod_key.mode = (byte)KeyMode.MODE_COMB;
            }
            /* 自复位 */
            else
            {
                mod_key.mode = (byte)KeyMode.MODE_NONE;
            }

            // The stored key's own mode is reset to MODE_NONE, and the new behaviour lives only in
            // its mod entry.
            NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)KeyMode.MODE_NONE;
            // A clone is stored so that later edits to mod_key in this view cannot alter the saved
            // configuration.
            NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = mod_key.Clone();
            // mod_key is sent instead of the stored clone; both hold the same values at this
            // point.
            SendModData(mod_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);

            /* 刷新数据层键盘 */
            FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

        }

        #endregion

    }
}

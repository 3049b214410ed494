/*
 * Runs a dialog where the user picks what one keyboard key should send instead: another key,
 * captured from a keyboard hook or an on-screen key click, or a mouse action, optionally repeated
 * at an interval. Opening the page clones the key's current mod setting into modkey, shows a
 * readable label in DesContent, sends HOOK_OP_CMD to the device, creates a keyboard Hook and, on
 * first use, starts a background thread. That thread polls two FIFOs on the hook and passes each
 * entry to HookKeyProcess or ClickKeyProcess, which rewrite modkey and light the pressed key on
 * screen. SAVE, CLOSE and unloading all drop the hook, but only SAVE writes modkey back into the
 * key program and queues a 20-byte programming record for the connected device.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.GD64S
{
    public class ModModeViewModel : ViewModelBase//修饰判断的弹框
    {
        /// <summary>
        /// Shared instance, created lazily on first read; the setter lets other code replace it.
        /// </summary>
        static ModModeViewModel instance;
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

            set
            {
                instance = value;
            }
        }
        /// <summary>
        /// When true, both process methods ignore all input, so captured keys stop overwriting
        /// modkey; changes raise no property notification.
        /// </summary>
        bool ishookstop = false;
        public bool IsHookStop
        {
            get
            {
                return ishookstop;
            }

            set
            {
                ishookstop = value;
            }
        }
        string desContent;
        public string DesContent
        {
            get => desContent;
            set
            {
                desContent = value;
                OnPropertyChanged(nameof(DesContent));
            }//属性提供者
        }
        /// <summary>
        /// Marks repeat mode, which SaveKeySet stores as mode 2 along with Interval.
        /// </summary>
        bool isHot;
        public bool IsHot
        {
            get => isHot;
            set
            {
                isHot = value;
                // Switching repeat mode on resets Interval to 24; switching it off leaves Interval
                // unchanged.
                if (isHot)
                {
                    Interval = 24;
                }
                OnPropertyChanged(nameof(IsHot));
            }//属性提供者
        }
        ushort interval;
        public ushort Interval
        {
            get => interval;
            set
            {
                interval = value;
                OnPropertyChanged(nameof(Interval));
            }//属性提供者
        }
        /// <summary>
        /// Null whenever no capture is active; the worker thread takes a local copy of it on each
        /// pass.
        /// </summary>
        public Hook hook;

        public ModModeViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// Routes through OPEN so the same setup runs every time the page is shown.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");//页面
        }
        /// <summary>
        /// Tears down the capture without saving: clears the hook, sends HOOK_ED_CMD when a
        /// connection exists, deselects the current key, switches repeat mode off and clears the
        /// on-screen key-down highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // A conn_index of -1 means no device is connected, so there is no entry in
            // fastConnList to send to.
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
            if (IsHot == true)
            {
                IsHot = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        /// <summary>
        /// Working copy of the key's mod setting; edits stay here until SaveKeySet clones it back
        /// into the key program. It is null until OPEN has run, and the mouse command and both
        /// process methods write into it.
        /// </summary>
        ModKey modkey;
        public override void PageCmd_Execute(object parameter)//快捷键页面的消息传递
        {
            // The parameter must be a string that names a ModModePageCmd, matched ignoring case,
            // so "open" also works; an unknown name makes Enum.Parse throw.
            switch ((ModModePageCmd)(Enum.Parse(typeof(ModModePageCmd), (String)parameter, true)))
            {
                case ModModePageCmd.OPEN:
                    modkey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    // Type 0 is a keyboard key, labelled from keyStr at its row and column.
                    // Otherwise the first nonzero mouse field wins, in the order button, wheel, X,
                    // Y. If all of them are zero, DesContent keeps its previous text.
                    if (modkey.type == 0)
                    {
                        DesContent = KeyList.keyStr[modkey.keyRow, modkey.keyCol].ToString();
                    }
                    else
                    {
                        if (modkey.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[modkey.mouseButton];
                        }
                        else if (modkey.mouseWheel != 0)
                        {
                            // The wheel value is read as a signed byte: 1 means up, 0xff is -1 and
                            // means down, matching the values that ModMouseCmd_Execute stores.
                            if ((sbyte)(modkey.mouseWheel) > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if (modkey.mouseX != 0)
                        {
                            // Movement is read as a signed 16-bit value: 0x08 is +8 and means
                            // right, 0xfff8 is -8 and means left. The same rule applies to mouseY
                            // below, where positive means down.
                            if ((Int16)(modkey.mouseX) > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (modkey.mouseY != 0)
                        {
                            if ((Int16)(modkey.mouseY) > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                    }
                    // Mode 2 is the repeat mode that SaveKeySet writes when IsHot is set.
                    if (modkey.mode == 2)
                    {
                        IsHot = true;
                        // This must come after IsHot = true, because that setter resets Interval
                        // to 24; in the reverse order the stored interval would be lost.
                        Interval = modkey.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }
                    // Sends HOOK_OP_CMD, the counterpart of the HOOK_ED_CMD sent on unload, only
                    // when the connection has a device handle.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    // The worker thread and its event are created only once; later opens reuse
                    // them.
                    if (hooksendth == null)
                    {
                        Init();
                    }
                    // Each open creates a fresh keyboard-mode Hook; the worker picks it up on its
                    // next pass.
                    hook = new Hook(HookMode.KB);
                    // The event is never reset in this class, so after the first open the worker
                    // no longer blocks on WaitOne and simply polls every millisecond.
                    set.Set();
                    IsEnabled = true;
                    break;
                // Dropping the hook first stops new key captures before modkey is committed.
                // Unlike CLOSE, this branch leaves IsEnabled unchanged.
                case ModModePageCmd.SAVE:
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SaveKeySet();

                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                // Discards any edits in modkey; the stored key program is not touched.
                case ModModePageCmd.CLOSE:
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
        }

        RelayCommand modmousecmd;

        public RelayCommand ModMouseCmd
        {
            get => modmousecmd;
            set => modmousecmd = value;
        }
        /// <summary>
        /// Switches modkey to a mouse action and zeroes every mouse field, so only the chosen field
        /// is nonzero, which is what OPEN's first-nonzero labelling relies on. An unrecognised
        /// parameter leaves type 1 with all fields zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            modkey.type = 1;//鼠标
            modkey.mouseButton = 0;
            modkey.mouseWheel = 0;
            modkey.mouseY = 0;
            modkey.mouseX = 0;
            string str = parameter.ToString();
            switch (str)
            {
                case "leftClick":
                    // The button values 1, 2 and 4 also serve directly as the index into mouseStr.
                    modkey.mouseButton = 1;//mouse button
                    DesContent = KeyList.mouseStr[modkey.mouseButton];
                    break;
                case "rightClick":
                    modkey.mouseButton = 2; DesContent = KeyList.mouseStr[modkey.mouseButton];
                    break;
                case "midClick":
                    modkey.mouseButton = 4; DesContent = KeyList.mouseStr[modkey.mouseButton];
                    break;
                case "wheel_up":
                    modkey.mouseWheel = 1; DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "wheel_down":
                    modkey.mouseWheel = 0xff; DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "mouse_up":
                    // Movement steps are 8 units; 0xfff8 is -8 when read as a signed 16-bit value,
                    // so up and left are negative.
                    modkey.mouseY = 0xfff8; DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "mouse_down":
                    modkey.mouseY = 0x08; DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "mouse_left":
                    modkey.mouseX = 0xfff8; DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "mouse_right":
                    modkey.mouseX = 0x08; DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }
        /// <summary>
        /// Runs on the worker thread. The low byte of the key code indexes VK_TO_INDEX to find a
        /// row and column, and 255 in either marks a key with no position. Key-down makes that key
        /// the new modkey target and lights it; key-up only clears the highlight and leaves modkey
        /// alone.
        /// </summary>
        private void HookKeyProcess(int wParam, int vkCode)
        {
            if (IsHookStop == false)
            {
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                    if (row != 255 && col != 255)
                    {
                        modkey.type = 0;
                        // EnterDetected can change row and col through ref, so the adjusted
                        // position is used for both modkey and the highlight.
                        KeyList.EnterDetected(vkCode, ref row, ref col);
                        modkey.keyRow = row;
                        modkey.keyCol = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        // Invoke blocks the worker until the UI thread has set the flag, because
                        // the key-down state is bound to the view.
                        System.Windows.Application.Current.Dispatcher.Invoke(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                    if (row != 255 && col != 255)
                    {
                        // Key-up runs the same EnterDetected adjustment as key-down so that it
                        // clears the same on-screen key it lit.
                        KeyList.EnterDetected(vkCode, ref row, ref col);
                        System.Windows.Application.Current.Dispatcher.Invoke(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Input here already carries a row and column, so no lookup is needed. A state of 1 is a
        /// press that selects the key; any other state counts as a release and only clears the
        /// highlight.
        /// </summary>
        private void ClickKeyProcess(byte state, byte row, byte col)
        {
            if (IsHookStop == false)
            {
                if (state == 1)
                {
                    modkey.type = 0;
                    modkey.keyRow = row;
                    modkey.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    });
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    });
                }
            }
        }
        System.Threading.Thread hooksendth;
        System.Threading.ManualResetEvent set;
        /// <summary>
        /// The event starts unsignalled, so the new thread waits in WaitOne until OPEN calls Set.
        /// </summary>
        private void Init()
        {
            set = new System.Threading.ManualResetEvent(false);
            hooksendth = new System.Threading.Thread(LinkThreadExecuteCallback);
            hooksendth.Priority = System.Threading.ThreadPriority.BelowNormal;//默认即可BelowNormal, 
            hooksendth.Start();
        }
        /// <summary>
        /// Does nothing unless a device is connected. It lowers EnabledLevel by one, resets the
        /// current key's prog and media settings, picks the mode, stores a clone of modkey in the
        /// key program and appends one 20-byte record to the device send buffer.
        /// </summary>
        private void SaveKeySet()//save
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                if (IsHot)
                {
                    modkey.mode = 2;//快捷键热键
                    modkey.interval = Interval;
                }
                else
                {
                    // With repeat off, mode 0 is used only for a keyboard target directly below
                    // the current key in the same column, and mode 1 for everything else. For
                    // example, with the current key at row 2 column 5, a target at row 3 column 5
                    // gives 0, while a mouse action or any other key gives 1.
                    if ((modkey.keyCol == FullKeyProgViewModel.Instance.curPhyCol && modkey.keyRow == (FullKeyProgViewModel.Instance.curPhyRow + 1) && modkey.type != 1))//组合热键
                    {
                        modkey.mode = 0;
                    }
                    else
                    {
                        modkey.mode = 1;
                    }
                }
                // Setting the key's own mode to 0 makes the key use the mod setting stored just
                // below.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;//所有内置改为快捷键 或者保持不变 减少修改；
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = modkey.Clone();
                //写缓冲区
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//编程命令
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                // The 16-bit value from UpdateAllStep goes into bytes 18 (low) and 19 (high) of
                // the record.
                UInt16 crc = FullKeyProgViewModel.Instance.UpdateAllStep();//update the whole key no changes
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)crc;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(crc >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)0;//locker1 lock2 can not change sideX sideY do not matter 
                // Byte 3 holds the row and byte 4 the column; the order in which they are written
                // does not matter.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // The locked value goes into the high nibble of byte 5, so a locked value of 1
                // gives 0x10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)
                    (NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = modkey.type;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = modkey.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = modkey.keyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = modkey.mouseButton;

                // Sixteen-bit values are split low byte first: a mouseX of 0xfff8 becomes 0xf8 in
                // byte 10 and 0xff in byte 11.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)modkey.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(modkey.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)modkey.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(modkey.mouseY >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = modkey.mouseWheel;
                //快捷
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = modkey.mode;
                // The interval is split the same way, so the default of 24 becomes 0x18 in byte 16
                // and 0x00 in byte 17.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(modkey.interval);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(modkey.interval >> 8);
                // The slot index moves only after every byte of the record has been written, and
                // it wraps over 512 slots, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr) % 512;
                // Refreshes the on-screen key so it shows the new setting.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
        /// <summary>
        /// Worker loop. Each pass takes at most one entry from each FIFO and then sleeps 1 ms, so a
        /// burst of input drains at about one entry per millisecond per queue.
        /// </summary>
        private void LinkThreadExecuteCallback()
        {
            while (true)
            {
                set.WaitOne();
                // The local copy keeps one Hook in use for the whole pass, even if the UI thread
                // sets the field to null in the middle of it.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A queue is empty when its read and write indexes are equal.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // For keyboard-hook entries, the wParam field holds the message and
                            // the hwnd field is passed on as the key code.
                            HookKeyProcess(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // The read index moves only after the entry has been handled, and it wraps
                        // at MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {

                            // For click entries, the state, row and column from the entry are
                            // passed on unchanged.
                            ClickKeyProcess(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // Without this sleep the loop would spin without pause, because the event stays
                // signalled once OPEN has run.
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}

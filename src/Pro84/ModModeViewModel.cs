/*
 * Lets the user remap one physical key of the keyboard to a different key, a mouse button, a wheel
 * step or a pointer move, and optionally mark it as a hot key with a repeat interval. OPEN clones
 * the stored mod settings of the selected key into a working copy, shows a description of it, and
 * starts a keyboard hook. A below-normal-priority worker thread drains the hook's two FIFOs and
 * writes each captured key press into that copy. SAVE stores the copy in the key table and queues
 * a single-key programming packet in the device's send ring. CLOSE and page unload stop the hook
 * without sending anything.
 */
using System;

namespace RenraDex.Keyboard.Pro84
{
    public class ModModeViewModel : Helpers.ViewModelBase
    {
        private static ModModeViewModel instance = null;
        /// <summary>
        /// Created lazily on first read; the setter can replace or clear the shared instance, and a
        /// later read after setting null builds a fresh one.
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
            this.ModMouseCmd = new Helpers.RelayCommand(this.ModMouseCmd_Execute);
        }

        /// <summary>
        /// When true, both key handlers ignore every event, so captured keys stop changing the
        /// working mod. No change notification is raised.
        /// </summary>
        private bool _isHookStop = false;
        public bool IsHookStop
        {
            get { return _isHookStop; }
            set
            {
                _isHookStop = value;
            }
        }
        /// <summary>
        /// Text naming the current remap target, chosen from the working mod on OPEN and updated by
        /// every mouse command or captured key.
        /// </summary>
        private string _desContent;
        public string DesContent
        {
            get { return _desContent; }
            set
            {
                _desContent = value;
                OnPropertyChanged("DesContent");
            }
        }
        private bool _isHot = false;
        /// <summary>
        /// Setting true resets Interval to 24. OPEN therefore sets IsHot before Interval, so a
        /// stored hot-key interval overrides that default instead of being overwritten by it.
        /// </summary>
        public bool IsHot
        {
            get { return _isHot; }
            set
            {
                _isHot = value;
                if (_isHot == true)
                {
                    Interval = 24;
                }

                OnPropertyChanged("IsHot");
            }
        }
        private ushort _interval;
        /// <summary>
        /// Sent to the device little-endian in bytes 16 and 17 of the packet, and only when saving
        /// a hot key.
        /// </summary>
        public ushort Interval
        {
            get { return _interval; }
            set
            {
                _interval = value;
                OnPropertyChanged("Interval");
            }
        }

        /// <summary>
        /// Opening the page runs the same OPEN path as the page command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Teardown on unload: the hook is cleared and nulled first, so the worker thread finds no
        /// hook on its next pass. The device is sent HOOK_ED_CMD only when a connection is
        /// selected. The key is deselected, hot mode is dropped and the on-screen key highlights
        /// are cleared.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1 &&
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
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
        /// Read by the worker thread as well as the UI thread; the worker copies it to a local
        /// before use.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working copy of the selected key's mod. Edits go here and reach the key table only when
        /// APPLY_MOD_SETTINGS stores a clone of it.
        /// </summary>
        private ModKey mod;
        /// <summary>
        /// Created on the first OPEN only and reused by later OPENs.
        /// </summary>
        private System.Threading.Thread thread;
        /// <summary>
        /// Created unsignaled in RUN_MOD_ASYN, so the worker waits until OPEN calls Set.
        /// </summary>
        private System.Threading.ManualResetEvent mre;               //线程实例
        /// <summary>
        /// The parameter is parsed case-insensitively into ModModePageCmd, so "open" and "OPEN"
        /// both match; a name that is not in the enum makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
           
            switch (((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true)))
            {
                case ModModePageCmd.OPEN:
                    // Cloning lets the user experiment without touching the stored key until SAVE.
                    this.mod = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    // The description is picked by priority: keyboard type first, then mouse
                    // button, wheel, X and Y. If none of them is set, DesContent keeps its
                    // previous text.
                    if (mod.type == (byte)KeyType.Keyboard)
                    {
                        DesContent = KeyList.keyStr[mod.keyRow, mod.keyCol].ToString();
                    }
                    else if (mod.mouseButton != (byte)Mouse.NONE)
                    {
                        DesContent = KeyList.mouseStr[mod.mouseButton];
                    }
                    else if (mod.mouseWheel != 0x00)
                    {
                        // The wheel byte is read as signed: 0x01 gives +1, which shows as up, and
                        // 0xff gives -1, which shows as down.
                        if((sbyte)(mod.mouseWheel)>0)
                        {
                            DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                        }
                        else
                        {
                            DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        }
                        
                    }
                    else if (mod.mouseX != 0x0000)
                    {
                        // Read as Int16: 0x0008 is +8 and shows as right, 0xfff8 is -8 and shows
                        // as left. The Y axis below follows the same rule, with positive meaning
                        // down.
                        if ((Int16)(mod.mouseX) > 0)
                        {
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                        }
                        else
                        {
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        }
                    }
                    else if (mod.mouseY != 0x0000)
                    {
                        if ((Int16)(mod.mouseY) > 0)
                        {
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        }
                        else
                        {
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        }
                    }
                    if (mod.mode == (byte)KeyMode.HotKey)
                    {
                        IsHot = true;
                        Interval = mod.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }
                    // Tells the connected device that hooking has started. The matching
                    // HOOK_ED_CMD is sent on unload.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    // RUN_MOD_ASYN must run before mre.Set, because it is what creates mre.
                    if (thread == null)
                    {
                        RUN_MOD_ASYN();
                    }    
                    hook = new Hook(HookMode.KB);
                    // Releases the worker, which from then on polls the hook FIFOs.
                    mre.Set();
                    this.IsEnabled = true;
                    break;
                case ModModePageCmd.SAVE:
                    // The hook is stopped before applying, so no key captured afterwards can
                    // change the mod while it is being sent.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    APPLY_MOD_SETTINGS();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;

                case ModModePageCmd.CLOSE:
                    // Cancel path: the working mod is dropped and nothing is sent to the device.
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
            }
            
        }

        private Helpers.RelayCommand _ModMouseCmd;
        public Helpers.RelayCommand ModMouseCmd
        {
            get { return _ModMouseCmd; }
            set
            {
                _ModMouseCmd = value;
            }
        }
        /// <summary>
        /// Turns the working mod into a single mouse action. It first clears the button, wheel and
        /// both axes, so only the chosen field is non-zero. The keyboard row and column are left as
        /// they were. An unrecognised parameter leaves a mouse mod with no action set and the
        /// description unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            mod.type = (byte)KeyType.Mouse;
            mod.mouseButton = (byte)Mouse.NONE;
            mod.mouseWheel = 0x00;
            mod.mouseY = 0x0000;
            mod.mouseX = 0x0000;

            switch (parameter.ToString())
            {
                case "LeftClick":
                    mod.mouseButton = (byte)Mouse.LEFT;
                    DesContent = KeyList.mouseStr[mod.mouseButton];
                    break;
                case "RightClick":
                    mod.mouseButton = (byte)Mouse.RIGHT;
                    DesContent = KeyList.mouseStr[mod.mouseButton];
                    break;
                case "MidClick":
                    mod.mouseButton = (byte)Mouse.MIDDLE;
                    DesContent = KeyList.mouseStr[mod.mouseButton];
                    break;

                case "WheelUp":
                    mod.mouseWheel = 0x01;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "WheelDown":
                    // 0xff is -1 as a signed byte, one wheel step down.
                    mod.mouseWheel = 0xff;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "MouseUp":
                    // 0xfff8 is -8 as Int16, a move of eight units up. The other three moves use
                    // ±8 the same way on their own axis.
                    mod.mouseY = 0xfff8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "MouseDown":
                    mod.mouseY = 0x0008;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "MouseLeft":
                    mod.mouseX = 0xfff8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "MouseRight":
                    mod.mouseX = 0x0008;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }


        /// <summary>
        /// Handles one raw hook event on the worker thread. A key press sets the working mod to
        /// that key. A key release only clears the on-screen highlight, so the last key pressed is
        /// the one that is kept.
        /// </summary>
        private void FullKeyProgViewModel_KeyDown(int msg, int vkCode)
        {
            if (IsHookStop == false)
            {
                if (msg == Hook.WM_KEYDOWN ||
                msg == Hook.WM_SYSKEYDOWN)
                {
                    // The low byte of the virtual-key code indexes the table; a row or column of
                    // 255 marks a key with no position, and such keys are ignored.
                    byte curRow = KeyList.VK_TO_INDEX[vkCode & 0X00ff, 0];
                    byte curCol = KeyList.VK_TO_INDEX[vkCode & 0X00ff, 1];
                    if (curRow!=255 && curCol!=255)
                    { 
                        mod.type = (byte)KeyType.Keyboard;
                        // The row and column are passed by ref together with the full vkCode, and
                        // whatever values EnterDetected leaves in them are what get stored and
                        // highlighted.
                        KeyList.EnterDetected(vkCode, ref curRow, ref curCol);
                        mod.keyRow = curRow;
                        mod.keyCol = curCol;
                        DesContent = KeyList.keyStr[curRow, curCol].ToString();
                         // Invoke runs the highlight on the UI thread and blocks the worker until
                         // it finishes.
                         System.Windows.Application.Current.Dispatcher.Invoke(() =>
                         {
                             FullKeyProgViewModel.Instance.pkb[curRow, curCol].IsKeyDown = true;
                         });
                    }
                }
                else if (msg == Hook.WM_KEYUP ||
                msg == Hook.WM_SYSKEYUP)
                {
                   byte curRow = KeyList.VK_TO_INDEX[vkCode & 0X00ff, 0];
                    byte curCol = KeyList.VK_TO_INDEX[vkCode & 0X00ff, 1];
                    if (curRow != 255 && curCol != 255)
                    {
                        // The same EnterDetected adjustment is applied on release, so the
                        // highlight that was set on press is the one that gets cleared.
                        KeyList.EnterDetected(vkCode, ref curRow, ref curCol);

                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[curRow, curCol].IsKeyDown = false;
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Handles a press or release that already carries matrix coordinates. State 1 is a press,
        /// which sets the working mod and highlights the key; any other state only clears the
        /// highlight.
        /// </summary>
        private void FullKeyProgViewModel_KeyBoardCtrl(byte state, byte row, byte col)
        {
            if (IsHookStop == false)
            {
                if (state == 1)
                {
                    mod.type = (byte)KeyType.Keyboard;
                    mod.keyRow = row;
                    mod.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();

                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    });
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    });
                }
            }
        }


        private void RUN_MOD_ASYN()//异步显示线程
        {
            // Starting unsignaled keeps the new thread parked at WaitOne until OPEN signals it.
            mre = new System.Threading.ManualResetEvent(false);
            thread = new System.Threading.Thread(MOD_COM_EVENT_RUNNING);//线程托管函数
            thread.Priority = System.Threading.ThreadPriority.BelowNormal;   //优先级
            thread.Start();
        }
        /// <summary>
        /// Does nothing when no connection is selected (conn_index -1). Otherwise it resets any
        /// program and media assignment on the physical key, picks the mod mode, stores the mod and
        /// queues one 20-byte packet.
        /// </summary>
        private void APPLY_MOD_SETTINGS()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                ushort bootDataChkSum;

                MainWindowViewModel.Instance.EnabledLevel--;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // Mode choice: HotKey when hot is on. Otherwise Fixed when the target is a mouse
                // action or a different key, and Normal when the key maps to itself. For example,
                // physical (2,3) mapped to keyboard (2,3) is Normal, and mapped to (2,4) it is
                // Fixed.
                if (IsHot == true)
                {
                    mod.mode = (byte)KeyMode.HotKey;
                    mod.interval = Interval;
                }
                else if (mod.keyCol != FullKeyProgViewModel.Instance.curPhyCol ||
                    mod.keyRow != FullKeyProgViewModel.Instance.curPhyRow ||
                    mod.type == (byte)KeyType.Mouse)
                {
                    mod.mode = (byte)KeyMode.Fixed;
                }
                else
                {
                    mod.mode = (byte)KeyMode.Normal;
                }
                // The stored key's own mode is set to Normal and receives a clone, so later edits
                // to the working copy cannot change the table.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)KeyMode.Normal;

                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = mod.Clone();


                // Packet layout in the current send-ring row: 0 command, 1 single-key type, 2
                // zero, 3 and 4 physical row and column, 5 lock flag in the high nibble with
                // Normal mode in the low nibble, 6 to 15 the mod fields, 16 and 17 interval, 18
                // and 19 checksum. All 16-bit values are written low byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)CmdType.KEYPROG;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)KeyProgType.SINGAL;
                // UpdateAllStep supplies the checksum that goes into bytes 18 and 19; it is
                // computed after the table has received the new mod.
                bootDataChkSum = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(bootDataChkSum >> 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(bootDataChkSum >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // The key's locked value is shifted into the high nibble; for example, locked 1
                // gives 0x10 | Normal.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | (byte)KeyMode.Normal);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = mod.type;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = mod.keyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(mod.mouseX >> 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(mod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(mod.mouseY >> 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(mod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = mod.mouseWheel;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = mod.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(mod.interval >> 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(mod.interval >> 8);
                // Advances the ring write index and wraps it at 512, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Refreshes the on-screen key so it reflects the new assignment.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

        /// <summary>
        /// Worker loop. Once the event is set, WaitOne no longer blocks and each pass sleeps 1 ms,
        /// so the FIFOs are polled roughly every millisecond.
        /// </summary>
        private void MOD_COM_EVENT_RUNNING()//异步显示运行的线程
        {
            while (true)
            {
                mre.WaitOne();
                // A local copy is taken so the UI thread setting this.hook to null in the middle
                // of a pass cannot cause a null dereference here.
                Hook hook = this.hook;
                if (hook != null)
                {
                    //hook获取
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)KeyType.Keyboard)//普通键盘模式
                        {
                            // The entry's wParam is passed as the message and its hwnd field as
                            // the virtual-key code.
                            FullKeyProgViewModel_KeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while(true)
                            { 
                            }
                        }
                        // The read index advances and wraps at MAX_PROG_STEP, matching the ring
                        // size of the hook's FIFO.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    //hook程式获取
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == (byte)KeyType.Keyboard)//普通模式
                        {
                            FullKeyProgViewModel_KeyBoardCtrl(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while(true)
                            { 
                            }
                        }
                        // Advanced and wrapped the same way as the first FIFO.
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The pause keeps the polling loop from taking a full CPU core while it waits for
                // entries.
                System.Threading.Thread.Sleep(1);
            }
        }



    }
}

/*
 * Lets the user choose what one physical key sends in place of its own output: another key, a
 * mouse button, a wheel step or a small pointer move, optionally repeated at an interval. Opening
 * the page copies the key's stored mapping into a working copy, installs a keyboard hook and
 * starts a worker thread. That thread drains the hook's two queues, turning captured key presses
 * or on-screen key clicks into a new target and highlighting it. Mouse choices arrive through a
 * command. Saving picks a mode, stores a copy in the full key program and queues one report for
 * the device, while closing or unloading removes the hook and clears the selection.
 */
using RenraDex.Keyboard;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex;
using System.Threading;

namespace RenraDex.Keyboard.M96F
{
    public class ModModeViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance, created on the first read of the getter; the setter lets any
        /// caller replace the shared object.
        /// </summary>
        static ModModeViewModel instance = null;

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

        /// <summary>
        /// Only wires the mouse command; the hook and the worker thread are created later, by the
        /// first OPEN.
        /// </summary>
        public ModModeViewModel()
        {
   
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }


        /// <summary>
        /// When true, both message handlers return at once, but the worker thread still advances
        /// the queue read indexes, so events arriving meanwhile are consumed and dropped rather
        /// than replayed later.
        /// </summary>
        bool isHookStop = false;
        public bool IsHookStop
        {
            get { return isHookStop; }
            set { isHookStop = value; }
        }

        /// <summary>
        /// Text label of the current target; it is assigned from the worker thread in the hook
        /// handlers as well as from the UI thread.
        /// </summary>
        String desContent;
        public String DesContent
        {
            get { return desContent; }
            set { desContent = value; OnPropertyChanged("DesContent"); }
        }

        bool isHot;
        public bool IsHot
        {
            get { return isHot; }
            // Turning repeat on always resets Interval to 24 first; turning it off leaves Interval
            // unchanged.
            set { isHot = value;
                if (isHot)
                {
                    Interval = 24;
                }
                OnPropertyChanged("IsHot"); }
        }

        /// <summary>
        /// Sent as two bytes, low then high, in bytes 17 and 18 of the report.
        /// </summary>
        UInt16 interval;
        public UInt16 Interval
        {
            get { return interval; }
            set { interval = value; OnPropertyChanged("Interval"); }
        }

        /// <summary>
        /// Replaced on each OPEN and set to null by SAVE, CLOSE and unload; the worker thread reads
        /// it once per pass, so a null assignment stops further handling from the next pass.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Showing the page runs the OPEN branch, so capture starts as soon as the page loads.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }


        /// <summary>
        /// Removes the hook, sends HOOK_ED_CMD when a connection index is set and the device
        /// exists, deselects the key, turns repeat off and clears every key-down highlight.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if(hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
                
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsHot)
            {
                IsHot = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// Working copy being edited; the stored program changes only when SAVE stores a clone of
        /// it.
        /// </summary>
        ModKey modKey;
        public override void PageCmd_Execute(object parameter)
        {
            // The string is parsed case-insensitively, so "open" matches OPEN; a string matching
            // no member makes Enum.Parse throw.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                   
                    // Cloned so that edits made on this page do not reach the stored mapping
                    // unless the user saves.
                    modKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone() ;
  

                    // A type 0 target is labelled from its row and column. Otherwise the first
                    // non-zero field among button, wheel, X and Y picks the label. If all are
                    // zero, DesContent keeps its previous text.
                    if (modKey.type == 0)
                    {
                        DesContent = KeyList.keyStr[modKey.keyRow,modKey.keyCol].ToString();
                    }
                    else
                    {
                        if (modKey.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[modKey.mouseButton];
                        }
                        else if (modKey.mouseWheel != 0)
                        {
                            
                            // The wheel byte is read as signed: 0x01 gives +1 (up) and 0xFF gives
                            // -1 (down), the values ModMouseCmd_Execute writes.
                            if ((SByte)modKey.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if (modKey.mouseX != 0)
                        {
                            // Read as signed 16-bit: 0xFFF8 (written as 0x10000 - 8) becomes -8
                            // and shows as left, while 8 shows as right; mouseY below follows the
                            // same rule for up and down.
                            if ((Int16)modKey.mouseX > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (modKey.mouseY != 0)
                        {
                            if ((Int16)modKey.mouseY > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                    }

                    // Order matters here: IsHot = true first resets Interval to 24, and the next
                    // line then restores the stored interval.
                    if (modKey.mode == 2)
                    {
                        IsHot = true;
                        Interval = modKey.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }



                    // Tells the connected device that capture begins; unload later sends
                    // HOOK_ED_CMD.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }

                    // The worker thread is created only on the first OPEN, and later opens reuse
                    // it.
                    if (mainThrea == null)
                    {
                        ThreadInit();
                    }
                    
                    // The worker thread reads the key and click queues of this keyboard-mode hook.
                    hook = new Hook(HookMode.KB);

                    // Set only after the new hook is assigned, so a released pass sees it. A
                    // manual-reset event stays signalled until it is reset, so each WaitOne then
                    // returns at once and the loop polls every 1 ms.
                    waitEvent.Set();

                    IsEnabled = true;
                    break;

                // The hook is dropped before saving, so later worker passes cannot change modKey
                // while it is stored.
                case ModModePageCmd.SAVE:
                    if(hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    ClickSaveBtn();

                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;

                // Discards the working copy; the stored program is left as it was.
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

        Helpers.RelayCommand _ModMouseCmd;
        public Helpers.RelayCommand ModMouseCmd
        {
            get { return _ModMouseCmd; }
            set { _ModMouseCmd = value; }
        }
        /// <summary>
        /// Clears every mouse field first so that only one holds a value, which keeps OPEN's
        /// first-non-zero decoding consistent. Button values 1, 2 and 4 double as label indices. An
        /// unknown parameter still sets type 1 and clears the fields but leaves the label
        /// unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            modKey.type = 1;
            modKey.mouseButton = 0x00;
            modKey.mouseWheel = 0x00;
            modKey.mouseY = 0x00;
            modKey.mouseX = 0x00;
            switch (parameter.ToString())
            {
                case "MouseLeft":
                    modKey.mouseButton = 1;
                    DesContent = KeyList.mouseStr[modKey.mouseButton];

                    break;

                case "MouseRight":
                    modKey.mouseButton = 2;
                    DesContent = KeyList.mouseStr[modKey.mouseButton];
                    break;

                case "MouseMid":
                    modKey.mouseButton = 4;
                    DesContent = KeyList.mouseStr[modKey.mouseButton];
                    break;

                case "WheelUp":
                    modKey.mouseWheel = 0x01;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];

                    break;

                case "WheelDown":
                    modKey.mouseWheel = 0xFF;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;

                case "MouseUp":
                    // 0x10000 - 8 = 0xFFF8, the 16-bit two's complement of -8; SendModData sends
                    // it as bytes 0xF8 then 0xFF.
                    modKey.mouseY = 0x10000 - 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;

                case "MouseDown":
                    modKey.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;

                case "MouseLeftD":
                    modKey.mouseX = 0x10000 - 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;

                case "MouseRightD":
                    modKey.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }


        /// <summary>
        /// Runs on the worker thread. The low byte of hookStruct indexes VK_TO_INDEX for a row and
        /// column; 0xFF in either means the key has no position, and the event is ignored.
        /// EnterDetected may adjust the row and column through ref. Dispatcher.Invoke runs the
        /// highlight change on the UI thread and blocks until it is done.
        /// </summary>
        void OnKBMsg(int wParam, int hookStruct)
        {
            if (IsHookStop) { return; }
            if ((wParam == Hook.WM_KEYDOWN) || (wParam == Hook.WM_SYSKEYDOWN))
            {
                byte row = KeyList.VK_TO_INDEX[hookStruct & (0xFF), 0];
                byte col = KeyList.VK_TO_INDEX[hookStruct & (0xFF), 1];
                if (row != 0xFF && col != 0xFF)
                {
                    modKey.type = 0;
                    KeyList.EnterDetected(hookStruct,ref row, ref col);
                    modKey.keyRow = row;
                    modKey.keyCol = col;
                    DesContent = KeyList.keyStr[row,col].ToString();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    });

                }
                // 各种按键响应
            }
            else if ((wParam == Hook.WM_KEYUP) || (wParam == Hook.WM_SYSKEYUP))
            {
                // Key release only clears the highlight; the target stays on the last key pressed.
                byte row = KeyList.VK_TO_INDEX[hookStruct & (0xFF), 0];
                byte col = KeyList.VK_TO_INDEX[hookStruct & (0xFF), 1];
                if (row != 0xFF && col != 0xFF)
                {
                    KeyList.EnterDetected(hookStruct, ref row, ref col);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        }
                    });
                }
            }
        }


        /// <summary>
        /// Handles clicks on the on-screen keyboard, whose row and column are used directly without
        /// a lookup. State 1 sets the target and highlights the key, and any other state only
        /// removes the highlight.
        /// </summary>
        void OnClickKeyboardMsg(byte key_state,byte r,byte c)
        {
            if (IsHookStop) { return; }
            if(key_state == 1)
            {
                modKey.type = 0;
                modKey.keyRow = r;
                modKey.keyCol = c;
                DesContent = KeyList.keyStr[r,c].ToString();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    {
                        FullKeyProgViewModel.Instance.pkb[r, c].IsKeyDown = true;
                    }
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    {
                        FullKeyProgViewModel.Instance.pkb[r, c].IsKeyDown = false;
                    }
                });
            }
        }

        Thread mainThrea;
        ManualResetEvent waitEvent;

        /// <summary>
        /// The thread runs at below-normal priority and is started immediately; it blocks on
        /// waitEvent until OPEN sets it.
        /// </summary>
        void ThreadInit()
        {
            waitEvent = new ManualResetEvent(false);
            mainThrea = new Thread(Main_Thread);
            mainThrea.Priority = ThreadPriority.BelowNormal;
            mainThrea.Start();
        }


        /// <summary>
        /// Fills the slot at writeAddr of the device's 512-slot send ring. Byte 0 is 8, byte 1 is
        /// 0x03, byte 2 is the command, bytes 4-5 hold step (low, high), byte 6 the row, byte 7 the
        /// column, byte 8 the lock flag, byte 9 the type, bytes 10-15 the target, byte 16 the mode
        /// and bytes 17-18 the interval. Byte 3, and target bytes that are not filled, keep
        /// whatever the slot held before.
        /// </summary>
        public void SendModData(ModKey _mod_key,byte phy_row,byte phy_col, PROG_CMD prog_cmd)
        {


            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,1] = 0x03;

            // Split into two bytes: a step of 0x0123 writes 0x23 to byte 4 and 0x01 to byte 5.
            UInt16 step = FullKeyProgViewModel.Instance.UpdateAllStep();

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,4] = (byte)step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,5] = (byte)(step >> 8);



            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,2] = (byte)prog_cmd;
           
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,6] = phy_row;
            // The lock value goes in the high nibble, so a locked value of 1 gives 0x10; OR with 0
            // adds nothing.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked) << 4 | 0);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _mod_key.type;                              // Type


            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = _mod_key.mode;                               // 模式

            // Type 0 fills only bytes 10-11 and type 1 fills bytes 10-15; any other type writes no
            // target bytes.
            if (_mod_key.type == 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.keyCol;
            }
            else if (_mod_key.type == 1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)_mod_key.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(_mod_key.mouseX >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)_mod_key.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(_mod_key.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = _mod_key.mouseWheel;
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)_mod_key.interval;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(_mod_key.interval >> 8);

            // Wraps the write index: slot 511 advances to 512, which becomes 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

        }


        /// <summary>
        /// Runs only when a connection index is set. It clears the key's program and media settings
        /// before storing the new mapping.
        /// </summary>
        void ClickSaveBtn()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel mainWin = MainWindowViewModel.Instance;

                mainWin.EnabledLevel--;

                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);


                // Mode 2 is repeat, with the interval taken from the page. Mode 1 covers any mouse
                // target or a key other than itself. Mode 0 is left for the key mapped to itself.
                // The row test adds 1 to the physical row, so physical row 2, column 5 mapped to
                // target row 3, column 5 counts as itself.
                if (IsHot)
                {
                   modKey.mode = 2;
                   modKey.interval = Interval;
                }
                else if ((modKey.keyCol != FullKeyProgViewModel.Instance.curPhyCol) || (modKey.keyRow != FullKeyProgViewModel.Instance.curPhyRow + 1) || (modKey.type == 1))
                {
                    modKey.mode = 1;
                }
                else
                {
                   modKey.mode = 0;
                }

                // Stores a clone so later edits to modKey do not reach the program, then sends the
                // report and reloads the key's display.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = modKey.Clone();

                SendModData(modKey, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);

                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

        /// <summary>
        /// Each pass waits on the event and takes at most one entry from each queue. Read indexes
        /// wrap at MAX_PROG_STEP, and a queue is empty when its read and write indexes are equal.
        /// The pass then sleeps 1 ms.
        /// </summary>
        void Main_Thread()
        {

            while (true)
            {
                waitEvent.WaitOne();

                // A local copy, so the rest of this pass uses one hook even if the field is
                // replaced or set to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            OnKBMsg(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while(true);
                        }

                        // The entry counts as consumed even when IsHookStop made the handler
                        // ignore it.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            OnClickKeyboardMsg(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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


    }
}

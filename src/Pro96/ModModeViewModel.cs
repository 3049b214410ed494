/*
 * Lets the user choose what one selected physical key should send, either another key or a mouse
 * action, and writes that choice to the connected device. OPEN loads the key's stored mod into
 * tempMod, shows its description, tells the device to start hooking and creates a Hook whose two
 * FIFOs a worker thread polls. Each key press taken from those FIFOs rewrites tempMod and lights
 * the matching on-screen key through the UI dispatcher, while ModMouseCmd_Execute replaces tempMod
 * with a mouse action instead. SAVE drops the hook, and Save_ED stores tempMod in the shared key
 * table and queues a 20-byte record in the device send buffer; CLOSE and unloading drop the hook
 * without saving. The key being edited is picked by curPhyRow and curPhyCol on the
 * FullKeyProgViewModel singleton, and the device by conn_index on NavigationViewModel.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Input;

namespace RenraDex.Keyboard.Pro96
{
    public class ModModeViewModel : ViewModelBase
    {
        private static ModModeViewModel instance;

        /// <summary>
        /// Lazily created on the first get. The setter replaces the shared instance, and a later
        /// get returns whatever was set, creating a new one only when it is null.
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
            set
            {
                instance = value;
            }
        }

        public ModModeViewModel() : base()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// Both notice methods check this flag and drop events while it is true. Hook_TxThread
        /// still advances the FIFO read positions, so events that arrive while it is set are
        /// discarded, not delayed. Setting it raises no change notification.
        /// </summary>
        private bool _IsHookStop;
        public bool IsHookStop
        {
            get 
            {
                return  _IsHookStop;
            }
            set
            {
                _IsHookStop = value;
            }
        }

        /// <summary>
        /// Text for tempMod's current target. OPEN and ModMouseCmd_Execute set it on the UI side,
        /// and the press handlers set it from the worker thread.
        /// </summary>
        private string _DesContent;

        public string DesContent
        {
            get
            {
                return _DesContent;
            }
            set
            {
                _DesContent = value;
                RaisePropertyChangedEvent("DesContent");
            }
        }

        private bool _IsHot;
        public bool IsHot
        {
            get
            {
                return _IsHot;
            }
            set
            {
                // Turning IsHot on resets Interval to 24 every time. Turning it off leaves
                // Interval as it was. Save_ED reads this flag to choose mode 2.
                _IsHot = value;
                if (_IsHot == true)
                {
                    Interval = 24;
                }
                RaisePropertyChangedEvent("IsHot");
            }
        }

        /// <summary>
        /// Copied into tempMod.interval on save when IsHot is set, and sent low byte first; for
        /// example, 300 goes out as bytes 44 and 1.
        /// </summary>
        private UInt16 _Interval;
        public UInt16 Interval
        {
            get
            {
                return _Interval;
            }
            set
            {
                _Interval = value;
                RaisePropertyChangedEvent("Interval");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Every page load runs the OPEN branch, so each load re-reads the selected key from
            // the key table.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // The hook is dropped first so that later worker passes find no hook and stop changing
            // tempMod.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // A conn_index of -1 means no connection is selected. The && stops before the list is
            // indexed with -1.
            if ((NavigationViewModel.Instance.conn_index != -1) && 
                (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            // IsHot is cleared so the next OPEN starts from the stored mode. Interval is not reset
            // here.
            if (IsHot == true)
            {
                IsHot = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        /// <summary>
        /// The current keyboard hook, or null when no edit is active. Hook_TxThread reads it
        /// without locking and copies it once per pass.
        /// </summary>
        public Hook hook = null;

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string that names a ModModePageCmd member, in any letter
            // case. Enum.Parse throws for any other text, and the cast throws for values that are
            // not strings.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, ignoreCase : true))
            {
                case ModModePageCmd.OPEN:
                    // Edits go into tempMod. The entry in fullKeyProg.key is replaced only in
                    // Save_ED, so CLOSE leaves the stored entry untouched.
                    tempMod = NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();

                    // Type 0 is a key target, shown by its row and column. Otherwise the mouse
                    // fields are tried in the order button, wheel, X, Y, and the first nonzero one
                    // picks the text. If all four are zero, DesContent keeps its previous text.
                    if (tempMod.type == 0)
                    {
                        DesContent = KeyList.keyStr[(int)tempMod.keyRow, (int)tempMod.keyCol].ToString();
                    }
                    else
                    {
                        if (tempMod.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[tempMod.mouseButton];
                        }
                        else if (tempMod.mouseWheel != 0)
                        {
                            // mouseWheel is stored unsigned, and the SByte cast recovers its sign:
                            // 1 reads as up, and 255 becomes -1, which reads as down.
                            if ((SByte)tempMod.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if (tempMod.mouseX != 0)
                        {
                            // The Int16 cast recovers the sign: 8 stays 8 and shows as right,
                            // while 65528 becomes -8 and shows as left. These match the values
                            // ModMouseCmd_Execute writes.
                            if ((Int16)tempMod.mouseX > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (tempMod.mouseY != 0)
                        {
                            // The same sign rule applies to Y: 8 shows as down and 65528 (-8) as
                            // up.
                            if ((Int16)tempMod.mouseY > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                    }

                    // IsHot must be set before Interval, because turning IsHot on forces Interval
                    // to 24. The stored interval then overwrites that default.
                    if (tempMod.mode == 2)
                    {
                        IsHot = true;
                        Interval = tempMod.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }
                     
                    if ((NavigationViewModel.Instance.conn_index != -1) && 
                        (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    
                     
                    // The worker thread is created on the first OPEN only, and later OPENs reuse
                    // it.
                    if (hook_th == null)
                    {
                        Init_TxThread();
                    }

                    // A fresh hook is created on each OPEN, and Set then releases the worker.
                    // Nothing in this class resets thMRE, so after the first OPEN the worker runs
                    // every pass, idling on the null check whenever no hook exists.
                    hook = new Hook(HookMode.KB);
                    thMRE.Set();
                    IsEnabled = true;
                    break;

                case ModModePageCmd.SAVE:
                    // The hook is dropped before Save_ED so that later worker passes cannot change
                    // tempMod while it is being written out.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    
                    Save_ED();

                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    
                    break;

                case ModModePageCmd.CLOSE:
                    // CLOSE leaves tempMod and the key table as they are; the next OPEN reloads
                    // tempMod from the table.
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

        public RelayCommand ModMouseCmd { get; set; }

        /// <summary>
        /// Clears every mouse field and marks tempMod as a mouse target (type 1), then sets only
        /// the field for the chosen action. keyRow and keyCol are left unchanged. An unknown
        /// parameter leaves a mouse target with all fields zero and leaves DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            tempMod.type = 1;
            tempMod.mouseButton = 0;
            tempMod.mouseWheel = 0;
            tempMod.mouseY = 0;
            tempMod.mouseX = 0;

            switch (parameter.ToString())
            {
                case "LEFT":
                    // The button codes 1, 2 and 4 also serve as indexes into KeyList.mouseStr.
                    tempMod.mouseButton = 1;
                    DesContent = KeyList.mouseStr[tempMod.mouseButton];
                    break;

                case "RIGHT":
                    tempMod.mouseButton = 2;
                    DesContent = KeyList.mouseStr[tempMod.mouseButton];
                    break;

                case "MIDDLE":
                    tempMod.mouseButton = 4;
                    DesContent = KeyList.mouseStr[tempMod.mouseButton];
                    break;

                case "WHEEL_UP":
                    tempMod.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;

                case "WHEEL_DOWN":
                    // 255 is -1 as a signed byte, which OPEN reads back as wheel down.
                    tempMod.mouseWheel = 255;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;

                case "MOUSE_UP":
                    // 65528 is -8 as a 16-bit signed value, the negative of the 8 that MOUSE_DOWN
                    // writes.
                    tempMod.mouseY = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;

                case "MOUSE_DOWN":
                    tempMod.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;

                case "MOUSE_LEFT":
                    tempMod.mouseX = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;

                case "MOUSE_RIGHT":
                    tempMod.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;

            }
        }

        /// <summary>
        /// Runs on the worker thread. type and value come from a hookFIFO entry's wParam and hwnd.
        /// Types 256 and 260 are handled as presses, 257 and 261 as releases, and any other type is
        /// ignored. Only the low byte of value indexes VK_TO_INDEX, whose two columns give row and
        /// column; 255 in either column means there is no key, and the event is dropped.
        /// </summary>
        private void HookKeyboardNotice(int type, int value)
        {
            if (IsHookStop == false)
            {
                if ((type == 256) || (type == 260))
                {
                    byte row;
                    byte col;

                    row = KeyList.VK_TO_INDEX[value & 0xFF, 0];
                    col = KeyList.VK_TO_INDEX[value & 0xFF, 1];

                    if ((row != 255) && (col != 255))
                    {
                        tempMod.type = 0;

                        // EnterDetected takes row and col by ref. The values it leaves are the
                        // ones used for both tempMod and the on-screen key.
                        KeyList.EnterDetected(value, ref row, ref col);

                        tempMod.keyRow = row;
                        tempMod.keyCol = col;
                        DesContent = KeyList.keyStr[(int)row, (int)col].ToString();
                        // Invoke blocks this worker thread until the UI thread has marked the pkb
                        // key as down, so this pass does not move on before that.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                else if ((type == 257) || (type == 261))
                {
                    // A release only clears the highlight; tempMod keeps the last pressed key.
                    byte row;
                    byte col;

                    row = KeyList.VK_TO_INDEX[value & 0xFF, 0];
                    col = KeyList.VK_TO_INDEX[value & 0xFF, 1];

                    if ((row != 255) && (col != 255))
                    {
                        KeyList.EnterDetected(value, ref row, ref col);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Does the same job as HookKeyboardNotice for the click FIFO. Its entries already carry
        /// row and col, so there is no VK lookup and no EnterDetected step. A state of 1 is a
        /// press, and every other value is a release.
        /// </summary>
        private void HookClickKeyboardNotice(byte state, byte row, byte col)
        {
            if (IsHookStop == false)
            {
                if (state == 1)
                {
                    tempMod.type = 0;

                    tempMod.keyRow = row;
                    tempMod.keyCol = col;
                    DesContent = KeyList.keyStr[(int)row, (int)col].ToString();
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

        private void Init_TxThread()
        {
            // The event starts unsignaled, so the new thread blocks in WaitOne until OPEN calls
            // Set.
            thMRE = new ManualResetEvent(false);
            hook_th = new Thread(Hook_TxThread);
            hook_th.Priority = ThreadPriority.BelowNormal;
            hook_th.Start();
        }


        /// <summary>
        /// Does nothing unless a connection is selected. Otherwise it lowers MainWindowViewModel's
        /// EnabledLevel and resets the current key's prog and media settings. It then chooses
        /// tempMod.mode, stores tempMod in fullKeyProg, writes one record into the sendBuf ring and
        /// reloads the key on screen.
        /// </summary>
        private void Save_ED()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                UInt16 key_crc16;

                MainWindowViewModel.Instance.EnabledLevel--;

                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                // Mode 2 carries the hot interval. Otherwise mode is 1 when the target differs
                // from the key itself or is a mouse action, and 0 when the key maps to itself.
                // Example: physical row 2, col 3 mapped as type 0 to row 2, col 3 gives mode 0;
                // mapped to row 2, col 4 it gives mode 1.
                if (IsHot)
                {
                    tempMod.mode = 2;
                    tempMod.interval = Interval;
                }
                else
                {
                    if ((tempMod.keyCol != FullKeyProgViewModel.Instance.curPhyCol) ||
                        (tempMod.keyRow != FullKeyProgViewModel.Instance.curPhyRow) ||
                        (tempMod.type == 1))
                    {
                        tempMod.mode = 1;
                    }
                    else
                    {
                        tempMod.mode = 0;
                    }
                }



                // The table entry's own mode is set to 0 and its mod replaced before UpdateAllStep
                // runs below.
                NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].mod = tempMod.Clone();

                // Layout of the record in the slot at writeAddr: bytes 0 and 1 are fixed at 8 and
                // 3, byte 2 is 0, and bytes 3 and 4 are the physical row and column. Byte 5 holds
                // locked shifted left by 4. Bytes 6 to 17 carry the tempMod fields, with 16-bit
                // values low byte first. Bytes 18 and 19 hold the UpdateAllStep result, also low
                // byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                // UpdateAllStep is called only after the key table holds the new mod.
                key_crc16 = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(key_crc16);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(key_crc16 >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)
                    ((NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].locked << 4) |
                     0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = tempMod.type;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = tempMod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = tempMod.keyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = tempMod.mouseButton;
                // Example: MOUSE_LEFT's mouseX of 65528 is written as 248 followed by 255.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(tempMod.mouseX);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(tempMod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(tempMod.mouseY);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(tempMod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (tempMod.mouseWheel);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (tempMod.mode);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(tempMod.interval);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(tempMod.interval >> 8);
                // writeAddr advances one slot and wraps at 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

        Thread hook_th;
        ManualResetEvent thMRE;
        /// <summary>
        /// The working mod between OPEN and SAVE. It is written both by the UI command handlers and
        /// by the notice methods on the worker thread.
        /// </summary>
        ModKey tempMod;

        /// <summary>
        /// Loops forever. Each pass waits on thMRE, takes at most one entry from hookFIFO and one
        /// from clickKeyboardFIFO, and then sleeps about 1 ms. A FIFO is empty when its read and
        /// write positions are equal.
        /// </summary>
        private void Hook_TxThread()
        {
            while (true)
            {
                thMRE.WaitOne();
                Hook hook = this.hook;
                // The hook can be cleared and nulled by SAVE, CLOSE or unload while this loop
                // runs, so each pass takes its own copy and checks that.
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            HookKeyboardNotice(
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }

                        hook.hookFIFO.readAddr++;
                        // The read position wraps at MAX_PROG_STEP, so the last slot is followed
                        // by slot 0, matching a writer that wraps at the same bound.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            // state, row and col pass straight through to HookClickKeyboardNotice,
                            // which uses row and col as pkb indexes.
                            HookClickKeyboardNotice(
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }

                        hook.clickKeyboardFIFO.readAddr++;
                        // The read position advances even when IsHookStop makes the handler drop
                        // the entry.
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }
    }
}

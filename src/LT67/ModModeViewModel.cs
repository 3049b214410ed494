/*
 * Lets the user pick what one physical key of the connected keyboard should emit, either another
 * key or a mouse action, and writes that choice to the device. OPEN copies the stored mapping of
 * the selected key into mod_key and starts a keyboard Hook. A background thread drains the hook's
 * two FIFOs and feeds KeyDown and MouseUpDown, which overwrite mod_key and highlight keys in
 * FullKeyProgViewModel. SAVE drops the hook, stores mod_key back into NavigationViewModel's
 * fullKeyProg and queues a send record in the device buffer, while CLOSE drops the hook without
 * storing anything.
 */
using RenraDex.Keyboard.Class;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace RenraDex.Keyboard.LT67
{
    public class ModModeViewModel : Helpers.ViewModelBase
    {
        private static ModModeViewModel _instance;

        public static ModModeViewModel Instance
        {
            // Created on first read; the setter can replace the shared instance, and later reads
            // return whatever was set.
            get { if (_instance == null) _instance = new ModModeViewModel(); return _instance; }
            set => _instance = value;
        }

        public ModModeViewModel()
        {
            // Wires the mouse-choice buttons to ModMouseCmd_Execute, which rewrites mod_key as a
            // mouse action.
            ModMouseCmd = new Helpers.RelayCommand(this.ModMouseCmd_Execute);
        }


        /// <summary>
        /// While true, KeyDown and MouseUpDown ignore captured input, so mod_key and the key
        /// highlights stay unchanged. Changes raise no notification.
        /// </summary>
        private bool _IsHookStop = false;
        public bool IsHookStop
        {
            get => _IsHookStop;
            set => _IsHookStop = value;
        }

        private string _DesContent;
        public string DesContent
        {
            get => _DesContent;
            set
            {
                _DesContent = value; Notify(nameof(DesContent));
            }
        }
        private bool _IsHot;
        public bool IsHot
        {
            get => _IsHot;
            set
            {
                // Turning hot mode on always resets Interval to 24. Callers that want a stored
                // interval must assign it after setting IsHot, as OPEN does.
                _IsHot = value;
                if (_IsHot) Interval = 24;
                Notify(nameof(IsHot));
            }
        }

        private ushort _Interval;
        public ushort Interval
        {
            get => _Interval;
            set { _Interval = value; Notify(nameof(Interval)); }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Drops the hook first, so the worker thread finds no hook and stops applying input to
            // mod_key.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // HOOK_ED_CMD is sent only when a connection is selected and its device exists; either
            // missing skips the call.
            if (NavigationViewModel.Instance.conn_index != -1 && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev!=null))
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            if (IsHot)
                IsHot = false;

            FullKeyProgViewModel.Instance.KeyDownClear();

        }
        /// <summary>
        /// Read by the worker thread on every pass and replaced or nulled on the UI side. A null
        /// hook makes the worker skip all FIFO processing.
        /// </summary>
        public Hook hook;
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:

                    // The selected key's stored mapping is cloned into mod_key, so edits before
                    // SAVE act on that copy.
                    mod_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();

                    // DesContent is chosen by priority: a keyboard mapping (type 0) uses the key
                    // name. Otherwise the first nonzero of button, wheel, X and Y decides. If all
                    // are zero, DesContent keeps its previous text.
                    if (mod_key.type == 0)
                    { 
                        DesContent = KeyList.keyStr[mod_key.keyRow, mod_key.keyCol].ToString();
                    }
                    else if (mod_key.mouseButton != 0)
                    {
                        DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    }
                    else if (mod_key.mouseWheel != 0)
                    {
                        // The wheel byte is read as signed. For example, 0xFF becomes -1, which
                        // shows wheel-down, and 1 shows wheel-up.
                        if ((sbyte)mod_key.mouseWheel > 0)
                            DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                        else
                            DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    }
                    else if (mod_key.mouseX != 0)
                    {
                        // The 16-bit value is read as signed. For example, 0xFFF8 becomes -8,
                        // which selects the left label, and 0x08 selects the right label.
                        if ((Int16)mod_key.mouseX > 0)
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                        else
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    }
                    else if (mod_key.mouseY != 0)
                    {
                        if ((Int16)mod_key.mouseY > 0)
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        else
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    }

                    if (mod_key.mode == 2)
                    {
                        // IsHot must be set before Interval, because its setter overwrites
                        // Interval with 24.
                        IsHot = true;
                        Interval = mod_key.interval;
                    }
                    else
                        IsHot = false;

                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev!=null)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    // The worker thread is created only on the first OPEN and is reused after
                    // that. A later OPEN only swaps in a new hook.
                    if (proc_thread == null)
                        StartTask();

                    hook = new Hook(HookMode.KB);

                    // threadEvent is a manual-reset event, so once set here it stays signalled and
                    // the worker keeps looping.
                    threadEvent.Set();
                    IsEnabled = true;

                    break;
                case ModModePageCmd.SAVE:
                    // The hook is cleared before SaveData so captured input can no longer change
                    // mod_key while it is stored and sent.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    SaveData();

                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }


                    break;
                case ModModePageCmd.CLOSE:
                    // CLOSE stores nothing. The edited mod_key is discarded, and the next OPEN
                    // reloads it from fullKeyProg.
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

        Helpers.RelayCommand _ModMouseCmd;
        public Helpers.RelayCommand ModMouseCmd
        {
            get => _ModMouseCmd;
            set => _ModMouseCmd = value;
        }
        ModKey mod_key;
        /// <summary>
        /// Turns mod_key into a mouse action (type 1) and zeroes every mouse field first, so
        /// exactly one of button, wheel, X or Y is nonzero afterwards. An unrecognised parameter
        /// leaves all four at zero with type 1, and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            mod_key.type = 1;

            mod_key.mouseButton = 0;
            mod_key.mouseWheel = 0;
            mod_key.mouseY = 0;
            mod_key.mouseX = 0;
            switch (parameter.ToString())
            {
                case "鼠标左键":
                    // The button values 1, 2 and 4 are also used directly as indexes into
                    // mouseStr, matching how OPEN looks up the label.
                    mod_key.mouseButton = 1;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "鼠标右键":
                    mod_key.mouseButton = 2;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "鼠标中键":
                    mod_key.mouseButton = 4;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "滚轮向上":
                    mod_key.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "滚轮向下":
                    // Stored as 0xFF so that OPEN's signed byte read gives -1 and shows
                    // wheel-down.
                    mod_key.mouseWheel = 0xFF;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "鼠标向上":
                    // 0xFFF8 is -8 when read as Int16. The sign selects up versus down in OPEN,
                    // and the same value is sent as two little-endian bytes.
                    mod_key.mouseY = 0xFFF8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "鼠标向下":
                    mod_key.mouseY = 0x08;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "鼠标向左":
                    mod_key.mouseX = 0xFFF8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "鼠标向右":
                    mod_key.mouseX = 0x08;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on the worker thread with a message code and a value whose low byte indexes
        /// VK_TO_INDEX. Codes 0x100 and 0x104 mark a press, which records the key and highlights
        /// it. Codes 0x101 and 0x105 only clear the highlight, and any other code is ignored.
        /// </summary>
        private void KeyDown(Int32 _param, Int32 _hwnd)
        {
            if (!IsHookStop)
            {
                if (_param == 0x100 || _param == 0x104)
                {
                    byte _row = KeyList.VK_TO_INDEX[_hwnd & 0xFF, 0];
                    byte _col = KeyList.VK_TO_INDEX[_hwnd & 0xFF, 1];
                    // A row or column of 0xFF means the value has no key position, so the event is
                    // dropped.
                    if (_row != 0xFF && _col != 0xFF)
                    {
                        mod_key.type = 0;

                        // EnterDetected receives the row and column by reference and may replace
                        // them before they are stored and used as indexes.
                        KeyList.EnterDetected(_hwnd, ref _row, ref _col);
                        mod_key.keyRow = _row;
                        mod_key.keyCol = _col;
                        DesContent = KeyList.keyStr[_row, _col].ToString();

                        // The on-screen keys belong to the UI thread, so the highlight change is
                        // marshalled through the dispatcher. Invoke blocks the worker until it
                        // completes.
                        System.Windows.Application.Current.Dispatcher.Invoke(
                            () =>
                            {
                                FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = true;
                            });
                    }
                }
                else if (_param == 0x101 || _param == 0x105)
                {
                    byte _row = KeyList.VK_TO_INDEX[_hwnd & 0xFF, 0];
                    byte _col = KeyList.VK_TO_INDEX[_hwnd & 0xFF, 1];
                    if (_row != 0xFF && _col != 0xFF)
                    {
                        KeyList.EnterDetected(_hwnd, ref _row, ref _col);

                        System.Windows.Application.Current.Dispatcher.Invoke(
                            () =>
                            {
                                FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = false;
                            });
                    }
                }
            }
        }
        /// <summary>
        /// Handles key positions reported through clickKeyboardFIFO, where row and column are
        /// already resolved. A state of 1 records the key in mod_key and highlights it. Any other
        /// state only clears the highlight.
        /// </summary>
        private void MouseUpDown(byte type, byte _row, byte _col)
        {
            if (!IsHookStop)
            {
                if (type == 1)
                {
                    mod_key.type = 0;
                    mod_key.keyRow = _row;
                    mod_key.keyCol = _col;
                    DesContent = KeyList.keyStr[_row, _col].ToString();
                    System.Windows.Application.Current.Dispatcher.Invoke(
                                            () =>
                                            {
                                                FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = true;
                                            });
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(
                                            () =>
                                            {
                                                FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = false;
                                            });
                }
            }
        }
        ManualResetEvent threadEvent;
        Thread proc_thread;
        /// <summary>
        /// Must run before threadEvent is used, since it creates the event unsignalled and the
        /// thread that waits on it.
        /// </summary>
        void StartTask()
        {
            threadEvent = new ManualResetEvent(false);
            proc_thread = new System.Threading.Thread(this.RecvThreadProc);
            proc_thread.Priority = ThreadPriority.BelowNormal;
            proc_thread.Start();
        }


        /// <summary>
        /// Fills the slot at writeAddr in the device's 512-slot send ring and advances writeAddr.
        /// Bytes 10 to 15 depend on the mapping type, and a type other than 0 or 1 leaves them as
        /// they were. Example: locked 1 gives byte 8 = 0x10, and a CRC of 0x1234 gives byte 4 =
        /// 0x34 and byte 5 = 0x12.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (0x08);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (0x03);


            // UpdateAllStep supplies the 16-bit value placed little-endian in bytes 4 and 5.
            UInt16 crc = FullKeyProgViewModel.Instance.UpdateAllStep();

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(crc);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(crc >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(prog_cmd);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (phy_col);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (phy_row);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked<<4) | 0);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _mod_key.type;


            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (_mod_key.mode);

            if (_mod_key.type == 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.keyCol;
            }
            else if (_mod_key.type == 1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.mouseButton;
                // Each 16-bit mouse delta is split low byte first. For example, 0xFFF8 is written
                // as 0xF8 then 0xFF.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)_mod_key.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(_mod_key.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)_mod_key.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(_mod_key.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = _mod_key.mouseWheel;
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(_mod_key.interval);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(_mod_key.interval >> 8);

            // The increment and modulo wrap the index, so slot 511 is followed by slot 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Does nothing when no connection is selected. Otherwise it resets the key's other
        /// programming and stores mod_key into fullKeyProg. It then queues one send record for the
        /// current physical key and reloads that key.
        /// </summary>
        void SaveData()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                if (IsHot)
                {
                    mod_key.mode = 2;
                    mod_key.interval = Interval;
                }
                else
                {
                    // Mode 0 is used only for a keyboard mapping whose target is one row below the
                    // physical key in the same column. Example: physical row 2, column 5 with
                    // keyRow 3, keyCol 5 and type 0 gives mode 0. Any other target, or any mouse
                    // mapping, gives mode 1.
                    if (!(mod_key.keyCol == FullKeyProgViewModel.Instance.curPhyCol && mod_key.keyRow == FullKeyProgViewModel.Instance.curPhyRow + 1) || mod_key.type == 1)
                        mod_key.mode = 1;
                    else
                        mod_key.mode = 0;
                }

                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                // The stored value is a Clone of mod_key rather than the field itself.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = mod_key.Clone();

                SendModData(mod_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

        /// <summary>
        /// Loops forever on the worker thread. It blocks on threadEvent only until OPEN first sets
        /// it, then polls every millisecond. Each pass handles at most one entry from each FIFO,
        /// and a FIFO is empty when its readAddr equals writeAddr.
        /// </summary>
        private void RecvThreadProc()
        {
            while (true)
            {
                threadEvent.WaitOne();
                // Copies the field once so the whole pass uses the same hook even if another
                // thread replaces or nulls this.hook meanwhile.
                Hook hook = this.hook;


                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            KeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // The read index wraps at MAX_PROG_STEP, which must match the size the
                        // hook uses when writing.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            MouseUpDown(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }


                // The 1 ms sleep keeps the polling loop from spinning at full speed while the
                // event stays set.
                Thread.Sleep(1);
            }
        }
    }
}

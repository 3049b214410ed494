/*
 * Edits the single substitute action ("mod") bound to the physical key at
 * FullKeyProgViewModel.curPhyRow/curPhyCol. OPEN clones the stored ModKey into _mod_key, shows its
 * description, sends HOOK_OP_CMD to the connected device and starts a keyboard Hook. While that
 * hook is live, a background thread drains the hook's two FIFOs and overwrites _mod_key with each
 * pressed key, and ModMouseCmd can replace it with a mouse action instead. SAVE drops the hook,
 * picks a mode, stores a clone back into fullKeyProg and queues one record into the device's send
 * ring, while CLOSE and unload discard the edit. The hook field, _mod_key and the shared
 * singletons are touched from both the UI thread and the worker thread.
 */
using RenraDex.Keyboard.Mix64;
using Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.Mix64
{
    public class ModModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Standard Windows keyboard message codes compared against wParam: both down codes record
        /// a key and light its cell, both up codes only clear the cell.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Created lazily on the first get of Instance; the setter lets callers replace it.
        /// </summary>
        private static ModModeViewModel instance;
        /// <summary>
        /// While true, both key handlers ignore every event; it can only be changed through
        /// IsHookStop.
        /// </summary>
        private bool is_hook_stop = false;
        private string des_content;
        private bool is_hot = false;
        private ushort interval;

        /// <summary>
        /// Non-null only between OPEN and SAVE/CLOSE/unload; the worker thread copies this
        /// reference at the start of each loop pass.
        /// </summary>
        public Hook hook;

        private RelayCommand _modmousecmd;
        /// <summary>
        /// Working copy cloned from the stored key on OPEN, so edits stay out of fullKeyProg until
        /// SAVE stores a fresh clone.
        /// </summary>
        private ModKey _mod_key;
        /// <summary>
        /// Created together with mEvent in _threadMonSendBufInit on the first OPEN and reused by
        /// every later OPEN.
        /// </summary>
        private Thread _threadMonSendBuf;
        /// <summary>
        /// Manual-reset event: once OPEN sets it, nothing here resets it, so after the first OPEN
        /// the worker polls roughly every millisecond.
        /// </summary>
        private ManualResetEvent mEvent;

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
        /// Binds ModMouseCmd to ModMouseCmd_Execute; no other state is prepared until OPEN runs.
        /// </summary>
        public ModModeViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        public bool IsHookStop { get { return is_hook_stop; } set { is_hook_stop = value; } }
        public string DesContent
        {
            get { return des_content; }
            set
            {
                des_content = value;
                RaisePropertyChanged("DesContent");
            }
        }
        /// <summary>
        /// Turning hot on overwrites Interval with 24, so any caller that wants a specific interval
        /// must set Interval after IsHot, as OPEN does.
        /// </summary>
        public bool IsHot
        {
            get { return is_hot; }
            set
            {
                is_hot = value;
                if (is_hot) { Interval = 24; }
                RaisePropertyChanged("IsHot");
            }
        }
        public ushort Interval
        {
            get { return interval; }
            set
            {
                interval = value;
                RaisePropertyChanged("Interval");
            }
        }

        /// <summary>
        /// Loading the page is what opens the editor, through the same OPEN path as PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Tears down without saving: the hook is cleared, HOOK_ED_CMD is sent if a connection is
        /// selected and has a device, the key is deselected, hot mode is dropped and all key-down
        /// highlights are cleared.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }
            if (FullKeyProgViewModel.Instance.curKey != null) { FullKeyProgViewModel.Instance.curKey.IsSelected = false; }
            if (IsHot) { IsHot = false; }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is parsed case-insensitively; a string that names no ModModePageCmd
            // member makes Enum.Parse throw.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    // Cloning keeps the stored definition untouched until SAVE writes back a new
                    // clone.
                    _mod_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    // Type 0 describes a keyboard key by its keyRow/keyCol cell in KeyList.keyStr;
                    // any other type is described as a mouse action.
                    if (_mod_key.type == 0)
                    {
                        DesContent = KeyList.keyStr[_mod_key.keyRow, _mod_key.keyCol].ToString();
                    }
                    else //mouse
                    {
                        // The first non-zero field wins in the order button, wheel, X, Y;
                        // ModMouseCmd_Execute zeroes all four before setting one, so a saved mouse
                        // action has exactly one of them set.
                        if (_mod_key.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[_mod_key.mouseButton];
                        }
                        else if (_mod_key.mouseWheel != 0)
                        {
                            // The wheel byte is read as signed: 1 gives up, while 255 becomes -1
                            // and gives down.
                            if ((sbyte)_mod_key.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if (_mod_key.mouseX != 0)
                        {
                            // The 16-bit value is read as signed: 8 gives right, while 65528
                            // becomes -8 and gives left.
                            if ((short)_mod_key.mouseX > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (_mod_key.mouseY != 0)
                        {
                            if ((short)_mod_key.mouseY > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                    }
                    // Stored mode 2 is the only one shown as hot; modes 0 and 1 both come back as
                    // IsHot false.
                    if (_mod_key.mode == 2)
                    {
                        IsHot = true;
                        // Must follow IsHot = true, because that setter has just forced Interval
                        // to 24.
                        Interval = _mod_key.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }
                    // Tells the selected device that hook editing has begun; unload sends the
                    // matching HOOK_ED_CMD.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    // The worker thread is made once per view-model instance; later OPENs reuse
                    // it.
                    if (_threadMonSendBuf == null) { _threadMonSendBufInit(); }
                    // Each OPEN creates a new keyboard hook; the worker starts reading its FIFOs
                    // on its next pass.
                    hook = new Hook(HookMode.KB);
                    // Releases the worker; because the event is manual-reset it stays signaled for
                    // good.
                    mEvent.Set();
                    IsEnabled = true;
                    break;

                case ModModePageCmd.SAVE:
                    // Clearing the hook first means later worker passes see null and stop
                    // overwriting _mod_key while it is being saved.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    ModKeySaveData();
                    if (FullKeyProgViewModel.Instance.curKey != null) { FullKeyProgViewModel.Instance.curKey.IsSelected = false; }
                    break;

                case ModModePageCmd.CLOSE:
                    // Leaves without ModKeySaveData, so edits made to _mod_key since OPEN are
                    // dropped.
                    IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    if (FullKeyProgViewModel.Instance.curKey != null) { FullKeyProgViewModel.Instance.curKey.IsSelected = false; }
                    break;
            }
        }

        public RelayCommand ModMouseCmd
        {
            get { return _modmousecmd; }
            set { _modmousecmd = value; }
        }

        /// <summary>
        /// Switches the working copy to a mouse action; an unrecognised parameter still leaves type
        /// 1 with every mouse field zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            _mod_key.type = 1;
            _mod_key.mouseButton = 0;
            _mod_key.mouseWheel = 0;
            _mod_key.mouseY = 0;
            _mod_key.mouseX = 0;
            switch (parameter.ToString())
            {
                case "LEFT":
                    // The button values 1, 2 and 4 are stored as they are and also used directly
                    // as indexes into mouseStr.
                    _mod_key.mouseButton = 1;
                    DesContent = KeyList.mouseStr[_mod_key.mouseButton];
                    break;
                case "RIGHT":
                    _mod_key.mouseButton = 2;
                    DesContent = KeyList.mouseStr[_mod_key.mouseButton];
                    break;
                case "CENTER":
                    _mod_key.mouseButton = 4;
                    DesContent = KeyList.mouseStr[_mod_key.mouseButton];
                    break;
                case "WHEEL_UP":
                    _mod_key.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "WHEEL_DOWN":
                    // 255 is -1 as a signed byte, which OPEN reads back as wheel down.
                    _mod_key.mouseWheel = 255;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "MOUSE_UP":
                    // 65528 is -8 as a signed 16-bit value, which OPEN reads back as up;
                    // MOUSE_DOWN uses +8.
                    _mod_key.mouseY = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "MOUSE_DOWN":
                    _mod_key.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "MOUSE_LEFT":
                    // As with mouseY, 65528 reads back as -8 (left) and 8 as right.
                    _mod_key.mouseX = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "MOUSE_RIGHT":
                    _mod_key.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }

        }

        /// <summary>
        /// Handles entries from clickKeyboardFIFO, which already carry a row and column: state 1
        /// records that cell as the target and lights it, any other state only clears its
        /// highlight.
        /// </summary>
        private void _kb_hook_clicked_keyboard_proc(byte state, byte row, byte col)
        {
            byte tmp_row = row;
            byte tmp_col = col;
            if (!IsHookStop)
            {
                if (state == 1)
                {
                    _mod_key.type = 0;
                    _mod_key.keyRow = tmp_row;
                    _mod_key.keyCol = tmp_col;
                    DesContent = KeyList.keyStr[tmp_row, tmp_col].ToString();
                    // Runs on the worker thread, so the pkb cell is updated through the
                    // dispatcher; Invoke blocks the worker until the UI thread has applied it.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[tmp_row, tmp_col].IsKeyDown = true;
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[tmp_row, tmp_col].IsKeyDown = false;
                    });
                }
            }
        }

        /// <summary>
        /// Handles entries from hookFIFO: the low byte of vkCode indexes VK_TO_INDEX to find a
        /// keyboard cell, and codes mapped to 255 in either column are ignored.
        /// </summary>
        private void _kb_hook_keyboard_proc(int wParam, int vkCode)
        {
            byte tmp_row, tmp_col;
            if (!IsHookStop)
            {
                if (wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN)
                {

                    {
                        tmp_row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                        tmp_col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                        if (tmp_row != 255 && tmp_col != 255)
                        {
                            _mod_key.type = 0;
                            // EnterDetected may rewrite the row and column by ref, so the stored
                            // key, description and highlight all use the adjusted cell.
                            KeyList.EnterDetected(vkCode, ref tmp_row, ref tmp_col);
                            _mod_key.keyRow = tmp_row;
                            _mod_key.keyCol = tmp_col;
                            DesContent = KeyList.keyStr[tmp_row, tmp_col].ToString();

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                FullKeyProgViewModel.Instance.pkb[tmp_row, tmp_col].IsKeyDown = true;
                            });
                        }
                    }
                }
                else if (wParam == WM_KEYUP || wParam == WM_SYSKEYUP)
                {
                    tmp_row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    tmp_col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                    if (tmp_row != 255 && tmp_col != 255)
                    {
                        // Key-up goes through the same adjustment as key-down, so it clears the
                        // same cell the press lit.
                        KeyList.EnterDetected(vkCode, ref tmp_row, ref tmp_col);

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[tmp_row, tmp_col].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The event starts unsignaled, so the new thread blocks in WaitOne until OPEN sets it;
        /// BelowNormal priority keeps polling behind the UI.
        /// </summary>
        private void _threadMonSendBufInit()
        {
            mEvent = new ManualResetEvent(false);
            _threadMonSendBuf = new Thread(_threadMonSendBufRun);
            _threadMonSendBuf.Priority = ThreadPriority.BelowNormal;
            _threadMonSendBuf.Start();
        }

        /// <summary>
        /// Writes one record into the device's send ring at writeAddr, then advances the slot.
        /// Needs a valid conn_index and a non-null hidDev. The parameter _mod_key hides the field
        /// of the same name. Layout: byte 2 command, 4–5 all_step, 6 row, 7 column, 8 lock flag, 9
        /// type, 10–15 payload, 16 mode, 17–18 interval. Multi-byte values go low byte first.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {

            unsafe
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                ushort all_step = FullKeyProgViewModel.Instance.UpdateAllStep();
                // all_step is split low byte first: 300 is written as 0x2C then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)all_step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(all_step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
                // The locked value goes into the upper nibble with the lower nibble zero: locked 1
                // gives 0x10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4 | 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _mod_key.type;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = _mod_key.mode;
                if (_mod_key.type == 0)// key
                {
                    // For a key, bytes 10–11 carry the target cell; bytes 12–15 are not written in
                    // this branch.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.keyRow;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.keyCol;
                }
                else if (_mod_key.type == 1)//mouse
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.mouseButton;
                    // The 16-bit offsets are split little-endian: mouseX 65528 becomes 0xF8 in
                    // byte 11 and 0xFF in byte 12.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(_mod_key.mouseX);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(_mod_key.mouseX >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(_mod_key.mouseY);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(_mod_key.mouseY >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = _mod_key.mouseWheel;
                }
                // The interval is written for every type, even when the mode is not hot.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)_mod_key.interval;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(_mod_key.interval >> 8);

                // Each call advances the ring slot by one.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                // Wraps the slot index into 0–511, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Does nothing when no connection is selected (conn_index -1). Otherwise it lowers
        /// EnabledLevel by one, clears the key's prog and media assignments, picks a mode, stores
        /// the result, sends it and reloads the key view.
        /// </summary>
        private void ModKeySaveData()
        {
            MainWindowViewModel main_mode;
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                main_mode = MainWindowViewModel.Instance;
                main_mode.EnabledLevel--;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                if (IsHot)
                {
                    // Hot mode stores the interval taken from the Interval property, not from the
                    // interval the key was opened with.
                    _mod_key.mode = 2;
                    _mod_key.interval = Interval;
                }
                else
                {
                    // A key target at the same column and exactly one row below the edited key is
                    // stored as mode 0; anything else, including every mouse action, becomes mode
                    // 1. For example, editing cell (2,5) with target (3,5) gives mode 0.
                    if (_mod_key.keyCol == FullKeyProgViewModel.Instance.curPhyCol &&
                        _mod_key.keyRow == (FullKeyProgViewModel.Instance.curPhyRow + 1) && _mod_key.type != 1)
                    {
                        _mod_key.mode = 0;
                    }
                    else
                    {
                        _mod_key.mode = 1;
                    }
                }
                // The key's own mode is set to 0 and its mod replaced by a clone, so later changes
                // to _mod_key do not reach the stored definition.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = _mod_key.Clone();
                // The device is sent the same values that were just stored, as a PROG_SINGE_SET
                // record for this cell.
                SendModData(_mod_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol,
                    PROG_CMD.PROG_SINGE_SET);
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }

        }

        /// <summary>
        /// Worker loop: each pass waits on mEvent, takes one reference to the current hook, handles
        /// at most one entry from each FIFO and sleeps about 1 ms. A FIFO holds pending entries
        /// while readAddr differs from writeAddr.
        /// </summary>
        private void _threadMonSendBufRun()
        {
            while (true)
            {
                mEvent.WaitOne();
                // A local copy keeps this pass working on one hook even if SAVE, CLOSE or unload
                // sets the field to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's hwnd field is passed as the vkCode argument.
                            _kb_hook_keyboard_proc(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {

                            }
                        }
                        hook.hookFIFO.readAddr++;
                        // The read index wraps at MAX_PROG_STEP, the same bound the hook's FIFO
                        // uses.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            // Clicked entries carry state, row and column, which go straight to
                            // the cell-based handler.
                            _kb_hook_clicked_keyboard_proc(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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

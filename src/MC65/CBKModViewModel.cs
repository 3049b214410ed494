/*
 * Lets the user pick the action a combo key performs: one keyboard key or one mouse action,
 * optionally repeated at an interval, and writes the choice into the connected device's send
 * queue. On OPEN, the stored action is cloned into _mod and a Hook is created. A background thread
 * then drains the hook's two FIFOs into OnHookKey and OnClickKeyboard, which overwrite _mod and
 * DesContent. ModMouseCmd_Execute replaces _mod with a mouse action instead. SAVE copies _mod back
 * into NavigationViewModel.Instance.cbkProg and queues three packets in the device ring buffer
 * through SendModData.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using RenraDex;
using static RenraDex.Keyboard.MC65.KeyList;

namespace RenraDex.Keyboard.MC65
{
    public class CBKModViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily created by the Instance getter on first read; the public setter can replace it.
        /// </summary>
        private static CBKModViewModel _instance;
        /// <summary>
        /// Checked at the top of OnHookKey and OnClickKeyboard; while true, captured key events are
        /// dropped and leave _mod and the on-screen keys unchanged.
        /// </summary>
        private bool _isHookStop;
        private string _desContent;
        private bool _isHot;
        /// <summary>
        /// Repeat interval written into packet bytes 17 and 18 when the mod is saved in hot mode.
        /// </summary>
        private ushort _interval;
        public Hook hook;
        public Helpers.RelayCommand ModMouseCmd { get; set; }
        /// <summary>
        /// Working copy of the action being edited; it reaches cbkProg only through UpdateModKey,
        /// so CLOSE discards edits.
        /// </summary>
        private ModKey _mod;
        /// <summary>
        /// Created once by StartHookThread and reused for every later OPEN.
        /// </summary>
        private Thread _thread;
        private ManualResetEvent _event;
        public static CBKModViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new CBKModViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

        public CBKModViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        public bool IsHookStop { get => _isHookStop; set => _isHookStop = value; }
        public string DesContent
        {
            get => _desContent;
            set { _desContent = value; NotifyPropertyChanged("DesContent"); }
        }
        public bool IsHot
        {
            get => _isHot;
            // Turning hot mode on forces Interval to 24, so a caller that wants another value must
            // set Interval after IsHot, as OPEN does.
            set { _isHot = value; if (_isHot) Interval = 24; NotifyPropertyChanged("IsHot"); }
        }
        public ushort Interval { get => _interval; set { _interval = value; NotifyPropertyChanged("Interval"); } }

        public override void LoadedCmd_Execute(object parameter) { PageCmd.Execute("OPEN"); }
        /// <summary>
        /// Tears down everything OPEN set up: the hook, the device hook mode (only when a
        /// connection is selected), the key selection, hot mode and any keys still shown as
        /// pressed.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null) { hook.HookClear(); hook = null; }
            if (NavigationViewModel.Instance.conn_index != -1
                && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            if (ComboKeyProgViewModel.Instance.curKey != null) ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            if (IsHot) IsHot = false;
            ComboKeyProgViewModel.Instance.KeyDownClear();
        }
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    // Cloned so that key presses and mouse buttons edit a private copy until SAVE.
                    _mod = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();
                    // Description comes from the first field that is set, in this order: key for
                    // type 0, then button, wheel, X and Y. Wheel is read as sbyte, so 1 shows up
                    // and 255 (-1) shows down. X and Y are read as short, so 65528 (-8) shows
                    // left/up and 8 shows right/down.
                    if (_mod.type == 0)
                        DesContent = KeyList.keyStr[_mod.keyRow, _mod.keyCol].ToString();
                    else if (_mod.mouseButton != 0) DesContent = KeyList.mouseStr[_mod.mouseButton];
                    else if (_mod.mouseWheel != 0) DesContent = (sbyte)_mod.mouseWheel > 0 ? KeyList.mouseStr[KeyList.WHEEL_UP_INDEX] : KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    else if (_mod.mouseX != 0)     DesContent = (short)_mod.mouseX > 0 ? KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX] : KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    else if (_mod.mouseY != 0)     DesContent = (short)_mod.mouseY > 0 ? KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX]  : KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    // Interval is assigned after IsHot because the IsHot setter forces it to 24;
                    // reversing the order would lose the stored interval.
                    if (_mod.mode == 2) { IsHot = true; Interval = _mod.interval; } else IsHot = false;
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    // Must run before _event.Set, since StartHookThread is what creates _event.
                    if (_thread == null) StartHookThread();
                    // The new Hook is published through the field the worker thread reads; setting
                    // the event then lets the loop start draining it.
                    hook = new Hook(HookMode.KB);
                    _event.Set(); IsEnabled = true;
                    break;
                case ModModePageCmd.SAVE:
                    // The hook is dropped first so the loop stops reading new events while the
                    // edited mod is saved.
                    if (hook != null) { hook.HookClear(); hook = null; }
                    SaveMod();
                    if (ComboKeyProgViewModel.Instance.curKey != null) ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                case ModModePageCmd.CLOSE:
                    IsEnabled = false;
                    if (hook != null) { hook.HookClear(); hook = null; }
                    if (ComboKeyProgViewModel.Instance.curKey != null) ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
            }
        }

        /// <summary>
        /// All mouse fields are zeroed and type set to 1 first, so only the chosen action survives.
        /// An unknown parameter leaves a mouse mod with every field zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            _mod.type = 1; _mod.mouseButton = 0; _mod.mouseWheel = 0; _mod.mouseY = 0; _mod.mouseX = 0;
            switch (parameter.ToString())
            {
                case "LEFTBUTTONDOWN": _mod.mouseButton = 1; DesContent = KeyList.mouseStr[_mod.mouseButton]; break;
                case "RIGHTBUTTONDOWN": _mod.mouseButton = 2; DesContent = KeyList.mouseStr[_mod.mouseButton]; break;
                case "MIDDLEBUTTONDOWN": _mod.mouseButton = 4; DesContent = KeyList.mouseStr[_mod.mouseButton]; break;
                case "WHEELUP": _mod.mouseWheel = 1; DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX]; break;
                // 255 is -1 as an sbyte, which OPEN reads back as wheel down.
                case "WHEELDOWN": _mod.mouseWheel = 255; DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX]; break;
                // 65528 is 0xFFF8, or -8 as a short; OPEN shows it with the up text because mouseY
                // is negative.
                case "WHEELLEFT": _mod.mouseY = 65528; DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX]; break;
                case "WHEELRIGHT": _mod.mouseY = 8; DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX]; break;
                // Same encoding on X: 65528 gives -8 (left) and 8 gives right.
                case "CM_LEFT": _mod.mouseX = 65528; DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX]; break;
                case "CM_RIGHT": _mod.mouseX = 8; DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX]; break;
            }
        }

        /// <summary>
        /// Runs on the hook thread. Only the low byte of vkCode indexes VK_TO_INDEX, and a row or
        /// column of 255 means the key has no position on the layout and is ignored.
        /// </summary>
        private void OnHookKey(int msg, int vkCode)
        {
            if (IsHookStop) return;
            if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)
            {
                byte row = KeyList.VK_TO_INDEX[vkCode & 255, 0], col = KeyList.VK_TO_INDEX[vkCode & 255, 1];
                if (row != 255 && col != 255)
                {
                    // EnterDetected can rewrite row and col through ref, so the stored key and the
                    // highlighted key use the adjusted position.
                    _mod.type = 0; KeyList.EnterDetected(vkCode, ref row, ref col);
                    _mod.keyRow = row; _mod.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();
                    // Invoke runs the change on the WPF dispatcher thread and waits for it, since
                    // pkb entries are bound to the UI.
                    Application.Current.Dispatcher.Invoke(() => ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true);
                }
            }
            else if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
            {
                byte row = KeyList.VK_TO_INDEX[vkCode & 255, 0], col = KeyList.VK_TO_INDEX[vkCode & 255, 1];
                if (row != 255 && col != 255)
                {
                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    Application.Current.Dispatcher.Invoke(() => ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false);
                }
            }
        }

        /// <summary>
        /// Input from the on-screen keyboard FIFO. State 1 is a press that selects the key; any
        /// other state is treated as a release.
        /// </summary>
        private void OnClickKeyboard(byte state, byte row, byte col)
        {
            if (IsHookStop) return;
            if (state == 1)
            {
                _mod.type = 0; _mod.keyRow = row; _mod.keyCol = col;
                DesContent = KeyList.keyStr[row, col].ToString();
                Application.Current.Dispatcher.Invoke(() => ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true);
            }
            else Application.Current.Dispatcher.Invoke(() => ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false);
        }

        private void StartHookThread()
        {
            // Created unsignaled, so the loop blocks until OPEN sets it. As a manual-reset event
            // it then stays signaled until reset, and the loop polls every millisecond.
            _event = new ManualResetEvent(false);
            _thread = new Thread(HookThreadLoop) { Priority = ThreadPriority.BelowNormal };
            _thread.Start();
        }

        /// <summary>
        /// Queues three 512-slot ring buffer entries, each starting with bytes 8 and 13, with the
        /// 16-bit value from UpdateCntStep little-endian in bytes 3 and 4 (0x0203 gives 03, 02) and
        /// the key index in byte 6. All values are read from cbkProg.key[index], so UpdateModKey
        /// must run first, as SaveMod does.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte index, CBK_CMD cmd)
        {
            ushort sum = ComboKeyProgViewModel.Instance.UpdateCntStep();
            // Two trigger packets, numbered 1 and 2 in byte 2. Each carries three 32-bit trigger
            // slots at offsets 8, 12 and 16. Packet 1 holds trig_key[0..2]; packet 2 holds
            // trig_key[3..4], and k = 5 is skipped by the k < 5 test.
            for (int j = 0; j < 2; j++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)sum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(sum >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(j + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                for (int k = j * 3; k < j * 3 + 3; k++)
                {
                    if (k < 5)
                    {
                        // Each trigger value goes out little-endian: 0x00010204 becomes 04 02 01
                        // 00.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (k - j * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[k];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (k - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[k] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (k - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[k] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (k - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[k] >> 24);
                    }
                }
                // Advancing and wrapping modulo 512 moves to the next ring slot; after 511 comes
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            // Third packet: byte 2 holds the command, 5 the key count, 7 the active flag, 8 the
            // key mode, 9 the mod type and 16 the mod mode.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)sum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(sum >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[(int)index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[index].mod.mode;
            // Bytes 10 and up depend on the mod type. A key mod sends row and column. A mouse mod
            // sends the button, X and Y as low/high byte pairs (65528 gives F8 FF), and the wheel
            // byte.
            if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.keyCol;
            }
            else if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel;
            }
            // Interval is sent little-endian in bytes 17 and 18 for either type.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.interval;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Writes the edited mod into the program slot chosen by new_cbk_index. Trigger keys are
        /// copied from CBKTrigViewModel's current combo as a cloned array, so later edits there do
        /// not change the saved entry.
        /// </summary>
        private void UpdateModKey()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;
            // Mode 2 stores hot mode with its interval; mode 1 stores a plain mod and leaves the
            // old interval in _mod.
            if (IsHot) { _mod.mode = 2; _mod.interval = Interval; } else _mod.mode = 1;
            // Stored as a clone, so further edits to _mod after saving do not alter the program.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = _mod.Clone();
        }
        private void SaveMod()
        {
            // Saving happens only while a connection is selected; otherwise SAVE just drops the
            // hook and the selection.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                int idx = MainWindowViewModel.Instance.EnabledLevel - 1;
                MainWindowViewModel.Instance.EnabledLevel = idx;
                // The slot's mod and media settings are reset before UpdateModKey writes the new
                // mod and SendModData reads it back.
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                UpdateModKey();
                SendModData(_mod, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }

        /// <summary>
        /// Worker loop started once by StartHookThread. It never exits, and each pass handles at
        /// most one entry from each FIFO before sleeping 1 ms.
        /// </summary>
        private void HookThreadLoop()
        {
            while (true)
            {
                _event.WaitOne();
                // The field is copied to a local so SAVE, CLOSE or unload setting it to null
                // cannot change which hook this pass reads.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write positions mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries carry the message in wParam and the key code in the field
                        // named hwnd.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            OnHookKey(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        else while (true) ;
                        // Read positions wrap at hook.MAX_PROG_STEP, which must match the size the
                        // hook writes with.
                        hook.hookFIFO.readAddr++; hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                            OnClickKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        else while (true) ;
                        hook.clickKeyboardFIFO.readAddr++; hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The 1 ms sleep keeps the loop from spinning while it stays signaled, and caps
                // each FIFO at about one entry per millisecond.
                Thread.Sleep(1);
            }
        }
    }
}

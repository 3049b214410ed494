/*
 * Lets the user pick a single key or mouse action as the output of a combo-key entry, show its
 * name, and send it to the connected keyboard. OPEN copies the stored entry into the working
 * modkey, starts a background thread once, and installs a keyboard Hook whose two ring buffers
 * that thread polls, so presses from the physical keyboard or from clicks on the on-screen keys
 * set modkey. ModMouseCmd sets a mouse action instead. SAVE writes modkey back into cbkProg and
 * queues packets on the device's send buffer; SAVE, CLOSE and unload clear the hook.
 */
namespace RenraDex.Keyboard.MixSe64
{
    using RenraDex.Helpers;
    using ObfuscatorRuntime;
    using System;
    using System.Threading;
    using System.Windows;

    public class CBKModViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created by the Instance getter and replaceable through its setter.
        /// </summary>
        private static CBKModViewModel _Instance;
        /// <summary>
        /// Read by the hook thread on every pass; setting it to null stops key handling without
        /// stopping the thread.
        /// </summary>
        public Hook hook;
        private RelayCommand _ModMouseCmd;
        private string _DesContent;
        private bool _IsHot;
        private ushort _Interval;
        /// <summary>
        /// Working copy of the entry's output; it is only written back into cbkProg by setModKey.
        /// </summary>
        private ModKey modkey;
        private Thread hookThread;
        /// <summary>
        /// Created in hookStart and set by OPEN. It is a manual-reset event and is never reset
        /// here, so after the first OPEN the thread's WaitOne no longer blocks.
        /// </summary>
        private ManualResetEvent evtHook;
        private bool _IsHookStop;

        public CBKModViewModel()
        {
            this.ModMouseCmd = new RelayCommand(new Action<object>(this.ModMouseCmd_Execute));
        }

        private void hookProcess()
        {
            // Runs for the life of the thread; the thread is never stopped or joined here.
            while (true)
            {
                this.evtHook.WaitOne();
                // Copies the field once so that a SAVE, CLOSE or unload that nulls this.hook
                // meanwhile does not null the reference used below.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Takes at most one entry from each buffer per pass; equal read and write
                    // indexes mean the buffer is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's wParam goes in as the message and its hwnd field as the
                            // virtual-key code.
                            hookKeyProcess(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        // Wraps the read index modulo MAX_PROG_STEP, so with a size of 8, index 7
                        // moves to 0.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            this.clickKeyProcess(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The 1 ms sleep keeps the polling loop from spinning at full speed when both
                // buffers are empty.
                Thread.Sleep(1);
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            base.PageCmd.Execute(HiddenStrings.Get(16800));
        }

        /// <summary>
        /// Sets all mouse fields to zero and type to 1 first, so only the one action matched below
        /// is set. A parameter matching no string leaves a mouse action with every field zero and
        /// DesContent unchanged; a null parameter throws at ToString.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            this.modkey.type = 1;
            this.modkey.mouseButton = 0;
            this.modkey.mouseWheel = 0;
            this.modkey.mouseY = 0;
            this.modkey.mouseX = 0;
            string val = parameter.ToString();
            if (val == HiddenStrings.Get(25714))
            {
                // Buttons use the values 1, 2 and 4, and the same value indexes mouseStr here and
                // in OPEN.
                this.modkey.mouseButton = 1;
                this.DesContent = KeyList.mouseStr[this.modkey.mouseButton];
            }
            else if (val == HiddenStrings.Get(25740))
            {
                this.modkey.mouseButton = 2;
                this.DesContent = KeyList.mouseStr[this.modkey.mouseButton];
            }
            else if (val == HiddenStrings.Get(25768))
            {
                this.modkey.mouseButton = 4;
                this.DesContent = KeyList.mouseStr[this.modkey.mouseButton];
            }
            else if (val == HiddenStrings.Get(25798))
            {
                this.modkey.mouseWheel = 1;
                this.DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
            }
            else if (val == HiddenStrings.Get(25818))
            {
                // 0xff read as sbyte is -1, which is how OPEN tells wheel down from wheel up.
                this.modkey.mouseWheel = 0xff;
                this.DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
            }
            else if (val == HiddenStrings.Get(25842))
            {
                // 0xfff8 read as short is -8: a step of 8 in the negative direction. OPEN shows a
                // negative Y as up and a positive Y as down.
                this.modkey.mouseY = 0xfff8;
                this.DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
            }
            else if (val == HiddenStrings.Get(25850))
            {
                this.modkey.mouseY = 8;
                this.DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
            }
            else if (val == HiddenStrings.Get(25862))
            {
                this.modkey.mouseX = 0xfff8;
                this.DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
            }
            else if (val == HiddenStrings.Get(25874))
            {
                this.modkey.mouseX = 8;
                this.DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
            }
        }

        /// <summary>
        /// Handles a click on the on-screen keyboard. A state of 1 selects that key as the output
        /// and marks it pressed; any other state only marks it released. Nothing happens while
        /// IsHookStop is true.
        /// </summary>
        private void clickKeyProcess(byte state, byte row, byte col)
        {
            if (!this.IsHookStop)
            {
                if (state == 1)
                {
                    this.modkey.type = 0;
                    this.modkey.keyRow = row;
                    this.modkey.keyCol = col;
                    this.DesContent = KeyList.keyStr[row, col].ToString();
                    // Runs on the hook thread, so changes to the shared key grid go through the UI
                    // dispatcher; Invoke blocks until the UI thread has applied them.
                    Application.Current.Dispatcher.Invoke(new Action(() => ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false));
                }
            }
        }

        /// <summary>
        /// Maps a hooked key message to a key grid cell. Down messages set modkey and show the key;
        /// up messages only clear the pressed state. Other messages and keys with no cell are
        /// ignored.
        /// </summary>
        private void hookKeyProcess(int msg, int vkCode)
        {
            if (!this.IsHookStop)
            {
                if ((msg == Hook.WM_KEYDOWN) || (msg == Hook.WM_SYSKEYDOWN))
                {
                    // Only the low byte of the code indexes the table; 0xff in either column marks
                    // a key with no cell.
                    byte rowInx = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    byte colInx = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                    if ((rowInx != 0xff) && (colInx != 0xff))
                    {
                        this.modkey.type = 0;
                        // May change row and col by reference for the given code, so the stored
                        // and highlighted cell is the one it returns.
                        KeyList.EnterDetected(vkCode, ref rowInx, ref colInx);
                        this.modkey.keyRow = rowInx;
                        this.modkey.keyCol = colInx;
                        this.DesContent = KeyList.keyStr[rowInx, colInx].ToString();
                        Application.Current.Dispatcher.Invoke(new Action(() => ComboKeyProgViewModel.Instance.pkb[rowInx, colInx].IsKeyDown = true));
                    }
                }
                else if ((msg == Hook.WM_KEYUP) || (msg == Hook.WM_SYSKEYUP))
                {
                    byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                    if ((row != 0xff) && (col != 0xff))
                    {
                        KeyList.EnterDetected(vkCode, ref row, ref col);
                        Application.Current.Dispatcher.Invoke(new Action(() => ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false));
                    }
                }
            }
        }

        /// <summary>
        /// Called only while hookThread is null, so one thread serves every later OPEN.
        /// </summary>
        private void hookStart()
        {
            this.evtHook = new ManualResetEvent(false);
            this.hookThread = new Thread(new ThreadStart(this.hookProcess));
            this.hookThread.Priority = ThreadPriority.BelowNormal;
            this.hookThread.Start();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command name case-insensitively; a name not in ModModePageCmd makes
            // Enum.Parse throw.
            switch (((ModModePageCmd) Enum.Parse(typeof(ModModePageCmd), (string) parameter, true)))
            {
                case ModModePageCmd.OPEN:
                    this.modkey = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();
                    if (this.modkey.type == 0)
                    {
                        // The name shown is picked in a fixed order: key, then button, wheel, X
                        // and Y. Only the first nonzero mouse field is shown.
                        this.DesContent = KeyList.keyStr[this.modkey.keyRow, this.modkey.keyCol].ToString();
                    }
                    else if (this.modkey.mouseButton != 0)
                    {
                        this.DesContent = KeyList.mouseStr[this.modkey.mouseButton];
                    }
                    else if (this.modkey.mouseWheel != 0)
                    {
                        if (((sbyte) this.modkey.mouseWheel) > 0)
                        {
                            this.DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                        }
                        else
                        {
                            this.DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        }
                    }
                    else if (this.modkey.mouseX != 0)
                    {
                        if (((short) this.modkey.mouseX) > 0)
                        {
                            this.DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                        }
                        else
                        {
                            this.DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        }
                    }
                    else if (this.modkey.mouseY != 0)
                    {
                        if (((short) this.modkey.mouseY) > 0)
                        {
                            this.DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        }
                        else
                        {
                            this.DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        }
                    }
                    // IsHot must be set before Interval: its setter resets Interval to 24, and the
                    // next line replaces that with the stored value.
                    if (this.modkey.mode == 2)
                    {
                        this.IsHot = true;
                        this.Interval = this.modkey.interval;
                    }
                    else
                    {
                        this.IsHot = false;
                    }
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    if (this.hookThread == null)
                    {
                        this.hookStart();
                    }
                    // Creates a new hook on each OPEN; the thread picks it up on its next pass.
                    this.hook = new Hook(HookMode.KB);
                    this.evtHook.Set();
                    this.IsEnabled = true;
                    break;

                case ModModePageCmd.SAVE:
                    if (this.hook != null)
                    {
                        this.hook.HookClear();
                        this.hook = null;
                    }
                    // Clears the hook before saving so no key event changes modkey while it is
                    // being stored.
                    this.saveModKey();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;

                case ModModePageCmd.CLOSE:
                    this.IsEnabled = false;
                    if (this.hook != null)
                    {
                        this.hook.HookClear();
                        this.hook = null;
                    }
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the edited entry into cbkProg at new_cbk_index: trigger keys cloned from
        /// CBKTrigViewModel's current entry, active flag 1, MOD mode, and modkey with mode 2 plus
        /// Interval when IsHot, otherwise mode 1.
        /// </summary>
        private void setModKey()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[]) CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;
            if (this.IsHot)
            {
                this.modkey.mode = 2;
                this.modkey.interval = this.Interval;
            }
            else
            {
                this.modkey.mode = 1;
            }
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = this.modkey.Clone();
        }

        /// <summary>
        /// Does nothing unless a connection is selected (conn_index is not -1).
        /// </summary>
        private void saveModKey()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel instance = MainWindowViewModel.Instance;
                int enabledLevel = instance.EnabledLevel - 1;
                instance.EnabledLevel = enabledLevel;
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte) ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte) ComboKeyProgViewModel.Instance.new_cbk_index);
                // Must run before SendModData, which reads the entry back from cbkProg rather than
                // from its modkey argument.
                this.setModKey();
                this.SendModData(this.modkey, (byte) ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }

        /// <summary>
        /// Queues three rows on the device's send ring, which wraps modulo 0x200 (512) rows. Rows
        /// one and two carry the trigger keys, and row three carries the entry's settings. Each row
        /// holds the step counter from UpdateCntStep in bytes 3 and 4, low byte first, and index in
        /// byte 6.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte index, CBK_CMD cmd)
        {
            ushort num = ComboKeyProgViewModel.Instance.UpdateCntStep();
            var dev = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev;
            var cbk = NavigationViewModel.Instance.cbkProg.key[index];
            // Row i carries trigger keys 3i to 3i+2, starting at byte 8 with four bytes each. Row
            // 0 gets keys 0, 1 and 2 at bytes 8, 12 and 16. Row 1 gets keys 3 and 4 at bytes 8 and
            // 12; j = 5 is skipped because only five trigger keys are sent.
            for (int i = 0; i < 2; i++)
            {
                dev.sendBuf.data[dev.sendBuf.writeAddr, 0] = 8;
                dev.sendBuf.data[dev.sendBuf.writeAddr, 1] = 13;
                dev.sendBuf.data[dev.sendBuf.writeAddr, 3] = (byte) (num & 0xff);
                dev.sendBuf.data[dev.sendBuf.writeAddr, 4] = (byte) (num >> 8);
                dev.sendBuf.data[dev.sendBuf.writeAddr, 2] = (byte) (i + 1);
                dev.sendBuf.data[dev.sendBuf.writeAddr, 6] = index;
                for (int j = i * 3; j < ((i * 3) + 3); j++)
                {
                    if (j < 5)
                    {
                        uint trig = cbk.trig_key[j];
                        int offset = 8 + ((j - (i * 3)) * 4);
                        // Each trigger key is written low byte first; 0x00010203 becomes 03, 02,
                        // 01, 00.
                        dev.sendBuf.data[dev.sendBuf.writeAddr, offset] = (byte) trig;
                        dev.sendBuf.data[dev.sendBuf.writeAddr, offset + 1] = (byte) (trig >> 8);
                        dev.sendBuf.data[dev.sendBuf.writeAddr, offset + 2] = (byte) (trig >> 0x10);
                        dev.sendBuf.data[dev.sendBuf.writeAddr, offset + 3] = (byte) (trig >> 0x18);
                    }
                }
                dev.sendBuf.writeAddr++;
                dev.sendBuf.writeAddr %= 0x200;
            }
            dev.sendBuf.data[dev.sendBuf.writeAddr, 0] = 8;
            dev.sendBuf.data[dev.sendBuf.writeAddr, 1] = 13;
            dev.sendBuf.data[dev.sendBuf.writeAddr, 3] = (byte) (num & 0xff);
            dev.sendBuf.data[dev.sendBuf.writeAddr, 4] = (byte) (num >> 8);
            dev.sendBuf.data[dev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            // Byte 2 holds the command in the last row, while the trigger rows use 1 and 2.
            dev.sendBuf.data[dev.sendBuf.writeAddr, 2] = (byte) cmd;
            dev.sendBuf.data[dev.sendBuf.writeAddr, 6] = index;
            dev.sendBuf.data[dev.sendBuf.writeAddr, 7] = cbk.is_actived;
            dev.sendBuf.data[dev.sendBuf.writeAddr, 8] = (byte) cbk.mode;
            dev.sendBuf.data[dev.sendBuf.writeAddr, 9] = cbk.mod.type;
            dev.sendBuf.data[dev.sendBuf.writeAddr, 0x10] = cbk.mod.mode;
            // Bytes 10 to 15 depend on the output type: a key uses row and column; a mouse action
            // uses button, X and Y as two bytes each low first, and wheel. An X of 0xfff8 is sent
            // as F8 FF.
            if (cbk.mod.type == 0)
            {
                dev.sendBuf.data[dev.sendBuf.writeAddr, 10] = cbk.mod.keyRow;
                dev.sendBuf.data[dev.sendBuf.writeAddr, 11] = cbk.mod.keyCol;
            }
            else if (cbk.mod.type == 1)
            {
                dev.sendBuf.data[dev.sendBuf.writeAddr, 10] = cbk.mod.mouseButton;
                dev.sendBuf.data[dev.sendBuf.writeAddr, 11] = (byte) cbk.mod.mouseX;
                dev.sendBuf.data[dev.sendBuf.writeAddr, 12] = (byte) (cbk.mod.mouseX >> 8);
                dev.sendBuf.data[dev.sendBuf.writeAddr, 13] = (byte) cbk.mod.mouseY;
                dev.sendBuf.data[dev.sendBuf.writeAddr, 14] = (byte) (cbk.mod.mouseY >> 8);
                dev.sendBuf.data[dev.sendBuf.writeAddr, 15] = cbk.mod.mouseWheel;
            }
            // The interval is always sent, low byte first, even when mode is not 2; 24 becomes
            // 0x18, 0x00.
            dev.sendBuf.data[dev.sendBuf.writeAddr, 0x11] = (byte) cbk.mod.interval;
            dev.sendBuf.data[dev.sendBuf.writeAddr, 0x12] = (byte) (cbk.mod.interval >> 8);
            dev.sendBuf.writeAddr++;
            dev.sendBuf.writeAddr %= 0x200;
        }

        /// <summary>
        /// Undoes OPEN's setup: drops the hook, sends HOOK_ED_CMD when a device is connected,
        /// deselects the current key, turns off IsHot and clears the on-screen pressed keys. The
        /// hook thread keeps running with a null hook.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (this.hook != null)
            {
                this.hook.HookClear();
                this.hook = null;
            }
            if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (this.IsHot)
            {
                this.IsHot = false;
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();
        }

        public static CBKModViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new CBKModViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Checked by both key handlers; while true, buffered events are still read from the
        /// buffers but ignored.
        /// </summary>
        public bool IsHookStop
        {
            get => 
                this._IsHookStop;
            set
            {
                this._IsHookStop = value;
            }
        }

        public string DesContent
        {
            get => 
                this._DesContent;
            set
            {
                this._DesContent = value;
                base.RaisePropertyChanged(HiddenStrings.Get(25676));
            }
        }

        /// <summary>
        /// Turning it on also resets Interval to 24 and raises its change before IsHot's own.
        /// Turning it off leaves Interval as it was.
        /// </summary>
        public bool IsHot
        {
            get => 
                this._IsHot;
            set
            {
                this._IsHot = value;
                if (this._IsHot)
                {
                    this.Interval = 0x18;
                }
                base.RaisePropertyChanged(HiddenStrings.Get(25700));
            }
        }

        public ushort Interval
        {
            get => 
                this._Interval;
            set
            {
                this._Interval = value;
                base.RaisePropertyChanged(HiddenStrings.Get(20198));
            }
        }

        public RelayCommand ModMouseCmd
        {
            get => 
                this._ModMouseCmd;
            set
            {
                this._ModMouseCmd = value;
            }
        }
    }
}

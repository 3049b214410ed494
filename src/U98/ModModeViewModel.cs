/*
 * Edits what a single physical key, the one at FullKeyProgViewModel's curPhyRow and curPhyCol,
 * sends: either another key or one mouse action. OPEN clones that key's stored mod setting into
 * ssKey, shows its label, puts the connected device into hook mode, starts the polling thread once
 * and creates a keyboard Hook. The polling thread drains the hook's two FIFOs and turns pressed
 * keys into a keyboard target, while ModMouseCmd sets mouse targets from buttons. SAVE writes
 * ssKey back into the full key program and queues one packet on the device's send buffer. The hook
 * field and ssKey are shared between the UI thread and the polling thread.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// Normally reached through the lazily created Instance, though the public constructor lets
    /// other code build separate instances.
    /// </summary>
    public class ModModeViewModel : ViewModelBase
    {
        private static ModModeViewModel instance;
        /// <summary>
        /// The getter creates an instance on first read; assigning null makes the next read create
        /// a fresh one.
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

        /// <summary>
        /// Live only while the page is open. The polling thread reads this field each pass, so
        /// setting it to null stops FIFO processing from the next pass on.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working copy of the selected key's mod target. Hook events, click events and mouse
        /// buttons edit it, and only SaveBtnClick writes it back into the stored program.
        /// </summary>
        private ModKey ssKey;

        /// <summary>
        /// Only ModMouseCmd is created here; the page commands come through the base class.
        /// </summary>
        public ModModeViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// While true, both processing methods drop every event, but the polling thread still
        /// advances the FIFO read pointers, so those events are lost rather than deferred.
        /// </summary>
        private bool isHookStop = false;
        public bool IsHookStop
        {
            get
            {
                return this.isHookStop;
            }
            set
            {
                this.isHookStop = value;
            }
        }

        /// <summary>
        /// Label of the current target, shown on the page and rebuilt whenever ssKey's target
        /// changes.
        /// </summary>
        private string desContent;
        public string DesContent
        {
            get
            {
                return this.desContent;
            }
            set
            {
                this.desContent = value;
                OnPropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Repeat mode flag; SaveBtnClick turns it into ssKey.mode 2.
        /// </summary>
        private bool isHot = false;
        public bool IsHot
        {
            get
            {
                return this.isHot;
            }
            set
            {
                // Turning the flag on resets Interval to 24; turning it off leaves Interval as it
                // was.
                this.isHot = value;
                if (this.isHot == true)
                    this.Interval = 24;
                OnPropertyChanged("IsHot");
            }
        }
        /// <summary>
        /// Repeat interval copied into ssKey.interval on save when IsHot is set, then sent as two
        /// bytes, low byte first.
        /// </summary>
        private ushort interval;
        public ushort Interval
        {
            get
            {
                return this.interval;
            }
            set
            {
                this.interval = value;
                OnPropertyChanged("Interval");
            }
        }

        /// <summary>
        /// Loading the page runs the same path as an explicit OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Releases the hook, ends hook mode on the device, clears the key selection, hot mode and
        /// key-down highlights. The polling thread keeps running and, with hook null, only sleeps
        /// each pass.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (this.hook != null)
            {
                this.hook.HookClear();
                this.hook = null;
            }

            // A conn_index of -1 means no device is connected, and it must not be used to index
            // fastConnList.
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
            if (this.IsHot == true)
            {
                this.IsHot = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();

        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" works; a parameter that is not a string, or not a
            // member name, throws.
            ModModePageCmd cmd = (ModModePageCmd)System.Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case ModModePageCmd.OPEN:
                    {
                        // Cloning keeps edits away from the stored program until SAVE assigns
                        // ssKey back.
                        ssKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                        // Type 0 is a keyboard target; otherwise the first non-zero field among
                        // button, wheel, X and Y picks the label. If all are zero, DesContent
                        // keeps its previous text.
                        if (ssKey.type == 0)
                        {
                            this.DesContent = KeyList.keyStr[ssKey.keyRow, ssKey.keyCol].ToString();
                        }
                        else if (ssKey.mouseButton != 0)
                        {
                            this.DesContent = KeyList.mouseStr[ssKey.mouseButton];
                        }
                        else if (ssKey.mouseWheel != 0)
                        {
                            // The wheel is stored as one byte, and the signed cast gives its
                            // direction: 0x01 reads as +1 (up) and 0xff as -1 (down).
                            if ((sbyte)ssKey.mouseWheel > 0)
                            {
                                this.DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                this.DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if (ssKey.mouseX != 0)
                        {
                            // The 16-bit signed cast gives the direction: 0x0008 is +8 (right) and
                            // 0xfff8 is -8 (left). The Y case below works the same way.
                            if ((Int16)ssKey.mouseX > 0)
                            {
                                this.DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                this.DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (ssKey.mouseY != 0)
                        {
                            if ((Int16)ssKey.mouseY > 0)
                            {
                                this.DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                this.DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                        // Setting IsHot to true forces Interval to 24, so the stored interval has
                        // to be applied after it or it would be overwritten.
                        if (ssKey.mode == 2)
                        {
                            this.IsHot = true;
                            this.Interval = ssKey.interval;
                        }
                        else
                        {
                            this.IsHot = false;
                        }
                        // The device is put into hook mode before the local keyboard hook exists.
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The polling thread is created once per view model and reused on every
                        // later OPEN.
                        if (this.sendThread == null)
                        {
                            this.ThreadInit();
                        }
                        // The new hook is created before the event is signalled, so the thread
                        // finds it on its first pass.
                        this.hook = new Hook(HookMode.KB);
                        // The event is never reset here, so from the first OPEN on the thread
                        // polls about every millisecond.
                        resetEvent.Set();
                        IsEnabled = true;

                        break;
                    }
                case ModModePageCmd.SAVE:
                    {
                        // The hook is removed before saving so no further key events can change
                        // ssKey while it is being written.
                        if (this.hook != null)
                        {
                            this.hook.HookClear();
                            this.hook = null;
                        }
                        this.SaveBtnClick();
                        if (FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                        break;
                    }
                // Closing discards the edits; since ssKey was a clone, the stored program is
                // unchanged.
                case ModModePageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        if (this.hook != null)
                        {
                            this.hook.HookClear();
                            this.hook = null;
                        }
                        if (FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                        break;
                    }
            }
        }

        public RelayCommand ModMouseCmd { get; set; }
        /// <summary>
        /// Makes ssKey a mouse target (type 1) and zeroes every mouse field first, so only the
        /// chosen action remains. An unknown parameter leaves all fields zero and the label
        /// unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            ssKey.type = 1;
            ssKey.mouseButton = 0;
            ssKey.mouseWheel = 0;
            ssKey.mouseY = 0;
            ssKey.mouseX = 0;
            // A null parameter throws here.
            switch (parameter.ToString()) {
                case "KB_LEFT": {
                        this.ssKey.mouseButton = 1;
                        this.DesContent = KeyList.mouseStr[this.ssKey.mouseButton];
                        break;
                    }
                case "KB_RIGHT": {
                        this.ssKey.mouseButton = 2;
                        this.DesContent = KeyList.mouseStr[this.ssKey.mouseButton];
                        break;
                    }
                case "KB_MIDDLE": {
                        // Buttons use the values 1, 2 and 4, and these values also index mouseStr
                        // directly for the label.
                        this.ssKey.mouseButton = 4;
                        this.DesContent = KeyList.mouseStr[this.ssKey.mouseButton];
                        break;
                    }
                case "KB_WHEEL_UP": {
                        this.ssKey.mouseWheel = 0x01;
                        this.DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                        break;
                    }
                case "KB_WHEEL_DOWN": {
                        this.ssKey.mouseWheel = 0xff;
                        this.DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        break;
                    }
                case "KB_MOUSE_UP": {
                        // Movement is a step of 8 in 16-bit two's complement: 0xfff8 is -8 (up or
                        // left) and 0x0008 is +8 (down or right).
                        this.ssKey.mouseY = 0xfff8;
                        this.DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        break;
                    }
                case "KB_MOUSE_DOWN": {
                        this.ssKey.mouseY = 0x0008;
                        this.DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        break;
                    }
                case "KB_MOUSE_LEFT": {
                        this.ssKey.mouseX = 0xfff8;
                        this.DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        break;
                    }
                case "KB_MOUSE_RIGHT": {
                        this.ssKey.mouseX = 0x0008;
                        this.DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                        break;
                    }
            }
        }

        #region Deal with data
        /// <summary>
        /// Runs on the polling thread. The low byte of vkCode indexes VK_TO_INDEX to get a row and
        /// column, where 0xff marks a key with no entry, and EnterDetected may adjust both through
        /// ref.
        /// </summary>
        private void ProcessHookKey(int msg, int vkCode)
        {
            if (!isHookStop)
            {
                if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)
                {
                    byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                    // A key with no table entry is ignored and the target is left as it was.
                    if (row != 0xff && col != 0xff)
                    {
                        ssKey.type = 0;
                        KeyList.EnterDetected(vkCode, ref row, ref col);
                        this.ssKey.keyRow = row;
                        this.ssKey.keyCol = col;
                        this.DesContent = KeyList.keyStr[row, col].ToString();

                        // The key models are bound to the UI, so the flag is set through the
                        // dispatcher. Invoke blocks the polling thread until the UI thread runs
                        // it.
                        Application.Current.Dispatcher.Invoke(() => {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }

                }

                else if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
                {
                    // A release only clears the highlight; the target chosen on key-down stays.
                    byte row, col;
                    row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                    if (row == 0xff || col == 0xff)
                        return;

                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    });


                }
            }
        }

        //生成Key对象
        private void ProcessClickKey(byte state, byte row, byte col)
        {
            // Handles clicks on the on-screen keyboard, which already carry a row and column, so
            // no table lookup is needed. State 0x01 is a press and sets the target; any other
            // state only clears the highlight.
            if (!isHookStop)
            {
                if (state == 0x01)
                {
                    ssKey.type = 0;
                    this.ssKey.keyRow = row;
                    this.ssKey.keyCol = col;
                    this.DesContent = KeyList.keyStr[row, col].ToString();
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
        //**********************子线程定时器***********************
        private ManualResetEvent resetEvent;
        /// <summary>
        /// Created once by ThreadInit and never replaced; resetEvent gates its first pass.
        /// </summary>
        Thread sendThread;
        //定时器对象初始化
        private void ThreadInit()
        {
            // The event starts unsignalled, so the thread blocks until OPEN calls Set.
            resetEvent = new ManualResetEvent(false); ;
            sendThread = new Thread(SendThread);
            this.sendThread.Priority = ThreadPriority.BelowNormal;
            sendThread.Start();
        }

        /// <summary>
        /// Each pass handles at most one entry from each FIFO, then sleeps for 1 ms, so a burst of
        /// events is drained one per pass.
        /// </summary>
        private void SendThread()
        {
            while (true)
            {
                resetEvent.WaitOne();
                // A local copy keeps the pass working on one hook even if the UI thread sets the
                // field to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // The FIFO is a ring buffer. Unequal read and write indexes mean there are
                    // unread entries.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's wParam is passed as the message and its hwnd field as
                            // the virtual-key code.
                            this.ProcessHookKey(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.hookFIFO.readAddr++;
                        // The read index wraps to 0 after the last slot, MAX_PROG_STEP - 1.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            // Entries on this FIFO carry state, row and column for
                            // ProcessClickKey.
                            this.ProcessClickKey(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        // Wraps the same way as the hook FIFO.
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The pause keeps the loop from spinning when both FIFOs are empty.
                Thread.Sleep(1);
            }


        }


        //******************发包*********************
        public void SendModData(ModKey _mod_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Fills one 512-row ring slot of the connected device's send buffer at writeAddr. Byte
            // 0 is 0x08, byte 1 is 0x03, 2 is the command, 4-5 the checksum, 6-7 the physical row
            // and column, 8 the lock flags, 9 the type, 0x0A-0x0F the payload, 0x10 the mode and
            // 0x11-0x12 the interval.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            // The value returned by UpdateAllStep is the checksum, stored low byte first: 0x1234
            // gives byte 4 = 0x34 and byte 5 = 0x12.
            ushort chk_sum = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x04] = (byte)chk_sum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x05] = (byte)(chk_sum >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x02] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x07] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x06] = phy_row;
            // The key's locked value goes in the high nibble and the low nibble stays 0, so locked
            // 1 gives 0x10.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x08] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4 | (0x00));//remap配置
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x09] = _mod_key.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x10] = _mod_key.mode;
            // A keyboard target sends the target row and column in bytes 0x0A and 0x0B.
            if (_mod_key.type == 0)//键盘
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0A] = _mod_key.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0B] = _mod_key.keyCol;
            }
            else
            {
                // A mouse target sends the button, then X and Y low byte first, then the wheel.
                // For example, mouseX 0xfff8 gives 0xf8 and then 0xff.
                if (_mod_key.type == 1)//鼠标
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0A] = _mod_key.mouseButton;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0B] = (byte)_mod_key.mouseX;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0C] = (byte)(_mod_key.mouseX >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0D] = (byte)_mod_key.mouseY;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0E] = (byte)(_mod_key.mouseY >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0F] = _mod_key.mouseWheel;
                }
            }
            // The interval is sent for every mode, not only repeat mode.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x11] = (byte)_mod_key.interval;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x12] = (byte)(_mod_key.interval >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            // The next packet goes into the following row, wrapping from 511 back to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
        #endregion


        /// <summary>
        /// Does nothing without a connected device. It resets the key's program and media settings,
        /// picks ssKey's mode, stores ssKey as the key's mod, queues the packet and reloads the
        /// key's display.
        /// </summary>
        private void SaveBtnClick()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // Repeat mode is mode 2 and uses the interval from the page.
                if (this.IsHot == true)
                {
                    ssKey.mode = 2;
                    ssKey.interval = this.Interval;
                }
                else
                {
                    // A keyboard target at the key's own position (row index one above the
                    // physical row, same column) gets mode 0; any other target gets mode 1. For
                    // example, physical row 2, column 5 with target 3, 5 gives mode 0.
                    if (ssKey.keyRow == FullKeyProgViewModel.Instance.curPhyRow + 1 && ssKey.keyCol == FullKeyProgViewModel.Instance.curPhyCol && ssKey.type != 1)
                        ssKey.mode = 0;
                    else
                        ssKey.mode = 1;

                }
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                // The ssKey object itself is stored, not a copy; the next OPEN replaces ssKey with
                // a new clone.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = ssKey;
                // The packet uses the same physical position the stored program was updated at, so
                // the device and the stored program stay in step.
                this.SendModData(this.ssKey, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
    }
}

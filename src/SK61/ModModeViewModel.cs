/*
 * Edits the single remapping (a key or a mouse action) assigned to the currently selected physical
 * key and sends it to the connected device. Opening the page clones the key's stored mod, shows
 * its description, puts the device into hook mode, creates a keyboard hook and releases one
 * background thread. That thread drains the hook FIFO and the on-screen keyboard click FIFO into
 * the same mod object, while ModMouseCmd writes mouse actions into it from the UI. SAVE writes mod
 * back into fullKeyProg and packs it into the next slot of the device's 512-entry send ring. The
 * mod and hook fields are shared between the UI thread and the loop thread.
 */
using System;
using System.Threading;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK61
{
    /// <summary>
    /// Lazily created singleton; the Instance setter lets callers replace the shared object, and
    /// the public constructor does not register itself as Instance.
    /// </summary>
    public class ModModeViewModel : Helpers.ViewModelBase
    {
        private static ModModeViewModel m_instance = null;
        public static ModModeViewModel Instance
        {
            get
            {
                // Created on the first read if nothing has been assigned yet.
                if (m_instance == null)
                    m_instance = new ModModeViewModel();
                return m_instance;
            }
            set { m_instance = value; }
        }

        /// <summary>
        /// When true, both event handlers below ignore every hook and click event, so mod stops
        /// changing; only the property setter changes it.
        /// </summary>
        private bool m_IsHookStop;
        private string m_DesContent;
        private bool m_IsHot;
        private ushort m_Interval;
        /// <summary>
        /// Created in OPEN and cleared (HookClear, then null) on SAVE, CLOSE and unload; the loop
        /// thread copies it into a local on each pass.
        /// </summary>
        public Hook hook = null;
        /// <summary>
        /// Working copy of the selected key's mod, cloned in OPEN; edits stay here and reach
        /// fullKeyProg only when SAVE clones it back.
        /// </summary>
        private ModKey mod;

        public ModModeViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        public bool IsHookStop
        {
            get { return m_IsHookStop; }
            set { m_IsHookStop = value; }
        }

        public string DesContent
        {
            get { return m_DesContent; }
            set
            {
                m_DesContent = value;
                OnPropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Turning hot on resets Interval to 24 before notifying, and turning it off leaves
        /// Interval unchanged; OPEN sets IsHot first and then the stored interval, so the stored
        /// value replaces the 24.
        /// </summary>
        public bool IsHot
        {
            get { return m_IsHot; }
            set
            {
                m_IsHot = value;
                if (m_IsHot == true)
                    Interval = 24;
                OnPropertyChanged("IsHot");
            }
        }

        public ushort Interval
        {
            get { return m_Interval; }
            set
            {
                m_Interval = value;
                OnPropertyChanged("Interval");
            }
        }

        /// <summary>
        /// Page load is handled as the page's open command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }

        /// <summary>
        /// Tears down in order: drop the hook so no more events are queued, tell the device to
        /// leave hook mode if a connection with a device is selected, deselect the key, turn hot
        /// mode off and clear the key-down highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // A conn_index of -1 means no connection is selected, so fastConnList is indexed only
            // after this check.
            if (NavigationViewModel.Instance.conn_index != -1)
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            if (IsHot == true)
                IsHot = false;
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse with ignoreCase true accepts "open" or "OPEN" alike; a null or unknown
            // string throws.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    // The clone lets CLOSE discard edits, because the stored key is overwritten
                    // only in UpdatePresetProgramData.
                    mod = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    // The description comes from the first match in this order: key (type 0),
                    // button, wheel, X move, Y move; if type is not 0 and every mouse field is
                    // zero, DesContent keeps its previous text.
                    if (mod.type == 0)
                    {
                        DesContent = KeyList.keyStr[mod.keyRow, mod.keyCol].ToString();
                    }
                    else if (mod.mouseButton != 0)
                    {
                        DesContent = KeyList.mouseStr[mod.mouseButton];
                    }
                    else if (mod.mouseWheel != 0)
                    {
                        // mouseWheel holds a signed step in a byte: 1 reads as +1 (up), and 255
                        // casts to sbyte -1 (down), matching what ModMouseCmd_Execute writes.
                        if ((sbyte)mod.mouseWheel > 0)
                            DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                        else
                            DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    }
                    else if (mod.mouseX != 0)
                    {
                        // mouseX holds a signed 16-bit value: 8 is right, and 65528 (0xFFF8) casts
                        // to Int16 -8 and is left.
                        if ((Int16)mod.mouseX > 0)
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                        else
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    }
                    else if (mod.mouseY != 0)
                    {
                        // Same sign test for Y: positive is down, and negative (65528 read as -8)
                        // is up.
                        if ((Int16)mod.mouseY > 0)
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        else
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    }
                    // Mode 2 marks hot mode; its saved interval replaces the 24 written by the
                    // IsHot setter.
                    if (mod.mode == 2)
                    {
                        IsHot = true;
                        Interval = mod.interval;
                    }
                    else
                        IsHot = false;

                    // Puts the connected device into hook mode before the hook is created; unload
                    // sends the matching HOOK_ED_CMD.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    // The loop thread is created on the first OPEN and reused afterwards, since
                    // ButtonSubscriber stays set.
                    if (ButtonSubscriber == null)
                        CreateLoopThread();
                    // A new keyboard hook replaces any earlier one; the loop thread picks it up on
                    // its next read of this.hook.
                    hook = new Hook(HookMode.KB);
                    // Releases the loop thread; the event is never reset in this class, so after
                    // the first OPEN the thread polls every millisecond even while hook is null.
                    m_ManualResetEvent.Set();

                    IsEnabled = true;
                    break;
                case ModModePageCmd.SAVE:
                    // Drops the hook before writing, so new key events stop reaching mod; the page
                    // stays enabled after saving.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    UpdatePresetProgramData();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                case ModModePageCmd.CLOSE:
                    // Discards edits by not writing mod back; leaving device hook mode happens in
                    // unload, not here.
                    IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
            }
        }

        private Helpers.RelayCommand m_ModMouseCmd;

        public Helpers.RelayCommand ModMouseCmd
        {
            get { return m_ModMouseCmd; }
            set { m_ModMouseCmd = value; }
        }

        /// <summary>
        /// Clears every mouse field and sets type 1 before applying the chosen action, so mod holds
        /// a single mouse action; an unknown parameter leaves all of them zero and DesContent
        /// unchanged. keyRow and keyCol are kept. mod must already exist from OPEN, and a null
        /// parameter throws from ToString.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            mod.type = 1;
            mod.mouseButton = 0;
            mod.mouseWheel = 0;
            mod.mouseY = 0;
            mod.mouseX = 0;
            switch (parameter.ToString())
            {
                case "Left":
                    // Button values 1, 2 and 4 are both the stored value and the index into
                    // mouseStr.
                    mod.mouseButton = 1;
                    DesContent = KeyList.mouseStr[mod.mouseButton];
                    break;
                case "Right":
                    mod.mouseButton = 2;
                    DesContent = KeyList.mouseStr[mod.mouseButton];
                    break;
                case "Mid":
                    mod.mouseButton = 4;
                    DesContent = KeyList.mouseStr[mod.mouseButton];
                    break;
                case "WheelUp":
                    mod.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "WheelDown":
                    // 255 is -1 as sbyte, which OPEN reads back as wheel down.
                    mod.mouseWheel = 255;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "MoveUp":
                    // 65528 is a step of -8 as Int16, the mirror of the +8 used for MoveDown.
                    mod.mouseY = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "MoveDown":
                    mod.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "MoveLeft":
                    mod.mouseX = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "MoveRight":
                    mod.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Turns one hooked keyboard message into the mod: type selects key down or key up, and the
        /// low byte of wParam (the virtual-key code) indexes VK_TO_INDEX for the key's row and
        /// column. 0xFF in either means the key has no place on the layout, and the message is
        /// ignored.
        /// </summary>
        private void BackEnterMsgProcess(int type, int wParam)
        {
            if (IsHookStop == false)
            {
                if (type == 256 || type == 260)//WM_KEYDOWN ||WM_SYSKEYDOWN
                {
                    byte RowValue = KeyList.VK_TO_INDEX[wParam & 0xFF, 0];
                    byte ColValue = KeyList.VK_TO_INDEX[wParam & 0xFF, 1];

                    if (RowValue != 0xFF && ColValue != 0xFF)
                    {
                        mod.type = 0;
                        // EnterDetected may rewrite row and column by ref, so the description and
                        // the highlight both use the adjusted position.
                        KeyList.EnterDetected(wParam, ref RowValue, ref ColValue);
                        mod.keyRow = RowValue;
                        mod.keyCol = ColValue;
                        // DesContent is set on the loop thread; the highlight is marshalled to the
                        // UI thread with a blocking Dispatcher.Invoke.
                        DesContent = KeyList.keyStr[RowValue, ColValue].ToString();
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[RowValue, ColValue].IsKeyDown = true;
                        });
                    }
                }
                else if (type == 257 || type == 261)//WM_KEYUP ||WM_SYSKEYUP
                {
                    // Key up only clears the highlight and never changes mod, so the last key
                    // pressed is the one that stays recorded.
                    byte RowValue = KeyList.VK_TO_INDEX[wParam & 0xFF, 0];
                    byte ColValue = KeyList.VK_TO_INDEX[wParam & 0xFF, 1];

                    if (RowValue != 0xFF && ColValue != 0xFF)
                    {
                        // Same adjustment as on key down, so the highlight that gets cleared is
                        // the one that was set.
                        KeyList.EnterDetected(wParam, ref RowValue, ref ColValue);
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[RowValue, ColValue].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 专门用来点击键盘来录制键值用的
        /// </summary>
        /// <param name="state">抬起或按下</param>
        /// <param name="row">行优先的X坐标</param>
        /// <param name="col">行优先的Y坐标</param>
        private void ClickBackKeyBoardProcess(byte state, byte row, byte col)
        {
            if (IsHookStop == false)
            {
                // State 1 is a press; any other value counts as a release. Row and column come
                // straight from the FIFO, with no VK lookup or EnterDetected step.
                if (state == 1)
                {
                    mod.type = 0;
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

        /// <summary>
        /// Gate for the loop thread, created with the thread and set by OPEN.
        /// </summary>
        ManualResetEvent m_ManualResetEvent = null;

        /// <summary>
        /// Also serves as the record that the loop thread already exists.
        /// </summary>
        Thread ButtonSubscriber = null;

        /// <summary>
        /// The event is created before Start so the thread's first WaitOne has an object to wait
        /// on; the polling loop runs at BelowNormal priority.
        /// </summary>
        private void CreateLoopThread()
        {
            m_ManualResetEvent = new ManualResetEvent(false);

            ButtonSubscriber = new Thread(LoopMonitoringTask);
            ButtonSubscriber.Priority = ThreadPriority.BelowNormal;
            ButtonSubscriber.Start();
        }

        /// <summary>
        /// Does nothing when no connection is selected. Otherwise it lowers EnabledLevel by one,
        /// resets the key's program and media settings, picks mod.mode, stores a clone of mod in
        /// fullKeyProg, fills one 20-byte record (indices 0 to 19) at writeAddr in the device send
        /// ring and then advances writeAddr.
        /// </summary>
        private void UpdatePresetProgramData()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel = MainWindowViewModel.Instance.EnabledLevel - 1;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // Hot mode wins; otherwise mode 0 when mod is a key (type not 1) at keyRow equal
                // to curPhyRow + 1 in the same column, else mode 1. With curPhyRow 2 and curPhyCol
                // 5, a key mod at row 3, column 5 gives mode 0.
                if (IsHot == true)
                {
                    mod.mode = 2;
                    mod.interval = Interval;
                }
                else if (mod.keyRow == FullKeyProgViewModel.Instance.curPhyRow+1 && mod.keyCol == FullKeyProgViewModel.Instance.curPhyCol && mod.type != 1)
                {
                    mod.mode = 0;
                }
                else
                {
                    mod.mode = 1;
                }
                // The key's own mode becomes 0 and its mod is replaced by a clone, so later edits
                // to mod here do not reach the stored key.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = mod.Clone();
                //修改键值
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x3;

                // UpdateAllStep returns a 16-bit CRC stored low byte first at bytes 18 and 19:
                // 0x1234 puts 0x34 in 18 and 0x12 in 19.
                UInt16 StepDataCRC = FullKeyProgViewModel.Instance.UpdateAllStep();

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(StepDataCRC);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(StepDataCRC >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0;//default index is 0
                // Column goes to byte 4 and row to byte 3.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;

                // Byte 5 carries the locked flag in bit 4: locked gives 0x10, unlocked 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((System.Convert.ToByte(NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked) << 4) | 0);
                // Bytes 6 to 17 carry mod field by field, with 16-bit fields split low byte first:
                // mouseX 65528 gives 0xF8 then 0xFF, and interval 24 gives 0x18 then 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = mod.type;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = mod.keyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)mod.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(mod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)mod.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(mod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = mod.mouseWheel;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = mod.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)mod.interval;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(mod.interval >> 8);

                // Advances the ring index and wraps at 512, so writeAddr 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Redraws the on-screen key from the updated fullKeyProg entry.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }

        }


        /// <summary>
        /// Runs on the thread from CreateLoopThread: it waits on the event, then on each pass takes
        /// at most one entry from each FIFO (hook messages first, then clicks) and sleeps 1 ms.
        /// Both FIFOs are rings that wrap at MAX_PROG_STEP, and readAddr equal to writeAddr means
        /// empty.
        /// </summary>
        private void LoopMonitoringTask()
        {
            while (true)
            {
                m_ManualResetEvent.WaitOne();
                // Reads this.hook once, so the whole pass uses one hook even if the UI thread
                // replaces or nulls the field meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type-0 entries are dispatched to BackEnterMsgProcess with the entry's
                        // wParam field as the message type and its hwnd field as the key value.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            BackEnterMsgProcess(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // readAddr advances only after the entry is handled; at MAX_PROG_STEP - 1
                        // it wraps back to 0.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Type-0 click entries pass their state, row and column straight to
                        // ClickBackKeyBoardProcess.
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            ClickBackKeyBoardProcess(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // Each pass drains at most one entry per FIFO, so queued events are handled at
                // most once per sleep interval.
                Thread.Sleep(1);
            }
        }
    }
}

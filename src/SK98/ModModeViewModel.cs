/*
 * Edits the remapping of the currently selected physical key and sends the result to the connected
 * device. OPEN fills the working copy temp_mod from the stored key, shows a description and starts
 * a keyboard Hook. Key presses from that Hook, or mouse actions picked through ModMouseCmd, then
 * overwrite temp_mod. SAVE picks a mode, stores temp_mod back and queues one record in the device
 * send buffer. A single background thread, created on the first OPEN, polls the Hook's two ring
 * buffers and routes each entry to a handler. That handler changes temp_mod and DesContent from
 * the worker thread and marks key presses on the UI thread. temp_mod is filled only by OPEN, so
 * mouse commands and SAVE rely on OPEN having run first.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// Shared view model reached through Instance; the constructor is public, so other code can
    /// still create separate instances.
    /// </summary>
    public class ModModeViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Creates an instance on the first read if none is stored. Setting null makes the next
        /// read create a fresh one.
        /// </summary>
        public static ModModeViewModel Instance
        {
            // The null check and assignment are not locked, so this getter is meant to be reached
            // from one thread at a time.
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ModModeViewModel();
                }
                return m_Instance;
            }
            set
            {
                m_Instance = value;
            }
        }

        static ModModeViewModel m_Instance = null;

        public ModModeViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// When true, both hook handlers return without acting, but ListenThreadProc still advances
        /// the read positions. Events that arrive while it is set are therefore dropped, not held
        /// back.
        /// </summary>
        public bool IsHookStop
        {
            get
            {
                return m_IsHookStop;
            }
            set
            {
                m_IsHookStop = value;
            }
        }
        bool m_IsHookStop;

        /// <summary>
        /// Text naming the current target. It is assigned both from UI commands and from the
        /// listener thread, and each assignment raises a change notification.
        /// </summary>
        public string DesContent
        {
            get
            {
                return m_DesContent;
            }
            set
            {
                m_DesContent = value;
                OnPropertyChanged("DesContent");
            }
        }
        string m_DesContent;

        /// <summary>
        /// Turning hot mode on resets Interval to 24 before notifying. Turning it off leaves
        /// Interval as it was, and ModeModify then ignores it.
        /// </summary>
        public bool IsHot
        {
            get
            {
                return m_IsHot;
            }
            set
            {
                m_IsHot = value;
                if (m_IsHot)
                {
                    Interval = 24;
                }
                OnPropertyChanged("IsHot");
            }
        }
        bool m_IsHot;

        /// <summary>
        /// Sent as two bytes, low first, at offsets 0x10 and 0x11. For example, 300 is written as
        /// 0x2C then 0x01.
        /// </summary>
        public ushort Interval
        {
            get
            {
                return m_Interval;
            }
            set
            {
                m_Interval = value;
                OnPropertyChanged("Interval");
            }
        }
        ushort m_Interval;

        /// <summary>
        /// Created anew by each OPEN and set to null by SAVE, CLOSE and unload. The listener thread
        /// reads this field on every pass.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working copy of the selected key's mod. SAVE assigns it into fullKeyProg; CLOSE leaves
        /// the stored key untouched.
        /// </summary>
        ModKey temp_mod;
        /// <summary>
        /// Created once, together with m_FullSignal, by CreateListenThread; later OPENs reuse both.
        /// </summary>
        System.Threading.Thread m_ListenThread;
        System.Threading.ManualResetEvent m_FullSignal;

        /// <summary>
        /// Loading the page goes straight through the OPEN path of PageCmd_Execute.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Tears down what OPEN set up: drops the hook, sends HOOK_ED_CMD to the device, deselects
        /// the key, leaves hot mode and clears the pressed markers. m_FullSignal stays set, so the
        /// listener keeps polling but finds no hook.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // A value of -1 is checked before fastConnList is indexed.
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
            // Setting IsHot to false only notifies; Interval keeps its last value.
            if (IsHot)
            {
                IsHot = false;
            }
            // Clears any IsKeyDown markers the hook handlers set without a matching release.
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// The parameter must be a string naming a ModModePageCmd member, matched without regard to
        /// case, so "open" and "OPEN" both work. Any other string makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            ModModePageCmd cmd = (ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case ModModePageCmd.OPEN:
                    // The result of Clone on the selected key's mod becomes temp_mod. Only SAVE
                    // writes temp_mod back into this slot.
                    temp_mod = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    if (temp_mod.type == (byte)ModType.KEY)
                    {
                        DesContent = KeyList.keyStr[(int)temp_mod.keyRow, (int)temp_mod.keyCol].ToString();
                    }
                    else
                    {
                        // For mouse types, the first nonzero field in the order button, wheel, X,
                        // Y picks the description. If all four are zero, DesContent keeps its
                        // previous text.
                        if (temp_mod.mouseButton != 0)
                            DesContent = KeyList.mouseStr[(int)temp_mod.mouseButton];
                        else if (temp_mod.mouseWheel != 0)
                        {
                            // The wheel byte is read as signed, so 0x01 shows wheel up and 0xFF
                            // (-1) shows wheel down.
                            if ((sbyte)temp_mod.mouseWheel > 0) DesContent = KeyList.mouseStr[(int)KeyList.WHEEL_UP_INDEX];
                            else DesContent = KeyList.mouseStr[(int)KeyList.WHEEL_DOWN_INDEX];
                        }
                        else if (temp_mod.mouseX != 0)
                        {
                            // X is read as a signed 16-bit value, so 0xFFFF (-1) shows left and
                            // 0x0001 shows right; Y below works the same way for up and down.
                            if ((Int16)temp_mod.mouseX > 0) DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_RIGHT_INDEX];
                            else DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_LEFT_INDEX];
                        }
                        else if (temp_mod.mouseY != 0)
                        {
                            if ((Int16)temp_mod.mouseY > 0) DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_DOWN_INDEX];
                            else DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_UP_INDEX];
                        }
                    }

                    // IsHot must be set before Interval. Setting IsHot to true forces Interval to
                    // 24, so the reverse order would lose the stored interval.
                    if (temp_mod.mode == (byte)PROG_MODE.HOT)
                    {
                        IsHot = true;
                        Interval = temp_mod.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }

                    // HOOK_OP_CMD goes to the device here; unload sends HOOK_ED_CMD under the same
                    // device check.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    // Creates the thread only on the first OPEN; later opens reuse it.
                    if (m_ListenThread == null)
                    {
                        CreateListenThread();
                    }
                    hook = new Hook(HookMode.KB);
                    // The event is manual-reset and nothing shown resets it. After this first Set,
                    // WaitOne in the listener no longer blocks.
                    m_FullSignal.Set();
                    IsEnabled = true;
                    break;
                // The hook is cleared before ModeModify, so the listener finds no hook on its next
                // pass while the record is built.
                case ModModePageCmd.SAVE:
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    ModeModify();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                // Discards the edit: temp_mod is not written anywhere, and the stored key keeps
                // its settings.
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

        public Helpers.RelayCommand ModMouseCmd
        {
            get
            {
                return m_ModMouseCmd;
            }
            set
            {
                m_ModMouseCmd = value;
            }
        }
        Helpers.RelayCommand m_ModMouseCmd;
        /// <summary>
        /// Type and all mouse fields are reset before the switch, so the chosen action is the only
        /// one set. An unknown parameter leaves a mouse target with nothing set and DesContent
        /// unchanged. keyRow and keyCol are not touched. A null parameter throws at ToString.
        /// </summary>
        public void ModMouseCmd_Execute(Object parameter)
        {
            temp_mod.type = (byte)ModType.MOUSE;
            temp_mod.mouseButton = (byte)MOUSE_KEY_TYPE.NONE;
            temp_mod.mouseWheel = (byte)0;
            temp_mod.mouseY = 0;
            temp_mod.mouseX = 0;
            switch (parameter.ToString())
            {
                case "MB_L":
                    // 鼠标点击(左)
                    temp_mod.mouseButton = (byte)MOUSE_KEY_TYPE.LEFT;
                    DesContent = KeyList.mouseStr[(int)temp_mod.mouseButton];
                    break;
                case "MB_R":
                    // 鼠标点击(右)
                    temp_mod.mouseButton = (byte)MOUSE_KEY_TYPE.RIGHT;
                    DesContent = KeyList.mouseStr[(int)temp_mod.mouseButton];
                    break;
                case "MB_M":
                    // 鼠标点击(中)
                    temp_mod.mouseButton = (byte)MOUSE_KEY_TYPE.MIDDLE;
                    DesContent = KeyList.mouseStr[(int)temp_mod.mouseButton];
                    break;
                case "MW_U":
                    // 鼠标滚轮(上)
                    temp_mod.mouseWheel = (byte)MOUSE_WHEEL.UP;
                    DesContent = KeyList.mouseStr[(int)KeyList.WHEEL_UP_INDEX];
                    break;
                case "MW_D":
                    // 鼠标滚轮(下)
                    temp_mod.mouseWheel = (byte)MOUSE_WHEEL.DOWN;
                    DesContent = KeyList.mouseStr[(int)KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "M_U":
                    // 鼠标移动(上)
                    temp_mod.mouseY = (ushort)MOUSE_MOVE.UP;
                    DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_UP_INDEX];
                    break;
                case "M_D":
                    // 鼠标移动(下)
                    temp_mod.mouseY = (ushort)MOUSE_MOVE.DOWN;
                    DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "M_L":
                    // 鼠标移动(左)
                    temp_mod.mouseX = (ushort)MOUSE_MOVE.LEFT;
                    DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "M_R":
                    // 鼠标移动(右)
                    temp_mod.mouseX = (ushort)MOUSE_MOVE.RIGHT;
                    DesContent = KeyList.mouseStr[(int)KeyList.MOUSE_RIGHT_INDEX];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// msg carries the window message and vk_code the virtual-key code, as ListenThreadProc
        /// passes wParam and hwnd. Only the low byte of vk_code indexes VK_TO_INDEX; for example,
        /// 0x141 looks up row 0x41. A row or column of 0xFF in the table makes the event ignored.
        /// </summary>
        private void KeyboardHookEventDetected(int msg, int vk_code)
        {
            if (!IsHookStop)
            {
                if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)
                {
                    byte origin_row = KeyList.VK_TO_INDEX[vk_code & 0xFF, 0];
                    byte origin_col = KeyList.VK_TO_INDEX[vk_code & 0xFF, 1];
                    if (origin_row != 0xFF && origin_col != 0xFF)
                    {
                        // 检测到按键按下
                        temp_mod.type = (byte)ModType.KEY;
                        // EnterDetected gets the full vk_code and may rewrite the row and column
                        // by reference. The adjusted values are both stored and used for the
                        // pressed marker.
                        KeyList.EnterDetected(vk_code, ref origin_row, ref origin_col);
                        temp_mod.keyRow = origin_row;
                        temp_mod.keyCol = origin_col;
                        DesContent = KeyList.keyStr[origin_row, origin_col].ToString();
                        // Invoke is synchronous, so the listener thread waits until the UI thread
                        // has marked the key as pressed.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // 假装按压
                            FullKeyProgViewModel.Instance.pkb[origin_row, origin_col].IsKeyDown = true;
                        });
                    }
                }
                else if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
                {
                    // A release only clears the pressed marker and never changes temp_mod, so the
                    // target is the last key pressed.
                    byte origin_row = KeyList.VK_TO_INDEX[vk_code & 0xFF, 0];
                    byte origin_col = KeyList.VK_TO_INDEX[vk_code & 0xFF, 1];
                    if (origin_row != 0xFF && origin_col != 0xFF)
                    {
                        // 检测到按键抬起
                        KeyList.EnterDetected(vk_code, ref origin_row, ref origin_col);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // 假装抬起
                            FullKeyProgViewModel.Instance.pkb[origin_row, origin_col].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// A type of 1 means a press; any other value is handled as a release. Unlike the keyboard
        /// path, row and col arrive already mapped and are used without a 0xFF check.
        /// </summary>
        private void MouseHookEventDetected(byte type, byte row, byte col)
        {
            if (!IsHookStop)
            {
                if (type == 1)
                {
                    // 检测到按键按下
                    temp_mod.type = (byte)ModType.KEY;
                    temp_mod.keyRow = row;
                    temp_mod.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // 假装按压
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // 假装抬起
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    });
                }
            }
        }

        /// <summary>
        /// The event starts unsignaled, so the new thread blocks in WaitOne until OPEN calls Set.
        /// Below-normal priority keeps the polling loop behind UI work.
        /// </summary>
        private void CreateListenThread()
        {
            m_FullSignal = new System.Threading.ManualResetEvent(false);
            m_ListenThread = new System.Threading.Thread(ListenThreadProc);
            m_ListenThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            m_ListenThread.Start();
        }

        /// <summary>
        /// Does nothing when conn_index is -1, so SAVE without a connection only deselects the key.
        /// </summary>
        private void ModeModify()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel main = MainWindowViewModel.Instance;
                main.EnabledLevel--;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // Mode choice: hot wins; otherwise a target other than the key itself, or any
                // mouse target, is COMBINE; a key mapped to itself is ORIGIN. With the current key
                // at row 2, column 3, a key target of 2,3 gives ORIGIN and 2,4 gives COMBINE.
                if (IsHot)
                {
                    temp_mod.mode = (byte)PROG_MODE.HOT;
                    temp_mod.interval = Interval;

                }
                else if (temp_mod.keyCol != FullKeyProgViewModel.Instance.curPhyCol ||
                    temp_mod.keyRow != FullKeyProgViewModel.Instance.curPhyRow ||
                    temp_mod.type == (byte)ModType.MOUSE)
                {
                    temp_mod.mode = (byte)PROG_MODE.COMBINE;
                }
                else
                {
                    temp_mod.mode = (byte)PROG_MODE.ORIGIN;
                }
                // The stored key's own mode is set to ORIGIN, while the mode chosen above travels
                // inside its mod.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)PROG_MODE.ORIGIN;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = temp_mod;

                // Fills one row of sendBuf.data at writeAddr. Offsets: 0 head, 1 command, 2 zero,
                // 3 row, 4 column, 5 lock bits, 6 type, 7 to 8 target key, 9 button, 0x0A to 0x0D
                // X and Y low byte first, 0x0E wheel, 0x0F mode, 0x10 to 0x11 interval, 0x12 to
                // 0x13 step count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x00] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x01] = (byte)MASTER_CMD.KEY;
                // The 16-bit count from UpdateAllStep is split low byte first; 0x0123 becomes 0x23
                // at 0x12 and 0x01 at 0x13.
                UInt16 temp = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x12] = (byte)temp;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x13] = (byte)(temp >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x02] = (byte)0;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x04] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x03] = FullKeyProgViewModel.Instance.curPhyRow;
                // Only the low four bits of locked survive the shift and mask, placed in the high
                // nibble. Locked 1 gives 0x10, and 0x13 gives 0x30.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x05] = (byte)((((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked) << 0x04) & 0xF0) | 0x00);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x06] = temp_mod.type;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x07] = temp_mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x08] = temp_mod.keyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x09] = temp_mod.mouseButton;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0A] = (byte)temp_mod.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0B] = (byte)(temp_mod.mouseX >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0C] = (byte)temp_mod.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0D] = (byte)(temp_mod.mouseY >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0E] = temp_mod.mouseWheel;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x0F] = temp_mod.mode;
                // The interval is written in every mode. Outside hot mode it is whatever value
                // temp_mod already held.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x10] = (byte)temp_mod.interval;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x11] = (byte)(temp_mod.interval >> 8);
                // Advances the write position one record and wraps at 512; 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Refreshes the edited key's display from the updated fullKeyProg entry.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }


        /// <summary>
        /// Runs forever on the worker thread. Each pass handles at most one entry from each ring
        /// buffer, then sleeps, so a backlog drains one entry per buffer per pass.
        /// </summary>
        private void ListenThreadProc()
        {
            while (true)
            {
                m_FullSignal.WaitOne();
                // Reads the field once, so the whole pass uses one Hook even if the UI thread sets
                // the field to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write positions mean the buffer is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            KeyboardHookEventDetected(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true);
                        }
                        // The read position advances only after the handler returns, wrapping at
                        // MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Entries of keyboard click type carry state, row and column, which go
                    // straight to MouseHookEventDetected.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == (byte)Hook.ClickType.KEYBOARD)
                        {
                            MouseHookEventDetected(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true);
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The 1 ms sleep stops the loop from spinning when both buffers are empty or no
                // hook exists.
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}

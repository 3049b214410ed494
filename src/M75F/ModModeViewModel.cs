/*
 * Edits the substitute ("mod") binding of the key currently selected in FullKeyProgViewModel. OPEN
 * loads that key's stored ModKey into LLV and shows its label, and starts a background worker that
 * drains two Hook FIFOs. Each keyboard event from those FIFOs rewrites LLV to the pressed key,
 * while ModMouseCmd replaces LLV with a mouse action instead. SAVE picks a work mode, writes LLV
 * back into the key table and queues a HID packet built by SendModData. LLV, hook and the instance
 * are shared by the UI thread and the worker, so OPEN must run before SAVE or any handler can use
 * LLV.
 */
using System;
using System.Windows;
using System.Threading;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M75F
{
    public class ModModeViewModel : ViewModelBase
    {
        #region Singleton
        /// <summary>
        /// Created lazily by the Instance getter on first read; the public setter and public
        /// constructor allow other instances to be put in its place.
        /// </summary>
        static ModModeViewModel instance = null;
        public static ModModeViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new ModModeViewModel();
                return ModModeViewModel.instance;
            }
            set { ModModeViewModel.instance = value; }
        }
        #endregion

        /// <summary>
        /// Only wires the mouse command; LLV stays null until PageCmd "OPEN" assigns it.
        /// </summary>
        public ModModeViewModel()
        {
            ModMouseCmd = new RelayCommand(new Action<object>(ModMouseCmd_Execute));
        }

        #region Property
        #region IsHookStop
        /// <summary>
        /// While true, both event handlers return at once, but work_Thread still advances the FIFO
        /// read indexes, so events arriving then are dropped rather than delayed.
        /// </summary>
        private bool _IsHookStop = false;
        public bool IsHookStop
        {
            get
            {
                return _IsHookStop;
            }
            set { _IsHookStop = value; }
        }
        #endregion

        #region DesContent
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
                RaisePropertyChanged(() => DesContent);
            }
        }
        #endregion

        #region IsHot
        /// <summary>
        /// Mirrors the HOT work mode of the edited binding; On_Save_Click reads it to choose
        /// between HOT and the other modes.
        /// </summary>
        private bool _IsHot = false;
        public bool IsHot
        {
            get
            {
                return _IsHot;
            }
            set
            {
                _IsHot = value;
                // Switching hot mode on resets Interval to its default; switching it off leaves
                // Interval unchanged.
                if (_IsHot == true)
                {
                    Interval = 24;//设置连发间隔时间为TC的24倍
                }
                RaisePropertyChanged(() => IsHot);
            }
        }
        #endregion

        #region Interval
        /// <summary>
        /// Repeat interval saved into LLV.interval only when IsHot is true at save time; it is sent
        /// as two bytes, so values run 0 to 65535.
        /// </summary>
        private UInt16 _Interval = 0;
        public UInt16 Interval
        {
            get
            {
                return _Interval;
            }
            set
            {
                _Interval = value;
                RaisePropertyChanged(() => Interval);
            }
        }
        #endregion
        #endregion Property

        #region vievModel
        #region Business Logic Response
        /// <summary>
        /// Loading the page always goes through the same path as an explicit "OPEN" command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Tears down what OPEN set up: the hook is released, the device gets HOOK_ED_CMD when a
        /// connection is selected, and key selection and pressed highlights are cleared. The worker
        /// thread is left running and keeps polling.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1 &&
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            // Goes through the setter so bound controls see the change; Interval keeps its last
            // value.
            if (IsHot == true)
            {
                IsHot = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case here, so "open" and "OPEN" both match; a string that names
            // no ModModePageCmd member throws.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case (ModModePageCmd.OPEN):
                    {
                        // LLV holds the Clone() result, so edits below do not reach the stored key
                        // table until On_Save_Click assigns a clone of LLV back.
                        LLV = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow,
                            FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();

                        if (LLV.type == (byte)KEY_TYPE.KEY)
                        {
                            DesContent = KeyList.keyStr[LLV.keyRow,
                            LLV.keyCol].ToString();
                        }
                        else
                        {
                            // Checks run in order button, wheel, X, Y, and the first non-zero
                            // field decides the label. Example: mouseButton 0, mouseWheel 255
                            // gives (sbyte)255 = -1, which picks the wheel-down label.
                            if (LLV.mouseButton != 0)
                            {
                                DesContent = KeyList.mouseStr[LLV.mouseButton];
                            }
                            else if (LLV.mouseWheel != 0)
                            {
                                if ((sbyte)LLV.mouseWheel > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                                }
                            }
                            else if (LLV.mouseX != 0)
                            {
                                // mouseX is read as signed 16-bit, so 8 reads as positive (right)
                                // and 65528 reads as -8 (left), matching the values
                                // ModMouseCmd_Execute stores.
                                if ((Int16)LLV.mouseX > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                                }
                            }
                            else if (LLV.mouseY != 0)
                            {
                                if ((Int16)LLV.mouseY > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                                }
                            }
                        }
                        // Setting IsHot first resets Interval to 24, so the stored interval must
                        // be assigned after it to win.
                        if (LLV.mode == (byte)MOD_WORK_MODE.HOT)
                        {
                            IsHot = true;
                            Interval = LLV.interval;
                        }
                        else
                        {
                            IsHot = false;
                        }

                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // The worker thread is created once and reused on every later OPEN;
                        // workEvent exists only after this call, so it must precede
                        // workEvent.Set().
                        if (workThread == null)
                        {
                            Init_work_thread();
                        }

                        hook = new Hook(HookMode.KB);
                        // workEvent is a ManualResetEvent that nothing in this class resets, so
                        // after the first OPEN the worker no longer blocks and polls every
                        // millisecond.
                        workEvent.Set();

                        IsEnabled = true;
                        break;
                    }

                case (ModModePageCmd.SAVE):
                    {
                        // Dropping the hook first stops further key capture from changing LLV
                        // while it is being saved.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                        // SAVE leaves IsEnabled as it is, unlike CLOSE.
                        On_Save_Click();
                        if (FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                        break;
                    }

                case (ModModePageCmd.CLOSE):
                    {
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
        }

        #region FMouse
        private RelayCommand _ModMouseCmd;
        public RelayCommand ModMouseCmd
        {
            get { return _ModMouseCmd; }
            set { _ModMouseCmd = value; }
        }
        /// <summary>
        /// Requires LLV to have been set by OPEN. The parameter string names the mouse action, and
        /// the label is picked from KeyList.mouseStr.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            // Every mouse field is cleared first so exactly one action survives. An unrecognised
            // parameter leaves a MOUSE binding with all fields zero and DesContent unchanged.
            LLV.type = (byte)KEY_TYPE.MOUSE;
            LLV.mouseButton = 0;
            LLV.mouseWheel = 0;
            LLV.mouseY = 0;
            LLV.mouseX = 0;
            switch (parameter.ToString())
            {
                case "LIEN":
                    {
                        LLV.mouseButton = 1;
                        DesContent = KeyList.mouseStr[LLV.mouseButton];
                        break;
                    }
                case "RIEN":
                    {
                        LLV.mouseButton = 2;
                        DesContent = KeyList.mouseStr[LLV.mouseButton];
                        break;
                    }
                case "MIEN":
                    {
                        LLV.mouseButton = 4;
                        DesContent = KeyList.mouseStr[LLV.mouseButton];
                        break;
                    }
                case "WDIEN":
                    {
                        // A wheel value of 1 is positive as sbyte, which OPEN labels as wheel up,
                        // so this label matches what OPEN will show later.
                        LLV.mouseWheel = 1;
                        DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                        break;
                    }
                case "WUIEN":
                    {
                        // 255 is -1 as sbyte, so OPEN reads it back as a wheel-down binding.
                        LLV.mouseWheel = 255;
                        DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        break;
                    }
                case "UIEN":
                    {
                        // 65528 is -8 when read as Int16, so OPEN shows this as upward movement; 8
                        // below is the downward counterpart.
                        LLV.mouseY = 65528;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        break;
                    }
                case "DIEN":
                    {
                        LLV.mouseY = 8;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        break;
                    }
                case "LEFTIEN":
                    {
                        // As with mouseY, 65528 reads as -8 (left) and 8 reads as +8 (right) under
                        // the Int16 cast used by OPEN.
                        LLV.mouseX = 65528;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        break;
                    }
                case "RIGHTIEN":
                    {
                        LLV.mouseX = 8;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                        break;
                    }
            }
        }
        #endregion FMouse
        #endregion Business Logic Response

        #region InternalProcess
        /// <summary>
        /// Runs on the worker thread. hookStruct is compared against the WM_ message ids and
        /// kbd_vkCode is a virtual-key code; only key-down changes the binding.
        /// </summary>
        void HandleKeyboard(int hookStruct, int kbd_vkCode)
        {
            if (IsHookStop)
            {
                return;
            }

            if (hookStruct == WM_KEYDOWN || hookStruct == WM_SYSKEYDOWN)
            {
                // Masking to the low byte keeps the index within the 256-row table; a row or
                // column of 255 marks a key with no position.
                byte miniRow = KeyList.VK_TO_INDEX[kbd_vkCode & 255, 0];
                byte miniCol = KeyList.VK_TO_INDEX[kbd_vkCode & 255, 1];
                if (miniRow != 255 && miniCol != 255)
                {
                    LLV.type = (byte)KEY_TYPE.KEY;

                    // May replace the row and column for the passed key code, so LLV and the
                    // highlight use the adjusted position.
                    KeyList.EnterDetected(kbd_vkCode, ref miniRow, ref miniCol);

                    LLV.keyRow = miniRow;
                    LLV.keyCol = miniCol;

                    DesContent = KeyList.keyStr[miniRow,
                            miniCol].ToString();

                    // Invoke blocks the worker until the UI thread has set the highlight, so
                    // events are applied to pkb in FIFO order.
                    Application.Current.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[miniRow, miniCol].IsKeyDown = true;
                    }

                        ));
                }
            }
            else if (hookStruct == WM_KEYUP || hookStruct == WM_SYSKEYUP)
            {
                // Key-up only clears the highlight and does not touch LLV, so the last key pressed
                // stays as the chosen binding.
                byte miniRow = KeyList.VK_TO_INDEX[kbd_vkCode & 255, 0];
                byte miniCol = KeyList.VK_TO_INDEX[kbd_vkCode & 255, 1];
                if (miniRow != 255 && miniCol != 255)
                {
                    KeyList.EnterDetected(kbd_vkCode, ref miniRow, ref miniCol);

                    Application.Current.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[miniRow, miniCol].IsKeyDown = false;
                    }
                        ));
                }
            }
        }
        /// <summary>
        /// Handles clicks on the on-screen keyboard: miniKey 1 is treated as a press that sets the
        /// binding, and any other value as a release.
        /// </summary>
        void HandleClickKeyboard(byte miniKey, byte miniRow, byte miniCol)
        {
            if (IsHookStop)
            {
                return;
            }
            if (miniKey == 1)
            {
                LLV.type = (byte)KEY_TYPE.KEY;
                LLV.keyRow = miniRow;
                LLV.keyCol = miniCol;
                DesContent = KeyList.keyStr[miniRow,
                            miniCol].ToString();

                Application.Current.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[miniRow, miniCol].IsKeyDown = true;
                    }

                        ));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[miniRow, miniCol].IsKeyDown = false;
                    }

                        ));
            }
        }
        #endregion

        #region Private Member Function
        /// <summary>
        /// The event starts unsignalled, so the thread waits until OPEN calls Set. BelowNormal
        /// priority keeps the polling loop behind UI work.
        /// </summary>
        void Init_work_thread()
        {
            workEvent = new ManualResetEvent(false);
            workThread = new Thread(new ThreadStart(work_Thread));
            workThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            workThread.Start();
        }

        /// <summary>
        /// Working copy of the binding being edited; shared by the UI thread and the worker thread,
        /// and null until the first OPEN.
        /// </summary>
        private ModKey LLV;
        /// <summary>
        /// Fills one slot of the connected device's send ring. Bytes 4-5 hold the work time and
        /// 17-18 the interval, low byte first, so interval 24 becomes 24, 0. Bytes 10-15 carry
        /// either key row/col or mouse button, X, Y and wheel.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            var hidDev = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev;
            // The slot index is read before filling and advanced only after every byte is written.
            var pos = hidDev.sendBuf.writeAddr;

            hidDev.sendBuf.data[pos, 0] = 8;
            hidDev.sendBuf.data[pos, 1] = 3;
            ushort cur_work_time = FullKeyProgViewModel.Instance.UpdateAllStep();
            // Example: a work time of 0x1234 is stored as 0x34 in byte 4 and 0x12 in byte 5.
            hidDev.sendBuf.data[pos, 4] = (byte)cur_work_time;
            hidDev.sendBuf.data[pos, 5] = (byte)(cur_work_time >> 8);
            hidDev.sendBuf.data[pos, 2] = (byte)prog_cmd;
            hidDev.sendBuf.data[pos, 7] = phy_col;
            hidDev.sendBuf.data[pos, 6] = phy_row;
            // The key's locked value goes in the high nibble and KEY_FUNC.FUNC_NULL fills the low
            // bits of the same byte.
            hidDev.sendBuf.data[pos, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) |
                (byte)KEY_FUNC.FUNC_NULL);
            hidDev.sendBuf.data[pos, 9] = _mod_key.type;
            hidDev.sendBuf.data[pos, 16] = _mod_key.mode;

            // A type other than KEY or MOUSE leaves bytes 10-15 as whatever the slot already held.
            if (_mod_key.type == (byte)KEY_TYPE.KEY)
            {
                hidDev.sendBuf.data[pos, 10] = _mod_key.keyRow;
                hidDev.sendBuf.data[pos, 11] = _mod_key.keyCol;
            }
            else if (_mod_key.type == (byte)KEY_TYPE.MOUSE)
            {
                hidDev.sendBuf.data[pos, 10] = _mod_key.mouseButton;
                // Example: mouseX 65528 (0xFFF8) is sent as 0xF8 in byte 11 and 0xFF in byte 12.
                hidDev.sendBuf.data[pos, 11] = (byte)_mod_key.mouseX;
                hidDev.sendBuf.data[pos, 12] = (byte)(_mod_key.mouseX >> 8);
                hidDev.sendBuf.data[pos, 13] = (byte)_mod_key.mouseY;
                hidDev.sendBuf.data[pos, 14] = (byte)(_mod_key.mouseY >> 8);
                hidDev.sendBuf.data[pos, 15] = _mod_key.mouseWheel;
            }
            hidDev.sendBuf.data[pos, 17] = (byte)_mod_key.interval;
            hidDev.sendBuf.data[pos, 18] = (byte)(_mod_key.interval >> 8);

            // The write index wraps at 512, so slot 511 is followed by slot 0.
            ++hidDev.sendBuf.writeAddr;
            hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Does nothing when no connection is selected (conn_index -1), so the table and device
        /// change only together.
        /// </summary>
        void On_Save_Click()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                --MainWindowViewModel.Instance.EnabledLevel;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow,
                    FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow,
                    FullKeyProgViewModel.Instance.curPhyCol);
                // Mode rules: HOT when hot mode is on. Otherwise WORK when the binding is a key at
                // the same column and one row below the edited key, and ONLY in every other case.
                if (IsHot == true)
                {
                    LLV.mode = (byte)MOD_WORK_MODE.HOT;
                    LLV.interval = Interval;
                }
                else
                {
                    // Example: editing row 2, column 5 with LLV at keyRow 3, keyCol 5 and type KEY
                    // gives WORK; a mouse binding always gives ONLY.
                    if (LLV.keyCol == FullKeyProgViewModel.Instance.curPhyCol &&
                    LLV.keyRow == (FullKeyProgViewModel.Instance.curPhyRow + 1) &&
                    LLV.type != (byte)KEY_TYPE.MOUSE)
                    {
                        LLV.mode = (byte)MOD_WORK_MODE.WORK;
                    }
                    else
                    {
                        LLV.mode = (byte)MOD_WORK_MODE.ONLY;
                    }
                }
                // Marks the physical key as a mod key before storing its binding, so ReloadKey
                // below sees both.
                NavigationViewModel.Instance.fullKeyProg.key[
                    FullKeyProgViewModel.Instance.curPhyRow,
                            FullKeyProgViewModel.Instance.curPhyCol].mode =
                    (byte)KEY_MODE.MOD;

                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow,
                             FullKeyProgViewModel.Instance.curPhyCol].mod = LLV.Clone();
                // Queues PROG_SINGE_SET for this one key using the same LLV just stored.
                SendModData(LLV, FullKeyProgViewModel.Instance.curPhyRow,
                    FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow,
                            FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

        /// <summary>
        /// Endless consumer loop on the worker thread that handles at most one entry from each hook
        /// FIFO per pass, then sleeps 1 ms.
        /// </summary>
        void work_Thread()
        {
            while (true)
            {
                workEvent.WaitOne();
                // A local copy means the UI thread setting this.hook to null mid-pass cannot null
                // the reference in use.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A FIFO is empty when its read and write indexes are equal.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            // The entry's wParam is passed as the message id and its hwnd field as
                            // the key code.
                            HandleKeyboard(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        // The read index wraps at hook.MAX_PROG_STEP, the same bound used for the
                        // click FIFO below.
                        ++hook.hookFIFO.readAddr;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Clicks on the on-screen keyboard come through this second FIFO, read after
                    // the keyboard hook FIFO in the same pass.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == (byte)Hook.ClickType.KEYBOARD)
                        {
                            HandleClickKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        ++hook.clickKeyboardFIFO.readAddr;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // Without this sleep, the loop would spin at full speed once workEvent stays
                // signalled.
                System.Threading.Thread.Sleep(1);
            }
        }
        #endregion

        #region Private Member Var
        /// <summary>
        /// Win32 keyboard message ids; the SYS variants are accepted too so keys pressed with Alt
        /// are captured.
        /// </summary>
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYUP = 0x101;
        private const int WM_SYSKEYDOWN = 0x104;
        private const int WM_SYSKEYUP = 0x105;

        /// <summary>
        /// Set by OPEN and cleared by SAVE, CLOSE and unload; the worker reads it through a local
        /// copy each pass.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Null until the first OPEN, after which it keeps the one worker thread for the life of
        /// the instance.
        /// </summary>
        Thread workThread = null;
        ManualResetEvent workEvent;
        #endregion
        #endregion
    }
}

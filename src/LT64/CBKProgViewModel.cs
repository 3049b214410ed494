/*
 * Records, edits and saves the keystroke macro of one combo key, then sends it to the connected
 * keyboard. While IsRecording is true, a Hook fills three ring buffers: keyboard events, on-screen
 * key clicks and mouse clicks. A worker thread, created on the first OPEN, drains those buffers
 * and appends press and release steps to progNew. When recording stops, a complete progNew is
 * shown in ProgList; otherwise the clone of the stored macro, progOrg, is shown. SAVE picks one of
 * the two, enforces a 600-step total across all combo keys, stores it in NavigationViewModel's
 * cbkProg and queues HID rows into the device's 512-slot send ring.
 */
namespace RenraDex.Keyboard.LT64
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using UserControl;
    using Helpers;

    /// <summary>
    /// Two threads share the page state: the UI thread and the worker started by ThreadInit. The
    /// keyboard callbacks move their work to the UI thread with Dispatcher.Invoke before they
    /// change the held flags of the key buttons.
    /// </summary>
    public class CBKProgViewModel : ViewModelBase
    {
        private static CBKProgViewModel _instance;

        /// <summary>
        /// Holds one ProgStep per step of the macro being shown. ProgListInit rebuilds it from
        /// progNew or progOrg, and APPLY_DELAY rewrites its Interval strings.
        /// </summary>
        private ObservableCollection<ProgStep> _progList;
        private bool _isMouseHookStop = false;
        /// <summary>
        /// isRoll and isComboMode are bytes used as 0 or 1 flags. UnloadedCmd_Execute returns them
        /// to these starting values, 0 and 1.
        /// </summary>
        private byte isRoll = 0;
        private byte isComboMode = 1;
        /// <summary>
        /// Starts at 30. The IsRoll setter restores 30 if the delay is 0 when rolling is turned on,
        /// and ProgSave raises it to at least 1 before storing it.
        /// </summary>
        private ushort rollDelay = 30;
        private bool isRightOpen = false;
        /// <summary>
        /// Kept as a string because APPLY_DELAY copies it straight into ProgStep.Interval.
        /// RightMenuOpen_Execute sets it back to "1" each time the menu opens.
        /// </summary>
        private string totalDelay = "1";
        private bool isTipShow = false;
        private bool progFullTipShow = false;
        /// <summary>
        /// Set by CLOSE, so the next stop of recording skips reloading ProgList. That stop clears
        /// the flag again.
        /// </summary>
        private bool isPageClosed = false;
        private bool isRecording = false;
        private RelayCommand rightMenuOpen;
        private RelayCommand progMouseCmd;
        /// <summary>
        /// Three buttons indexed by their AppCol, filled by LoadedCmd_Execute. Mouse events pick a
        /// slot with button &gt;&gt; 1.
        /// </summary>
        private ProgKeyboardButton[] trigViewItem;
        /// <summary>
        /// Exists only while recording. The worker copies it into a local before each pass, so
        /// setting it to null on stop does not affect a pass already running.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// A clone of the stored macro, or a new empty ProgKey, taken at OPEN. The stored key
        /// therefore changes only when ProgSave writes a macro back.
        /// </summary>
        private ProgKey progOrg;
        /// <summary>
        /// Created with ProgKey(600) at each start of recording and null after OPEN until then. It
        /// counts as usable only when it has steps and downCnt &lt;= upCnt, meaning every recorded
        /// press has a matching release.
        /// </summary>
        private ProgKey progNew;
        private Thread thread1;
        /// <summary>
        /// Gates the worker. It is Set when recording starts and Reset before the hook is cleared,
        /// so the worker blocks in WaitOne while nothing is being recorded.
        /// </summary>
        private ManualResetEvent _resetEvent;

        /// <summary>
        /// Creates the object on the first read and returns that same object afterwards. The setter
        /// can replace it.
        /// </summary>
        public static CBKProgViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CBKProgViewModel();
                }

                return _instance;
            }
            set { _instance = value; }
        }

        public CBKProgViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        public ObservableCollection<ProgStep> ProgList
        {
            get { return _progList; }
            set
            {
                _progList = value;
                RaisePropertyChanged("ProgList");
            }
        }

        public bool IsMouseHookStop
        {
            get { return _isMouseHookStop; }
            set { _isMouseHookStop = value; }
        }

        public byte IsRoll
        {
            get { return isRoll; }
            set
            {
                isRoll = value;
                // Only the value 1 touches RollDelay, and only when the delay is 0. Turning
                // rolling off leaves the delay unchanged.
                if (isRoll == 1)
                {
                    if (RollDelay == 0)
                    {
                        RollDelay = 30;
                    }
                }

                RaisePropertyChanged("IsRoll");
            }
        }

        public byte IsComboMode
        {
            get { return isComboMode; }
            set
            {
                isComboMode = value;
                RaisePropertyChanged("IsComboMode");
            }
        }

        public ushort RollDelay
        {
            get { return rollDelay; }
            set
            {
                // Convert.ToUInt16 of a ushort returns the same value.
                rollDelay = Convert.ToUInt16(value);
                RaisePropertyChanged("RollDelay");
            }
        }

        public bool IsRightOpen
        {
            get { return isRightOpen; }
            set
            {
                isRightOpen = value;
                RaisePropertyChanged("IsRightOpen");
            }
        }

        public string TotalDelay
        {
            get { return totalDelay; }
            set
            {
                totalDelay = value;
                RaisePropertyChanged("TotalDelay");
            }
        }

        public bool IsTipShow
        {
            get { return isTipShow; }
            set
            {
                isTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }

        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set
            {
                progFullTipShow = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
        }

        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                // Only a real change does anything. Assigning the current value again neither
                // recreates the hook nor reloads the list.
                if (isRecording != value)
                {
                    isRecording = value;
                    if (isRecording)
                    {
                        // Starting clears the shown steps and begins a fresh progNew. It sends
                        // HOOK_OP_CMD when a device is selected (conn_index not -1) and has a
                        // hidDev, then creates the keyboard hook. The worker is released last.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }

                        progNew = new ProgKey(600);
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if ((NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        hook = new Hook(HookMode.KB);
                        // _resetEvent is assigned only in ThreadInit, which OPEN calls. Recording
                        // can therefore start only after the page has been opened once.
                        _resetEvent.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The event is reset before the hook is cleared. The worker then stops
                            // at WaitOne after its current pass instead of looping on a hook being
                            // torn down.
                            _resetEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                       
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if ((NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // A new recording replaces the list only when it is complete. For example,
                        // 4 presses with 3 releases fail downCnt <= upCnt. The stored macro in
                        // progOrg is then shown again if it has steps; if not, the list stays
                        // empty, since it was cleared at start.
                        if (!isPageClosed)
                        {
                            if (progNew.step > 0 && progNew.downCnt <= progNew.upCnt)
                            {
                                // MinusInterval runs first, so ProgListInit receives gaps between
                                // steps rather than raw readings.
                                MinusInterval();
                                ProgListInit(progNew);
                            }
                            else if (progOrg.step > 0)
                            {
                                ProgListInit(progOrg);
                            }
                        }
                        else
                        {
                            isPageClosed = false;
                        }
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }

                    RaisePropertyChanged("IsRecording");
                }
            }
        }

        public RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set
            {
                rightMenuOpen = value;
            }
        }

        public void RightMenuOpen_Execute(object parameter)
        {
            // The delay menu opens only when recording is off and there are steps to edit.
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "1";
                IsRightOpen = true;
            }
        }

        public RelayCommand ProgMouseCmd
        {
            get { return progMouseCmd; }
            set { progMouseCmd = value; }
        }

        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                // The parameter is "state,col", for example "1,2" for state 1 and column 2. The
                // column goes into the entry's row field, which the worker later passes to
                // HookClickMouseDetected1 as the button. Nothing is queued while hook is null,
                // that is, when not recording.
                string[] tmp1 = parameter.ToString().Split(',');
                byte state = Convert.ToByte(tmp1[0]);
                byte col = Convert.ToByte(tmp1[1]);
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = col;
                hook.clickMouseFIFO.writeAddr++;
                // The write index wraps at MAX_PROG_STEP, the same size the worker uses to wrap
                // readAddr.
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // The three-slot array is created once and refilled on each load. Each child of the
            // Grid must be a ProgKeyboardButton with AppCol 0 to 2; any other child makes the cast
            // or the index throw.
            if (trigViewItem == null)
            {
                trigViewItem = new ProgKeyboardButton[3] { null, null, null };
            }
            Grid grid = parameter as Grid;
            foreach (ProgKeyboardButton ch in grid.Children)
            {
                trigViewItem[ch.AppCol] = ch;
            }
            IsTipShow = false;
            // Loading always ends by running OPEN through PageCmd, so opening the page reloads the
            // stored macro.
            PageCmd.Execute(ProgModePageCmd.OPEN.ToString());
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Recording stops first, which clears the hook and, unless CLOSE ran, reloads the
            // list. The rest then empties the list and returns the roll and combo flags to their
            // starting values, so the next OPEN starts from the stored macro.
            IsRecording = false;
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }

            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }

            if (IsRoll == 1)
            {
                IsRoll = 0;
            }

            if (IsComboMode == 0)
            {
                IsComboMode = 1;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The name is parsed case-insensitively. An unknown name makes Enum.Parse throw.
            ProgModePageCmd paraCmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
            switch (paraCmd)
            {
                case ProgModePageCmd.OPEN:
                    {
                        // If recording is still on, it stops before isPageClosed is cleared. A
                        // pending CLOSE therefore still suppresses that one reload.
                        IsRecording = false;
                        isPageClosed = false;
                        // The stored macro is cloned only when the key is in PROG mode and has
                        // steps. Otherwise progOrg is a new empty ProgKey.
                        if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG && NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                        {
                            progOrg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                        }
                        else
                        {
                            progOrg = new ProgKey();
                        }

                        progNew = null;
                        // Roll, roll delay and combo settings come from the stored macro only when
                        // it has steps. Otherwise the current property values stay.
                        if ((progOrg != null) && (progOrg.step > 0))
                        {
                            ProgListInit(progOrg);
                            IsRoll = progOrg.isRoll;
                            RollDelay = progOrg.rollDelay;
                            IsComboMode = progOrg.isComboMode;
                        }
                        // The worker thread is created on the first OPEN and reused by later
                        // opens.
                        if (thread1 == null)
                        {
                            ThreadInit();
                        }
                        IsEnabled = true;
                        // A key with no macro opens straight into recording, because an empty list
                        // starts recording here.
                        if (ProgList.Count == 0)
                        {
                            IsRecording = true;
                        }
                    }
                    break;
                case ProgModePageCmd.SAVE:
                    {
                        ProgSave();
                    }
                    break;
                case ProgModePageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        isPageClosed = true;
                    }
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    {
                        // The first step gets "200" and every other step gets TotalDelay. For
                        // example, with 4 steps and TotalDelay "50", the intervals become 200, 50,
                        // 50, 50.
                        if (ProgList.Count > 0)
                        {
                            ProgList[0].Interval = "200";
                            for (int i = 1; i < ProgList.Count; i++)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }

                        IsRightOpen = false;
                    }
                    break;
                case ProgModePageCmd.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on the worker. The low byte of vkCode indexes VK_TO_INDEX for a row and column.
        /// Codes past the table, or with 0xFF in either column, are dropped. Dispatcher.Invoke runs
        /// the rest on the UI thread and blocks the worker until it finishes, so held flags and
        /// progNew change in event order. _delay is stored as read; MinusInterval later turns it
        /// into gaps.
        /// </summary>
        private void HookOnKeyboardDetected1(uint _delay, int wParam, int vkCode, bool isMouse)
        {
            byte kbRow = 0, kbCol = 0;
            if ((vkCode & 0xFF) >= KeyList.VK_TO_INDEX.GetLength(0)) return;
            kbRow = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
            kbCol = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
            if (kbRow == 0xFF || kbCol == 0xFF) return;
            Action action = delegate
            {
                switch ((Hook.WParam)wParam)
                {
                    case Hook.WParam.WM_KEYDOWN:
                    case Hook.WParam.WM_SYSKEYDOWN:
                        // A press is recorded only if that key is not already held by the keyboard
                        // or by the on-screen button. Auto-repeat and a press from the other
                        // source add no duplicate step. The held flag is still set afterwards.
                        // EnterDetected may change the row and column for this vkCode. The mapped
                        // position is what gets checked, stored and marked as held.
                        KeyList.EnterDetected(vkCode, ref kbRow, ref kbCol);
                        if (!ComboKeyProgViewModel.Instance.pkb[kbRow, kbCol].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[kbRow, kbCol].IsMouseDown)
                        {
                            progNew.downCnt++;
                            // At 600 stored steps, a press is still counted in downCnt but not
                            // stored, and the full tip is shown.
                            if (progNew.step < 600)
                            {
                                progNew.interval[progNew.step] = _delay;
                                progNew.type[progNew.step] = 0;
                                progNew.keyRow[progNew.step] = kbRow;
                                progNew.keyCol[progNew.step] = kbCol;
                                progNew.status[progNew.step] = 1;
                                progNew.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }

                        // The worker's only call passes isMouse as false, so a keyboard event sets
                        // IsKeyDown.
                        if (isMouse == true)
                        {
                            ComboKeyProgViewModel.Instance.pkb[kbRow, kbCol].IsMouseDown = true;
                        }
                        else
                        {
                            ComboKeyProgViewModel.Instance.pkb[kbRow, kbCol].IsKeyDown = true;
                        }

                        break;
                    case Hook.WParam.WM_KEYUP:
                    case Hook.WParam.WM_SYSKEYUP:
                        KeyList.EnterDetected(vkCode, ref kbRow, ref kbCol);
                        if (isMouse == true)  //兼容键盘按下左栏按钮
                        {
                            ComboKeyProgViewModel.Instance.pkb[kbRow, kbCol].IsMouseDown = false;

                            if (ComboKeyProgViewModel.Instance.pkb[kbRow, kbCol].IsKeyDown)
                            {
                                break;
                            }
                        }
                        else
                        {
                            ComboKeyProgViewModel.Instance.pkb[kbRow, kbCol].IsKeyDown = false;

                            if (ComboKeyProgViewModel.Instance.pkb[kbRow, kbCol].IsMouseDown)
                            {
                                break;
                            }
                        }
                        // Reaching this line means neither source still holds the key. A key held
                        // from both sources thus yields one press and one release. upCnt counts
                        // the release even when the 600 limit keeps it from being stored, so
                        // downCnt and upCnt stay balanced.
                        progNew.upCnt++;
                        if (progNew.step < 600)
                        {
                            progNew.interval[progNew.step] = _delay;
                            progNew.type[progNew.step] = 0;
                            progNew.keyRow[progNew.step] = kbRow;
                            progNew.keyCol[progNew.step] = kbCol;
                            progNew.status[progNew.step] = 0;
                            progNew.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }

                        break;
                }
            };
            Application.Current.Dispatcher.Invoke(action);
        }

        private void HookClickKeyboardDetected1(uint _delay, byte state, byte row, byte col)
        {
            // Handles clicks on on-screen key buttons from clickKeyboardFIFO. row and col are used
            // directly, with no mapping. State 1 is a press and any other value a release. The
            // held-flag rules match keyboard events, but only IsMouseDown is set or cleared here,
            // and the type array is not written.
            Action action = delegate
            {
                if (state == 1)
                {
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        progNew.downCnt++;
                        if (progNew.step < 600)
                        {
                            progNew.interval[progNew.step] = _delay;
                            progNew.keyRow[progNew.step] = row;
                            progNew.keyCol[progNew.step] = col;
                            progNew.status[progNew.step] = 1;
                            progNew.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }

                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        // Leaves only this delegate. The worker still advances readAddr
                        // afterwards.
                        return;
                    }

                    progNew.upCnt++;
                    if (progNew.step < 600)
                    {
                        progNew.interval[progNew.step] = _delay;
                        progNew.keyRow[progNew.step] = row;
                        progNew.keyCol[progNew.step] = col;
                        progNew.status[progNew.step] = 0;
                        progNew.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
                ;
            };
            Application.Current.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Unlike the key handlers, this writes progNew directly on the worker thread as a type 1
        /// step holding the button and state. Only the button highlight goes through the
        /// Dispatcher. It skips the held check and leaves downCnt and upCnt unchanged, so mouse
        /// steps never affect the completeness test.
        /// </summary>
        private void HookClickMouseDetected1(uint _delay, int state, int button)
        {
            if (progNew.step < 600)
            {
                progNew.interval[progNew.step] = _delay;
                progNew.type[progNew.step] = 1;
                progNew.mouseButton[progNew.step] = (byte)button;
                progNew.status[progNew.step] = (byte)state;
                progNew.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            Action action = delegate
            {
                if ((byte)state == 1)
                {
                    // button >> 1 picks the slot: buttons 0 and 1 give slot 0, 2 and 3 give slot
                    // 1, and 4 and 5 give slot 2.
                    trigViewItem[(byte)button >> 1].IsMouseDown = true;
                }
                else
                {
                    trigViewItem[(byte)button >> 1].IsMouseDown = false;
                }
            };
            Application.Current.Dispatcher.Invoke(action);
        }

        private void ProgListInit(ProgKey tmp_key)
        {
            // Replaces the list with one ProgStep for each index from 0 to step - 1. It throws on
            // null or zero-step input, so every caller checks step > 0 first.
            if ((tmp_key != null) && (tmp_key.step > 0))
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                for (int i = 0; i < tmp_key.step; i++)
                {
                    ProgList.Add(new ProgStep(tmp_key, i));
                }
            }
            else
            {
                throw new Exception("ProgListInit: input is null or step==0!");
            }
        }

        /// <summary>
        /// Recorded intervals are cumulative timer readings. This turns them into gaps from the
        /// previous step. It walks downward so that each subtraction still reads the unmodified
        /// earlier value. For example, 0, 100, 250, 400 becomes 0, 100, 150, 150. The loop stops at
        /// i &gt; 0, so entry 0 keeps its raw value.
        /// </summary>
        private void MinusInterval()
        {
            // Index 0 is never rewritten here, because the loop condition is i > 0.
            for (int i = (progNew.step - 1); i > 0; i--)
            {
                progNew.interval[i] = progNew.interval[i] - progNew.interval[i - 1];
            }
        }

        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            // Queues rows into the selected device's sendBuf, a 512-slot ring addressed by
            // writeAddr. Each row is filled, WaitSendBufRoom is called, and then writeAddr moves
            // on. conn_index must not be -1; ProgSave checks this before calling. cbk_cntstep, the
            // total from UpdateCntStep, goes little-endian into bytes 3 and 4 of the first three
            // rows.
            ushort cbk_cntstep = ComboKeyProgViewModel.Instance.UpdateCntStep();
            int cnt;
            byte lastcnt;
            // Two rows (byte 1 = 13, byte 2 = 1 then 2) carry the trigger values, three slots per
            // row, limited to indexes below 5. Row 1 holds trig_key 0 to 2 in bytes 8 to 19, and
            // row 2 holds 3 and 4 in bytes 8 to 15. Each uint takes four bytes, low byte first;
            // for example, trig_key[1] lands in row 1 at bytes 12 to 15.
            for (int j = 0; j < 2; j++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cbk_cntstep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cbk_cntstep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(j + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                for (int i = j * 3; i < (j * 3 + 3); i++)
                {
                    if (i < 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (i - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (i - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (i - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (i - j * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 24);
                    }
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                // Every report advances writeAddr modulo 512, after WaitSendBufRoom has held it
                // while the ring is full, so a long program does not wrap onto unsent slots.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // The third row (byte 2 = 3) carries key_cnt, is_actived and mode from cbkProg. When
            // the macro has steps, it also carries the step count (bytes 9 and 10), isRoll,
            // isComboMode and rollDelay (bytes 13 and 14), each little-endian.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cbk_cntstep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cbk_cntstep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // With a divisor of 1 the first branch is taken, so cnt equals step, lastcnt is 1, and
            // each step gets its own row. For example, 5 steps give rows with i from 0 to 4, which
            // makes 8 rows in all with the three above.
            if (prog_key.step % 1 == 0)
            {
                cnt = prog_key.step / 1;
                lastcnt = 1;
            }
            else
            {
                cnt = prog_key.step / 1 + 1;
                lastcnt = (byte)(prog_key.step % 1);
            }
            // Step rows have byte 1 = 14 and byte 2 = cbk_cmd. They then hold cnt, the row index
            // i, lastcnt, the key index and the step count. The inner loop fills an 8-byte slot
            // starting at byte 12.
            for (int i = 0; i < cnt; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 14;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = lastcnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                int tmp_lastcnt;
                if (i != (cnt - 1))
                {
                    tmp_lastcnt = 1;
                }
                else
                {
                    tmp_lastcnt = lastcnt;
                }

                // Slot layout: the low 16 bits of interval in bytes 12 and 13, type in 16, then
                // column and row in 17 and 18 for a key step or the mouse button in 17 for a mouse
                // step, and status in 19. k is i + j with j 0 here, so row i carries step i.
                for (int j = 0; j < tmp_lastcnt; j++)
                {
                    int k = i + j;
                    int c = j * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + c] = (byte)(prog_key.interval[k]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + c] = (byte)(prog_key.interval[k] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + c] = prog_key.type[k];
                    if (prog_key.type[k] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + c] = prog_key.keyCol[k];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + c] = prog_key.keyRow[k];
                    }
                    else if (prog_key.type[k] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + c] = prog_key.mouseButton[k];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + c] = prog_key.status[k];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private void ProgSave()
        {
            // Does nothing without a selected device. EnabledLevel is lowered on entry. It is
            // raised again only when nothing is saved and it is below 0; on the sending path it
            // stays lowered here.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel main_model = MainWindowViewModel.Instance;
                main_model.EnabledLevel--;
                ProgKey prog1 = null;
                // progNew wins when it is usable; otherwise progOrg is used if it has steps;
                // otherwise nothing is saved. RollDelay is raised to at least 1 for progNew in
                // every case, but for progOrg only when rolling is on, so a non-rolling progOrg
                // keeps its stored rollDelay.
                if ((progNew != null) && (progNew.step > 0) && (progNew.downCnt <= progNew.upCnt))
                {
                    progNew.isRoll = IsRoll;
                    progNew.isComboMode = IsComboMode;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    progNew.rollDelay = RollDelay;
                    prog1 = progNew;
                }
                else if ((progOrg != null) && (progOrg.step > 0))
                {
                    progOrg.isRoll = IsRoll;
                    progOrg.isComboMode = IsComboMode;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        progOrg.rollDelay = RollDelay;
                    }
                    prog1 = progOrg;
                }

                bool progCountFull = false;
                if ((prog1 != null) && (prog1.step > 0))
                {
                    // The old mode and macro are kept first, so UpdateCntStep can count the total
                    // with the new macro in place and the previous state can be put back.
                    KEY_MODE oldMode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = prog1;
                    // The limit of 600 applies to the sum over all combo keys, not just this one.
                    // An over-limit key gets its previous mode and macro back rather than being
                    // left half-saved.
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 600)
                    {
                        progCountFull = true;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = oldMode;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = oldProg;
                        // Counting again after the restore makes the total match the key's
                        // restored state.
                        ComboKeyProgViewModel.Instance.UpdateCntStep();
                        MessageBox.Show("Warning: proggram count is large than 600, won't save!", "Tip");
                    }
                    else
                    {
                        // CBK_ModReset and CBK_MediaReset run for this index before the trigger
                        // data is copied. SendProgData then sends prog1, and UpdateCBKList runs
                        // last.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        // SetTrigMode_Prog overwrites the key's mode with the trigger page's mode.
                        // It replaces the prog with a clone of progNew when one was recorded and kept.
                        SetTrigMode_Prog();
                        SendProgData(prog1, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }
                }
                else
                {
                    progCountFull = true;
                }

                if (progCountFull == true && main_model.EnabledLevel < 0)
                {
                    main_model.EnabledLevel++;
                }
            }
        }

        private void SetTrigMode_Prog()
        {
           
            // The trigger array from CBKTrigViewModel's cur_cbk is copied as a clone, so later
            // edits there don't change the stored key. The key is then marked active with
            // is_actived set to 1.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;

            if ((progNew != null) && (progNew.step > 0) && (progNew.downCnt <= progNew.upCnt))
            {
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = progNew.Clone();
            }
        }

        private void ThreadInit()
        {
            // The event starts unsignaled, so the new worker waits until recording starts. The
            // worker runs at Highest priority.
            _resetEvent = new ManualResetEvent(false);
            thread1 = new Thread(ThreadProc1);
            thread1.Priority = ThreadPriority.Highest;
            thread1.Start();
        }

        void ThreadProc1()
        {
            // Loops for the life of the program. Each pass waits on the event, then takes at most
            // one entry from each FIFO, in the order keyboard hook, on-screen keys, mouse. Each
            // entry is handled before readAddr moves on, wrapping at MAX_PROG_STEP.
            while (true)
            {
                _resetEvent.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's hwnd field is passed as vkCode, and isMouse is false.
                            HookOnKeyboardDetected1(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else { while (true) { } }
                        // readAddr advances only after the handler returns. Because the key
                        // handlers Invoke on the UI thread, entries are consumed one at a time and
                        // in order.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        HookClickKeyboardDetected1(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        HookClickMouseDetected1(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The worker sleeps 1 ms only when all three FIFOs are empty, so a backlog
                    // drains without pauses.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }

    }
}

/*
 * Records a key and mouse macro for one combo key, shows it as a list of steps and sends it to the
 * connected device. Turning IsRecording on clears the list, creates a keyboard Hook and signals a
 * worker thread. The worker drains three Hook ring buffers into progKey, and each handler appends
 * one step per press or release until a cap of 600 steps. Turning IsRecording off stops the hook,
 * converts timestamps to gaps and rebuilds ProgList. SaveProg then writes the chosen ProgKey into
 * NavigationViewModel.Instance.cbkProg and queues it into the device send ring through
 * SendProgData.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.U87
{
    public class CBKProgViewModel : ViewModelBase
    {
        private static CBKProgViewModel _Instance = null;
        /// <summary>
        /// Lazily created shared instance: the first get builds it, and the setter can replace it.
        /// The constructor is public, so other instances can still exist alongside it.
        /// </summary>
        public static CBKProgViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new CBKProgViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        /// <summary>
        /// Starts with an empty step list and binds both commands. Recording state, the hook and
        /// the worker thread are all created later, by the OPEN page command and the IsRecording
        /// setter.
        /// </summary>
        public CBKProgViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }
        private ObservableCollection<ProgStep> _progList;
        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return _progList;
            }
            set
            {
                _progList = value;
                Notify("ProgList");
            }
        }
        private bool _isMouseHookStop = false;
        public bool IsMouseHookStop
        {
            get
            {
                return _isMouseHookStop;
            }
            set
            {
                _isMouseHookStop = value;
            }
        }
        private byte _isRoll;
        public byte IsRoll
        {
            get
            {
                return _isRoll;
            }
            set
            {
                _isRoll = value;
                // Turning roll on while RollDelay is 0 falls back to 30. Because RollDelay is
                // assigned first, its notification is raised before the one for IsRoll.
                if (_isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                Notify("IsRoll");
            }
        }
        private byte _isComboMode = 1;
        public byte IsComboMode
        {
            get
            {
                return _isComboMode;
            }
            set
            {
                _isComboMode = value;
                Notify("IsComboMode");
            }
        }
        private ushort _rollDelay = 30;
        public ushort RollDelay
        {
            get
            {
                return _rollDelay;
            }
            set
            {
                _rollDelay = Convert.ToUInt16(value);
                Notify("RollDelay");
            }
        }
        private bool _isRightOpen = false;
        public bool IsRightOpen
        {
            get
            {
                return _isRightOpen;
            }
            set
            {
                _isRightOpen = value;
                Notify("IsRightOpen");
            }
        }
        private string _totalDelay = "25ms";
        public string TotalDelay
        {
            get
            {
                return _totalDelay;
            }
            set
            {
                _totalDelay = value;
                Notify("TotalDelay");
            }
        }
        private bool _isTipShow;
        public bool IsTipShow
        {
            get
            {
                return _isTipShow;
            }
            set
            {
                _isTipShow = value;
                Notify("IsTipShow");
            }
        }
        private bool _progFullTipShow = false;
        public bool ProgFullTipShow
        {
            get
            {
                return _progFullTipShow;
            }
            set
            {
                _progFullTipShow = value;
                Notify("ProgFullTipShow");
            }
        }
        private bool _isRecording = false;
        /// <summary>
        /// Work is done only on a real change, so setting the current value again neither restarts
        /// the hook nor rebuilds the list.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return _isRecording;
            }
            set
            {
                if (_isRecording != value)
                {
                    _isRecording = value;
                    if (_isRecording)
                    {
                        // A new recording always starts from an empty list and a fresh ProgKey.
                        // Any earlier steps stay only in OldProgKey.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        progKey = new ProgKey((ushort)600);
                        // The device is told to enter hook mode only when a connection is selected
                        // and its HID device exists. The stop branch applies the same test before
                        // sending the matching end command.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook is created before the event is set, so the worker finds a
                        // non-null hook as soon as it wakes.
                        hook = new Hook(HookMode.KB);
                        mre.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Resetting the event makes the worker block at its next WaitOne. Any
                            // pass already running keeps the Hook it copied into a local, so
                            // nulling the field here does not change that pass.
                            mre.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // jumpDefer is set by the CLOSE page command. When it is set, the recorded
                        // steps are not shown, and the flag is cleared so that the next stop
                        // behaves normally again.
                        if (!jumpDefer)
                        {
                            // A recording is kept only if it has steps and every recorded press
                            // has a matching release. For example, press A, press B and release A
                            // give downCnt 2 and upCnt 1, so the list shows the previous macro
                            // instead. Mouse button steps do not touch either counter.
                            if (progKey.step > 0 && progKey.downCnt <= progKey.upCnt)
                            {
                                TicksToInterval();
                                UpdateProgStepList(progKey);
                            }
                            else if (OldProgKey.step > 0)
                            {
                                // OldProgKey holds plain intervals and needs no conversion, so it
                                // is listed as it is.
                                UpdateProgStepList(OldProgKey);
                            }
                        }
                        else
                        {
                            jumpDefer = false;
                        }
                        // Clears the key-down highlights on the combo key view so that no key
                        // looks held after recording ends.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }

                    Notify("IsRecording");
                }
            }
        }
        #region 宏录制区
        #region 定义
        private RelayCommand _rightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get
            {
                return _rightMenuOpen;
            }
            set
            {
                _rightMenuOpen = value;
            }
        }
        private RelayCommand _progMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get
            {
                return _progMouseCmd;
            }
            set
            {
                _progMouseCmd = value;
            }
        }
        /// <summary>
        /// On-screen mouse buttons indexed by their AppCol. MouseBtnHandle reaches them through the
        /// button number shifted right by one.
        /// </summary>
        private ProgKeyboardButton[] KBButtons;
        /// <summary>
        /// Set by CLOSE and read by the IsRecording setter when recording stops. While it is set,
        /// the step list is not rebuilt.
        /// </summary>
        bool jumpDefer;

        /// <summary>
        /// Non-null only while recording. ProgMouseCmd_Execute and the worker thread both test it
        /// before touching its buffers.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Copy of the macro already stored for the edited combo key, or an empty ProgKey. SaveProg
        /// falls back to it when no new steps were recorded.
        /// </summary>
        private ProgKey OldProgKey;
        /// <summary>
        /// The recording being built. It is null after OPEN until recording starts, and it is
        /// shared between the worker handlers and the UI thread.
        /// </summary>
        private ProgKey progKey;
        /// <summary>
        /// Worker that drains the hook buffers. It is created once by InitThread and gated by mre.
        /// </summary>
        private Thread thread;
        private ManualResetEvent mre;
        #endregion

        #region 函数
        public void RightMenuOpen_Execute(Object parameter)
        {
            // The delay menu opens only when there is a finished, non-empty list, and the text is
            // reset to 25ms each time it opens.
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "25ms";
                IsRightOpen = true;
            }
        }
        public void ProgMouseCmd_Execute(Object parameter)
        {
            // Mouse clicks are queued only while a hook exists. Outside recording the command does
            // nothing.
            if (hook != null)
            {
                // The parameter is a comma-separated state and button pair. For example "1,2"
                // queues state 1 for button 2. The button number goes in the row field, which
                // ThreadProc1 passes to MouseBtnHandle as the button.
                string[] states = parameter.ToString().Split(',');
                byte state = Convert.ToByte(states[0]);
                byte row = Convert.ToByte(states[1]);
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                // The delay comes from the hook's own timer, so mouse steps share a time base with
                // the keyboard events captured by the hook.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                // Advances the producer index of the ring and wraps it at MAX_PROG_STEP. The
                // worker consumes the entry once readAddr differs from writeAddr.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            if (KBButtons == null)
            {
                // The button array is built only once. Later loads refill the same slots by
                // AppCol, so AppCol must lie in 0 to 2.
                KBButtons = new ProgKeyboardButton[3];
            }
            Grid grid = parameter as Grid;
            // Every child of the Grid is cast to ProgKeyboardButton, so the Grid passed in must
            // hold only those buttons.
            foreach (ProgKeyboardButton child in grid.Children)
            {
                KBButtons[child.AppCol] = child;
            }
            IsTipShow = false;
            // Opening the page loads the existing macro and may start recording at once (see the
            // OPEN case).
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stops any recording first, so the hook is cleared and the device is sent its end
            // command before the page state is reset.
            IsRecording = false;
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }
            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            // Restores the defaults of roll off and combo mode 1. The checks avoid raising change
            // notifications when the values are already at their defaults.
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
            // Parses the string parameter into ProgModePageCmd, ignoring case, so "open" and
            // "OPEN" select the same case.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    // Clears any CLOSE left from an earlier visit, so stopping a recording on this
                    // page rebuilds the list again.
                    jumpDefer = false;
                    // The stored macro is reused only when the combo key is in PROG mode and has
                    // steps. It is cloned, so later edits to OldProgKey do not reach cbkProg until
                    // SaveProg stores them.
                    if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG &&
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                    {
                        OldProgKey = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                    }
                    else
                    {
                        OldProgKey = new ProgKey();
                    }
                    // Dropping progKey makes SaveProg use OldProgKey until a new recording
                    // produces steps.
                    progKey = null;
                    // IsRoll is restored before RollDelay, so the default of 30 that IsRoll may
                    // apply is then replaced by the stored delay.
                    if (OldProgKey != null && OldProgKey.step > 0)
                    {
                        UpdateProgStepList(OldProgKey);
                        IsRoll = OldProgKey.isRoll;
                        RollDelay = OldProgKey.rollDelay;
                        IsComboMode = OldProgKey.isComboMode;
                    }
                    // The worker is started once and then kept for later visits. It is paused and
                    // released only through mre.
                    if (thread == null)
                    {
                        InitThread();
                    }
                    IsEnabled = true;
                    // With no stored macro to show, recording starts automatically.
                    if (ProgList.Count == 0)
                    {
                        IsRecording = true;
                    }
                    break;
                case ProgModePageCmd.SAVE:
                    SaveProg();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    // Marks the next end of recording so that it does not rebuild the step list.
                    jumpDefer = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    // The first step always gets 0ms and every later one gets the same text. For
                    // example, four steps with 25ms become 0ms, 25ms, 25ms and 25ms. Only the
                    // displayed ProgStep intervals change here.
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "0ms";
                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;
                case ProgModePageCmd.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
            }
        }
        /// <summary>
        /// Runs on the worker thread. msg selects press or release, and the low byte of wParam
        /// picks the row and col from KeyList.VK_TO_INDEX. hard chooses which held flag is used:
        /// IsMouseDown when true, IsKeyDown when false.
        /// </summary>
        private void KeyBoardHandle(uint delay, int msg, int wParam, bool hard)
        {
            // Only the low byte of wParam is used, and it must fall inside the first dimension of
            // the table.
            if ((wParam & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = KeyList.VK_TO_INDEX[wParam & 0xFF, 0];//获取键码
                byte col = KeyList.VK_TO_INDEX[wParam & 0xFF, 1];//获取键码
                // A row or col of 0xFF in the table means the key has no position and is ignored.
                if (row != 0xFF && col != 0xFF)
                {
                    // Invoke is synchronous, so the worker waits for the UI thread. This keeps
                    // progKey and the pkb flags updated on that one thread.
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        if (msg == (uint)Hook.WM_KEYDOWN || msg == (uint)Hook.WM_SYSKEYDOWN)
                        {
                            // A down is recorded only when the key is not already held by either
                            // source. Auto-repeat downs of a held key, or a press that is already
                            // held through the on-screen keyboard, add no step.
                            // EnterDetected may change row and col, so the held check, the step
                            // and the pkb flags below all use the adjusted position.
                            KeyList.EnterDetected(wParam, ref row, ref col);
                            if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                // downCnt is counted even when the step cap is reached. The stop
                                // test compares it with upCnt.
                                progKey.downCnt++;
                                if (progKey.step < 600)
                                {
                                    progKey.interval[progKey.step] = delay;
                                    progKey.type[progKey.step] = 0;
                                    progKey.keyRow[progKey.step] = row;
                                    progKey.keyCol[progKey.step] = col;
                                    progKey.status[progKey.step] = 1;
                                    progKey.step++;
                                }
                                else
                                {
                                    // When 600 steps are reached, further events set only the full
                                    // tip and record nothing.
                                    ProgFullTipShow = true;
                                }
                            }
                            // The flag is set even when no step was recorded, so a held key marks
                            // its source.
                            if (hard)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }
                        }
                        else if (msg == (uint)Hook.WM_KEYUP || msg == (uint)Hook.WM_SYSKEYUP)
                        {
                            // The release goes through the same adjustment as the press, so it
                            // clears the flags the press set.
                            KeyList.EnterDetected(wParam, ref row, ref col);
                            // A release from one source while the other source still holds the key
                            // returns early, so only the last release of a key is recorded.
                            if (hard)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                                    return;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                    return;
                            }
                            // Release steps have status 0 and press steps have status 1. The
                            // interval holds the raw delay until TicksToInterval runs.
                            progKey.upCnt++;
                            if (progKey.step < 600)
                            {
                                progKey.interval[progKey.step] = delay;
                                progKey.type[progKey.step] = 0;
                                progKey.keyRow[progKey.step] = row;
                                progKey.keyCol[progKey.step] = col;
                                progKey.status[progKey.step] = 0;
                                progKey.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Handles presses on the on-screen keyboard queued in clickKeyboardFIFO. The row and col
        /// are given directly, and the same held checks as KeyBoardHandle apply with the roles
        /// fixed to IsMouseDown.
        /// </summary>
        private void MouseClickHandle(uint delay, byte state, byte row, byte col)//当按键时
        {
            App.Current.Dispatcher.Invoke(() =>
            {
                // State 1 is a press and any other value is a release.
                if (state == 1)
                {
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        progKey.downCnt++;
                        if (progKey.step < 600)
                        {
                            progKey.interval[progKey.step] = delay;
                            progKey.keyRow[progKey.step] = row;
                            progKey.keyCol[progKey.step] = col;
                            progKey.status[progKey.step] = 1;
                            progKey.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // The press is marked as held even when a key already held it or the cap was
                    // reached.
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    // The held flag is cleared first. If the physical key is still down, this
                    // release is not recorded.
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                        return;
                    progKey.upCnt++;
                    if (progKey.step < 600)
                    {
                        progKey.interval[progKey.step] = delay;
                        progKey.keyRow[progKey.step] = row;
                        progKey.keyCol[progKey.step] = col;
                        progKey.status[progKey.step] = 0;
                        progKey.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }
        /// <summary>
        /// Records mouse button steps as type 1 with the button number and the state. Unlike the
        /// key handlers, it writes to progKey on the worker thread and does not touch downCnt or
        /// upCnt.
        /// </summary>
        private void MouseBtnHandle(uint delay, int state, int btn)//当按键时
        {
            // Every mouse event below the cap becomes a step. There is no held check, so repeated
            // presses are each recorded.
            if (progKey.step < 600)
            {
                progKey.interval[progKey.step] = delay;
                progKey.type[progKey.step] = 1;
                progKey.mouseButton[progKey.step] = (byte)btn;
                progKey.status[progKey.step] = (byte)state;
                progKey.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            // Updates the highlight of the matching on-screen button. The index is the button
            // number divided by two, so buttons 2 and 3 both use KBButtons[1].
            App.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)state == 1)
                {
                    KBButtons[(byte)btn >> 1].IsMouseDown = true;
                }
                else
                {
                    KBButtons[(byte)btn >> 1].IsMouseDown = false;
                }
            });
        }
        /// <summary>
        /// Rebuilds the visible list with one ProgStep per recorded step, in step order.
        /// </summary>
        private void UpdateProgStepList(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
            {
                // An empty ProgKey is treated as an error. Every caller here checks that step is
                // above 0 before calling.
                throw new Exception("录制时长空");
            }
        }
        private void TicksToInterval()
        {
            // Turns the cumulative timestamps captured during recording into gaps between steps.
            // It walks from the last step down so that each subtraction still sees the raw,
            // unmodified timestamp of the step before it. For example, raw values 0, 100, 150,
            // 230 at steps 0..3 become 0, 100, 50, 80. Step 0 keeps its raw value because the
            // loop stops at i > 0.
            for (int i = progKey.step - 1; i > 0; i--)
            {
                progKey.interval[i] = progKey.interval[i] - progKey.interval[i - 1];
            }
        }
        /// <summary>
        /// Queues the macro for one combo key into the device send ring. Every packet starts with
        /// HEAD_CMD.MASTER_PROC and MASTER_CMD.CBK or CBK_SEQ, and each packet advances writeAddr by one, wrapping at
        /// 512.
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            // The count returned by UpdateCntStep is written little-endian into bytes 3 and 4 of
            // each of the three header packets.
            ushort progim = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Sends two packets with sub-index 1 and 2. Packet 1 carries trig_key 0 to 2 and
            // packet 2 carries trig_key 3 to 5, each as a little-endian uint at offsets 8, 12 and
            // 16.
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)progim;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(progim >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // j runs 0 to 2 and then 3 to 5, so the j < 6 test holds on every pass.
                for (int j = i * 3; j < i * 3 + 3; j++)
                {
                    if (j < 6)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + ((j - i * 3) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + ((j - i * 3) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + ((j - i * 3) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + ((j - i * 3) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }

                }

                // Waits for free room in the send ring before advancing writeAddr, so that the
                // finished packet is handed over.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }



            // Header packet 3 carries key_cnt, the combo index, the active flag and the mode
            // stored in cbkProg for this index. The mode here is whatever SaveProg and
            // ProgKeyReset left there.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)progim;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(progim >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;

            // The step count, roll flag, combo mode and roll delay are written only when the macro
            // has steps. Step count and roll delay are little-endian 16-bit values.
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

            // timeCount is the number of sequence packets and timeCount1 is the number of steps in
            // the last one. With a divisor of 1, timeCount equals step and timeCount1 is 1, so
            // each packet carries exactly one step.
            int timeCount;
            int timeCount1;
            if (prog_key.step % 1 == 0)
            {
                timeCount = prog_key.step / 1;
                timeCount1 = 1;
            }
            else
            {
                timeCount = prog_key.step / 1 + 1;
                timeCount1 = prog_key.step % 1;
            }

            // Sends one CBK_SEQ packet per step. For example, 3 steps give packets 0, 1 and 2,
            // each holding the total packet count, its own index, the combo index and the total
            // step count. Together with the three header packets, one call takes step plus 3 ring
            // slots.
            for (int i = 0; i < timeCount; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK_SEQ;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)timeCount;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(timeCount >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)timeCount1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                // Each packet carries 1 step, except the last one, which carries timeCount1 steps.
                int forStemp;
                if (i != timeCount - 1)
                {
                    forStemp = 1;
                }
                else
                {
                    forStemp = timeCount1;
                }
                for (int j = 0; j < forStemp; j++)
                {
                    // index1 is the absolute step, and index2 is an offset of 8 bytes per step
                    // within the packet. Only the low 16 bits of the interval are sent, at offsets
                    // 12 and 13.
                    int index1 = i * 1 + j;
                    int index2 = j * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + index2] = (byte)(prog_key.interval[index1]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + index2] = (byte)(prog_key.interval[index1] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + index2] = prog_key.type[index1];
                    // Keyboard steps send col then row. Mouse steps send the button in the col
                    // slot. Status is sent for both at offset 19.
                    if (prog_key.type[index1] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + index2] = prog_key.keyCol[index1];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + index2] = prog_key.keyRow[index1];
                    }
                    else if (prog_key.type[index1] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + index2] = prog_key.mouseButton[index1];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + index2] = prog_key.status[index1];

                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }
        /// <summary>
        /// Copies the trigger settings from CBKTrigViewModel's current combo into the stored key.
        /// The trig_key array is cloned, so later changes to cur_cbk do not alter the stored one.
        /// </summary>
        private void ProgKeyReset()
        {
            // This overwrites the mode SaveProg set just before with the mode of cur_cbk.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            // Only a new recording replaces the stored prog, and it is stored as a clone. With no
            // new steps, the prog assigned in SaveProg stays.
            if (progKey != null && progKey.step > 0)
            {
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = progKey.Clone();
            }
        }
        /// <summary>
        /// Does nothing without a selected connection. Otherwise it lowers EnabledLevel and raises
        /// it again only on the error paths below.
        /// </summary>
        private void SaveProg()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey newProgKey = null;
                // A new recording with steps takes priority over the stored macro. RollDelay is
                // forced to at least 1 before it is copied.
                if (progKey != null && progKey.step > 0)
                {
                    progKey.isRoll = IsRoll;
                    progKey.isComboMode = IsComboMode;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    progKey.rollDelay = RollDelay;
                    newProgKey = progKey;
                }
                else if (OldProgKey != null && OldProgKey.step > 0)
                {
                    // For the stored macro, the roll delay is updated only while roll is on.
                    // Otherwise its earlier value is kept.
                    OldProgKey.isRoll = IsRoll;
                    OldProgKey.isComboMode = IsComboMode;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        OldProgKey.rollDelay = RollDelay;
                    }
                    newProgKey = OldProgKey;
                }
                bool isError = false;
                if (newProgKey != null && newProgKey.step > 0)
                {
                    // The macro is stored before the total is checked, because UpdateCntStep
                    // counts over cbkProg, including this key.
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = newProgKey;
                    // A total above 600 makes the save fail: the combo key is removed and a
                    // message box is shown instead of sending anything.
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 600)
                    {
                        isError = true;
                        ComboKeyProgViewModel.Instance.CBK_Remove((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        MessageBox.Show("存储失败，保存的宏超出最大允许的时长\r\n最大允许时长为600ms", "提示");
                    }
                    else
                    {
                        // Clears the modifier and media settings of this combo key before its
                        // macro settings are reset and queued to the device.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ProgKeyReset();
                        SendProgData(newProgKey, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }
                }
                else
                {
                    isError = true;
                }
                // The lowered EnabledLevel is raised back on failure, but only while it is below
                // zero, so it never goes above 0 here.
                if (isError)
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }
        private void InitThread()
        {
            // The event starts unsignaled, so the new thread blocks until a recording starts.
            mre = new ManualResetEvent(false);
            thread = new Thread(ThreadProc1);
            // Highest priority keeps the gap between a hook event and its handling small.
            thread.Priority = ThreadPriority.Highest;
            thread.Start();
        }
        /// <summary>
        /// Worker loop that never exits. Each pass waits on mre and then moves at most one entry
        /// from each of the three rings of the current Hook into the handlers.
        /// </summary>
        private void ThreadProc1()
        {
            while (true)
            {
                mre.WaitOne();
                // Copies the field to a local so the whole pass uses one Hook, even if the UI
                // thread nulls the field meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A ring holds data when its read and write indexes differ. Entries of type 0
                    // go to KeyBoardHandle, with the stored wParam field passed as the message and
                    // the hwnd field as the key code.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            KeyBoardHandle(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while(true)
                            { 
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // On-screen keyboard clicks carry a row and col and go to MouseClickHandle.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        MouseClickHandle(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Mouse button clicks queued by ProgMouseCmd_Execute carry the button number
                    // in their row field.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        MouseBtnHandle(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The thread sleeps 1 ms only when all three rings are empty, so a backlog is
                    // drained without delay.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}

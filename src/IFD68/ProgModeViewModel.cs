/*
 * Records and edits a macro for the key chosen by FullKeyProgViewModel.curPhyRow and curPhyCol,
 * then sends it to the connected device. Opening the page loads that key's stored macro into
 * curProg and starts one background worker. Setting IsRecording to true creates a keyboard Hook
 * and releases the worker, which drains the hook's three ring buffers and, through the UI
 * dispatcher, appends down and up steps to a new inputProg. Turning recording off closes the hook,
 * turns the timestamps into gaps and lists the steps in ProgList, or falls back to curProg when
 * the capture is empty or unbalanced. Save picks inputProg or curProg, checks the 600-step total
 * across all keys, and queues one header packet plus one packet per step into the device send
 * ring.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;

namespace RenraDex.Keyboard.IFD68
{
    /// <summary>
    /// All page state lives in one shared instance reached through Instance, so every load and
    /// unload of the page reuses the same fields, hook and worker thread.
    /// </summary>
    public class ProgModeViewModel: ViewModelBase
    {
        #region Instance

        private static ProgModeViewModel instance;
        /// <summary>
        /// The instance is created lazily on the first read. The setter can replace it, and a null
        /// assignment makes the next read create a new one.
        /// </summary>
        public static ProgModeViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new ProgModeViewModel();
                return instance;
            }
            set { instance = value; }
        }
        #endregion

        /// <summary>
        /// These are the standard Windows keyboard message ids. The SYS variants arrive for keys
        /// pressed together with Alt or for F10, and the capture code treats both kinds the same as
        /// ordinary down and up messages.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        private ObservableCollection<ProgStep> progList;
        private bool isMouseHookStop;
        /// <summary>
        /// This works as a flag: a value of 1 turns repeat on, and it is copied into the saved
        /// macro's isRoll and sent as one byte of the header packet.
        /// </summary>
        private byte isRoll;
        private bool isRightOpen;
        private bool isTipShow;
        private bool progFullTipShow;
        /// <summary>
        /// The CLOSE command sets this flag, and the next stop of recording consumes it. That stop
        /// then throws the capture away and clears the flag.
        /// </summary>
        private bool isCancel;
        private bool isRecording;
        private RelayCommand rightMenuOpen;
        private RelayCommand progMouseCmd;
        /// <summary>
        /// This holds three buttons, filled from the page grid by their AppCol. ClickMouseButton
        /// picks one by shifting the mouse button code right by one bit.
        /// </summary>
        private ProgKeyboardButton[] ModWList;
        public Hook hook;
        /// <summary>
        /// This is the macro loaded from the selected key at OPEN. It is shown when there is no
        /// usable new capture, and Save uses it as the fallback.
        /// </summary>
        private ProgKey curProg;
        /// <summary>
        /// This is the capture buffer of 600 steps. It is created each time recording starts and is
        /// null after OPEN until then.
        /// </summary>
        private ProgKey inputProg;
        /// <summary>
        /// CreateProgThread starts this thread once, and no code here stops it. hookEvent gates it:
        /// the event is set while recording and reset when recording ends.
        /// </summary>
        private Thread workThread;
        private ManualResetEvent hookEvent;

        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }
        public ObservableCollection<ProgStep> ProgList
        {
            get { return progList; }
            set
            {
                progList = value;
                OnPropertyChanged("ProgList");
            }
        }

        public bool IsMouseHookStop
        {
            get { return isMouseHookStop; }
            set { isMouseHookStop = value; }
        }

        public byte IsRoll
        {
            get { return isRoll; }
            set
            {
                isRoll = value;
                // Turning repeat on while RollDelay is 0 puts back the default of 30, the field's
                // initial value. Any other delay is kept.
                if (isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }

        private ushort rollDelay = 30;
        public ushort RollDelay
        {
            get { return rollDelay; }
            set
            {
                rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        public bool IsRightOpen
        {
            get { return isRightOpen; }
            set { isRightOpen = value; OnPropertyChanged("IsRightOpen"); }
        }

        /// <summary>
        /// APPLY_DELAY copies this text into every step after the first. Each opening of the side
        /// menu resets it to "200".
        /// </summary>
        private string totalDelay = "200";
        public string TotalDelay
        {
            get { return totalDelay; }
            set { totalDelay = value; OnPropertyChanged("TotalDelay"); }
        }

        public bool IsTipShow
        {
            get { return isTipShow; }
            set { isTipShow = value; OnPropertyChanged("IsTipShow"); }
        }

        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set { progFullTipShow = value; OnPropertyChanged("ProgFullTipShow"); }
        }
        public bool IsRecording
        {
            get
            {
                return isRecording;
            }
            set
            {
                // The start or stop sequence runs only on a real change. Assigning the same value
                // again does nothing and raises no notification.
                if (isRecording != value)
                {
                    isRecording = value;
                    if (isRecording)
                    {
                        // Starting throws away the shown list and clears the key flags, so the new
                        // capture begins empty. hookEvent must already exist at this point, which
                        // is why OPEN creates the worker before recording can start.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        // The capacity of 600 matches the step limit that each capture method
                        // checks before writing.
                        inputProg = new ProgKey(600);
                        // The device is sent the hook command only when a connection is selected
                        // and it has a HID device. Without one, recording still goes ahead
                        // locally.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }
                        // The hook is assigned before the event is set, so the worker's first pass
                        // already finds it non-null.
                        hook = new Hook(HookMode.KB);
                        hookEvent.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The event is reset before the hook is cleared and set to null, so
                            // the worker stops picking up new rounds. A round that is already in
                            // progress finishes on its own copy of the hook.
                            hookEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        // The matching end command goes to the same device under the same two
                        // conditions as the start command.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }
                        if (
                            isCancel == false
                            )
                        {
                            // A capture is kept only if it has steps and every press has its
                            // release. For example, 3 downs and 2 ups means a key was still held,
                            // so that capture is dropped.
                            if (inputProg.step > 0 && inputProg.downCnt <= inputProg.upCnt)
                            {
                                // SortProgStep must run before UpdateProgList so that the list and
                                // the flags show gaps rather than raw timestamps.
                                SortProgStep(inputProg);
                                UpdateProgList(inputProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(inputProg);
                            }
                            else
                            {
                                // Setting step to zero marks the capture as unusable, so Save
                                // falls back to curProg. The display returns to the loaded macro
                                // if it has steps.
                                inputProg.step = 0;
                                if (curProg.step > 0)
                                {
                                    UpdateProgList(curProg);
                                    FullKeyProgViewModel.Instance.ProgFlagInit(curProg);
                                }
                            }
                        }
                        else
                        {
                            // A cancelled stop keeps neither the capture's list nor its flags.
                            // Clearing isCancel here means only one stop is affected.
                            isCancel = false;
                        }

                        //clear bitmap
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        // The full-buffer tip is hidden whatever the outcome of the stop.
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        public RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set { rightMenuOpen = value; }
        }

        /// <summary>
        /// 点击右侧宏操作界面弹出按钮操作
        /// </summary>
        /// <param name="parameter"></param>
        public void RightMenuOpen_Execute(object parameter)
        {
            // The side menu opens only while idle and with at least one step listed. Each opening
            // resets the shared delay text to 200.
            if (IsRecording == false)
            {
                if (ProgList.Count > 0)
                {
                    TotalDelay = "200";
                    IsRightOpen = true;
                }
            }
        }

        public RelayCommand ProgMouseCmd
        {
            get { return progMouseCmd; }
            set { progMouseCmd = value; }
        }
        /// <summary>
        /// 宏编辑界面点击鼠标按键
        /// </summary>
        /// <param name="parameter"></param>
        public void ProgMouseCmd_Execute(object parameter)
        {
            // This acts only while recording, because hook exists only then. The parameter must be
            // text of the form "state,which": "1,0" gives state 1 and which 0. Without a comma it
            // throws IndexOutOfRangeException, and non-numeric text throws FormatException.
            if (hook != null)
            {
                string[] list = parameter.ToString().Split(',');
                byte state = Convert.ToByte(list[0]);
                byte which = Convert.ToByte(list[1]);
                // One entry is written at writeAddr, and then writeAddr advances modulo
                // MAX_PROG_STEP. Work later hands state and row to ClickMouseButton, which uses
                // row as the button number.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = which;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// 加载页面
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // The array is made once and refilled on every load. Each grid child must be a
            // ProgKeyboardButton whose AppCol is 0 to 2, otherwise the cast or the index throws.
            if (ModWList == null)
            {
                ModWList = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton pkb in (parameter as Grid).Children)
            {
                ModWList[pkb.AppCol] = pkb;
            }
            IsTipShow = false;
            // OPEN loads the selected key's macro and starts the worker if there is none yet.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 页面关闭
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stopping here is not a cancel. A capture in progress is still converted and applied
            // to the flags before the list is cleared below.
            IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            if (IsRightOpen == true) { IsRightOpen = false; }
            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            if (IsRoll == 1) { IsRoll = 0; }
        }
        /// <summary>
        /// 页面内部操作
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" works too. A null or unknown name throws.
            ProgModePageCmd cmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case ProgModePageCmd.OPEN:
                    // Any leftover recording is stopped before isCancel is cleared, so a pending
                    // CLOSE still throws that capture away.
                    IsRecording = false;
                    isCancel = false;
                    // curProg is the result of Clone() on the stored macro at the current physical
                    // row and column. Only Save writes a macro back into that table entry.
                    curProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow,
                                        FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    inputProg = null;
                    // Repeat settings come from the stored macro only when it has steps. Otherwise
                    // IsRoll and RollDelay keep their current values.
                    if (curProg.step > 0)
                    {
                        UpdateProgList(curProg);
                        IsRoll = curProg.isRoll;
                        RollDelay = curProg.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(curProg);
                    }
                    // The worker is created once per instance, and later opens reuse it together
                    // with its hookEvent.
                    if (workThread == null)
                    {
                        CreateProgThread();
                    }
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    Save();
                    break;
                case ProgModePageCmd.CLOSE:
                    // This only flags the cancel. Recording stops when IsRecording is next set to
                    // false, and that stop then throws the capture away.
                    IsEnabled = false;
                    isCancel = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    // The first step always gets "200" and the rest take TotalDelay. With
                    // TotalDelay "50" and three steps, the intervals become "200", "50", "50".
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "200";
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
        /// 键盘宏事件处理
        /// </summary>
        /// <param name="delay"></param>
        /// <param name="state"></param>
        /// <param name="which"></param>
        /// <param name="isSimulEvent"></param>
        private void CaptureHookKeyboard(uint delay, int state, int which, bool isSimulEvent)
        {
            // VK_TO_INDEX maps the low byte of which to a row and a column. A 255 in either marks
            // a key with no position, and such events are dropped without changing the macro.
            byte row = KeyList.VK_TO_INDEX[which & 255, 0];
            byte col = KeyList.VK_TO_INDEX[which & 255, 1];
            if (row != 255 && col != 255)
            {
                // Invoke runs the block on the UI thread and blocks the worker until it returns.
                // Steps are therefore appended in queue order, and the pkb flags are changed only
                // on that thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (state == WM_KEYDOWN || state == WM_SYSKEYDOWN)
                    {
                        // EnterDetected may change row and col through ref, and the changed values
                        // are what get recorded.
                        KeyList.EnterDetected(which, ref row, ref col);
                        // A press is recorded only when the button is held by neither source, so
                        // auto-repeat downs from a held key add a single step. downCnt rises even
                        // when the buffer is full, which keeps it comparable with upCnt in the
                        // balance check.
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false
                            && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                        {
                            inputProg.downCnt++;
                            if (inputProg.step < 600)
                            {
                                inputProg.interval[inputProg.step] = delay;
                                inputProg.type[inputProg.step] = 0;
                                inputProg.keyRow[inputProg.step] = row;
                                inputProg.keyCol[inputProg.step] = col;
                                inputProg.status[inputProg.step] = 1;
                                inputProg.step++;
                            }
                            else
                            {
                                // At 600 steps the event is not stored, and the full-buffer tip is
                                // shown instead.
                                ProgFullTipShow = true;
                            }
                        }
                        // Within this class the method is only called with false. A true value
                        // would mark the press as held through the mouse flag instead of the key
                        // flag.
                        if (isSimulEvent == false)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        }
                    }
                    else if (state == WM_KEYUP || state == WM_SYSKEYUP)
                    {
                        KeyList.EnterDetected(which, ref row, ref col);
                        // Each source clears only its own flag. If the other source still holds
                        // the key, the release is not recorded yet, so a key held both ways yields
                        // one down and one up.
                        if (isSimulEvent == false)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                return;
                            }
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                            {
                                return;
                            }
                        }

                        // The release step mirrors the press step, with status 0 instead of 1.
                        inputProg.upCnt++;
                        if (inputProg.step < 600)
                        {
                            inputProg.interval[inputProg.step] = delay;
                            inputProg.type[inputProg.step] = 0;
                            inputProg.keyRow[inputProg.step] = row;
                            inputProg.keyCol[inputProg.step] = col;
                            inputProg.status[inputProg.step] = 0;
                            inputProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 模式切换键实时按下处理
        /// </summary>
        /// <param name="delay"></param>
        /// <param name="state"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        private void CaptureHookClickKeyboard(uint delay, byte state, byte row, byte col)
        {
            // Presses from on-screen keys follow the same hold rules as keyboard events, but they
            // always use the mouse flag as their own source.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A state of 1 is a press, and any other value is treated as a release.
                if (state == 1)
                {
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false
                        && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                    {
                        inputProg.downCnt++;
                        if (inputProg.step < 600)
                        {
                            inputProg.interval[inputProg.step] = delay;
                            inputProg.keyRow[inputProg.step] = row;
                            inputProg.keyCol[inputProg.step] = col;
                            inputProg.status[inputProg.step] = 1;
                            inputProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }

                    // The flag is set even when the press was skipped as a repeat, so the matching
                    // release still clears it.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        return;
                    }
                    inputProg.upCnt++;
                    if (inputProg.step < 600)
                    {
                        inputProg.interval[inputProg.step] = delay;
                        inputProg.keyRow[inputProg.step] = row;
                        inputProg.keyCol[inputProg.step] = col;
                        inputProg.status[inputProg.step] = 0;
                        inputProg.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// 鼠标宏事件处理
        /// </summary>
        /// <param name="delay"></param>
        /// <param name="state"></param>
        /// <param name="which"></param>
        private void ClickMouseButton(uint delay, int state, int which)
        {
            // The step is written on the worker thread, before the dispatcher call, unlike in the
            // two keyboard paths. Type 1 marks a mouse step, for which Save sends mouseButton
            // instead of a row and column.
            if (inputProg.step < 600)
            {
                inputProg.interval[inputProg.step] = delay;
                inputProg.type[inputProg.step] = 1;
                inputProg.mouseButton[inputProg.step] =(byte) which;
                inputProg.status[inputProg.step] = (byte)(state);
                inputProg.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)state == 1)
                {
                    // which >> 1 picks the button: 0 and 1 give index 0, 2 and 3 give index 1, 4
                    // and 5 give index 2. So which must be below 6.
                    ModWList[(byte)which>>1].IsMouseDown = true;
                }
                else
                {
                    ModWList[(byte)which>>1].IsMouseDown = false;
                }
            });
        }
        /// <summary>
        /// This rebuilds ProgList with one ProgStep per recorded step. An empty macro throws, so
        /// every caller here checks step &gt; 0 first.
        /// </summary>
        private void UpdateProgList(ProgKey input)
        {
            if (input.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < input.step; i++)
                {
                    ProgList.Add(new ProgStep(input, i));
                }
            }
            else
            {
                throw new Exception("Save null prog!");
            }
        }
        /// <summary>
        /// This converts the recorded timestamps into gaps between steps, working backwards so that
        /// each subtraction still sees the previous raw value. For example, raw values 0, 50, 120,
        /// 200 become 0, 50, 70, 80. The loop stops at i &gt; 0, so index 0 keeps its raw
        /// value.
        /// </summary>
        private void SortProgStep(ProgKey input)
        {
            for (int i = input.step - 1; i > 0; i--)
            {
                input.interval[i] = input.interval[i] - input.interval[i - 1];
            }
        }

        private void Save()
        {
            // Save does nothing without a selected connection. EnabledLevel is lowered at the
            // start and raised again only when the save fails and the level is below zero.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey prog = null;

                // A valid new capture wins over the loaded macro. Its rollDelay is always taken
                // from RollDelay, raised to at least 1 so that 0 becomes 1.
                if (inputProg != null && inputProg.step > 0 && inputProg.downCnt <= inputProg.upCnt)
                {
                    inputProg.isRoll = IsRoll;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }

                    inputProg.rollDelay = RollDelay;
                    prog = inputProg;
                }
                else if (curProg != null && curProg.step > 0)
                {
                    // For the loaded macro, rollDelay is updated only when repeat is on. Otherwise
                    // it keeps its stored value.
                    curProg.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        curProg.rollDelay = RollDelay;
                    }

                    prog = curProg;
                }

                bool isSaveOK = false;
                if (prog != null && prog.step > 0)
                {
                    isSaveOK = true;
                    // The old mode and macro are kept so the key can be rolled back once the total
                    // across all keys has been counted.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog;
                    // The 600-step limit applies to all keys together, not only this one. If it is
                    // exceeded, the key gets its previous mode and macro back and nothing is queued
                    // for the device.
                    ushort total_step = FullKeyProgViewModel.Instance.UpdateAllStep();
                    if (total_step > 600)
                    {
                        isSaveOK = false;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show("Total Step more than 600, Prog config failed!", "Warn");
                    }
                    else
                    {
                        // The key's mod and media settings are reset before the macro packets are
                        // queued.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        // In the header packet, byte 0 is 8 and byte 1 is 3. Bytes 3 and 4 hold
                        // the row and column, and bytes 18 and 19 hold the total step count of all
                        // keys, low byte first.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)total_step;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(total_step >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        // Byte 5 puts the key's locked value in the upper four bits and 1 in the
                        // low bit. For example, a locked value of 1 gives 0x11.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] =
                            (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 1);
                        if (prog.step > 0)
                        {
                            // For 300 steps, bytes 6 and 7 are 0x2C and 0x01. Byte 8 is isRoll,
                            // and bytes 10 and 11 hold the roll delay, low byte first.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)prog.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(prog.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = prog.isRoll;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.rollDelay >> 8);
                        }
                        // WaitSendBufRoom is called before writeAddr moves on, and the index wraps
                        // at 512, the ring size used for sendBuf here.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                        int packs, remain_step;
                        // Any integer mod 1 is 0, so the first branch runs: packs equals the step
                        // count and remain_step is 1, giving one step per packet. For 5 steps, 5
                        // packets are queued with i from 0 to 4.
                        if (prog.step % 1 == 0)
                        {
                            packs = prog.step / 1;
                            remain_step = 1;
                        }
                        else
                        {
                            packs = (prog.step / 1) + 1;
                            remain_step = prog.step % 1;
                        }

                        for (int i = 0; i < packs; i++)
                        {
                            // Step packets have byte 1 set to 4. Each one repeats the packet
                            // count, its own index i, the column, the row and the step count, so
                            // it carries its place in the sequence.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)packs;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(packs >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)remain_step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.step >> 8);
                            int end;
                            // end is 1 in both branches, so j is always 0, index equals i, and the
                            // step's data sits in bytes 12 to 19.
                            if (i != (packs - 1))
                            {
                                end = 1;
                            }
                            else
                            {
                                end = remain_step;
                            }
                            for (int j = 0; j < end; j++)
                            {
                                int index = i + j;
                                int net_addr = j * 8;
                                // Only the low 16 bits of each interval are sent, low byte first.
                                // Byte 16 holds the step type.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + net_addr] = (byte)prog.interval[index];
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + net_addr] = (byte)(prog.interval[index] >> 8);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + net_addr] = prog.type[index];
                                // Key steps send the column and row in bytes 17 and 18, and mouse
                                // steps send only the button in byte 17. Byte 19 is the status, 1
                                // for a press and 0 for a release.
                                if (prog.type[index] == 0)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + net_addr] = prog.keyCol[index];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + net_addr] = prog.keyRow[index];
                                }
                                else if (prog.type[index] == 1)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + net_addr] = prog.mouseButton[index];
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + net_addr] = prog.status[index];
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        }
                        // ReloadKey refreshes the key only after all its packets are queued. The
                        // rollback path skips it.
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    isSaveOK = false;
                }

                if (isSaveOK == false)
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }

        private void CreateProgThread()
        {
            // The event starts unset, so the new thread blocks until recording begins. The thread
            // runs at Highest priority.
            hookEvent = new ManualResetEvent(false);
            workThread = new Thread(Work);
            workThread.Priority = ThreadPriority.Highest;
            workThread.Start();
        }

        private void Work()
        {
            while (true)
            {
                // WaitOne returns at once while the event stays set, so during recording this is a
                // polling loop paced by the sleep below.
                hookEvent.WaitOne();
                // The field is read once so that all three queues in this pass come from the same
                // hook object.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Each pass takes at most one entry from each of the three ring buffers, so
                    // keyboard hook events, on-screen key clicks and on-screen mouse clicks are
                    // handled in turn.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // wParam carries the message id that CaptureHookKeyboard compares with
                            // the WM constants, and hwnd is passed on as the key code.
                            CaptureHookKeyboard(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        // The read index advances only after the entry is handled, and it wraps at
                        // the same MAX_PROG_STEP used by the writers.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        CaptureHookClickKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        ClickMouseButton(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The thread sleeps for 1 ms only when all three queues are empty, so a
                    // backlog is drained without pauses.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr
                         && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr
                         && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr
                        )
                    {
                        Thread.Sleep(1);
                    }
                }
                else
                {
                    continue;
                }

            }
        }
    }
}

/*
 * Records a macro of key and mouse events for the key currently selected in FullKeyProgViewModel,
 * shows its steps in ProgList, and sends the saved result to the connected keyboard as HID
 * packets. The OPEN page command loads the key's stored program into progKey and starts a single
 * worker thread. Setting IsRecording to true creates a Hook and signals threadEvt. The worker then
 * drains the hook's three FIFOs and appends each event as a step to the buffer in by, reaching UI
 * state through the dispatcher. Setting IsRecording to false stops the hook, turns timestamps into
 * gaps and rebuilds the list, and SAVE runs ApplyFun to store the chosen program and push it to
 * the device.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.SK108
{
    /// <summary>
    /// View model for the macro page: holds the recording buffer, the step list bound to the view,
    /// the roll settings and the worker thread that turns hook events into steps.
    /// </summary>
    public class ProgModeViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Step cap used twice: for a single recording in the parse methods, and in ApplyFun for
        /// the total that UpdateAllStep returns for all keys.
        /// </summary>
        private const ushort MAX_PROG_STEP = 600;

        /// <summary>
        /// Backing field for Instance; it is created lazily and can be replaced through the setter.
        /// </summary>
        private static ProgModeViewModel _instance = null;
        private ObservableCollection<ProgStep> progList_;
        private bool isMouseHookStop_;
        /// <summary>
        /// Roll flag stored as a byte because it is copied straight into ProgKey.isRoll and into
        /// byte 8 of the header packet; the code tests it only against 1.
        /// </summary>
        private byte isRoll_;
        private bool isRightOpen_;
        private bool isTipShow_;
        private bool progFullTipShow_;
        /// <summary>
        /// Set by the CLOSE page command so that the next stop of recording skips rebuilding the
        /// list, then cleared by that stop.
        /// </summary>
        private bool isClose;
        private bool isRecording_;
        private RelayCommand rightMenuOpen_;
        private RelayCommand progMouseCmd_;
        /// <summary>
        /// The three on-screen mouse buttons, indexed by their AppCol and filled in
        /// LoadedCmd_Execute; View_ClickMouseParsed selects one with row &gt;&gt; 1.
        /// </summary>
        private ProgKeyboardButton[] progBoardButton;
        /// <summary>
        /// Non-null only while recording; the worker thread reads it into a local each pass, so
        /// setting it to null on stop does not break a pass already in progress.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Program loaded from the selected key on OPEN, used when there is no usable new
        /// recording.
        /// </summary>
        private ProgKey progKey;
        /// <summary>
        /// Buffer for the recording in progress, created with room for MAX_PROG_STEP steps when
        /// recording starts and set to null on OPEN.
        /// </summary>
        private ProgKey by;
        private Thread thread;
        /// <summary>
        /// Manual-reset event that gates the worker loop: set while recording, reset on stop so the
        /// worker blocks in WaitOne.
        /// </summary>
        private ManualResetEvent threadEvt;

        /// <summary>
        /// Lazily creates the shared instance on first read; this getter has no locking.
        /// </summary>
        public static ProgModeViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProgModeViewModel();
                }
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// Default roll delay; IsRoll also falls back to 30 when roll is switched on while the
        /// delay is 0.
        /// </summary>
        private ushort rollDelay = 30;

        public ProgModeViewModel()
        {
            // The commands are created here once; their setters below raise no change
            // notification, so the bindings rely on these being set before the view binds.
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        public ObservableCollection<ProgStep> ProgList
        {
            get => progList_;
            set
            {
                progList_ = value;
                OnPropertyChanged("ProgList");
            }
        }

        public bool IsMouseHookStop
        {
            get => isMouseHookStop_;
            set => isMouseHookStop_ = value;
        }
        /// <summary>
        /// Setting 1 turns roll on. A RollDelay of 0 is replaced by 30 at that moment, so the roll
        /// never starts with a zero delay from this path.
        /// </summary>
        public byte IsRoll
        {
            get => isRoll_;
            set
            {
                isRoll_ = value;
                if (isRoll_ == 1)
                {
                    if (RollDelay == 0)
                    {
                        RollDelay = 30;
                    }
                }
                OnPropertyChanged("IsRoll");
            }
        }
        public ushort RollDelay
        {
            get => rollDelay;
            set
            {
                rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        public bool IsRightOpen
        {
            get => isRightOpen_;
            set
            {
                isRightOpen_ = value;
                OnPropertyChanged("IsRightOpen");
            }
        }

        private string totalDelay = "";
        /// <summary>
        /// Text typed into the delay side panel; APPLY_DELAY copies it as is into every step's
        /// Interval except the first.
        /// </summary>
        public string TotalDelay
        {
            get => totalDelay;
            set
            {
                totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        public bool IsTipShow
        {
            get => isTipShow_;
            set
            {
                isTipShow_ = value;
                OnPropertyChanged("IsTipShow");
            }
        }

        public bool ProgFullTipShow
        {
            get => progFullTipShow_;
            set
            {
                progFullTipShow_ = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }
        /// <summary>
        /// Drives the whole record cycle. The setter acts only when the value really changes, so a
        /// repeated assignment does nothing. threadEvt is created by InitThread during OPEN, so
        /// recording can start only after the OPEN page command has run.
        /// </summary>
        public bool IsRecording
        {
            get => isRecording_;

            set
            {
                if (isRecording_ != value)
                {
                    isRecording_ = value;

                    if (isRecording_)
                    {
                        // Starting a recording discards the list shown so far and the key flags,
                        // then allocates a new buffer of MAX_PROG_STEP steps.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        by = new ProgKey(MAX_PROG_STEP);
                        // The HOOK_OP_CMD is sent only when a device is connected (conn_index not
                        // -1) and that entry has a hidDev; the stop branch uses the same test
                        // before sending HOOK_ED_CMD.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            //禁止实时编程
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook must exist before threadEvt is set, because the worker skips
                        // its pass while this.hook is null.
                        hook = new Hook(HookMode.KB);
                        threadEvt.Set();
                    }
                    else
                    {
                        // The event is reset before the hook is cleared and nulled, so the worker
                        // blocks at WaitOne instead of starting new passes on a hook that is being
                        // cleared.
                        if (hook != null)
                        {
                            threadEvt.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            //恢復实时编程
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        // Unless the page is closing, the list is rebuilt from the better source:
                        // the new recording, if it has steps and every press has a matching
                        // release, or else the program loaded on OPEN.
                        if (!isClose)
                        {
                            // Example: press A, press B and release A gives downCnt 2 and upCnt 1,
                            // so this branch is skipped and the list falls back to progKey.
                            if (by.step > 0 && by.downCnt <= by.upCnt)
                            {
                                // Must run before InitProgList, because the list rows are built
                                // from the interval values and the hook gives cumulative times.
                                InitDelayTime();
                                InitProgList(by);
                                FullKeyProgViewModel.Instance.ProgFlagInit(by);
                            }
                            else if (progKey.step > 0)
                            {
                                InitProgList(progKey);
                                FullKeyProgViewModel.Instance.ProgFlagInit(progKey);
                            }
                        }
                        else
                        {
                            // Closing only suppresses one rebuild; the flag is cleared here so the
                            // next OPEN and record cycle behaves normally.
                            isClose = false;
                        }

                        // The key-down and tip state is cleared on every stop, whether or not the
                        // recording was kept.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        public RelayCommand RightMenuOpen
        {
            get => rightMenuOpen_;

            set
            {
                rightMenuOpen_ = value;
            }
        }

        /// <summary>
        /// The delay panel opens only when not recording and there is at least one step, and it
        /// always starts with an empty TotalDelay.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "";
                IsRightOpen = true;
            }
        }

        public RelayCommand ProgMouseCmd
        {
            get => progMouseCmd_;

            set
            {
                progMouseCmd_ = value;
            }
        }

        /// <summary>
        /// The parameter is the text "flag,row": for "1,2" the state is 1 and the row is 2. The
        /// entry goes into clickMouseFIFO at writeAddr, and writeAddr then wraps at
        /// hook.MAX_PROG_STEP. The worker later records it and lights button 2 &gt;&gt; 1 = 1.
        /// Nothing is queued when not recording.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {

                // A parameter without a comma, or with a number above 255, throws in the Convert
                // calls below.
                string[] param = parameter.ToString().Split(',');
                byte flag = Convert.ToByte(param[0]);
                byte row = Convert.ToByte(param[1]);
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = (byte)ProgType.MOUSE;
                // The delay comes from hook.progTim at the click, so it uses the same clock as the
                // hook's other entries.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = flag;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        #region loadUnloadPageCmd

        /// <summary>
        /// Caches the buttons from the grid by AppCol, so every child must be a ProgKeyboardButton
        /// with AppCol between 0 and 2. It then opens the page through the same path as the OPEN
        /// command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (progBoardButton == null)
            {
                // The array is created once and refilled on each load, so a reloaded view replaces
                // the earlier buttons.
                progBoardButton = new ProgKeyboardButton[3];
            }
            Grid grid = parameter as Grid;
            foreach (ProgKeyboardButton btn in grid.Children)
            {
                progBoardButton[btn.AppCol] = btn;
            }
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Puts the page back to idle: stopping the recording runs the full stop path in
        /// IsRecording, then the selection, the delay panel, the list and the roll flag are
        /// cleared.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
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
        }
        #endregion
        /// <summary>
        /// The parameter is parsed without regard to case into ProgModePageCmd, so "open" and
        /// "OPEN" both work. Text that is not a member of the enum throws.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    isClose = false;
                    // Loads the program of the key at curPhyRow and curPhyCol through Clone(). by
                    // is set to null so that SAVE uses this program unless a new recording
                    // replaces it.
                    progKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    by = null;
                    // The list and roll settings are filled only when the key already has steps;
                    // otherwise the list stays as it was.
                    if (progKey.step > 0)
                    {
                        InitProgList(progKey);
                        IsRoll = progKey.isRoll;
                        RollDelay = progKey.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(progKey);
                    }
                    // The worker thread and its event are created only once per instance, on the
                    // first OPEN.
                    if (thread == null)
                    {
                        InitThread();
                    }
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    ApplyFun();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    isClose = true;
                    break;
                // The first step gets "0", so only the gaps between steps take the typed delay:
                // with three steps and "50" the intervals become 0, 50, 50.
                case ProgModePageCmd.APPLY_DELAY:
                    if(ProgList.Count>0)
                    {
                        ProgList[0].Interval = "0";
                        for(int i=1;i<ProgList.Count;++i)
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
        /// Runs on the worker thread for a keyboard hook entry. The low byte of vkCode is mapped to
        /// a row and column through VK_TO_INDEX, and 255 in either means the key is not on the
        /// board, so the event is dropped. Dispatcher.Invoke waits until the UI thread has run the
        /// body, so events are applied one at a time and in order.
        /// </summary>
        private void View_KbdHookParsed(uint delay, int wParam, int vkCode, bool isMouse)
        {
            byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
            byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
            if (row == 255 || col == 255)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    // EnterDetected may change row and column through ref before they are used to
                    // index pkb and stored.
                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    // A press is recorded only if neither the physical key nor an on-screen click
                    // already holds this key, so auto-repeat downs and overlapping presses give
                    // one DOWN step. downCnt is counted even when the buffer is full.
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        by.downCnt++;
                        if (by.step < MAX_PROG_STEP)
                        {
                            by.interval[by.step] = delay;
                            by.type[by.step] = (byte)ProgType.KEYBOARD;
                            by.keyRow[by.step] = row;
                            by.keyCol[by.step] = col;
                            by.status[by.step] = Convert.ToByte(ProgStatus.DOWN);
                            by.step++;
                        }
                        else
                        {
                            // The buffer is full: the event is counted but not stored, and the tip
                            // tells the user.
                            ProgFullTipShow = true;
                        }
                    }

                    // isMouse chooses which of the two hold flags this event owns; the up branch
                    // uses the same flags.
                    if (isMouse)
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                    }
                    else
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    // A release is recorded only when the last source holding the key lets go.
                    // Example: press the key, click it on screen, release the click, release the
                    // key; the click release returns early because IsKeyDown is still true, and
                    // only the key release adds an UP step.
                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    if (isMouse)
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) { return; }
                    }
                    else
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown) { return; }
                    }
                    by.upCnt++;
                    if (by.step < MAX_PROG_STEP)
                    {
                        by.interval[by.step] = delay;
                        by.type[by.step] = (byte)ProgType.KEYBOARD;
                        by.keyRow[by.step] = row;
                        by.keyCol[by.step] = col;
                        by.status[by.step] = Convert.ToByte(ProgStatus.UP);
                        by.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }
        /// <summary>
        /// Records on-screen keyboard clicks on the UI thread: state 1 is a press and any other
        /// value is a release. It uses the same hold-flag rule as View_KbdHookParsed, with the
        /// click owning IsMouseDown, so a click on a key that is already held adds no step.
        /// </summary>
        private void View_ClickKeyboardParsed(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The step status is the state value itself, 1 for down and 0 for up.
                byte symbol = 1;
                if (state == symbol)
                {
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        by.downCnt++;
                        if (by.step < MAX_PROG_STEP)
                        {
                            by.interval[by.step] = delay;
                            by.keyRow[by.step] = row;
                            by.keyCol[by.step] = col;
                            by.status[by.step] = symbol;
                            by.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) { return; }
                    by.upCnt++;
                    if (by.step < MAX_PROG_STEP)
                    {
                        by.interval[by.step] = delay;
                        by.keyRow[by.step] = row;
                        by.keyCol[by.step] = col;
                        by.status[by.step] = 0;
                        by.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }


        /// <summary>
        /// Records a mouse button step straight from the worker thread, then updates the on-screen
        /// button through the dispatcher. The button index is row &gt;&gt; 1, so rows 0 and 1 light
        /// button 0, rows 2 and 3 light button 1, and rows 4 and 5 light button 2.
        /// </summary>
        private void View_ClickMouseParsed(uint delay, int state, int row)
        {
            // Unlike the keyboard paths, there is no hold check and no down or up count here, so
            // every mouse entry becomes a step until the buffer is full.
            if (by.step < MAX_PROG_STEP)
            {
                by.interval[by.step] = delay;
                by.type[by.step] = (byte)ProgType.MOUSE;
                by.mouseButton[by.step] = (byte)row;
                by.status[by.step] = (byte)state;
                by.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)state == 1)
                {
                    progBoardButton[(byte)row >> 1].IsMouseDown = true;
                }
                else
                {
                    progBoardButton[(byte)row >> 1].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// Rebuilds ProgList with one ProgStep per step of prog, in order. A program with no steps
        /// throws the localized error, so the callers check step &gt; 0 first.
        /// </summary>
        private void InitProgList(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int index = 0; index < prog.step; ++index)
                {
                    ProgList.Add(new ProgStep(prog, index));
                }
            }
            else
            {
                throw new Exception(LanguageManager.Instance.DataGrid_GetProgListError);
            }
        }

        /// <summary>
        /// Converts the cumulative hook times in by into gaps between steps, working from the end
        /// so that each subtraction still sees the earlier time before it changes. Example: [100,
        /// 150, 400] becomes [100, 50, 250]; the first value is kept as the delay before the first
        /// step.
        /// </summary>
        private void InitDelayTime()
        {
            for (int i = by.step - 1; i > 0; i--)
            {
                by.interval[i] -= by.interval[i - 1];
            }
        }

        /// <summary>
        /// Saves the program to the selected key and sends it to the connected device; nothing
        /// happens when no device is connected. EnabledLevel is lowered first and raised again here
        /// only on the failure paths.
        /// </summary>
        private void ApplyFun()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey by_temp = null;
                // A new recording is used only if it has steps and every press was released; the
                // roll delay is then raised to at least 1 whether or not roll is on.
                if (by != null && by.step > 0 && by.downCnt <= by.upCnt)
                {
                    by.isRoll = IsRoll;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;

                    }
                    by.rollDelay = RollDelay;
                    by_temp = by;
                }
                else if (progKey != null && progKey.step > 0)
                {
                    // For the loaded program the roll delay is clamped and copied only when roll
                    // is on; otherwise progKey keeps its own rollDelay.
                    progKey.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        progKey.rollDelay = RollDelay;
                    }
                    by_temp = progKey;
                }

                bool tempFlag = false;
                if (by_temp != null && by_temp.step > 0)
                {
                    // The program is assigned first so that UpdateAllStep can include it in the
                    // total for all keys.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = by_temp;
                    ushort total = FullKeyProgViewModel.Instance.UpdateAllStep();
                    // Example: if the other keys hold 550 steps and this program has 60, the total
                    // of 610 is over 600, so the key is reset and an alert is shown instead of
                    // anything being sent.
                    if (total > MAX_PROG_STEP)
                    {
                        tempFlag = true;
                        FullKeyProgViewModel.Instance.ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        MessageBox.Show(LanguageManager.Instance.DataGrid_ProgListMoreApply, LanguageManager.Instance.Alert);
                    }
                    else
                    {
                        // After Key_ModReset the mode and program are written again, so the key
                        // keeps this program when the packets are built.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = by_temp;
                        // Header packet in the current sendBuf row: 0x08 then 0x03, bytes 18 and
                        // 19 hold the total step count low byte first, bytes 3 and 4 the row and
                        // column, and byte 5 the locked value shifted left by four with bit 0 set.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] =
                            (byte)total;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] =
                            Convert.ToByte(total >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] =
                            (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].
                                    locked << 4) | 1);
                        if (by_temp.step > 0)
                        {
                            // Bytes 6 and 7 hold the step count low byte first, for example 300
                            // gives 44 and 1. Byte 8 holds the roll flag and bytes 10 and 11 hold
                            // the roll delay.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)by_temp.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(by_temp.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = by_temp.isRoll;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)by_temp.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(by_temp.rollDelay >> 8);
                        }
                        // Waits for free room in the ring before moving writeAddr on, which wraps
                        // at 512 rows.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                        int cnt, fullPack;
                        // With one step per packet, step % 1 is always 0, so cnt equals the step
                        // count and fullPack is 1; for example, five steps go out as five packets.
                        byte fixPackCnt = 1;
                        if (by_temp.step % fixPackCnt == 0)
                        {
                            cnt = by_temp.step / fixPackCnt;
                            fullPack = fixPackCnt;
                        }
                        else //分包发送    
                        {
                            cnt = by_temp.step / fixPackCnt + 1;
                            fullPack = by_temp.step % fixPackCnt;
                        }

                        for (int i = 0; i < cnt; i++)
                        {
                            // Each data packet starts with 0x08 and 0x04, then the packet count in
                            // bytes 3 and 4, the packet index in bytes 5 and 6, the steps in this
                            // packet in byte 7, the column and row in bytes 8 and 9, and the total
                            // steps in bytes 10 and 11.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x04;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)fullPack;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] =
                                FullKeyProgViewModel.Instance.curPhyCol;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] =
                                FullKeyProgViewModel.Instance.curPhyRow;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] =
                                (byte)by_temp.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] =
                                (byte)(by_temp.step >> 8);
                            // The last packet carries fullPack steps and the others carry
                            // fixPackCnt steps.
                            int pack = i == (cnt - 1) ? fullPack : fixPackCnt;
                            for (int j = 0; j < pack; j++)
                            {
                                // Each step takes 8 bytes starting at byte 12. With one step per
                                // packet, j is only 0 and index equals i.
                                int index = i + j;
                                int step = j * 8;
                                // Bytes 12 and 13 of the step hold the interval low byte first, so
                                // only its low 16 bits are sent.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + step] = (byte)by_temp.interval[index];
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + step] =
                                                (byte)(by_temp.interval[index] >> 8);
                                // The byte after the type depends on it: a keyboard step sends the
                                // column then the row, a mouse step sends the button, and any
                                // other type leaves both bytes as they were in that buffer row.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + step] = by_temp.type[index];
                                if (by_temp.type[index] == Convert.ToByte(ProgType.KEYBOARD))
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + step] =
                                                    by_temp.keyCol[index];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + step] =
                                                    by_temp.keyRow[index];
                                }
                                else if (by_temp.type[index] == Convert.ToByte(ProgType.MOUSE))
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + step] =
                                                    by_temp.mouseButton[index];
                                }

                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + step] =
                                                by_temp.status[index];
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        }
                        // ReloadKey is called only after every packet has been queued.
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    tempFlag = true;
                }
                // EnabledLevel is raised back only if it is below zero, so it does not rise above
                // zero from this path.
                if (tempFlag && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        /// <summary>
        /// The event starts unsignaled, so the highest-priority worker sleeps in WaitOne until
        /// recording starts.
        /// </summary>
        private void InitThread()
        {
            threadEvt = new ManualResetEvent(false);
            thread = new Thread(new ThreadStart(GetDataFromQueue));
            thread.Priority = ThreadPriority.Highest;
            thread.Start();
        }

        /// <summary>
        /// Worker loop: blocks while threadEvt is reset, then in each pass takes at most one entry
        /// from each of the three hook FIFOs in a fixed order: hook events, on-screen keys, then
        /// mouse clicks. Read indexes wrap at hook.MAX_PROG_STEP, like the write side in
        /// ProgMouseCmd_Execute.
        /// </summary>
        private void GetDataFromQueue()
        {
            while (true)
            {
                threadEvt.WaitOne();
                // Reads this.hook once into a local, so a stop that nulls the field during a pass
                // does not change the hook used in that pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            // The FIFO entry's hwnd field is passed as the key code.
                            View_KbdHookParsed(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                                //此处异常
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        View_ClickKeyboardParsed(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        View_ClickMouseParsed(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // When all three FIFOs are empty, the loop sleeps 1 ms so it does not spin at
                    // full speed while recording.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

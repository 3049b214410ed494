/*
 * Records a keyboard macro for the selected key, edits it, and sends it to the connected device.
 * Starting a recording installs a keyboard hook and releases a worker thread. The worker drains
 * the hook's three ring buffers, turning key events, on-screen key clicks and mouse-button clicks
 * into steps in progKeyTemp; key steps are marshalled onto the UI thread. Stopping turns the
 * recorded timestamps into gaps and shows the steps in ProgList. Saving writes the macro into the
 * shared key table, checks the 800-step total, and queues one header packet plus one packet per
 * step into the device's send ring. OPEN must run before recording starts, because it creates the
 * event that the recording setter signals.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using RenraDex.UserControl;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro64
{
    /// <summary>
    /// View model for the macro page, reached through the static Instance. Its page commands and
    /// its worker thread share progKeyTemp and the held-key flags kept in
    /// FullKeyProgViewModel.Instance.pkb.
    /// </summary>
    public class ProgModeViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance. It is created on the first read and can be replaced through
        /// the setter.
        /// </summary>
        private static ProgModeViewModel _instance;

        /// <summary>
        /// Holds the three on-screen mouse buttons. LoadedCmd_Execute stores each one at the index
        /// given by its AppCol, and MouseClickAdd indexes it with the button code shifted right by
        /// one.
        /// </summary>
        private ProgKeyboardButton[] _progKb;
        /// <summary>
        /// Working macro taken from the key table on OPEN. It is shown and saved whenever no
        /// complete recording exists.
        /// </summary>
        private ProgKey progKey;
        /// <summary>
        /// Buffer for the current recording, created with room for 800 steps when recording starts
        /// and null after OPEN until then. Its downCnt and upCnt count accepted presses and
        /// releases, including ones past the step cap.
        /// </summary>
        private ProgKey progKeyTemp;
        /// <summary>
        /// Worker that drains the hook buffers. It is started on the first OPEN and reused
        /// afterwards.
        /// </summary>
        private Thread progDataThread;
        /// <summary>
        /// Gate for the worker. It is unsignalled when created, set when recording starts and reset
        /// when it stops, so the worker blocks in WaitOne between recordings.
        /// </summary>
        private ManualResetEvent ms;
        /// <summary>
        /// Set by CLOSE so that the next stop of recording neither shows nor applies the recorded
        /// steps. That stop clears it again, and so does OPEN.
        /// </summary>
        private bool _pageClose;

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
            set { _instance = value; }
        }

        /// <summary>
        /// ProgList starts empty and the commands are bound here. The hook, the worker and ms are
        /// created later, on recording and OPEN.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new Helpers.RelayCommand(ProgMouseCmd_Execute);
        }

        private ObservableCollection<ProgStep> _progList;
        public ObservableCollection<ProgStep> ProgList
        {
            set
            {
                _progList = value;
                OnPropertyChanged("ProgList");
            }
            get { return _progList; }
        }

        private bool _isMouseHookStop;
        public bool IsMouseHookStop
        {
            set
            {
                _isMouseHookStop = value;
            }
            get { return _isMouseHookStop; }
        }

        /// <summary>
        /// Either 0 or 1; PageSave copies it into the saved macro's isRoll.
        /// </summary>
        private byte _isRoll = 0;
        public byte IsRoll
        {
            set
            {
                _isRoll = value;
                // Turning roll on with a zero delay restores the default of 30. For example,
                // RollDelay 0 followed by IsRoll 1 leaves RollDelay at 30.
                if (_isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
            get { return _isRoll; }
        }

        /// <summary>
        /// Defaults to 30. PageSave raises any value below 1 to 1 before storing it.
        /// </summary>
        private ushort _rollDelay = 30;
        public ushort RollDelay
        {
            set
            {
                _rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
            get { return _rollDelay; }
        }

        /// <summary>
        /// Shows the delay menu. RightMenuOpen_Execute opens it; APPLY_DELAY, CANCEL_DELAY and
        /// unloading close it.
        /// </summary>
        private bool _isRightOpen;
        public bool IsRightOpen
        {
            set
            {
                _isRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
            get { return _isRightOpen; }
        }

        /// <summary>
        /// Delay text entered in the menu; APPLY_DELAY copies it to every step after the first. It
        /// is reset to "0" each time the menu opens.
        /// </summary>
        private string _totalDelay = "0";
        public string TotalDelay
        {
            set
            {
                _totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
            get { return _totalDelay; }
        }

        private bool _isTipShow;
        public bool IsTipShow
        {
            set
            {
                _isTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
            get { return _isTipShow; }
        }

        /// <summary>
        /// Raised whenever an add method finds the 800-step buffer full, and cleared when recording
        /// stops.
        /// </summary>
        private bool _progFullTipShow;
        public bool ProgFullTipShow
        {
            set
            {
                _progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
            get { return _progFullTipShow; }
        }

        /// <summary>
        /// Active hook, non-null only while recording. ProgMouseCmd_Execute reads it, and so does
        /// the worker through a local copy.
        /// </summary>
        public Hook hook;

        private bool _isRecording;
        public bool IsRecording
        {
            set
            {
                // Only a real change runs the start or stop sequence. Setting the same value
                // again, as OPEN and UnloadedCmd_Execute may do, does nothing.
                if (_isRecording != value)
                {
                    _isRecording = value;
                    if (_isRecording)
                    {
                        // Starting discards the shown steps and the key flags, then a fresh
                        // 800-step buffer replaces any earlier recording.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        progKeyTemp = new ProgKey(800);
                        // When a device is connected, its hidDev gets HOOK_OP_CMD before the hook
                        // is installed. With conn_index at -1 or no hidDev, recording still runs.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }
                        hook = new Hook(HookMode.KB);
                        // Signalling ms releases the worker. ms exists only after OPEN has run
                        // StartDataThread, so OPEN has to come first.
                        ms.Set();
                    }
                    else
                    {
                        // Resetting ms before clearing the hook parks the worker at its next
                        // WaitOne. The worker's local copy of the hook covers the pass already
                        // under way.
                        if (hook != null)
                        {
                            ms.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }
                        // On a normal stop, the recording replaces the view only if it has steps
                        // and every press was released (downCnt not above upCnt). For example, 3
                        // presses with 2 releases falls back to showing progKey, if progKey has
                        // steps.
                        if (!_pageClose)
                        {
                            if ((progKeyTemp.step > 0) && (progKeyTemp.downCnt <= progKeyTemp.upCnt))
                            {
                                // StepCalc is called here and nowhere else in this class, so the
                                // intervals become gaps only when a recording is stopped this way.
                                StepCalc();
                                ProgShow(progKeyTemp);
                                FullKeyProgViewModel.Instance.ProgFlagInit(progKeyTemp);
                            }
                            else if (progKey.step > 0)
                            {
                                ProgShow(progKey);
                                FullKeyProgViewModel.Instance.ProgFlagInit(progKey);
                            }
                        }
                        else
                        {
                            // The close flag is used up by this one stop.
                            _pageClose = false;
                        }
                        // Held-key flags are cleared on every stop, whether or not steps were
                        // kept.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
            get
            {
                return _isRecording;
            }
        }

        private Helpers.RelayCommand _rightMenuOpen;
        public Helpers.RelayCommand RightMenuOpen
        {
            set
            {
                _rightMenuOpen = value;
            }
            get
            {
                return _rightMenuOpen;
            }
        }
        /// <summary>
        /// Opens the delay menu only when not recording and there are steps to edit. TotalDelay is
        /// reset to "0" each time.
        /// </summary>
        public void RightMenuOpen_Execute(Object parameter)
        {
            if (_isRecording == false)
            {
                if (ProgList.Count > 0)
                {
                    TotalDelay = "0";
                    IsRightOpen = true;
                }
            }
        }

        private Helpers.RelayCommand _progMouseCmd;
        public Helpers.RelayCommand ProgMouseCmd
        {
            set
            {
                _progMouseCmd = value;
            }
            get
            {
                return _progMouseCmd;
            }
        }
        /// <summary>
        /// Queues an on-screen mouse-button click while recording; outside recording the click is
        /// ignored. The parameter is a "state,row" pair: "1,4" gives state 1 and row 4. The worker
        /// later passes row to MouseClickAdd, which lights _progKb[4 &gt;&gt; 1], so row must stay
        /// below 6. The delay comes from the hook's timer, and writeAddr wraps at MAX_PROG_STEP.
        /// </summary>
        public void ProgMouseCmd_Execute(Object parameter)
        {
            if (hook != null)
            {
                string[] sBuf = parameter.ToString().Split(',');
                byte state = Convert.ToByte(sBuf[0]);
                byte row = Convert.ToByte(sBuf[1]);
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton, because the
        /// foreach casts each one, and each AppCol must be 0, 1 or 2. The array is created once and
        /// refilled on every load; OPEN then loads the current key's macro.
        /// </summary>
        public override void LoadedCmd_Execute(Object parameter)
        {
            if (_progKb == null)
            {
                _progKb = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton pkb in (parameter as Grid).Children)
            {
                _progKb[(int)pkb.AppCol] = pkb;
            }
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(Object parameter)
        {
            // Stopping comes first, so the hook is removed and the stop command is sent before the
            // view is reset. After CLOSE, this stop skips showing the recording.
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
            // Roll is turned off for the next visit, while RollDelay keeps its value.
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // Enum.Parse ignores case here, so "open" and "OPEN" both match. A name not in
            // ProgModePageCmd makes it throw ArgumentException.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    // Any running recording is stopped before the key's macro is reloaded.
                    IsRecording = false;
                    _pageClose = false;
                    // progKey comes through Clone from the key table at the current physical row
                    // and column. progKeyTemp is cleared, so PageSave uses progKey until a new
                    // recording completes.
                    progKey = NavigationViewModel.Instance.fullKeyProg.key[
                        FullKeyProgViewModel.Instance.curPhyRow,
                        FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    progKeyTemp = null;
                    // The shown steps and roll settings come from the stored macro only when it
                    // has steps. Otherwise ProgList, IsRoll and RollDelay keep what they already
                    // held.
                    if (progKey.step > 0)
                    {
                        ProgShow(progKey);
                        IsRoll = progKey.isRoll;
                        RollDelay = progKey.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(progKey);
                    }
                    // The worker and ms are created once, and later OPENs reuse them.
                    if (progDataThread == null)
                    {
                        StartDataThread();
                    }
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    PageSave();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    // Marks the page as closing, so the stop in UnloadedCmd_Execute does not
                    // rebuild the list.
                    _pageClose = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    // The first step gets "5" and each later step gets TotalDelay. With 4 steps
                    // and TotalDelay "20", the intervals become 5, 20, 20, 20.
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "5";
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
        /// Adds a keyboard step from a hook entry and is called on the worker thread. The rest runs
        /// through Dispatcher.Invoke, which blocks the worker until the UI thread has updated
        /// progKeyTemp and the key flags.
        /// </summary>
        private void ProgKeyAdd(uint delay, int status, int wParam, bool isMouse)
        {
            Byte keyRow;
            Byte keyCol;

            // Only the low byte of wParam is looked up; a wParam of 0x141 uses the entries for
            // 0x41. A row or column of 0xFF means the key has no place on the layout, and the
            // event is dropped.
            keyRow = KeyList.VK_TO_INDEX[wParam & 0xFF, 0];
            keyCol = KeyList.VK_TO_INDEX[wParam & 0xFF, 1];

            if ((keyRow != 0xFF) && (keyCol != 0xFF))
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // 0x100 and 0x104 are the Windows key-down and system-key-down messages; 0x101
                    // and 0x105 below are their key-up counterparts. Any other status adds
                    // nothing.
                    if ((status == 0x100) || (status == 0x104))
                    {
                        // A press is recorded only when the key is not already held by the
                        // keyboard or the on-screen mouse, so auto-repeat and double sources add
                        // no extra down steps. The held flag is set either way.
                        // Row and column are passed by reference so EnterDetected can move
                        // them before the held check and before the step is stored.
                        KeyList.EnterDetected(wParam, ref keyRow, ref keyCol);
                        if (!FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown
                            && !FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsMouseDown)
                        {
                            // downCnt counts every accepted press, including those past the
                            // 800-step cap where no step is stored.
                            progKeyTemp.downCnt++;
                            // Steps 0 to 799 can be stored; at 800 the step is dropped and the
                            // full tip is shown. Type 0 marks a key step and status 1 a press.
                            if (progKeyTemp.step < 800)
                            {
                                progKeyTemp.interval[progKeyTemp.step] = delay;
                                progKeyTemp.type[progKeyTemp.step] = 0;
                                progKeyTemp.keyRow[progKeyTemp.step] = keyRow;
                                progKeyTemp.keyCol[progKeyTemp.step] = keyCol;
                                progKeyTemp.status[progKeyTemp.step] = 1;
                                progKeyTemp.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        if (isMouse)
                        {
                            FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsMouseDown = true;
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = true;
                        }
                    }
                    else if ((status == 0x101) || (status == 0x105))
                    {
                        KeyList.EnterDetected(wParam, ref keyRow, ref keyCol);
                        // A release clears only its own source's flag. While the other source
                        // still holds the key, no up step is stored, so a key held on the keyboard
                        // and clicked on screen yields one down and one up step.
                        if (isMouse)
                        {
                            FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsMouseDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown)
                            {
                                return;
                            }
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsMouseDown)
                            {
                                return;
                            }
                        }
                        // Like downCnt, upCnt counts the release even when no step can be stored.
                        progKeyTemp.upCnt++;
                        if (progKeyTemp.step < 800)
                        {
                            progKeyTemp.interval[progKeyTemp.step] = delay;
                            progKeyTemp.type[progKeyTemp.step] = 0;
                            progKeyTemp.keyRow[progKeyTemp.step] = keyRow;
                            progKeyTemp.keyCol[progKeyTemp.step] = keyCol;
                            progKeyTemp.status[progKeyTemp.step] = 0;
                            progKeyTemp.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Adds a step from a click on the on-screen keyboard, given directly as row and column,
        /// with the same held-key rules as ProgKeyAdd. A press is stored only if neither source
        /// holds the key, and a release stores an up step only once the keyboard has also let go.
        /// It runs on the UI thread through Dispatcher.Invoke.
        /// </summary>
        private void ProgMouseAdd(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (state == 1)
                {
                    if ((!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) && (!FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown))
                    {
                        progKeyTemp.downCnt++;
                        if (progKeyTemp.step < 800)
                        {
                            progKeyTemp.interval[progKeyTemp.step] = delay;
                            progKeyTemp.keyRow[progKeyTemp.step] = row;
                            progKeyTemp.keyCol[progKeyTemp.step] = col;
                            progKeyTemp.status[progKeyTemp.step] = 1;
                            progKeyTemp.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // The mouse flag is set even when the press was not stored, so the matching
                    // release is still tracked.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        return;
                    }
                    progKeyTemp.upCnt++;
                    if (progKeyTemp.step < 800)
                    {
                        progKeyTemp.interval[progKeyTemp.step] = delay;
                        progKeyTemp.keyRow[progKeyTemp.step] = row;
                        progKeyTemp.keyCol[progKeyTemp.step] = col;
                        progKeyTemp.status[progKeyTemp.step] = 0;
                        progKeyTemp.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            }));
        }

        /// <summary>
        /// Adds a mouse-button step of type 1, with the button taken from the low byte of wParam
        /// and the state stored as given. It writes progKeyTemp on the worker thread, and only the
        /// button highlight goes through the dispatcher. It changes neither downCnt nor upCnt, so
        /// mouse steps do not affect the released check.
        /// </summary>
        private void MouseClickAdd(uint delay, int state, int wParam)
        {
            if (progKeyTemp.step < 800)
            {
                progKeyTemp.interval[progKeyTemp.step] = delay;
                progKeyTemp.type[progKeyTemp.step] = 1;
                progKeyTemp.mouseButton[progKeyTemp.step] = (byte)wParam;
                progKeyTemp.status[progKeyTemp.step] = (byte)state;
                progKeyTemp.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            // The lit button is wParam shifted right by one: codes 0 and 1 share _progKb[0], and
            // codes 2 and 3 share _progKb[1].
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if ((byte)state == 1)
                {
                    _progKb[(byte)wParam >> 1].IsMouseDown = true;
                }
                else
                {
                    _progKb[(byte)wParam >> 1].IsMouseDown = false;
                }
            }));
        }

        /// <summary>
        /// Rebuilds ProgList in step order, one ProgStep per stored step. Callers check for step
        /// &gt; 0 first, because an empty macro throws here.
        /// </summary>
        private void ProgShow(ProgKey keyProg)
        {
            if (keyProg.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < keyProg.step; i++)
                {
                    ProgList.Add(new ProgStep(keyProg, i));
                }
            }
            else
            {
                throw new Exception("宏按键的步数最少为1");
            }
        }

        /// <summary>
        /// Turns recorded timestamps into gaps between neighbouring steps, walking from the end
        /// down so each step still subtracts its neighbour's original value. Step 0 is left
        /// as recorded. Example: delays 0, 12, 40, 95 become 0, 12, 28, 55.
        /// </summary>
        private void StepCalc()
        {
            for (int i = (progKeyTemp.step - 1); i > 0; i--)
            {
                progKeyTemp.interval[i] = progKeyTemp.interval[i] - progKeyTemp.interval[i - 1];
            }
        }

        /// <summary>
        /// Saves the macro for the current key and queues it for the device; without a connection
        /// it does nothing. It lowers MainWindowViewModel's EnabledLevel on entry. It raises the
        /// level again here only when nothing was written and the level is below zero.
        /// </summary>
        private void PageSave()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey progResult = null;
                // A recording is used when it has steps and every press was released, and its roll
                // delay is raised to at least 1 whether roll is on or not. Otherwise the stored
                // macro is used, and its rollDelay changes only when roll is on.
                if ((progKeyTemp != null) && (progKeyTemp.step > 0) && (progKeyTemp.downCnt <= progKeyTemp.upCnt))
                {
                    progKeyTemp.isRoll = IsRoll;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    progKeyTemp.rollDelay = RollDelay;
                    progResult = progKeyTemp;
                }
                else if ((progKey != null) && (progKey.step > 0))
                {
                    progKey.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        progKey.rollDelay = RollDelay;
                    }
                    progResult = progKey;
                }
                bool isKeyInvalid = false;
                if ((progResult != null) && (progResult.step > 0))
                {
                    // The old mode and macro are kept so the table can be restored if the new
                    // total is too large.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[
                        FullKeyProgViewModel.Instance.curPhyRow,
                        FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[
                        FullKeyProgViewModel.Instance.curPhyRow,
                        FullKeyProgViewModel.Instance.curPhyCol].prog;
                    // Mode 1 and the new macro are written before the count, so that the total
                    // reflects the table including this key's new macro.
                    NavigationViewModel.Instance.fullKeyProg.key[
                        FullKeyProgViewModel.Instance.curPhyRow,
                        FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[
                        FullKeyProgViewModel.Instance.curPhyRow,
                        FullKeyProgViewModel.Instance.curPhyCol].prog = progResult;
                    // The total across all keys is checked against the same 800-step limit. Over
                    // it, the key gets its previous mode and macro back rather than being written.
                    ushort dispSize = FullKeyProgViewModel.Instance.UpdateAllStep();
                    if (dispSize > 800)
                    {
                        isKeyInvalid = true;
                        NavigationViewModel.Instance.fullKeyProg.key[
                            FullKeyProgViewModel.Instance.curPhyRow,
                            FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[
                            FullKeyProgViewModel.Instance.curPhyRow,
                            FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        // The total is counted again after the restore, so it matches the old
                        // table.
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show("按键宏的步数超过800", "提示");
                    }
                    else
                    {
                        FullKeyProgViewModel.Instance.Key_ModReset(
                            FullKeyProgViewModel.Instance.curPhyRow,
                            FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(
                            FullKeyProgViewModel.Instance.curPhyRow,
                            FullKeyProgViewModel.Instance.curPhyCol);
                        // Header packet in the current send slot. Bytes 0 and 1 are 0x08 and 0x03,
                        // bytes 3 and 4 are row and column, and bytes 18 and 19 hold the total,
                        // low byte first. For a total of 300, byte 18 is 0x2C and byte 19 is 1.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 0] = 0x08;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 1] = 0x03;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 18] = (byte)dispSize;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 19] = (byte)(dispSize >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 2] = 0;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        // Byte 5 is the lock value shifted left by four with bit 0 set: a lock
                        // value of 1 gives 0x11, and 0 gives 0x01.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 5] =
                                    (byte)(NavigationViewModel.Instance.fullKeyProg.key[
                                        FullKeyProgViewModel.Instance.curPhyRow,
                                        FullKeyProgViewModel.Instance.curPhyCol].locked << 4 | 0x01);
                        // Bytes 6 and 7 carry the step count low byte first, byte 8 the roll flag,
                        // and bytes 10 and 11 the roll delay. step is above zero on this path, so
                        // this block always runs.
                        if (progResult.step > 0)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 6] = (byte)progResult.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 7] = (byte)(progResult.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 8] = progResult.isRoll;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 10] = (byte)progResult.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 11] = (byte)(progResult.rollDelay >> 8);
                        }
                        // WaitSendBufRoom is called before writeAddr moves on, so the filled slot
                        // is published only after it returns. The index wraps at 512.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr %= 512;

                        int lineCnt;
                        int lastStep;
                        // Any integer modulo 1 is 0, so this branch is taken for every macro:
                        // lineCnt equals step and lastStep is 1, giving one data packet per step.
                        // A 5-step macro sends 5 packets with indexes 0 to 4.
                        if ((progResult.step % 1) == 0)
                        {
                            lineCnt = progResult.step / 1;
                            lastStep = 1;
                        }
                        else
                        {
                            lineCnt = (progResult.step / 1) + 1;
                            lastStep = progResult.step % 1;
                        }
                        for (int i = 0; i < lineCnt; i++)
                        {
                            // Each data packet has these bytes: 0 and 1 are 0x08 and 0x04, 3 and 4
                            // the packet count, 5 and 6 this packet's index, 7 the step count of
                            // the last packet. Bytes 8 and 9 are column and row, the reverse of
                            // the header's order, and 10 and 11 the macro's total steps.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 0] = 0x08;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 1] = 0x04;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 2] = 0;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 3] = (byte)lineCnt;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 4] = (byte)(lineCnt >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 5] = (byte)i;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 7] = (byte)lastStep;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 10] = (byte)progResult.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                sendBuf.data[
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 11] = (byte)(progResult.step >> 8);
                            int bufLineCnt;
                            // Only the last packet uses lastStep. With lastStep 1, every packet
                            // holds one step, and lineStep equals i because j stays 0.
                            if (i == (lineCnt - 1))
                            {
                                bufLineCnt = lastStep;
                            }
                            else
                            {
                                bufLineCnt = 1;
                            }
                            for (int j = 0; j < bufLineCnt; j++)
                            {
                                int lineStep = i + j;
                                // Each step fills an 8-byte block from byte 12: bytes 12 and 13
                                // hold the interval low byte first, 16 the type and 19 the status.
                                // Only the low 16 bits of the interval are sent, so 70000 goes out
                                // as 4464.
                                int dataJ = j * 8;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                    sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                    hidDev.sendBuf.writeAddr, 12 + dataJ] = (byte)progResult.interval[lineStep];
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                    sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                    hidDev.sendBuf.writeAddr, 13 + dataJ] = (byte)(progResult.interval[lineStep] >> 8);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                    sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                    hidDev.sendBuf.writeAddr, 16 + dataJ] = progResult.type[lineStep];
                                // A type 0 step sends column and row in bytes 17 and 18. A type 1
                                // step sends the mouse button in byte 17 and leaves byte 18 as the
                                // slot already held.
                                if (progResult.type[lineStep] == 0)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                        sendBuf.data[
                                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                        hidDev.sendBuf.writeAddr, 17 + dataJ] = progResult.keyCol[lineStep];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                        sendBuf.data[
                                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                        hidDev.sendBuf.writeAddr, 18 + dataJ] = progResult.keyRow[lineStep];
                                }
                                else if (progResult.type[lineStep] == 1)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                        sendBuf.data[
                                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                        hidDev.sendBuf.writeAddr, 17 + dataJ] = progResult.mouseButton[lineStep];
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                                    sendBuf.data[
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                    hidDev.sendBuf.writeAddr, 19 + dataJ] = progResult.status[lineStep];
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr++;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr %= 512;
                        }
                        // ReloadKey runs only on the successful path, after all packets are
                        // queued.
                        FullKeyProgViewModel.Instance.ReloadKey(
                            FullKeyProgViewModel.Instance.curPhyRow,
                            FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    // Having nothing valid to save counts as invalid, so EnabledLevel can be
                    // restored below.
                    isKeyInvalid = true;
                }
                if (isKeyInvalid && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        /// <summary>
        /// ms is created unsignalled before the thread starts, so the worker blocks at once until
        /// recording sets it. The thread runs at Highest priority.
        /// </summary>
        private void StartDataThread()
        {
            ms = new ManualResetEvent(false);
            progDataThread = new Thread(ThreadCallback);
            progDataThread.Priority = ThreadPriority.Highest;
            progDataThread.Start();
        }

        /// <summary>
        /// Worker loop that drains the three hook buffers. Each pass waits on ms, then takes at
        /// most one entry from each non-empty buffer in turn: key events, on-screen key clicks,
        /// then mouse clicks. It sleeps 1 ms only when all three are empty, so a burst is read
        /// without pauses. Read indexes wrap at MAX_PROG_STEP, matching the writers.
        /// </summary>
        private void ThreadCallback()
        {
            while (true)
            {
                ms.WaitOne();
                // The field is copied once per pass, so a stop that sets hook to null mid-pass
                // still leaves this pass with the whole object.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Entries of other types are skipped but still consumed. The entry's
                        // wParam field is passed as the message status, and its hwnd field as the
                        // key code.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            ProgKeyAdd(
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ProgMouseAdd(
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        MouseClickAdd(
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if ((hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr)
                        && (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr)
                        && (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr))
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

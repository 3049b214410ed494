/*
 * Records a key sequence for the selected key of a connected keyboard, lets the user edit the gaps
 * between steps, and writes the result both into the in-memory key table and to the device.
 * Turning IsRecording on installs a keyboard Hook and sets mEvent. A thread started by the OPEN
 * page command then drains the hook's two FIFOs and hands each event to KeyAction or MouseAction,
 * which append press and release steps to tmpProg on the UI thread. Turning recording off turns
 * tmpProg's absolute times into gaps shown in ProgList, or falls back to the stored program
 * curProg. SAVE turns the listed intervals back into cumulative times, updates the key record and
 * queues a header packet plus step packets into the device's HID send ring buffer.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using Helpers;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// Shares state with MixEnterViewModel (selected key, its meb grid of cells) and
    /// NavigationViewModel (connection list, key table), both reached through their Instance
    /// singletons.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        /// <summary>
        /// Number of program steps packed into each data packet in SendProgData; each step takes 8
        /// bytes from offset 12.
        /// </summary>
        private const int WORDS_PER_PROG_CMD = 1;
        /// <summary>
        /// Slot count of the device's send ring buffer; SendProgData wraps writeAddr with it after
        /// each packet, so slot 511 is followed by slot 0.
        /// </summary>
        private const int HID_BUF_QUEUE = 512;
        /// <summary>
        /// Cap on the steps KeyAction and MouseAction store in tmpProg. It matches the capacity of
        /// 800 used when IsRecording creates tmpProg, so step indexes stay within 0..799.
        /// </summary>
        private const int MAX_PROG_STEP = 800;

        private static ME_CustomViewModel _instance = null;
        /// <summary>
        /// Created on first read; the setter lets other code replace the shared instance, and later
        /// reads then return the replacement.
        /// </summary>
        public static ME_CustomViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_CustomViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// Starts with an empty step list; curProg, tmpProg, hook, the copy thread and its event
        /// stay null until the OPEN command and a recording create them.
        /// </summary>
        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<LT64.ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }

        private ObservableCollection<ME_CustomStep> _progList;
        /// <summary>
        /// Steps shown to the user, one ME_CustomStep per program step. SaveCustomProg reads each
        /// step's Interval text back by index, so the list's order and count must match the program
        /// being saved.
        /// </summary>
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get
            {
                return _progList;
            }
            set
            {
                _progList = value;
                RaisePropertyChangedEvent("ProgList");
            }
        }

        private byte _isRoll = 0;
        /// <summary>
        /// 1 turns repeat playback on, 0 off. Switching it to 1 while RollDelay is 0 substitutes
        /// 30, so enabling roll from a zero delay gives 30.
        /// </summary>
        public byte IsRoll
        {
            get
            {
                return _isRoll;
            }
            set
            {
                _isRoll = value;
                if ((_isRoll == 1) && (RollDelay == 0))
                {
                    RollDelay = 30;
                }
                RaisePropertyChangedEvent("IsRoll");
            }
        }

        private uint _rollDelay = 200;
        /// <summary>
        /// Pause before a rolled program repeats, as the user enters it. SaveCustomProg adds the
        /// last step's absolute time to it before storing, and OPEN subtracts that time again.
        /// </summary>
        public uint RollDelay
        {
            get
            {
                return _rollDelay;
            }
            set
            {
                // Convert.ToUInt16 throws OverflowException above 65535, so although the field is
                // a uint only 0..65535 can be set through this property.
                _rollDelay = System.Convert.ToUInt16(value);
                RaisePropertyChangedEvent("RollDelay");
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
                RaisePropertyChangedEvent("IsRightOpen");
            }
        }

        private string _totalDelay = "时  间：";
        /// <summary>
        /// Text of the delay panel. RightMenuOpen_Execute resets it to this starting text, and
        /// APPLY_DELAY copies what it holds into every interval after the first. At save time each
        /// interval must parse as an unsigned whole number, or TryProgFlagChange returns false and
        /// nothing is saved.
        /// </summary>
        public string TotalDelay
        {
            get
            {
                return _totalDelay;
            }
            set
            {
                _totalDelay = value;
                RaisePropertyChangedEvent("TotalDelay");
            }
        }

        private bool _isTipShow = false;
        public bool IsTipShow
        {
            get
            {
                return _isTipShow;
            }
            set
            {
                _isTipShow = value;
                RaisePropertyChangedEvent("IsTipShow");
            }
        }

        private bool _progFullTipShow = false;
        /// <summary>
        /// Set by KeyAction and MouseAction when tmpProg already holds MAX_PROG_STEP steps and
        /// another event arrives; cleared when recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get
            {
                return _progFullTipShow;
            }
            set
            {
                _progFullTipShow = value;
                RaisePropertyChangedEvent("ProgFullTipShow");
            }
        }

        private bool _isRecording = false;
        /// <summary>
        /// The setter does nothing when the value is unchanged, so repeated assignments of false
        /// (from OPEN or UnloadedCmd) neither resend HOOK_ED_CMD nor rebuild the list.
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
                    if (_isRecording == true)
                    {
                        // Starting discards the shown list and MixEnterViewModel's step flags and
                        // creates a fresh program, so a new recording never appends to an earlier
                        // one.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        tmpProg = new LT64.ME_Custom(800);
                        // Clears a CLOSE left over from before, so this recording is shown when it
                        // stops.
                        isChangeKey = false;
                        // The device is told about the hook session only when a connection is
                        // selected and has a HID device; recording runs either way.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }

                        // The hook is installed before mEvent is set, so the copy thread finds a
                        // hook to drain. mEvent exists only after OPEN has started the copy
                        // thread, so recording must not start before OPEN.
                        hook = new Hook(HookMode.KB);
                        mEvent.Set();
                    }
                    else
                    {
                        // Removes the hook and closes the gate; the copy thread blocks at WaitOne
                        // on its next pass. That thread reads the hook field into a local first,
                        // so a pass already running finishes with the old hook.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            mEvent.Reset();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }

                        // A recording is accepted only if it has steps and every stored press got
                        // its release, downCnt <= upCnt. Example: A down, B down, A up gives 2
                        // downs and 1 up, so it is rejected and curProg is shown again.
                        if (isChangeKey == false)
                        {
                            if ((tmpProg.step > 0) && (tmpProg.downCnt <= tmpProg.upCnt))
                            {
                                // Order matters: normalizationDelay turns absolute times into gaps
                                // first, then m768_exchg_delay_data zeroes the first gap and
                                // rebuilds ProgList from the result.
                                normalizationDelay(tmpProg);
                                m768_exchg_delay_data(tmpProg);
                                MixEnterViewModel.Instance.ProgFlagInit(tmpProg);
                            }
                            else
                            {
                                // If the stored program has no steps, the list cleared when
                                // recording started stays empty.
                                if (curProg.step > 0)
                                {
                                    m768_exchg_delay_data(curProg);
                                    MixEnterViewModel.Instance.ProgFlagInit(curProg);
                                }

                                // Runs for every rejected or empty recording, whether or not
                                // curProg had steps.
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            // CLOSE set this flag: the recording is dropped without touching
                            // ProgList, and the flag is cleared for the next session.
                            isChangeKey = false;
                        }
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChangedEvent("IsRecording");
                }
            }
        }

        /// <summary>
        /// Routes page load through OPEN, so loading reads the selected key's stored program and,
        /// the first time, starts the copy thread.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        public RelayCommand RightMenuOpen { get; set; }
        /// <summary>
        /// Opens the delay panel only when a program is listed and no recording is running,
        /// resetting the panel text first.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "时  间：";
                IsRightOpen = true;
            }
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stopping the recording comes first: it removes the hook and may refill ProgList,
            // which the later Clear empties, so the next OPEN, which only appends, starts from an
            // empty list.
            IsRecording = false;
            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if (IsRightOpen == true)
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

        private bool _isMouseHookStop = false;
        /// <summary>
        /// Plain flag; unlike the other properties it raises no change notification.
        /// </summary>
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

        /// <summary>
        /// Current hook while recording, null otherwise. Written by IsRecording on the UI thread
        /// and read by CopyFIFO_Thread.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Set by CLOSE; while true, the next stop of a recording discards what was recorded
        /// instead of showing it.
        /// </summary>
        private bool isChangeKey = false;
        /// <summary>
        /// Clone of the selected key's stored program, taken on OPEN; saved when there is no valid
        /// new recording.
        /// </summary>
        private ME_Custom curProg;
        /// <summary>
        /// Program being recorded, holding absolute times until recording stops. It is null after
        /// OPEN until a recording starts, which SaveCustomProg checks.
        /// </summary>
        private ME_Custom tmpProg;
        private Thread mThread;
        /// <summary>
        /// Gate for the copy thread: set while recording, reset when recording stops.
        /// </summary>
        private ManualResetEvent mEvent;
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an ME_CustomPageCMD member, matched ignoring
            // case. Another type fails the cast, and an unknown name makes Enum.Parse throw
            // ArgumentException.
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:
                    {
                        IsRecording = false;
                        isChangeKey = false;
                        // Takes a Clone of the selected key's program; the key record itself is
                        // replaced only by SaveCustomProg.
                        curProg = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                        // Drops any earlier recording, so a SAVE without a new recording saves
                        // curProg.
                        tmpProg = null;
                        if (curProg.step > 0)
                        {
                            // Appends to ProgList without clearing it first, relying on
                            // UnloadedCmd having emptied it.
                            for (int i = 0; i < curProg.step; i++)
                            {
                                ProgList.Add(new ME_CustomStep(curProg, i, true));
                            }
                            MixEnterViewModel.Instance.ProgFlagInit(curProg);
                            // IsRoll is set before RollDelay, so any 30 substituted by its setter
                            // is overwritten on the next line.
                            IsRoll = curProg.isRoll;
                            if (IsRoll == 1)
                            {
                                // The stored rollDelay is the user's value plus the last step's
                                // absolute time, so subtracting recovers it. Example: step times
                                // 0, 50, 300 and a stored rollDelay of 500 give RollDelay 200.
                                RollDelay = (curProg.rollDelay - curProg.delay[curProg.step - 1]);
                            }
                        }
                        else
                        {
                            IsRoll = 0;
                            RollDelay = 200;    //新创的custom卷轴延时置200ms.
                        }

                       

                        // The copy thread is started once per view model; later OPENs reuse it and
                        // its event.
                        if (mThread == null)
                        {
                            Start_CopyFIFO_Thread();
                        }

                        IsEnabled = true;
                    }
                    break;
                case ME_CustomPageCMD.SAVE:
                    {
                        SaveCustomProg();
                    }
                    break;
                case ME_CustomPageCMD.CLOSE:
                    {
                        IsEnabled = false;
                        // If a recording is still on, stopping it after this discards the
                        // recording.
                        isChangeKey = true;
                    }
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    {
                        if (ProgList.Count > 0)
                        {
                            // The first step never waits, so its interval is forced to 0 while
                            // each later one gets the panel's value. Example: panel text 20 on
                            // three steps gives intervals 0, 20, 20.
                            ProgList[0].Interval = "0";
                            for (int i = 1; i < ProgList.Count; i++)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }
                        IsRightOpen = false;
                    }
                    break;
                case ME_CustomPageCMD.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                    }
                    break;
                default:
                    break;
            }
        }


        /*************  internal  ************/
        void m768_exchg_delay_data(LT64.ME_Custom a)
        {
			// Zeroes the first delay so the first step starts at once, then rebuilds ProgList with
			// one entry per step of a. Callers check step > 0 first, since a program with no steps
			// makes it throw.
			if (a.step > 0)
            {
                a.delay[0] = 0;
                if (ProgList.Count > 0)
                    ProgList.Clear();
                for (int i = 0; i < a.step; i++)
                {
					ProgList.Add(new LT64.ME_CustomStep(a, i, false));
                }
            }
            else
                throw new Exception("step = 0.");
        }

        /// <summary>
        /// Turns the absolute times recorded by the hooks into gaps between steps. It runs from the
        /// end so that each subtraction still reads the absolute value of the step before it.
        /// Example: delays 100, 150, 400 become 100, 50, 250. Only indices from 1 upward are
        /// changed. Index 0 is set to 0 later by m768_exchg_delay_data.
        /// </summary>
        void normalizationDelay(ME_Custom tmp)
        {
            // The loop stops at index 1, so with 0 or 1 steps nothing changes.
            for (int i = tmp.step - 1; i > 0; i--)
            {
                tmp.delay[i] -= tmp.delay[i - 1];
            }
        }

        /// <summary>
        /// Turns one hooked keyboard event into a program step. The step is appended on the UI
        /// thread through Dispatcher.Invoke, which blocks the copy thread until done, so events are
        /// stored one at a time in FIFO order.
        /// </summary>
        void KeyAction(uint key_delay, int msg, int key_data, bool IsMouse)
        {
            byte _col, _row;
            // The low byte of key_data indexes KeyList.VK_TO_INDEX; values beyond the table's
            // first dimension are dropped rather than read.
            if ((key_data & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                _col = KeyList.VK_TO_INDEX[key_data & 0xff, 0];
                _row = KeyList.VK_TO_INDEX[key_data & 0xff, 1];

                // EnterDetected gets the full key_data and may change _col and _row, so the table
                // lookup alone is not final.
                KeyList.EnterDetected(key_data, ref _col, ref _row);

                if (KeyList.IsPhyKey(_col, _row) == true)
                {
                    // IsPhyKey checks the pair before this decrement; meb and tmpProg get the
                    // decremented column.
                    _col--;

                    App.Current.Dispatcher.Invoke(
                        () =>
                        {
                            if ((msg == Hook.WM_KEYDOWN) || (msg == Hook.WM_SYSKEYDOWN))
                            {
                                // A press is stored only when the cell is held by neither keyboard
                                // nor mouse, so auto-repeat presses and a second source pressing
                                // the same cell add no step.
                                if ((MixEnterViewModel.Instance.meb[(int)_row, (int)_col].IsKeyDown == false) &&
                                    (MixEnterViewModel.Instance.meb[(int)_row, (int)_col].IsMouseDown == false))
                                {
                                    // downCnt counts even when the program is full, so the downCnt
                                    // <= upCnt check on stop still sees every accepted press.
                                    tmpProg.downCnt++;
                                    if (tmpProg.step < MAX_PROG_STEP)
                                    {
                                        tmpProg.delay[tmpProg.step] = key_delay;
                                        // Stores _col in row[] and _row in col[]. MouseAction
                                        // keeps the same rule: meb's first index goes in col[] and
                                        // its second in row[].
                                        tmpProg.row[tmpProg.step] = _col;
                                        tmpProg.col[tmpProg.step] = _row;
                                        tmpProg.status[tmpProg.step] = 1;
                                        tmpProg.step++;
                                    }
                                    else
                                    {
                                        ProgFullTipShow = true;
                                    }
                                }
                                // The held flag is set even for repeat presses, so the cell stays
                                // held until its release.
                                if (IsMouse == false)
                                {
                                    MixEnterViewModel.Instance.meb[(int)_row, (int)_col].IsKeyDown = true;
                                }
                                else
                                {
                                    MixEnterViewModel.Instance.meb[(int)_row, (int)_col].IsMouseDown = true;
                                }
                            }
                            else if ((msg == Hook.WM_KEYUP) || (msg == Hook.WM_SYSKEYUP))
                            {
                                // A release clears only its own source's flag; while the other
                                // source still holds the cell, no release step is stored. Example:
                                // keyboard and mouse both hold a cell, the keyboard release
                                // returns early, and the later mouse release stores the single
                                // release step.
                                if (IsMouse == false)
                                {
                                    MixEnterViewModel.Instance.meb[(int)_row, (int)_col].IsKeyDown = false;
                                    if (MixEnterViewModel.Instance.meb[(int)_row, (int)_col].IsMouseDown == true)
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    MixEnterViewModel.Instance.meb[(int)_row, (int)_col].IsMouseDown = false;
                                    if (MixEnterViewModel.Instance.meb[(int)_row, (int)_col].IsKeyDown == true)
                                    {
                                        return;
                                    }
                                }
                                // upCnt counts even past the cap, matching downCnt.
                                tmpProg.upCnt++;
                                if (tmpProg.step < MAX_PROG_STEP)
                                {
                                    tmpProg.delay[tmpProg.step] = key_delay;
                                    tmpProg.row[tmpProg.step] = _col;
                                    tmpProg.col[tmpProg.step] = _row;
                                    tmpProg.status[tmpProg.step] = 0;
                                    tmpProg.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }

                        }
                        );
                }
            }
        }

        /// <summary>
        /// Applies KeyAction's recording rules to events from the hook's click FIFO, which already
        /// carry grid coordinates. State 1 is a press and any other value a release; meb is indexed
        /// [col, row] here.
        /// </summary>
        void MouseAction(uint key_delay, byte state, byte row, byte col)
        {
            App.Current.Dispatcher.Invoke(
                () =>
                {
                    if (state == 1)
                    {
                        if ((MixEnterViewModel.Instance.meb[(int)col, (int)row].IsKeyDown == false) &&
                            (MixEnterViewModel.Instance.meb[(int)col, (int)row].IsMouseDown == false))
                        {
                            tmpProg.downCnt++;
                            if (tmpProg.step < MAX_PROG_STEP)
                            {
                                tmpProg.delay[tmpProg.step] = key_delay;
                                tmpProg.row[tmpProg.step] = row;
                                tmpProg.col[tmpProg.step] = col;
                                tmpProg.status[tmpProg.step] = 1;
                                tmpProg.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        MixEnterViewModel.Instance.meb[(int)col, (int)row].IsMouseDown = true;
                    }
                    else
                    {
                        MixEnterViewModel.Instance.meb[(int)col, (int)row].IsMouseDown = false;
                        if (MixEnterViewModel.Instance.meb[(int)col, (int)row].IsKeyDown == true)
                        {
                            return;
                        }
                        tmpProg.upCnt++;
                        if (tmpProg.step < MAX_PROG_STEP)
                        {
                            tmpProg.delay[tmpProg.step] = key_delay;
                            tmpProg.row[tmpProg.step] = row;
                            tmpProg.col[tmpProg.step] = col;
                            tmpProg.status[tmpProg.step] = 0;
                            tmpProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                }
                );

        }
        //Keyboard & Mouse End.

        public void SendProgData(
							LT64.ME_Custom prog_key, 
							byte phy_row, 
							byte phy_col, 
							PROG_CMD prog_cmd)
        {
            // Queues one header packet and then the step packets into the connected device's send
            // ring buffer. Requires conn_index to point at a connection with a non-null hidDev.
            // The header holds the command at byte 2 and the GetAllStep total at 3-4. It also
            // holds the key's column and row at 5-6, its lock, mode, RGB flag and color at 7-12,
            // isRoll at 13, rollDelay at 14-17 and this program's step count at 18-19, multi-byte
            // values low byte first.
            ushort leadHeaderSize = MixEnterViewModel.Instance.GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
            // Example: a GetAllStep total of 300 is written as 44 at byte 3 and 1 at byte 4.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)leadHeaderSize;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(leadHeaderSize >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;

            // The key record is indexed [phy_col, phy_row]; SaveCustomProg passes curKeyColNum as
            // phy_col and curKeyRowNum as phy_row.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].isCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].b;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)prog_key.step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(prog_key.step >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = prog_key.isRoll;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)prog_key.rollDelay;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(prog_key.rollDelay >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(prog_key.rollDelay >> 16);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(prog_key.rollDelay >> 24);

            // The filled slot is handed on by advancing writeAddr only after WaitSendBufRoom
            // returns, and the index then wraps at HID_BUF_QUEUE.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= HID_BUF_QUEUE;



            int count, fraction;
            // count is the number of data packets, step divided by WORDS_PER_PROG_CMD rounded up,
            // and fraction is the number of entries in the last one. With WORDS_PER_PROG_CMD at 1,
            // 5 steps give count 5 and fraction 1; with 4 per packet, 10 steps would give count 3
            // and fraction 2.
            if ((prog_key.step % WORDS_PER_PROG_CMD) == 0)
            {
                count = prog_key.step / WORDS_PER_PROG_CMD;
                fraction = WORDS_PER_PROG_CMD;
            }
            else
            {
                count = prog_key.step / WORDS_PER_PROG_CMD + 1;
                fraction = prog_key.step % WORDS_PER_PROG_CMD;
            }

            for (int i = 0; i < count; i++)
            {
                // Each data packet carries the command, the packet count at bytes 3-4, its own
                // index at 5-6, the last packet's entry count at 7, the key at 8-9 and the step
                // count at 10-11.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0A;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)count;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(count >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)fraction;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                int j;
                // Every packet but the last is full; the last carries fraction entries.
                if (i != (count - 1))
                {
                    j = WORDS_PER_PROG_CMD;
                }
                else
                {
                    j = fraction;
                }

                for (int k = 0; k < j; k++)
                {
                    // x is the step index in the program and y the entry's byte offset in the
                    // packet. Each entry takes 8 bytes from offset 12: the delay at 12-15 low byte
                    // first, then col, row and status at 17, 18 and 19.
                    int x = i * WORDS_PER_PROG_CMD + k;
                    int y = k * 8;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + y] = (byte)prog_key.delay[x];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + y] = (byte)(prog_key.delay[x] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + y] = (byte)(prog_key.delay[x] >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + y] = (byte)(prog_key.delay[x] >> 24);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + y] = prog_key.col[x];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + y] = prog_key.row[x];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + y] = prog_key.status[x];
                }

                // Same hand-off as the header: wait for room, advance, wrap.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= HID_BUF_QUEUE;
            }
        }

        /// <summary>
        /// Saves the program for the selected key when a device connection is selected, and does
        /// nothing otherwise. A balanced new recording in tmpProg takes priority over the stored
        /// clone curProg. The listed intervals become absolute times again and the roll settings
        /// are added. The key record is then updated and the program sent with PROG_SINGE_SET
        /// before the key is redrawn.
        /// </summary>
        void SaveCustomProg()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered on entry. The failure paths below raise it again only
                // when it has gone below zero, and the save path leaves it lowered.
                MainWindowViewModel.Instance.EnabledLevel--;
                LT64.ME_Custom chg_prog = null;
                // Same acceptance rule as stopping a recording: steps present and downCnt <=
                // upCnt.
                if ((tmpProg != null) && (tmpProg.step > 0) && (tmpProg.downCnt <= tmpProg.upCnt))
                {
                    // A non-numeric or out-of-range interval aborts the whole save, though delays
                    // before the bad entry have already been rewritten.
                    if (!TryProgFlagChange(tmpProg))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        return;
                    }
                    tmpProg.isRoll = IsRoll;
                    // RollDelay is raised to at least 1 for a new recording even when roll is off.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    // Stores the roll delay as an absolute time after the last step. Example:
                    // intervals 0, 50, 250 give times 0, 50, 300; with RollDelay 200, rollDelay
                    // becomes 500.
                    tmpProg.rollDelay = RollDelay + tmpProg.delay[tmpProg.step - 1];
                    chg_prog = tmpProg;
                }
                else if ((curProg != null) && (curProg.step > 0))
                {
                    if (!TryProgFlagChange(curProg))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        return;
                    }
                    curProg.isRoll = IsRoll;
                    // For the stored program the roll time is recomputed only when roll is on;
                    // otherwise curProg keeps the rollDelay it was cloned with.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        curProg.rollDelay = RollDelay + curProg.delay[curProg.step - 1];
                    }
                    chg_prog = curProg;
                }

                if ((chg_prog != null) && (chg_prog.step > 0))
                {
                    // The key record gets lock 0, mode 5, this program with isMulti 1,
                    // MixEnterViewModel's RGB flag and color, and the roll settings, all before
                    // SendProgData reads them.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked =
                        0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode =
                        5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom =
                        chg_prog;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti =
                        1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB =
                        MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r =
                        MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g =
                        MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b =
                        MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll =
                        IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay =
                        chg_prog.rollDelay;

                    // Must come after the key record is updated, since the header takes lock, mode
                    // and color from that record.
                    SendProgData(chg_prog, MixEnterViewModel.Instance.curKeyRowNum, MixEnterViewModel.Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET);

                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else
                {
                    // Neither program had steps, so nothing is sent.
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds absolute step times from the listed intervals: each delay is the sum of the
        /// intervals up to and including its step. Example: intervals 0, 50, 250 give 0, 50, 300.
        /// Convert.ToUInt32 throws FormatException for non-numeric text and OverflowException for
        /// negative or too-large numbers. progKey.delay needs at least as many entries as ProgList.
        /// </summary>
        void m768_ProgFlag_Change(LT64.ME_Custom progKey)
        {
            for (int i = 0; i < ProgList.Count; i++)
            {
                progKey.delay[i] = 0; //等待间隔时间全清除.
                if (i > 0)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        progKey.delay[i] += System.Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    progKey.delay[i] = System.Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }
        /// <summary>
        /// Returns false instead of throwing for the two conversion failures; any other exception
        /// still reaches the caller.
        /// </summary>
        bool TryProgFlagChange(LT64.ME_Custom progKey)
        {
            try
            {
                m768_ProgFlag_Change(progKey);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }
        //Keyboard & Mouse Hook.

        void Start_CopyFIFO_Thread()
        {
            // The event starts unsignaled, so the new thread blocks until a recording sets it; the
            // thread runs at highest priority.
            mEvent = new ManualResetEvent(false);
            mThread = new Thread(CopyFIFO_Thread);
            mThread.Priority = ThreadPriority.Highest;
            mThread.Start();
        }

        /// <summary>
        /// Runs for the life of the process: waits on mEvent, handles at most one entry from each
        /// of the hook's two FIFOs per pass, then sleeps 1 ms.
        /// </summary>
        void CopyFIFO_Thread()
        {
            while (true)
            {
                mEvent.WaitOne();
                // The local copy keeps one hook object for the whole pass, even if a stop sets the
                // field to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only type 0 entries are passed on, though every entry is consumed. The
                        // entry's wParam becomes the message, and its hwnd field carries the key
                        // data.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            KeyAction(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                    hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                    hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                                    false);
                        }
                        hook.hookFIFO.readAddr++;
                        // Both read indexes wrap at the hook's own MAX_PROG_STEP, not at this
                        // class's constant.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Click entries already hold row and column and go straight to
                        // MouseAction.
                        MouseAction(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                    hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                }

                Thread.Sleep(1);
            }
        }
        
    }
}

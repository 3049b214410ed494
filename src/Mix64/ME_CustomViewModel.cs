/*
 * Records, edits and saves a macro of timed key and mouse press and release steps for the
 * currently selected key, then sends it to the connected device. Entering recording clears the
 * list, tells the device to start hooking and opens the gate of a background thread. That thread
 * drains the hook's FIFOs into tmp_prog on the UI dispatcher. Leaving recording turns the recorded
 * timestamps into per-step gaps and shows them in ProgList. Saving turns the edited intervals back
 * into cumulative delays, stores them on the key and streams header and step packets into the
 * device's 512-slot send ring.
 */
using Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// View model for a single key's macro editor. Page commands (OPEN, SAVE, CLOSE, APPLY_DELAY,
    /// CANCEL_DELAY) arrive as strings through PageCmd_Execute, and recording is switched on and
    /// off through IsRecording.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        #region "单键宏"
        private static ME_CustomViewModel instance;
        /// <summary>
        /// Creates the shared instance on first read. The setter lets another instance replace it.
        /// </summary>
        public static ME_CustomViewModel Instance					//singleton pattern
        {
            get
            {
                if (instance == null)
                {
                    instance = new ME_CustomViewModel();
                }
                return instance;
            }
            set
            {
                ME_CustomViewModel.instance = value;
            }
        }

        /// <summary>
        /// Only the list and the delay-popup command are set up here; the hook thread and its gate
        /// are made later, on the first OPEN.
        /// </summary>
        public ME_CustomViewModel()
        {
            this.ProgList = new ObservableCollection<ME_CustomStep>();
            this.RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }

        ObservableCollection<ME_CustomStep> _ProgList;
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return _ProgList; }
            set
            {
                _ProgList = value;
                OnPropertyChanged("ProgList");
            }
        }

        byte islocked;
        /// <summary>
        /// Byte flag where 1 means the macro repeats. It is backed by islocked, which
        /// PorgramSettingSave also reads directly.
        /// </summary>
        public byte IsRoll
        {
            get { return islocked; }
            set
            {
                islocked = value;
                // Turning repeat on with a zero gap gives a default gap of 30, so a looping macro
                // does not start with no pause between runs.
                if (islocked == 1)
                {
                    if (RollDelay == 0)
                    {
                        RollDelay = 30;
                    }
                }
                OnPropertyChanged("IsRoll");

            }
        }

        uint rollDelay = 200;
        /// <summary>
        /// Gap added after the last step when the macro repeats; it starts at 200.
        /// </summary>
        public uint RollDelay
        {
            get { return rollDelay; }
            set
            {
                // Convert.ToUInt16 throws OverflowException for values above 65535, so the field
                // only ever holds 0 to 65535 even though its type is uint.
                rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        private bool _IsRightOpen = false;
        public bool IsRightOpen
        {
            get { return _IsRightOpen; }
            set
            {
                _IsRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }
        private string totalDelayText = "200";
        /// <summary>
        /// Text entered in the delay popup; APPLY_DELAY copies it into every step after the first,
        /// and it is only parsed as a number when the macro is saved.
        /// </summary>
        public string TotalDelay
        {
            get { return totalDelayText; }
            set
            {
                totalDelayText = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        private bool _IsTipShow = false;
        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set
            {
                _IsTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }


        private bool _ProgFullTipShow = false;
        /// <summary>
        /// Set when a press or release arrives after 800 steps are already stored; it is cleared
        /// when recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set
            {
                _ProgFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }

        private bool isRecord = false;
        /// <summary>
        /// Setting the same value again does nothing, so the start and stop sequences below run
        /// only on a real change.
        /// </summary>
        public bool IsRecording
        {
            get { return isRecord; }
            set
            {
                if (isRecord != value)
                {
                    isRecord = value;
                    if (isRecord == true)
                    {
                        //进入录制模式
                        if (this.ProgList.Count > 0)
                        {
                            // A new recording replaces the shown steps entirely instead of adding
                            // to them.
                            this.ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();

                        // Recording buffer with room for 800 steps, the same limit that KeyProc
                        // and ClickKeyboardProc check before writing a step.
                        tmp_prog = new ME_Custom((ushort)800);
                        IsRecordStop = false;
                        // The device is told to start hooking only when a connection is selected
                        // and it has a HID device; otherwise recording goes on locally.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // A new Hook is created for each recording. HookProc reads this field on
                        // every pass, so the new hook's FIFOs are picked up without restarting the
                        // thread.
                        this.hook = new Hook(HookMode.KB);
                        // Opens the gate that HookProc waits on. thread_handle is created by
                        // CreateThread during OPEN, so OPEN must have run before recording starts.
                        thread_handle.Set();
                    }
                    else
                    {
                        //退出录制模式，停止录制，存储宏
                        if (this.hook != null)
                        {
                            // The hook is cleared and dropped before the gate is reset. HookProc
                            // works on its own copy of the reference, so an event it is already
                            // handling still finishes.
                            this.hook.HookClear();
                            this.hook = null;
                            // Resetting the gate makes HookProc block at WaitOne until the next
                            // recording starts.
                            thread_handle.Reset();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // IsRecordStop is set by CLOSE. In that case the recording is thrown away
                        // and only the flag is reset, so closing the page does not load a
                        // half-finished take into the list.
                        if (!IsRecordStop)
                        {
                            // A take is kept only if it has steps and no more presses than
                            // releases. A key pressed but not yet released when recording stops
                            // makes downCnt larger, and the take is dropped.
                            if (tmp_prog.step > 0 && tmp_prog.downCnt <= tmp_prog.upCnt)
                            {
                                // FixDelay has to run before ReloadRecordList, because the list
                                // shows gaps while the hook stored absolute timestamps.
                                FixDelay();
                                ReloadRecordList(tmp_prog);
                                MixEnterViewModel.Instance.ProgFlagInit(tmp_prog);
                            }
                            else
                            {
                                // When a take is rejected, the list is rebuilt from the macro
                                // loaded at OPEN, so the user gets the previous steps back instead
                                // of an empty list.
                                if (curProg.step > 0)
                                {
                                    ReloadRecordList(curProg);
                                    MixEnterViewModel.Instance.ProgFlagInit(curProg);
                                }
                                // Clears the held-key state left over from the rejected take.
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            IsRecordStop = false;
                        }
                        // The macro-full tip only applies to the recording that just ended.
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        #region 其他函数
        /// <summary>
        /// Each time the page loads, the tip is hidden and the OPEN command runs, which loads the
        /// selected key's macro.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsTipShow = false;
            this.PageCmd.Execute(ME_CustomPageCMD.OPEN.ToString());
        }

        /// <summary>
        /// 弹出延时设置
        /// </summary>
        RelayCommand _RightMenuOpen = null;
        public RelayCommand RightMenuOpen
        {
            get
            {
                return _RightMenuOpen;
            }
            set
            {
                _RightMenuOpen = value;
            }
        }
        /// <summary>
        /// The delay popup opens only when there are steps to change and nothing is being recorded.
        /// Its text is reset to 200 on each open.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!this.IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "200";
                IsRightOpen = true;
            }
        }
        /// <summary>
        /// Tears the page down in a fixed order. Stopping recording first runs the stop sequence of
        /// IsRecording, which may rebuild ProgList, so the list is cleared only after that.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            this.IsRecording = false;
            // Deselects the edited key and redraws it, so the key grid no longer shows it as
            // chosen.
            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }

            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }

            // Only the repeat flag is reset; RollDelay keeps its value until the next OPEN sets it
            // again.
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
        }
        #endregion

        #region 录制相关操作
        /// <summary>
        /// Copy of the selected key's stored macro, taken at OPEN. Its delays are cumulative times,
        /// the same form that PorgramSettingSave stores.
        /// </summary>
        private ME_Custom curProg = null;
        /// <summary>
        /// Buffer of the current or last recording. It is null after OPEN until recording starts,
        /// and PorgramSettingSave checks for null before using it.
        /// </summary>
        private ME_Custom tmp_prog = null;
        /// <summary>
        /// Source of the raw input events for the running recording; it is null while nothing is
        /// being recorded.
        /// </summary>
        public Hook hook = null;
        bool IsMouseStop = false;
        public bool IsMouseHookStop
        {
            get { return IsMouseStop; }
            set
            {
                IsMouseStop = value;
            }
        }

        Thread thread = null;
        /// <summary>
        /// Gate between recording state and HookProc: it is set while recording and reset
        /// otherwise.
        /// </summary>
        ManualResetEvent thread_handle = null;

        /// <summary>
        /// Set by CLOSE so that the next stop of recording discards the take; the stop path clears
        /// it again.
        /// </summary>
        bool IsRecordStop = false;

        /// <summary>
        /// The parameter is a command name matched to ME_CustomPageCMD with ignoreCase true. A name
        /// that is not in the enum makes Enum.Parse throw ArgumentException.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:
                    IsRecording = false;
                    IsRecordStop = false;
                    // Takes a Clone() of the macro stored for the key at the current column and
                    // row. Edits work on curProg, and the key's entry is only replaced in
                    // PorgramSettingSave.
                    curProg = NavigationViewModel.Instance.mixEnter.key[(int)MixEnterViewModel.Instance.curKeyColNum, (int)MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();

                    tmp_prog = null;
                    // Entries are appended, so this relies on ProgList having been cleared before,
                    // as UnloadedCmd_Execute does.
                    if (curProg.step > 0)
                    {
                        for (int i = 0; i < curProg.step; i++)
                        {
                            this.ProgList.Add(new ME_CustomStep(curProg, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(curProg);
                        IsRoll = curProg.isRoll;

                        // Undoes what saving adds: the stored rollDelay is the gap plus the time
                        // of the last step. Example: rollDelay 500 with the last step at 300 gives
                        // back RollDelay 200.
                        if (IsRoll == 1)
                        {
                            RollDelay = curProg.rollDelay - Convert.ToUInt32(curProg.delay[curProg.step - 1]);
                        }
                    }
                    else
                    {
                        // A key with no macro starts with repeat off and the default gap of 200.
                        IsRoll = 0;
                        RollDelay = 200;
                    }
                    // The hook thread is created once and then kept for later pages; later OPENs
                    // reuse it and its gate.
                    if (thread == null)
                    {
                        CreateThread();
                    }
                    this.IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    PorgramSettingSave();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    this.IsEnabled = false;
                    // Makes the stop path in IsRecording discard the current take instead of
                    // loading it into the list.
                    IsRecordStop = true;
                    break;
                // Gives every step the same gap. Example: TotalDelay "50" over four steps gives
                // intervals 0, 50, 50, 50, which GetRealDelay turns into 0, 50, 100, 150 on save.
                case ME_CustomPageCMD.APPLY_DELAY:
                    for (int i = 0; i < ProgList.Count; i++)
                    {
                        if (i == 0)
                        {
                            // The first step always has interval 0, so the macro starts as soon as
                            // it fires.
                            ProgList[i].Interval = "0";
                        }
                        else
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;
                case ME_CustomPageCMD.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
            }

        }

        /// <summary>
        /// Rebuilds ProgList from a macro whose delays are already gaps. Both callers in this class
        /// check step &gt; 0 before calling, so they never reach the exception below.
        /// </summary>
        void ReloadRecordList(ME_Custom pcustom)
        {
            if (pcustom.step > 0)
            {
                // Zeroing the first delay removes the time between the start of recording and the
                // first event.
                pcustom.delay[0] = 0;
                if (this.ProgList.Count > 0)
                {
                    this.ProgList.Clear();
                }
                for (int i = 0; i < pcustom.step; i++)
                {
                    this.ProgList.Add(new ME_CustomStep(pcustom, i, false));
                }
            }
            else
            {
                throw new Exception("tmp_prog step <= 0");
            }
        }

        /// <summary>
        /// Turns the absolute timestamps recorded by the hook into gaps between steps. It walks
        /// downward so each subtraction still reads the unmodified timestamp of the step before.
        /// Index 0 is not changed. Example: 100,150,400,420 becomes 100,50,250,20, and
        /// ReloadRecordList then sets delay[0] to 0.
        /// </summary>
        void FixDelay()
        {
            for (int i = tmp_prog.step - 1; i > 0; i--)
            {
                tmp_prog.delay[i] -= tmp_prog.delay[i - 1];
            }
        }

        /// <summary>
        /// Turns one keyboard hook event into a recorded step. lParam carries the virtual-key code
        /// in its low byte, and wParam carries the event id.
        /// </summary>
        void KeyProc(uint delay, int wParam, int lParam, bool is_mouse)
        {
            // Codes beyond the lookup table are ignored, so unmapped keys add no step.
            if ((lParam & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                // Column 0 of VK_TO_INDEX gives the physical column and column 1 the row.
                // EnterDetected can change both through ref using the full lParam.
                byte phy_col = KeyList.VK_TO_INDEX[lParam & 0xff, 0];
                byte phy_row = KeyList.VK_TO_INDEX[lParam & 0xff, 1];
                KeyList.EnterDetected(lParam, ref phy_col, ref phy_row);
                if (KeyList.IsPhyKey(phy_col, phy_row))
                {
                    // The column is decremented by one before meb and the step arrays are indexed.
                    phy_col--;
                    // Dispatcher.Invoke runs the body on the UI thread and blocks the hook thread
                    // until it finishes. Events are therefore recorded one at a time, in FIFO
                    // order, on the same thread that updates the bound state.
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        if (wParam == (int)KeyList.EventID.KEYEVENTF_KEYDOWN || wParam == (int)KeyList.EventID.EVENT_MOUSE_L_DOWN)
                        {
                            // A press is recorded only if this key shows neither a key nor a mouse
                            // hold. Auto-repeat presses and a second press of an already held key
                            // add no step, but the hold flag is still set below.
                            if (MixEnterViewModel.Instance.meb[phy_row, phy_col].IsKeyDown == false && MixEnterViewModel.Instance.meb[phy_row, phy_col].IsMouseDown == false)
                            {
                                // downCnt counts presses even after the buffer is full, so the
                                // downCnt <= upCnt check on stop still sees unmatched presses.
                                tmp_prog.downCnt++;
                                // Steps are written at index step, and step is only advanced while
                                // below 800, so the arrays are never written past index 799.
                                if (tmp_prog.step < 800)
                                {
                                    tmp_prog.delay[(int)tmp_prog.step] = delay;
                                    tmp_prog.row[(int)tmp_prog.step] = phy_col;
                                    tmp_prog.col[(int)tmp_prog.step] = phy_row;
                                    tmp_prog.status[(int)tmp_prog.step] = 1;
                                    tmp_prog.step++;
                                }
                                else
                                {
                                    this.ProgFullTipShow = true;
                                }
                            }

                            if (is_mouse)
                            {
                                MixEnterViewModel.Instance.meb[phy_row, phy_col].IsMouseDown = true;
                            }
                            else
                            {
                                MixEnterViewModel.Instance.meb[phy_row, phy_col].IsKeyDown = true;
                            }
                        }
                        else if (wParam == (int)KeyList.EventID.KEYEVENTF_KEYUP || wParam == (int)KeyList.EventID.EVENT_MOUSE_L_UP)
                        {
                            // Each source clears only its own hold flag, and the release is
                            // recorded only when the other source no longer holds the key.
                            // Example: key down, mouse down, key up, mouse up on the same key
                            // records one press and one release.
                            if (is_mouse)
                            {
                                MixEnterViewModel.Instance.meb[phy_row, phy_col].IsMouseDown = false;
                                if (MixEnterViewModel.Instance.meb[phy_row, phy_col].IsKeyDown)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                MixEnterViewModel.Instance.meb[phy_row, phy_col].IsKeyDown = false;
                                if (MixEnterViewModel.Instance.meb[phy_row, phy_col].IsMouseDown)
                                {
                                    return;
                                }
                            }
                            // A release is counted and recorded even without a matching press in
                            // this take, for example for a key held when recording began.
                            tmp_prog.upCnt++;
                            if (tmp_prog.step < 800)
                            {
                                tmp_prog.delay[(int)tmp_prog.step] = delay;
                                tmp_prog.row[(int)tmp_prog.step] = phy_col;
                                tmp_prog.col[(int)tmp_prog.step] = phy_row;
                                tmp_prog.status[(int)tmp_prog.step] = 0;
                                tmp_prog.step++;
                            }
                            else
                            {
                                this.ProgFullTipShow = true;
                            }
                        }

                    }));
                }
            }
        }

        /// <summary>
        /// Same recording rules as KeyProc for events from the hook's clickKeyboardFIFO. Row and
        /// column come ready to use, and state 1 means a press while any other value means a
        /// release.
        /// </summary>
        void ClickKeyboardProc(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (state == 1)
                {
                    // A press already held by key or mouse adds no step, so only the first hold on
                    // a key records a press.
                    if (MixEnterViewModel.Instance.meb[row, col].IsKeyDown == false && MixEnterViewModel.Instance.meb[row, col].IsMouseDown == false)
                    {
                        tmp_prog.downCnt++;
                        if (tmp_prog.step < 800)
                        {
                            tmp_prog.delay[(int)tmp_prog.step] = delay;
                            tmp_prog.row[(int)tmp_prog.step] = row;
                            tmp_prog.col[(int)tmp_prog.step] = col;
                            tmp_prog.status[(int)tmp_prog.step] = 1;
                            tmp_prog.step++;
                        }
                        else
                        {
                            this.ProgFullTipShow = true;
                        }
                    }
                    // Events from this source are tracked with the IsMouseDown flag, even though
                    // they come from a separate FIFO.
                    MixEnterViewModel.Instance.meb[row, col].IsMouseDown = true;
                }
                else
                {
                    MixEnterViewModel.Instance.meb[row, col].IsMouseDown = false;
                    // While the key is still held from the keyboard, the release is not recorded;
                    // that release is recorded later when the key itself is released.
                    if (MixEnterViewModel.Instance.meb[row, col].IsKeyDown)
                    {
                        return;
                    }
                    tmp_prog.upCnt++;
                    if (tmp_prog.step < 800)
                    {
                        tmp_prog.delay[(int)tmp_prog.step] = delay;
                        tmp_prog.row[(int)tmp_prog.step] = row;
                        tmp_prog.col[(int)tmp_prog.step] = col;
                        tmp_prog.status[(int)tmp_prog.step] = 0;
                        tmp_prog.step++;
                    }
                    else
                    {
                        this.ProgFullTipShow = true;
                    }
                }
            }));
        }

        //录制完成后发送宏命令
        public void SendProgData(ME_Custom prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Step total across all keys, sent in the header next to this key's own step count.
            ushort all_step = MixEnterViewModel.Instance.GetAllStep();
            // Header packet: bytes 0 and 1 are 8 and 9, byte 2 is the command, bytes 3 and 4 are
            // the all-key step total in little-endian order, and bytes 5 to 12 are the key's
            // position, lock, mode and colour settings.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            // Low byte first. Example: 300 steps gives byte 3 = 44 and byte 4 = 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)all_step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(all_step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].isCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].b;
            // The key's own step count is placed in bytes 18 and 19, also low byte first.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)prog_key.step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(prog_key.step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = prog_key.isRoll;
            // rollDelay fills bytes 14 to 17 as a 32-bit little-endian value. Example: 1234 gives
            // 210, 4, 0, 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(prog_key.rollDelay >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(prog_key.rollDelay >> 16);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(prog_key.rollDelay >> 24);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            // sendBuf is a ring of 512 packets. writeAddr wraps at 512, so each packet first
            // waits for a free slot rather than overwrite entries not yet sent.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            // Each step packet carries one step, so loop_max ends up equal to the step count and
            // loop_end to 1. Example: 5 steps gives five packets, j = 0 to 4.
            int loop_max = 0, loop_end = 0;
            if (prog_key.step % 1 == 0)
            {
                loop_max = (int)prog_key.step / 1;
                loop_end = 1;
            }
            else
            {
                loop_max = (int)prog_key.step / 1 + 1;
                loop_end = prog_key.step % 1;
            }
            for (int j = 0; j < loop_max; j++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                // Step packets use 10 in byte 1 to mark them apart from the header's 9.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 10;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                // The packet count and this packet's index (bytes 3 to 6) let each packet state
                // its own place in the series.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)loop_max;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(loop_max >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)j;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(j >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)loop_end;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                // The last packet carries loop_end steps and every other packet carries one.
                int loop_max2 = 0;
                if (j != loop_max - 1)
                {
                    loop_max2 = 1;
                }
                else
                {
                    loop_max2 = loop_end;
                }
                for (int x = 0; x < loop_max2; x++)
                {
                    // k is the macro step index for slot x of packet j, and offset moves each slot
                    // 8 bytes further into the packet.
                    int k = j * 1 + x;
                    int offset = x * 8;
                    // Delays go out as 32-bit little-endian values in bytes 12 to 15, followed by
                    // the column, row and press/release status of the step.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = (byte)prog_key.delay[k];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = (byte)(prog_key.delay[k] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + offset] = (byte)(prog_key.delay[k] >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + offset] = (byte)(prog_key.delay[k] >> 24);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = prog_key.col[k];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = prog_key.row[k];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = prog_key.status[k];
                }
                // Every step packet takes its own slot, so a long macro can fill the ring and wait
                // here for room.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }

        /// <summary>
        /// Only runs with a connected device. A complete new recording in tmp_prog is saved in
        /// preference to the macro loaded at OPEN.
        /// </summary>
        void PorgramSettingSave()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered for the save. The early returns and the nothing-to-save
                // path raise it again only when it has gone below zero.
                MainWindowViewModel.Instance.EnabledLevel--;
                ME_Custom item = null;
                // Uses the same completeness rule as stopping recording: steps present and no
                // unmatched presses.
                if (tmp_prog != null && tmp_prog.step > 0 && tmp_prog.downCnt <= tmp_prog.upCnt)
                {
                    // Intervals are parsed from the list text. Text that is not a number or is out
                    // of range cancels the save, leaving the key's stored macro as it was.
                    if (!TryGetRealDelay(tmp_prog))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) { MainWindowViewModel.Instance.EnabledLevel++; }
                        return;
                    }
                    tmp_prog.isRoll = IsRoll;
                    // The repeat gap is raised to at least 1, so a stored rollDelay is always
                    // later than the last step.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    // rollDelay is the time of the last step plus the gap. Example: last step at
                    // 300 with RollDelay 200 stores 500. In this branch it is set whether or not
                    // repeat is on.
                    tmp_prog.rollDelay = RollDelay + Convert.ToUInt32(tmp_prog.delay[tmp_prog.step - 1]);
                    item = tmp_prog;
                }
                else if (curProg != null && curProg.step > 0)
                {
                    if (!TryGetRealDelay(curProg))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) { MainWindowViewModel.Instance.EnabledLevel++; }
                        return;
                    }
                    curProg.isRoll = IsRoll;
                    // For the macro loaded at OPEN, rollDelay is only recomputed when repeat is
                    // on; otherwise the value loaded with it is kept.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        curProg.rollDelay = RollDelay + Convert.ToUInt32(curProg.delay[curProg.step - 1]);
                    }
                    item = curProg;
                }
                if (item != null && item.step > 0)
                {
                    // Stores the macro on the key as mode 5, unlocked, with isMulti 1 and the
                    // colour chosen in MixEnterViewModel, so that SendProgData, which reads these
                    // key fields, sends current values.
                    NavigationViewModel.Instance.mixEnter.key[(int)MixEnterViewModel.Instance.curKeyColNum, (int)MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[(int)MixEnterViewModel.Instance.curKeyColNum, (int)MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[(int)MixEnterViewModel.Instance.curKeyColNum, (int)MixEnterViewModel.Instance.curKeyRowNum].custom = item;
                    NavigationViewModel.Instance.mixEnter.key[(int)MixEnterViewModel.Instance.curKeyColNum, (int)MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[(int)MixEnterViewModel.Instance.curKeyColNum, (int)MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[(int)MixEnterViewModel.Instance.curKeyColNum, (int)MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[(int)MixEnterViewModel.Instance.curKeyColNum, (int)MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[(int)MixEnterViewModel.Instance.curKeyColNum, (int)MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[(int)MixEnterViewModel.Instance.curKeyColNum, (int)MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = islocked;
                    NavigationViewModel.Instance.mixEnter.key[(int)MixEnterViewModel.Instance.curKeyColNum, (int)MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = item.rollDelay;
                    // Row and column are passed in that order to match the SendProgData
                    // parameters, which index the key array as column, row.
                    SendProgData(item, MixEnterViewModel.Instance.curKeyRowNum, MixEnterViewModel.Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET);
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }

        /// <summary>
        /// Only format and overflow errors from parsing are caught. Any other exception reaches the
        /// caller.
        /// </summary>
        private bool TryGetRealDelay(ME_Custom pdata)
        {
            try
            {
                GetRealDelay(pdata);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        /// <summary>
        /// Rebuilds absolute delays from the list's gap texts: each step's delay is the sum of
        /// intervals up to and including its own. Example: intervals 0, 50, 250 give 0, 50, 300.
        /// </summary>
        void GetRealDelay(ME_Custom pdata)
        {
            // The loop runs over ProgList.Count, not pdata.step, so the list and the macro must
            // hold the same number of steps.
            for (int i = 0; i < ProgList.Count; i++)
            {
                pdata.delay[i] = 0;
                if (i > 0)
                {
                    // If a later interval fails to parse, the delays of earlier steps have already
                    // been rewritten by the time the exception leaves.
                    for (int j = 0; j <= i; j++)
                    {
                        pdata.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    pdata.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }

        /// <summary>
        /// Sets up the closed gate and the hook-reading thread. PageCmd_Execute calls this only
        /// while thread is null, so one thread serves every recording.
        /// </summary>
        void CreateThread() //create thread for process hook message
        {
            thread_handle = new ManualResetEvent(false);
            thread = new Thread(HookProc);				//den continus to process hook_struct
            // Highest priority keeps the FIFOs drained while events arrive quickly during
            // recording.
            thread.Priority = ThreadPriority.Highest;
            thread.Start();
        }

        /// <summary>
        /// Endless consumer loop: it waits at the gate, takes at most one entry from each FIFO per
        /// pass, then sleeps for 1 ms.
        /// </summary>
        void HookProc()
        {
            while (true)
            {
                // Blocks here whenever recording is off, because IsRecording resets the gate on
                // stop.
                thread_handle.WaitOne();
                // Reads the field once, so if the stop path sets it to null during a pass, this
                // pass keeps a valid reference.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write indexes mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)              //normal readAddr
                    {
                        // Entries of type 0 are keyboard events; hwnd is passed on as the lParam
                        // that KeyProc decodes.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            KeyProc(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {

                            }
                        }
                        // The read index wraps at MAX_PROG_STEP, the size of the hook's FIFOs.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Clicked-key events are drained at the same rate as hook events, one per
                    // pass.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ClickKeyboardProc(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The short sleep keeps the loop from spinning at full speed while the gate is
                // open and both FIFOs are empty.
                Thread.Sleep(1);
            }

        }
        #endregion

        #endregion "单键宏"
    }
}

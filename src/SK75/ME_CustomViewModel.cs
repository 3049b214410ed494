/*
 * Drives the page that records and edits a key's macro program for the SK75 board. Keyboard events
 * captured by a Hook are drained by a background thread, turned into press and release steps on
 * the UI thread, and shown in ProgList for editing. Opening the page clones the current key's
 * stored program as a backup and starts the thread once. Setting IsRecording to true arms the hook
 * and the device and releases the thread; setting it false stops them and fills ProgList with the
 * new recording or the backup. Saving rebuilds cumulative delays from ProgList, stores the program
 * on the current key, and sends it to the device as a header report followed by one report per
 * step.
 */
namespace RenraDex.Keyboard.SK75
{
    using Helpers;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Windows.Input;
    using System.Windows;
    using static KeyList;

    /// <summary>
    /// A single shared instance is reached through Instance. The constructor is also public, and
    /// the setter lets another object replace the shared one.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        /// <summary>
        /// Lets callers outside the class raise a change notification by property name.
        /// </summary>
        public void NotifyProperty(string name) => OnPropertyChanged(name);
        // VM初始定义，用于在各处调用VM时将VM设置为唯一性
        private static ME_CustomViewModel _Instance = null;
        public static ME_CustomViewModel Instance
        {
            get
            {
                // Created lazily on first read. After that, every read returns the same object
                // until the setter replaces it.
                if (_Instance == null)
                    _Instance = new ME_CustomViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /*
         *INIT初始化集合
         */
        #region 相关变量集合

        private ObservableCollection<ME_CustomStep> _ProgList;
        /// <summary>
        /// Loop flag kept as a byte because it is copied to and from ME_Custom.isRoll and into the
        /// device header. The code tests for 1 as on.
        /// </summary>
        private byte _IsRoll = 0;

        /// <summary>
        /// Pause before the program repeats, in the units of the step delays. 200 is also the value
        /// OPEN sets for a key with no program.
        /// </summary>
        private UInt32 _RollDelay = 200;
        private bool _IsRightOpen = false;
        /// <summary>
        /// Text of the single interval that APPLY_DELAY copies to every step but the first.
        /// </summary>
        private string _TotalDelay = "0";
        /// <summary>
        /// Non-null only while recording. The worker thread reads it on each pass and skips both
        /// FIFOs while it is null.
        /// </summary>
        public Hook hook;
        private bool _IsTipShow = false;
        private bool _ProgFullTipShow = false;
        private bool _IsRecording = false;
        #endregion

        #region 相关逻辑实现
        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }

        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return _ProgList; }
            // Replacing the whole collection raises a notification so bound views pick up the new
            // object. Clear and Add on the existing collection notify through ObservableCollection
            // itself.
            set { _ProgList = value; NotifyProperty("ProgList"); }
        }

        public byte IsRoll
        {
            get
            {
                return _IsRoll;
            }
            set
            {
                _IsRoll = value;
                // Switching looping on while the pause is zero sets it to 30, so turning the loop
                // on never leaves a zero pause. PageSaveFile also raises any pause below 1 to 1
                // before saving.
                if (_IsRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }

                NotifyProperty("IsRoll");
            }
        }
        public UInt32 RollDelay
        {
            get { return _RollDelay; }
            // Stored through Convert.ToUInt16, so a value above 65535 throws OverflowException
            // even though the property is 32-bit. Any stored value therefore fits in 16 bits.
            set { _RollDelay = Convert.ToUInt16(value); NotifyProperty("RollDelay"); }
        }

        public bool IsRightOpen
        {
            get { return _IsRightOpen; }
            set { _IsRightOpen = value; NotifyProperty("IsRightOpen"); }
        }

        public string TotalDelay
        {
            get { return _TotalDelay; }
            set { _TotalDelay = value; NotifyProperty("TotalDelay"); }
        }

        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set { _IsTipShow = value; NotifyProperty("IsTipShow"); }
        }

        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set { _ProgFullTipShow = value; NotifyProperty("ProgFullTipShow"); }
        }

        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                // Only a real change runs the body. Repeating the current value, as UnloadedCmd
                // does with false, sends no device command and leaves ProgList alone.
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording)
                    {
                        // 将程序列表清空
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        // 清除残留程序
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // Fresh buffer for up to 800 steps, the same cap that addKeyDown and
                        // addKbKeyDown check before writing a step.
                        _cur_key_custom = new ME_Custom(800);
                        // Cleared so that stopping this recording rebuilds ProgList, unless CLOSE
                        // runs in between.
                        _close_progchange = false;

                        // The device is told to start only when a connection is selected and its
                        // HID device exists; otherwise recording uses the PC hook alone.
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook fills hookFIFO and clickKeyboardFIFO, which ProcessKbData
                        // drains.
                        hook = new Hook(HookMode.KB);
                        // Signals the wait handle so the worker thread passes WaitOne and starts
                        // polling. _mre exists only after OPEN has called ProcessStart, so OPEN
                        // must come first.
                        _mre.Set();
                    }
                    else
                    {
                        // The hook is released and the handle reset so the worker blocks on its
                        // next WaitOne. An event it is already handling still finishes.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            _mre.Reset(); // 阻塞线程
                        }

                        // 关闭驱动录制开关
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // CLOSE sets _close_progchange, so stopping after the page closed skips
                        // the list rebuild and only clears the flag for the next session.
                        if (_close_progchange == false)
                        {
                            // The recording is kept only when it has steps and every counted press
                            // has a matching release (downCnt <= upCnt). For example, 3 downs and
                            // 2 ups means a key was still held, so the backup is shown instead.
                            // TrimProgram must run before UpdateProgList, which zeroes delay[0]
                            // and shows the delays as gaps.
                            if (_cur_key_custom.step > 0 && _cur_key_custom.downCnt <= _cur_key_custom.upCnt)
                            {
                                TrimProgram(_cur_key_custom);
                                UpdateProgList(_cur_key_custom);
                                MixEnterViewModel.Instance.ProgFlagInit(_cur_key_custom);
                            }
                            else
                            {
                                // An empty backup leaves ProgList empty, because UpdateProgList
                                // throws on a program with no steps.
                                if (_cur_key_backup.step > 0)
                                {
                                    UpdateProgList(_cur_key_backup);
                                    MixEnterViewModel.Instance.ProgFlagInit(_cur_key_backup);
                                }
                                // 将按下清零
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            _close_progchange = false;
                        }
                        // Hides the full-program tip after any stop.
                        ProgFullTipShow = false;
                    }
                    NotifyProperty("IsRecording");
                }
            }
        }

        #endregion

        /// <summary>
        /// Hides the tip and opens the page through the same OPEN path, which loads the current
        /// key's program into ProgList.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        #region 相关命令定义
        private RelayCommand _RightMenuOpen;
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
        /// The delay panel opens only when there are steps and no recording is running. TotalDelay
        /// is reset to "0" each time it opens.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }

        #endregion

        /// <summary>
        /// Returns the page to a neutral state: recording stopped through the IsRecording setter,
        /// the current key deselected and redrawn, the panel closed, the list emptied, and looping
        /// off.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // 关闭驱动录制开关
            IsRecording = false;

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

            // 关闭循环开关
            if (IsRoll == 1)
            {
                // Setting 0 through the property leaves RollDelay unchanged; only switching to 1
                // can alter it.
                IsRoll = 0;
            }
        }

        private bool _IsMouseHookStop = false;
        public bool IsMouseHookStop
        {
            get { return _IsMouseHookStop; }
            set { _IsMouseHookStop = value; }
        }

        /// <summary>
        /// The parameter must be a string naming an ME_CustomPageCMD value and is matched without
        /// regard to case. Any other string makes Enum.Parse throw ArgumentException, and a
        /// non-string parameter fails the cast.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (String)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:
                    _close_progchange = false;
                    // The backup is a Clone of the current key's stored program. _cur_key_custom
                    // is set to null, so SAVE falls back to the backup until a new recording is
                    // started.
                    _cur_key_backup = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    _cur_key_custom = null;
                    if (_cur_key_backup.step > 0)
                    {
                        for (int GLB = 0; GLB < _cur_key_backup.step; GLB++)
                        {
                            // isSumDelay is true here because delays written by SAVE are
                            // cumulative (see RefreshSetting). UpdateProgList passes false for
                            // recordings already turned into gaps.
                            ProgList.Add(new ME_CustomStep(_cur_key_backup, GLB, isSumDelay: true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(_cur_key_backup);
                        IsRoll = _cur_key_backup.isRoll;
                        if (IsRoll == 1)
                        {
                            // Undoes the addition made when saving, since the stored rollDelay
                            // includes the last step's cumulative delay. For example, a stored
                            // rollDelay of 700 with a last delay of 500 gives a RollDelay of 200,
                            // and saving again gives 200 + 500 = 700.
                            RollDelay = _cur_key_backup.rollDelay - Convert.ToUInt32(_cur_key_backup.delay[_cur_key_backup.step - 1]);
                        }
                    }
                    else
                    {
                        // A key with no program starts with looping off and the default pause of
                        // 200.
                        IsRoll = 0;
                        RollDelay = 200;
                    }
                    // The worker thread is started on the first OPEN only and is reused by later
                    // sessions.
                    if (_thread == null)
                    {
                        ProcessStart();
                    }
                    IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    PageSaveFile();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    // Marks the session closed so the next stop of recording does not rebuild
                    // ProgList.
                    _close_progchange = true;
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step always gets interval 0 and every later step the same
                        // TotalDelay text. For example, TotalDelay "50" over four steps gives 0,
                        // 50, 50, 50, which RefreshSetting later sums to 0, 50, 100, 150.
                        ProgList[0].Interval = "0";
                        for (int GLB = 1; GLB < ProgList.Count; GLB++)
                        {
                            ProgList[GLB].Interval = TotalDelay;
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
        /// Rebuilds ProgList from p, with one ME_CustomStep per recorded step, after forcing the
        /// first delay to 0. Callers check step &gt; 0 first, because an empty program throws.
        /// </summary>
        private void UpdateProgList(ME_Custom p)
        {
            if (p.step > 0)
            {
                //  original delay counted from start of prog execution
                p.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int GLB = 0; GLB < p.step; GLB++)
                {
                    ProgList.Add(new ME_CustomStep(p, GLB, isSumDelay: false));
                }
            }
            else
            {
                throw (new Exception("Prog is Empty! (UpdateProgList)"));
            }
        }

        /// <summary>
        /// Turns the recorded absolute times into gaps from the previous step. It walks from the
        /// end backwards so each subtraction still reads the earlier step's untouched absolute
        /// time. Example: delays [40, 90, 250, 400] become [40, 50, 160, 150]. The loop stops above
        /// index 0, so delay[0] keeps its recorded value, and UpdateProgList then sets it to
        /// 0.
        /// </summary>
        private void TrimProgram(ME_Custom p)
        {
            // With a step count of 0 or 1 the loop body never runs and the delays stay as
            // recorded.
            for (int idx = p.step - 1; idx > 0; idx--)
            {
                p.delay[idx] = p.delay[idx] - p.delay[idx - 1];
            }
        }

        /// <summary>
        /// Turns one hook keyboard message into a program step. The low byte of vkCode indexes
        /// VK_TO_INDEX for row and column, EnterDetected may change both through ref, and keys that
        /// IsPhyKey rejects are dropped. The rest runs on the UI thread through Dispatcher.Invoke,
        /// which blocks the worker thread until the step is stored.
        /// </summary>
        private void addKeyDown(uint delay, int wParam, int vkCode, bool mouseHook)
        {
            // Codes whose low byte lies beyond the table's first dimension produce no step.
            if ((vkCode & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
                byte col = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
                KeyList.EnterDetected(vkCode, ref row, ref col);
                if (!KeyList.IsPhyKey(row, col))
                {
                    return;
                }

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // A press adds a step only when neither the keyboard nor the mouse-hook flag
                    // already marks the key down. This way, repeated down messages for a held key
                    // add nothing.
                    if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                    {
                        if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                        {
                            _cur_key_custom.downCnt++;
                            // The 800 cap matches the buffer made when recording starts. Past it,
                            // downCnt still rises but no step is written. The backing field is set
                            // directly, so no change notification is raised for the tip.
                            if (_cur_key_custom.step < 800)
                            {
                                _cur_key_custom.delay[_cur_key_custom.step] = delay;
                                _cur_key_custom.row[_cur_key_custom.step] = row;
                                _cur_key_custom.col[_cur_key_custom.step] = col;
                                _cur_key_custom.status[_cur_key_custom.step] = 1;
                                _cur_key_custom.step++;
                            }
                            else
                            {
                                _ProgFullTipShow = true;
                            }
                        }
                        // Each source keeps its own held flag, which the release branch below
                        // checks.
                        if (mouseHook)
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsKeyDown = true;
                        }
                    }
                    else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                    {
                        // A release of a key still held through the other source only clears this
                        // source's flag and records nothing, so a key held from both sides gets
                        // one release step.
                        if (mouseHook)
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                            if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                            {
                                return;
                            }
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsKeyDown = false;
                            if (MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                            {
                                return;
                            }
                        }
                        // upCnt counts every release that reaches this point, including those past
                        // the cap. The stop check in IsRecording compares it with downCnt.
                        _cur_key_custom.upCnt++;
                        if (_cur_key_custom.step < 800)
                        {
                            _cur_key_custom.delay[_cur_key_custom.step] = delay;
                            _cur_key_custom.row[_cur_key_custom.step] = row;
                            _cur_key_custom.col[_cur_key_custom.step] = col;
                            _cur_key_custom.status[_cur_key_custom.step] = 0;
                            _cur_key_custom.step++;
                        }
                        else
                        {
                            _ProgFullTipShow = true;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Records a step for an entry from clickKeyboardFIFO, which already carries row and
        /// column, so no code lookup or physical-key check is done. State 1 is a press and any
        /// other value a release. This source uses the IsMouseDown flag, so it follows the same
        /// held-key rules as the mouse side of addKeyDown.
        /// </summary>
        private void addKbKeyDown(uint delay, byte state, byte row, byte col)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (state == 1)
                {
                    if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                    {
                        _cur_key_custom.downCnt++;
                        if (_cur_key_custom.step < 800)
                        {
                            _cur_key_custom.delay[_cur_key_custom.step] = delay;
                            _cur_key_custom.row[_cur_key_custom.step] = row;
                            _cur_key_custom.col[_cur_key_custom.step] = col;
                            _cur_key_custom.status[_cur_key_custom.step] = 1;
                            _cur_key_custom.step++;
                        }
                        else
                        {
                            _ProgFullTipShow = true;
                        }
                    }
                    // Set even when the press added no step, so the key stays marked down until
                    // this source releases it.
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                }
                else
                {
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                    {
                        return;
                    }
                    _cur_key_custom.upCnt++;
                    if (_cur_key_custom.step < 800)
                    {
                        _cur_key_custom.delay[_cur_key_custom.step] = delay;
                        _cur_key_custom.row[_cur_key_custom.step] = row;
                        _cur_key_custom.col[_cur_key_custom.step] = col;
                        _cur_key_custom.status[_cur_key_custom.step] = 0;
                        _cur_key_custom.step++;
                    }
                    else
                    {
                        _ProgFullTipShow = true;
                    }
                }
            }));
        }

        /// <summary>
        /// Runs only with a device selected. The new recording is preferred when it has steps,
        /// otherwise the backup from OPEN. Delays are rebuilt from the edited ProgList before the
        /// chosen program is stored on the current key and sent.
        /// </summary>
        private void PageSaveFile()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                ME_Custom progdata = null;
                // EnabledLevel is lowered before sending. This method raises it again only on the
                // path with no data, and only while it is below zero.
                MainWindowViewModel.Instance.EnabledLevel -= 1;
                if (_cur_key_custom != null && _cur_key_custom.step > 0)
                {
                    RefreshSetting(_cur_key_custom);
                    // For a recording, the loop pause is folded in whether or not looping is on:
                    // rollDelay becomes RollDelay plus the last cumulative delay. For example, a
                    // last delay of 300 and a RollDelay of 200 give 500.
                    _cur_key_custom.isRoll = IsRoll;

                    // A pause below 1 is raised to 1 through the property, which also updates the
                    // view.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    _cur_key_custom.rollDelay = RollDelay + Convert.ToUInt32(_cur_key_custom.delay[_cur_key_custom.step - 1]);
                    progdata = _cur_key_custom;
                }
                else if (_cur_key_backup != null && _cur_key_backup.step > 0)
                {
                    RefreshSetting(_cur_key_backup);
                    _cur_key_backup.isRoll = IsRoll;

                    // The backup's rollDelay is recomputed only when looping is on; otherwise its
                    // cloned value is kept.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        _cur_key_backup.rollDelay = RollDelay + Convert.ToUInt32(_cur_key_backup.delay[_cur_key_backup.step - 1]);
                    }
                    progdata = _cur_key_backup;
                }

                if (progdata != null && progdata.step > 0)
                {
                    // The current key is stored as unlocked, mode 5, with the program flagged
                    // multi and the colour taken from MixEnterViewModel. SendProgData then reads
                    // these same key fields for its header.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = progdata;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;

                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = progdata.rollDelay;

                    // Row is passed before column here, matching the parameter order of
                    // SendProgData.
                    SendProgData(progdata, MixEnterViewModel.Instance.curKeyRowNum, MixEnterViewModel.Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET);
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        ++MainWindowViewModel.Instance.EnabledLevel;
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites p.delay with running totals of the ProgList intervals, so delay[idx] is the
        /// sum of Interval[0..idx]. For example, intervals "0", "50", "160" give 0, 50, 210. Each
        /// total is summed again from the start, so the work grows with the square of the step
        /// count. Non-numeric interval text makes Convert.ToUInt32 throw.
        /// </summary>
        private void RefreshSetting(ME_Custom p)
        {
            for (int idx = 0; idx < ProgList.Count; idx++)
            {
                p.delay[idx] = 0;
                if (idx > 0)
                {
                    for (int i = 0; i <= idx; i++)
                    {
                        p.delay[idx] += Convert.ToUInt32(ProgList[i].Interval);
                    }
                }
                else
                {
                    p.delay[idx] = Convert.ToUInt32(ProgList[idx].Interval);
                }
            }
        }

        /// <summary>
        /// Queues one key's program into the HID device's 512-slot send ring: a header report, then
        /// one report per step. Each report is written into the slot at writeAddr, then
        /// WaitSendBufRoom is called, then writeAddr advances and wraps at 512. It expects
        /// conn_index to point at a connection with a HID device; PageSaveFile checks conn_index
        /// before calling.
        /// </summary>
        public void SendProgData(ME_Custom prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            UInt16 i;
            UInt16 n;
            UInt16 m;
            UInt16 total_packages;
            UInt16 last_package_size;

            n = MixEnterViewModel.Instance.GetAllStep();
            // Header layout: bytes 0-1 are 8 and 9, byte 2 is the command, and bytes 3-4 hold the
            // GetAllStep count low byte first. Bytes 5-6 are column and row, 7-12 the key's lock,
            // mode, colour flag and RGB, and 13 the loop flag. Bytes 14-17 hold rollDelay low byte
            // first, and 18-19 this program's step count.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)n;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(n >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(prog_cmd);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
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
            // The header is complete before the ring index moves on.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // With a divisor of 1 the remainder is always 0, so total_packages equals the step
            // count and each package holds one step. For example, 6 steps give 6 step reports
            // numbered 0 to 5.
            if (prog_key.step % 1 == 0)
            {
                total_packages = (UInt16)(prog_key.step / 1);
                last_package_size = 1;
            }
            else
            {
                total_packages = (UInt16)(prog_key.step / 1 + 1);
                last_package_size = (UInt16)(prog_key.step % 1);
            }

            for (i = 0; i < total_packages; i++)
            {
                // Step report layout: bytes 0-1 are 8 and 10 and byte 2 is the command. Bytes 3-4
                // hold the package count and 5-6 this package's index, both low byte first. Byte 7
                // is the last package size, 8-9 are column and row, and 10-11 the step count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 10;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(prog_cmd);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(total_packages);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(total_packages >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(i);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(last_package_size);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;  //column
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;  //row
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                if (i == total_packages - 1)
                {
                    m = last_package_size;
                }
                else
                {
                    m = 1;
                }
                // Each step fills an 8-byte slot starting at byte 12: the delay in bytes 12-15 low
                // byte first, byte 16 left unwritten, then the step's column, row and status (1
                // press, 0 release). With one step per package, j equals i and k is 0.
                for (int GLB = 0; GLB < m; GLB++)
                {
                    UInt16 j = (UInt16)(i + GLB);
                    UInt16 k = (UInt16)(GLB * 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (UInt16)(12 + k)] = (byte)prog_key.delay[j];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (UInt16)(13 + k)] = (byte)(prog_key.delay[j] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (UInt16)(14 + k)] = (byte)(prog_key.delay[j] >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (UInt16)(15 + k)] = (byte)(prog_key.delay[j] >> 24);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (UInt16)(17 + k)] = prog_key.col[j];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (UInt16)(18 + k)] = prog_key.row[j];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (UInt16)(19 + k)] = prog_key.status[j];
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        // 录制线程
        #region 发送线程

        private bool _close_progchange = false;
        /// <summary>
        /// _cur_key_backup holds the key's program as it was at OPEN, and _cur_key_custom holds the
        /// recording in progress. SAVE and the stop path of IsRecording both read them.
        /// </summary>
        ME_Custom _cur_key_backup;
        ME_Custom _cur_key_custom;
        /// <summary>
        /// Started once by ProcessStart and never replaced; _mre gates it between recordings.
        /// </summary>
        private Thread _thread;
        private ManualResetEvent _mre;

        /// <summary>
        /// The handle starts unsignalled, so the thread waits until IsRecording is set to true.
        /// </summary>
        private void ProcessStart()
        {
            _mre = new ManualResetEvent(false);

            _thread = new Thread(ProcessKbData);
            _thread.Priority = ThreadPriority.Highest;
            _thread.Start();
        }

        /// <summary>
        /// Poll loop of the worker thread. Each pass waits on _mre, takes at most one entry from
        /// each FIFO of the current hook, hands it to the matching add method, and then sleeps for
        /// 1 ms.
        /// </summary>
        private void ProcessKbData()
        {
            while (true)
            {
                _mre.WaitOne();

                // Copied to a local so that the IsRecording setter clearing the field mid-pass
                // does not null the reference used below.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write indices mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are keyboard messages. The entry's hwnd field is passed
                        // as the key code, with mouseHook false.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            addKeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        // The read index advances only after the add method returns, which happens
                        // once Dispatcher.Invoke has finished, and it wraps at MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Click entries carry their own delay, state, row and column, and their
                        // index wraps at MAX_PROG_STEP as well.
                        addKbKeyDown(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                Thread.Sleep(1);
            }
        }

        #endregion
    }
}

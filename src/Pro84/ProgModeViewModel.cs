/*
 * Records a macro of key presses and mouse clicks for the key selected in FullKeyProgViewModel,
 * shows it as ProgStep rows, and writes it to the connected HID device. Turning IsRecording on
 * clears the list, pauses the device's read/write work with HOOK_OP_CMD, creates a keyboard Hook
 * and signals m_resetEvent. That signal lets the StartRead thread drain the hook's three ring
 * buffers into TestKey, using the UI dispatcher for on-screen key state. Turning recording off
 * reverses these steps and shows either the finished recording or the key's stored program.
 * PageCmd "OPEN" (sent from LoadedCmd_Execute) loads the stored program into CurKeyProg and starts
 * the reader thread the first time, so it must run before recording. "SAVE" runs HIDWriteProgram,
 * which sends TestKey when it holds a finished recording and CurKeyProg otherwise.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using RenraDex.Helpers;
using RenraDex.UserControl;
using System.Collections.ObjectModel;

namespace RenraDex.Keyboard.Pro84
{
    /// <summary>
    /// View model for the macro recording page, normally reached through Instance; the constructor
    /// is public, so a separately created object has its own ProgList, hook and reader thread.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        #region Instance
        static ProgModeViewModel _Instance;
        /// <summary>
        /// Creates the object on first read and keeps it; the setter can swap in another object,
        /// which later reads then return.
        /// </summary>
        public static ProgModeViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ProgModeViewModel();
                }
                return _Instance;
            }
            set => _Instance = value;
        }
        #endregion

        /// <summary>
        /// Only the list and the two commands are built here; TestKey, CurKeyProg, m_resetEvent and
        /// the reader thread stay null until PageCmd "OPEN" runs, and the IsRecording setter calls
        /// m_resetEvent.Set, so "OPEN" has to come first.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        #region ProgList对象
        private ObservableCollection<ProgStep> _ProgList;
        /// <summary>
        /// Rows shown for the current program; UpdateProgShowByHook rebuilds it from a ProgKey, and
        /// APPLY_DELAY edits the Interval of rows already in it.
        /// </summary>
        public ObservableCollection<ProgStep> ProgList
        {
            get { return _ProgList; }
            set
            {
                _ProgList = value;
                RaisePropertyChanged("ProgList");
            }
        }
        #endregion

        #region 鼠标录制线程控制
        bool _IsMouseHookStop = false;
        public bool IsMouseHookStop
        {
            get { return _IsMouseHookStop; }
            set 
            { _IsMouseHookStop = value; }
        }


        byte _IsRoll = 0;
        /// <summary>
        /// Roll setting copied into the program's isRoll on save and sent in byte 8 of the header
        /// report. Setting it to 1 while RollDelay is 0 first sets RollDelay to 30, so its change
        /// is raised before the IsRoll change.
        /// </summary>
        public byte IsRoll
        {
            get { return _IsRoll; }
            set
            {
                _IsRoll = value;
                if (_IsRoll == 1)
                {
                    if (RollDelay == 0)
                    {
                        RollDelay = 30;
                    }
                }
                RaisePropertyChanged("IsRoll");
            }
        }

        ushort _RollDelay = 30;
        /// <summary>
        /// Delay sent little-endian in bytes 10 and 11 of the header report; HIDWriteProgram raises
        /// it to 1 when it is 0 before storing it in the program.
        /// </summary>
        public ushort RollDelay
        {
            get { return _RollDelay; }
            set
            {
                _RollDelay = Convert.ToUInt16(value);
                RaisePropertyChanged("RollDelay");
            }
        }
        #endregion

        #region 程序列表右键菜单
        bool _IsRightOpen = false;
        /// <summary>
        /// Opened only by RightMenuOpen_Execute and closed by APPLY_DELAY, CANCEL_DELAY or
        /// unloading the page.
        /// </summary>
        public bool IsRightOpen
        {
            get { return _IsRightOpen; }
            set
            {
                _IsRightOpen = value;
                RaisePropertyChanged("IsRightOpen");
            }
        }

        string _TotalDelay = "0";
        /// <summary>
        /// Text value that APPLY_DELAY copies as-is into each row's Interval after the first; it is
        /// set back to "0" each time the menu opens.
        /// </summary>
        public string TotalDelay
        {
            get { return _TotalDelay; }
            set
            {
                _TotalDelay = value;
                RaisePropertyChanged("TotalDelay");
            }
        }
        #endregion

        #region 显示提示信息
        bool _IsTipShow = false;
        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set
            {
                _IsTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }

        bool _ProgFullTipShow = false;
        /// <summary>
        /// Set by the capture handlers when a step arrives after 800 steps are stored, and cleared
        /// when recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get
            {
                return _ProgFullTipShow;
            }
            set
            {
                _ProgFullTipShow = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
        }
        #endregion

        #region 录制开关
        /// <summary>
        /// Set by the "CLOSE" page command. If recording then stops while it is set, nothing is
        /// redisplayed and the flag is cleared; "OPEN" also clears it.
        /// </summary>
        bool _IsClose = false;

        bool _IsRecording = false;
        public bool IsRecording
        {
            get
            {
                return _IsRecording;
            }
            // Acts only when the value changes, so the repeated false writes from "OPEN" and
            // unloading do nothing when recording is already off.
            set
            {
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording)   //启动录制
                    {
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        // Clears the per-key flags so the new recording starts from an empty
                        // property state.
                        FullKeyProgViewModel.Instance.ProgFlagClear();

                        // Fresh buffer for this recording with room for 800 steps, the same limit
                        // the capture handlers check before writing.
                        TestKey = new ProgKey(800);
                        //停止读写线程
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook is assigned before Set so the reader thread finds a non-null
                        // hook once it wakes; Set lets StartRead leave its WaitOne.
                        hook = new Hook(HookMode.KB);
                        m_resetEvent.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Reset comes first so the reader thread blocks on its next pass; the
                            // hook is then cleared and dropped, and ProgMouseCmd_Execute ignores
                            // clicks from here on.
                            m_resetEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        //恢复读写线程
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        if (_IsClose == false)
                        {
                            // A recording is shown only if it has steps and no more downs than ups
                            // were counted. UpdtaeTimeInterval changes TestKey in place, and it
                            // runs once per recording because this branch runs only on a
                            // true-to-false change and each start makes a new TestKey. Otherwise
                            // the stored program is shown again.
                            if (TestKey.step > 0 && TestKey.downCnt <= TestKey.upCnt)
                            {
                                UpdtaeTimeInterval();
                                UpdateProgShowByHook(TestKey);
                                //载入按键属性对话框
                                FullKeyProgViewModel.Instance.ProgFlagInit(TestKey);
                            }
                            else if (CurKeyProg.step > 0)
                            {
                                UpdateProgShowByHook(CurKeyProg);
                                //载入按键属性对话框
                                FullKeyProgViewModel.Instance.ProgFlagInit(CurKeyProg);
                            }
                        }
                        else
                        {
                            _IsClose = false;
                        }
                        // Clears the pressed markers left by the capture handlers.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChanged("IsRecording");
                }
            }
        }
        #endregion

        #region 打开右键菜单
        RelayCommand _RightMenuOpen;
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
        /// Opens the delay menu only when not recording and the list has rows, and resets the value
        /// shown in it to "0".
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording)
            {
                if (ProgList.Count > 0)
                {
                    TotalDelay = "0";
                    IsRightOpen = true;
                }
            }
        }
        #endregion

        #region 模拟鼠标点击
        RelayCommand _ProgMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get
            {
                return _ProgMouseCmd;
            }
            set
            {
                _ProgMouseCmd = value;
            }
        }
        /// <summary>
        /// Queues an on-screen mouse click into the hook's mouse ring buffer; StartRead reads it
        /// back and passes it to HIDMouseEvent. The parameter is "state,button", so "1,2" gives
        /// state 1 and button 2. Clicks made while no hook exists, that is while not recording, are
        /// dropped.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] paras = parameter.ToString().Split(',');
                byte state = System.Convert.ToByte(paras[0]);
                byte mouseButton = System.Convert.ToByte(paras[1]);
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                // The delay comes from the hook's own timer, so clicks share a time base with
                // keyboard entries in the same recording.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                // The button number goes into the row field, which StartRead passes on as the
                // mouseButton argument.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = mouseButton;
                hook.clickMouseFIFO.writeAddr++;
                // Advances the write index and wraps it at MAX_PROG_STEP; StartRead treats equal
                // read and write indexes as empty.
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        #endregion

        #region 操作

        /// <summary>
        /// Filled by "OPEN" from the selected key's stored program; used for display, and for
        /// saving when there is no finished recording.
        /// </summary>
        private ProgKey CurKeyProg;     //用于从按键窗口打开时的缓冲进度
        /// <summary>
        /// Set to null by "OPEN" and replaced at each recording start, so a save before any
        /// recording falls back to CurKeyProg.
        /// </summary>
        private ProgKey TestKey;        //按键测试的进度缓冲
        private Thread m_SerialThread;
        private ManualResetEvent m_resetEvent;

        /// <summary>
        /// Handles one entry from the hook's keyboard ring buffer. The low byte of scan_code is
        /// looked up in KeyList.VK_TO_INDEX to get a matrix row and column, and a byte.MaxValue in
        /// either means the key has no position, so the entry is dropped. vk_code carries the
        /// Windows message code, where 0x100 and 0x104 are key-down and system-key-down, and 0x101
        /// and 0x105 are the matching ups.
        /// </summary>
        private void HIDKeyboardEvent(uint interval, int vk_code, int scan_code, bool isMouse)
        {
            byte row = KeyList.VK_TO_INDEX[scan_code & 0xff, 0];
            byte col = KeyList.VK_TO_INDEX[scan_code & 0xff, 1];
            if (row != byte.MaxValue && col != byte.MaxValue)
            {
                // Invoke runs the body on the UI thread and blocks the reader until it finishes,
                // because pkb holds bound key state.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (vk_code == 0x100 || vk_code == 0x104)
                    {
                        // row and col are passed by ref, so the values used below are those left
                        // by EnterDetected.
                        KeyList.EnterDetected(scan_code, ref row, ref col);
                        // A step is added only if the key is not already down from either source.
                        // A held key that keeps sending down messages therefore adds one step
                        // until it is released.
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                        {
                            if (TestKey.step < 800)
                            {
                                TestKey.interval[TestKey.step] = interval;
                                TestKey.type[TestKey.step] = 0;
                                TestKey.keyRow[TestKey.step] = row;
                                TestKey.keyCol[TestKey.step] = col;
                                TestKey.status[TestKey.step] = 1;
                                TestKey.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        // The down flag is set by source, so a key held both on the keyboard and
                        // by an on-screen click is tracked twice.
                        if (isMouse)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }
                    }
                    else if (vk_code == 0x101 || vk_code == 0x105)
                    {
                        KeyList.EnterDetected(scan_code, ref row, ref col);
                        // On release only this source's flag is cleared; if the other source still
                        // holds the key, no up step is recorded and the key stays down.
                        if (isMouse)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                            {
                                return;
                            }
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                return;
                            }
                        }

                        // upCnt is counted even when the buffer is full, so the stop check still
                        // compares all releases seen.
                        TestKey.upCnt++;
                        if (TestKey.step < 800)
                        {
                            TestKey.interval[TestKey.step] = interval;
                            TestKey.type[TestKey.step] = 0;
                            TestKey.keyRow[TestKey.step] = row;
                            TestKey.keyCol[TestKey.step] = col;
                            TestKey.status[TestKey.step] = 0;
                            TestKey.step++;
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
        /// Handles an entry from the hook's keyboard click buffer, which already carries a matrix
        /// row and column and a state where 1 is a press. Presses are counted in downCnt only when
        /// the key was not already down. The key is marked as held through IsMouseDown, so a real
        /// keyboard press of the same key can overlap it.
        /// </summary>
        private void HIDKeyboardEvent(uint interval, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                    {
                        TestKey.downCnt++;
                        if (TestKey.step < 800)
                        {
                            TestKey.interval[TestKey.step] = interval;
                            TestKey.keyRow[TestKey.step] = row;
                            TestKey.keyCol[TestKey.step] = col;
                            TestKey.status[TestKey.step] = 1;
                            TestKey.step++;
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
                    // A key still held on the keyboard keeps it down, so this release adds no step
                    // and no count.
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        return;
                    }

                    TestKey.upCnt++;
                    if (TestKey.step < 800)
                    {
                        TestKey.interval[TestKey.step] = interval;
                        TestKey.keyRow[TestKey.step] = row;
                        TestKey.keyCol[TestKey.step] = col;
                        TestKey.status[TestKey.step] = 0;
                        TestKey.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Records one mouse step with type 1 and the raw state, then lights or clears the matching
        /// on-screen button. The slot is mouseButton &gt;&gt; 1, so button 2 uses slot 1 and button
        /// 4 uses slot 2 of the three buttons collected in LoadedCmd_Execute.
        /// </summary>
        private void HIDMouseEvent(uint interval, int state, int mouseButton)
        {
            if (TestKey.step < 800)
            {
                TestKey.interval[TestKey.step] = interval;
                TestKey.type[TestKey.step] = 1;
                TestKey.mouseButton[TestKey.step] = (byte)mouseButton;
                TestKey.status[TestKey.step] = (byte)state;
                TestKey.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)state == 1)
                {
                    _MouseButtons[(byte)mouseButton >> 1].IsMouseDown = true;
                }
                else
                {
                    _MouseButtons[(byte)mouseButton >> 1].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// Rebuilds the list with one ProgStep per recorded step, in order. It throws on an empty
        /// program, so each caller checks step &gt; 0 first.
        /// </summary>
        private void UpdateProgShowByHook(ProgKey prog)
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
                throw new Exception("宏数量为0！");
            }
        }

        /// <summary>
        /// Converts the absolute timestamps captured during recording into per-step delays. It
        /// walks from the last step downward so each subtraction still sees the unmodified
        /// timestamp of the step before it. Example: timestamps [0, 100, 150, 400] give 400-150 =
        /// 250 at index 3, 150-100 = 50 at index 2 and 100-0 = 100 at index 1; index 0 is left as
        /// recorded.
        /// </summary>
        private void UpdtaeTimeInterval()
        {
            // With step 0 or 1 the loop body never runs and the program is left as it is.
            for (int i = TestKey.step - 1; i > 0; i--)
            {
                TestKey.interval[i] -= TestKey.interval[i - 1];
            }
        }

        #endregion
        /// <summary>
        /// Expects a Grid whose children are all ProgKeyboardButton; each is stored at the slot
        /// given by its AppCol, so AppCol must be 0 to 2. It then runs the "OPEN" page command,
        /// which loads the selected key's program.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (_MouseButtons == null)
            {
                _MouseButtons = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton mb in (parameter as Grid).Children)
            {
                _MouseButtons[mb.AppCol] = mb;
            }
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stops recording first, which releases the hook and resumes device work, before the
            // rest of the page state is cleared.
            IsRecording = false;

            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsRightOpen )
            {
                IsRightOpen = false;
            }
            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            // Only IsRoll is cleared; RollDelay keeps its value until "OPEN" loads a stored
            // program.
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The command text is parsed without regard to case, so "open" and "OPEN" match; text
            // that names no value makes Enum.Parse throw.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    // Recording is stopped before _IsClose is cleared, so a page closed during
                    // recording skips redisplay on this stop.
                    IsRecording = false;
                    _IsClose = false;
                    // CurKeyProg comes from the stored program of the selected physical key at
                    // curPhyRow and curPhyCol, taken through Clone.
                    CurKeyProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    TestKey = null;
                    if (CurKeyProg.step > 0)
                    {
                        UpdateProgShowByHook(CurKeyProg);
                        // Roll settings are loaded only when the stored program has steps;
                        // otherwise IsRoll and RollDelay keep their current values.
                        IsRoll = CurKeyProg.isRoll;
                        RollDelay = CurKeyProg.rollDelay;
                        //载入按键属性对话框
                        FullKeyProgViewModel.Instance.ProgFlagInit(CurKeyProg);
                    }
                    // The reader thread and its event are created once per object and then reused
                    // for every later open.
                    if (m_SerialThread == null)
                    {
                        SerialMonitorInit();
                    }
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    HIDWriteProgram();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    _IsClose = true;
                    break;
                // The first row always gets "0" and every later row gets TotalDelay. With
                // TotalDelay "50" and four rows, the intervals become "0", "50", "50", "50".
                case ProgModePageCmd.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "0";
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
        /// Does nothing without a connection. Otherwise it lowers MainWindowViewModel.EnabledLevel
        /// by one, picks the program to send, stores it on the selected key and sends a header
        /// report followed by one report per step to the device's send ring.
        /// </summary>
        private void HIDWriteProgram()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel = MainWindowViewModel.Instance.EnabledLevel - 1;
                ProgKey prog = null;
                // A recording rejected when it stopped (a press left unreleased) is not saved.
                if (TestKey != null && TestKey.step > 0 && TestKey.downCnt <= TestKey.upCnt)
                {
                    TestKey.isRoll = IsRoll;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    TestKey.rollDelay = RollDelay;
                    prog = TestKey;
                }
                else if (CurKeyProg != null && CurKeyProg.step > 0)
                {
                    CurKeyProg.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        CurKeyProg.rollDelay = RollDelay;
                    }
                    prog = CurKeyProg;
                }

                bool isShowWarning = false;
                if (prog != null && prog.step > 0)
                {
                    //需要先清除功能
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog;
                    ushort size = FullKeyProgViewModel.Instance.UpdateAllStep();
                    // Above 800 total steps the key is reset and an error is shown instead of
                    // sending anything.
                    if (size > 800)
                    {
                        isShowWarning = true;
                        FullKeyProgViewModel.Instance.ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        MessageBox.Show("宏步数超过上限,该按键恢复默认！", "Error");
                    }
                    else
                    {
                        //清除功能以及媒体键
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                        //发送按键属性                     
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)size;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(size >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] =
                            (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 1);
                        if (prog.step > 0)
                        {
                            // Step count low byte first; 300 steps gives 0x2C in byte 6 and 0x01
                            // in byte 7.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)prog.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] =
                                (byte)(prog.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = prog.isRoll;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.rollDelay >> 8);
                        }
                        // The slot is filled first, then WaitSendBufRoom is called, and only then
                        // is writeAddr advanced, wrapping at 512 slots.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                        int step_cnt, step_cnt_left;
                        // Since any integer % 1 is 0, the first branch applies: step_cnt equals
                        // prog.step and step_cnt_left is 1, so each report carries one step.
                        if (prog.step % 1 == 0)
                        {
                            step_cnt = prog.step / 1;
                            step_cnt_left = 1;
                        }
                        else
                        {
                            step_cnt = prog.step / 1 + 1;
                            step_cnt_left = prog.step % 1;
                        }
                        //发送宏详情
                        for (int x = 0; x < step_cnt; x++)
                        {
                            // Builds the step report with index x. Byte 1 is 4; bytes 3 and 4 hold
                            // the report count, bytes 5 and 6 this report's index, byte 7 the
                            // number of steps in the last report, bytes 8 and 9 the column and
                            // row, and bytes 10 and 11 the program's step count.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)step_cnt;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step_cnt >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)x;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(x >> 8);

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)step_cnt_left;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.step >> 8);

                            // Every report before the last carries one step; the last carries
                            // step_cnt_left.
                            int n_left;
                            if (x != step_cnt - 1)
                            {
                                n_left = 1;
                            }
                            else
                            {
                                n_left = step_cnt_left;
                            }
                            for (int n = 0; n < n_left; n++)
                            {
                                // Each step takes 8 bytes starting at byte 12. For a key press
                                // with interval 250 at row 2, column 5, the bytes are 12=250,
                                // 13=0, 16=0, 17=5, 18=2, 19=1.
                                int index = x + n;
                                int clc = n * 8;
                                // Only the low 16 bits of the interval are sent.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + clc] = (byte)prog.interval[index];
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + clc] = (byte)(prog.interval[index] >> 8);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + clc] = prog.type[index];
                                // Key steps send column and row; mouse steps send the button in
                                // byte 17 and leave byte 18 unset.
                                if (prog.type[index] == 0)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + clc] = prog.keyCol[index];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + clc] = prog.keyRow[index];
                                }
                                else if (prog.type[index] == 1)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + clc] = prog.mouseButton[index];
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + clc] = prog.status[index];
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        }
                        // Reloads the key after all its reports are queued.
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    isShowWarning = true;
                }
                // On the oversize path or when nothing was sent, EnabledLevel is raised by one,
                // but only while it is below zero.
                if (isShowWarning)
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel = MainWindowViewModel.Instance.EnabledLevel + 1;
                    }
                }
            }
        }

        #region 线程处理事务
        /// <summary>
        /// 初始化串口监听
        /// </summary>
        private void SerialMonitorInit()
        {
            // The event starts unsignaled, so the new thread blocks until recording begins.
            m_resetEvent = new ManualResetEvent(false);
            m_SerialThread = new Thread(StartRead)
            {
                Priority = ThreadPriority.Highest
            };
            m_SerialThread.Start();
        }

        /// <summary>
        /// Reader loop that runs while the event is signaled. Each pass takes at most one entry
        /// from each of the three ring buffers, in a fixed order, and sleeps 1 ms only when all
        /// three are empty. Read indexes wrap at MAX_PROG_STEP, matching the writers.
        /// </summary>
        private void StartRead()
        {
            while (true)
            {
                m_resetEvent.WaitOne();
                // The hook is read into a local once per pass, so the whole pass uses one hook
                // even if recording stops meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // From the hook entry, wParam is passed as the message code and hwnd
                            // as the scan code.
                            HIDKeyboardEvent(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        HIDKeyboardEvent(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay
                            , hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state
                            , hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row
                            , hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        HIDMouseEvent(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)      //fifo为空
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
        #endregion

        #region 数据字段
        /// <summary>
        /// Set while recording and null otherwise; ProgMouseCmd_Execute and the reader thread both
        /// check it.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Three on-screen mouse buttons, indexed by AppCol in LoadedCmd_Execute and by mouseButton
        /// &gt;&gt; 1 in HIDMouseEvent.
        /// </summary>
        private ProgKeyboardButton[] _MouseButtons;
        #endregion
    }
}

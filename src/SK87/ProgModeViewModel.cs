/*
 * Records, edits and saves the macro program of one keyboard key, then sends it to the connected
 * device. Turning IsRecording on installs a Hook and releases the ProcMsg thread. That thread
 * drains three ring buffers into curkey: keyboard hook events, on-screen key clicks and on-screen
 * mouse clicks. Turning recording off converts timestamps to gaps and shows the result in
 * ProgList, or falls back to orgkey, the program loaded when the page opened. Saving packs
 * whichever program has steps into one header packet and one packet per step in the device's
 * 512-slot send ring. PageCmd OPEN must run before recording starts, because it creates the thread
 * and the event that IsRecording signals.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using RenraDex.Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.SK87
{
    /// <summary>
    /// Much of its state lives in FullKeyProgViewModel and NavigationViewModel instances, which it
    /// reads and changes directly: the current physical key, key highlight flags, the stored
    /// programs and the device connection list.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        #region 对外属性内存地址
        private static ProgModeViewModel _Instance;
        private ObservableCollection<ProgStep> _progList;
        /// <summary>
        /// Default roll delay; IsRoll puts this same value of 30 back when roll is switched on with
        /// a delay of 0.
        /// </summary>
        private ushort _rollDelay = 30;
        /// <summary>
        /// Text typed for the bulk delay; APPLY_DELAY copies it into every step except the first.
        /// </summary>
        private string _totalDelay = "";
        private RelayCommand _rightMenuOpen;
        private RelayCommand _progMouseCmd;
        #endregion

        #region 内部变量
        //鼠标按键高亮
        private ProgKeyboardButton[] mouseButtonHightlight;
        //录制钩子
        public Hook hook;
        //上一次已保存按键程序
        private ProgKey orgkey;
        //当前编辑按键程序
        private ProgKey curkey;
        //事件处理线程
        private Thread ProcMsgThread;
        //线程通知事件
        private ManualResetEvent threadFlags;
        //屏蔽鼠标钩子
        private bool _isMouseHookStop = false;
        //页面切换中
        private bool isPageChanging = false;
        #endregion

        /// <summary>
        /// Created lazily on the first read; the setter lets other code replace the shared
        /// instance, and the public constructor means further instances can also exist.
        /// </summary>
        public static ProgModeViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new ProgModeViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Only the collection and commands are set up here; threadFlags and ProcMsgThread stay
        /// null until PageCmd OPEN calls CreateThread.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();

            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        public ObservableCollection<ProgStep> ProgList
        {
            get { return _progList; }
            // Raises a change notice so bindings follow a replaced collection, not only changes
            // inside it.
            set
            {
                _progList = value;
                OnPropertyChanged("ProgList");
            }
        }

        public bool IsMouseHookStop
        {
            get { return this._isMouseHookStop; }
            set { _isMouseHookStop = value; }
        }

        private byte _isRoll = 0;
        public byte IsRoll
        {
            get { return _isRoll; }
            set
            {
                _isRoll = value;
                // Switching roll on with a delay of 0 sets 30, so roll never starts with a zero
                // delay; switching roll off leaves the delay as it is.
                if (_isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }

        public ushort RollDelay
        {
            get { return _rollDelay; }
            set
            {
                _rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        private bool _isRightOpen = false;
        public bool IsRightOpen
        {
            get { return _isRightOpen; }
            set
            {
                _isRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Kept as a string because APPLY_DELAY copies it as is into ProgStep.Interval, which is
        /// also a string.
        /// </summary>
        public string TotalDelay
        {
            get { return _totalDelay; }
            set
            {
                _totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        private bool _isTipShow = false;
        public bool IsTipShow
        {
            get { return this._isTipShow; }
            set
            {
                this._isTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }

        private bool _progFullTipShow = false;
        /// <summary>
        /// Set by the hook callbacks once a recording has 600 steps and another event arrives;
        /// cleared when recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return this._progFullTipShow; }
            set
            {
                this._progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }

        private bool _isRecording = false;
        /// <summary>
        /// True starts a fresh recording and false ends it. The equality check makes repeated
        /// assignments of the same value do nothing, so the stop branch only runs after a start
        /// branch has created curkey.
        /// </summary>
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                if (_isRecording != value)
                {
                    _isRecording = value;
                    if (_isRecording)
                    {
                        #region 开始录制
                        //clear record
                        if (ProgList.Count > 0)
                            ProgList.Clear();
                        //clear flag
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        //new key
                        curkey = new ProgKey((ushort)600);
                        //new hook
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            // Tells the connected device that recording has started, only when a
                            // connection is selected and its HID device exists.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // A new Hook for each recording; the ProcMsg loop reads it through the
                        // hook field.
                        hook = new Hook(HookMode.KB);
                        // Releases the ProcMsg loop blocked in WaitOne. threadFlags exists only
                        // after PageCmd OPEN has called CreateThread, so recording must not start
                        // before the page is opened.
                        threadFlags.Set();
                        #endregion
                    }
                    else
                    {
                        #region 停止录制
                        //free hook
                        if (hook != null)
                        {
                            // The event is reset before the hook is cleared, so the loop blocks at
                            // its next WaitOne. The loop copies the field into a local at the
                            // start of each pass, so setting it to null does not break a pass in
                            // progress.
                            threadFlags.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            // Matching end notice to the device, sent under the same connection
                            // check as the start notice.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        //prog
                        if (!isPageChanging)
                        {
                            //clear user input			
                            if (curkey.step > 0 && curkey.downCnt <= curkey.upCnt)
                            {
                                // The new recording is kept only if it has steps and every press
                                // was released (downCnt not above upCnt). For example, 3 downs and
                                // 2 ups means a key was still held, so the saved orgkey is shown
                                // instead. Kept timestamps become gaps before the list is built.
                                ItemTimeConvert(curkey);
                                FreshProgStep(curkey);
                                FullKeyProgViewModel.Instance.ProgFlagInit(curkey);
                            }
                            else if (orgkey.step > 0)
                            {
                                // Fallback to the saved program when the recording is empty or
                                // unbalanced; if orgkey is empty too, ProgList stays as cleared
                                // when recording began.
                                FreshProgStep(orgkey);
                                FullKeyProgViewModel.Instance.ProgFlagInit(orgkey);
                            }
                        }
                        else
                        {
                            // CLOSE set isPageChanging, so leaving the page skips rebuilding the
                            // list; clearing the flag here makes the next stop behave normally.
                            isPageChanging = false;
                        }
                        //clear
                        FullKeyProgViewModel.Instance.KeyDownClear();                        
                        // The full warning belongs to one recording, so it is hidden whenever
                        // recording ends.
                        ProgFullTipShow = false;
                        #endregion
                    }

                    OnPropertyChanged("IsRecording");
                }
            }
        }

        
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

        /// <summary>
        /// Opens the right-hand delay menu only when not recording and when there are steps to
        /// change, starting with an empty delay text.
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
        /// Only acts while a hook exists, that is during recording. The parameter's text must be
        /// "state,row" with both parts parsed as bytes; a missing or non-numeric part throws.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                //解析参数
				string[] p = parameter.ToString().Split(',');
				byte state = Convert.ToByte(p[0]);
				// The second value goes into the row slot, and ProcMsg later passes it to the
				// three-argument OnMouseHookCallback as the mouse button number.
				byte row = Convert.ToByte(p[1]);

                //写缓冲
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                // The entry takes its time from hook.progTim, and ProcMsg passes it on as the
                // step's time; type 1 marks it as a mouse entry.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;

                //更新写指针
                hook.clickMouseFIFO.writeAddr++;
                // Ring buffer index: after the increment the modulus wraps it back into 0 to
                // MAX_PROG_STEP - 1, the same range the reader in ProcMsg uses.
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        #region Command Function

        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton. Each button's
        /// AppCol must be 0 to 2, because the array has 3 slots; the three-argument mouse callback
        /// indexes the same array with button &gt;&gt; 1.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (mouseButtonHightlight == null)
                mouseButtonHightlight = new ProgKeyboardButton[3];
            foreach (ProgKeyboardButton item in ((Grid)parameter).Children)
            {
                mouseButtonHightlight[item.AppCol] = item;
            }

            IsTipShow = false;
            // Opening the page loads the stored program and makes sure the ProcMsg thread exists.
            this.PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stops any recording first, which clears the hook and notifies the device, before the
            // rest of the page state is reset.
            IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            if (IsRightOpen)
                IsRightOpen = false;
            if (ProgList.Count > 0)
                ProgList.Clear();
            // Switching roll off through the property leaves RollDelay unchanged.
            if (IsRoll == 1)
                IsRoll = 0;
        }

        /// <summary>
        /// The parameter is a command name matched case-insensitively against ProgModePageCmd;
        /// Enum.Parse throws for a name that is not in the enum.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            ProgModePageCmd cmd;
			cmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
			switch (cmd)
            {
                case ProgModePageCmd.OPEN:
                    isPageChanging = false;
                    // orgkey comes from the stored program of the currently selected physical key.
                    // curkey is cleared, so a save without a new recording uses orgkey.
                    orgkey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    curkey = null;
                    // Roll settings are loaded only when the key already has a program; otherwise
                    // IsRoll and RollDelay keep their current values.
                    if (orgkey.step > 0)
                    {
                        FreshProgStep(orgkey);
                        IsRoll = orgkey.isRoll;
                        RollDelay = orgkey.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(orgkey);
                    }
                    // The thread and its event are created once and reused on every later page
                    // open.
                    if (ProcMsgThread == null)
                        CreateThread();
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    WriteCmdToDevice();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    // Marks a page switch, so the IsRecording stop branch, run from UnloadedCmd,
                    // does not rebuild ProgList.
                    isPageChanging = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step gets 0 and every later step gets the typed text; for
                        // example, 4 steps and "50" give intervals 0, 50, 50, 50.
                        ProgList[0].Interval = "0";
                        for (int k = 1; k < ProgList.Count; k++)
                        {
                            ProgList[k].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;
                case ProgModePageCmd.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Processor

        /// <summary>
        /// Runs on the ProcMsg thread and does all its work through the synchronous
        /// Dispatcher.Invoke, so that thread waits until the step is recorded. time is an absolute
        /// timestamp that ItemTimeConvert later turns into gaps.
        /// </summary>
        private void OnKeyboardHookCallback(UInt32 time, int msg, int vk, bool isMouse)
        {
            // Only the low byte of vk indexes the table. A row or column of 255 marks a code with
            // no key position, and such events are dropped.
            byte row = KeyList.VK_TO_INDEX[vk & 255, 0];
            byte col = KeyList.VK_TO_INDEX[vk & 255, 1];

            if (row != 255 && col != 255)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    //下拨
                    if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)
                    {
                        //正常按下
                        KeyList.EnterDetected(vk, ref row, ref col);
                        // A press is recorded only if neither source already holds this key.
                        // Repeated key-down messages while a key is held, or a key held both
                        // physically and by an on-screen click, therefore add a single step.
                        // downCnt still grows after the 600-step limit.
                        if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                        {
                            curkey.downCnt++;
                            if (curkey.step < 600)
                            {
                                // Key step layout: type 0, the key's row and column, and status 1
                                // for a press or 0 for a release.
                                curkey.interval[curkey.step] = time;
                                curkey.type[curkey.step] = 0;
                                curkey.keyRow[curkey.step] = row;
                                curkey.keyCol[curkey.step] = col;
                                curkey.status[curkey.step] = 1;
                                curkey.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        // The source flag is set even when no step was added, so the matching
                        // release can tell whether the other source still holds the key.
                        if (isMouse)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }
                    }
                    //上拨
                    else if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
                    {
                        KeyList.EnterDetected(vk, ref row, ref col);
                        // When one source releases a key that the other still holds, the code
                        // returns without recording, so only the last release writes the up step;
                        // the return leaves only the lambda.
                        if (isMouse)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                                return;
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                return;
                        }

                        // upCnt is counted before the limit check, like downCnt, so the balance
                        // test at stop compares full totals.
                        curkey.upCnt++;
                        if (curkey.step < 600)
                        {
                            curkey.interval[curkey.step] = time;
                            curkey.type[curkey.step] = 0;
                            curkey.keyRow[curkey.step] = row;
                            curkey.keyCol[curkey.step] = col;
                            curkey.status[curkey.step] = 0;
                            curkey.step++;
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
        /// Handles entries from clickKeyboardFIFO, whose row and column are already key positions,
        /// so no key-code lookup is needed. It uses the same press and release rules as the
        /// keyboard callback, with state 1 as a press and any other value as a release.
        /// </summary>
        private void OnMouseHookCallback(UInt32 time, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                //下拨
                if (state == 1)
                {
                    //正常按下
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        // Counted and stored only for a fresh press; the mouse flag is still set
                        // below either way.
                        curkey.downCnt++;
                        if (curkey.step < 600)
                        {
                            curkey.interval[curkey.step] = time;
                            curkey.keyRow[curkey.step] = row;
                            curkey.keyCol[curkey.step] = col;
                            curkey.status[curkey.step] = 1;
                            curkey.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                //上拨
                else
                {
                    // The mouse flag is cleared first; if the physical key is still down, the
                    // release belongs to it and nothing is recorded.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                        return;

                    curkey.upCnt++;
                    if (curkey.step < 600)
                    {
                        curkey.interval[curkey.step] = time;
                        curkey.keyRow[curkey.step] = row;
                        curkey.keyCol[curkey.step] = col;
                        curkey.status[curkey.step] = 0;
                        curkey.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Handles entries from clickMouseFIFO, which ProgMouseCmd_Execute fills. Unlike the other
        /// callbacks, it writes curkey directly on the ProcMsg thread and uses the dispatcher only
        /// for the highlight. Steps get type 1 and a mouse button instead of a row and column.
        /// </summary>
        private void OnMouseHookCallback(UInt32 uiTime, int status, int button)
        {
            if (curkey.step < 600)
            {
                curkey.interval[curkey.step] = uiTime;
                curkey.type[curkey.step] = 1;
                curkey.mouseButton[curkey.step] = (byte)button;
                curkey.status[curkey.step] = (byte)status;
                curkey.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)status == 1)
                {
                    // button >> 1 picks the highlight slot: buttons 0 and 1 map to slot 0, 2 and 3
                    // to slot 1, and 4 and 5 to slot 2, the last of the 3 slots.
                    mouseButtonHightlight[(byte)button >> 1].IsMouseDown = true;
                }
                else
                {
                    mouseButtonHightlight[(byte)button >> 1].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// Called from PageCmd OPEN when no thread exists. The event starts reset, so the loop
        /// stays blocked until recording starts; the thread runs at the highest priority.
        /// </summary>
        private void CreateThread()
        {
            threadFlags = new ManualResetEvent(false);
            ProcMsgThread = new Thread(ProcMsg);
            ProcMsgThread.Priority = ThreadPriority.Highest;
            ProcMsgThread.Start();
        }

        /// <summary>
        /// Endless loop. Each pass reads at most one entry from each of the three ring buffers, in
        /// a fixed order, and sleeps only when all three are empty, so full buffers are drained
        /// without pause.
        /// </summary>
        private void ProcMsg()
        {
            while (true)
            {
                //等待事件通知,得到事件后继续运行
                threadFlags.WaitOne();
                // Local copy, so a pass keeps using one Hook even if IsRecording sets the field to
                // null meanwhile.
                Hook hook = this.hook;

                if (hook != null)
                {
                    // An entry is pending whenever the read index differs from the write index. A
                    // type 0 entry is a keyboard event: delay is passed as the time, wParam as the
                    // message and hwnd as the key code.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            OnKeyboardHookCallback(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        else
                            while (true) { }
                        hook.hookFIFO.readAddr++;
                        // Wraps with the same MAX_PROG_STEP modulus the writer uses.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // On-screen key clicks carry a state, a row and a column directly.
                        OnMouseHookCallback(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // On-screen mouse clicks: row holds the button number written by
                        // ProgMouseCmd_Execute.
                        OnMouseHookCallback(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, (int)hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, (int)hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        // Sleeps 1 ms only when nothing is pending, so an idle recording does not
                        // spin at full speed.
                        Thread.Sleep(1);
                    }
                }
            }
        }

        /// <summary>
        /// 把按键程序转换为编辑界面
        /// </summary>
        /// <param name="prog"></param>
        private void FreshProgStep(ProgKey prog)
        {
            // Callers check step > 0 before calling; the exception covers any other caller. The
            // list is rebuilt from scratch with one ProgStep per index from 0 to step - 1.
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                    ProgList.Clear();
                for (int i = 0; i < prog.step; i++)
                {
                    // Each row is built from the program and a step index, so the list order
                    // matches the step order.
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
            {
                throw new Exception("此按键无按键程序");
            }
        }

        /// <summary>
        /// Converts absolute hook timestamps into gaps between steps. It walks backwards so each
        /// subtraction still reads the previous step's absolute time. Index 0 keeps its
        /// recorded value. Example: step 4, interval [100,120,150,230] becomes [100,20,30,80].
        /// </summary>
        private void ItemTimeConvert(ProgKey prog)
        {
            for (int i = prog.step - 1; i > 0; i--)
            {
                prog.interval[i] = prog.interval[i] - prog.interval[i - 1];
            }
        }

        /// <summary>
        /// Does nothing when no device is selected. It picks a new recording over the saved
        /// program, stores it on the current key, then queues one header packet and one packet per
        /// step in the device's send ring.
        /// </summary>
        private void WriteCmdToDevice()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lowers EnabledLevel by one. This method raises it again only on the invalid
                // path, and only when the level is below 0.
                MainWindowViewModel.Instance.EnabledLevel -= 1;

                ProgKey prog = null;
                // curkey wins when it has steps, and its roll delay is always stored, clamped to
                // at least 1. For orgkey the delay is stored only when roll is on, though the roll
                // flag is stored in both cases.
                if (curkey != null && curkey.step > 0)
                {
                    curkey.isRoll = IsRoll;
                    if (RollDelay < 1)
                        RollDelay = 1;
                    curkey.rollDelay = RollDelay;
                    prog = curkey;
                }
                else if (orgkey != null && orgkey.step > 0)
                {
                    orgkey.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                            RollDelay = 1;
                        orgkey.rollDelay = RollDelay;
                    }
                    prog = orgkey;
                }

                //当前功能生效
                bool invalid = false;

                if (prog != null && prog.step > 0)
                {
                    // The key is switched to mode 1 and given the program before UpdateAllStep
                    // runs, so the returned count already includes this program.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog;
                    ushort totalSendCount = FullKeyProgViewModel.Instance.UpdateAllStep();
                    
                    // The count from UpdateAllStep must not exceed 600. Above that, the current
                    // key is reset, the user is told, nothing is sent, and the save counts as
                    // invalid.
                    if (totalSendCount > 600)
                    {
                        invalid = true;
                        FullKeyProgViewModel.Instance.ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        MessageBox.Show("录入逾长，已清空录入数据", "提示");
                    }
                    else
                    {
                        //重建功能按键
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                        //按键操作
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                        // Header packet in the current writeAddr slot, with byte 0 set to 8 just
                        // above. Byte 1 is 3, byte 2 is 0, bytes 3 and 4 are row and column, bytes
                        // 6-7 the step count, byte 8 the roll flag, bytes 10-11 the roll delay and
                        // bytes 18-19 the UpdateAllStep count. Two-byte values are low byte first:
                        // 300 steps give byte 6 = 44 and byte 7 = 1.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)totalSendCount;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(totalSendCount >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        // Byte 5 is the key's lock value shifted left by 4 with bit 0 set; for
                        // example, locked 1 gives 0x11.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] =(byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 0x1);

                        if (prog.step > 0)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)prog.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(prog.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = prog.isRoll;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.rollDelay >> 8);
                        }

                        // Waits in WaitSendBufRoom before publishing the slot by advancing
                        // writeAddr; the index wraps at 512.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                        //按键详情
                        int detialTimes, restStep;
                        // Any integer modulo 1 is 0, so this branch is taken: detialTimes equals
                        // the step count and restStep is 1, which gives one detail packet per
                        // step.
                        if ((prog.step % 1) == 0)
                        {
                            detialTimes = prog.step / 1;
                            restStep = 1;
                        }
                        else
                        {
                            detialTimes = prog.step / 1 + 1;
                            restStep = prog.step % 1;
                        }

                        // Detail packet i: byte 0 is 8, byte 1 is 4, bytes 3-4 the packet count,
                        // bytes 5-6 the packet index, byte 7 the step count of the last packet,
                        // byte 8 column, byte 9 row, bytes 10-11 total steps, all low byte first.
                        for (int i = 0; i < detialTimes; i++)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)detialTimes;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(detialTimes >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)restStep;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.step >> 8);

                            int tmpStep;
                            // Only the last packet may carry fewer steps than a full one; every
                            // other packet carries one.
                            if (i == detialTimes - 1)
                            {
                                tmpStep = restStep;
                            }
                            else
                            {
                                tmpStep = 1;
                            }

                            int timeBase, funcBase;
                            // Each step takes 8 bytes starting at 12 + 8*j, read from index i + j.
                            // With one step per packet, j is 0 and the index equals i.
                            for (int j = 0; j < tmpStep; j++)
                            {
                                timeBase = i + j;
                                funcBase = j * 8;
                                // Only the low 16 bits of the interval are sent: bytes 12-13, low
                                // byte first; an interval of 1000 gives 232 and 3.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + funcBase] = (byte)prog.interval[timeBase];
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + funcBase] = (byte)(prog.interval[timeBase] >> 8);

                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + funcBase] = prog.type[timeBase];
                                // Key steps put column and row in bytes 17-18; mouse steps put the
                                // button in byte 17. Byte 19 is the press or release status either
                                // way.
                                if (prog.type[timeBase] == 0)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + funcBase] = prog.keyCol[timeBase];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + funcBase] = prog.keyRow[timeBase];
                                }
                                else if (prog.type[timeBase] == 1)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + funcBase] = prog.mouseButton[timeBase];
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + funcBase] = prog.status[timeBase];
                            }

                            // Each detail packet is published the same way as the header: it waits
                            // for room, then advances writeAddr modulo 512.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        }

                        //刷新按键
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    // A save with no program that has steps counts as invalid.
                    invalid = true;
                }

                // The only place this method raises EnabledLevel again; after a successful send it
                // stays lowered.
                if (invalid && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel += 1;
                }
            }
        }

        #endregion
    }
}

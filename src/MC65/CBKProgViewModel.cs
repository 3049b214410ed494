/*
 * Records a key and mouse macro for the combo key chosen in ComboKeyProgViewModel, shows it as a
 * list of steps, and saves it to the connected device. OPEN loads any saved macro and starts a
 * background hook thread once. Setting IsRecording to true creates a Hook and opens the thread's
 * gate. The thread drains three ring buffers and passes entries to callbacks that append timed
 * steps to cur_new_prog, mostly on the UI thread through the dispatcher. Stopping turns the
 * absolute times into gaps and shows them. SAVE checks the shared 600-step budget, writes into
 * NavigationViewModel.Instance.cbkProg and queues HID packets in the device's send ring.
 */
using System;//图片加载失败
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Security.Cryptography;
using System.Threading;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.MC65
{
    public class CBKProgViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Three button controls indexed by their AppCol, filled by LoadedCmd_Execute.
        /// __hookMouseCallBackStep1 lights them while a mouse button is held.
        /// </summary>
        private ProgKeyboardButton[] pkb;
        /// <summary>
        /// Non-null only while recording. The hook thread, ProgMouseCmd_Execute and the IsRecording
        /// setter all test it for null before touching its FIFOs.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Snapshot taken at OPEN: a clone of the key's saved macro, or an empty ProgKey. It is
        /// shown and saved when no valid new recording exists.
        /// </summary>
        private ProgKey cur_old_prog;
        /// <summary>
        /// The macro being recorded. Intervals hold absolute times while recording and gaps between
        /// steps once recording stops. It is null between OPEN and the first recording.
        /// </summary>
        private ProgKey cur_new_prog;
        private Thread hook_thread;
        /// <summary>
        /// Gate for __HookThread. It is set while recording and reset when recording stops, so the
        /// thread blocks in WaitOne instead of polling.
        /// </summary>
        private ManualResetEvent resetEvent;
        /// <summary>
        /// Set by CLOSE so the next stop of recording skips rebuilding the list. It is cleared
        /// again on that stop.
        /// </summary>
        private bool m_Close;

        private static CBKProgViewModel _instance;
        /// <summary>
        /// Lazily creates one shared instance on first read. The setter lets another instance
        /// replace it.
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
        /// <summary>
        /// Starts with an empty step list and binds the two commands. No hook thread exists until
        /// the first OPEN.
        /// </summary>
        public CBKProgViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new Helpers.RelayCommand(ProgMouseCmd_Execute);
        }

        private ObservableCollection<ProgStep> p_progList;
        public ObservableCollection<ProgStep> ProgList
        {
            get { return p_progList; }
            set
            {
                p_progList = value;
                OnPropertyChanged("ProgList");
            }
        }

        private bool p_chk_mouse_stop;
        public bool IsMouseHookStop
        {
            get { return p_chk_mouse_stop; }
            set { p_chk_mouse_stop = value; }
        }

        /// <summary>
        /// Repeat flag, 0 or 1. Turning it on while RollDelay is 0 forces RollDelay to 30, so a
        /// repeating macro never starts with a zero delay.
        /// </summary>
        private byte p_is_roll = 0;
        public byte IsRoll
        {
            get { return p_is_roll; }
            set
            {
                p_is_roll = value;
                if(p_is_roll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }


        /// <summary>
        /// Defaults to 1. UnloadedCmd_Execute puts it back to 1, and OPEN copies it from a saved
        /// macro.
        /// </summary>
        private byte p_is_combo_mode = 1;
        public byte IsComboMode
        {
            get { return p_is_combo_mode; }
            set
            {
                p_is_combo_mode = value;
                OnPropertyChanged("IsComboMode");
            }
        }

        /// <summary>
        /// Default of 30 matches the value the IsRoll setter forces. On save it is clamped to at
        /// least 1.
        /// </summary>
        private UInt16 p_roll_delay = 30;
        public UInt16 RollDelay
        {
            get { return p_roll_delay; }
            set
            {
                p_roll_delay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        private bool p_is_right_open;
        public bool IsRightOpen
        {
            get { return p_is_right_open; }
            set
            {
                p_is_right_open = value;
                OnPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Kept as text because it is copied directly into each ProgStep.Interval string by
        /// APPLY_DELAY. RightMenuOpen_Execute resets it to "1000" each time the menu opens.
        /// </summary>
        private String p_total_delay = "1000";
        public String TotalDelay
        {
            get { return p_total_delay; }
            set
            {
                p_total_delay = value;
                OnPropertyChanged("TotalDelay");
            }
        }


        private bool p_is_tip_show;
        public bool IsTipShow
        {
            get { return p_is_tip_show; }
            set { p_is_tip_show = value; OnPropertyChanged("IsTipShow"); }
        }

        /// <summary>
        /// Raised by the recording callbacks once a recording reaches 600 steps. It is cleared when
        /// recording stops.
        /// </summary>
        private bool p_is_prog_full_tip_show;
        public bool ProgFullTipShow
        {
            get { return p_is_prog_full_tip_show; }
            set { p_is_prog_full_tip_show = value; OnPropertyChanged("ProgFullTipShow"); }
        }

        /// <summary>
        /// Only a real change runs the body, so setting the same value twice neither restarts nor
        /// re-saves a recording.
        /// </summary>
        private bool p_is_rec;
        public bool IsRecording
        {
            get { return p_is_rec; }
            set
            {
                if(p_is_rec != value)
                {
                    p_is_rec = value;


                    if (p_is_rec)
                    {
                        // Starting a recording discards the displayed steps and begins a fresh
                        // ProgKey. The argument 600 matches the step bound the callbacks check.
                        if(ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        cur_new_prog = new ProgKey(600);

                        // The device is told before the hook is created, and only when a
                        // connection is selected and its HID device exists.
                        if(NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();

                        hook = new Hook(HookMode.KB);
                        // Opening the gate last means the thread never sees the new Hook before
                        // its FIFOs exist.
                        resetEvent.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The gate is closed before the hook is cleared and nulled. The thread
                            // copies the hook reference at the start of each pass, so a pass
                            // already in progress finishes on its own copy.
                            resetEvent.Reset();
                            hook.HookClear();
                            hook = null;

                        }


                        if(NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

                        if (!m_Close)
                        {
                            // A new recording is shown only when it has steps and every press was
                            // matched by a release. Otherwise the previous macro, if any, is shown
                            // again. Example: press A, release A, press B with B still held gives
                            // downCnt 2 and upCnt 1, so it is rejected.
                            if (cur_new_prog.step > 0 && cur_new_prog.downCnt <= cur_new_prog.upCnt)//需要检验，避免漏按键没有弹起
                            {
                                // Gaps must be computed before the list is built, because ProgStep
                                // reads the stored intervals. The save path later sends these gap
                                // values too.
                                __bubbleSortProgTime();
                                __UpdateProgList(cur_new_prog);
                            }
                            else if (cur_old_prog.step > 0)
                            {
                                __UpdateProgList(cur_old_prog);
                            }
                        }
                        else
                            m_Close = false;

                        // Clears the held flags that the callbacks set on the combo key grid, so
                        // the next recording starts with no cell marked as down.
                        ComboKeyProgViewModel.Instance.KeyDownClear();

                        ProgFullTipShow = false;

                    }

                    OnPropertyChanged("IsRecording");
                }
            }
        }
        

        private Helpers.RelayCommand p_cmd_prog_open;
        public Helpers.RelayCommand RightMenuOpen
        {
            get
            {
                return p_cmd_prog_open;
            }
            set
            {
                p_cmd_prog_open = value;
            }
        }

        /// <summary>
        /// The delay menu opens only when there is something recorded and no recording is running.
        /// Each open resets the proposed delay to "1000".
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if(!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "1000";
                IsRightOpen = true;
            }
        }

        private Helpers.RelayCommand p_cmd_prog_mouse;
        public Helpers.RelayCommand ProgMouseCmd
        {
            get
            {
                return p_cmd_prog_mouse;
            }
            set
            {
                p_cmd_prog_mouse = value;
            }
        }

        /// <summary>
        /// Expects a parameter of the form "state,button", e.g. "1,0" gives state 1 and button 0.
        /// It does nothing unless a recording hook exists.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] strArr = parameter.ToString().Split(',');
                byte state = Convert.ToByte(strArr[0]);
                byte button = Convert.ToByte(strArr[1]);
                // Writes a type 1 entry at the mouse FIFO's write slot, with the button stored in
                // the row field and the delay from the hook's timer. The hook thread later reads
                // it back as __hookMouseCallBackStep1(delay, state, row).
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = (byte)1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = button;

                // The write index wraps at MAX_PROG_STEP, so it always stays inside the FIFO's
                // data array.
                ++hook.clickMouseFIFO.writeAddr;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// Every child of the grid must be a ProgKeyboardButton whose AppCol is 0, 1 or 2.
        /// Otherwise the foreach cast or the array index throws. Loading then runs the same OPEN
        /// path as the page command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if(pkb == null)
            {
                pkb = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton kb in (parameter as Grid).Children)
            {
                pkb[kb.AppCol] = kb;
            }
            IsTipShow = false;
            this.PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Stopping the recording first runs the normal stop logic. Then the list, menu, repeat and
        /// combo settings go back to their defaults so the next open starts clean.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            if(IsRightOpen)
            {
                IsRightOpen = false;
            }

            if(ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            if (IsRoll == 1)
                IsRoll = 0;
            if (IsComboMode == 0)
                IsComboMode = 1;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command string is matched case-insensitively. A string that names no
            // ProgModePageCmd makes Enum.Parse throw.
            switch ((ProgModePageCmd)System.Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN://打开页面
                    // Stops any running recording. It runs before m_Close is cleared, so a stop
                    // that follows CLOSE still skips the list rebuild.
                    IsRecording = false;
                    m_Close = false;
     
                    // Only a key already in PROG mode with at least one step keeps its macro, and
                    // it is kept as a clone so edits here do not touch the stored copy until
                    // saved.
                    if(NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG)
                    {
                        if(NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                        {
                            cur_old_prog = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                        }
                        else
                        {
                            cur_old_prog = new ProgKey();
                        }
                    }
                    else
                    {

                        cur_old_prog = new ProgKey();
                    }


                    cur_new_prog = null;

                    // The repeat and combo settings are restored from the saved macro only when
                    // there is one to show. Otherwise the current property values stay.
                    if (cur_old_prog != null && cur_old_prog.step > 0)
                    {
                        __UpdateProgList(cur_old_prog);
                        IsRoll = cur_old_prog.isRoll;
                        RollDelay = cur_old_prog.rollDelay;
                        IsComboMode = cur_old_prog.isComboMode;
                    }
                    

                    // The hook thread is created once and reused on later opens, since it only
                    // blocks on the gate between recordings.
                    if (hook_thread == null)
                    {
                        __InitProgHaveThrd();
                    }

                    IsEnabled = true;

                    // A key with nothing recorded goes straight into recording.
                    if (ProgList.Count == 0)
                    {
                        IsRecording = true;
                    }
                    break;
                case ProgModePageCmd.SAVE://ComboKey进入宏模式 点击保存
                    __UpdateProgSave();
                    break;
                case ProgModePageCmd.CLOSE://ComboKey进入宏模式 点击取消
                    // Disables the page and marks the close so the next stop of recording does not
                    // rebuild the list.
                    IsEnabled = false;
                    m_Close = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY://Apply应用宏延时到全部
                    // The first step always gets "100" and every later step gets TotalDelay.
                    // Example: three steps with TotalDelay "50" become "100", "50", "50".
                    if(ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "100";
                        for(int i=1;i<ProgList.Count; ++i)
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;
                case ProgModePageCmd.CANCEL_DELAY://Cancel宏延时框
                    IsRightOpen = false;
                    break;
            }
        }

        /// <summary>
        /// Handles a hooked key event. The low byte of key selects a row in KeyList.VK_TO_INDEX,
        /// and codes past the table or mapped to 0xff in either column are ignored.
        /// </summary>
        private void __hookCallBackStep1(uint time, int wParam, int key, bool isMouse)
        {
            if ((key & 255) >= KeyList.VK_TO_INDEX.GetLength(0))
                return;

            byte row = KeyList.VK_TO_INDEX[key & 255, 0];
            byte col = KeyList.VK_TO_INDEX[key & 255, 1];

            if (col == (byte)0xff || row == (byte)0xff)
                return;

            // Runs synchronously on the UI thread, so the hook thread waits here. The step arrays
            // and the key grid flags are only touched from that one thread on this path.
            Application.Current.Dispatcher.Invoke(
                new Action(
                    () =>
                    {
                        //down
                        if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                        {
                            // EnterDetected may rewrite row and col by reference before they are
                            // used.
                            KeyList.EnterDetected(key, ref row, ref col);
                            // A down is recorded only if the cell is not already held by a key or
                            // a mouse click, so auto-repeated key-downs add one step, not many.
                            // downCnt still rises when the macro is full, which keeps the
                            // press/release balance check on stop accurate.
                            if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                cur_new_prog.downCnt++;//计算宏中按下的键，需要计算宏中按下操作数和弹起操作数是否相等
                                if (cur_new_prog.step < 600)
                                {
                                    cur_new_prog.interval[cur_new_prog.step] = time;
                                    cur_new_prog.type[cur_new_prog.step] = (byte)0;
                                    cur_new_prog.keyRow[cur_new_prog.step] = row;
                                    cur_new_prog.keyCol[cur_new_prog.step] = col;
                                    cur_new_prog.status[cur_new_prog.step] = (byte)1;
                                    ++cur_new_prog.step;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }

                            if (isMouse == true)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }                               
                        }
                        //up
                        else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                        {
                            KeyList.EnterDetected(key, ref row, ref col);
                            // Each source clears only its own held flag. If the other source still
                            // holds the cell, no release is recorded yet, and the release comes
                            // from whichever source lets go last.
                            if (isMouse == true)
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


                            // Release steps mirror press steps with status 0, and are counted in
                            // upCnt even when the 600-step limit has been reached.
                            cur_new_prog.upCnt++;//计算宏中弹起的键，需要计算宏中按下操作和弹起操作数是否相等
                            if (cur_new_prog.step < 600)
                            {
                                cur_new_prog.interval[cur_new_prog.step] = time;
                                cur_new_prog.type[cur_new_prog.step] = (byte)0;
                                cur_new_prog.keyRow[cur_new_prog.step] = row;
                                cur_new_prog.keyCol[cur_new_prog.step] = col;
                                cur_new_prog.status[cur_new_prog.step] = (byte)0;
                                ++cur_new_prog.step;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            } 
                        }

                    }
                )
            );
        }
        /// <summary>
        /// Records a down or up for a grid cell from the click keyboard FIFO, with row and col
        /// already resolved. It marks the cell with the mouse flag, so a physical key-down on the
        /// same cell while it is held adds no step.
        /// </summary>
        private void __hookKeyboardCallBackStep1(uint time, byte state, byte row, byte col)
        {
                Application.Current.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            if (state == 1)//down
                            {
                                if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                {
                                    cur_new_prog.downCnt++;//计算宏中按下的键，需要计算宏中按下操作数和弹起操作数是否相等
                                    if (cur_new_prog.step < 600)
                                    {
                                        cur_new_prog.interval[cur_new_prog.step] = time;
                                        cur_new_prog.keyRow[cur_new_prog.step] = row;
                                        cur_new_prog.keyCol[cur_new_prog.step] = col;
                                        cur_new_prog.status[cur_new_prog.step] = (byte)1;
                                        ++cur_new_prog.step;
                                    }
                                    else
                                    {
                                        ProgFullTipShow = true;
                                    }
                                }
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;


                            }
                            else//up
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                                    return;

                                cur_new_prog.upCnt++;//计算宏中弹起的键，需要计算宏中按下操作和弹起操作数是否相等
                                if (cur_new_prog.step < 600)
                                {
                                    cur_new_prog.interval[cur_new_prog.step] = time;
                                    cur_new_prog.keyRow[cur_new_prog.step] = row;
                                    cur_new_prog.keyCol[cur_new_prog.step] = col;
                                    cur_new_prog.status[cur_new_prog.step] = (byte)0;
                                    ++cur_new_prog.step;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }


                        }
                    )
                );
        }

        /// <summary>
        /// Appends a mouse step directly on the hook thread, with type 1, the button and its state.
        /// Only the button highlight is sent to the dispatcher.
        /// </summary>
        private void __hookMouseCallBackStep1(uint time, int state, int button)
        {
            if (cur_new_prog.step < 600)
            {
                cur_new_prog.interval[cur_new_prog.step] = time;
                cur_new_prog.type[cur_new_prog.step] = (byte)1;
                cur_new_prog.mouseButton[cur_new_prog.step] = (byte)button;
                cur_new_prog.status[cur_new_prog.step] = (byte)state;
                ++cur_new_prog.step;
            }
            else
            {
                ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke(
                new Action(
                    () =>
                    {
                        if ((byte)state == 1)//down
                        {
                            // Two button codes share each control: button >> 1 maps 0 and 1 to
                            // control 0, 2 and 3 to control 1, and 4 and 5 to control 2.
                            pkb[(byte)button >> 1].IsMouseDown = true;
                        }
                        else
                        {
                            pkb[(byte)button >> 1].IsMouseDown = false;
                        }
                    }
                )
            );
        }

        /// <summary>
        /// Rebuilds the visible list with one ProgStep per recorded step. Callers check step &gt; 0
        /// first, because an empty macro throws here.
        /// </summary>
        private void __UpdateProgList(ProgKey prog)
        {
            if(prog.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                for (var i = 0; i < prog.step; ++i)
                {
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
            {
                throw new Exception("__UpdateProgList: prog_step err");
            }
        }

        /// <summary>
        /// Working from the last step down to index 1, each interval becomes the difference from
        /// the step before it. Going downward means every subtraction still reads the earlier
        /// absolute value. Example: times 100, 250, 400, 700 become 100, 150, 150, 300. Entry 0
        /// is left unchanged.
        /// </summary>
        private void __bubbleSortProgTime()
        {
            for(int i = cur_new_prog.step - 1; i > 0 ; --i)
            {
                cur_new_prog.interval[i] -= cur_new_prog.interval[i - 1];
            }
        }

        //对record中的宏步进行操作
        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            // The total step count across all combo keys goes into bytes 3 and 4 of the trigger
            // and settings packets.
            ushort sum_cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();

            //当前宏键的组合键数据
            for (var j = 0; j < 2; ++j)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)sum_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(sum_cnt >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(j + 1);//需拆分包发送
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                // Each trigger key packet carries three 32-bit trigger values, low byte first, at
                // offsets 8, 12 and 16. Only indices 0 to 4 exist, so packet 1 carries keys 0 to 2
                // and packet 2 carries keys 3 and 4.
                for (var k = (j * 3); k < (j * 3 + 3); ++k)
                {
                    if (k < 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (k - (j * 3)) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[k];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (k - (j * 3)) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[k] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (k - (j * 3)) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[k] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (k - (j * 3)) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[k] >> 24);
                    }
                }
                // Each row is filled in place at writeAddr. The index advances, wrapping at 512,
                // only after WaitSendBufRoom returns.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            //当前宏键的类型数据
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)sum_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(sum_cnt >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            // Step count, repeat flag, combo flag and repeat delay are written only for a macro
            // that has steps. Both 16-bit values are low byte first.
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
            ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            //当前宏键的宏步信息
            int loopCnt;
            int lastLoopCnt;
            // With a divisor of 1, any step count takes the first branch, so loopCnt equals the
            // step count and lastLoopCnt is 1. Each step goes in its own packet.
            if (prog_key.step % 1 == 0)
            {
                loopCnt = prog_key.step / 1;
                lastLoopCnt = 1;
            }
            else
            {
                loopCnt = prog_key.step / 1 + 1;
                lastLoopCnt = prog_key.step % 1;
            }

            // Packet j carries cbk_cmd, the packet count, its own index j, the key index and the
            // total step count. Example: a 3-step macro sends packets j = 0, 1 and 2.
            for (int j = 0; j < loopCnt; ++j)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)14;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)loopCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(loopCnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)j;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(j >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)lastLoopCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                int loopCnt2;
                // Both branches give one step per packet, because lastLoopCnt is 1 here, so k is
                // always 0 and kPack equals j.
                if (j != (loopCnt - 1))// 1 cycle
                {
                    loopCnt2 = 1;
                }
                else// compl
                {
                    loopCnt2 = lastLoopCnt;
                }


                for (int k = 0; k < loopCnt2 ; ++k)//pkat_left_key_cur_off
                {
                    var kPack = j + k;
                    int pktBufBase = k * 8;
                    // Only the low 16 bits of each interval are written, so a gap of 70000 is sent
                    // as 4464. Bytes 14 and 15 of the step slot are not written.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + pktBufBase] = (byte)prog_key.interval[kPack];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + pktBufBase] = (byte)(prog_key.interval[kPack] >> 8);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + pktBufBase] = prog_key.type[kPack];

                    // Key steps carry column then row in bytes 17 and 18. Mouse steps carry the
                    // button in byte 17. Byte 19 holds the press or release status for both.
                    if (prog_key.type[kPack] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + pktBufBase] = prog_key.keyCol[kPack];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + pktBufBase] = prog_key.keyRow[kPack];
                    }
                    else if (prog_key.type[kPack] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + pktBufBase] = prog_key.mouseButton[kPack];
                    }


                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + pktBufBase] = prog_key.status[kPack];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }


        /// <summary>
        /// Copies the trigger keys (as a new array) and mode from CBKTrigViewModel's current entry
        /// into the chosen key and marks it active. If the new recording passes the same check as
        /// on save, a clone of it replaces the stored macro.
        /// </summary>
        private void __DataThreadStep1()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = (byte)1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            if (cur_new_prog != null && cur_new_prog.step > 0 && cur_new_prog.downCnt <= cur_new_prog.upCnt)
            {
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = cur_new_prog.Clone();
            }
        }

        /// <summary>
        /// Saves only when a device is connected. EnabledLevel is lowered first and raised back
        /// only on failure, and only while it is below zero.
        /// </summary>
        private void __UpdateProgSave()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey prog = null;
                // A valid new recording, with steps and balanced presses and releases, is
                // preferred. Its repeat delay is clamped to at least 1 even when repeat is off.
                if (cur_new_prog != null && cur_new_prog.step > 0 && cur_new_prog.downCnt <= cur_new_prog.upCnt)
                {
                    cur_new_prog.isRoll = IsRoll;
                    cur_new_prog.isComboMode = IsComboMode;
                    if (RollDelay < 1)
                        RollDelay = 1;
                    cur_new_prog.rollDelay = RollDelay;
                    prog = cur_new_prog;
                }
                else if (cur_old_prog != null && cur_old_prog.step > 0)//1step == 1cir
                {
                    // Falling back to the previous macro keeps its old repeat delay unless repeat
                    // is on, in which case the clamped current value is used.
                    cur_old_prog.isRoll = IsRoll;
                    cur_old_prog.isComboMode = IsComboMode;
                    if(IsRoll == 1)
                    {
                        if (RollDelay < 1)
                            RollDelay = 1;
                        cur_old_prog.rollDelay = RollDelay;
                    }
                    prog = cur_old_prog;
                }


                bool failed_flag = false;
                if (prog != null && prog.step > 0)
                {
                    // The macro is installed tentatively, so UpdateCntStep can count it against
                    // the shared 600-step budget of all keys.
                    KEY_MODE oldMode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = prog;

                    //判断上层键帽直接的步是否有溢出
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 600)
                    {
                        // Over budget: the previous mode and macro are restored, and the count is
                        // recomputed so the stored total matches the restored state.
                        failed_flag = true;
                        //存储失败 恢复原有模式和宏
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = oldMode;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = oldProg;
                        ComboKeyProgViewModel.Instance.UpdateCntStep();
                        MessageBox.Show("The macro is too long to be stored,Please reprogram it.", "Prompt");
                    }
                    else
                    {
                        // Modifier and media settings for this key are reset before the macro data
                        // is copied and sent.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);//宏键无Media
                        __DataThreadStep1();
                        //发送连击页面，先发送一次数据，确认输入为以发送成功
                        SendProgData(prog, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }
                }
                else
                    failed_flag = true;

                if(failed_flag && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        private void __InitProgHaveThrd()
        {
            // The gate starts closed, so the new thread blocks until a recording opens it.
            resetEvent = new ManualResetEvent(false);
            hook_thread = new Thread(new ThreadStart(__HookThread));
            hook_thread.Priority = ThreadPriority.Highest;
            hook_thread.Start();
        }

        /// <summary>
        /// Loops for the life of the process. Each pass handles at most one entry from each of the
        /// three FIFOs, in a fixed order, then sleeps 1 ms only if all three are empty.
        /// </summary>
        private void __HookThread()
        {
            while (true)
            {
                resetEvent.WaitOne();
                // The field is read once per pass, so setting it to null on the UI thread cannot
                // change the hook mid-pass.
                Hook hook = this.hook;
                
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // A type 0 hook entry passes its delay as the time, and its hwnd field
                            // as the key code.
                            __hookCallBackStep1(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while(true) { }

                        }
                        // Read indexes wrap at MAX_PROG_STEP, the same modulus the writers use. A
                        // FIFO is empty exactly when its read and write indexes are equal.
                        ++hook.hookFIFO.readAddr;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if(hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        __hookKeyboardCallBackStep1(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        ++hook.clickKeyboardFIFO.readAddr;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        __hookMouseCallBackStep1(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        ++hook.clickMouseFIFO.readAddr;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }


                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr
                    && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr
                    && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

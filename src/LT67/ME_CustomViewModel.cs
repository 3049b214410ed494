/*
 * Drives the custom-key page for one key: it records key presses into a step program, shows the
 * steps as editable rows in ProgList, and writes the result to the key table and the connected HID
 * device. Opening the page (PageCmd "Open") clones the key's stored program into beginProg and
 * starts one monitor thread. Setting IsRecording to true creates a fresh 800-step setProg and a
 * keyboard Hook and signals that thread, which drains the hook's FIFOs and appends down and up
 * steps on the UI thread. Stopping the recording turns absolute times into per-row intervals for
 * display. Save sums the edited intervals back into cumulative delays, stores the program on the
 * key, and SendProgData queues one header packet and one packet per step. The quit flag, setProg,
 * beginProg and the MixEnterViewModel key flags are shared by these paths, so OPEN has to run
 * before a recording starts.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

using RenraDex.Helpers;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// ME_Custom（自定义键）页面ViewModel类
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field of Instance; it stays null until the first read or an explicit assignment.
        /// </summary>
        private static ME_CustomViewModel instance = null;
        /// <summary>
        /// While editing, each row's Interval text is the time since the previous step; Save adds
        /// them up again into cumulative delays.
        /// </summary>
        private ObservableCollection<ME_CustomStep> progList;

        /// <summary>
        /// 1 means the program loops; Save copies this value into ME_Custom.isRoll.
        /// </summary>
        private byte isRoll = 0;
        /// <summary>
        /// Loop delay shown to the user, default 200; it excludes the last step's cumulative delay,
        /// which OPEN subtracts and Save adds back.
        /// </summary>
        private uint delay = 200;
        private bool isRightOpen = false;
        /// <summary>
        /// Text of the batch interval; APPLY_DELAY copies it into every row except the first, and
        /// RightMenuOpen_Execute resets it to "200" each time.
        /// </summary>
        private string totalDelay = "200";
        private bool isTipShow = false;
        private bool progFullTipShow = false;
        /// <summary>
        /// Set by CLOSE so the next stop of a recording drops the captured steps instead of showing
        /// them; the stop path and OPEN set it back to false.
        /// </summary>
        private bool quit = false;
        private bool isRecording = false;
        private RelayCommand rightMenuOpen = null;
        /// <summary>
        /// Non-null only while recording; HookFifoRead reads it from the monitor thread on every
        /// pass.
        /// </summary>
        public Hook hook = null;
        /// <summary>
        /// Program being recorded, created with room for 0x320 (800) steps, the same limit the
        /// callbacks check. OPEN sets it to null, so it holds data only after a recording starts.
        /// </summary>
        ME_Custom setProg = null;
        /// <summary>
        /// Clone of the key's stored program taken in OPEN, so row edits reach the key table only
        /// when Save assigns it there.
        /// </summary>
        ME_Custom beginProg = null;
        /// <summary>
        /// Shared instance created on the first read when none is set; the setter can replace it,
        /// and assigning null makes the next read build a new one.
        /// </summary>
        public static ME_CustomViewModel Instance
        {
            get
            {
                if (null == instance)
                {
                    instance = new ME_CustomViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public ME_CustomViewModel()
        {
            // ProgList starts empty and the menu command is created once per instance.
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }

        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return this.progList; }
            set { this.progList = value; OnPropertyChanged("ProgList"); }
        }

        public byte IsRoll
        {
            get { return this.isRoll; }
            set
            {
                this.isRoll = value;
                // Loop mode gets the default of 30 only when RollDelay is 0; any other value is
                // kept, e.g. 200 stays 200 when switching to loop mode.
                if ((value == 1) && (this.RollDelay == 0))//当且仅当循环模式且没进入过循环模式时，设置默认循环周期
                {
                    this.RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }

        private bool isMouseHookStop;
        /// <summary>
        /// Stores the flag without raising PropertyChanged, so bindings are not refreshed when it
        /// changes.
        /// </summary>
        public bool IsMouseHookStop
        {
            get { return this.isMouseHookStop; }
            set
            {
                this.isMouseHookStop = value;
            }
        }

        public uint RollDelay
        {
            get { return this.delay; }
            set
            {
                // Convert.ToUInt16 accepts 0 to 65535; a larger value such as 70000 throws
                // OverflowException and leaves the field unchanged.
                this.delay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        public bool IsRightOpen
        {
            get { return this.isRightOpen; }
            set
            {
                this.isRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }

        public string TotalDelay
        {
            get { return this.totalDelay; }
            set
            {
                this.totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        public bool IsTipShow
        {
            get { return this.isTipShow; }
            set { this.isTipShow = value; OnPropertyChanged("IsTipShow"); }
        }

        public bool ProgFullTipShow
        {
            get { return this.progFullTipShow; }
            set { this.progFullTipShow = value; OnPropertyChanged("ProgFullTipShow"); }
        }

        public bool IsRecording
        {
            get { return this.isRecording; }
            set
            {
                // Acts only on a real change, so assigning the current value again starts or stops
                // nothing.
                if (isRecording != value)
                {
                    isRecording = value;
                    if (isRecording)
                    {
                        // Starting discards the rows on screen and the step flags held by
                        // MixEnterViewModel, then records into a new 800-step setProg.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        setProg = new ME_Custom(0x320);
                        quit = false;
                        // With a connected device that has a HID handle, the device-side hook is
                        // switched off for the length of the recording and switched on again on
                        // stop.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            //禁用HOOK
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        //创键KEYBOARD的HOOK，并开始录制
                        hook = new Hook(HookMode.KB);
                        // Signalling lets HookFifoRead start draining the new hook; manualEvent_
                        // is created by HookStart during OPEN, so OPEN must have run before
                        // recording starts.
                        manualEvent_.Set();
                    }
                    else
                    {
                        // Clearing the hook and resetting the event parks the monitor thread in
                        // WaitOne until the next recording.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            manualEvent_.Reset();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            //使能HOOK
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // When CLOSE set quit, the captured steps are neither shown nor flagged
                        // and only the flag is cleared.
                        if (!quit)
                        {
                            //结束录制判定为按下数不多于松开数
                            if ((setProg.step > 0)
                                && (setProg.downCnt <= setProg.upCnt))
                            {
                                //结束录制，处理每帧延时后显示
                                ProgWhereClear();
                                // ProgWhereClear must run first: it turns absolute times into
                                // intervals, then DevShowProg sets the first delay to 0 and builds
                                // the rows from setProg.
                                DevShowProg(setProg);
                                MixEnterViewModel.Instance.ProgFlagInit(setProg);
                            }
                            else
                            {
                                //无按键录制
                                if (beginProg.step > 0)
                                {
                                    // Nothing usable was captured (no steps, or more presses than
                                    // releases), so the program cloned at OPEN is shown again if
                                    // it has steps.
                                    DevShowProg(beginProg);
                                    MixEnterViewModel.Instance.ProgFlagInit(beginProg);
                                }
                                // KeyDownClear is called only on this branch; the successful
                                // branch above does not call it.
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            quit = false;
                        }
                        // The overflow tip is hidden on every stop, whether or not the steps were
                        // kept.
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // PageCmd_Execute parses "Open" case-insensitively, so each page load runs the OPEN
            // case and reloads the key's stored program.
            IsTipShow = false;
            PageCmd.Execute("Open");
        }
        public RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set { rightMenuOpen = value; }
        }
        public void RightMenuOpen_Execute(object parameter)
        {
            // The batch-interval panel opens only when no recording runs and there is at least one
            // row, with its text reset to "200".
            if (!IsRecording)
            {
                if (ProgList.Count > 0)
                {
                    TotalDelay = "200";
                    IsRightOpen = true;
                }
            }
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;//进行按键录制时强制关闭录制功能
            if (MixEnterViewModel.Instance.curKey != null)//为空在卸载时表示从未进入过自定义页面 
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }
            // Rows and loop mode are reset so the next OPEN starts from an empty list; RollDelay
            // is left alone because OPEN sets it again.
            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            if (this.IsRoll == 1)
            {
                this.IsRoll = 0;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse with ignoreCase true maps text such as "Open" or "apply_delay" to the
            // enum value; a name not in ME_CustomPageCMD throws ArgumentException, and a parameter
            // that is not a string fails the cast.
            ME_CustomPageCMD pageCMD = (ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true);
            switch (pageCMD)
            {
                case ME_CustomPageCMD.OPEN:
                    {
                        // Any recording still running is stopped before the stored program is
                        // reloaded.
                        IsRecording = false;
                        quit = false;
                        // Reads the key at the column and row currently chosen in
                        // MixEnterViewModel; Clone keeps row edits away from the stored program
                        // until Save.
                        beginProg = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                        setProg = null;
                        if (beginProg.step > 0)
                        {
                            for (int i = 0; i < beginProg.step; i++)
                            {
                                // Rows are appended to ProgList, which UnloadedCmd_Execute emptied
                                // when the page was last left.
                                ProgList.Add(new ME_CustomStep(beginProg, i, true));
                            }
                            MixEnterViewModel.Instance.ProgFlagInit(beginProg);
                            IsRoll = beginProg.isRoll;
                            if (IsRoll == 1)
                            {
                                // The stored rollDelay includes the last step's cumulative delay,
                                // so it is subtracted for display; e.g. a stored 330 with a last
                                // delay of 300 shows 30, and Save adds the 300 back.
                                RollDelay = beginProg.rollDelay - Convert.ToUInt32(beginProg.delay[beginProg.step - 1]);
                            }
                        }
                        else
                        {
                            // A key without steps starts in single mode with the default loop
                            // delay of 200.
                            IsRoll = 0;
                            RollDelay = 200;
                        }
                        //开启监控程序是否运行线程
                        if (null == hookThread)
                        {
                            // The monitor thread is created once per instance and then stays
                            // alive, blocked on manualEvent_ whenever no recording runs.
                            HookStart();
                        }
                        this.IsEnabled = true;
                    }
                    break;
                case ME_CustomPageCMD.SAVE:
                    {
                        Save();
                    }
                    break;
                case ME_CustomPageCMD.CLOSE:
                    {
                        this.IsEnabled = false;
                        // Disables the page and marks the next stop of a recording as discarded;
                        // if no recording is running the flag stays set until OPEN clears it.
                        quit = true;
                    }
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    {
                        if (ProgList.Count > 0)
                        {
                            // The first row always gets 0 and every other row the panel text; e.g.
                            // "150" over four rows gives 0,150,150,150, which Save sums to
                            // 0,150,300,450. Text that is not a number is only rejected later by
                            // TryProgList2Prog.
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
                        // Closes the panel without touching the rows.
                        IsRightOpen = false;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 解析显示当前按键功能值
        /// </summary>
        private void DevShowProg(ME_Custom prog)
        {
            // Needs at least one step; with zero it throws rather than showing an empty list.
            if (prog.step > 0)
            {
                prog.delay[0] = 0;//第一帧延时设置为0
                // The zero is written into the passed program itself, so setProg or beginProg
                // keeps it for a later Save.
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                //加载录制序列
                for (int stepIndex = 0; stepIndex < prog.step; stepIndex++)
                {
                    ProgList.Add(new ME_CustomStep(prog, stepIndex, false));
                }
            }
            else
            {
                throw new Exception("Can not show prog ,step setting erro !! check the code !!");
            }
        }

        /// <summary>
        /// 结束帧的延时数据处理
        /// </summary>
        private void ProgWhereClear()
        {
            // Runs from the last step down so each subtraction still sees its predecessor's
            // absolute time; e.g. times 100,250,400 become 100,150,150, and DevShowProg then sets
            // the first to 0. An upward loop would subtract values already converted.
            for (int m = setProg.step - 1; m > 0; m--)
            {//每帧延时等于自己减前一帧
                setProg.delay[m] = setProg.delay[m] - setProg.delay[m - 1];
            }
        }

        /// <summary>
        /// Handles one keyboard hook entry on the monitor thread: the low byte of hwnd indexes
        /// KeyList.VK_TO_INDEX for row and column, and entries past the table or not mapping to a
        /// physical key are ignored.
        /// </summary>
        private void KeyEventCallback(uint delay, int wParam, int hwnd, bool isMouse)
        {
            byte row = 0;
            byte column = 0;

            if ((hwnd & 0x0FF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                column = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];

                // EnterDetected receives row and column by reference and may change them before
                // the physical-key check.
                KeyList.EnterDetected(hwnd, ref row, ref column);
                if (KeyList.IsPhyKey(row, column) == true)
                {
                    // The table row is one higher than the row used by meb and the program, so it
                    // is lowered by one before either is touched.
                    row = (byte)(row - 1);
                    // Dispatcher.Invoke runs the body on the UI thread and blocks the monitor
                    // thread until it finishes, so setProg, the meb flags and ProgFullTipShow
                    // change only on the UI thread and in FIFO order.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (((uint)wParam) == Hook.WM_KEYDOWN || ((uint)wParam) == Hook.WM_SYSKEYDOWN)
                        {
                            // A press is counted and stored only when neither the key nor the
                            // click source already holds this key, so auto-repeat downs and a
                            // second press of the same key from the other source add no step.
                            if ((!MixEnterViewModel.Instance.meb[column, row].IsKeyDown) && (!MixEnterViewModel.Instance.meb[column, row].IsMouseDown))
                            {
                                setProg.downCnt++;
                                // From the 800th step on, presses still raise downCnt but are not
                                // stored, and the full tip is shown.
                                if (setProg.step < 800)
                                {
                                    setProg.delay[setProg.step] = delay;
                                    setProg.row[setProg.step] = row;
                                    setProg.col[setProg.step] = column;
                                    setProg.status[setProg.step] = 1;
                                    setProg.step++;
                                }
                                else
                                {
                                    //录制内存溢出
                                    ProgFullTipShow = true;
                                }
                            }
                            // The source's flag is set even when no step was stored, which keeps
                            // later repeats from being recorded.
                            if (isMouse)
                            {
                                MixEnterViewModel.Instance.meb[column, row].IsMouseDown = true;
                            }
                            else
                            {
                                MixEnterViewModel.Instance.meb[column, row].IsKeyDown = true;
                            }
                        }
                        else if (((uint)wParam) == Hook.WM_KEYUP || ((uint)wParam) == Hook.WM_SYSKEYUP)
                        {
                            // A release clears only its own source's flag; while the other source
                            // still holds the key nothing is recorded, so one key gives one up
                            // step after both let go.
                            if (isMouse)
                            {
                                MixEnterViewModel.Instance.meb[column, row].IsMouseDown = false;
                                if (MixEnterViewModel.Instance.meb[column, row].IsKeyDown)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                MixEnterViewModel.Instance.meb[column, row].IsKeyDown = false;
                                if (MixEnterViewModel.Instance.meb[column, row].IsMouseDown)
                                {
                                    return;
                                }
                            }

                            // upCnt rises even when the program is full, which feeds the downCnt
                            // <= upCnt check on stop.
                            setProg.upCnt++;
                            if (setProg.step < 800)
                            {
                                setProg.delay[setProg.step] = delay;
                                setProg.row[setProg.step] = row;
                                setProg.col[setProg.step] = column;
                                setProg.status[setProg.step] = 0;
                                setProg.step++;
                            }
                            else
                            {
                                //录制内存溢出
                                ProgFullTipShow = true;
                            }
                        }
                    }));
                }
            }
        }
        /// <summary>
        /// Records click entries with the same rules as KeyEventCallback, but the row and column
        /// arrive ready, so no table lookup or row shift is done; state 1 is a press, any other
        /// value a release, and both are tracked as the mouse source.
        /// </summary>
        private void ClickKeyboardCallback(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (state == 1)
                {
                    if ((!MixEnterViewModel.Instance.meb[col, row].IsKeyDown) && (!MixEnterViewModel.Instance.meb[col, row].IsMouseDown))
                    {
                        setProg.downCnt++;
                        if (setProg.step < 800)
                        {
                            setProg.delay[setProg.step] = delay;
                            setProg.row[setProg.step] = row;
                            setProg.col[setProg.step] = col;
                            setProg.status[setProg.step] = 1;
                            setProg.step++;
                        }
                        else
                        {
                            //录制内存溢出
                            ProgFullTipShow = true;
                        }
                    }
                    // The mouse flag is set even when the press was not stored, so a key press of
                    // the same key while it is held adds no step.
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                }
                else
                {
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                    // A release while the key source still holds the key records nothing, matching
                    // the key-event path.
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                    {
                        return;
                    }
                    setProg.upCnt++;
                    if (setProg.step < 800)
                    {
                        setProg.delay[setProg.step] = delay;
                        setProg.row[setProg.step] = row;
                        setProg.col[setProg.step] = col;
                        setProg.status[setProg.step] = 0;
                        setProg.step++;
                    }
                    else
                    {
                        //录制内存溢出
                        ProgFullTipShow = true;
                    }
                }
            }));
        }

        /// <summary>
        /// 向设备发送自定义键的数值，发送移动设置的结束帧最后处理，因为结束帧是动态变化的
        /// </summary>
        public void SendProgData(ME_Custom prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Needs a connected device: conn_index indexes fastConnList directly and hidDev is
            // used without a null check. Multi-byte fields are written low byte first, e.g. the
            // 16-bit GetAllStep result in bytes 3 and 4.
            ushort checkSum = MixEnterViewModel.Instance.GetAllStep();
            // Header packet: bytes 0 and 1 are 8 and 9 (step packets use 10), byte 2 the command,
            // 5 and 6 column and row, 7 to 12 the key's lock, mode, RGB flag and colour, 13 the
            // loop flag, 14 to 17 rollDelay and 18 to 19 the step count.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(checkSum);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(checkSum >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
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

            // WaitSendBufRoom is called after the slot is filled and before writeAddr moves on;
            // the mask keeps the index in 0..511, e.g. 511 + 1 wraps to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr) & 0x1ff;

            int packetNum;
            int lastPacketSteps;
            // With a divisor of 1 the remainder is 0 for every step count, so packetNum equals
            // step and lastPacketSteps is 1; e.g. 5 steps give five packets, k from 0 to 4, each
            // carrying one step.
            if (prog_key.step % 1 == 0)
            {
                packetNum = prog_key.step / 1;
                lastPacketSteps = 1;
            }
            else//最后一帧
            {
                packetNum = (prog_key.step / 1) + 1;
                lastPacketSteps = prog_key.step % 1;
            }
            for (int k = 0; k < packetNum; k++)
            {
                // Every step packet repeats the command, the packet count, its index k, the steps
                // in the last packet, the key position and the total step count in bytes 2 to 11
                // before its step data.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 10;

                //寄存数据:2
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = ((byte)prog_cmd);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)packetNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(packetNum >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)k;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(k >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)lastPacketSteps;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                int j;
                // Each packet before the last holds one step and the last holds lastPacketSteps,
                // which is also 1 with this divisor.
                if (k != (packetNum - 1))
                {
                    j = 1;
                }
                else//最后一帧
                {
                    j = lastPacketSteps;
                }
                for (int i = 0; i < j; i++)
                {
                    // progIndex equals k when a packet holds one step; each step takes 8 bytes
                    // from offset 12: delay in 12 to 15, then column, row and status in 17 to 19,
                    // with byte 16 not written here.
                    int progIndex = k * 1 + i;
                    int f = i * 8;

                    //寄存数据:2+j
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + f] = ((byte)prog_key.delay[progIndex]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + f] = ((byte)(prog_key.delay[progIndex] >> 8));
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + f] = ((byte)(prog_key.delay[progIndex] >> 16));
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + f] = ((byte)(prog_key.delay[progIndex] >> 24));
                    //寄存数据:2+j+2
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + f] = (prog_key.col[progIndex]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + f] = (prog_key.row[progIndex]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + f] = (prog_key.status[progIndex]);
                }

                // Same wait and 512-slot wrap as the header packet, once per step packet.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr) & 0x1ff;
            }
        }

        /// <summary>
        /// Saving works only with a connected device; without one nothing is stored or sent and
        /// EnabledLevel is left unchanged.
        /// </summary>
        private void Save()
        {
            //保存功能
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                ME_Custom data_source = null;
                // EnabledLevel is lowered before saving; each failure path below raises it again
                // only when it went below zero.
                MainWindowViewModel.Instance.EnabledLevel--;
                // A finished recording is preferred when it has steps and no more presses than
                // releases; otherwise the program cloned at OPEN is saved with its possibly edited
                // rows.
                if ((setProg != null) && (setProg.step > 0) && (setProg.downCnt <= setProg.upCnt))
                {
                    // Row text that is not a number or does not fit a uint stops the save; delays
                    // converted before the failing row stay written in setProg.
                    if (!TryProgList2Prog(setProg))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        return;
                    }
                    setProg.isRoll = IsRoll;
                    // A loop delay below 1 is raised to 1 through the property, so the page shows
                    // the corrected value too.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    // rollDelay stores the loop delay plus the last step's cumulative delay; e.g.
                    // RollDelay 30 and a last delay of 300 give 330. For a recording this is
                    // computed whether or not loop mode is on.
                    setProg.rollDelay = RollDelay + Convert.ToUInt32(setProg.delay[setProg.step - 1]);
                    data_source = setProg;
                }
                else if ((beginProg != null) && (beginProg.step > 0))
                {
                    if (!TryProgList2Prog(beginProg))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        return;
                    }
                    beginProg.isRoll = IsRoll;
                    // For the cloned program rollDelay is recomputed only in loop mode; otherwise
                    // it keeps the value it had at OPEN.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        beginProg.rollDelay = RollDelay + Convert.ToUInt32(beginProg.delay[beginProg.step - 1]);
                    }
                    data_source = beginProg;
                }

                // The chosen program replaces the key's custom object, and the key becomes an
                // unlocked CUSTOM key with the page's RGB choice, before the packets are queued
                // and the key view reloaded.
                if ((data_source != null) && (data_source.step > 0))
                {
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0x00;//锁定标志
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = (byte)ME_MODE.CUSTOM;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = data_source;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = (byte)0x01;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = data_source.rollDelay;
                    // SendProgData takes row before column, which matches the argument order used
                    // here.
                    SendProgData(data_source, MixEnterViewModel.Instance.curKeyRowNum, MixEnterViewModel.Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET);
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);//ME页面增加自定义字符串信息
                }
                else
                {
                    // With nothing to save, EnabledLevel is raised again only if it went below
                    // zero.
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }
        /// <summary>
        /// Accumulates the intervals of the list into each frame's total delay.
        /// </summary>
        /// <param name="prog"></param>
        private void ProgList2Prog(ME_Custom prog)
        {
            for (int i = 0; i < ProgList.Count; i++)
            {
                prog.delay[i] = 0;
                if (i > 0)
                {
                    // The inner loop sums rows 0 through i, the first row included; e.g. intervals
                    // "0","150","150" give 0,150,300. Convert.ToUInt32 throws FormatException on
                    // non-numeric text and OverflowException on negative or too large values.
                    for (int j = 0; j <= i; j++)
                    {
                        prog.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    prog.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }

        /// <summary>
        /// Turns the two conversion errors into false so Save can stop quietly; any other exception
        /// still propagates to the caller.
        /// </summary>
        private bool TryProgList2Prog(ME_Custom prog)
        {
            try
            {
                ProgList2Prog(prog);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        /// <summary>
        /// Created once by HookStart and never replaced; manualEvent_ gates it, signalled while
        /// recording and reset when recording stops.
        /// </summary>
        System.Threading.Thread hookThread = null;
        System.Threading.ManualResetEvent manualEvent_ = null;
        /// <summary>
        /// 开始录制监视线程
        /// </summary>
        private void HookStart()
        {
            // The event starts unsignalled, so the new thread waits in WaitOne until the first
            // recording begins.
            manualEvent_ = new System.Threading.ManualResetEvent(false);
            hookThread = new System.Threading.Thread(new System.Threading.ThreadStart(HookFifoRead));
            hookThread.Priority = System.Threading.ThreadPriority.Highest;
            hookThread.Start();
        }


        /// <summary>
        /// 录制数据监视任务,防止用于数据队列溢出
        /// </summary>
        private void HookFifoRead()
        {
            while (true)
            {
                // Blocks while the event is reset, which is whenever no recording runs.
                manualEvent_.WaitOne();
                // The field is copied once per pass, so the UI thread setting it to null on stop
                // does not affect a pass already running.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // At most one entry from each FIFO is handled per pass, followed by a 1 ms
                    // sleep; entries whose type is not KB_TYPE are skipped but still consumed.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            KeyEventCallback(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        hook.hookFIFO.readAddr++;
                        // Read indices wrap modulo hook.MAX_PROG_STEP, the same ring size used for
                        // both FIFOs.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The click FIFO is drained the same way and its entries go to
                    // ClickKeyboardCallback with row and column as stored.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ClickKeyboardCallback(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;

                    }
                }
                System.Threading.Thread.Sleep(1);
            }
        }
    }

}

/*
 * Records a key-press sequence from a global keyboard hook, lets the user edit the per-step
 * intervals in a bound list, and writes the result to the selected key and to the connected device
 * as HID packets. Opening the page loads the key's stored sequence into ProgList and starts one
 * worker thread. Setting IsRecording to true installs a Hook and signals that thread, which drains
 * the hook's FIFOs and appends press and release steps to the capture buffer on the UI thread.
 * Setting IsRecording to false pauses the thread, converts the captured timestamps to gaps and
 * rebuilds ProgList, unless the page was closed first. Save turns the rows' intervals back into
 * cumulative delays, stores them on the key and calls SendProgData, which queues a header packet
 * followed by one packet per step.
 */
using System;
using System.Windows;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Collections.ObjectModel;
using System.Threading;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// View model for the single-key sequence page, reached through the lazily created Instance;
    /// the page commands, the recording switch and the worker thread all share the capture buffers
    /// pre_prog and moused.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        /// <summary>
        /// Pause added after the last step when looping, in milliseconds per the packet comment
        /// below; 200 is also what OPEN restores for a key with no stored steps.
        /// </summary>
        private uint _RollDelay = 200;
        /// <summary>
        /// Text of the interval that APPLY_DELAY copies into every step after the first;
        /// RightMenuOpen_Execute resets it to "0" each time the menu opens.
        /// </summary>
        private string _TotalDelay = "0";
        static ME_CustomViewModel _Instance;
        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }
        private ObservableCollection<ME_CustomStep> _ProgList;
        /// <summary>
        /// Holds 0 or 1; Save copies it into the sequence's isRoll, which goes out in header byte
        /// 13.
        /// </summary>
        private byte _IsRoll;
        private bool _IsRightOpen;
        private bool _IsTipShow;
        private bool _ProgFullTipShow;
        private bool _IsRecording;
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get
            {
                return _ProgList;
            }
            set
            {
                _ProgList = value;
                RaisePropertyChanged("ProgList");
            }
        }
        public static ME_CustomViewModel Instance
        {
            get
            {
                // Created on first read and then kept; the setter can replace it, and later reads
                // return the replacement.
                if (_Instance == null)
                {
                    _Instance = new ME_CustomViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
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
                // Turning looping on with a zero pause raises the pause to 30, so a looping
                // sequence does not restart with no gap; a nonzero pause is left as it is.
                if (_IsRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                RaisePropertyChanged("IsRoll");
            }
        }
        public uint RollDelay
        {
            get
            {
                return _RollDelay;
            }
            set
            {
                // Convert.ToUInt16 throws OverflowException for values above 65535, so the setter
                // only accepts pauses that fit in 16 bits even though the property is a uint.
                _RollDelay = Convert.ToUInt16(value);
                RaisePropertyChanged("RollDelay");
            }
        }
        public bool IsRightOpen
        {
            get
            {
                return _IsRightOpen;
            }
            set
            {
                _IsRightOpen = value;
                RaisePropertyChanged("IsRightOpen");
            }
        }
        public string TotalDelay
        {
            get
            {
                return _TotalDelay;
            }
            set
            {
                _TotalDelay = value;
                RaisePropertyChanged("TotalDelay");
            }
        }
        public bool IsTipShow
        {
            get
            {
                return _IsTipShow;
            }
            set
            {
                _IsTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }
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
        public bool IsRecording
        {
            set
            {
                // The guard makes repeated sets a no-op, so the stop branch runs only after a
                // start, when moused has been created and the hook installed.
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording)
                    {
                        // Starting a new take discards the rows on screen; pre_prog still holds
                        // the key's earlier sequence for the fallback on stop.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // Capacity 800 matches the step < 800 limit in AddHookStep and
                        // AddClickHookStep.
                        moused = new ME_Custom(800);
                        IsCancelled = false;
                        // The device command is sent only with a live connection that has a HID
                        // device; conn_index is -1 when nothing is connected.
                        if(NavigationViewModel.Instance.conn_index!=-1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev!=null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        hook = new Hook(HookMode.KB);
                        // Set releases ThreadProc from WaitOne so it starts draining this take's
                        // hook; mse exists only after Start, which the OPEN command calls.
                        mse.Set();
                    }
                    else
                    {
                        // HookClear runs before the field is nulled, and Reset makes ThreadProc
                        // block at its next WaitOne, so draining stops after its current pass
                        // before the buffer is converted below.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            mse.Reset();
                        }
                        if(NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        // IsCancelled is set by the CLOSE command; a cancelled take rebuilds
                        // nothing from moused and only clears the flag.
                        if (IsCancelled == false)
                        {
                            // A take is kept only if it has steps and every recorded press has a
                            // release; releases of keys held before the take are recorded without
                            // a press, so they also pass. Example: press A, press B, release A
                            // gives downCnt 2 and upCnt 1, so the take is dropped.
                            if (moused.step > 0 && moused.downCnt <= moused.upCnt)
                            {
                                // OptimizeDelays must run before ApplyHookToList, which zeroes
                                // delay[0] and builds the rows from the converted gaps.
                                OptimizeDelays();
                                ApplyHookToList(moused);
                                MixEnterViewModel.Instance.ProgFlagInit(moused);
                            }
                            else
                            {
                                // Otherwise the sequence loaded at OPEN is shown again, and
                                // KeyDownClear runs whether or not there was one.
                                if (pre_prog.step > 0)
                                {
                                    ApplyHookToList(pre_prog);
                                    MixEnterViewModel.Instance.ProgFlagInit(pre_prog);
                                }
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            IsCancelled = false;
                        }

                        // The full-buffer tip raised during capture is hidden on every stop.
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChanged("IsRecording");
                }
            }
            get
            {
                return _IsRecording;
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            // Loading the page runs the OPEN command, which loads the selected key's sequence and
            // starts the worker thread.
            PageCmd.Execute("Open");
        }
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
        public void RightMenuOpen_Execute(object parameter)
        {
            // The delay menu opens only when there are rows to edit and no take is in progress.
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stopping first removes the hook and pauses the worker thread before page state is
            // reset; t stays set, so the next OPEN reuses the paused thread instead of starting
            // another.
            IsRecording = false;
            if (MixEnterViewModel.Instance.curKey != null)
            {
                // The key being edited is deselected and redrawn from its stored settings.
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
            // IsRoll goes back to 0; OPEN sets it again from the next key's sequence.
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
        }
        public bool IsMouseHookStop { get; set; } = false;
        /// <summary>
        /// Non-null only between the start and stop of a take; ThreadProc reads it on each pass.
        /// </summary>
        public Hook hook;//全局键盘、鼠标钩子
        /// <summary>
        /// pre_prog holds the result of Clone on the selected key's stored sequence, loaded at OPEN
        /// and used when a take is dropped or nothing was recorded; moused is the capture buffer
        /// created at each start of recording.
        /// </summary>
        private ME_Custom pre_prog, moused;
        /// <summary>
        /// Set by CLOSE and consumed by the next stop of recording, which then keeps nothing from
        /// the take.
        /// </summary>
        private bool _IsCancelled = false;
        private bool IsCancelled
        {
            get
            {
                return _IsCancelled;
            }
            set
            {
                _IsCancelled = value;
            }
        }

        /// <summary>
        /// Worker thread created once by Start; the null check at OPEN keeps a second one from
        /// being made.
        /// </summary>
        private Thread t = null;
        /// <summary>
        /// Gate for ThreadProc: set while recording, reset on stop.
        /// </summary>
        private ManualResetEvent mse;

        public override void PageCmd_Execute(object parameter)
        {
            // The command string is parsed case-insensitively, so "Open" from LoadedCmd_Execute
            // matches OPEN; a string naming no member makes Enum.Parse throw ArgumentException.
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (String)parameter, true))
            {              
                case ME_CustomPageCMD.OPEN:
                    // Any take in progress is stopped before moused is cleared, because the stop
                    // branch reads moused.
                    IsRecording = false;
                    IsCancelled = false;
                    // The rows are built from the result of Clone; the key's own custom value is
                    // replaced in Save.
                    pre_prog = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    moused = null;
                    if (pre_prog.step > 0)
                    {
                        for (int i = 0; i < pre_prog.step; i++)
                        {
                            // The true flag marks rows built from a stored sequence, while
                            // ApplyHookToList passes false for a fresh take.
                            ProgList.Add(new ME_CustomStep(pre_prog, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(pre_prog);
                        IsRoll = pre_prog.isRoll;
                        if (IsRoll == 1)
                        {
                            // The stored rollDelay includes the last step's cumulative delay,
                            // which Save adds; subtracting it shows only the pause. Example:
                            // stored 645 with last delay 445 shows 200.
                            RollDelay = pre_prog.rollDelay - Convert.ToUInt32(pre_prog.delay[pre_prog.step - 1]);
                        }
                    }
                    else
                    {
                        IsRoll = 0;
                        RollDelay = 200;
                    }
                    // Start runs once per view model, so the worker thread outlives page closes.
                    if (t == null)
                    {
                        Start();
                    }
                    IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    Save();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    // CLOSE only marks the take as cancelled; it takes effect when IsRecording
                    // next goes false, for example from UnloadedCmd_Execute.
                    IsCancelled = true;
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first row keeps 0 so playback starts at once, and every later row
                        // gets the same TotalDelay text, which Save parses with Convert.ToUInt32.
                        // Example: TotalDelay "50" over 4 rows gives 0, 50, 50, 50, saved as
                        // cumulative 0, 50, 100, 150.
                        ProgList[0].Interval = "0";
                        for (int i = 1; i < ProgList.Count; i++)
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
        /// Inside this method, hook is the ME_Custom parameter and not the Hook field; ProgList is
        /// rebuilt with one row per step of that sequence.
        /// </summary>
        private void ApplyHookToList(ME_Custom hook)
        {
            if (hook.step > 0)
            {
                // After OptimizeDelays index 0 still holds the raw first timestamp, so it is
                // zeroed before the rows are created from this sequence.
                hook.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < hook.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(hook, i, false));
                }
            }
            else
            {
                // Both callers check step > 0 before calling, so this throw is reached only by a
                // caller that does not.
                throw new Exception("Programming: The Length of Hook must be greater than 0.");
            }
        }
        /// <summary>
        /// Turns the absolute timestamps captured by the hook into gaps between steps. It walks
        /// from the end so each subtraction still sees the previous step's unchanged value; index
        /// 0 is not touched. For example, 5,120,300,450 becomes 5,115,180,150, and
        /// ApplyHookToList then sets index 0 to 0.
        /// </summary>
        private void OptimizeDelays()
        {
            for (int i = moused.step - 1; i > 0; i--)
            {
                moused.delay[i] -= moused.delay[i - 1];
            }
        }
        /// <summary>
        /// Runs on the worker thread for each keyboard FIFO entry: the low byte of hwnd indexes
        /// KeyList.VK_TO_INDEX for a row and column, EnterDetected may adjust them through ref, and
        /// only positions IsPhyKey accepts go on. The flag change and step append then run
        /// synchronously on the UI thread through Dispatcher.Invoke, where the meb flags, moused
        /// and ProgFullTipShow are changed.
        /// </summary>
        private void AddHookStep(uint delay, int wParam, int hwnd, bool isMouse)
        {
            // Low bytes past the table's first dimension are dropped before indexing.
            if ((hwnd & 0xFF) >= KeyList.VK_TO_INDEX.GetLength(0))
            {
                return;
            }
            byte row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
            byte col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
            KeyList.EnterDetected(hwnd, ref row, ref col);
            if (!KeyList.IsPhyKey(row, col))
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A press adds a step only if the position is not already down from the keyboard
                // or the mouse path, so auto-repeated key-down messages add nothing; downCnt
                // counts a press even when the 800-step buffer is full and only the tip is shown.
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    //按键是有效键
                    if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                    {
                        //当前键未被按下
                        moused.downCnt++;
                        // Steps live in parallel arrays at index step: delay is the hook's
                        // timestamp, status 1 marks a press and 0 a release.
                        if (moused.step < 800)
                        {
                            moused.delay[moused.step] = delay;
                            moused.row[moused.step] = row;
                            moused.col[moused.step] = col;
                            moused.status[moused.step] = 1;
                            moused.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // The flag is set even for a repeated press, recording which source holds the
                    // position.
                    if (isMouse)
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
                    //按键弹起
                    if (isMouse)
                    {
                        // A release clears only this source's flag, and no step is written while
                        // the other source still holds the position; a release with neither flag
                        // set, such as for a key held before the take began, is still recorded.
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
                    // Example: press A then release A stores step 0 with status 1 and step 1 with
                    // status 0, leaving downCnt 1 and upCnt 1.
                    moused.upCnt++;
                    if (moused.step < 800)
                    {
                        moused.delay[moused.step] = delay;
                        moused.row[moused.step] = row;
                        moused.col[moused.step] = col;
                        moused.status[moused.step] = 0;
                        moused.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Same press and release rules as AddHookStep for entries from the hook's
        /// clickKeyboardFIFO, which already carry a row and column and use only the mouse flag;
        /// state 1 is a press and any other value a release.
        /// </summary>
        private void AddClickHookStep(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                    {
                        //当前键未被按下
                        moused.downCnt++;
                        if (moused.step < 800)
                        {
                            moused.delay[moused.step] = delay;
                            moused.row[moused.step] = row;
                            moused.col[moused.step] = col;
                            moused.status[moused.step] = 1;
                            moused.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                }
                else
                {
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                    {
                        return;
                    }
                    moused.upCnt++;
                    if (moused.step < 800)
                    {
                        moused.delay[moused.step] = delay;
                        moused.row[moused.step] = row;
                        moused.col[moused.step] = col;
                        moused.status[moused.step] = 0;
                        moused.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// 发送编程数据包到设备
        /// </summary>
        /// <param name="prog_key">编程的键值</param>
        /// <param name="phy_row">编程键的物理位置-row</param>
        /// <param name="phy_col">编程键的物理位置-col</param>
        /// <param name="prog_cmd">编程的指令-单个编程（还是单个宏键编程）</param>
        public void SendProgData(ME_Custom prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Header packet: byte 0 is 8, byte 1 is 9, byte 2 the command, 3–4 GetAllStep
            // little-endian, 5–6 column and row, 7–12 the key's locked, mode, isCustomRGB and RGB,
            // 13 isRoll, 14–17 rollDelay little-endian, 18–19 the step count. Every access indexes
            // fastConnList by conn_index; Save calls this only when conn_index is not -1.
            ushort allStep = MixEnterViewModel.Instance.GetAllStep();
            /* 发送第一个数据包 */
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;/* 发送程序的指令码 */
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;/* 包号索引 */
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] =
                    NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] =
                    NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] =
                    NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].isCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] =
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] =
                    NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] =
                NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].b;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] =
                    (byte)prog_key.step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(prog_key.step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] =
                    prog_key.isRoll;    /* 是否自动循环，1：循环，0：不循环 */
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] =
    (byte)prog_key.rollDelay;/* 自动循环时间间隔-毫秒ms(int x) */
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] =
                (byte)(prog_key.rollDelay >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] =
                (byte)(prog_key.rollDelay >> 16);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] =
                (byte)(prog_key.rollDelay >> 24);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            //第一个数据包不执行其他指令---编程用
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            // writeAddr wraps at 512, so the send ring holds 512 packet slots. Each packet
            // first waits for a free slot, so a long macro does not overrun the unread ones.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            /* 计算剩余数据包数量 */
            int full_pac_num, remPacStep;
            // Any integer modulo 1 is 0, so this branch runs: full_pac_num equals step and
            // remPacStep is 1, giving one packet per step; a 3-step sequence sends packets j = 0,
            // 1, 2.
            if (prog_key.step % 1 == 0)
            {
                full_pac_num = prog_key.step / 1; /* 发送完整的数据包数量 */
                remPacStep = 1;
            }
            else
            {
                full_pac_num = prog_key.step / 1 + 1;
                remPacStep = prog_key.step % 1;
            }
            /* 开始发送剩余的数据包 */
            for (int j = 0; j < full_pac_num; j++)
            {
                /* 发送编程序列数据包 */
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;/* 发送程序的指令码 */
                // Step packet: byte 1 is 10, 3–4 the packet count, 5–6 this packet's index j, 7
                // the steps it carries, 8–9 column and row, 10–11 the total step count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 10;/* 包号索引 */
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)full_pac_num;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(full_pac_num >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)j;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(j >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)remPacStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                /* 发送序列 */
                int TotalStep;
                // The last packet uses remPacStep, which is 1 here like every other packet.
                if (j == (full_pac_num - 1)) /* 最后一个数据包 */
                {
                    TotalStep = remPacStep;
                }
                else
                {
                    TotalStep = 1;
                }
                for (int i = 0; i < TotalStep; i++)
                {
                    // With one step per packet i is always 0, so step_cnt is j and index is 0;
                    // each step's slot starts at byte 12 with its delay little-endian in 12–15,
                    // then column, row and status in 17–19, and byte 16 is not written.
                    int step_cnt = j + i;    /* 填充的步骤号 */
                    int index = i * 8;        /* 当前步骤在数据包中的索引 */
                    /* 发送当前步骤的延时时间 */
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        12 + index] = (byte)prog_key.delay[step_cnt];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        13 + index] = (byte)(prog_key.delay[step_cnt] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        14 + index] = (byte)(prog_key.delay[step_cnt] >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        15 + index] = (byte)(prog_key.delay[step_cnt] >> 24);
                    //发送当前步骤的维度信息
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        17 + index] = prog_key.col[step_cnt];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        18 + index] = prog_key.row[step_cnt];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        19 + index] = prog_key.status[step_cnt];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                //非第一个数据包
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 编程-保存编程序列到设备
        /// </summary>
        private void Save()
        {
            // Nothing happens without a connection. EnabledLevel is lowered first; the
            // early-return and no-data paths raise it back, but only while it is below zero.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ME_Custom prog_key = null;
                // A balanced take in moused wins over the sequence loaded at OPEN;
                // TryOnOperationCancelled rewrites its delays from the rows, and a row whose text
                // Convert.ToUInt32 rejects aborts the save.
                if (moused != null && moused.step > 0 && moused.downCnt <= moused.upCnt)
                {
                    if (!TryOnOperationCancelled(moused))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) { MainWindowViewModel.Instance.EnabledLevel++; }
                        return;
                    }
                    moused.isRoll = IsRoll;
                    // The pause is clamped to at least 1 and stored with the last cumulative delay
                    // added; for a take this runs even with looping off. Example: RollDelay 200
                    // and last delay 445 give rollDelay 645.
                    if (RollDelay < 1) RollDelay = 1;
                    moused.rollDelay = RollDelay + Convert.ToUInt32(moused.delay[moused.step - 1]);
                    prog_key = moused;
                }
                else if (pre_prog != null && pre_prog.step > 0)
                {
                    if (!TryOnOperationCancelled(pre_prog))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) { MainWindowViewModel.Instance.EnabledLevel++; }
                        return;
                    }
                    pre_prog.isRoll = IsRoll;
                    // For the loaded sequence rollDelay is recomputed only with looping on;
                    // otherwise its stored value is kept.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1) RollDelay = 1;
                        pre_prog.rollDelay = RollDelay + Convert.ToUInt32(pre_prog.delay[pre_prog.step - 1]);
                    }
                    prog_key = pre_prog;
                }
                if (prog_key != null && prog_key.step > 0)
                {
                    /* 配属当前编程键 */
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;/* 不锁定 */
                    // Mode 5 and the fields set here are stored before SendProgData, which reads
                    // locked, mode, isCustomRGB and RGB back from this key for its header packet.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;/* 单个键编程 */
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = prog_key;/* 将编程哪值应用到键上 */
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    /* 键单独的RGB */
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    /* 单个编程界面的设置 */
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = prog_key.rollDelay;
                    //写入到device
                    SendProgData(prog_key, MixEnterViewModel.Instance.curKeyRowNum, MixEnterViewModel.Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET);

                    // The key is redrawn after its packets are queued.
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else
                {
                    if(MainWindowViewModel.Instance.EnabledLevel<0)
                        MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }
        /// <summary>
        /// Rewrites a.delay from the rows' Interval text as running totals, where delay[i] is the
        /// sum of intervals 0 through i. Example: intervals 0, 115, 180, 150 give 0, 115, 295, 445.
        /// Convert.ToUInt32 throws FormatException or OverflowException on text that is not a
        /// number in range.
        /// </summary>
        private void OnOperationCancelled(ME_Custom a)
        {
            for (int i = 0; i < ProgList.Count; i++)
            {
                a.delay[i] = 0;
                if (i > 0)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        a.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    a.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }

        }

        /// <summary>
        /// Turns the two conversion failures into false so Save can abort; any other exception
        /// still propagates.
        /// </summary>
        private bool TryOnOperationCancelled(ME_Custom a)
        {
            try
            {
                OnOperationCancelled(a);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        /// <summary>
        /// The event starts unset, so the new highest-priority thread blocks in WaitOne until
        /// recording starts.
        /// </summary>
        void Start()
        {
            mse = new ManualResetEvent(false);
            t = new Thread(new ThreadStart(ThreadProc));
            t.Priority = ThreadPriority.Highest;
            t.Start();
        }

        /// <summary>
        /// Polls forever: each pass waits on mse, reads the hook field once into a local so a
        /// concurrent stop cannot null it mid-pass, handles at most one entry from each FIFO and
        /// sleeps 1 ms. A FIFO holds entries while readAddr differs from writeAddr, and readAddr
        /// wraps at MAX_PROG_STEP.
        /// </summary>
        private void ThreadProc()
        {
            while (true)
            {
                mse.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            AddHookStep(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while(true)
                            {

                            }
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Click entries are drained in the same pass, so keyboard and click events are
                    // taken one of each per pass.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        AddClickHookStep(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }
    }
}

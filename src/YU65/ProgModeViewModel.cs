/*
 * Records a keyboard and mouse macro for the key selected on the full-key page, shows it as an
 * editable step list, and writes it to the shared key table and the connected HID device. Setting
 * IsRecording to true creates a Hook and wakes a worker thread. The worker drains three ring
 * buffers (system key events, device-reported key events and on-screen mouse clicks) into a
 * 600-step ProgKey, running UI flag updates through the dispatcher. Stopping turns timestamps into
 * gaps and rebuilds ProgList, or falls back to the stored macro if the take is empty or
 * unbalanced. OPEN, run on page load, must come before the first recording, since it creates the
 * event and the worker thread.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.YU65
{
    /// <summary>
    /// Holds both the macro settings bound by the view and the recording pipeline; the worker
    /// thread and the UI thread share prog_cur_key, hook and the key-down flags on
    /// FullKeyProgViewModel.pkb.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        #region 单例模式
        private static ProgModeViewModel _instance;
        /// <summary>
        /// Lazily creates the shared instance on first read; the setter lets another instance
        /// replace it.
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
            set { _instance = value; }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Only creates the list and commands; the event and worker thread are created later by the
        /// first OPEN.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }
        #endregion

        #region 字段
        /// <summary>
        /// Standard Win32 message codes compared with the wParam stored in each hook FIFO entry;
        /// the SYS variants are sent while Alt is held, and treating them like plain key messages
        /// keeps such presses in the recording.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        //是否关闭宏页面
        private bool IsCloseProg = false;
        //鼠标按键
        private ProgKeyboardButton[] PK;
        /// <summary>
        /// Created when recording starts and set to null when it stops; ProgMouseCmd_Execute and
        /// the worker loop both check it for null before touching its FIFOs.
        /// </summary>
        public Hook hook;
        //原始宏数据
        private ProgKey prog_origin_key;
        //当前录制宏数据
        private ProgKey prog_cur_key;
        /// <summary>
        /// Started only while this field is null, so every later OPEN reuses the same thread.
        /// </summary>
        private Thread hook_clickKeyboardThread;
        /// <summary>
        /// Gate for the worker loop: Set when recording starts and Reset when it stops, so the
        /// worker blocks in WaitOne between recordings.
        /// </summary>
        private ManualResetEvent newInputEvent;
        #endregion

        #region 数据属性
        //宏实时列表
        private ObservableCollection<ProgStep> _ProgList;
        /// <summary>
        /// Rebuilt by RefreshProgList with one ProgStep per macro step; cleared when recording
        /// starts and when the page unloads.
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
        //鼠标是否停止
        private bool _IsMouseHookStop = false;
        public bool IsMouseHookStop
        {
            get { return _IsMouseHookStop; }
            set { _IsMouseHookStop = value; }
        }
        //是否连按
        private byte _IsRoll = 0;
        /// <summary>
        /// Turning repeat on while RollDelay is 0 restores a usable delay, e.g. IsRoll 0→1 with
        /// RollDelay 0 gives 30; a nonzero delay is kept.
        /// </summary>
        public byte IsRoll
        {
            get { return _IsRoll; }
            set
            {
                _IsRoll = value;
                if (_IsRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                RaisePropertyChanged("IsRoll");
            }
        }
        //是否配合
        private byte _IsCombo = 1;
        /// <summary>
        /// Defaults to 1 and is put back to 1 on unload; SaveThisPage copies it into isComboMode,
        /// which is sent as byte 12 of the header packet.
        /// </summary>
        public byte IsComboMode
        {
            get { return _IsCombo; }
            set
            {
                _IsCombo = value;
                RaisePropertyChanged("IsComboMode");
            }
        }
        //按键延迟
        private ushort _RollDelay = 30;
        /// <summary>
        /// No range check here; SaveThisPage clamps it to 1..6000 before storing it, and it goes to
        /// the device as two little-endian bytes.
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
        //是否打开菜单
        private bool _IsRightOpen = false;
        /// <summary>
        /// Opened only by RightMenuOpen_Execute; APPLY_DELAY, CANCEL_DELAY and unload close it.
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
        //统一延迟
        private string _TotalDelay = "30";
        /// <summary>
        /// Kept as text and copied unchanged into ProgStep.Interval by APPLY_DELAY; reset to "30"
        /// each time the menu opens.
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
        //是否显示提示
        private bool _IsTipShow = false;
        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set
            {
                _IsTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }
        //是否显示超宏长度提示
        private bool _ProgFullTipShow = false;
        /// <summary>
        /// Set by the capture callbacks when a step arrives after all 600 slots are used; cleared
        /// when recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set
            {
                _ProgFullTipShow = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
        }
        //是否正在录制
        private bool _IsRecording = false;
        /// <summary>
        /// Acts only on a real change, so the unconditional IsRecording = false on unload does
        /// nothing when no recording is running.
        /// </summary>
        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording)
                    {
                        if (ProgList.Count > 0)
                        {
                            // Start of a take: the old list and key highlights are cleared so the
                            // view shows only the new recording.
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        // A fresh 600-step buffer; 600 matches the step < 600 checks in every
                        // capture callback.
                        prog_cur_key = new ProgKey(600);
                        // Puts the connected device into hook mode only when a connection is
                        // selected and has a HID device; without one, system keyboard events are
                        // still recorded.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }
                        // The hook is created before Set, so the woken worker finds a non-null
                        // hook.
                        hook = new Hook(HookMode.KB);
                        newInputEvent.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Reset comes first so the worker blocks at its next WaitOne; because
                            // the worker copies hook into a local, nulling the field does not pull
                            // the object away from a pass already running.
                            newInputEvent.Reset();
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

                        // After CLOSE the list is not rebuilt; the flag is consumed here so the
                        // next stop behaves normally.
                        if (IsCloseProg == false)
                        {
                            // A take is kept only if it has steps and every press was released,
                            // e.g. A down, B down, A up gives downCnt 2 and upCnt 1, so the take
                            // is dropped and the stored macro is shown again.
                            if (prog_cur_key.step > 0 && prog_cur_key.downCnt <= prog_cur_key.upCnt)
                            {
                                // Must run before RefreshProgList so the list shows gaps between
                                // steps rather than raw timestamps.
                                RefreshTime();
                                RefreshProgList(prog_cur_key);
                                FullKeyProgViewModel.Instance.ProgFlagInit(prog_cur_key);
                            }
                            else
                            {
                                // Zero steps makes SaveThisPage fall back to prog_origin_key.
                                prog_cur_key.step = 0;
                                if (prog_origin_key.step > 0)
                                {
                                    RefreshProgList(prog_origin_key);
                                    FullKeyProgViewModel.Instance.ProgFlagInit(prog_origin_key);
                                }
                            }
                        }
                        else
                        {
                            IsCloseProg = false;
                        }

                        // Capture only counts a press when its flags are clear, so leftover
                        // pressed flags would swallow the first press of the next take.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChanged("IsRecording");
                }
            }
        }
        #endregion

        #region 命令属性

        //右键菜单打开命令
        private RelayCommand _RightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get { return _RightMenuOpen; }
            set
            {
                _RightMenuOpen = value;
            }
        }
        //右键打开执行
        public void RightMenuOpen_Execute(object parameter)
        {
            // The delay menu is offered only outside recording and only when there is at least one
            // step to edit.
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "30";
                IsRightOpen = true;
            }
        }

        //宏区鼠标事件命令
        private RelayCommand _ProgMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get { return _ProgMouseCmd; }
            set
            {
                _ProgMouseCmd = value;
            }
        }
        //宏区鼠标事件命令执行
        public void ProgMouseCmd_Execute(object parameter)
        {
            // Clicks on the on-screen mouse area are queued only while recording; the parameter is
            // "state,row", e.g. "1,2" queues a press whose row 2 later selects PK[1] in
            // HookProcMouse.
            if (hook != null)
            {
                string[] ary = parameter.ToString().Split(new char[] { ',' });
                byte state = Convert.ToByte(ary[0]);
                byte row = Convert.ToByte(ary[1]);
                // type 1 marks a mouse entry; the delay comes from the hook's own timer, like the
                // other queued events.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                // Advances and wraps the write index; the worker treats readAddr == writeAddr as
                // an empty buffer.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        #endregion

        #region 命令方法

        //加载方法
        public override void LoadedCmd_Execute(object parameter)
        {
            // Three slots indexed by AppCol, so every child of the Grid must be a
            // ProgKeyboardButton with AppCol 0..2, otherwise the foreach cast or the index throws.
            if (PK == null)
            {
                PK = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton pkb in (parameter as Grid).Children)
            {
                PK[pkb.AppCol] = pkb;
            }
            IsTipShow = false;
            // Every load runs OPEN, so the page starts from the stored macro of the selected key.
            PageCmd.Execute("OPEN");
        }
        //卸载方法
        public override void UnloadedCmd_Execute(object parameter)
        {
            //退出取消录制
            IsRecording = false;
            // Recording has been stopped just above, which also ends device hook mode; the
            // selected key on the full-key page is then deselected.
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }
            //清除本页数据
            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
            if (IsComboMode == 0)
            {
                IsComboMode = 1;
            }
        }
        //其他页面命令
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also matches; a string that names no ProgModePageCmd
            // value makes Enum.Parse throw.
            ProgModePageCmd cmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case ProgModePageCmd.OPEN:
                    IsCloseProg = false;
                    //初始化宏数据
                    prog_origin_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    prog_cur_key = null;
                    if (prog_origin_key.step > 0)
                    {
                        RefreshProgList(prog_origin_key);
                        IsRoll = prog_origin_key.isRoll;
                        RollDelay = prog_origin_key.rollDelay;
                        IsComboMode = prog_origin_key.isComboMode;
                        //显示按键
                        FullKeyProgViewModel.Instance.ProgFlagInit(prog_origin_key);
                    }
                    // The worker thread and its event are created only on the first OPEN.
                    if (hook_clickKeyboardThread == null)
                    {
                        StartClickKeyboardThread();
                    }
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    SaveThisPage();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    // CLOSE does not stop recording itself; it only marks that a later stop must
                    // skip rebuilding the list.
                    IsCloseProg = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step gets no lead delay and every later step gets TotalDelay,
                        // e.g. "50" over three steps gives 0, 50, 50.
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
                default:
                    break;
            }
        }

        //键盘hook回调
        private void HookProcKeyboard(uint delay, int wParam, int hookstruct, bool isMouse)
        {
            byte phy_col, phy_row;
            // The low byte of hookstruct is the virtual-key code, checked against the first
            // dimension of VK_TO_INDEX before indexing; a 255 in row or column marks a key with no
            // matrix position, which is ignored.
            if ((hookstruct & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                phy_row = KeyList.VK_TO_INDEX[hookstruct & 0xff, 0];
                phy_col = KeyList.VK_TO_INDEX[hookstruct & 0xff, 1];

                if (phy_col != 255 && phy_row != 255)
                {
                    // Invoke runs the body on the UI thread and blocks the worker until it
                    // finishes, so steps are appended in FIFO order and flags change on the UI
                    // thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN)
                        {
                            // EnterDetected takes row and column by ref, so the position used
                            // below may differ from the table lookup.
                            KeyList.EnterDetected(hookstruct, ref phy_row, ref phy_col);
                            // Holding a key makes Windows repeat WM_KEYDOWN; since IsKeyDown is
                            // already true after the first one, only the first press is recorded,
                            // and a key held through the device path (IsMouseDown) is not counted
                            // twice.
                            if (!FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown &&
                                !FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown)
                            {
                                prog_cur_key.downCnt++;
                                // downCnt is counted even when the buffer is full, so the press
                                // and release balance check at stop still sees the presses.
                                if (prog_cur_key.step < 600)
                                {
                                    prog_cur_key.interval[prog_cur_key.step] = delay;
                                    prog_cur_key.type[prog_cur_key.step] = 0;
                                    prog_cur_key.keyRow[prog_cur_key.step] = phy_row;
                                    prog_cur_key.keyCol[prog_cur_key.step] = phy_col;
                                    prog_cur_key.status[prog_cur_key.step] = 1;
                                    prog_cur_key.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // The isMouse path sets only IsMouseDown and returns, keeping the two
                            // hold sources apart.
                            if (isMouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown = true;
                                return;
                            }
                            FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = true;
                        }
                        else if (wParam == WM_KEYUP || wParam == WM_SYSKEYUP)
                        {
                            KeyList.EnterDetected(hookstruct, ref phy_row, ref phy_col);
                            // Each source clears only its own flag; if the other source still
                            // holds the key, no release step is written, so a key held from both
                            // sides gets one release.
                            if (isMouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown) return;
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown) return;
                            }
                            prog_cur_key.upCnt++;
                            if (prog_cur_key.step < 600)
                            {
                                prog_cur_key.interval[prog_cur_key.step] = delay;
                                prog_cur_key.type[prog_cur_key.step] = 0;
                                prog_cur_key.keyRow[prog_cur_key.step] = phy_row;
                                prog_cur_key.keyCol[prog_cur_key.step] = phy_col;
                                prog_cur_key.status[prog_cur_key.step] = 0;
                                prog_cur_key.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    }));
                }
            }
        }

        //usb键盘回调
        private void USBHook_Proc_kb(uint delay, byte state, byte row, byte col)
        {
            // Device-reported key events use IsMouseDown as their hold flag, so a key pressed both
            // physically and through the device records one press and one release.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false
                        && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        prog_cur_key.downCnt++;
                        if (prog_cur_key.step < 600)
                        {
                            prog_cur_key.interval[prog_cur_key.step] = delay;
                            prog_cur_key.keyRow[prog_cur_key.step] = row;
                            prog_cur_key.keyCol[prog_cur_key.step] = col;
                            prog_cur_key.status[prog_cur_key.step] = 1;
                            prog_cur_key.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // The hold flag is set even when the press was not recorded, so a repeated
                    // device press stays ignored until it is released.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    // The release is recorded only when the system keyboard path is not still
                    // holding the same key.
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false)
                    {
                        prog_cur_key.upCnt++;
                        if (prog_cur_key.step < 600)
                        {
                            prog_cur_key.interval[prog_cur_key.step] = delay;
                            prog_cur_key.keyRow[prog_cur_key.step] = row;
                            prog_cur_key.keyCol[prog_cur_key.step] = col;
                            prog_cur_key.status[prog_cur_key.step] = 0;
                            prog_cur_key.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                }
            });
        }

        //鼠标hook回调
        private void HookProcMouse(uint delay, int state, int button)
        {
            // Runs on the worker thread: the step is written directly and only the button
            // highlight goes through the dispatcher.
            if (prog_cur_key.step < 600)
            {
                prog_cur_key.interval[prog_cur_key.step] = delay;
                prog_cur_key.type[prog_cur_key.step] = 1;
                prog_cur_key.mouseButton[prog_cur_key.step] = (byte)button;
                prog_cur_key.status[prog_cur_key.step] = (byte)state;
                prog_cur_key.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if ((byte)state == 1)
                {
                    // button >> 1 picks the PK slot, e.g. buttons 0 and 1 map to PK[0] and 4 and 5
                    // to PK[2].
                    PK[((byte)button) >> 1].IsMouseDown = true;
                }
                else
                {
                    PK[((byte)button) >> 1].IsMouseDown = false;
                }
            }));
        }

        //刷新程序页面按键
        private void RefreshProgList(ProgKey prog_key)
        {
            // Throws on an empty macro; every caller here checks step > 0 first.
            if (prog_key.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < prog_key.step; i++)
                {
                    ProgList.Add(new ProgStep(prog_key, i));
                }
            }
            else
            {
                throw new Exception("Error: Prog_key.step~=0.");
            }
        }
        //时间处理
        private void RefreshTime()
        {
            // Hook delays are timestamps; walking backwards turns each into the gap from the step
            // before while the earlier value is still unchanged, e.g. 100, 250, 400 becomes 100,
            // 150, 150, and step 0 keeps its value.
            for (int i = prog_cur_key.step - 1; i > 0; i--)
            {
                prog_cur_key.interval[i] -= prog_cur_key.interval[i - 1];
            }
        }
        //发送宏数据包
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Header packet in the current send slot: bytes 0-2 are fixed values, 4-5 the all-key
            // step total, 6 row, 7 column, 8 flags, and 9-14 the macro's settings when it has
            // steps.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // UpdateAllStep gives the same total that SaveThisPage checks against 600; it is sent
            // little-endian, e.g. 300 becomes 0x2C then 0x01.
            ushort sum = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(sum);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(sum >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // The key's locked value goes in the high nibble with 1 in the low bit, e.g. locked 1
            // gives 0x11.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | 1);
            //write prog info
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }
            // Bytes are filled first, then WaitSendBufRoom is called, and only then does writeAddr
            // move to the next of the 512 slots.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            int xIntCnt, yIntCnt;
            // Each data packet carries one step, so xIntCnt equals step and yIntCnt is 1, e.g. a
            // 5-step macro is sent as 5 data packets numbered 0..4.
            if (prog_key.step % 1 == 0)
            {
                xIntCnt = prog_key.step / 1;
                yIntCnt = 1;
            }
            else
            {
                xIntCnt = prog_key.step / 1 + 1;
                yIntCnt = prog_key.step % 1;
            }
            for (int i = 0; i < xIntCnt; i++)
            {
                // Data packet: bytes 3-4 packet count, 5-6 packet index, 7 steps in the last
                // packet, 8 column, 9 row (column before row, unlike the header), 10-11 total
                // steps.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)xIntCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(xIntCnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)yIntCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                int tmp;
                // Every packet but the last carries one step, and the last carries yIntCnt.
                if (i != xIntCnt - 1)
                {
                    tmp = 1;
                }
                else
                {
                    tmp = yIntCnt;
                }
                for (int j = 0; j < tmp; j++)
                {
                    // k is the step index and m shifts each step record by 8 bytes from byte 12:
                    // interval at 12-13, type at 16, column or mouse button at 17, row at 18,
                    // status at 19.
                    int k = i + j;
                    int m = j * 8;
                    // Only the low 16 bits of an interval are sent, e.g. 70000 goes out as 4464.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + m] = (byte)prog_key.interval[k];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + m] = (byte)(prog_key.interval[k] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + m] = prog_key.type[k];
                    // Key steps carry column and row; mouse steps carry the button code at byte 17
                    // instead.
                    if (prog_key.type[k] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + m] = prog_key.keyCol[k];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + m] = prog_key.keyRow[k];
                    }
                    else if (prog_key.type[k] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + m] = prog_key.mouseButton[k];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + m] = prog_key.status[k];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        //保存宏设置
        private void SaveThisPage()
        {
            // Nothing is saved or sent unless a connection is selected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered before the work; this method raises it back only on the
                // error path, and only while it is below zero.
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey prog_key = null;
                // A new take with steps takes priority over the stored macro.
                if (prog_cur_key != null && prog_cur_key.step > 0)
                {
                    prog_cur_key.isRoll = IsRoll;
                    prog_cur_key.isComboMode = IsComboMode;
                    // Clamped whether or not repeat is on, e.g. 0 becomes 1 and 7000 becomes 6000.
                    if (RollDelay < 1)
                        RollDelay = 1;
                    if (RollDelay > 6000)
                        RollDelay = 6000;
                    prog_cur_key.rollDelay = RollDelay;
                    prog_key = prog_cur_key;
                }
                else if (prog_origin_key != null && prog_origin_key.step > 0)
                {
                    prog_origin_key.isRoll = IsRoll;
                    prog_origin_key.isComboMode = IsComboMode;
                    // For the stored macro, the delay is replaced only when repeat is on;
                    // otherwise its previous rollDelay stays.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                            RollDelay = 1;
                        if (RollDelay > 6000)
                            RollDelay = 6000;
                        prog_origin_key.rollDelay = RollDelay;
                    }
                    prog_key = prog_origin_key;
                }
                //处理错误情况
                bool err_solve = false;
                if (prog_key == null || prog_key.step <= 0)
                {
                    err_solve = true;
                }
                else
                {
                    // The macro is stored first because UpdateAllStep totals steps over all keys,
                    // including this one; a total above 600 makes ResetKey revert the key and
                    // shows the limit message.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog_key;
                    if (FullKeyProgViewModel.Instance.UpdateAllStep() > 600)
                    {
                        err_solve = true;
                        FullKeyProgViewModel.Instance.ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        MessageBox.Show("宏总长度超出限制", "提示");
                    }
                    else
                    {
                        // The key's modifier and media settings are reset before the macro is
                        // sent, and the key is reloaded after sending.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        SendProgData(prog_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                if (err_solve == true && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }
        //启动监听hook键盘线程
        private void StartClickKeyboardThread()
        {
            // The event starts unsignaled, so the new thread blocks until a recording starts.
            newInputEvent = new ManualResetEvent(false);
            hook_clickKeyboardThread = new Thread(new ThreadStart(Loop_ClickKeyboardFifo));
            hook_clickKeyboardThread.Priority = ThreadPriority.Highest;
            hook_clickKeyboardThread.Start();
        }
        //监听hook键盘线程主循环
        private void Loop_ClickKeyboardFifo()
        {
            // Each pass handles at most one entry from each of the three buffers in turn and
            // sleeps 1 ms only when all three are empty.
            while (true)
            {
                newInputEvent.WaitOne();
                // A local copy, so the IsRecording setter nulling the field cannot affect a pass
                // already in progress.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are system key events; their stored hwnd field is passed
                        // on as the hookstruct holding the key code.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            HookProcKeyboard(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                                false);
                        }
                        else
                        {
                            while (true)
                            {

                            }
                        }
                        hook.hookFIFO.readAddr++;
                        // The read index wraps at MAX_PROG_STEP, the same size the writers use.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Device-reported key events carry matrix row and column directly, so no
                        // key-code lookup is needed.
                        USBHook_Proc_kb(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The row field written by ProgMouseCmd_Execute is passed on as the button
                        // code.
                        HookProcMouse(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr
                        && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr
                        && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                        Thread.Sleep(1);
                }
            }
        }
        #endregion
    }
}

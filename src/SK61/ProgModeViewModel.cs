/*
 * Records a macro for one key: keyboard and mouse events go into a ProgKey, appear as ProgStep
 * rows, and are then written to the connected device. Setting IsRecording to true clears the list,
 * creates a Hook and signals a background thread. That thread drains the hook's three ring buffers
 * and passes each entry to a handler, which appends a step to progToRec; key-state bookkeeping
 * runs on the UI dispatcher. Setting IsRecording to false removes the hook, turns the recorded
 * timestamps into intervals and shows the steps, or falls back to progToEdit, the copy taken when
 * the page opened. SaveProgToOp picks one of the two, stores it in the full-key table and queues
 * one header packet and one packet per step in the HID send buffer, and the OPEN page command must
 * run first because it creates the thread and the progMre event that recording signals.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Threading;
using RenraDex.ViewModel;

namespace RenraDex.Keyboard.SK61
{
    /// <summary>
    /// View model shared through the static Instance property; it drives both the recording session
    /// and the save to the device for the key selected in FullKeyProgViewModel (curPhyRow,
    /// curPhyCol).
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        static ProgModeViewModel instance;
        /// <summary>
        /// Creates the shared instance on first read; the setter lets other code replace it, and
        /// later reads then return the replacement.
        /// </summary>
        public static ProgModeViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProgModeViewModel();
                }
                return instance;
            }
            set { ProgModeViewModel.instance = value; }
        }

        #region 变量

        /// <summary>
        /// Upper bound on progToRec.step; every handler stops adding steps at this count and sets
        /// ProgFullTipShow instead.
        /// </summary>
        private const ushort PROG_KEY_MAX_LEN = 800; //单键最大教学步数
        /// <summary>
        /// Length of _curGrid; each ProgKeyboardButton's AppCol, and each mouse button shifted
        /// right by one, must fall in 0 to 2.
        /// </summary>
        private const int KEYBOARD_3_MAX_COL = 3;
        /// <summary>
        /// Per-step action types stored in ProgKey.type; SaveProgToOp uses them to choose whether
        /// byte 17 of a step holds a key column or a mouse button.
        /// </summary>
        private const byte ACT_TYPE_KEY = 0;
        private const byte ACT_TYPE_MOUSE = 1;
        /// <summary>
        /// Mode value written into the key table and into the low bits of byte 5 of the header
        /// packet.
        /// </summary>
        private const byte FULLKEY_MODE_PROG = 1;
        /// <summary>
        /// Bytes 0, 1 and 2 of each packet queued in the HID send buffer: CMD_HEAD, then CMD_WFLASH
        /// for the header packet or CMD_WPROG for step packets, then NEED_DEC.
        /// </summary>
        private const byte CMD_HEAD = 8;
        private const byte CMD_WFLASH = 3;
        private const byte CMD_WPROG = 4;
        private const byte NEED_DEC = 0;
        /// <summary>
        /// Ring length of the send buffer; writeAddr wraps to 0 after 511.
        /// </summary>
        private const int MAX_HEADER_LIST_SIZE = 512;
        /// <summary>
        /// Steps carried by each step packet; each step takes 8 bytes starting at byte 12.
        /// </summary>
        private const int StepsPerPackage = 1;
        /// <summary>
        /// Value of a click state that means a press; any other state is handled as a release.
        /// </summary>
        private const byte W_CLCIK_DOWN = 1;
        /// <summary>
        /// Windows message codes WM_KEYDOWN, WM_KEYUP, WM_SYSKEYDOWN and WM_SYSKEYUP as delivered
        /// in the hook FIFO's wParam.
        /// </summary>
        private const int KEY_DOWN = 0x100;
        private const int KEY_UP = 0x101;
        private const int WMSYSKEYDO = 0x104;
        private const int WMSYSKEYUP = 0x105;

        /// <summary>
        /// Bound list that ProgListUpdate rebuilds from a ProgKey, one ProgStep per recorded step.
        /// </summary>
        private ObservableCollection<ProgStep> progList; //教学模式中单个按键的步骤列表

        private bool isrecording; //是否正在录制
        /// <summary>
        /// Stored as 0 or 1; copied into ProgKey.isRoll and sent in byte 8 of the header packet.
        /// </summary>
        private byte isroll; //是否连发
        private ushort rolldelay = 30;//连发延迟
        private bool mouseHookStop;
        private bool isRightOpen = false;
        private string totalDelayStr = "";
        private bool isTipShow=false; //提示是否显示
        private bool progFullTipShow = false; //提示教学步数满了
        /// <summary>
        /// Set by the CLOSE page command so the next stop of recording skips rebuilding the list;
        /// the stop path clears it again.
        /// </summary>
        private bool pgPageCloseFlag = false; //页面关闭时不更新步骤

        private RelayCommand rightMenuOpen;
        private RelayCommand progMouseCmd;

        /// <summary>
        /// On-screen mouse button indicators, filled by LoadedCmd_Execute and lit by
        /// HookClickMouseProcEvt.
        /// </summary>
        private UserControl.ProgKeyboardButton[] _curGrid = null;

        #endregion

        /// <summary>
        /// Non-null only while recording; the worker thread copies it into a local on every pass,
        /// so clearing this field does not pull it out from under a pass already in progress.
        /// </summary>
        public Hook hook; //键盘录制器对象
        /// <summary>
        /// progToEdit is a clone of the stored macro made by OPEN, so the table stays untouched
        /// until save; progToRec is a fresh ProgKey made each time recording starts, and OPEN sets
        /// it to null.
        /// </summary>
        private ProgKey progToEdit, progToRec; //录制前步骤备份, 录制步骤
        /// <summary>
        /// Created once by ProgThreadInit; progMre is set while recording and reset on stop, so the
        /// thread only runs its loop during a session.
        /// </summary>
        private Thread progThread;
        private ManualResetEvent progMre;

        public ProgModeViewModel()
        {
            // The list and both commands exist before the page binds to them.
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        #region 属性

        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return progList;
            }
            set
            {
                progList = value;
                OnPropertyChanged("ProgList");
            }
        }

        public bool IsMouseHookStop { get => mouseHookStop; set => mouseHookStop = value; }//用来禁止鼠标录制，以解决录制停止时还会录入一个点击的问题
        /// <summary>
        /// Turning rolling on while the delay is 0 restores the default of 30 before listeners are
        /// notified.
        /// </summary>
        public byte IsRoll
        {
            get
            {
                return isroll;
            }
            set
            {
                isroll = value;
                if (isroll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }
        public ushort RollDelay
        {
            get
            {
                return rolldelay;
            }
            set
            {
                rolldelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        public bool IsRightOpen
        {
            get { return isRightOpen; }
            set
            {
                isRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }
        public string TotalDelay
        {
            get
            {
                return totalDelayStr;
            }
            set
            {
                totalDelayStr = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        public bool IsTipShow
        {
            get { return isTipShow; }
            set
            {
                isTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }

        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set
            {
                progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }

        /// <summary>
        /// 是否正在录制
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return isrecording;
            }
            // Runs only when the value actually changes, so setting the same value twice does not
            // start or stop a second session.
            set
            {
                if (isrecording != value)
                {
                    isrecording = value;
                    if (isrecording)
                    {
                        // Starting a session discards the steps shown for the previous macro.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }

                        FullKeyProgViewModel.Instance.ProgFlagClear();

                        // Each session records into a new ProgKey with room for PROG_KEY_MAX_LEN
                        // steps.
                        progToRec = new ProgKey(PROG_KEY_MAX_LEN);

                        // The connected device, if any, is told that hook recording is starting;
                        // with conn_index -1 nothing is sent.
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        
                        // The hook is assigned before progMre is set, so the thread that wakes
                        // finds a hook to drain.
                        hook = new Hook(HookMode.KB); //安装Hook
                        progMre.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Blocks the worker thread at its next wait before the hook is removed
                            // and the field cleared.
                            progMre.Reset();
                            hook.HookClear(); //卸载Hook
                            hook = null;
                        }

                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // When the page is closing, the list is left as it is and only the flag is
                        // cleared.
                        if (pgPageCloseFlag == false)
                        {
                            // The recording is kept only if it has steps and every counted press
                            // has a matching release; for example, 3 downs and 2 ups fails the
                            // test, and the backup made by OPEN is shown instead.
                            if (progToRec.step > 0 && progToRec.downCnt <= progToRec.upCnt)
                            {
                                // Timestamps are turned into intervals before the rows are built,
                                // so each ProgStep shows the gap from the previous step.
                                AllProgStepsInterval();
                                ProgListUpdate(progToRec);
                                FullKeyProgViewModel.Instance.ProgFlagInit(progToRec);//设置key.prog的状态
                            }
                            else if (progToEdit.step > 0)
                            {
                                ProgListUpdate(progToEdit);
                                FullKeyProgViewModel.Instance.ProgFlagInit(progToEdit);//设置key.prog的状态
                            }
                        }
                        else
                        {
                            pgPageCloseFlag = false;
                        }
                        // Pressed-key highlights are cleared on every stop, whichever macro was
                        // kept.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        public RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set { rightMenuOpen = value; }
        }

        /// <summary>
        /// The delay menu opens only when no session is running and there are steps to apply it to;
        /// it starts with an empty delay string.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording)
            {
                if (ProgList.Count> 0)
                {
                    TotalDelay = "";
                    IsRightOpen = true;
                }
            }
        }

        public RelayCommand ProgMouseCmd
        {
            get { return progMouseCmd; }
            set { progMouseCmd = value; }
        }

        /// <summary>
        /// Expects a "state,button" string such as "1,2", which becomes state 1 (a press) and
        /// button 2. It writes one entry at the mouse FIFO's writeAddr, stamped with the hook's
        /// timer, and advances writeAddr modulo MAX_PROG_STEP; the worker thread later reads the
        /// button back from the row field. With no hook, meaning no session, the click is ignored.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] p = parameter.ToString().Split(',');
                byte state = Convert.ToByte(p[0]);
                byte button = Convert.ToByte(p[1]);
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = button;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        #endregion

        #region 命令
        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton, each with AppCol
        /// from 0 to 2; the array is built on first load and refilled on each load. Loading then
        /// runs the OPEN page command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (_curGrid == null)
            {
                _curGrid = new ProgKeyboardButton[KEYBOARD_3_MAX_COL];
            }
            foreach (ProgKeyboardButton b in (parameter as Grid).Children)
            {
                _curGrid[b.AppCol] = b;
            }

            IsTipShow = false;
            PageCmd.Execute(ProgModePageCmd.OPEN.ToString());
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Setting this to false runs the whole stop path in the IsRecording setter before the
            // page state is reset.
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
            // Rolling is switched off so the next key opened starts without it unless its own
            // macro sets it.
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is parsed case-insensitively, so "open" and "OPEN" select the
            // same case; a name that is not in ProgModePageCmd throws.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    {
                        pgPageCloseFlag = false;
                        // A clone of the stored macro for the selected key, so changes stay local
                        // until SaveProgToOp writes a ProgKey back.
                        ProgKey prog1 = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                        progToEdit = prog1;//备份之前的步骤
                        progToRec = null;

                        // Only a non-empty stored macro fills the list and the roll settings;
                        // ProgListUpdate throws on zero steps.
                        if (prog1.step > 0)
                        {
                            ProgListUpdate(prog1);
                            IsRoll = prog1.isRoll;
                            RollDelay = prog1.rollDelay;
                            FullKeyProgViewModel.Instance.ProgFlagInit(prog1);//设置key.prog的状态
                        }
                        // The worker thread and its event are created once and reused by every
                        // later OPEN.
                        if(progThread==null)
                            ProgThreadInit();

                        IsEnabled = true;
                    }
                    break;
                case ProgModePageCmd.SAVE:
                    
                        SaveProgToOp();
                    
                    break;
                case ProgModePageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        // Marks the close so that the recording stop that follows does not rebuild
                        // the list.
                        pgPageCloseFlag = true;
                        break;
                    }
                case ProgModePageCmd.APPLY_DELAY:
                    {
                        // The first step's interval is set to 0 and every later step gets the
                        // delay typed in the menu; for example, with 4 steps and "50" the
                        // intervals become 0, 50, 50, 50.
                        if(ProgList.Count > 0)
                        {
                            ProgList[0].Interval = "0";
                            for (int i = 1; i < ProgList.Count; ++i)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }
                        IsRightOpen = false;
                        break;
                    }
                case ProgModePageCmd.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                        break;
                    }
            }
        }

        #endregion

        #region HOOK函数

        /// <summary>
        /// 键盘钩子函数
        /// </summary>
        /// <param name="delay">延迟</param>
        /// <param name="wParam">按键消息（按下或放开）</param>
        /// <param name="hwnd">虚拟键码</param>
        private void HookKbProcEvt(uint delay, int wParam, int hwnd, bool IsMouseKey)
        {
            // The low byte of the virtual key code indexes the table; a row or column of 0xFF
            // means the key has no position, and the event is dropped.
            byte row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
            byte col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
            if (row != 0xFF && col != 0xFF)
            {
                // Invoke is synchronous, so the worker thread waits until the step has been
                // written on the UI thread.
                Application.Current.Dispatcher.Invoke(
                    () => {
                        if ((wParam == KEY_DOWN) || (wParam == WMSYSKEYDO))
                        {
                            // EnterDetected may change row and col so that the keypad Enter is
                            // recorded as the main Enter key.
                            KeyList.EnterDetected(hwnd, ref row, ref col);//检测到Enter键，设置成主键盘的回车
                            // A step is recorded only for the first press of a key that neither
                            // the keyboard nor a mouse click already holds, so auto-repeat
                            // key-downs while the key is held add nothing. The held flag is still
                            // set afterwards.
                            if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                // The press is counted even when the step buffer is full, so
                                // downCnt and upCnt stay paired for the check made when recording
                                // stops.
                                progToRec.downCnt++;
                                if (progToRec.step < PROG_KEY_MAX_LEN)
                                {
                                    progToRec.interval[progToRec.step] = delay;
                                    progToRec.type[progToRec.step] = ACT_TYPE_KEY;
                                    progToRec.keyRow[progToRec.step] = row;
                                    progToRec.keyCol[progToRec.step] = col;
                                    // Status 0x01 marks a press and 0 marks a release.
                                    progToRec.status[progToRec.step] = 0x01;
                                    progToRec.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            if (IsMouseKey)
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }
                        }
                        else if ((wParam == KEY_UP) || (wParam == WMSYSKEYUP))
                        {
                            KeyList.EnterDetected(hwnd, ref row, ref col);
                            // A release clears only its own source's flag; if the key is still
                            // held by the other source, the method returns without counting or
                            // recording a release.
                            if (IsMouseKey)
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                                {
                                    return; //除了键盘按下，也按下了鼠标，松键盘时不松鼠标
                                }

                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                {
                                    return; //除了键盘按下，也按下了鼠标，松键盘时不松鼠标
                                }
                            }
                            // Reached only when neither source still holds the key, so each key
                            // records a single release.
                            progToRec.upCnt++;
                            if (progToRec.step < PROG_KEY_MAX_LEN)
                            {
                                progToRec.interval[progToRec.step] = delay;
                                progToRec.type[progToRec.step] = ACT_TYPE_KEY;
                                progToRec.keyRow[progToRec.step] = row;
                                progToRec.keyCol[progToRec.step] = col;
                                progToRec.status[progToRec.step] = 0;
                                progToRec.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    });
            }
        }

        //鼠标线程跨线程访问
        private void HookClickKbProcEvt(uint delay, byte state, byte row, byte col) 
        {
            // Same press and release bookkeeping as the keyboard handler, for entries from
            // clickKeyboardFIFO, which already carry row and col. These set only the mouse-held
            // flag, and a release is skipped while the keyboard still holds the key.
            Application.Current.Dispatcher.Invoke(
                () =>
                {
                    if (state == W_CLCIK_DOWN)
                    {
                        // As with the keyboard, a press of a key that is already held adds no
                        // step.
                        if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                        {
                            progToRec.downCnt++;
                            if (progToRec.step < PROG_KEY_MAX_LEN)
                            {
                                progToRec.interval[progToRec.step] = delay;
                                progToRec.keyRow[progToRec.step] = row;
                                progToRec.keyCol[progToRec.step] = col;
                                progToRec.status[progToRec.step] = 0x01;
                                progToRec.step++;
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
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                        {
                            return; //除了键盘按下，也按下了鼠标，松键盘时不松鼠标
                        }

                        progToRec.upCnt++;
                        if (progToRec.step < PROG_KEY_MAX_LEN)
                        {
                            progToRec.interval[progToRec.step] = delay;
                            progToRec.keyRow[progToRec.step] = row;
                            progToRec.keyCol[progToRec.step] = col;
                            progToRec.status[progToRec.step] = 0;
                            progToRec.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                        return;
                    }
                });
        }

        //鼠标线程跨线程访问
        private void HookClickMouseProcEvt(uint delay, int state, int button) 
        {
            // Every mouse entry becomes a step, with no check for a button already being held. The
            // step is written on the worker thread, and only the indicator update is sent to the
            // dispatcher.
            if (progToRec.step < PROG_KEY_MAX_LEN)
            {
                progToRec.interval[progToRec.step] = delay;
                progToRec.type[progToRec.step] = ACT_TYPE_MOUSE;
                progToRec.mouseButton[progToRec.step] = (byte)button;
                progToRec.status[progToRec.step] = (byte)state;
                progToRec.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            Application.Current.Dispatcher.Invoke(
                () =>
                {
                    if ((byte)state == W_CLCIK_DOWN)
                    {
                        // Shifting the button right by one picks the indicator: buttons 0 and 1
                        // use slot 0, 2 and 3 slot 1, and 4 and 5 slot 2.
                        _curGrid[((byte)button) >> 1].IsMouseDown = true;
                    }
                    else
                    {
                        _curGrid[((byte)button) >> 1].IsMouseDown = false;
                    }
                });
        }

        #endregion

        #region 函数

        /// <summary>
        /// Rebuilds the bound list from the first prog.step entries. It throws on an empty macro,
        /// which is why every caller checks step first.
        /// </summary>
        private void ProgListUpdate(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < prog.step; ++i)
                {
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
            {
                throw (new Exception("the Step is 0"));
            }
        }

        /// <summary>
        /// 计算所有按键的间隔时间
        /// </summary>
        private void AllProgStepsInterval()
        {
            // Walks backwards so each subtraction still reads the previous absolute value. For
            // example, timestamps 100, 250 and 400 at indices 0–2 leave index 2 at 150. Index 0
            // keeps its recorded value.
            for (int i = progToRec.step - 1; i > 0; --i)
            {
                // 接收教学时的间隔值比步骤显示的间隔值,要多一步
                progToRec.interval[i] = progToRec.interval[i] - progToRec.interval[i - 1];
            }
        }

        /// <summary>
        /// 保存教学步骤
        /// </summary>
        private void SaveProgToOp()
        {
            // Nothing is saved while no device is connected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The window's enabled level is lowered for the save; this method raises it again
                // only on the error paths below.
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey prog = null;
                // A complete new recording takes priority over the backup. Its roll delay is
                // raised to at least 1 and copied whether or not rolling is on; for the backup,
                // the delay is copied only when rolling is on.
                if (progToRec != null && progToRec.step > 0 && progToRec.downCnt <= progToRec.upCnt)
                {
                    progToRec.isRoll = IsRoll;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    progToRec.rollDelay = RollDelay;
                    prog = progToRec;
                }
                else if (progToEdit != null && progToEdit.step > 0)
                {
                    progToEdit.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        progToEdit.rollDelay = RollDelay;
                    }
                    prog = progToEdit;
                }

                bool isOpErr = false;
                if (prog != null && prog.step > 0)
                {
                    // The macro is placed in the key table before UpdateAllStep, so the total it
                    // returns includes this key.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = FULLKEY_MODE_PROG;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog;

                    ushort tal_step = FullKeyProgViewModel.Instance.UpdateAllStep(); //先更新步骤，并获得步骤条数
                    // The limit applies to the steps of all keys together; when it is exceeded,
                    // this key is reset and a message is shown, and nothing is sent.
                    if (tal_step > 800)
                    {
                        isOpErr = true;
                        FullKeyProgViewModel.Instance.ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol); //溢出，则移除此步骤
                        MessageBox.Show(App.gTexts[(int)LangID.Lang_ProgFullTipInfo], App.gTexts[(int)LangID.Lang_Tips]);
                    }
                    else
                    {
                        // Clears any modifier and media assignment for the key now that it holds a
                        // macro.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol); //修饰键
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol); //多媒体
                        // Header packet layout: bytes 0 to 2 hold the command, 3 the row, 4 the
                        // column, 5 the lock flag shifted left 4 and ORed with the mode, 6 and 7
                        // the step count low byte first, 8 the roll flag, 10 and 11 the roll
                        // delay, and 18 and 19 the total step count. For example, 300 steps gives
                        // byte 6 = 0x2C and byte 7 = 0x01.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = CMD_HEAD;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = CMD_WFLASH;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NEED_DEC;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)tal_step;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(tal_step >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked) << 4 | FULLKEY_MODE_PROG);
                        if (prog.step > 0)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)prog.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(prog.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = prog.isRoll;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.rollDelay >> 8);
                        }

                        // Waits for free room in the send buffer, then commits the slot by
                        // advancing writeAddr modulo 512; each later packet is built in the newly
                        // reached slot.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= MAX_HEADER_LIST_SIZE;

                        int packageCount;
                        int lastPackageLineCount;

                        // Ceiling division: 10 steps at 4 per package would give 3 packages, the
                        // last holding 2; with 1 per package, each step is its own package and the
                        // last holds 1.
                        if ((prog.step % StepsPerPackage) == 0)
                        {
                            packageCount = prog.step / StepsPerPackage;
                            lastPackageLineCount = StepsPerPackage;
                        }
                        else
                        {
                            packageCount = prog.step / StepsPerPackage + 1;
                            lastPackageLineCount = prog.step % StepsPerPackage;
                        }

                        for (int i = 0; i < packageCount; ++i)
                        {
                            // Step packet layout: bytes 3 and 4 hold the package count, 5 and 6
                            // the package index, 7 the lines in the last package, 8 the column and
                            // 9 the row (the reverse of the header's order), and 10 and 11 the
                            // total steps.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = CMD_HEAD;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = CMD_WPROG;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = NEED_DEC;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)packageCount; //总包数
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(packageCount >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i; //当前包序号
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)lastPackageLineCount; //最后一包内容行数
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol; //列
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow; //行
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.step; //总条数
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.step >> 8);

                            int perPackageLineCount; //包内行数

                            // Every package holds StepsPerPackage lines except the last, which
                            // holds lastPackageLineCount.
                            if (i != packageCount - 1) //非最后一包
                            {
                                perPackageLineCount = StepsPerPackage;
                            }
                            else
                            {
                                perPackageLineCount = lastPackageLineCount;
                            }

                            for (int j = 0; j < perPackageLineCount; ++j)
                            {
                                // Step idx uses the 8 bytes from offset 12 + j*8: 12 and 13 hold
                                // the low 16 bits of the interval, 16 the type, 17 the key column
                                // or mouse button, 18 the key row (keys only) and 19 the status.
                                int idx = i * StepsPerPackage + j; //步骤序号
                                int baseIdx = j * 8; //偏移量
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + baseIdx] = (byte)prog.interval[idx]; //延迟低字节
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + baseIdx] = (byte)(prog.interval[idx] >> 8); //延迟高字节
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + baseIdx] = prog.type[idx];
                                if (prog.type[idx] == ACT_TYPE_KEY)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + baseIdx] = prog.keyCol[idx];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + baseIdx] = prog.keyRow[idx];
                                }
                                else if (prog.type[idx] == ACT_TYPE_MOUSE)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + baseIdx] = prog.mouseButton[idx];
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + baseIdx] = prog.status[idx];
                            }
                            // Each step packet is committed the same way as the header, so the
                            // packets go out in order: header first, then steps by index.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                            ++NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= MAX_HEADER_LIST_SIZE;
                        }
                        // The on-screen key is refreshed from the table only after all packets are
                        // queued.
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    isOpErr = true;
                }

                // On an error the level lowered at the start is raised again, but only while it is
                // below 0.
                if (isOpErr && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        /// <summary>
        /// Runs at highest priority so the hook FIFOs are drained quickly; it starts blocked
        /// because the event starts unsignalled.
        /// </summary>
        private void ProgThreadInit()
        {
            progMre = new ManualResetEvent(false);
            progThread = new Thread(ProgThreadProc);
            progThread.Priority = ThreadPriority.Highest;
            progThread.Start();
        }

        /// <summary>
        /// Loops forever. On each pass it waits on progMre, which passes straight through while
        /// recording, copies the current hook, and handles at most one entry from each FIFO in
        /// turn: keyboard, then clicks on keys, then mouse. It sleeps 1 ms only once all three are
        /// empty.
        /// </summary>
        private void ProgThreadProc()
        {
            while (true)
            {
                progMre.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are keyboard hook events, passed on with their delay,
                        // message code and virtual key code.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            HookKbProcEvt(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        // The read index advances only after the handler returns, and wraps at
                        // MAX_PROG_STEP like the writer.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        HookClickKbProcEvt(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The row field of a mouse FIFO entry carries the button number written by
                        // ProgMouseCmd_Execute.
                        HookClickMouseProcEvt(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr &&
                        hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr &&
                        hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
                
            }
        }

        #endregion
    }
}

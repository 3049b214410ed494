/*
 * Records a key macro for the selected combo key, shows it for editing and writes it to the
 * connected device over HID. Starting a recording creates a keyboard Hook and signals a worker
 * thread. The worker drains the hook's three ring buffers and turns each entry into a step of
 * pkProg. It adds key and on-screen key steps on the UI dispatcher and adds mouse steps directly.
 * Stopping a recording turns the recorded times into per-step intervals and fills ProgList.
 * SaveProgData checks the total step count, stores the macro and trigger values in the shared key
 * table, and queues trigger, header and step packets in the device's 512-slot send ring.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// View model for recording macros. Recording state, the hook and the worker thread are shared
    /// between the property setters, the page commands and the worker loop.
    /// </summary>
    public class CBKProgViewModel : ViewModelBase
    {

        #region//单例模式
        private static CBKProgViewModel instance;

        /// <summary>
        /// Creates the instance the first time it is read. The setter can replace or clear it, and
        /// the next read then builds a new one.
        /// </summary>
        public static CBKProgViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CBKProgViewModel();
                }

                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion

        /// <summary>
        /// 宏编辑列表
        /// </summary>
        private ObservableCollection<ProgStep> pro_list;
        /// <summary>
        /// 该宏是否由鼠标来发起停止指令
        /// true：由鼠标进行的点击取消
        /// false：由键盘进行的点击取消
        /// </summary>
        private bool is_mouse_hook_stop = false;
        /// <summary>
        /// 该宏是否启用连击模式点击
        /// </summary>
        private byte is_roll = 0;
        /// <summary>
        /// 连点模式
        /// </summary>
        private byte roll_mode = 1;
        /// <summary>
        /// 该宏的连点点击时间间隔
        /// </summary>
        private ushort roll_delay = 30;
        /// <summary>
        /// 是否打开宏编辑面板
        /// </summary>
        private bool is_right_open = false;
        /// <summary>
        /// 编辑宏的总延时
        /// </summary>
        private string total_delay = "0";
        /// <summary>
        /// 顶部提示框开关
        /// </summary>
        private bool is_tip_show = false;
        /// <summary>
        /// 编辑步骤过多提示框显示
        /// </summary>
        private bool is_tip_full_show = false;
        /// <summary>
        /// 是否放弃本次录制的结果
        /// </summary>
        private bool is_async_exit = false;
        /// <summary>
        /// 是否正在录制某宏
        /// </summary>
        private bool is_recording = false;

        /// <summary>
        /// 窗体上的鼠标按键控件
        /// </summary>
        private ProgKeyboardButton[] keyBtArray;
        /// <summary>
        /// 录制时使用的键盘钩子
        /// </summary>
        public Hook hook;
        /// <summary>
        /// 打开编辑时已有的宏
        /// </summary>
        private ProgKey curPkProg;
        /// <summary>
        /// 正在录制的宏
        /// </summary>
        private ProgKey pkProg;
        /// <summary>
        /// 录制处理线程
        /// </summary>
        private Thread progMouseLedThread;
        /// <summary>
        /// 录制处理线程的运行开关
        /// </summary>
        private ManualResetEvent RecordLedIsRun;

        /// <summary>
        /// Prog模式的实体命令
        /// </summary>
        public RelayCommand RightMenuOpen { get; set; }
        /// <summary>
        /// 鼠标事件
        /// </summary>
        public RelayCommand ProgMouseCmd { get; set; }

        /// <summary>
        /// 宏编辑列表
        /// </summary>
        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return pro_list;
            }
            set
            {
                pro_list = value;
                this.OnPropertyChanged("ProgList");
            }
        }
        /// <summary>
        /// 该宏是否由鼠标来发起停止指令
        /// true：由鼠标进行的点击取消
        /// false：由键盘进行的点击取消
        /// </summary>
        public bool IsMouseHookStop
        {
            get
            {
                return is_mouse_hook_stop;
            }
            set
            {
                is_mouse_hook_stop = value;
            }
        }
        /// <summary>
        /// 该宏是否启用连击模式点击
        /// </summary>
        public byte IsRoll
        {
            get
            {
                return is_roll;
            }
            set
            {
                is_roll = value;
                // Turning roll mode on while the delay is 0 sets the delay back to 30. For
                // example, IsRoll = 1 with RollDelay 0 leaves RollDelay at 30, while a delay of 45
                // is kept.
                if (is_roll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                this.OnPropertyChanged("IsRoll");
            }
        }
        /// <summary>
        /// 连点模式
        /// </summary>
        public byte IsComboMode
        {
            get
            {
                return roll_mode;
            }
            set
            {
                roll_mode = value;
                this.OnPropertyChanged("IsComboMode");
            }
        }
        /// <summary>
        /// 该宏的连点点击时间间隔
        /// </summary>
        public ushort RollDelay
        {
            get
            {
                return roll_delay;
            }
            set
            {
                roll_delay = Convert.ToUInt16(value);
                this.OnPropertyChanged("RollDelay");
            }
        }
        /// <summary>
        /// 是否打开宏编辑面板
        /// </summary>
        public bool IsRightOpen
        {
            get
            {
                return is_right_open;
            }
            set
            {
                is_right_open = value;
                this.OnPropertyChanged("IsRightOpen");
            }
        }
        /// <summary>
        /// 编辑宏的总延时
        /// </summary>
        public string TotalDelay
        {
            get
            {
                return total_delay;
            }
            set
            {
                total_delay = value;
                this.OnPropertyChanged("TotalDelay");
            }
        }
        /// <summary>
        /// 顶部提示框开关
        /// </summary>
        public bool IsTipShow
        {
            get
            {
                return is_tip_show;
            }
            set
            {
                is_tip_show = value;
                this.OnPropertyChanged("IsTipShow");
            }
        }
        /// <summary>
        /// 编辑步骤过多提示框开关
        /// </summary>
        public bool ProgFullTipShow
        {
            get
            {
                return is_tip_full_show;
            }
            set
            {
                is_tip_full_show = value;
                this.OnPropertyChanged("ProgFullTipShow");
            }
        }
        /// <summary>
        /// 是否正在录制某宏
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return is_recording;
            }
            set
            {
                // The setter only acts when the value changes, so setting false while already
                // stopped does not touch the hook, the device or the list.
                if (is_recording != value)//值发生变化时才进行如下操作
                {
                    is_recording = value;
                    if (is_recording == true)
                    {
                        // Starting a recording wipes the displayed steps, so anything shown before
                        // comes back only from curPkProg when the recording is stopped.
                        if (this.ProgList.Count > 0)
                        {
                            this.ProgList.Clear();
                        }
                        // The fresh macro is built with 600, the same limit every recording path
                        // checks before it writes a step.
                        pkProg = new ProgKey((ushort)600);
                        // The device is told that hooking starts only when a connection is
                        // selected and has a HID device. With no device, recording still runs
                        // locally.
                        if (NavigationViewModel.Instance.conn_index != -1
                            && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        hook = new Hook(HookMode.KB);
                        // RecordLedIsRun must already exist, so RecordLedInit has to run first.
                        // The OPEN command does this before it can set IsRecording to true.
                        RecordLedIsRun.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The event is reset before the hook is cleared and nulled, so the
                            // worker blocks at its next WaitOne. The worker also reads this.hook
                            // into a local, so nulling it here does not break a pass already in
                            // progress.
                            RecordLedIsRun.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if (NavigationViewModel.Instance.conn_index != -1
                            && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // When a close was requested, the recorded result is dropped and the flag
                        // is cleared, so the next recording is kept again.
                        if (!is_async_exit)
                        {
                            // A recording is used only if it has steps and no press is left open,
                            // meaning downCnt is no larger than upCnt. For example, 3 downs and 2
                            // ups falls back to the macro that existed when editing was opened.
                            if (pkProg.step > 0 && pkProg.downCnt <= pkProg.upCnt)
                            {
                                // This must run before UpdateProgList so the list shows per-step
                                // intervals, not running times.
                                reObtainAllClickTime2ClickInterval();
                                UpdateProgList(pkProg);
                            }
                            else if (curPkProg.step > 0)
                            {
                                // curPkProg keeps its steps unchanged here, so an incomplete or
                                // empty recording puts the earlier macro back into the list.
                                UpdateProgList(curPkProg);
                            }
                        }
                        else
                        {
                            is_async_exit = false;
                        }
                        // Clears the pressed state held by ComboKeyProgViewModel, so a key still
                        // down when recording stopped does not block the next recording. It also
                        // hides the "too many steps" tip.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }

                    this.OnPropertyChanged("IsRecording");
                }
            }
        }

        #region//构造函数--初始化宏编辑区硬件集合、编辑添加、编辑删除
        /// <summary>
        /// Builds the collection and the two commands. The worker thread and hook are created
        /// later, by OPEN and by IsRecording.
        /// </summary>
        public CBKProgViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();//绑定宏编辑区的集合
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }
        #endregion

        #region//打开宏编辑面板
        /// <summary>
        /// The delay panel opens only when there are steps to edit and no recording is running. It
        /// starts with a total delay of "0" each time it opens.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if(!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }
        #endregion

        #region//鼠标在键盘上的左右单击事件
        /// <summary>
        /// Runs only while a hook exists, that is while recording. The "a,b" parameter becomes a
        /// mouse entry in the hook's clickMouseFIFO.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                // The first number goes into the entry's state and the second into its row. The
                // worker later passes these two to StartMouseAnimator as the state and the button.
                string[] str = parameter.ToString().Split(',');
                byte col = Convert.ToByte(str[0]);
                byte row = Convert.ToByte(str[1]);
                // The entry is written at writeAddr first and writeAddr is advanced afterwards.
                // The worker sees a slot only once readAddr differs from writeAddr, so it never
                // reads a half-filled entry.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = (byte)ProgType.PROG_TYPE_MOUSE;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = col;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                // The write index wraps at hook.MAX_PROG_STEP, the same size the worker uses when
                // it advances readAddr.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        #endregion

        #region//将键盘上的按键和窗体上的控件绑定
        /// <summary>
        /// Binds the on-screen buttons and then runs OPEN. Every child of the grid is cast to
        /// ProgKeyboardButton, and its AppCol must be 0 to 2 to fit the three-element array.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (keyBtArray == null)
            {
                // The array is created only once. Later loads overwrite its entries by AppCol.
                keyBtArray = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton pbt in (parameter as Grid).Children)
            {
                keyBtArray[pbt.AppCol] = pbt;
            }
            IsTipShow = false;
            // Runs the OPEN page command, so loading the view loads the key's macro and may start
            // recording at once.
            PageCmd.Execute("OPEN");//默认打开宏编辑窗体会进入OPEN处理事务
        }
        #endregion

        #region//窗体关闭或切换后取消事件的操作
        /// <summary>
        /// 窗体关闭或切换后取消事件的操作
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stops any recording first, which clears the hook and tells the device. Then it
            // resets the panel, list, roll flag and combo mode to the same values the fields start
            // with.
            IsRecording = false;
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }
            if (this.ProgList.Count > 0)
            {
                this.ProgList.Clear();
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
        #endregion

        #region//PageCmd窗体命令的实体方法-命令类型可以参考
        /// <summary>
        /// PageCmd窗体命令的实体方法
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is matched to ProgModePageCmd ignoring case. A string that
            // matches no member makes Enum.Parse throw.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    // OPEN starts from a stopped state and keeps a later stop of recording from
                    // discarding its result.
                    IsRecording = false;
                    is_async_exit = false;
                    // Only a key already in PROG mode with at least one step is edited. The stored
                    // macro is cloned, so edits to curPkProg do not change the key table until a
                    // save.
                    if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG
                        && NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                    {
                        curPkProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                    }
                    else
                    {
                        curPkProg = new ProgKey();
                    }

                    // Clearing pkProg means a save that follows without a new recording uses
                    // curPkProg.
                    pkProg = null;//当前分配到的按键是宏编辑模式时，保存至pkProg
                    // The roll settings come from the stored macro only when it has steps.
                    // Otherwise the values left by UnloadedCmd or the field defaults stay in
                    // place.
                    if (curPkProg != null && curPkProg.step > 0)
                    {
                        UpdateProgList(curPkProg);
                        IsRoll = curPkProg.isRoll;
                        RollDelay = curPkProg.rollDelay;
                        IsComboMode = curPkProg.isComboMode;
                    }
                    // The worker thread is created once and then kept. Later OPENs reuse it and
                    // only signal or reset its event.
                    if (progMouseLedThread == null)
                    {
                        RecordLedInit();
                    }
                    IsEnabled = true;//启用宏编辑模式
                    // A key with no stored macro starts recording straight away, so the list is
                    // never empty while editing.
                    if (this.ProgList.Count == 0)
                    {
                        IsRecording = true;
                    }
                    break;
                case ProgModePageCmd.SAVE:
                    SaveProgData();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    // Marks the result as discarded. It takes effect when IsRecording next goes
                    // from true to false, for example in UnloadedCmd.
                    is_async_exit = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    // The first step always gets "30" and every later step gets TotalDelay. For
                    // example, with three steps and a total delay of "50", the intervals become
                    // 30, 50 and 50.
                    if (this.ProgList.Count > 0)
                    {
                        this.ProgList[0].Interval = "30";
                        for (int i = 1; i < this.ProgList.Count; i++)
                        {
                            this.ProgList[i].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;
                case ProgModePageCmd.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
            }
        }
        #endregion

        #region//键盘事件添加
        /// <summary>
        /// 键盘事件添加
        /// </summary>
        /// <param name="timer">时间</param>
        /// <param name="wParam">按键消息类型</param>
        /// <param name="hwnd">虚拟码</param>
        /// <param name="mouse">true：鼠标事件；false：键盘事件</param>
        private void ClickAdd(uint timer, int wParam, int hwnd, bool mouse)
        {
            // Invoke waits until the UI thread has run this block. Recording steps and the pkb
            // pressed flags are therefore updated on one thread, in the order the worker delivers
            // them.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The virtual-key code is masked with BYTEMAX and used as an index into
                // VK_TO_INDEX. A code outside the table is ignored.
                if ((hwnd & KeyList.BYTEMAX) < KeyList.VK_TO_INDEX.GetLength(0))
                {
                    byte row = KeyList.VK_TO_INDEX[hwnd & KeyList.BYTEMAX, 0];/*寻找行值*/
                    byte col = KeyList.VK_TO_INDEX[hwnd & KeyList.BYTEMAX, 1];/*寻找列值*/
                    // A row or column equal to BYTEMAX marks a key with no position, and it is
                    // dropped.
                    if (!(row == KeyList.BYTEMAX || col == KeyList.BYTEMAX))
                    {
                        if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                        {
                            // EnterDetected can change row and col through ref before they are
                            // used for the pressed-state lookup and the step.
                            KeyList.EnterDetected(hwnd, ref row, ref col);
                            // A down step is recorded only when neither the keyboard nor the mouse
                            // already holds this key. Repeated key-down messages from a held key
                            // therefore add one step.
                            if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown
                                && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                #region//按下一个键的具体事务
                                // downCnt is counted even when the step is not stored because the
                                // macro is full. The down/up balance that decides whether a
                                // recording is usable still tracks every press.
                                pkProg.downCnt++;
                                if (pkProg.step < 600)
                                {
                                    pkProg.interval[pkProg.step] = timer;
                                    pkProg.type[pkProg.step] = (byte)ProgType.PROG_TYPE_KEY;
                                    pkProg.keyRow[pkProg.step] = row;
                                    pkProg.keyCol[pkProg.step] = col;
                                    pkProg.status[pkProg.step] = (byte)ProgAction.PROG_ACTION_DOWN;
                                    pkProg.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                                #endregion
                            }
                            // Each input source sets only its own flag. A key held by both the
                            // mouse and the keyboard stays marked as down until both let go.
                            if (mouse)//如果是鼠标
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }
                        }
                        else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                        {
                            KeyList.EnterDetected(hwnd, ref row, ref col);
                            // The up step is recorded only when the other source no longer holds
                            // the key. If it does, the method returns after clearing just this
                            // source's flag.
                            if (mouse)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                {
                                    return;
                                }
                            }
                            #region//松开一个键的具体事务
                            // upCnt is also counted past the 600-step limit, matching downCnt, so
                            // a full macro can still end up balanced.
                            pkProg.upCnt++;
                            if (pkProg.step < 600)
                            {
                                pkProg.interval[pkProg.step] = timer;
                                pkProg.type[pkProg.step] = (byte)ProgType.PROG_TYPE_KEY;
                                pkProg.keyRow[pkProg.step] = row;
                                pkProg.keyCol[pkProg.step] = col;
                                pkProg.status[pkProg.step] = (byte)ProgAction.PROG_ACTION_UP;
                                pkProg.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                            #endregion
                        }
                    }
                }
            });
        }
        #endregion

        #region//鼠标事件添加
        /// <summary>
        /// 鼠标事件添加
        /// </summary>
        /// <param name="timer">时间</param>
        private void ClickAdd(uint timer, byte state, byte row, byte col)
        {
            // Same down/up rules as the keyboard overload, for entries from clickKeyboardFIFO. Row
            // and col arrive already resolved, and it also runs on the UI dispatcher.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // MouseState.CLICK is treated as a press. Any other state is treated as a release.
                if (state == (byte)MouseState.CLICK)
                {
                    // A click on a key that the keyboard or the mouse already holds adds no down
                    // step, but it still counts nothing and only sets the mouse flag.
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        pkProg.downCnt++;
                        if (pkProg.step < 600)
                        {
                            pkProg.interval[pkProg.step] = timer;
                            pkProg.keyRow[pkProg.step] = row;
                            pkProg.keyCol[pkProg.step] = col;
                            pkProg.status[pkProg.step] = (byte)ProgAction.PROG_ACTION_DOWN;
                            pkProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // The mouse flag is set whether or not a step was stored, so the matching
                    // release is processed normally.
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    // The mouse flag is cleared first. If the keyboard still holds the key, the
                    // release is not recorded yet.
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        return;
                    }

                    // Counted even when the step is dropped, so the balance check in IsRecording
                    // and SaveProgData sees every release.
                    pkProg.upCnt++;
                    if (pkProg.step < 600)
                    {
                        pkProg.interval[pkProg.step] = timer;
                        pkProg.keyRow[pkProg.step] = row;
                        pkProg.keyCol[pkProg.step] = col;
                        pkProg.status[pkProg.step] = (byte)ProgAction.PROG_ACTION_UP;
                        pkProg.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            }));
        }
        #endregion

        #region//鼠标左右键单击的记录及动画效果
        /// <summary>
        /// Adds a mouse step from clickMouseFIFO, then shows the button as pressed or released.
        /// </summary>
        private void StartMouseAnimator(uint timer, int state, int button)
        {
            // Unlike ClickAdd, this writes pkProg on the worker thread and does not count downs or
            // ups, so mouse steps do not affect the balance check.
            if (pkProg.step < 600)
            {
                pkProg.interval[pkProg.step] = timer;
                pkProg.type[pkProg.step] = (byte)ProgType.PROG_TYPE_MOUSE;
                pkProg.mouseButton[pkProg.step] = (byte)button;
                pkProg.status[pkProg.step] = (byte)state;
                pkProg.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            // Only the button highlight is changed on the UI dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)state == (byte)MouseState.CLICK)
                {
                    // The button number is shifted right by one to choose one of the three
                    // buttons. For example, button 2 or 3 picks keyBtArray[1].
                    keyBtArray[((byte)button) >> 1].IsMouseDown = true;
                }
                else
                {
                    keyBtArray[((byte)button) >> 1].IsMouseDown = false;
                }
            });
        }
        #endregion

        #region//宏编辑列表的数据初始化
        /// <summary>
        /// 宏编辑列表的数据初始化
        /// </summary>
        /// <param name="prog"></param>
        private void UpdateProgList(ProgKey prog)
        {
            // Replaces the whole list with one ProgStep per stored step, built from the macro and
            // the step index.
            if (prog.step > 0)
            {
                if (this.ProgList.Count > 0)
                {
                    this.ProgList.Clear();
                }
                for (int i = 0; i < prog.step; i++)
                {
                    this.ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
            {
                // A macro with no steps throws instead of leaving the list as it was. Every caller
                // here checks step > 0 first.
                throw new Exception("宏编辑列表的数据初始化：Command Update Step Is Zero");
            }
        }
        #endregion

        #region//时间间隔计算
        /// <summary>
        /// 用于编辑计算保存修改后的时间->后一步的时间 - 前一步的时间
        /// </summary>
        private void reObtainAllClickTime2ClickInterval()
        {
            // The loop runs backwards so each subtraction still sees the earlier step's running
            // time. For example, [100, 150, 400] becomes [100, 50, 250], and step 0 keeps its
            // value. Running it twice on the same macro would subtract again.
            for (int i = pkProg.step - 1; i > 0; i--)
            {
                pkProg.interval[i] -= pkProg.interval[i - 1];
            }
        }
        #endregion

        #region//数据通过hid上传至硬件
        /// <summary>
        /// 数据通过hid上传至硬件
        /// </summary>
        /// <param name="prog_key">需要上传的数据集合</param>
        /// <param name="index">需要上传的硬件按键索引</param>
        /// <param name="cbk_cmd">数据包命令类型， CBK_CMD.CBK_SET</param>
        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            /*宏编辑 & trig触发 -> 按键数据 上传*/

            ushort step = ComboKeyProgViewModel.Instance.UpdateCntStep();
            // Two trigger packets are sent, each carrying three trig_key entries. Packet i holds
            // entries 3i to 3i+2.
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
                // Bytes 3 and 4 carry the total step count from UpdateCntStep, low byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step >> 8);
                // Byte 2 numbers the packet: 1 and 2 are the trigger packets and 3 is the macro
                // header that follows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // Each entry takes four bytes from offset 8, low byte first. For example, entry 4
                // in packet 1 goes to bytes 12 to 15. Entries at or past BURIAL_KEY_NUM are
                // skipped and those bytes are left as they were.
                for (int j = i * 3; j < (i * 3) + 3; j++)
                {
                    if (j < (int)BurialPoint.BURIAL_KEY_NUM)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + ((j - (i * 3)) * 4)] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + ((j - (i * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + ((j - (i * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + ((j - (i * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }
                // The slot is handed on by advancing writeAddr after WaitSendBufRoom returns. The
                // index wraps at 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            /*宏编辑区的上传*/

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            // The header packet carries the key index and then, from the key table, the active
            // flag and mode. SaveTriggerKeyValue must therefore run before this method.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            // Step count, roll flag, combo mode and roll delay (bytes 9 to 14, 16-bit values low
            // byte first) are written only when the macro has steps. Otherwise those bytes keep
            // whatever the slot last held.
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
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // Steps are split into packets of up to LOOP_5015. With N = LOOP_5015, 2N+3 steps give
            // 3 packets with 3 steps in the last, and 2N steps give 2 full packets.
            int max_step, cur_step;
            if (prog_key.step % (int)CBKProtocol.LOOP_5015 == 0)
            {
                max_step = prog_key.step / (int)CBKProtocol.LOOP_5015;
                cur_step = (int)CBKProtocol.LOOP_5015;
            }
            else
            {
                max_step = (prog_key.step / (int)CBKProtocol.LOOP_5015) + 1;
                cur_step = (prog_key.step) % (int)CBKProtocol.LOOP_5015;
            }
            // One CBK_SEQ packet is sent per chunk. The step loop never runs when the macro has
            // zero steps, because max_step is then 0.
            for (int i = 0; i < max_step; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK_SEQ;
                // Byte 2 carries the command passed in, CBK_SET when called from SaveProgData.
                // Bytes 3 and 4 carry the packet count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)max_step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(max_step >> 8);
                // Bytes 5 and 6 hold the packet number, low byte first, and byte 7 holds the size
                // of the last chunk.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)cur_step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                int k_i;
                // Every packet but the last holds a full LOOP_5015 steps. The last holds cur_step.
                if (i != (max_step - 1))
                {
                    k_i = (int)CBKProtocol.LOOP_5015;
                }
                else
                {
                    k_i = cur_step;
                }

                for (int j = 0; j < k_i; j++)
                {
                    int k = i + j;
                    int d = j * 8;
                    // Each step takes eight bytes starting at offset 12. Only the low 16 bits of
                    // the uint interval are sent, low byte first, and bytes 14 and 15 of each step
                    // are not written.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + d] = (byte)prog_key.interval[k];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + d] = (byte)(prog_key.interval[k] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + d] = prog_key.type[k];

                    // Key steps send column then row. Mouse steps send only the button in the same
                    // position. Other types leave bytes 17 and 18 as they were.
                    if (prog_key.type[k] == (byte)ProgType.PROG_TYPE_KEY)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + d] = prog_key.keyCol[k];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + d] = prog_key.keyRow[k];
                    }
                    else if (prog_key.type[k] == (byte)ProgType.PROG_TYPE_MOUSE)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + d] = prog_key.mouseButton[k];
                    }

                    // The down/up state goes last, at the eighth byte of each step.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + d] = prog_key.status[k];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        #endregion

        #region//Trigger值保存至驱动的NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index]里
        /// <summary>
        /// Trigger值保存至驱动的NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index]里
        /// </summary>
        private void SaveTriggerKeyValue()
        {
            // The trigger keys are copied out of CBKTrigViewModel's current key as a new array, so
            // later edits there do not change the stored key. The key is also marked as active.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;//当有模块编辑的时候则将状态设置为激活
            // This overwrites the PROG mode that SaveProgData has just set, with the trigger
            // view's mode.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            // The recorded macro is copied into the key only when it has steps and every press
            // was released, so an existing macro is kept otherwise.
            if (pkProg != null && pkProg.step > 0 && pkProg.downCnt <= pkProg.upCnt)
            {
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = pkProg.Clone();
            }
        }
        #endregion

        #region//保存宏编辑数据
        /// <summary>
        /// 保存宏编辑数据
        /// </summary>
        private void SaveProgData()
        {
            // Nothing is saved or sent without a selected connection that has a HID device.
            // EnabledLevel is changed only inside this check.
            if (NavigationViewModel.Instance.conn_index != -1
                && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                // EnabledLevel is lowered before the data is checked. It is raised again below
                // only for rejected data, and only while it is negative.
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey prog = null;

                //true：该宏数据无效
                bool is_kill_data = false;

                // A complete new recording wins over the macro that was opened. Its roll delay is
                // always forced to at least 1. For example, 0 is stored as 1.
                if (pkProg != null && pkProg.step > 0 && pkProg.downCnt <= pkProg.upCnt)//宏编辑面板中的Prog步骤大于0
                {
                    pkProg.isRoll = IsRoll;
                    pkProg.isComboMode = IsComboMode;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    pkProg.rollDelay = RollDelay;
                    prog = pkProg;
                }
                else if (curPkProg != null && curPkProg.step > 0)
                {
                    curPkProg.isRoll = IsRoll;
                    curPkProg.isComboMode = IsComboMode;
                    // For the existing macro, the roll delay is updated and clamped only when roll
                    // is on. With roll off, it keeps its stored delay.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)//不能小于1
                        {
                            RollDelay = 1;
                        }
                        curPkProg.rollDelay = RollDelay;
                    }
                    prog = curPkProg;
                }

                // Neither a complete recording nor an existing macro with steps leaves prog null,
                // and the data is rejected.
                if (prog != null && prog.step > 0)//宏编辑区当前宏之前宏存在为有效模式，这是正确流程
                {
                    // The old mode and macro are kept so the key can be restored if the new macro
                    // pushes the total count over the limit.
                    KEY_MODE oldMode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = prog;
                    //数据大于600步
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 600)
                    {
                        // Over 600 steps in total across keys: the key is restored and counted
                        // again so the step count matches the table. The error message is then
                        // shown and nothing is sent.
                        is_kill_data = true;/*数据无效，则恢复原有模式和宏*/
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = oldMode;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = oldProg;
                        ComboKeyProgViewModel.Instance.UpdateCntStep();
                        System.Windows.MessageBox.Show(ConstThis.GetInstance().MAX_TIP_MSG, ConstThis.GetInstance().ERROR);
                    }
                    else
                    {
                        // The key is reset, the trigger values are stored, the packets are queued
                        // and the list is refreshed, in that order. SendProgData reads what
                        // SaveTriggerKeyValue writes.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        // When pkProg is complete, this replaces the key's macro with a clone of
                        // pkProg. The macro that SendProgData sends is the uncloned prog.
                        SaveTriggerKeyValue();
                        SendProgData(prog, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }
                }
                else
                {
                    // No usable macro was found. Nothing is written to the key or sent.
                    is_kill_data = true;/*数据无效，则移除该trigger地址*/
                }

                // Only rejected data undoes the earlier decrement, and only when EnabledLevel has
                // gone below 0.
                if (is_kill_data)
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }
        #endregion

        #region//捕获录制宏时的键盘和鼠标手势
        /// <summary>
        /// Creates the signal and starts the worker at highest priority. The event starts unset, so
        /// the worker waits until IsRecording sets it.
        /// </summary>
        private void RecordLedInit()
        {
            RecordLedIsRun = new ManualResetEvent(false);
            progMouseLedThread = new Thread(progMouseLedThreadEventProc);
            progMouseLedThread.Priority = ThreadPriority.Highest;
            progMouseLedThread.Start();
        }

        #region//DLL键盘记录手势
        /// <summary>
        /// Endless loop. It blocks while recording is off, then on each pass handles at most one
        /// waiting entry from each of the hook's three ring buffers.
        /// </summary>
        private void progMouseLedThreadEventProc()
        {
            while (true)
            {
                // Blocks here after IsRecording resets the event. Once set, the wait returns at
                // once on every pass.
                RecordLedIsRun.WaitOne();

                // A local copy keeps this pass using one hook, even if IsRecording nulls the field
                // meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A buffer holds entries when readAddr differs from writeAddr. Each entry is
                    // read before readAddr moves on, which wraps at MAX_PROG_STEP.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)ProgType.PROG_TYPE_KEY)
                        {
                            ClickAdd(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                                ;
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // On-screen key clicks use the overload that takes a state and an already
                    // known row and column.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ClickAdd(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Mouse entries pass their row field as the button number, matching how
                    // ProgMouseCmd_Execute fills them.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        StartMouseAnimator(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The thread sleeps 1 ms only when all three buffers are empty, so a backlog
                    // is drained without pausing.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
        #endregion
        #endregion

    }
}

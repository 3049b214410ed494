/*
 * Records, edits and saves a custom key macro for the key selected in MixEnterViewModel, through
 * one instance shared as Instance. The OPEN page command loads the key's stored program into
 * ProgList and starts, once, a background thread that waits on thunderMRE. Setting IsRecording to
 * true installs a keyboard Hook and wakes that thread; it drains the hook's two ring buffers into
 * GenerateKeyStep and GenerateMouseStep, which append press and release steps to tem on the UI
 * thread. Stopping turns the recorded timestamps into gaps and shows them. SAVE rebuilds absolute
 * times from the edited intervals, writes the key's settings into NavigationViewModel's shared key
 * table and queues one header packet plus one packet per step into the connected HID device's
 * circular send buffer. OPEN must run before recording starts, because thunderMRE is created
 * there.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.IFD68
{
    public class ME_CustomViewModel : ViewModelBase
    {
        #region 基础

        /// <summary>
        /// Backing field for Instance: the getter creates it on first read, and the setter can
        /// replace or clear it.
        /// </summary>
        static ME_CustomViewModel Instance_ME_CustomViewModel;
        public static ME_CustomViewModel Instance
        {
            get
            {
                if (Instance_ME_CustomViewModel == null)
                {
                    Instance_ME_CustomViewModel = new ME_CustomViewModel();
                }
                return Instance_ME_CustomViewModel;
            }
            set { Instance_ME_CustomViewModel = value; }
        }
        /// <summary>
        /// Reset to "0s 0ms" whenever the right menu opens; APPLY_DELAY copies it into the Interval
        /// of every step except the first.
        /// </summary>
        string totalDelay = "0s 0ms";   // 总时长显示

        /// <summary>
        /// Upper bound on steps stored in tem; presses and releases past it are still counted but
        /// not stored, and ProgFullTipShow is raised instead.
        /// </summary>
        const int MAX_PROG_STEP = 800;          // 最大动作数
        /// <summary>
        /// Steps carried by each step packet in SaveProg; with 1, the remainder test always gives
        /// packCount equal to prog.step and packStep equal to 1.
        /// </summary>
        const int CMD_PER_PACK_STEPS = 1;       // 每包动作数
        /// <summary>
        /// Byte stride between steps inside one packet; step j starts at offset 12 + j * 8.
        /// </summary>
        const int EP_DATA_PER_STEP = 8;         // 每个动作占用字节
        /// <summary>
        /// Slot count of the device send buffer; writeAddr is taken modulo this after each packet,
        /// so slot 511 wraps to 0.
        /// </summary>
        const int SEND_BUF_SIZE = 512;          // 发送缓冲大小

        /// <summary>
        /// Standard Windows keyboard message codes, compared with the wParam that the hook stored
        /// for each key event; any other value is ignored.
        /// </summary>
        const int WM_KEYDOWN = 0x0100;
        const int WM_KEYUP = 0x0101;
        const int WM_SYSKEYDOWN = 0x0104;
        const int WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Set only while recording; Thunder reads this field on every pass, and it is nulled when
        /// recording stops.
        /// </summary>
        public Hook hook;               // 键盘HOOK
        /// <summary>
        /// Program read from the selected key on OPEN; it is shown and saved whenever the recording
        /// is empty or incomplete.
        /// </summary>
        ME_Custom rawProg;              // 原有动作
        /// <summary>
        /// Null from OPEN until recording starts, then rebuilt for each new recording.
        /// </summary>
        ME_Custom tem;                  // 录制动作
        /// <summary>
        /// Set by CLOSE; when recording stops while it is set, the stop leaves ProgList untouched
        /// and only clears the flag.
        /// </summary>
        bool isClickStop;               // 点击停止录制
        /// <summary>
        /// Started at most once by OPEN and never stopped in this class, so it keeps running across
        /// page visits.
        /// </summary>
        Thread thunder;                 // 事件处理线程
        /// <summary>
        /// Gate for Thunder: set while recording and reset when it stops, so the thread blocks
        /// while idle.
        /// </summary>
        ManualResetEvent thunderMRE;    // 事件处理线程开关

        /// <summary>
        /// Only creates the empty step list and the menu command; the program itself is loaded by
        /// the OPEN page command.
        /// </summary>
        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }

        #endregion

        #region 左侧执行动作

        /// <summary>
        /// 绑定动作列表
        /// </summary>
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return progList; }
            set
            {
                progList = value;
                NotifyPropertyChanged("ProgList");
            }
        }
        ObservableCollection<ME_CustomStep> progList;     // 动作

        /// <summary>
        /// 按键宏是否循环，作为参考绑定
        /// </summary>
        public byte IsRoll
        {
            // Turning looping on while RollDelay is 0 sets it to 30, so a loop never starts with
            // no pause; RollDelay is left alone in every other case.
            set 
            { 
                isRoll = value;
                // 循环过程延长到30
                if ((isRoll == (byte)Flag.YES) && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                NotifyPropertyChanged("IsRoll");
            }
            get { return isRoll; }
        }
        byte isRoll;     // 是否循环

        /// <summary>
        /// 按键宏循环过程时间，作为参考绑定
        /// </summary>
        public uint RollDelay
        {
            // Convert.ToUInt16 throws OverflowException above 65535, so the value kept lies in
            // 0..65535 even though the property type is uint.
            set 
            { 
                rollDelay = Convert.ToUInt16(value);
                NotifyPropertyChanged("RollDelay");
            }
            get { return rollDelay; }
        }
        /// <summary>
        /// 200 is also the value OPEN restores when the key holds no steps.
        /// </summary>
        uint rollDelay = 20*10;

        #endregion

        #region 右侧菜单动作

        /// <summary>
        /// 是否打开右侧菜单
        /// </summary>
        public bool IsRightOpen
        {
            set 
            { 
                isRightOpen = value;
                NotifyPropertyChanged("IsRightOpen");
            }
            get { return isRightOpen; }
        }
        bool isRightOpen;

        /// <summary>
        /// 总时长
        /// </summary>
        public string TotalDelay
        {
            get
            {
                return totalDelay;
            }
            set 
            { 
                totalDelay = value;
                NotifyPropertyChanged("TotalDelay");
            }
        }

        /// <summary>
        /// 鼠标提示
        /// </summary>
        public bool IsTipShow
        {
            set
            {
                isTipShow = value;
                NotifyPropertyChanged("IsTipShow");
            }
            get { return isTipShow; }
        }
        bool isTipShow;

        #endregion

        #region 底部动作

        /// <summary>
        /// 动作已满提示
        /// </summary>
        public bool ProgFullTipShow
        {
            set
            {
                progFullTipShow = value;
                NotifyPropertyChanged("ProgFullTipShow");
            }
            get { return progFullTipShow; }
        }
        bool progFullTipShow;

        /// <summary>
        /// 是否录制
        /// </summary>
        public bool IsRecording
        {
            // Acts only when the value changes, so repeated sets to the same value, such as OPEN
            // setting false while idle, do nothing.
            set
            {
                if (isRecording != value)
                {
                    isRecording = value;
                    // 开始录制
                    if (isRecording)
                    {
                        // 清空动作
                        if (ProgList.Count>0)
                        {
                            // A new recording replaces the displayed list; rawProg is kept and can
                            // still be shown again if the recording turns out unusable.
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // 初始化变量与FIFO
                        tem = new ME_Custom(800);
                        // A new recording starts with tem freshly built, with its step count and
                        // its down and up counters starting from that new object.
                        isClickStop = false;
                        // The device is told to start hooking only when a connection is selected
                        // and it has a HID device; recording on the PC side proceeds either way.
                        if (NavigationViewModel.Instance.conn_index != -1 
                            && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // 开启键盘事件HOOK
                        hook = new Hook(HookMode.KB);
                        // Needs thunderMRE from StartThunder; the Hook must be assigned before the
                        // thread wakes so its first pass finds FIFOs to read.
                        thunderMRE.Set();
                    }
                    // 停止录制
                    else
                    {
                        // 关闭HOOK
                        if (hook != null)
                        {
                            // The hook is cleared before the gate is reset; Thunder copies the
                            // field into a local first, so a pass already running keeps a valid
                            // reference.
                            hook.HookClear();
                            hook = null;
                            thunderMRE.Reset();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1
                            && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // 优先选择录制，其次选择原有动作
                        if (!isClickStop)
                        {
                            // The recording is used only if it has steps and every counted press
                            // had a release. Example: 3 presses and 2 releases mean a key was
                            // still held, so the recording is dropped and the stored program is
                            // shown again.
                            if (tem.step > 0 && tem.downCnt <= tem.upCnt)
                            {
                                // Must run before ShowProg: it reads the absolute times in tem,
                                // and ShowProg then zeroes the first delay.
                                ToRelativeDelay();
                                ShowProg(tem);
                                MixEnterViewModel.Instance.ProgFlagInit(tem);
                            }
                            else
                            {
                                // Zeroing the step count makes SaveProg skip tem and fall back to
                                // rawProg.
                                tem.step = 0;
                                if (rawProg.step > 0)
                                {
                                    ShowProg(rawProg);
                                    MixEnterViewModel.Instance.ProgFlagInit(rawProg);
                                }
                                // Called only on this fallback path, not after a usable recording.
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            // Consumes the flag so the next stop takes the normal path.
                            isClickStop = false;
                        }
                        // 隐藏提示
                        ProgFullTipShow = false;
                    }
                    NotifyPropertyChanged("IsRecording");
                }
            }
            get
            {
                return isRecording;
            }
        }
        bool isRecording;      // 录制按钮状态

        /// <summary>
        /// 进入页面
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Hides the tip and then runs the same path as the OPEN page command.
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        

        public RelayCommand RightMenuOpen
        {
            get 
            { 
                return rightMenuOpen; 
            }
            set 
            { 
                rightMenuOpen = value; 
            }
        }
        RelayCommand rightMenuOpen;
        /// <summary>
        /// Ignored while recording or when there are no steps; each opening starts the field from
        /// its default text.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            // 只有录制结束并且动作数量大于0
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "0s 0ms";
                IsRightOpen = true;
            }
        }

        /// <summary>
        /// 离开页面
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Setting false stops and clears the hook only if a recording is running; otherwise
            // the setter does nothing.
            IsRecording = false;
            if (MixEnterViewModel.Instance.curKey != null)
            {
                // Deselects the current key and redraws it from the shared key table.
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            // 关闭右侧菜单
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }
            // 清空动作
            if (ProgList.Count > 0)
            {
                // Clearing here is what lets the next OPEN append the stored steps to an empty
                // list.
                ProgList.Clear();
            }
            // 关闭循环
            if(IsRoll == (byte)Flag.YES)
            {
                // Only the loop flag is reset; RollDelay keeps its value until OPEN sets it again.
                IsRoll = (byte)Flag.NO;
            }
        }

        bool isMouseHookStop;
        /// <summary>
        /// 鼠标停止录制
        /// </summary>
        public bool IsMouseHookStop
        {
            set
            {
                isMouseHookStop = value;
            }
            get
            {
                return isMouseHookStop;
            }
        }

        /// <summary>
        /// The string is parsed case-insensitively; Enum.Parse throws ArgumentException for a name
        /// that is not defined, and the cast throws if the parameter is not a string.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            ME_CustomPageCMD type = (ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true);
            switch (type)
            {
                case ME_CustomPageCMD.OPEN:
                    // Stops any running recording first, so its hook and gate are cleared before
                    // the stored program is loaded.
                    IsRecording = false;
                    // 恢复时清除停止录制
                    isClickStop = false;
                    // rawProg is the object returned by Clone on the selected key's stored
                    // program; SaveProg later stores rawProg back into that key.
                    rawProg = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    tem = null;
                    // Steps are appended without clearing ProgList, so the list must already be
                    // empty; UnloadedCmd_Execute clears it on leaving.
                    if (rawProg.step > 0)
                    {
                        for (int i = 0; i < rawProg.step; i++)
                        {
                            ProgList.Add(new ME_CustomStep(rawProg, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(rawProg);
                        // If the stored flag is YES and RollDelay is 0, the IsRoll setter first
                        // sets RollDelay to 30; the next line overwrites that.
                        IsRoll = rawProg.isRoll;
                        if (IsRoll == (byte)Flag.YES)
                        {
                            // SaveProg stores the pause plus the last step's absolute time, so
                            // subtracting that time shows only the pause. Example: saved with
                            // pause 30 after a last step at 450 gives a stored 480, and 480 - 450
                            // shows 30.
                            RollDelay = rawProg.rollDelay - Convert.ToUInt32(rawProg.delay[rawProg.step - 1]);
                        }
                    }
                    else
                    {  // 对于录制过动作，后又不存在动作的情况
                        // 复位
                        IsRoll = (byte)Flag.NO;
                        RollDelay = 200;
                    }
                    // 开启事件映射（这样切换页面可以一直事件映射）
                    if (thunder == null)
                    {
                        // Creating the gate and thread only once means later visits reuse the same
                        // thread.
                        StartThunder();
                    }
                    // IsEnabled comes from ViewModelBase; OPEN sets it true here and CLOSE sets it
                    // false.
                    IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    SaveProg();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    // Marks the next recording stop as coming from the close command, so that stop
                    // skips loading any program into the list.
                    isClickStop = true;
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    // 更新Item,方便直接调节
                    if (ProgList.Count > 0)
                    {
                        // The first step always starts at once. Example: TotalDelay "50" on four
                        // steps gives intervals 0, 50, 50, 50, which RawToProg turns into times 0,
                        // 50, 100, 150.
                        ProgList[0].Interval = "0";
                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;
                case ME_CustomPageCMD.CANCEL_DELAY:
                    // Closes the menu without touching any step interval.
                    IsRightOpen = false;
                    break;
            }
        }

        /// <summary>
        /// 展现宏
        /// </summary>
        /// <param name="prog"></param>
        private void ShowProg(ME_Custom prog)
        {
            // Callers check step > 0 before calling; an empty program throws instead of clearing
            // the list.
            if (prog.step > 0)
            {
                // 修正延时
                prog.delay[0] = 0;
                // 清除动作
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < prog.step; i++)
                {
                    // The list is rebuilt from prog by index, so it shows exactly prog.step
                    // entries in recorded order.
                    ProgList.Add(new ME_CustomStep(prog, i, false));
                }
            }
            else
            {
                throw new Exception("LoadProg step error");
            }
        }

        /// <summary>
        /// 把绝对时间转为相对时间
        /// </summary>
        private void ToRelativeDelay()
        {
            // Turns the recorded absolute timestamps into gaps between steps. The loop runs from
            // the end backwards so each subtraction still reads the absolute value of the previous
            // step. It stops at i > 0, so delay[0] keeps its recorded value until ShowProg sets it
            // to 0. Example: absolute 0, 120, 300, 450 becomes 0, 120, 180, 150.
            for (int i = tem.step - 1; i > 0; i--)
            {
                tem.delay[i] = tem.delay[i] - tem.delay[i - 1];
            }
        }

        /// <summary>
        /// 生成动作
        /// </summary>
        /// <param name="delay">绝对时间</param>
        /// <param name="wParam">按键消息</param>
        /// <param name="vkCode">虚拟按键</param>
        /// <param name="isMouse">鼠标</param>
        private void GenerateKeyStep(UInt32 delay, Int32 wParam, int vkCode, Boolean isMouse)
        {
            // Only the low byte of the code indexes the table, so the lookup stays inside 0..255;
            // EnterDetected can then change row and col through its ref parameters.
            byte row = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
            byte col = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
            KeyList.EnterDetected(vkCode, ref row, ref col);
            // Codes that map to no physical key are dropped without touching any counter.
            if (KeyList.IsPhyKey(row, col))
            {
                // The table's row is one higher than the row used for meb and stored in the step,
                // so one is subtracted before both uses.
                row = (byte)(row - 1);
                // Invoke runs the body synchronously on the UI thread, so tem, meb and
                // ProgFullTipShow change only there, and Thunder waits until the step is stored.
                Application.Current.Dispatcher.Invoke(
                    () =>
                    {
                        // 按下时限流
                        if (wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN)
                        {
                            // 只能记录宏第一次key down和up，中间的按键过滤
                            if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                            {
                                // A press is counted and stored only when neither the keyboard nor
                                // the mouse flag for this key is set, so auto-repeat presses of a
                                // held key add nothing; the count still rises when the list is
                                // full.
                                tem.downCnt++;
                                // 存储条数限定到最大MAX_PROG_STEP
                                if (tem.step < MAX_PROG_STEP)
                                {
                                    tem.delay[tem.step] = delay;
                                    tem.row[tem.step] = row;
                                    tem.col[tem.step] = col;
                                    tem.status[tem.step] = 1;   // 按下
                                    // 生成后+1
                                    tem.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // 按下按键时设定为true
                            if (isMouse)
                            {
                                // The flag is set on every press, including filtered ones, so it
                                // records which source is holding the key.
                                MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                            }
                            else
                            {
                                MixEnterViewModel.Instance.meb[col, row].IsKeyDown = true;
                            }
                        }
                        else if (wParam == WM_KEYUP || wParam == WM_SYSKEYUP)
                        {
                            // 为false时，soft of hardware实现了，鼠标所在的按键被另一个按键实现
                            if (isMouse)
                            {
                                // A release clears only its own source's flag. If the other source
                                // still holds the key, nothing is recorded. Example: keyboard
                                // press, mouse press, keyboard release, mouse release store one
                                // press and one release.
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
                            // Counted before the capacity check, so the down and up totals stay
                            // comparable even after the list fills.
                            tem.upCnt++;
                            if (tem.step < MAX_PROG_STEP)
                            {
                                tem.delay[tem.step] = delay;
                                tem.row[tem.step] = row;
                                tem.col[tem.step] = col;
                                tem.status[tem.step] = 0;   // 抬起
                                // 生成后+1
                                tem.step++;

                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    }
                );
            }
        }

        /// <summary>
        /// 生成鼠标动作
        /// </summary>
        /// <param name="delay">绝对时间</param>
        /// <param name="state">1=按下</param>
        /// <param name="row">行</param>
        /// <param name="col">列</param>
        private void GenerateMouseStep(UInt32 delay, byte state, byte row, byte col)
        {

            // Same filtering and counting as key steps, but row and col are used as given, with no
            // table lookup or row shift.
            Application.Current.Dispatcher.Invoke(
                    () =>
                    {
                        // 按下时限流
                        if (state == 1)
                        {
                            // 只能记录宏第一次key down和up，中间的按键过滤
                            if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                            {
                                tem.downCnt++;
                                // 存储条数限定到最大MAX_PROG_STEP
                                if (tem.step < MAX_PROG_STEP)
                                {
                                    tem.delay[tem.step] = delay;
                                    tem.row[tem.step] = row;
                                    tem.col[tem.step] = col;
                                    tem.status[tem.step] = 1;   // 按下
                                    // 生成后+1
                                    tem.step++;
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
                            // The mouse flag is cleared first; if the keyboard still holds the
                            // same key, no release is stored.
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                            if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                            {
                                return;
                            }
                            tem.upCnt++;
                            if (tem.step < MAX_PROG_STEP)
                            {
                                tem.delay[tem.step] = delay;
                                tem.row[tem.step] = row;
                                tem.col[tem.step] = col;
                                tem.status[tem.step] = 0;   // 抬起
                                // 生成后+1
                                tem.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }

                        }
                    }
                );
            
        }

        /// <summary>
        /// 保存自定义动作
        /// </summary>
        private void SaveProg()
        {
            // Without a selected connection nothing is checked, changed or sent.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // A delay that is not a whole number stops the save before anything is changed.
                foreach (ME_CustomStep item in ProgList)
                {
                    uint parsed;
                    if (!uint.TryParse(item.Interval, out parsed))
                    {
                        return;
                    }
                }
                // 直接保存
                ME_Custom prog = null;
                // Lowered before choosing a program; on the branch where no program is saved it is
                // raised again, but only while it is below zero.
                MainWindowViewModel.Instance.EnabledLevel--;

                // 录制后的优先
                if (tem != null && tem.step > 0 && tem.downCnt <= tem.upCnt)
                {
                    // Overwrites the program's delays with absolute times rebuilt from the edited
                    // intervals, so edits made in the list are what get saved.
                    RawToProg(tem);

                    tem.isRoll = IsRoll;
                    // For a recording the pause is raised to at least 1 whether or not looping is
                    // on; for the stored program this happens only when looping.
                    if (RollDelay < 1)
                    {   // 最低为1ms
                        RollDelay = 1;
                    }
                    // The loop period is the pause plus the last step's absolute time. Example:
                    // intervals 0, 120, 180, 150 give times 0, 120, 300, 450, and a pause of 200
                    // gives 650.
                    tem.rollDelay = RollDelay + Convert.ToUInt32(tem.delay[tem.step - 1]);
                    prog = tem;
                }
                // 原先的次之
                else if (rawProg != null && rawProg.step > 0)
                {
                    RawToProg(rawProg);

                    rawProg.isRoll = IsRoll;
                    if (IsRoll == (byte)Flag.YES)
                    {
                        if (RollDelay < 1)
                        {   // 最低为1ms
                            RollDelay = 1;
                        }
                        // When looping is off, the stored program keeps the rollDelay it was
                        // loaded with.
                        rawProg.rollDelay = RollDelay + Convert.ToUInt32(rawProg.delay[rawProg.step - 1]);
                    }
                    prog = rawProg;
                }

                if (prog != null && prog.step > 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = (byte)Flag.NO;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;    // 自定义模式
                    // The key now refers to the same object as prog, so the following writes
                    // through custom also change prog.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = prog;
                    // 若使用的按键宏，则不支持单键宏特性，强制使用组合键属性
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = (byte)Flag.YES;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    // 循环数据
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = prog.rollDelay;

                    // =====================发送数据到设备=====================
                    ushort allStep = MixEnterViewModel.Instance.GetAllStep();
                    // 公共数据
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                    // 按键配置
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;
                    // 动作视角数据（赋予各种特殊值）
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)prog.step;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(prog.step >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = prog.isRoll;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)prog.rollDelay;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(prog.rollDelay >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(prog.rollDelay >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(prog.rollDelay >> 24);

                    // The slot at writeAddr is filled first, then the code waits for room, and
                    // only then is writeAddr advanced to the next slot.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= SEND_BUF_SIZE;
                    /////////////////////////////////////////////////
                    // 生成一个动作预计要多少个包用16字节（每8字节一个数据）
                    int packCount, packStep;
                    // Whole packets plus one for a remainder. Example: with 4 steps per packet and
                    // 10 steps, packCount is 3 and packStep is 2, so the last packet carries 2
                    // steps.
                    if (prog.step % CMD_PER_PACK_STEPS == 0)
                    {
                        packCount = prog.step / CMD_PER_PACK_STEPS;
                        packStep = CMD_PER_PACK_STEPS;
                    }
                    else
                    {
                        packCount = prog.step / CMD_PER_PACK_STEPS + 1;
                        packStep = prog.step % CMD_PER_PACK_STEPS;
                    }
                    // Each step packet repeats the total packet count (bytes 3-4), its own index
                    // (5-6), packStep (7), the key position (8-9) and the step count (10-11) ahead
                    // of its step data.
                    for (int i = 0; i < packCount; i++)
                    {
                        // 存储多个包含多少动作
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            0] = 8;                                                                                                               //0x08:按键牌照
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            1] = 10;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            2] = 0;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            3] = (byte)packCount;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            4] = (byte)(packCount >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                           5] = (byte)i;                                                                                                         // 段索引
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                           6] = (byte)(i >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            7] = (byte)packStep;                                                                                                  // 表示当前总包中的索引
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            8] = MixEnterViewModel.Instance.curKeyColNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                           9] = MixEnterViewModel.Instance.curKeyRowNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            10] = (byte)prog.step;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            11] = (byte)(prog.step >> 8);
                        int thisPackStep;
                        // Only the last packet uses packStep; every earlier one carries the full
                        // CMD_PER_PACK_STEPS.
                        if (i == packCount - 1)
                        {
                            thisPackStep = packStep;
                        }
                        else
                        {
                            thisPackStep = CMD_PER_PACK_STEPS;
                        }
                        for (int j = 0; j < thisPackStep; j++)
                        {
                            // stepNum is the step's index in the program, and stepAddr is its byte
                            // offset inside this packet.
                            int stepNum = i * CMD_PER_PACK_STEPS + j;
                            int stepAddr = j * EP_DATA_PER_STEP;
                            // Bytes 12-15 of each step hold its absolute time, least significant
                            // byte first, followed by column, row and status at 17, 18 and 19.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                12 + stepAddr] = (byte)prog.delay[stepNum];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                13 + stepAddr] = (byte)(prog.delay[stepNum] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                14 + stepAddr] = (byte)(prog.delay[stepNum] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                               15 + stepAddr] = (byte)(prog.delay[stepNum] >> 24);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                17 + stepAddr] = prog.col[stepNum];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                               18 + stepAddr] = prog.row[stepNum];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                19 + stepAddr] = prog.status[stepNum];
                        }
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= SEND_BUF_SIZE;
                    }
                    // Redraws the key from the table entry just written.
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
        /// Sets each delay to the running sum of the list's intervals, giving absolute times.
        /// Example: "0", "120", "180", "150" become 0, 120, 300, 450. Convert.ToUInt32 throws on
        /// text that is not a number, which the whole-number check in SaveProg screens out first.
        /// Entries beyond ProgList.Count are left unchanged.
        /// </summary>
        private void RawToProg(ME_Custom a)
        {
            for (int i = 0; i < ProgList.Count; i++)
            {
                a.delay[i] = 0;
                if (i > 0)
                {
                    // The sum is recomputed from the start for every step, so the loop's work
                    // grows with the square of the step count.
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

        #endregion

        #region 事件处理线程
        private void StartThunder()
        {
            // The gate starts unsignalled, so the new thread blocks until a recording sets it.
            thunderMRE = new ManualResetEvent(false);
            thunder = new Thread(Thunder);
            thunder.Priority = ThreadPriority.Highest;
            thunder.Start();
        }

        /// <summary>
        /// 监控整个HOOK状态
        /// </summary>
        void Thunder()
        {
            // The loop never exits. Each pass blocks while the gate is reset and returns at once
            // while it is set.
            while (true)
            {
                thunderMRE.WaitOne();
                // Copying into a local keeps this pass on one Hook object even if recording stops
                // and the field is nulled meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write positions mean that FIFO is empty; each pass takes at
                    // most one entry from each FIFO before sleeping.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // 是否是按键
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            GenerateKeyStep(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                                false);
                        }
                        hook.hookFIFO.readAddr++;
                        // Both FIFOs wrap their read position at the hook's own MAX_PROG_STEP, not
                        // at this class's constant.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        GenerateMouseStep(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The 1 ms pause keeps the loop from spinning at full speed while the gate is
                // open.
                Thread.Sleep(1);
            }
        }

        #endregion
    }
}

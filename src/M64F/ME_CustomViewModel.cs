/*
 * Records a key macro for the currently selected keyboard key, then saves it to that key and sends
 * it to the device. Setting IsRecording to true starts a keyboard Hook and signals a recording
 * thread. The OPEN page command starts that thread once; it drains the hook's two FIFOs and passes
 * each press or release to the UI thread, which appends a step to progTemp. Stopping turns the
 * recorded absolute times into gaps and shows them in ProgList, or falls back to the clone that
 * OPEN loaded into progSave. Save rebuilds absolute times from the edited rows, stores the program
 * in the key table, and streams it to the device as a header packet followed by sequence packets.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Helpers;
using System.Windows.Media;
using System.Windows.Controls;
using System.Threading;
using System.Windows;
using System.Media;
namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// Works against the shared MixEnterViewModel and NavigationViewModel objects, both reached
    /// through their Instance properties. MixEnterViewModel supplies the current key, the per-key
    /// pressed flags in meb and the edit flags; NavigationViewModel supplies the connected device
    /// list and the key table.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        #region 单件模式

        /// <summary>
        /// 保证有且只有一个ME_CustomViewModel的实例
        /// </summary>
        private static ME_CustomViewModel instance = null;

        /// <summary>
        /// 获取ME_CustomViewModel的唯一实例
        /// </summary>
        public static ME_CustomViewModel Instance
        {
            get
            {
                // The object is created on the first read. The setter can swap in another object,
                // after which every reader gets the new one.
                if (instance == null)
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
        #endregion

        #region 程序录制
        /// <summary>
        /// Capacity of a recording buffer, since progTemp is built with this many slots. Once step
        /// reaches it, further presses and releases still raise downCnt and upCnt but are not
        /// stored, and ProgFullTipShow is raised instead.
        /// </summary>
        const ushort MAX_PROG_STEP = 800;
        /// <summary>
        /// Steps carried per sequence packet in SendProgData. At 1 every step count divides evenly,
        /// so the packet count equals the step count and each packet holds one 8-byte step record.
        /// </summary>
        const ushort PROG_PACK_STEP = 1;
        ObservableCollection<ME_CustomStep> progList;
        /// <summary>
        /// Backing value of RollDelay, 200 until changed; OPEN also resets it to 200 for a key with
        /// no saved steps.
        /// </summary>
        uint delay = 200;
        /// <summary>
        /// Text of the delay typed in the right-click menu; APPLY_DELAY copies it into every step
        /// after the first.
        /// </summary>
        string totalDelay = "0.00";
        /// <summary>
        /// Roll switch; the code treats 1 as on and any other value as off.
        /// </summary>
        byte isRoll;
        bool isRightOpen;
        bool isTipShow;
        bool progFullTipShow;
        bool isRecording;
        /// <summary>
        /// Creates an empty step list and the right-click command; the recording thread is started
        /// later by the OPEN page command, not here.
        /// </summary>
        public ME_CustomViewModel() //构造函数
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }
        /// <summary>
        /// Rows shown for the current program, one ME_CustomStep per step. Save reads the intervals
        /// back from these rows, so the list must match the program being saved.
        /// </summary>
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return progList; }
            set
            {
                progList = value;
                OnPropertyChanged("ProgList");
            }
        }  //自定义
        public byte IsRoll
        {
            get { return isRoll; }
            set
            {
                isRoll = value;
                // Turning roll on while RollDelay is zero gives it 30; a nonzero value is kept as
                // it is.
                if (isRoll == 1)
                {
                    if (RollDelay == 0)
                    {
                        RollDelay = 30;
                    }
                }
                OnPropertyChanged("IsRoll");
            }
        }
        public uint RollDelay
        {
            get { return delay; }
            set
            {
                // Convert.ToUInt16 throws OverflowException above 65535, so RollDelay accepts only
                // 0 to 65535 although it is declared uint.
                delay = Convert.ToUInt16(value);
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
            get { return totalDelay; }
            set
            {
                totalDelay = value;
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
        /// <summary>
        /// Raised by the recording handlers when a step arrives after the buffer has reached
        /// MAX_PROG_STEP; cleared whenever recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set
            {
                progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }
        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                // Only a real change runs the start or stop sequence. Setting false while already
                // stopped, as OPEN and unload both do, has no effect.
                if (isRecording != value)
                {
                    isRecording = value;
                    if (isRecording == true) //首次开始录制
                    {
                        // A new take replaces the whole list rather than appending to it.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }

                        MixEnterViewModel.Instance.ProgFlagClear(); //清除编辑记录的一些变量值

                        // Each take gets a freshly allocated buffer with room for MAX_PROG_STEP
                        // steps; the hook handlers fill it on the UI thread.
                        progTemp = new ME_Custom(MAX_PROG_STEP);

                        // Cleared so that a CLOSE from an earlier session does not make this
                        // take's stop discard the result.
                        isExitProgRecord = false;

                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD(); //告诉键盘不要发送按键数据了,自己程序录制的，不用键盘回调
                            }
                        }
                        // Creating the hook begins capture; its FIFOs are what the recording
                        // thread reads.
                        hook = new Hook(HookMode.KB);
                        // Wakes the loop in MouseEvent. The event exists only after OPEN has run
                        // ListenMouseHook, so a take has to start after the page was opened.
                        recordDetect.Set();
                    }
                    else //停止录制
                    {
                        // The hook and the event are torn down together; resetting the event parks
                        // the recording thread at WaitOne until the next take.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            recordDetect.Reset();
                        }
                        // Key reporting is restored whenever a device is connected, whether or not
                        // a hook existed.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD(); //告诉键盘发送按键数据，并且按键更改后就不会回弹了
                            }
                        }
                        // isExitProgRecord is set by CLOSE. In that case the take is dropped, the
                        // flag is only cleared, and the list is not rebuilt for a page that was
                        // dismissed.
                        if (!isExitProgRecord) //没退出程序录制
                        {
                            // A take is used only if it has steps and every press has a matching
                            // release. Example: press A, press B, release A, then stop gives
                            // downCnt 2 and upCnt 1, so the take is dropped and the saved program
                            // is shown again.
                            if ((progTemp.step > 0) && (progTemp.downCnt <= progTemp.upCnt))
                            {
                                // Order matters: absolute times become gaps first, and
                                // ShowProgData then zeroes the first gap while building the rows.
                                ProgDelayConvert(progTemp);
                                ShowProgData(progTemp);
                                MixEnterViewModel.Instance.ProgFlagInit(progTemp);
                            }
                            else
                            {
                                // Falls back to the program loaded at OPEN, if it has steps; in
                                // this branch the pressed flags are cleared even when there is
                                // nothing to show.
                                if (progSave.step > 0)
                                {
                                    ShowProgData(progSave);
                                    MixEnterViewModel.Instance.ProgFlagInit(progSave);
                                }
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            isExitProgRecord = false;
                        }
                        ProgFullTipShow = false;
                    }

                    OnPropertyChanged("IsRecording");
                }
            }
        }  //开始按钮转关闭按钮

        /// <summary>
        /// Runs when the page loads and forwards to the OPEN branch of PageCmd_Execute, which loads
        /// the current key's program.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;

            PageCmd.Execute(ME_CustomPageCMD.OPEN.ToString()); //进入该页面就跳转到编辑单键设置
        }
        public RelayCommand RightMenuOpen  //右键点击菜单命令
        {
            get;
            set;
        }
        /// <summary>
        /// Opens the delay menu only when no take is running and there is at least one step; the
        /// delay text starts from "0.00" each time.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)  //右键菜单打开按钮逻辑
        {
            if (IsRecording != true)
            {
                if (ProgList.Count > 0)
                {
                    TotalDelay = "0.00";
                    IsRightOpen = true;
                }
            }
        }

        /// <summary>
        /// Stopping recording first releases the hook and restores the device's key reporting. Then
        /// the current key is deselected and reloaded, the menu closed, the list emptied and roll
        /// turned off. The recording thread is not stopped.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            //右键菜单关闭
            if (IsRightOpen == true)
            {
                IsRightOpen = false;
            }
            //清空程序数据列表
            if (progList.Count > 0)
            {
                ProgList.Clear();
            }
            //关闭滚动延迟
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
        }

        bool isMouseHookStop;
        public bool IsMouseHookStop
        {
            get { return isMouseHookStop; }
            set { isMouseHookStop = value; }
        }
        /// <summary>
        /// The parameter is a ME_CustomPageCMD name given as a string and matched ignoring case; a
        /// string that names no member makes Enum.Parse throw ArgumentException.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:
                    // Stops any running take first so a reload never mixes with live capture.
                    IsRecording = false;
                    isExitProgRecord = false;
                    // Works on a clone, so edits and a later CLOSE leave the key table untouched
                    // until Save stores the chosen program back.
                    progSave = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    // A null progTemp means no take yet, and Save then falls through to progSave.
                    progTemp = null;
                    if (progSave.step > 0)
                    {
                        // Rows are appended to whatever the list already holds; unload empties the
                        // list, which is what gives OPEN an empty start.
                        for (int i = 0; i < progSave.step; i++)
                        {
                            ProgList.Add(new ME_CustomStep(progSave, i, true)); //将自定义信息加载到录入程序中
                        }

                        MixEnterViewModel.Instance.ProgFlagInit(progSave);    //将已设置的编辑命令初始化

                        IsRoll = progSave.isRoll;  //显示已设置的滚轮选择
                        if (IsRoll == 1)
                        {
                            // Inverse of Save, which stores RollDelay plus the last step's
                            // absolute time. Example: last step at 1500 and a stored rollDelay of
                            // 1530 give RollDelay 30.
                            RollDelay = (progSave.rollDelay - Convert.ToUInt32(progSave.delay[progSave.step - 1]));
                        }
                    }
                    else
                    {
                        IsRoll = 0;
                        RollDelay = 200;
                    }
                    // The recording thread is created on the first OPEN only and kept for the
                    // lifetime of the object.
                    if (keydetect == null)
                    {
                        ListenMouseHook();
                    }
                    // IsEnabled is set true here and false by CLOSE.
                    IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    Save();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    isExitProgRecord = true; //是通过 × 按键把当前页面退掉的等于没有保存,保存会通过按键点击保存
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    // The first step keeps interval 0 because it has no predecessor, and every
                    // later step gets the same typed text. Example: 3 steps with "50" get
                    // intervals "0", "50", "50", which DelayConvert later sums into absolute times
                    // at Save.
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "0"; //第一个特殊

                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay; //将延迟设置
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
        /// Rebuilds the rows from program a. It zeroes a.delay[0] inside a itself, so the first
        /// step never waits. Callers check step &gt; 0 first, since an empty program throws.
        /// </summary>
        void ShowProgData(ME_Custom a)
        {
            if (a.step > 0)
            {
                a.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < a.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(a, i, false)); //将自定义信息加载到录入程序中
                }
            }
            else
            {
                throw new Exception("ProgDelayConvert is null.................My lord!");
            }
        }
        /// <summary>
        /// Turns absolute recorded times into gaps between steps, working back from the last step
        /// so that each step still reads its unchanged predecessor. The loop stops at i &gt; 0, so
        /// delay[0] stays absolute; ShowProgData then zeroes it. Example: times 100, 250, 400
        /// become 100, 150, 150.
        /// </summary>
        void ProgDelayConvert(ME_Custom a)
        {
            for (int i = a.step - 1; i > 0; i--)
            {
                a.delay[i] = a.delay[i] - a.delay[i - 1];
            }
        }
        #endregion

        #region 新Hook程序录制
        //鼠标录制用 start
        public Hook hook;
        ME_Custom progSave; //点×或通过程序录制加载设定好的编辑界面没有点保存的缓存
        ME_Custom progTemp; //编辑界面点×退出的缓存
        bool isExitProgRecord; //是退出来的标志不是通过保存程序录制的结果
        /*
         * 监听键盘需要线程支持时开启线程
         */
        void ListenMouseHook()
        {
            // The event starts unsignalled, so the new thread blocks until a take begins. The
            // thread runs at highest priority and, as IsBackground is not set, as a foreground
            // thread.
            recordDetect = new ManualResetEvent(false);
            keydetect = new Thread(MouseEvent);
            keydetect.Priority = ThreadPriority.Highest;
            keydetect.Start();
        }
        /*
         * 程序录制线程
         */
        private void MouseEvent()
        {
            while (true)
            {
                // Blocks while no take is running; while the event is signalled the loop polls
                // both FIFOs about every millisecond.
                recordDetect.WaitOne();
                // Reads the field once, so a stop that nulls hook during a pass cannot change the
                // object this pass works on.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Takes at most one entry from each FIFO per pass; equal read and write
                    // indices mean that FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // A type 0 entry is a key message: wParam carries the message kind and
                            // hwnd the key data, whose low byte is looked up in AddToProgKeyList.
                            AddToProgKeyList(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        // The read index wraps at the hook's MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Entries in this second FIFO already carry row, column and a press state, so
                    // no key-code lookup is needed.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        AddPhyKeyBord(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);                    //物理键盘点击按键
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                }
                Thread.Sleep(1);
            }
        }
        //2023.1.4 新增用于录制程序到CustomViewModel,用模式切换到自定义模式
        void AddToProgKeyList(uint delay, int key, Int32 hwnd, bool is_mouse)
        {
            // The low byte of hwnd indexes VK_TO_INDEX; codes beyond the table's row count are
            // ignored.
            if ((byte)(hwnd & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte phyRow = KeyList.VK_TO_INDEX[(hwnd & 0xff), 0];
                byte phyCol = KeyList.VK_TO_INDEX[(hwnd & 0xff), 1];
                // EnterDetected gets the full hwnd value and may change the row and column before
                // the key is checked.
                KeyList.EnterDetected(hwnd, ref phyRow, ref phyCol);
                // Only codes that map to a real key position are recorded.
                if (KeyList.IsPhyKey(phyRow, phyCol))
                {
                    // The row is lowered by one before it indexes meb and is stored, so meb and
                    // the recorded steps use a row one below the VK_TO_INDEX value.
                    phyRow--;
                    #region 自定义模式
                    // Runs synchronously on the UI thread, so the progTemp writes and meb flags
                    // are touched from one thread, and the recording thread waits for each step.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (key == Hook.WM_KEYDOWN || key == Hook.WM_SYSKEYDOWN)
                        {
                            // A key already marked down by either source is not recorded again,
                            // which drops auto-repeat downs. Example: holding A yields many
                            // WM_KEYDOWN messages, but only the first adds a step.
                            if ((MixEnterViewModel.Instance.meb[phyCol, phyRow].IsKeyDown == false) && (MixEnterViewModel.Instance.meb[phyCol, phyRow].IsMouseDown == false)) //避免检测到重复
                            {
                                // downCnt counts each accepted press even when the buffer is full,
                                // so the balance check at stop still sees it.
                                progTemp.downCnt++;
                                if (progTemp.step < MAX_PROG_STEP)
                                {
                                    progTemp.delay[progTemp.step] = delay;
                                    progTemp.row[progTemp.step] = phyRow;
                                    progTemp.col[progTemp.step] = phyCol;
                                    progTemp.status[progTemp.step] = 1;
                                    progTemp.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // The flag is set even for a repeated down, so the key stays marked
                            // until its release.
                            if (is_mouse == true) //鼠标
                            {
                                MixEnterViewModel.Instance.meb[phyCol, phyRow].IsMouseDown = true;
                            }
                            else //键盘
                            {
                                MixEnterViewModel.Instance.meb[phyCol, phyRow].IsKeyDown = true;
                            }
                        }
                        else if (key == Hook.WM_KEYUP || key == Hook.WM_SYSKEYUP)
                        {
                            if (is_mouse == true) //鼠标
                            {
                                MixEnterViewModel.Instance.meb[phyCol, phyRow].IsMouseDown = false;
                                // The release is recorded only when the other source is not still
                                // holding the key, so a key held from both sources yields one down
                                // step and one up step.
                                if (MixEnterViewModel.Instance.meb[phyCol, phyRow].IsKeyDown == false)
                                {
                                    progTemp.upCnt++;
                                    if (progTemp.step < MAX_PROG_STEP)
                                    {
                                        progTemp.delay[progTemp.step] = delay;
                                        progTemp.row[progTemp.step] = phyRow;
                                        progTemp.col[progTemp.step] = phyCol;
                                        progTemp.status[progTemp.step] = 0;
                                        progTemp.step++;
                                    }
                                    else
                                    {
                                        ProgFullTipShow = true;
                                    }
                                }
                            }
                            else //键盘
                            {
                                MixEnterViewModel.Instance.meb[phyCol, phyRow].IsKeyDown = false;
                                if (MixEnterViewModel.Instance.meb[phyCol, phyRow].IsMouseDown == false)
                                {
                                    progTemp.upCnt++;
                                    if (progTemp.step < MAX_PROG_STEP)
                                    {
                                        progTemp.delay[progTemp.step] = delay;
                                        progTemp.row[progTemp.step] = phyRow;
                                        progTemp.col[progTemp.step] = phyCol;
                                        progTemp.status[progTemp.step] = 0;
                                        progTemp.step++;
                                    }
                                    else
                                    {
                                        ProgFullTipShow = true;
                                    }
                                }
                            }
                        }
                    }));
                    #endregion

                }
            }


        }

        /// <summary>
        /// Applies the same recording rules to entries from the second FIFO: state 1 is a press and
        /// any other value a release. This source uses the IsMouseDown flag, so it pairs with
        /// IsKeyDown from the hook path.
        /// </summary>
        void AddPhyKeyBord(uint delay, byte state, byte phyRow, byte phyCol)
        {
            //物理按键

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (state == 1)
                {
                    #region 自定义模式
                    if ((MixEnterViewModel.Instance.meb[phyCol, phyRow].IsKeyDown == false) && (MixEnterViewModel.Instance.meb[phyCol, phyRow].IsMouseDown == false)) //避免检测到重复
                    {
                        progTemp.downCnt++;
                        if (progTemp.step < MAX_PROG_STEP)
                        {
                            progTemp.delay[progTemp.step] = delay;
                            progTemp.row[progTemp.step] = phyRow;
                            progTemp.col[progTemp.step] = phyCol;
                            progTemp.status[progTemp.step] = 1;
                            progTemp.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    MixEnterViewModel.Instance.meb[phyCol, phyRow].IsMouseDown = true;
                    #endregion

                }
                else
                {
                    #region 自定义模式
                    MixEnterViewModel.Instance.meb[phyCol, phyRow].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[phyCol, phyRow].IsKeyDown == false)
                    {
                        progTemp.upCnt++;
                        if (progTemp.step < MAX_PROG_STEP)
                        {
                            progTemp.delay[progTemp.step] = delay;
                            progTemp.row[progTemp.step] = phyRow;
                            progTemp.col[progTemp.step] = phyCol;
                            progTemp.status[progTemp.step] = 0;
                            progTemp.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    #endregion
                }
            }));
        }
        /// <summary>
        /// 发送程序设置
        /// </summary>
        public void SendProgData(ME_Custom prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Builds the header packet: byte 0 MASTER_PROC, 1 ME, 2 the command, 3–4 the
            // GetAllStep total little-endian, 5 column, 6 row, 7–12 the key's locked, mode, RGB
            // flag and colour, 13 roll switch, 14–17 rollDelay little-endian, 18–19 step count.
            // Every write goes to the writeAddr slot of the connected device, so conn_index must
            // not be -1.
            ushort sendLen = MixEnterViewModel.Instance.GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(sendLen);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(sendLen >> 8);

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
            // Waits for ring room, then publishes the slot by advancing the write index, which
            // wraps at 512.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;


            ushort progListCnt;
            ushort remainder; //余数

            // Splits the steps into packets of PROG_PACK_STEP, with remainder as the step count of
            // the last packet. Example with a pack of 4: 10 steps give 3 packets, the last holding
            // 2, and 8 steps give 2 packets, the last holding 4. With the pack at 1, packets equal
            // steps; a program with no steps sends only the header.
            if (prog_key.step % PROG_PACK_STEP == 0)
            {
                progListCnt = (ushort)(prog_key.step / PROG_PACK_STEP);
                remainder = PROG_PACK_STEP;
            }
            else
            {
                progListCnt = (ushort)(prog_key.step / PROG_PACK_STEP + 1);
                remainder = (ushort)(prog_key.step % PROG_PACK_STEP); //最后一包余数
            }

            for (int listIndex = 0; listIndex < progListCnt; listIndex++)
            {
                // Each sequence packet repeats the command, then carries the packet count (3–4),
                // its own index (5–6), the last-packet size (7), column, row and the step count
                // (8–11).
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME_SEQ;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(progListCnt);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(progListCnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(listIndex);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(listIndex >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(remainder);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);


                int remainderCnt;
                // Full packets carry PROG_PACK_STEP steps; only the last carries remainder.
                if (listIndex != progListCnt - 1)
                {
                    remainderCnt = PROG_PACK_STEP;
                }
                else
                {
                    remainderCnt = remainder;
                }
                for (int r = 0; r < remainderCnt; r++)
                {
                    // Step records start at byte 12 and are 8 bytes apart. Each holds the delay at
                    // offsets 0–3 little-endian, then column, row and status at offsets 5, 6 and
                    // 7; offset 4 is not written here.
                    int dataIndex = listIndex * PROG_PACK_STEP + r;         //FIFO数据序号号
                    int sendDataIndex = r * 8;                          //发送序号
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + sendDataIndex] = (byte)(prog_key.delay[dataIndex]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + sendDataIndex] = (byte)(prog_key.delay[dataIndex] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + sendDataIndex] = (byte)(prog_key.delay[dataIndex] >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + sendDataIndex] = (byte)(prog_key.delay[dataIndex] >> 24);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + sendDataIndex] = prog_key.col[dataIndex];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + sendDataIndex] = prog_key.row[dataIndex];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + sendDataIndex] = prog_key.status[dataIndex];
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                // One packet per ring slot; the write index wraps at 512, so each packet first
                // waits for a free slot rather than overwrite slots not yet sent.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        //2023.1.4 保存为自定义模式
        void Save()
        {
            // Does nothing when no device is connected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel drops by one for the save. The failure paths add it back only when
                // it has gone below zero, and the success path leaves it lowered.
                MainWindowViewModel.Instance.EnabledLevel--;
                ME_Custom prog = null;
                // A fresh take with steps and balanced presses is saved first. Otherwise the
                // program loaded at OPEN is saved, so editing intervals without recording saves
                // the old steps with the new timing.
                if ((progTemp != null) && (progTemp.step > 0) && (progTemp.downCnt <= progTemp.upCnt))
                {
                    // Absolute times are rebuilt from the row intervals; text that is not a number
                    // or is out of range stops the save before anything is sent.
                    if (!TryDelayConvert(progTemp))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) { MainWindowViewModel.Instance.EnabledLevel++; }
                        return;
                    }

                    // For a take, the roll switch and roll delay are always written, even when
                    // roll is off.
                    progTemp.isRoll = IsRoll;

                    // RollDelay is raised to at least 1 before use.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    // The stored roll delay counts from the start: RollDelay plus the last step's
                    // absolute time. Example: intervals 0, 120, 80 give times 0, 120, 200, and
                    // RollDelay 30 then stores 230.
                    progTemp.rollDelay = RollDelay + Convert.ToUInt32(progTemp.delay[progTemp.step - 1]);

                    prog = progTemp; //选择保存缓存的

                }
                else if (progSave != null && progSave.step > 0)
                {
                    if (!TryDelayConvert(progSave))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) { MainWindowViewModel.Instance.EnabledLevel++; }
                        return;
                    }

                    progSave.isRoll = IsRoll;
                    // For the saved program, rollDelay is rewritten only when roll is on; with
                    // roll off it keeps the value it had.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        progSave.rollDelay = RollDelay + Convert.ToUInt32(progSave.delay[progSave.step - 1]);
                    }

                    prog = progSave; //选择保存最开始获取的设置
                }

                if ((prog != null) && (prog.step > 0))
                {
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = (byte)ME_MODE.CUSTOM;
                    // The key table now holds prog itself, not a copy, so the writes to custom
                    // below also change prog, and later changes to progTemp or progSave reach the
                    // stored key.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = prog;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;

                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll; //一定要的，要不不进入修改模式
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = prog.rollDelay;

                    // The packets read the key's locked, mode and colour fields from the table, so
                    // those are set above before sending; row and column go in the order
                    // SendProgData declares them.
                    SendProgData(prog, MixEnterViewModel.Instance.curKeyRowNum, MixEnterViewModel.Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET);

                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    return;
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
        /// Fills a.delay with absolute times as running sums of the row intervals, summing again
        /// from row 0 for every row. Example: intervals "0", "120", "80" give 0, 120, 200. It walks
        /// ProgList.Count rows, not a.step, so the list must match the program.
        /// </summary>
        void DelayConvert(ME_Custom a)
        {
            for (int i = 0; i < ProgList.Count; i++)
            {
                a.delay[i] = 0; //将所有延迟清空
                if (i > 0)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        a.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else //第一个
                {
                    a.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }

        /// <summary>
        /// Lets bad interval text return false instead of throwing; any rows converted before the
        /// bad one are already written into a.
        /// </summary>
        bool TryDelayConvert(ME_Custom a)
        {
            try
            {
                DelayConvert(a);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        /// <summary>
        /// Gates the recording thread: set when a take starts and reset when it stops.
        /// ListenMouseHook creates it.
        /// </summary>
        ManualResetEvent recordDetect;
        /// <summary>
        /// The single recording thread; it stays null until the first OPEN, which is how OPEN
        /// decides to start it.
        /// </summary>
        Thread keydetect;
        #endregion
    }
}

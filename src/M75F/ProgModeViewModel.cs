/*
 * Records a keyboard macro for the currently selected key, shows it as a list of steps, and sends
 * it to the connected device. Turning IsRecording on creates a keyboard Hook and wakes a
 * high-priority worker thread. The thread drains three ring buffers (hooked keys, on-screen key
 * clicks, mouse-button clicks) into curKeydown, and UI flags are changed through the dispatcher.
 * Turning recording off converts the recorded times into gaps and fills ProgList. The OPEN page
 * command must run before any of this, because it loads curProg and starts the thread. SAVE then
 * writes the chosen program into the key table and pushes it out as HID packets.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// 编程模式
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Public wrapper around the protected OnPropertyChanged, so code outside the class can
        /// raise change notifications by property name.
        /// </summary>
        public void PropertyRaised(string name) => OnPropertyChanged(name);
        #region - 静态属性 -

        /// <summary>
        /// 单例
        /// </summary>
        private static ProgModeViewModel instance;
        /// <summary>
        /// Created lazily on first read; the setter lets another instance replace the shared one.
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
            set
            {
                instance = value;
            }
        }
        #endregion
        #region - 字段 -
        /// <summary>
        /// Backing list bound to the step display; ProgKeyStepUpdate and the unload path rebuild or
        /// empty it.
        /// </summary>
        private ObservableCollection<ProgStep> _ProgList;

        //----- 宏启录 -----
        private bool _isMouseHookStop = false;
        /// <summary>
        /// 0 means roll mode is off and 1 means on; the IsRoll setter and ProgSave only test for 1.
        /// </summary>
        private byte _isRoll = 0;
        /// <summary>
        /// Starts at 1, and UnloadedCmd_Execute puts it back to 1 when a page is left with it at 0.
        /// </summary>
        private byte _isComboMode = 1;
        /// <summary>
        /// Default roll delay. IsRoll also restores 30 when roll is switched on while the delay is
        /// 0.
        /// </summary>
        private ushort _rollDelay = 30;
        private bool _isRightOpen;
        /// <summary>
        /// Kept as a string because APPLY_DELAY copies it unchanged into each ProgStep.Interval.
        /// </summary>
        private string _totalDelay = "0";
        private bool _isTipShow = false;
        private bool _progFullTipShow = false;
        private bool _isPageCloseDummy;
        /// <summary>
        /// Guarded by the IsRecording setter so its start and stop branches each run only on a real
        /// change.
        /// </summary>
        private bool _isRecording;

        //----- 命令 -----
        private RelayCommand _rightMenuOpen;
        private RelayCommand _progMouseCmd;

        //----- 编程按键 -----
        private ProgKeyboardButton[] pcb_app;
        /// <summary>
        /// Exists only while recording; ProgMouseCmd_Execute and the worker thread treat null as
        /// not recording.
        /// </summary>
        public Hook hook;

        //----- 宏程序 -----
        private ProgKey curProg;
        /// <summary>
        /// Buffer for a new recording, sized for 600 steps when recording starts; null after OPEN
        /// until a recording begins.
        /// </summary>
        private ProgKey curKeydown;
        /// <summary>
        /// Counts keyboard hook entries the worker thread has handled; nothing else in the class
        /// reads it.
        /// </summary>
        private uint cnt;
        /// <summary>
        /// Set by CLOSE so that the following stop of recording throws the take away instead of
        /// showing it; the stop path clears it again.
        /// </summary>
        private bool isProgPageClose = false;

        //----- 多线程 -----
        private Thread thread;
        /// <summary>
        /// Gate for the worker thread: Set while recording, Reset when recording stops, so the loop
        /// blocks in WaitOne between recordings.
        /// </summary>
        private ManualResetEvent mre;

        #endregion

        #region - 构造函数 -

        /// <summary>
        /// Only the list and the two commands are built here; the thread and event wait for the
        /// first OPEN.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        #endregion

        #region - 属性 -

        /// <summary>
        /// 宏程序列表
        /// </summary>
        public ObservableCollection<ProgStep> ProgList
        {
            set
            {
                _ProgList = value;
                PropertyRaised("ProgList");
            }
            get { return this._ProgList; }
        }

        /// <summary>
        /// 鼠标钩子强制结束
        /// </summary>
        public bool IsMouseHookStop
        {
            set
            {
                _isMouseHookStop = value;
            }
            get { return this._isMouseHookStop; }
        }

        /// <summary>
        /// 滚轮鼠标状态
        /// </summary>
        public byte IsRoll
        {
            // Turning roll on with a delay of 0 restores the 30 default; for example, IsRoll = 1
            // with RollDelay 0 leaves RollDelay at 30.
            set
            {
                _isRoll = value;
                if (this._isRoll == 1 && RollDelay == 0)
                {
                    this.RollDelay = 30;
                }
                PropertyRaised("IsRoll");
            }
            get { return this._isRoll; }
        }

        /// <summary>
        /// 组合模式
        /// </summary>
        public byte IsComboMode
        {
            set
            {
                _isComboMode = value;
                PropertyRaised("IsComboMode");
            }
            get { return this._isComboMode; }
        }

        /// <summary>
        /// 滚轮鼠标速度
        /// </summary>
        public ushort RollDelay
        {
            set
            {
                _rollDelay = Convert.ToUInt16(value);
                PropertyRaised("RollDelay");
            }
            get { return this._rollDelay; }
        }
        
        /// <summary>
        /// 更改时间弹出框
        /// </summary>
        public bool IsRightOpen
        {
            set
            {
                _isRightOpen = value;
                PropertyRaised("IsRightOpen");
            }
            get { return this._isRightOpen; }
        }

        /// <summary>
        /// 宏时间插入
        /// </summary>
        public string TotalDelay
        {
            set
            {
                _totalDelay = value;
                PropertyRaised("TotalDelay");
            }
            get { return this._totalDelay; }
        }

        /// <summary>
        /// 宏启录标灰模式
        /// </summary>
        public bool IsTipShow
        {
            set
            {
                _isTipShow = value;
                PropertyRaised("IsTipShow");
            }
            get { return this._isTipShow; }
        }

        /// <summary>
        /// 存储的空间溢出状态
        /// </summary>
        public bool ProgFullTipShow
        {
            set
            {
                _progFullTipShow = value;
                PropertyRaised("ProgFullTipShow");
            }
            get { return this._progFullTipShow; }
        }

        /// <summary>
        /// 录制状态
        /// </summary>
        public bool IsRecording
        {
            set
            {
                // Repeated assignments of the same value do nothing, so the stop branch only runs
                // after a start and curKeydown is non-null there.
                if (_isRecording != value)
                {
                    _isRecording = value;
                    if (_isRecording == true)
                    {
                        // A new take replaces whatever steps were shown.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        // Clears the program flags before recording, and hands the worker thread a
                        // fresh 600-step ProgKey.
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        curKeydown = new ProgKey(600);
                        // The device is told about the hook only when a connection is selected
                        // (conn_index not -1) and it has a HID device.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }
                       
                        // The hook must exist before mre.Set, because the worker thread reads
                        // this.hook as soon as it wakes.
                        hook = new Hook(HookMode.KB);
                        mre.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Resetting the event first stops the worker from starting another
                            // pass; the pass already running keeps its own local copy of the hook
                            // reference.
                            mre.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        // Tells the connected device that hooking has ended, with the same
                        // connection checks as the start branch.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }
                      
                        // When the page is closing, the take is neither shown nor flagged, and the
                        // close marker is consumed here.
                        if (isProgPageClose == false)
                        {
                            // A take is kept only if it has steps and every press has a matching
                            // release. For example, 3 downs and 2 ups fail the test, and the
                            // stored program curProg is shown instead.
                            if (curKeydown.step > 0 && curKeydown.downCnt <= curKeydown.upCnt)
                            {
                                // PARALLEL must run before the display is built, so the list and
                                // any later save see gaps rather than raw times.
                                PARALLEL();
                                ProgKeyStepUpdate(curKeydown);
                                //添加修改编程标志
                                FullKeyProgViewModel.Instance.ProgFlagInit(curKeydown);
                            }
                            else if (curProg.step > 0)
                            {
                                // Falls back to the key's stored program when the new take is
                                // empty or unbalanced.
                                ProgKeyStepUpdate(curProg);
                                //添加修改编程标志
                                FullKeyProgViewModel.Instance.ProgFlagInit(curProg);
                            }
                        }
                        else
                        {
                            // Consumes the close marker so the next recording on a reopened page
                            // is handled normally.
                            isProgPageClose = false;
                        }

                        // Whichever branch ran, the pressed-key state and the full-storage warning
                        // are cleared for the next take.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    PropertyRaised("IsRecording");
                }
            }
            get { return this._isRecording; }
        }

        #endregion

        #region -  命令 -

        /// <summary>
        /// 打开右键菜单
        /// </summary>
        public RelayCommand RightMenuOpen
        {
            set { _rightMenuOpen = value; }
            get { return this._rightMenuOpen; }
        }
        /// <summary>
        /// The delay popup opens only when a finished macro is on screen, and its input is reset to
        /// "0" each time.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }

        /// <summary>
        /// 编程模式、添加宏鼠标命令
        /// </summary>
        public RelayCommand ProgMouseCmd
        {
            set { _progMouseCmd = value; }
            get { return this._progMouseCmd; }
        }
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                // The parameter is a "state,button" string. For example, "1,2" gives state 1 and
                // button 2, and the button code goes into the row field that the worker later
                // reads back as the mouse button.
                string[] paras = parameter.ToString().Split(new char[] { ',' });
                byte state = Convert.ToByte(paras[0]);
                byte MouseButton = Convert.ToByte(paras[1]);
                // Type 1 marks the entry as a mouse step; its delay comes from the hook's own
                // timer, so it lines up with keyboard events.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = MouseButton;
                // Advances the write index around the ring of MAX_PROG_STEP slots; the worker
                // thread reads entries until its read index catches up.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        #endregion

        #region - 接口实现 -
        //页面加载时加载的命令
        public override void LoadedCmd_Execute(object parameter)
        {
            // The three-slot array is made once and refilled on each load, indexed by each
            // button's AppCol value.
            if (pcb_app == null)
            {
                pcb_app = new ProgKeyboardButton[3];
            }
            // The parameter is expected to be the Grid holding the program buttons, and foreach
            // casts every child to ProgKeyboardButton.
            Grid view = parameter as Grid;//设置为Grid容器
            foreach (ProgKeyboardButton pkb in view.Children)//将Grid容器内部的编程按钮对象映射至导航窗口模型，方便获取按钮对象
            {
                pcb_app[pkb.AppCol] = pkb;
            }
            IsTipShow = false;
            // The OPEN case of PageCmd_Execute stops recording, loads the selected key's macro and
            // starts the worker thread on first use.
            PageCmd.Execute("OPEN");//发送页面打开命令
        }

        //关闭页面时初始化命令
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stops recording through the setter. If CLOSE came first, isProgPageClose makes the
            // stop path discard the take.
            IsRecording = false;//结束录制宏

            if (FullKeyProgViewModel.Instance.curKey != null)//更改旧按钮的选择状态=>未选择
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            if (IsRightOpen == true)//关闭右键菜单
            {
                IsRightOpen = false;
            }

            if (ProgList.Count > 0)//清除所有的宏步骤
            {
                ProgList.Clear();
            }

            // Puts roll and combo mode back to their field defaults (0 and 1) so the next key
            // starts clean.
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
            if (IsComboMode == 0)
            {
                IsComboMode = 1;
            }
        }

        //页面中各种按钮执行的命令
        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is matched to a ProgModePageCmd name without regard to case.
            ProgModePageCmd result = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);//解析命令
            switch (result)//解析是哪个命令
            {
                //打开页面
                case ProgModePageCmd.OPEN:
                    // Any recording still running is stopped before curProg is replaced, so the
                    // stop path still sees the old program.
                    IsRecording = false;
                    isProgPageClose = false;
                    // curProg holds what Clone returns for the selected key's stored program;
                    // ProgSave writes curProg back into the table.
                    curProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    // null marks that nothing has been recorded yet, which ProgSave checks before
                    // choosing which program to save.
                    curKeydown = null;
                    if (curProg.step > 0)//检测按键是否具有宏功能=>有宏步骤
                    {
                        ProgKeyStepUpdate(curProg);//命令执行代码
                        IsRoll = curProg.isRoll;
                        RollDelay = curProg.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(curProg);
                        IsComboMode = curProg.isComboMode;
                    }
                    // The worker thread and its event are created once and then reused for every
                    // later page open.
                    if (thread == null)
                    {
                        InitThreadAndEvent();
                    }
                    IsEnabled = true;
                    break;

                //保存宏程序
                case ProgModePageCmd.SAVE:
                    ProgSave();
                    break;

                //关闭按钮
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    // Marks the page as closing so the stop triggered from UnloadedCmd_Execute
                    // discards the take.
                    isProgPageClose = true;
                    break;

                //应用延迟
                case ProgModePageCmd.APPLY_DELAY:
                    // The first step always gets 0 and every later step gets TotalDelay. For
                    // example, three steps with "50" become 0, 50, 50.
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "0";
                        for (int s = 1; s < ProgList.Count; s++)
                        {
                            ProgList[s].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;

                //取消延迟
                case ProgModePageCmd.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
            }
        }

        #endregion

        #region - 方法 -

        /// <summary>
        /// 键盘数据处理
        /// </summary>
        private void HookFIFO_data_deal(uint delay, int wParam, int keyCode, bool isMouseButton)
        {
            // Runs on the worker thread for each hooked key event. Only the low byte of the key
            // code is used, and codes beyond the VK_TO_INDEX table are dropped.
            if ((keyCode & 0xff) >= KeyList.VK_TO_INDEX.GetLength(0))
            {
                return;
            }

            // Maps the virtual key to a row and column in the key grid; 255 in either marks a key
            // with no grid position.
            byte row = KeyList.VK_TO_INDEX[keyCode & 0xff, 0];
            byte col = KeyList.VK_TO_INDEX[keyCode & 0xff, 1];
            if (row == 255 || col == 255)
            {
                return;
            }

            // Invoke runs the body on the UI thread and waits for it, so the pressed-key flags and
            // curKeydown are changed on one thread.
            System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
            {
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    // EnterDetected may change row and col, so it runs before the flag lookups.
                    KeyList.EnterDetected(keyCode, ref row, ref col);
                    // A down is recorded only if the key is not already held from either source.
                    // This drops auto-repeat and a press that already came in as a mouse click.
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false)
                    {
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                        {
                            curKeydown.downCnt++;
                            // At 600 steps the step is dropped and the full warning shown, but
                            // downCnt has already been counted.
                            if (curKeydown.step < 600)
                            {
                                curKeydown.interval[curKeydown.step] = delay;
                                curKeydown.type[curKeydown.step] = 0;
                                curKeydown.keyRow[curKeydown.step] = row;
                                curKeydown.keyCol[curKeydown.step] = col;
                                curKeydown.status[curKeydown.step] = 1;
                                curKeydown.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    }

                    // Records which source now holds the key, so the matching release can be told
                    // apart.
                    if (isMouseButton == true)
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                    }
                    else
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    KeyList.EnterDetected(keyCode, ref row, ref col);
                    // On release only the flag for this source is cleared. If the other source
                    // still holds the key, nothing is recorded.
                    if (isMouseButton == true)
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                        {
                            return;
                        }
                    }
                    else
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == true)
                        {
                            return;
                        }
                    }

                    // Each recorded release raises upCnt; the stop path and ProgSave compare it
                    // with downCnt to decide whether the take is balanced.
                    curKeydown.upCnt++;
                    if (curKeydown.step < 600)
                    {
                        curKeydown.interval[curKeydown.step] = delay;
                        curKeydown.type[curKeydown.step] = 0;
                        curKeydown.keyRow[curKeydown.step] = row;
                        curKeydown.keyCol[curKeydown.step] = col;
                        curKeydown.status[curKeydown.step] = 0;
                        curKeydown.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// 键盘点击按键数据处理
        /// </summary>
        private void HookClickFIFO_data_deal(uint delay, byte state, byte row, byte col)
        {
            // Handles clicks on the on-screen keys. It follows the same down/up rules as hooked
            // keys, but marks the key as held by the mouse.
            System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
            {
                if (state == 1)
                {
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false)
                    {
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                        {
                            curKeydown.downCnt++;
                            if (curKeydown.step < 600)
                            {
                                curKeydown.interval[curKeydown.step] = delay;
                                curKeydown.keyRow[curKeydown.step] = row;
                                curKeydown.keyCol[curKeydown.step] = col;
                                curKeydown.status[curKeydown.step] = 1;
                                curKeydown.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    }

                    // Set whether or not a step was recorded, so a later hooked press of the same
                    // key is not recorded twice.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    // Clearing the mouse flag first means a key still held on the keyboard blocks
                    // the release step.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                    {
                        return;
                    }
                    curKeydown.upCnt++;
                    if (curKeydown.step < 600)
                    {
                        curKeydown.interval[curKeydown.step] = delay;
                        curKeydown.keyRow[curKeydown.step] = row;
                        curKeydown.keyCol[curKeydown.step] = col;
                        curKeydown.status[curKeydown.step] = 0;
                        curKeydown.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// 键盘点击鼠标位置按键数据处理
        /// </summary>
        private void HookClickMouseFIFO_data_deal(uint delay, int state, int MouseButton)
        {
            // Runs on the worker thread and writes the step straight into curKeydown; only the
            // button highlight goes through the dispatcher.
            if (curKeydown.step < 600)
            {
                curKeydown.interval[curKeydown.step] = delay;
                curKeydown.type[curKeydown.step] = 1;
                curKeydown.mouseButton[curKeydown.step] = (byte)MouseButton;
                curKeydown.status[curKeydown.step] = (byte)state;
                curKeydown.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
            {
                if ((byte)state == 1)
                {
                    // The button code shifted right by one picks one of the three pcb_app slots.
                    // For example, codes 2 and 3 both map to slot 1.
                    pcb_app[(byte)MouseButton >> 1].IsMouseDown = true;
                }
                else
                {
                    pcb_app[(byte)MouseButton >> 1].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// 宏步骤的显示更新
        /// </summary>
        private void ProgKeyStepUpdate(ProgKey keyprog)
        {
            // Rebuilds the display with one ProgStep per index from 0 to step-1; callers check
            // step > 0 first because an empty program throws.
            if (keyprog.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < keyprog.step; i++)
                {
                    ProgList.Add(new ProgStep(keyprog, i));
                }
            }
            else
            {
                throw new Exception("宏录制步骤为空，无法处理");
            }
        }

        /// <summary>
        /// 编程数据并行化
        /// </summary>
        private void PARALLEL()
        {
            // Rewrites curKeydown.interval in place. The recording stop path calls it just before
            // showing the steps.
            if (curKeydown.step > 0)
            {
                // Turns timestamps into gaps between steps. The loop runs from the end so each
                // subtraction still reads the unchanged previous value. Index 0 keeps its
                // recorded value. For example, 0, 100, 250, 400 becomes 0, 100, 150, 150.
                for (int i = curKeydown.step - 1; i > 0; i--)
                {
                    curKeydown.interval[i] = curKeydown.interval[i] - curKeydown.interval[i - 1];
                }
            }
            return;
        }

        /// <summary>
        /// 发送宏结构体数据
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            //------------------------------------------- 发送单个键程序 -------------------------------------------
            ////----- 发送长度 -----
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;//长度
            // Header packet for one key: byte 0 is 8, byte 1 is 3, byte 2 is 1, bytes 4-5 the
            // total steps over all keys, byte 6 the row, byte 7 the column and byte 8 the lock
            // flag. Multi-byte values go low byte first.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // UpdateAllStep gives the step total over every key, which is why ProgSave assigns the
            // new program to the table before sending.
            ushort TotalStep = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)TotalStep;//设置所有宏步骤
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(TotalStep >> 8);//设置所有宏步骤

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;//命令字 单个程序编写

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // The locked value goes into the high nibble with bit 0 set. For example, locked 1
            // gives 0x11 and locked 0 gives 0x01.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4 | 0x01);
            // Bytes 9-14 hold the step count, roll flag, combo mode and roll delay, and are
            // written only when the program has steps. For example, 300 steps gives 0x2C, 0x01.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)(prog_key.step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)((prog_key.step) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)((prog_key.rollDelay) >> 8);
            }
            // The slot at writeAddr is filled completely before WaitSendBufRoom runs and writeAddr
            // moves on around the 512-slot ring.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            //------------------------------------------- 发送新程序 -------------------------------------------
            int num;
            int size;
            // Any integer modulo 1 is 0, so this branch runs: num equals the step count and size
            // is 1, which gives one packet per step.
            if (prog_key.step % 1 == 0)
            {
                num = prog_key.step / 1;
                size = 1;
            }
            else
            {
                num = (prog_key.step / 1) + 1;
                size = prog_key.step % 1;
            }


            // One data packet per step. Byte 1 is 4, byte 2 the command, bytes 3-4 the packet
            // count, bytes 5-6 this packet's index, byte 7 the steps in it, bytes 8-9 column then
            // row, and bytes 10-11 the total step count.
            for (int j = 0; j < num; j++)
            {
                //----- 发送长度 -----
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;//长度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd; //命令字序列下标号
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(num);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((num) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)j;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)((j) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)size;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)((prog_key.step) >> 8);

                // Every packet except the last carries one step and the last carries size; with
                // size 1, every packet carries one.
                int length;
                if (j != num - 1)
                {
                    length = 1;
                }
                else
                {
                    length = size;
                }
                for (int k = 0; k < length; k++)
                {
                    int cnt = j + k;
                    // Each step takes an 8-byte slot starting at byte 12. With length 1, k is 0,
                    // so a step fills bytes 12 to 19 and cnt equals j.
                    int space = k * 8;

                    // Only the low two bytes of the interval are sent. For example, 1000 goes out
                    // as 0xE8, 0x03.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + space] = (byte)(prog_key.interval[cnt]);//delay延时前
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + space] = (byte)((prog_key.interval[cnt]) >> 8);//延时后

                    // Byte 16 holds the step type. Key steps put column and row in bytes 17 and
                    // 18, mouse steps put the button in byte 17, and byte 19 is 1 for press or 0
                    // for release.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + space] = prog_key.type[cnt];//按键类型发送下标
                    if (prog_key.type[cnt] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + space] = prog_key.keyCol[cnt]; //按键值地址
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + space] = prog_key.keyRow[cnt];//按键值地址
                    }
                    else if (prog_key.type[cnt] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + space] = prog_key.mouseButton[cnt]; //按键值地址
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + space] = prog_key.status[cnt];//按键的状态 按下或是抬起
                }
                // Each packet is committed the same way as the header: wait for room, then advance
                // the ring index modulo 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 保存宏程序
        /// </summary>
        private void ProgSave()
        {
            // Saving needs a selected connection and does nothing otherwise. EnabledLevel is
            // lowered first, and raised again here only when the save fails.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel mwvm = MainWindowViewModel.Instance;
                mwvm.EnabledLevel--;
                ProgKey prog = null;
                // A balanced new recording is preferred over the stored program, using the same
                // test as the recording stop path.
                if (curKeydown != null && curKeydown.step > 0 && curKeydown.downCnt <= curKeydown.upCnt)
                {
                    curKeydown.isRoll = IsRoll;
                    curKeydown.isComboMode = IsComboMode;
                    // A new recording always gets a roll delay of at least 1, even when roll is
                    // off.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    curKeydown.rollDelay = RollDelay;
                    prog = curKeydown;
                }
                else if (curProg != null && curProg.step > 0)
                {
                    curProg.isRoll = IsRoll;
                    curProg.isComboMode = IsComboMode;
                    // For the stored program the roll delay is only updated when roll is on, so
                    // turning roll off keeps its old delay.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        curProg.rollDelay = RollDelay;
                    }
                    prog = curProg;
                }

                bool fail = false;
                // The mode and program are saved aside before the swap, so they can be restored if
                // the total is too high.
                if (prog != null && prog.step > 0)
                {
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog;

                    // The 600-step limit applies to all keys together. If the new program pushes
                    // the total past it, the key gets its previous mode and macro back and nothing
                    // is sent.
                    if (FullKeyProgViewModel.Instance.UpdateAllStep() > 600)
                    {
                        fail = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        System.Windows.MessageBox.Show("所选按键的宏功能无法执行，请重新录制", "提示");
                    }
                    else
                    {
                        //防止按键修改宏程序却依然残留程序表
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        // After the mode and media settings are cleared, the program goes out as a
                        // single-key set and the key view is reloaded from the table.
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                        SendProgData(prog, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    // An empty or missing program counts as a failure, which only undoes the
                    // EnabledLevel change.
                    fail = true;
                }

                // Raises EnabledLevel back only when it is below zero, so a failed save never
                // pushes it above zero.
                if (fail && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel mwvm1 = MainWindowViewModel.Instance;
                    mwvm1.EnabledLevel++;
                }
            }
        }
        #endregion
     
        #region - 多线程 -

        /// <summary>
        /// Starts the event closed, so the new thread blocks at once until a recording calls Set.
        /// </summary>
        private void InitThreadAndEvent()
        {
            mre = new ManualResetEvent(false);
            thread = new Thread(ThreadWork);
            // Runs at the highest priority so the hook buffers are drained quickly while
            // recording.
            thread.Priority = ThreadPriority.Highest;
            thread.Start();
        }

        private void ThreadWork()
        {
            while (true)
            {
                // Blocks here whenever no recording is running; mre.Reset in the stop path parks
                // the loop after its current pass.
                mre.WaitOne();
                // Reads the field once into a local, so the UI thread setting this.hook to null
                // mid-pass does not affect this pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Each pass takes at most one entry from each of the three rings in turn, so
                    // no source waits for another to empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Keyboard entries pass their delay, wParam and hwnd values on as the key
                        // code handled by HookFIFO_data_deal.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            cnt++;
                            HookFIFO_data_deal(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // The read index moves only after the entry is handled, wrapping at
                        // MAX_PROG_STEP the same way the writer does.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // On-screen key clicks carry a row and column already, so they skip the
                    // virtual-key lookup.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        HookClickFIFO_data_deal(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Mouse entries store the button code in row, as written by
                    // ProgMouseCmd_Execute.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        HookClickMouseFIFO_data_deal(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // When all three rings are empty the thread sleeps 1 ms instead of spinning.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr)
                        {
                            if (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                            {
                                Thread.Sleep(1);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}

/*
 * Records a keyboard and mouse macro for the selected combo key, shows it as an editable step
 * list, and queues it for the connected device. Starting a recording creates a Hook and signals
 * evtHook. That wakes the background ProgRecoder thread, which drains at most one entry per pass
 * from each of the hook's three ring FIFOs into curProgKey through AddMouseStep, AddKeyboardStep
 * and AddMouseClickStep. Stopping clears the hook, turns each step's delay into its gap from the
 * previous step, and fills ProgList. Save writes the chosen program into
 * NavigationViewModel.cbkProg at ComboKeyProgViewModel.new_cbk_index, undoes that if the total
 * step count passes 600, and otherwise packs it into the device send buffer.
 */
using System;
using System.Threading;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows.Controls;
using Helpers;
using RenraDex.UserControl;

using System.Windows.Input;

namespace RenraDex.Keyboard.M64F
{
    public class CBKProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Steps carried by each step packet in SendProgData. With 1, prog_key.step % 1 is always
        /// 0, so a program of 7 steps goes out as 7 packets and step_remain is 1.
        /// </summary>
        private const int PROG_STEP_PER_PKT = 1;
        /// <summary>
        /// Number of trigger key codes sent from trig_key. The two header packets in SendProgData
        /// have three 4-byte slots each, so the second packet fills only the slots for keys 3 and
        /// 4.
        /// </summary>
        private const int MAX_COMBO_KEY_NUM = 5;

        /// <summary>
        /// Backing field for Instance; null until the first get creates the shared view model.
        /// </summary>
        private static CBKProgViewModel _instance;
        /// <summary>
        /// Created lazily on first read, without locking; the public setter lets another instance
        /// replace the shared one.
        /// </summary>
        public static CBKProgViewModel Instance
	    {
		    get 
		    { 
			    if(_instance == null)
                {
                    _instance = new CBKProgViewModel();                    
                }
                return _instance;
            }
		    set { _instance = value; }
	    }

        /// <summary>
        /// The three on-screen buttons from the loaded Grid, indexed by their AppCol;
        /// AddMouseClickStep lights entry pos &gt;&gt; 1.
        /// </summary>
        private ProgKeyboardButton[] mask_kb_btn;
        /// <summary>
        /// Non-null only while recording. ProgMouseCmd_Execute writes into its clickMouseFIFO, and
        /// ProgRecoder drains all three of its FIFOs.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Copy of the program already stored for the key, taken on OPEN. It is used for display
        /// and for Save when no complete new take exists.
        /// </summary>
        private ProgKey hisProgKey;
        /// <summary>
        /// The take being recorded. It is null after OPEN until recording starts, so Save and
        /// Update_Key_Trig fall back to hisProgKey until then.
        /// </summary>
        private ProgKey curProgKey;
        /// <summary>
        /// Started once by CreateProgRecThread and never finishes, because ProgRecoder loops
        /// forever.
        /// </summary>
        private Thread recThread;
        /// <summary>
        /// Manual-reset gate for ProgRecoder. It stays set while recording, so the thread keeps
        /// looping, and is reset on stop, so the thread blocks in WaitOne.
        /// </summary>
        private ManualResetEvent evtHook;
        /// <summary>
        /// Set by PageCmd CLOSE. The next stop of recording then skips the list refresh and clears
        /// the flag again.
        /// </summary>
        private bool cancelSave;

        public CBKProgViewModel()
        {
            // Only the list and the commands are built here. evtHook and the recorder thread come
            // from the first OPEN, which must run before IsRecording is set to true.
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        public ObservableCollection<ProgStep> ProgList
        {
            get { return _ProgList; }
            set
            {
                _ProgList = value;
				RaisePropertyChanged("ProgList");
            }
        }

        private ObservableCollection<ProgStep> _ProgList;
        private bool _IsMouseHookStop;
        /// <summary>
        /// Unlike the other properties, setting this raises no PropertyChanged, so bound controls
        /// are not told of changes.
        /// </summary>
        public bool IsMouseHookStop
        {
            get { return _IsMouseHookStop; }
            set
            {
                _IsMouseHookStop = value;
            }
        }
        /// <summary>
        /// Roll flag, 0 or 1. Save copies it into ProgKey.isRoll, and SendProgData sends it as one
        /// byte.
        /// </summary>
        private byte _IsRoll;
        public byte IsRoll
        {
            get { return _IsRoll; }
            set
            {
                // The value is stored before the check so the check sees it. For example, IsRoll =
                // 1 with RollDelay 0 sets RollDelay to 30 before the IsRoll change is raised.
                _IsRoll = value;

                //点击有时间，填默认值30ms
                if (_IsRoll == 1 && RollDelay == 0)
                    RollDelay = 30;          
        
                RaisePropertyChanged("IsRoll");
            }
        }
        /// <summary>
        /// Starts at 1, and UnloadedCmd_Execute sets it back to 1 when it is 0. Save copies it into
        /// ProgKey.isComboMode.
        /// </summary>
        private byte _IsComboMode = 1;
        public byte IsComboMode
        {
            get { return _IsComboMode; }
            set
            {
                _IsComboMode = value;
                RaisePropertyChanged("IsComboMode");
            }
        }
        /// <summary>
        /// Starts at 30. Save raises anything below 1 to 1 before storing it, and SendProgData
        /// sends it as two bytes, low byte first.
        /// </summary>
        private ushort _RollDelay = 30;
        public ushort RollDelay
        {
            get { return _RollDelay; }
            set
            {
                _RollDelay = Convert.ToUInt16(value);
                RaisePropertyChanged("RollDelay");
            }
        }
        private bool _IsRightOpen;
        public bool IsRightOpen
        {
            get { return _IsRightOpen; }
            set
            {
                _IsRightOpen = value;
                RaisePropertyChanged("IsRightOpen");
            }
        }
        /// <summary>
        /// Text for a common interval. APPLY_DELAY copies it into every row but the first, and
        /// opening the right menu clears it.
        /// </summary>
        private string _TotalDelay = "";
        public string TotalDelay
        {
            get { return _TotalDelay; }
            set { _TotalDelay = value; RaisePropertyChanged("TotalDelay"); }
        }
        private bool _IsTipShow;
        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set
            {
                _IsTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }
        /// <summary>
        /// Shown when a step arrives after curProgKey already holds 600 steps; hidden again when
        /// recording stops.
        /// </summary>
        private bool _ProgFullTipShow;
        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set { _ProgFullTipShow = value; RaisePropertyChanged("ProgFullTipShow"); }
        }

        private bool _IsRecording;
        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                // Acts only on a real change, so setting the same value twice neither restarts nor
                // stops a recording.
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording)
                    {
                        // Starting discards the rows shown so far; the stored macro stays in
                        // hisProgKey until Save.
                        if (ProgList.Count > 0)
                            ProgList.Clear();
                        // Each take gets a new ProgKey, so steps from an earlier take are not
                        // carried over.
                        curProgKey = new ProgKey(600);                        
                        // The device is told only when a connection is selected and it has a
                        // hidDev. The stop branch sends HOOK_ED_CMD under the same test.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        // Assigned before evtHook is set, so the recorder thread finds the hook on
                        // its first pass after waking.
                        hook = new Hook(HookMode.KB);

                        //激活开始键盘鼠标记录线程
                        evtHook.Set();
                    }
                    else//停止当前录制
                    {
                        // The gate is reset before the hook is cleared and dropped. ProgRecoder
                        // works on its own copy of the reference, so a pass already running does
                        // not see the null.
                        if (hook != null)
                        {
                            //停止开始键盘鼠标记录线程
                            evtHook.Reset();
                            hook.HookClear();
                            hook = null;
                        }if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

                        //正常关闭宏页面的结束流程
                        if (!cancelSave)
                        {
                            // A take is used only if it has steps and every press was released.
                            // For example, 3 downs and 3 ups passes, while 3 downs and 2 ups falls
                            // through to the history because a key was still held.
                            if (curProgKey.step > 0 && curProgKey.downCnt <= curProgKey.upCnt)//指定宏时间
                            {
                                //process process interval time
                                progTimeProcess();

                                //use current record for program key display                                
                                UpdateProgList(curProgKey);
                            }
                            else if (hisProgKey.step > 0)//历史宏时间
                            {
                                //use his record for program key display                                
                                UpdateProgList(hisProgKey);
                            }
                        }
                        //正常不保存或者保存不成功的清空逻辑
                        else
                        {
                            // A cancelled session leaves the list as it was and uses the flag up,
                            // so the next stop refreshes normally.
                            cancelSave = false;
                        }
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        // Runs after both branches, so the full-program tip never outlives a
                        // recording.
                        ProgFullTipShow = false;
                        
                    }
                    // Raised only after the hook, device command and list work for the new state
                    // are done.
                    RaisePropertyChanged("IsRecording");
                }
            }
        }

        #region ProgRightOpen RelayCommand
        private RelayCommand _RightMenuOpen;

        /// <summary>
        /// Gets the RightMenuOpen command.
        /// </summary>
        public RelayCommand RightMenuOpen
        {
            get
            {
                return _RightMenuOpen;
            }

            set { _RightMenuOpen = value; }
        }

        /// <summary>
        /// Method to invoke when the right slider menu open command is executed.
        /// </summary>
        /// <param name="parameter">The data used by the command.</param>
        public void RightMenuOpen_Execute(object parameter)
        {
            //右滑出菜单
            if (!IsRecording && ProgList.Count > 0)
            {                
                // The slide-out menu opens only when not recording and at least one step exists,
                // and it starts with an empty delay field.
                TotalDelay = "";
                IsRightOpen = true;
			}
        }
        #endregion ProgRightOpen RelayCommand

        #region ProgKey RelayCommand
        private RelayCommand _ProgMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get
            {
                return _ProgMouseCmd;
            }

            set { _ProgMouseCmd = value; }
        }

        /// <summary>
        /// Method to invoke when the ProgMouseCmd command is executed.
        /// </summary>
        /// <param name="parameter">The data used by the command.</param>
        public void ProgMouseCmd_Execute(object parameter)
        {
            //模拟输入接收
            if (hook != null)
            {
                // parameter is text of the form state,row. "1,2" gives state 1 (PRESS) and row 2,
                // which AddMouseClickStep later stores as mouseButton 2 and shows on
                // mask_kb_btn[1].
                string[] arr = parameter.ToString().Split(',');
                byte state = Convert.ToByte(arr[0]);
                byte row = Convert.ToByte(arr[1]);
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = (byte)(HookType.CLICK_MOUSE);
                // The delay is read from the hook's progTim at the moment of the click.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                // Ring index: one past the last slot wraps to 0, so slots are reused in turn up to
                // MAX_PROG_STEP.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        #endregion ProgKey RelayCommand

        #region ProgMode Helper Functions

        /// <summary>
        /// Expects a Grid whose children are all ProgKeyboardButton with AppCol from 0 to 2. Each
        /// child is stored at its AppCol, and then the page is opened.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            //初始化遮罩的按键控件
            if (mask_kb_btn == null)
                mask_kb_btn = new ProgKeyboardButton[3];
            foreach (ProgKeyboardButton child in (parameter as Grid).Children)
            {
                mask_kb_btn[child.AppCol] = child;
            }
            IsTipShow = false;
            // OPEN runs on every load, so the list and history are re-read from the stored key
            // each time the page appears.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Leaving the page stops any recording first. It then puts the menu, list, roll and
            // combo settings back to their start values.
            IsRecording = false;
            //宏编辑关闭时收起操作右箭头
            if (IsRightOpen)
                IsRightOpen = false;
            if (ProgList.Count > 0)
                ProgList.Clear();
            //0:宏设置里面的连发功能置为0:不连发
            if (IsRoll == 1)
                IsRoll = 0;
            //0:宏设置里面的连发处理方式为: 1:支持组合键
            if (IsComboMode == 0)
                IsComboMode = 1;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsed ignoring case, so "open" and "OPEN" both match. A string that names no
            // ProgModePageCmd makes Enum.Parse throw.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    // Ends any take still running, then clears cancelSave so that later stops keep
                    // their normal list refresh.
                    IsRecording = false;
                    cancelSave = false;
                    //当打开宏编辑页面时，进行数据初始化，不然如果之前将撤销保存，导致切换到该页面时间显示有问题
                    if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG &&
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                        hisProgKey = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                    else
                        hisProgKey = new ProgKey();
                    // Marks that no new take exists, so Save and Update_Key_Trig use hisProgKey
                    // until a recording starts.
                    curProgKey = null;
                    //当历史宏将时间存在时需读出宏属性
                    if (hisProgKey != null && hisProgKey.step > 0)
                    {                        
                        //如果是宏模式
                        UpdateProgList(hisProgKey);
                        // Roll and combo settings follow the stored macro only when it has steps;
                        // otherwise the current values stay.
                        IsRoll = hisProgKey.isRoll;
                        RollDelay = hisProgKey.rollDelay;
                        IsComboMode = hisProgKey.isComboMode;
                    }
                    //如果接受录制宏的线程已经消失，则重新创建一个线程
                    if (recThread == null)
                        CreateProgRecThread();
                    // recThread exists from here on. It is made on the first OPEN and then reused,
                    // since ProgRecoder never returns.
                    IsEnabled = true;
                    const int CBK_CNT_ZERO = 0;
                    // A key with no stored steps starts recording at once.
                    if (ProgList.Count == CBK_CNT_ZERO)
                        IsRecording = true;
                    break;
                case ProgModePageCmd.SAVE:
                    // Save does nothing when no device connection is selected.
                    Save();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;                    
                    cancelSave = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step keeps an interval of 0.0, and every later row gets the
                        // same TotalDelay text. With a single row, only the 0.0 is written.
                        ProgList[0].Interval = "0.0";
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
            }  
        }

        //定义宏和鼠标事件
        private void AddMouseStep(uint delay, int wParam, int vkCode, bool ispress)
        {
            // Handles key messages from hookFIFO; ispress tells whether the IsMouseDown or the
            // IsKeyDown flag belongs to this source. Only the low byte of vkCode indexes
            // VK_TO_INDEX, so 0x141 looks up entry 0x41, and codes past the table are dropped.
            if ((vkCode & 0x0ff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = KeyList.VK_TO_INDEX[vkCode & 0x0ff, 0];
                byte col = KeyList.VK_TO_INDEX[vkCode & 0x0ff, 1];
                // 0xff in either cell marks a key with no position on the grid; such keys record
                // nothing.
                if (row != 0xff && col != 0xff)
                {
                    // Invoke waits for the UI thread. The recorder thread therefore records one
                    // message at a time in FIFO order and touches the key flags only on the UI
                    // thread.
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        if ((wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN))
                        {
                            // A press is recorded only if the key is not already down from either
                            // source. This drops key auto-repeat and a second press of a key that
                            // is already held.
                            // May change row and col before they are checked and stored, so the
                            // step records the adjusted position.
                            KeyList.EnterDetected(vkCode, ref row, ref col);
                            if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                            {
                                //根据时间间隔和帧序号，保存下当前帧信息，用于后续UI编辑和发送
                                curProgKey.downCnt++;
                                // downCnt rises even when the 600-step limit stops the step being
                                // stored, so the stop test still sees every press.
                                if (curProgKey.step < 600)
                                {
                                    curProgKey.interval[curProgKey.step] = delay;
                                    curProgKey.type[curProgKey.step] = (byte)HookType.CLICK_KEYBOARD;
                                    curProgKey.keyRow[curProgKey.step] = row;
                                    curProgKey.keyCol[curProgKey.step] = col;
                                    curProgKey.status[curProgKey.step] = (byte)Status.PRESS;
                                    curProgKey.step++;
                                }
                                else
                                    ProgFullTipShow = true;
                            }

                            // The flag of the pressing source is set even on a repeat, so the key
                            // stays marked as held until that source releases it.
                            if (ispress)
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            else
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }
                        else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                        {
                            // Mapped the same way as the press, so the release lands on the same
                            // row and column.
                            KeyList.EnterDetected(vkCode, ref row, ref col);

                            // Each source clears only its own flag, and no release is recorded
                            // while the other still holds the key. A key held on the keyboard and
                            // also clicked on screen gives one PRESS, and one RELEASE only when
                            // both let go.
                            if (ispress)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                                {
                                    return;
                                }
                            }

                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == true)
                                {
                                    return;
                                }
                            }

                            //根据时间间隔和帧序号，保存下当前帧信息，用于后续UI编辑和发送                    
                            curProgKey.upCnt++;
                            // As with presses, upCnt is counted even when the step cannot be
                            // stored.
                            if (curProgKey.step < 600)
                            {
                                curProgKey.interval[curProgKey.step] = delay;
                                curProgKey.type[curProgKey.step] = (byte)HookType.CLICK_KEYBOARD;
                                curProgKey.keyRow[curProgKey.step] = row;
                                curProgKey.keyCol[curProgKey.step] = col;
                                curProgKey.status[curProgKey.step] = (byte)Status.RELEASE;
                                curProgKey.step++;
                            }
                            else
                                ProgFullTipShow = true;
                        }
                    });
                }
            }
        }

        //定义录制事件
        private void AddKeyboardStep(uint delay, byte state, byte row, byte col)
        {
            // Records clicks from clickKeyboardFIFO on the UI thread using the IsMouseDown flag. A
            // key already held by either source adds no press.
            Application.Current.Dispatcher.Invoke((Action)delegate
            {
                if (state == (byte)Status.PRESS)//按下
                {
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                    {
                        //根据时间间隔和帧序号，保存下当前帧信息，用于后续UI编辑和发送
                        curProgKey.downCnt++;
                        if (curProgKey.step < 600)
                        {
                            curProgKey.interval[curProgKey.step] = delay;
                            curProgKey.keyRow[curProgKey.step] = row;
                            curProgKey.keyCol[curProgKey.step] = col;
                            curProgKey.status[curProgKey.step] = (byte)Status.PRESS;
                            curProgKey.step++;
                        }
                        else
                            ProgFullTipShow = true;
                    }
                    // Set on every press, so a second click while the key is held is not recorded
                    // twice.
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else//弹起
                {
                    // The release clears the click flag first. If the keyboard still holds the
                    // key, no RELEASE is recorded.
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                    {
                        return;
                    }

                    //根据时间间隔和帧序号，保存下当前帧信息，用于后续UI编辑和发送                   
                    curProgKey.upCnt++;
                    if (curProgKey.step < 600)
                    {
                        curProgKey.interval[curProgKey.step] = delay;
                        curProgKey.keyRow[curProgKey.step] = row;
                        curProgKey.keyCol[curProgKey.step] = col;
                        curProgKey.status[curProgKey.step] = (byte)Status.RELEASE;
                        curProgKey.step++;
                    }
                    else
                        ProgFullTipShow = true;
                }
            });
        }

        /// <summary>
        /// Rebuilds ProgList with one ProgStep per recorded step, from index 0 to step - 1.
        /// </summary>
        private void UpdateProgList(ProgKey prog)
        {
            //删除覆盖的宏
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                    ProgList.Clear();
                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
            {
                // An empty program throws here; every caller in this class checks step > 0 first.
                throw new Exception("检测到的动作为0！");
            }
        }

        /// <summary>
        /// Replaces each step's delay, except the first, with its difference from the step before
        /// it. Working from the last step down keeps each subtraction on an untouched earlier
        /// value: 0, 120, 250 becomes 0, 120, 130.
        /// </summary>
        private void progTimeProcess()
        {
            //process process interval time
            for (int i = curProgKey.step - 1; i > 0; i--)
            {
                curProgKey.interval[i] = curProgKey.interval[i] - curProgKey.interval[i - 1];
            }
        }

        //将录制到的宏键盘编辑数据发送给设备(较慢的发送)
        public void SendProgData( ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {            
            // Packs the key's trigger codes, settings and steps into the connection's sendBuf as 2
            // header packets, 1 settings packet and the step packets. cnt is the total from
            // UpdateCntStep, the value Save compares with 600, and it is sent low byte first.
            ushort cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();
            byte step_remain;
            int step_packet;
            // Splits the steps into full packets plus a shorter last one. With 4 per packet, 10
            // steps would give 3 packets and step_remain 2; with the present 1, step_packet equals
            // step.
            if (prog_key.step % PROG_STEP_PER_PKT == 0)
            {
                step_packet = prog_key.step / PROG_STEP_PER_PKT;
                step_remain = PROG_STEP_PER_PKT;
            }
            else
            {
                step_packet = prog_key.step / PROG_STEP_PER_PKT + 1;
                step_remain = (byte)(prog_key.step % PROG_STEP_PER_PKT);
            }
            // Two header packets, marked 1 and 2 in byte 2, each holding cnt in bytes 3 and 4 and
            // the key index in byte 6.
            for (int n = 0; n < 2; n++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (0x08);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (0x0d);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = ((byte)cnt);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = ((byte)(cnt >> 8));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = ((byte)(n + 1));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (index);
                // Packet n carries trigger keys n*3 to n*3+2, stopping below MAX_COMBO_KEY_NUM.
                // Each code takes 4 bytes from byte 8, low byte first.
                for (int i = n * 3; i < (n * 3 + 3); i++)
                {
                    if (i < MAX_COMBO_KEY_NUM)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (i - n * 3) * 4] = ((byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[i]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (i - n * 3) * 4] = ((byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 8));
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (i - n * 3) * 4] = ((byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 16));
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (i - n * 3) * 4] = ((byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 24));
                    }
                }
                // Each slot is filled before WaitSendBufRoom is called, and writeAddr moves on
                // only after it returns. The index then wraps at 512, so slot 511 is followed by
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // Settings packet, marked 3 in byte 2. It holds key_cnt, the key's is_actived and
            // mode, and, for a program with steps, its step count, roll flag, combo mode and roll
            // delay.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (0x08);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (0x0d);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = ((byte)cnt);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = ((byte)(cnt >> 8));
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (NavigationViewModel.Instance.cbkProg.key_cnt);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (3);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (index);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            //只有宏模式时，发送宏数据
            if (prog_key.step > 0)
            {
                // Step count and roll delay go out low byte first; for example, 300 steps are sent
                // as 0x2C then 0x01.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(prog_key.rollDelay);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // Step packets, marked 0x0e in byte 1. Bytes 3 and 4 hold the packet total and bytes 5
            // and 6 the packet number i, so the first packet is number 0.
            for (int i = 0; i < step_packet; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (0x08);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (0x0e);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = ((byte)(int)cbk_cmd);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(step_packet);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = ((byte)(step_packet >> 8));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = ((byte)i);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = ((byte)(i >> 8));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (step_remain);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                // Every packet but the last is full; the last carries step_remain steps.
                int num;
                //前面的包为满包，最后一包按剩余步数计算
                if (i != step_packet - 1)
                    num = PROG_STEP_PER_PKT;
                else
                    num = step_remain;

                //计算数据
                for (int j = 0; j < num; j++)
                {
                    // Step j of packet i is step i * PROG_STEP_PER_PKT + j. Each step takes 8
                    // bytes from byte 12: interval in 12 and 13, type in 16, key column and row or
                    // the mouse button from 17, and status in 19.
                    int step_num = i * PROG_STEP_PER_PKT + j;
                    int offset = j * 8;
                    // Only the low 16 bits of the interval are sent, so 70000 would go out as
                    // 4464.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = ((byte)(prog_key.interval[step_num]));
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = ((byte)(prog_key.interval[step_num] >> 8));
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + offset] = (prog_key.type[step_num]);
                    // Keyboard steps send column then row; mouse steps send only the button byte.
                    if (prog_key.type[step_num] == ((byte)HookType.CLICK_KEYBOARD))
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = (prog_key.keyCol[step_num]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = (prog_key.keyRow[step_num]);
                    }
                    else if (prog_key.type[step_num] == ((byte)HookType.CLICK_MOUSE))
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = (prog_key.mouseButton[step_num]);
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = (prog_key.status[step_num]);
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Copies the trigger codes and mode from CBKTrigViewModel.cur_cbk into the stored key and
        /// marks it active. Save calls this after setting the mode to PROG, so the stored mode ends
        /// up as cur_cbk.mode.
        /// </summary>
        private void Update_Key_Trig()
        {
            //根据按键触发发变化，更新编辑框数据
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])(CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone());
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;

            // Only a recording with steps and every press released replaces the stored macro.
            // Otherwise the program set by Save is kept.
            if (curProgKey != null && curProgKey.step > 0 && curProgKey.downCnt <= curProgKey.upCnt)
            {
                // A clone, so later changes to curProgKey do not reach the stored key.
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = curProgKey.Clone();
            }
        }

        /// <summary>
        /// Picks the new take if it is complete, or else the stored history, and writes it into the
        /// key. It then either rolls back on overflow or sends the program.
        /// </summary>
        private void Save()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lowered for the whole save. It is raised again only when nothing was saved and
                // it is below 0, so a successful save leaves it lowered.
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey progKey = null;
                //以最新的为准刷新，以前为准则用 if (curProgKey != null)
                bool Del_ProgKey_Flag = false;

                // The new take wins when it has steps and all presses were released. It always
                // gets the current roll settings and a roll delay of at least 1, so 0 becomes 1.
                if (curProgKey != null && curProgKey.step > 0 && curProgKey.downCnt <= curProgKey.upCnt)
                {
                    curProgKey.isRoll = IsRoll;
                    curProgKey.isComboMode = IsComboMode;
                    if (RollDelay < 1)
                        RollDelay = 1;
                    curProgKey.rollDelay= RollDelay;

                    progKey = curProgKey;
                }
                else if (hisProgKey != null && hisProgKey.step > 0)
                {
                    hisProgKey.isRoll = IsRoll;
                    hisProgKey.isComboMode = IsComboMode;
                    // For the stored history, the roll delay is replaced only when roll is on, so
                    // with roll off the old delay is kept.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                            RollDelay = 1;
                        hisProgKey.rollDelay = RollDelay;
                    }

                    progKey = hisProgKey;
                }
                // When neither source holds steps, nothing is written or sent and the save counts
                // as dropped.
                if (progKey != null && progKey.step > 0)
                {
                    // The old mode and program are kept so that an oversized save can be undone.
                    KEY_MODE oldMode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = progKey;

                    // If the total steps across all combo keys exceed 600, the key gets its previous
                    // mode and macro back instead of being saved and the user is told.
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 600)
                    {
                        Del_ProgKey_Flag = true;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = oldMode;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = oldProg;
                        // Recounted after the rollback so the total matches the restored key.
                        ComboKeyProgViewModel.Instance.UpdateCntStep();
                        System.Windows.MessageBox.Show("当前组合按键的文件太大，导致编码器的缓冲区溢出保存失败!", "提示");
                    }
                    else
                    {
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        // Must run before SendProgData, which reads trig_key, is_actived and mode
                        // from the stored key.
                        Update_Key_Trig();//刷新
                        SendProgData(progKey, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                        ComboKeyProgViewModel.Instance.UpdateCBKList();												
                    }
                }
                else 
                    Del_ProgKey_Flag = true;

                if (Del_ProgKey_Flag == true && MainWindowViewModel.Instance.EnabledLevel < 0)
                    MainWindowViewModel.Instance.EnabledLevel++;
            }
        }

        /// <summary>
        /// Creates the gate closed, so the new thread blocks until a recording sets it, then starts
        /// ProgRecoder at the highest priority.
        /// </summary>
        private void CreateProgRecThread()
        {
            evtHook = new ManualResetEvent(false);
            //开始键盘鼠标记录线程
            recThread = new Thread(ProgRecoder);
            recThread.Priority = ThreadPriority.Highest;
            recThread.Start();
        }

        /// <summary>
        /// Runs forever on recThread. Each pass waits for the gate, then takes at most one entry
        /// from each of the three FIFOs; a FIFO is empty when readAddr equals writeAddr.
        /// </summary>
        private void ProgRecoder()
        {
            while (true)
            {
                //等待线程激活 
                evtHook.WaitOne();
                // Read once per pass, so the stop branch of IsRecording setting hook to null
                // cannot change the object in the middle of a pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    //获取FIFO信息                 
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Key messages go to AddMouseStep with ispress false, and the entry's hwnd
                        // field is passed as the key code. MOUSE_BUTTON entries are skipped but
                        // still consumed.
                        switch (hook.hookFIFO.data[hook.hookFIFO.readAddr].type)
                        {
                            case (byte)HookType.KEY_MOUSE:
                                AddMouseStep(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                                break;
                            case (byte)HookType.MOUSE_BUTTON:
                                //该类事件不需要进行编码，只为模拟测试目的
                                break;
                        }
     
                        // The read index moves on for every type and wraps at MAX_PROG_STEP, like
                        // the write side.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                        
                    }

                    //获取FIFO信息                 
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        AddKeyboardStep(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    //获取FIFO信息                 
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        AddMouseClickStep(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);

                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Sleeps 1 ms only when all three FIFOs are empty, so a busy take is drained
                    // without pauses.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                        Thread.Sleep(1);
                }
            }
        }

        //定义宏鼠标事件
        private void AddMouseClickStep(uint delay, int state, int pos)
        {
            // Runs on the recorder thread: the step is stored here, and only the button highlight
            // goes through the dispatcher. Mouse clicks change neither downCnt nor upCnt.
            if (curProgKey.step < 600)
            {
                //根据时间间隔和帧序号，保存下当前帧信息，用于后续UI编辑和发送 
                curProgKey.interval[curProgKey.step] = delay;
                curProgKey.type[curProgKey.step] = (byte)HookType.CLICK_MOUSE;
                // pos is stored as the button and also picks the highlight, so pos 4 lights
                // mask_kb_btn[2].
                curProgKey.mouseButton[curProgKey.step] = (byte)pos;
                curProgKey.status[curProgKey.step] = (byte)state;
                curProgKey.step++;
            }
            else
                ProgFullTipShow = true;

            //UI 模拟点击按键
            Application.Current.Dispatcher.Invoke((Action)delegate
            {
                if (state == (byte)Status.PRESS)//按下                
                    mask_kb_btn[pos >> 1].IsMouseDown = true;
                else//弹起
                    mask_kb_btn[pos >> 1].IsMouseDown = false;
            });
        }

        #endregion ProgMode Helper Functions
    }

    /// <summary>
    /// ProgKey.type of a step (0 key, 1 mouse: ModeKeyStruct.type) and the hook FIFO's entry types
    /// (0 a key message, Hook.TYPE.KB_TYPE).
    /// </summary>
    public enum HookType
    {
        CLICK_KEYBOARD = KEY_TYPE.KEY,
        CLICK_MOUSE = KEY_TYPE.MOUSE,
        KEY_MOUSE = Hook.TYPE.KB_TYPE,
        /// <summary>
        /// ProgRecoder consumes entries of this type without recording a step.
        /// </summary>
        MOUSE_BUTTON = 1,
    }

    /// <summary>ProgKey.status of a step, and the state of a click on the page.</summary>
    public enum Status
    {
        RELEASE = 0,
        /// <summary>
        /// The state of click entries is compared with PRESS, and any other value counts as a
        /// release.
        /// </summary>
        PRESS = 1,
    }
}

/*
 * Records a keyboard-and-mouse macro for the selected physical key and writes it to the connected
 * device. Turning IsRecording on installs a keyboard Hook and releases a worker thread (Th). Th
 * drains the hook's three ring buffers and hands each entry to a handler, which appends a step to
 * tempProg while the UI thread tracks held keys. Turning recording off converts timestamps to gaps
 * and shows the steps in ProgList, and the page commands then open, save or cancel. Save swaps the
 * macro into the shared key table, checks the step budget across all keys, and sends one header
 * packet plus one packet per step through the device's send ring.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;
using RenraDex.Helpers;
using RenraDex.UserControl;
using System.Windows;

namespace RenraDex.Keyboard.MC65
{
    /// <summary>
    /// One shared instance backs the page; the Th thread, the Dispatcher callbacks and the page
    /// commands all read and write the same tempProg, hook and event1 fields.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Capacity of one recording: tempProg is created with this size, and each handler stops
        /// appending at this count and shows ProgFullTipShow instead.
        /// </summary>
        private const ushort MAX_PROG_STEP = 600;
        /// <summary>
        /// Budget for the sum of steps over every key, as returned by UpdateAllStep; Save rolls
        /// back when the new total goes above it.
        /// </summary>
        private const ushort MAX_PROG_ALL_STEP = 600;
        /// <summary>
        /// Number of slots in the device send ring; writeAddr wraps modulo this value, so slot 511
        /// is followed by slot 0.
        /// </summary>
        private const int uMaxBuf = 512;
        /// <summary>
        /// Steps packed into one data packet in SendProgData; with the value 1, each step gets its
        /// own packet.
        /// </summary>
        private const int PER_GROUP_STEP = 1;
        /// <summary>
        /// Bytes reserved per step inside a data packet, so step jj of a packet starts at byte 12 +
        /// jj * 8.
        /// </summary>
        private const int PER_STEP_LEN = 8;

        /// <summary>
        /// Created on first read of Instance; the setter can replace it.
        /// </summary>
        private static ProgModeViewModel _instance;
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

        /// <summary>
        /// Three on-screen buttons taken from the page grid and indexed by their AppCol;
        /// MouseBoardEvent picks one by button number.
        /// </summary>
        private ProgKeyboardButton[] btn;
        /// <summary>
        /// Clone of the macro stored for the current key, taken on OPEN; it is shown again and
        /// saved when no complete new recording exists.
        /// </summary>
        private ProgKey orgProg;
        /// <summary>
        /// Steps captured by the current recording; null after OPEN until recording starts.
        /// </summary>
        private ProgKey tempProg;
        /// <summary>
        /// Worker running Th, started once by MouseMonitor and never replaced.
        /// </summary>
        private Thread t1;
        /// <summary>
        /// Gate for Th: set while recording and reset when recording stops, so the worker blocks in
        /// WaitOne when idle.
        /// </summary>
        private ManualResetEvent event1;
        /// <summary>
        /// Set by the CLOSE command so that the next stop of recording discards the result instead
        /// of showing it; that stop clears it again.
        /// </summary>
        private bool IsCancelLastCalc;

        /// <summary>
        /// Creates the empty step list and binds both commands; the recording resources are created
        /// later by OPEN and by IsRecording.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        /// <summary>
        /// 录制的按键宏
        /// </summary>
        private ObservableCollection<ProgStep> _progList;
        /// <summary>
        /// 录制的按键宏
        /// </summary>
        public ObservableCollection<ProgStep> ProgList 
        { 
            get { return _progList; }
            set { _progList = value; RaisePropertyChanged("ProgList"); }
        }

        private bool mouseHookStop;
        public bool IsMouseHookStop
        {
            get { return mouseHookStop; }
            set { mouseHookStop = value; }
        }

        private byte _isRoll;
        /// <summary>
        /// 连发
        /// </summary>
        public byte IsRoll
        {
            get { return _isRoll; }
            set
            {
                _isRoll = value;
                // Turning auto-repeat on with no interval falls back to 30, the same value the
                // field starts with.
                if (_isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                RaisePropertyChanged("IsRoll");
            }
        }

        /// <summary>
        /// Starts at 1, and UnloadedCmd_Execute sets it back to 1 when it was 0.
        /// </summary>
        private byte _comMode = 1;
        public byte IsComboMode
        {
            get { return _comMode; }
            set
            {
                _comMode = value;
                RaisePropertyChanged("IsComboMode");
            }
        }

        private ushort _rollDelay = 30;
        /// <summary>
        /// 回放间隔
        /// </summary>
        public ushort RollDelay
        {
            get { return _rollDelay; }
            set { _rollDelay = Convert.ToUInt16(value); RaisePropertyChanged("RollDelay"); }
        }

        private bool _isRightOpen;
        /// <summary>
        /// 是否打开设置项
        /// </summary>
        public bool IsRightOpen
        {
            get { return _isRightOpen; }
            set { _isRightOpen = value; RaisePropertyChanged("IsRightOpen"); }
        }

        /// <summary>
        /// Kept as text because APPLY_DELAY copies it straight into each ProgStep's Interval
        /// string.
        /// </summary>
        private string _totalDelayTime = "0";
        /// <summary>
        /// 统一间隔
        /// </summary>
        public string TotalDelay
        {
            get { return _totalDelayTime; }
            set { _totalDelayTime = value; RaisePropertyChanged("TotalDelay"); }
        }

        private bool _isTipShow;
        /// <summary>
        /// 录制提示信息
        /// </summary>
        public bool IsTipShow
        {
            get { return _isTipShow; }
            set { _isTipShow = value; RaisePropertyChanged("IsTipShow"); }
        }

        /// <summary>
        /// Shown when a handler tries to append past MAX_PROG_STEP; cleared when recording stops.
        /// </summary>
        private bool _progFullTipShow;
        public bool ProgFullTipShow
        {
            get { return _progFullTipShow; }
            set { _progFullTipShow = value; RaisePropertyChanged("ProgFullTipShow"); }
        }

        private bool _isRecording;
        /// <summary>
        /// 是否正在录制按键宏
        /// </summary>
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                // Only a real change does anything, so setting false while already stopped neither
                // calls HOOK_ED_CMD nor touches the list.
                if (_isRecording != value)
                {
                    _isRecording = value;

                    if (_isRecording == true)
                    {
                        // Starting a new recording drops both the shown steps and the key flags on
                        // the full keyboard view.
                        if (ProgList.Count > 0)     ProgList.Clear();
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        // A fresh buffer each time, so step, downCnt and upCnt all start from
                        // zero.
                        tempProg = new ProgKey(MAX_PROG_STEP);


                        // The device is told only when a connection is selected and has an open
                        // HID device; recording on the PC proceeds either way.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();

                        // The hook field must be set before event1 is signalled, because Th reads
                        // this.hook right after waking and skips its work while it is null.
                        hook = new Hook(HookMode.KB);
                        // event1 exists only after MouseMonitor has run during OPEN, so recording
                        // has to be started after the page has opened.
                        event1.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Reset comes first, so Th blocks at WaitOne on its next pass; for the
                            // pass already running, Th keeps using its own copy of the hook
                            // reference.
                            event1.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

                        // A stop caused by CLOSE skips straight to clearing IsCancelLastCalc and
                        // leaves the list as it was.
                        if (IsCancelLastCalc == false)
                        {
                            // Keeps the new recording only when it has steps and no press is left
                            // without a release; for example, 3 downs and 2 ups falls through to
                            // the stored macro.
                            if (tempProg.step > 0 && tempProg.downCnt <= tempProg.upCnt) //A+M
                            {
                                // Must run before UpdateList so the list shows gaps between steps
                                // rather than absolute times.
                                DelayTimeProc();
                                UpdateList(tempProg);

                                FullKeyProgViewModel.Instance.ProgFlagInit(tempProg);
                            }
                            else if (orgProg.step > 0)
                            {
                                // With an incomplete or empty recording, the stored macro is shown
                                // again; when neither has steps, the list stays cleared.
                                UpdateList(orgProg);

                                FullKeyProgViewModel.Instance.ProgFlagInit(orgProg);
                            }
                        }
                        else    
                        {
                            IsCancelLastCalc = false;
                        }

                        // Held-key flags from the recording are dropped so the next recording does
                        // not see keys as still down.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChanged("IsRecording");
                }
            }
        }

        #region 事件
        /// <summary>
        /// 右击弹出菜单
        /// </summary>
        private RelayCommand _RightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get { return _RightMenuOpen; }
            set { _RightMenuOpen = value; }
        }
        /// <summary>
        /// Opens the settings panel only when not recording and there is something to retime, and
        /// starts the common interval at "0".
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay ="0";
                IsRightOpen = true;
            }
        }

        /// <summary>
        /// 设计模式点击鼠标
        /// </summary>
        private RelayCommand _progMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get { return _progMouseCmd; }
            set { _progMouseCmd = value; }
        }
        /// <summary>
        /// Expects parameter text "state,button", for example "1,2" for a press of button 2; it is
        /// ignored while no hook exists, that is, while not recording.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] tmpStr = parameter.ToString().Split(',');
                byte mouseState = Convert.ToByte(tmpStr[0]); //0: up, 1: down
                byte mouseButton = Convert.ToByte(tmpStr[1]);

                // Fills the slot at writeAddr in the hook's mouse ring; Th later reads it and
                // passes the state and the row field, which holds the button, to MouseBoardEvent.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = mouseState;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = mouseButton;

                // writeAddr advances only after the slot is filled, and Th sees the entry by
                // comparing readAddr with writeAddr; the index wraps at hook.MAX_PROG_STEP.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        #endregion

        /// <summary>
        /// 按键钩子
        /// </summary>
        public Hook hook = null;
        /// <summary>
        /// 加载页面
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Every child of the grid must be a ProgKeyboardButton with AppCol 0 to 2, since the
            // array has three entries and the foreach casts each child.
            if (btn == null) btn = new ProgKeyboardButton[3];
            foreach (ProgKeyboardButton pkb in (parameter as Grid).Children)
            {
                btn[pkb.AppCol] = pkb;
            }

            IsTipShow = false;

            // Loading the page runs the OPEN command, which loads the stored macro and starts the
            // worker thread.
            PageCmd.Execute("Open");
        }
        /// <summary>
        /// 页面关闭
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stopping here still goes through the IsRecording setter, so an active hook is
            // released and the device gets HOOK_ED_CMD.
            IsRecording = false;

            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false; 
            
            if (IsRightOpen)
                IsRightOpen = false;

            if (ProgList.Count>0)
                ProgList.Clear();

            // Roll and combo settings go back to 0 and 1, so a key without a stored macro opens
            // with those values.
            if (IsRoll == 1)
                IsRoll = 0; 
            
            if (IsComboMode == 0)
                IsComboMode = 1; 
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "Open" matches OPEN; text that names no ProgModePageCmd
            // member makes Enum.Parse throw.
            switch ((ProgModePageCmd)(Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true)))
            {
                case ProgModePageCmd.OPEN:
                    // OPEN starts with no pending cancel, whatever CLOSE left behind.
                    IsRecording = false;
                    IsCancelLastCalc = false;

                    // Works on a Clone of the stored macro for the selected physical row and
                    // column; the stored entry is replaced only in Save.
                    orgProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    tempProg = null;
                    // Roll, delay and combo settings are loaded only from a stored macro that has
                    // steps; otherwise the current property values stay.
                    if(orgProg.step > 0)
                    {
                        UpdateList(orgProg);

                        IsRoll = orgProg.isRoll;
                        RollDelay = orgProg.rollDelay;
                        IsComboMode = Convert.ToByte(orgProg.isComboMode);
                        FullKeyProgViewModel.Instance.ProgFlagInit(orgProg);
                    }

                    //鼠标监听线程
                    if (t1 == null) MouseMonitor();

                    IsEnabled = true;
                    break;

                case ProgModePageCmd.SAVE:
                    Save();
                    break;

                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    // The flag takes effect on the next stop of recording, which then keeps the
                    // list unchanged.
                    IsCancelLastCalc = true;
                    break;

                case ProgModePageCmd.APPLY_DELAY:
                    // The first step keeps a gap of "0" and every later step gets TotalDelay; with
                    // TotalDelay "50" and three steps, the intervals become 0, 50, 50.
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "0";
                        for (int i = 1; i < ProgList.Count; i++)
                            ProgList[i].Interval = TotalDelay;
                    }
                    IsRightOpen = false;
                    break;

                case ProgModePageCmd.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
            }
        }

        /// <summary>
        /// 设计模式下键盘事件
        /// </summary>
        private void KeyboardBoardEventProg(uint delay, int msg, int vk, bool isMouse)
        {
            byte row, col;
            // Only the low byte of vk indexes VK_TO_INDEX; codes beyond the table, or mapped to
            // 0xFF in either column, are dropped without a step.
            if ((vk & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                row = KeyList.VK_TO_INDEX[vk & 0xFF, 0];
                col = KeyList.VK_TO_INDEX[vk & 0xFF, 1];

                // Everything below runs through Dispatcher.Invoke, which blocks Th until the UI
                // thread has applied the step, so steps keep the order in which they were read
                // from the hook ring.
                if(row != 0xFF && col != 0xFF)
                {
                    //WPF控件相应线程只有主线程能够调用, 事件是由hook线程抛出的
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                    if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)
                    {
                        // A press counts only when the key is not already held by keyboard or
                        // on-screen mouse. Auto-repeat of a held key therefore adds no steps.
                        // EnterDetected may change row and col, so the check and the step use the
                        // adjusted position.
                        KeyList.EnterDetected(vk, ref row, ref col);
                        if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown &&
                            !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                        {
                            // downCnt grows even when the buffer is full, so the down/up balance
                            // checked at stop and in Save still counts presses that found no room.
                            tempProg.downCnt++;

                            if (tempProg.step < MAX_PROG_STEP)
                            {
                                // The delay stored here is the absolute time from the hook;
                                // DelayTimeProc turns it into a gap when recording stops.
                                tempProg.interval[tempProg.step] = delay;
                                tempProg.type[tempProg.step] = 0;//键盘
                                tempProg.keyRow[tempProg.step] = row;
                                tempProg.keyCol[tempProg.step] = col;
                                tempProg.status[tempProg.step] = 1;//ProgKeyDown;
                                tempProg.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }

                        // The held flag is set on every down, repeated or not; which flag depends
                        // on whether the event came from the keyboard or the on-screen mouse.
                        if (isMouse == true)
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        else
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;

                    }
                    else if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
                    {
                        // The up event goes through the same EnterDetected mapping as the down, so
                        // both land on the same position.
                        KeyList.EnterDetected(vk, ref row, ref col);

                        // Each source clears only its own flag; if the other source still holds
                        // the key, the return leaves the lambda without a step, so only the last
                        // release is recorded.
                        if (isMouse == true)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                                return;
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == true)
                                return;
                        }


                        // Like downCnt, upCnt counts releases even when no room is left.
                        tempProg.upCnt++;
                        if (tempProg.step < MAX_PROG_STEP)
                        {
                            tempProg.interval[tempProg.step] = delay;
                            tempProg.type[tempProg.step] = 0;//键盘
                            tempProg.keyRow[tempProg.step] = row;
                            tempProg.keyCol[tempProg.step] = col;
                            tempProg.status[tempProg.step] = 0;//ProgKeyUp;
                            tempProg.step++;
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
        /// <summary>
        /// 设计模式下鼠标事件
        /// </summary>
        private void MouseBoardEventProg(uint delay, byte state, byte row, byte col)
        {
            // Handles a click on an on-screen key at row and col; state 1 is a press and any other
            // value a release, with the same held-key rules as the keyboard handler.
            Application.Current.Dispatcher.Invoke(new Action(() => {
                if (state == 1)//Left Down
            {
                // A press adds a step only when neither the keyboard nor the mouse already holds
                // this key.
                if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown &&
                    !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                {
                    tempProg.downCnt++;
                    if (tempProg.step < MAX_PROG_STEP)
                    {
                        tempProg.interval[tempProg.step] = delay;
                        tempProg.keyRow[tempProg.step] = row;
                        tempProg.keyCol[tempProg.step] = col;
                        tempProg.status[tempProg.step] = 1;//ProgKeyDown;
                        tempProg.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }

              // Set after the check, so a second press while held leaves the count and the steps
              // unchanged.
              FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
            }
            else //Left Up
            {
                FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;

                // A release while the physical key is still down records nothing; the key's own
                // release later adds the up step.
                if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                    return;

                tempProg.upCnt++;
                if (tempProg.step < MAX_PROG_STEP)
                {
                    tempProg.interval[tempProg.step] = delay;
                    tempProg.keyRow[tempProg.step] = row;
                    tempProg.keyCol[tempProg.step] = col;
                    tempProg.status[tempProg.step] = 0;//ProgKeyUp;
                    tempProg.step++;
                }
                else
                {
                    ProgFullTipShow = true;
                }  
            };
            }));
        }

        /// <summary>
        /// 右侧显示按键事件
        /// </summary>
        private void MouseBoardEvent(uint delay, int state, int param)
        {
            // Runs on the Th thread: the step is written before the Dispatcher call, and only the
            // button highlight is changed on the UI thread.
            if (tempProg.step < MAX_PROG_STEP)
            {
                tempProg.interval[tempProg.step] = delay;
                // Mouse steps keep the button number in mouseButton instead of a row and column,
                // and status holds the raw state from the ring.
                tempProg.type[tempProg.step] = 1;//鼠标
                tempProg.mouseButton[tempProg.step] = (byte)(param);
                tempProg.status[tempProg.step] = (byte)(state);
                tempProg.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke(new Action(() => {
                if ((byte)state == 1)//Left Down
            {
                    // The button number is shifted right by one to pick an on-screen button, so
                    // numbers 0 and 1 map to btn[0], 2 and 3 to btn[1], and 4 and 5 to btn[2].
                    btn[(byte)param >> 1].IsMouseDown = true;
            }
            else //Left Up
            {
                btn[(byte)param >> 1].IsMouseDown = false;
            }
            }));
        }


        /// <summary>
        /// 按键宏列表更新显示
        /// </summary>
        private void UpdateList(ProgKey pk)
        {
            // Rebuilds the list from pk with one ProgStep per recorded step; callers check step
            // first because an empty macro throws.
            if (pk.step > 0)
            {
                if (ProgList.Count > 0) ProgList.Clear();

                for (int i = 0; i < pk.step; i++)
                {
                    ProgList.Add(new ProgStep(pk, i));
                }
            }
            else
                throw new Exception("50001: key prog is empty when  load init");
        }
        /// <summary>
        /// 更新延时的上一行记录的延时
        /// </summary>
        private void DelayTimeProc()
        {
            // Turns recorded timestamps into gaps from the previous step. It walks downward so
            // each subtraction still sees the previous absolute value. Example: 0, 100, 250, 400
            // becomes 0, 100, 150, 150. The loop ends at i > 0, so index 0 is left
            // unchanged.
            for (int i = tempProg.step - 1; i > 0; i--)
            {
                // Must run once per recording; a second run would subtract again and shrink every
                // gap.
                tempProg.interval[i] = tempProg.interval[i] - tempProg.interval[i - 1];
            }
        }

        /// <summary>
        /// 发送按键宏命令
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Fills the slot at the current writeAddr of the selected device's send ring;
            // conn_index must point at a connection with an open hidDev, since neither is checked
            // here.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03; //长按

            //长度
            UInt16 prog_key_len = FullKeyProgViewModel.Instance.UpdateAllStep();
            // The total over all keys from UpdateAllStep goes in bytes 4 and 5, low byte first;
            // for 300 steps, that is 44 then 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)prog_key_len;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(prog_key_len >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;//目标设备

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Byte 8 packs the key's locked value into the high nibble and 1 into the low nibble,
            // so locked 1 gives 0x11.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | 1);//1:程序

            // Step count, roll flag, combo mode and roll delay are written only for a macro with
            // steps; step and rollDelay are each split low byte first.
            if(prog_key.step > 0)
            {  
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;//步数
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;//是否回放
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.rollDelay;//回放间隔
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }

            // The slot is filled before waiting for room, and writeAddr moves on only afterwards,
            // wrapping at uMaxBuf.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= uMaxBuf;


            int group, groupEnd;
            // With PER_GROUP_STEP at 1, the remainder is always 0, so group equals the step count
            // and groupEnd is 1; a macro of 5 steps goes out as 5 data packets numbered 0 to 4.
            if (prog_key.step % PER_GROUP_STEP == 0)
            {
                //整数
                group = prog_key.step / PER_GROUP_STEP;
                groupEnd = PER_GROUP_STEP;
            }
            else
            {
                //整数 + 小数
                group = prog_key.step / PER_GROUP_STEP + 1;//最后一组可能不够PER_GROUP_STEP个, 单独计算
                groupEnd = prog_key.step % PER_GROUP_STEP;
            }

            for (int kk = 0; kk < group; kk++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x04; //按键DB内容

                // Each data packet repeats the command type, the group count, its own index,
                // groupEnd, the key position and the total step count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;//宏命令类型

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)group;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(group >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)kk;//当前组
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(kk >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)groupEnd;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                /* 最后一组, 高度可能不够PER_GROUP_STEP个, 重新计算 */
                int max_step;
                // The last group holds groupEnd steps and every other group holds one step.
                if (kk == group - 1)
                    max_step = groupEnd;
                else
                    max_step = 1;

                /* 拷贝一组数据 */
                for (int jj = 0; jj < max_step; jj++)
                {
                    //数据库有效字段
                    int cur_step = kk * PER_GROUP_STEP + jj;
                    // cur_step picks the step from the macro and bit_start gives the byte offset
                    // inside the packet; with one step per packet, jj and bit_start are both 0.
                    int bit_start = jj * PER_STEP_LEN;

                    // Only the low 16 bits of the interval are sent, so 70000 arrives as 4464;
                    // bytes 14 and 15 of the step slot are not written.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + bit_start] = (byte)prog_key.interval[cur_step];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + bit_start] = (byte)(prog_key.interval[cur_step] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + bit_start] = prog_key.type[cur_step];//0:键盘, 1:鼠标
                    // Keyboard steps send the column, then the row; mouse steps send the button
                    // number in byte 17 only.
                    if (prog_key.type[cur_step] == 0)    //键盘
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + bit_start] = prog_key.keyCol[cur_step];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + bit_start] = prog_key.keyRow[cur_step];
                    }
                    else if (prog_key.type[cur_step] == 1)//鼠标
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + bit_start] = prog_key.mouseButton[cur_step];
                    }

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + bit_start] = prog_key.status[cur_step];//0: 抬起, 1: 按下
                }

                // Each data packet is committed the same way as the header: wait for room, then
                // advance writeAddr modulo uMaxBuf.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= uMaxBuf;
            }
        }

        private void Save()
        {
            // Does nothing without a selected connection, so EnabledLevel is not touched either.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered on every save attempt; only the failure path below
                // raises it again.
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey writeProg = null;
                //[3] 发送到切换到Apply/Ok页面
                //[3.1] 点Apply，更新新的录制的按键宏
                if(tempProg != null && tempProg.step > 0 && tempProg.downCnt <= tempProg.upCnt)
                {
                    // A complete new recording wins and takes the current roll and combo settings;
                    // RollDelay is clamped to 1 to 6000 through the property, so 0 becomes 1 and
                    // 7000 becomes 6000.
                    tempProg.isRoll = IsRoll;
                    tempProg.isComboMode = IsComboMode;
                    if(RollDelay < 1)  RollDelay = 1;
                    if(RollDelay > 6000) RollDelay = 6000;
                    tempProg.rollDelay = RollDelay;
            
                    writeProg = tempProg;
                }
                //[3.2] 点OK，但没有更新
                else if (orgProg != null && orgProg.step > 0)
                {
                    //设置页面，没有使用到绑定
                    orgProg.isRoll = IsRoll;
                    // Without a usable recording, the stored clone gets the current settings; its
                    // roll delay is clamped and replaced only when rolling is on.
                    orgProg.isComboMode = IsComboMode;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1) RollDelay = 1;
                        if (RollDelay > 6000) RollDelay = 6000;
                        orgProg.rollDelay = RollDelay;
                    }
                    writeProg = orgProg;
                }

                //[4] 1)更新Key值, MODE=1, 设置为按键宏, [5]发送这个按键, 会切换到Apply/Ok页面 2)更新总步数
                bool IsSaveFail = false; //有按键，且总步数不超过limit
                // When no macro has steps, the save counts as failed and nothing is sent.
                if (writeProg != null && writeProg.step > 0)
                {
                    // The old mode and macro are kept so the key can be restored if the new total
                    // is over budget.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)KEY_MODE.PROG; //to pkey.type
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = writeProg;

                    // UpdateAllStep recounts steps over all keys with the new macro already in
                    // place.
                    UInt16 changeSteps = FullKeyProgViewModel.Instance.UpdateAllStep();
                    // If the total over all keys exceeds 600, the key gets its previous mode and
                    // macro back and nothing is sent.
                    if (changeSteps > MAX_PROG_ALL_STEP)
                    {
                        IsSaveFail = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        // Recounting after the rollback brings the total back to what it was
                        // before this save.
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show("Sbue key memory is 3000", "Prompt");
                    }
                    else
                    {
                        // The key's modifier and media settings are reset before the macro is
                        // sent, and the key is reloaded in the view afterwards.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        SendProgData(writeProg, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    IsSaveFail = true;
                }

                // The level is raised only when it is below zero, so this path never lifts it
                // above zero.
                if (IsSaveFail && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        #region 多线程处理工具料
        /// <summary>
        /// Creates the gate unsignalled, so the new thread waits until recording starts, and runs
        /// Th at the highest thread priority.
        /// </summary>
        private void MouseMonitor()
        {
            event1 = new ManualResetEvent(false);
            t1 = new Thread(() => Th());
            t1.Priority = ThreadPriority.Highest;  //最高优先级
            t1.Start();
        }
        /// <summary>
        /// 设计模式下程序抓键
        /// </summary>
        private void Th()
        {
            // Loops for the thread's whole life; each pass takes at most one entry from each of
            // the three rings, so no source waits behind another.
            while (true)
            {
                event1.WaitOne();
                // A local copy keeps the pass working on one hook even if IsRecording sets the
                // field to null in the meantime.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // In the keyboard hook ring, wParam carries the message and hwnd carries the
                    // virtual key passed to KeyboardBoardEventProg.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            KeyboardBoardEventProg(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true) ;
                        }

                        // readAddr moves on only after the handler returns, and it wraps at
                        // hook.MAX_PROG_STEP like the writer side.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Ring of clicks on on-screen keys, each with a row and column, handled by
                    // MouseBoardEventProg.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        MouseBoardEventProg(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, 
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Ring of mouse button events written by ProgMouseCmd_Execute and handled by
                    // MouseBoardEvent.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        MouseBoardEvent(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);

                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    

                    // The 1 ms sleep happens only when all three rings are empty, which keeps the
                    // loop from spinning while recording with no input.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr &&
                        hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                        Thread.Sleep(1);
                }
            }
        }
        #endregion
    }
}

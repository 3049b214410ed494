/*
 * Records, shows and saves a macro for the currently selected key. PageCmd OPEN loads the key's
 * stored macro into currKey and starts a single background thread. Setting IsRecording true
 * installs a keyboard Hook and a fresh recordCurrKey. That thread then drains the hook's three
 * ring buffers into recordCurrKey through OnHookKey, OnClickKey and OnClickMouse. Setting
 * IsRecording false turns the recorded times into gaps and fills ProgList, and SAVE writes the
 * chosen macro into the shared fullKeyProg table and queues it as packets on the connected
 * device's send buffer. The pressed state of every key lives in FullKeyProgViewModel.Instance.pkb,
 * which all recording paths share.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace RenraDex.Keyboard.Mon65
{
    public class ProgModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Windows message codes compared against the message value taken from the hook buffer in
        /// OnHookKey; the SYS variants are handled exactly like plain key down and key up.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Lazily created shared instance; the setter lets another object replace it, and later
        /// gets then return that object.
        /// </summary>
        static private ProgModeViewModel _instance;
        static public ProgModeViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProgModeViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Only the list and commands are set up here; the record thread is created by PageCmd OPEN
        /// and the hook by IsRecording.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }
        /// <summary>
        /// Holds a Hook only while recording; RecordLoop and ProgMouseCmd_Execute both do nothing
        /// while it is null.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Three mouse button controls indexed by their AppCol, filled in LoadedCmd_Execute and
        /// highlighted by OnClickMouse.
        /// </summary>
        private ProgKeyboardButton[] mouseButtons;
        private ObservableCollection<ProgStep> _progList;
        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return _progList;
            }
            set
            {
                _progList = value;
                OnPropertyChanged("ProgList");
            }
        }
        private bool _isMouseHookStop = false;
        /// <summary>
        /// Unlike the other properties, this one raises no change notification.
        /// </summary>
        public bool IsMouseHookStop
        {
            get
            {
                return _isMouseHookStop;
            }
            set
            {
                _isMouseHookStop = value;
            }
        }

        /// <summary>
        /// Copied into the macro's isRoll by SaveProg; a value of 1 means the macro repeats.
        /// Switching it to 1 while RollDelay is 0 puts RollDelay back to 30, so turning repeat on
        /// never leaves a zero delay.
        /// </summary>
        private byte _isRoll = 0;
        public byte IsRoll
        {
            get { return _isRoll; }
            set
            {
                _isRoll = value;
                if (_isRoll == 1)
                {
                    if(RollDelay == 0)
                    {
                        RollDelay = 30;
                    }
                }
                OnPropertyChanged("IsRoll");
            }
        }
        private ushort _rollDelay = 30;
        /// <summary>
        /// Saved as the macro's rollDelay and sent to the device as two bytes; SaveProg raises
        /// values below 1 to 1 before saving.
        /// </summary>
        public ushort RollDelay
        {
            get { return _rollDelay; }
            set
            {
                _rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }
        private bool _isRightOpen = false;
        public bool IsRightOpen
        {
            get { return _isRightOpen; }
            set
            {
                _isRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }
        private string _totalDelay = "30";
        /// <summary>
        /// Kept as text because APPLY_DELAY copies it straight into the ProgStep.Interval strings;
        /// RightMenuOpen_Execute resets it to "30" each time the panel opens.
        /// </summary>
        public string TotalDelay
        {
            get
            {
                return _totalDelay;
            }
            set
            {
                _totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }
        private bool _isTipShow = false;
        public bool IsTipShow
        {
            get
            {
                return _isTipShow;
            }
            set
            {
                _isTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }
        private bool _progFullTipShow = false;
        /// <summary>
        /// Set when a take reaches 600 steps and cleared whenever recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get
            {
                return _progFullTipShow;
            }
            set
            {
                _progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }

        private bool _isRecording = false;
        /// <summary>
        /// The body runs only on a real change, so assigning the current value again does nothing.
        /// Starting needs evWaitRecord, which exists only after PageCmd OPEN has run
        /// StartRecordThread.
        /// </summary>
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                if (_isRecording != value)
                {
                    _isRecording = value;
                    if (_isRecording == true)
                    {
                        // Starting clears the visible list and step flags and gives the take its
                        // own 600-step ProgKey, so currKey still holds the stored macro if this
                        // take is discarded.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        recordCurrKey = new ProgKey(600);
                        //开启动作跟踪
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The Hook is assigned before the event is set, so RecordLoop finds it as
                        // soon as it wakes.
                        hook = new Hook(HookMode.KB);
                        evWaitRecord.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Resetting the event parks RecordLoop at WaitOne on its next pass; a
                            // pass already running keeps its own local copy of the Hook.
                            evWaitRecord.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        //停止动作跟踪
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // leaveProg is set by CLOSE. When it is set, the take is neither converted
                        // nor shown, and the flag is cleared for the next open.
                        if (!leaveProg)
                        {
                            // A take is kept only if it has steps and no key is left held, meaning
                            // ups at least match downs. Example: down A, down B, up A gives
                            // downCnt 2 and upCnt 1, so the take is dropped. Its step count is
                            // zeroed so SaveProg falls back to currKey, and the stored macro is
                            // shown again.
                            if (recordCurrKey.step > 0 && recordCurrKey.downCnt <= recordCurrKey.upCnt)
                            {
                                // The conversion runs only here, once per kept take, so the
                                // intervals SaveProg later sends for a take are gaps.
                                ToStepIntervals(recordCurrKey);
                                ShowProgList(recordCurrKey);
                                FullKeyProgViewModel.Instance.ProgFlagInit(recordCurrKey);
                            }
                            else
                            {
                                recordCurrKey.step = 0;
                                if (currKey.step > 0)
                                {
                                    ShowProgList(currKey);
                                    FullKeyProgViewModel.Instance.ProgFlagInit(currKey);
                                }
                            }
                        }
                        else
                        {
                            leaveProg = false;
                        }
                        // Pressed highlights are cleared whether or not the take was kept.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }
        private RelayCommand _rightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get { return _rightMenuOpen; }
            set { _rightMenuOpen = value; }
        }
        /// <summary>
        /// Opens the delay panel only when a finished, non-empty list is shown.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording || ProgList.Count <= 0)
            {
                return;
            }
            TotalDelay = "30";
            IsRightOpen = true;
        }
        private RelayCommand _progMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get { return _progMouseCmd; }
            set { _progMouseCmd = value; }
        }
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] str = parameter.ToString().Split(',');
                byte type = Convert.ToByte(str[0]);
                byte part = Convert.ToByte(str[1]);

                // type 1 marks a mouse entry, and the button number goes into the row field, which
                // RecordLoop passes on as mouseButton.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = type;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = part;
                // The write index moves only after the entry is filled and wraps at MAX_PROG_STEP.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// parameter must be a Grid whose children are all ProgKeyboardButton with AppCol 0 to 2;
        /// any other child fails the foreach cast. The page is then opened through PageCmd OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (mouseButtons == null)
            {
                mouseButtons = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton item in (parameter as Grid).Children)
            {
                mouseButtons[item.AppCol] = item;
            }
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Recording is stopped first, so the hook and device tracking end before the list is
            // cleared and repeat is switched off.
            IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }
            if (ProgList.Count>0)
            {
                ProgList.Clear();
            }
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter is matched to a ProgModePageCmd name without regard to case; a name
            // that is not a member makes Enum.Parse throw.
            ProgModePageCmd cmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), parameter as string,true);
            switch (cmd)
            {
                case ProgModePageCmd.OPEN:
                    // Stops any leftover take and loads the macro stored for the key at curPhyRow,
                    // curPhyCol into currKey. recordCurrKey is cleared, so SaveProg uses currKey
                    // until a new take is kept.
                    IsRecording = false;
                    leaveProg = false;
                    currKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    recordCurrKey = null;
                    if (currKey.step > 0)
                    {
                        ShowProgList(currKey);
                        IsRoll = currKey.isRoll;
                        RollDelay = currKey.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(currKey);
                    }
                    // The record thread is created once and then runs for the life of this object,
                    // waiting on evWaitRecord while idle.
                    if (thread == null)
                    {
                        StartRecordThread();
                    }
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    SaveProg();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    // Makes the next stop of recording skip showing the take.
                    leaveProg = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    // The first step gets a fixed "100" and every later step gets the TotalDelay
                    // text. Example: TotalDelay "50" over 4 steps gives 100, 50, 50, 50.
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "100";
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
        /// <summary>
        /// currKey is the key's stored macro loaded on OPEN; recordCurrKey is the current take and
        /// stays null until recording first starts after an OPEN.
        /// </summary>
        private ProgKey currKey = null;
        private ProgKey recordCurrKey = null;
        //键盘消息的回调
        private void OnHookKey(uint delay, int message, int vkCode, bool isMouse)
        {
            // Runs on the record thread. The low byte of vkCode indexes VK_TO_INDEX to get row and
            // col, and a 255 in either drops the event. All bookkeeping runs inside a synchronous
            // Dispatcher.Invoke, so the record thread waits for the UI thread and steps keep their
            // buffer order.
            byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
            byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
            if (row != 255 && col != 255)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    switch (message)
                    {
                        case WM_KEYDOWN:
                        case WM_SYSKEYDOWN:
                            // EnterDetected may change row and col through ref, so the mapped
                            // position, not the table lookup, is checked and stored.
                            KeyList.EnterDetected(vkCode, ref row, ref col);
                            // A press counts only if neither the keyboard nor a click already
                            // holds the key, so auto-repeat key-downs add no steps. delay is the
                            // time since the recording started; ToStepIntervals later turns it
                            // into a gap.
                            if (!(FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown || FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown))
                            {
                                recordCurrKey.downCnt++;
                                // At 600 steps the step is dropped and the full tip shown, but
                                // downCnt still counts, so the down/up balance check in
                                // IsRecording stays correct.
                                if (recordCurrKey.step < 600)
                                {
                                    recordCurrKey.interval[recordCurrKey.step] = delay;
                                    recordCurrKey.type[recordCurrKey.step] = 0;
                                    recordCurrKey.keyRow[recordCurrKey.step] = row;
                                    recordCurrKey.keyCol[recordCurrKey.step] = col;
                                    recordCurrKey.status[recordCurrKey.step] = 1;
                                    recordCurrKey.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // The pressed flag is set even for repeats so the later release can be
                            // matched.
                            if (isMouse)
                                FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            else
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            break;
                        case WM_KEYUP:
                        case WM_SYSKEYUP:
                            KeyList.EnterDetected(vkCode, ref row, ref col);
                            // A release is recorded only if the other source no longer holds the
                            // key. Example: a key held on the keyboard and also clicked is not
                            // recorded as released when the click ends; that only clears
                            // IsMouseDown.
                            if (isMouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                {
                                    break;
                                }
                            }
                            recordCurrKey.upCnt++;
                            if (recordCurrKey.step < 600)
                            {
                                recordCurrKey.interval[recordCurrKey.step] = delay;
                                recordCurrKey.type[recordCurrKey.step] = 0;
                                recordCurrKey.keyRow[recordCurrKey.step] = row;
                                recordCurrKey.keyCol[recordCurrKey.step] = col;
                                recordCurrKey.status[recordCurrKey.step] = 0;
                                recordCurrKey.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                            break;
                    }
                });
            }
        }
        //自定义键盘消息的回调
        private void OnClickKey(uint delay, byte state, byte row, byte col)
        {
            // Entries from clickKeyboardFIFO already carry row and col, so no table lookup is
            // needed. state 1 is a press and any other value a release. Only IsMouseDown is
            // touched here, while the down/up rules match OnHookKey, so a key held by both sources
            // gives one down step and one up step.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                switch (state)
                {
                    case 1:
                        if (!(FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown || FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown))
                        {
                            recordCurrKey.downCnt++;
                            if (recordCurrKey.step < 600)
                            {
                                recordCurrKey.interval[recordCurrKey.step] = delay;
                                recordCurrKey.keyRow[recordCurrKey.step] = row;
                                recordCurrKey.keyCol[recordCurrKey.step] = col;
                                recordCurrKey.status[recordCurrKey.step] = 1;
                                recordCurrKey.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        break;
                    default:
                        FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                        {
                            break;
                        }

                        recordCurrKey.upCnt++;
                        if (recordCurrKey.step < 600)
                        {
                            recordCurrKey.interval[recordCurrKey.step] = delay;
                            recordCurrKey.keyRow[recordCurrKey.step] = row;
                            recordCurrKey.keyCol[recordCurrKey.step] = col;
                            recordCurrKey.status[recordCurrKey.step] = 0;
                            recordCurrKey.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                        break;
                }
            });
        }
        //鼠标消息的回调
        private void OnClickMouse(uint delay, int state, int mouseButton)
        {
            // Mouse steps are written on the record thread itself, outside Dispatcher.Invoke; only
            // the button highlight runs on the UI thread. There is no pressed check and downCnt
            // and upCnt are left alone, so every mouse entry becomes a step.
            if (recordCurrKey.step < 600)
            {
                recordCurrKey.interval[recordCurrKey.step] = delay;
                recordCurrKey.type[recordCurrKey.step] = 1;
                recordCurrKey.mouseButton[recordCurrKey.step] = (byte)mouseButton;
                recordCurrKey.status[recordCurrKey.step] = (byte)state;
                recordCurrKey.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                switch ((byte)state)
                {
                    case 1:
                        // The button number shifted right by one picks the highlight: 0 or 1 gives
                        // index 0, 2 or 3 gives 1, and 4 or 5 gives 2. LoadedCmd_Execute must have
                        // filled mouseButtons first.
                        mouseButtons[(byte)mouseButton >> 1].IsMouseDown = true;
                        break;
                    default:
                        mouseButtons[(byte)mouseButton >> 1].IsMouseDown = false;
                        break;
                }
            });
        }
        private void ShowProgList(ProgKey prog)
        {
            // Rebuilds ProgList with one ProgStep per step. Every caller checks step > 0 first,
            // because an empty macro throws.
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
            {
                throw new Exception("初始化宏编程界面出错，宏列表无数据");
            }
        }
        /// <summary>
        /// The stored delays start as absolute times from the recording start, and this turns them
        /// into gaps between steps. It walks backwards so each subtraction still reads an untouched
        /// absolute value. Example: 0, 100, 250, 400 become 0, 100, 150, 150. The loop
        /// stops at i = 1, so index 0 keeps its recorded value.
        /// </summary>
        private void ToStepIntervals(ProgKey prog)
        {
            for (int i = prog.step - 1; i > 0; i--)
            {
                prog.interval[i] -= prog.interval[i - 1];
            }
        }
        /// <summary>
        /// Set by CLOSE and cleared by OPEN or by the next stop of recording.
        /// </summary>
        private bool leaveProg = false;
        private void SaveProg()
        {
            // Does nothing unless a device connection is selected. EnabledLevel is lowered on
            // entry and raised again below only when nothing was sent; after a send it stays
            // lowered here.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel mainVm = MainWindowViewModel.Instance;
                mainVm.EnabledLevel--;

                ProgKey _progKey = null;
                // A kept take wins over the stored macro. For a take, RollDelay is raised to at
                // least 1 whether or not repeat is on. For the stored macro, this happens only
                // when repeat is on; otherwise its old rollDelay stays.
                if (recordCurrKey != null && recordCurrKey.step > 0)
                {
                    recordCurrKey.isRoll = IsRoll;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    recordCurrKey.rollDelay = RollDelay;
                    _progKey = recordCurrKey;
                }
                else if (currKey != null && currKey.step >0)
                {
                    currKey.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        currKey.rollDelay = RollDelay;
                    }
                    _progKey = currKey;
                }
                bool isDelayBig = false;
                if (_progKey != null && _progKey.step > 0)
                {
                    // The new macro is put into the shared table before counting so that
                    // UpdateAllStep includes it. The old mode and prog are kept for the rollback.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = _progKey;
                    ushort p = FullKeyProgViewModel.Instance.UpdateAllStep();
                    // UpdateAllStep returns the step total across all keys. Above 600 the new
                    // macro is dropped and the key's previous mode and macro are put back rather
                    // than sent.
                    if (p > 600) //总步数大于600，保存数据不对，要还原
                    {
                        isDelayBig = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        System.Windows.MessageBox.Show("超过最大步数，数据已被丢弃，请重新设置宏", "警告");
                    }
                    else
                    {
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        var dev = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev;
                        // Header packet in the current send slot: fixed bytes 8 and 3 at 0-1, row
                        // at 3, col at 4, the locked value shifted into the high nibble of byte 5
                        // with 1 in its low nibble, and the all-key total p little-endian at
                        // 18-19. Example: p = 300 (0x012C) writes 0x2C then 0x01.
                        dev.sendBuf.data[dev.sendBuf.writeAddr, 0] = 8;
                        dev.sendBuf.data[dev.sendBuf.writeAddr, 1] = 3;
                        dev.sendBuf.data[dev.sendBuf.writeAddr, 18] = (byte)(p & 0xff);
                        dev.sendBuf.data[dev.sendBuf.writeAddr, 19] = (byte)((p >> 8) & 0xff);
                        dev.sendBuf.data[dev.sendBuf.writeAddr, 2] = 0;
                        dev.sendBuf.data[dev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        dev.sendBuf.data[dev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        dev.sendBuf.data[dev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 1);
                        if (_progKey.step > 0)
                        {
                            // The step count and rollDelay are written as little-endian pairs at
                            // 6-7 and 10-11, with isRoll at 8.
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 6] = (byte)(_progKey.step & 0xff);
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 7] = (byte)((_progKey.step >> 8) & 0xff);
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 8] = _progKey.isRoll;
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 10] = (byte)_progKey.rollDelay;
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 11] = (byte)((_progKey.rollDelay >> 8) & 0xff);
                        }
                        // WaitSendBufRoom runs before writeAddr moves, so each slot is advanced
                        // past only once there is room; the index wraps at 512 slots.
                        dev.WaitSendBufRoom();
                        dev.sendBuf.writeAddr++;
                        dev.sendBuf.writeAddr %= 512;
                        int dataPackCnt, dataPackCntRest;
                        // With a divisor of 1 the remainder is 0, so dataPackCnt equals step and
                        // dataPackCntRest is 1, and each step goes out in its own packet. Example:
                        // 5 steps give packets 0 to 4 with one action each.
                        if ((_progKey.step * 1) % 1 == 0)
                        {
                            dataPackCnt = (_progKey.step * 1) / 1;
                            dataPackCntRest = 1;
                        }
                        else
                        {
                            dataPackCnt = (_progKey.step * 1) / 1 + 1;
                            dataPackCntRest = (_progKey.step * 1) % 1;
                        }
                        for (int i = 0; i < dataPackCnt; i++)
                        {
                            // Data packet: fixed bytes 8 and 4 at 0-1, the total packet count at
                            // 3-4, this packet's index at 5-6, the last packet's action count at
                            // 7, col at 8, row at 9 and total steps at 10-11.
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 0] = 8;
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 1] = 4;
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 2] = 0;
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 3] = (byte)(dataPackCnt & 0xff);
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 4] = (byte)((dataPackCnt >> 8) & 0xff);
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 5] = (byte)(i & 0xff);
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 6] = (byte)((i >> 8) & 0xff);
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 7] = (byte)(dataPackCntRest & 0xff);
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 10] = (byte)(_progKey.step & 0xff);
                            dev.sendBuf.data[dev.sendBuf.writeAddr, 11] = (byte)((_progKey.step >> 8) & 0xff);
                            int actionCnt;
                            if (i != dataPackCnt - 1)
                            {
                                actionCnt = 1;
                            }
                            else
                            {
                                actionCnt = dataPackCntRest;
                            }
                            // Each action takes 8 bytes from offset 12: the low 16 bits of the
                            // interval at 12-13, type at 16, then col and row at 17-18 for a key
                            // step or the mouse button at 17 for a mouse step, and status at 19.
                            // Bytes 14-15 are not written here.
                            for (int n = 0; n < actionCnt; n++)
                            {
                                int idx = i * 1 + n;
                                int off = n * 8;
                                dev.sendBuf.data[dev.sendBuf.writeAddr, 12 + off] = (byte)(_progKey.interval[idx] & 0xff);
                                dev.sendBuf.data[dev.sendBuf.writeAddr, 13 + off] = (byte)((_progKey.interval[idx] >> 8) & 0xff);
                                dev.sendBuf.data[dev.sendBuf.writeAddr, 16 + off] = _progKey.type[idx];
                                if (_progKey.type[idx] == 0)
                                {
                                    dev.sendBuf.data[dev.sendBuf.writeAddr, 17 + off] = _progKey.keyCol[idx];
                                    dev.sendBuf.data[dev.sendBuf.writeAddr, 18 + off] = _progKey.keyRow[idx];
                                }
                                else if (_progKey.type[idx] == 1)
                                {
                                    dev.sendBuf.data[dev.sendBuf.writeAddr, 17 + off] = _progKey.mouseButton[idx];
                                }
                                dev.sendBuf.data[dev.sendBuf.writeAddr, 19 + off] = _progKey.status[idx];
                            }
                            dev.WaitSendBufRoom();
                            dev.sendBuf.writeAddr++;
                            dev.sendBuf.writeAddr %= 512;
                        }
                        // Refreshes the saved key's display from the updated table once all
                        // packets are queued.
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    isDelayBig = true;
                }
                // The level is raised only while it is still below zero, so this path never lifts
                // it above zero.
                if (isDelayBig && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel restoreVm = MainWindowViewModel.Instance;
                    restoreVm.EnabledLevel++;
                }
            }
        }
        private void StartRecordThread()
        {
            // The event starts unset, so the new thread blocks until recording begins; the thread
            // runs at Highest priority.
            evWaitRecord = new ManualResetEvent(false);
            thread = new Thread(RecordLoop);
            thread.Priority = ThreadPriority.Highest;
            thread.Start();
        }
        private ManualResetEvent evWaitRecord;
        private Thread thread;
        /// <summary>
        /// Runs forever on the record thread. Each pass waits on evWaitRecord and copies hook to a
        /// local, so a stop during the pass cannot null it mid-read. It then takes at most one
        /// entry from each of hookFIFO, clickKeyboardFIFO and clickMouseFIFO, in that order. A ring
        /// is empty when readAddr equals writeAddr, and readAddr moves only after the handler
        /// returns, wrapping at MAX_PROG_STEP.
        /// </summary>
        private void RecordLoop()
        {
            while (true)
            {
                evWaitRecord.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's wParam is passed as the message and its hwnd field as
                            // the vkCode.
                            OnHookKey(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        OnClickKey(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The row field carries the mouse button, as ProgMouseCmd_Execute writes
                        // it.
                        OnClickMouse(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The thread sleeps 1 ms only when all three rings are empty, so a backlog is
                    // drained without pauses.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

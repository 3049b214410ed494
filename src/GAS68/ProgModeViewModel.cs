/*
 * Records a macro for the key selected in FullKeyProgViewModel and uploads it to the connected
 * device over HID. While IsRecording is true, a Hook writes keyboard events and ProgMouseCmd
 * writes on-screen mouse clicks into ring buffers. A worker thread, gated by mre, drains those
 * buffers through HandleHookCall, HandleBtnCall and HandleMouseCall into pkNow, doing its UI work
 * through the dispatcher. When recording stops, the step times become intervals and are shown in
 * ProgList; SAVE packs the chosen ProgKey into the device send buffer. PageCmd OPEN must run
 * before recording starts, because it creates the worker thread and the gate.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.GAS68
{
    /// <summary>
    /// The view model is reached through Instance; the press and mouse flags it reads and writes
    /// live in FullKeyProgViewModel.Instance.pkb, and the stored macros live in
    /// NavigationViewModel.Instance.fullKeyProg.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; the public setter can replace it, and the next get creates a
        /// new instance only if it has been set to null.
        /// </summary>
        private static ProgModeViewModel _instance = null;
        private ObservableCollection<ProgStep> _progList;
        private ushort _rollDelay = 30;
        private bool _IsMouseHookStop;
        /// <summary>
        /// Value 1 turns the roll setting on and 0 turns it off; SaveProg copies it into the
        /// ProgKey and sends it in byte 8 of the header packet.
        /// </summary>
        private byte _isRoll = 0;
        private bool _isRightOpen = false;
        private string _totalDelay = "";
        private bool _isTipShow = false;
        private bool _progFullTipShow = false;
        /// <summary>
        /// Set by PageCmd CLOSE so that stopping a recording after the page closed does not load
        /// the recorded steps into ProgList; the IsRecording setter and OPEN clear it again.
        /// </summary>
        private bool _isClosed = false;
        private bool _isRecording = false;
        private RelayCommand _rightMenuOpen;
        private RelayCommand _progMouseCmd;
        /// <summary>
        /// Three on-screen buttons indexed by their AppCol, filled in LoadedCmd_Execute and lit by
        /// HandleMouseCall at index button &gt;&gt; 1.
        /// </summary>
        private UserControl.ProgKeyboardButton[] progBtn;
        /// <summary>
        /// Non-null only while recording; the worker thread and ProgMouseCmd_Execute both test it
        /// before touching its FIFOs.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// The macro already stored for the current key, taken through Clone() on OPEN; it is the
        /// fallback when a new recording is empty or unbalanced.
        /// </summary>
        private ProgKey pkPrev = null;
        /// <summary>
        /// The macro being recorded, created with room for 600 steps when recording starts; it is
        /// null between OPEN and the first recording.
        /// </summary>
        private ProgKey pkNow = null;
        private Thread taskThread = null;
        /// <summary>
        /// Starts unsignaled; Set when recording starts and Reset when it stops, so the worker
        /// thread blocks in WaitOne while nothing is recorded.
        /// </summary>
        private ManualResetEvent mre = null;

        public static ProgModeViewModel Instance
        {
            set { _instance = value; }
            get
            {
                // The instance is created lazily on first read, with no locking.
                if (_instance == null)
                {
                    _instance = new ProgModeViewModel();
                }
                return _instance;
            }
        }
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }
        public ObservableCollection<ProgStep> ProgList { get => _progList; set { _progList = value; NotifyPropertyChanged("ProgList"); } }

        public bool IsMouseHookStop { get => _IsMouseHookStop; set { _IsMouseHookStop = value; } }

        /// <summary>
        /// Setting 1 while RollDelay is 0 puts RollDelay back to 30, so turning the setting on
        /// never leaves a zero delay.
        /// </summary>
        public byte IsRoll
        {
            get => _isRoll;
            set
            {
                _isRoll = value;
                if (_isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                NotifyPropertyChanged("IsRoll");
            }
        }
        public ushort RollDelay
        {
            get => _rollDelay;
            set
            {
                _rollDelay = Convert.ToUInt16(value);
                NotifyPropertyChanged("RollDelay");
            }
        }            //循环延迟
        public bool IsRightOpen { get => _isRightOpen; set { _isRightOpen = value; NotifyPropertyChanged("IsRightOpen"); } }
        public string TotalDelay { get => _totalDelay; set { _totalDelay = value; NotifyPropertyChanged("TotalDelay"); } }
        public bool IsTipShow { get => _isTipShow; set { _isTipShow = value; NotifyPropertyChanged("IsTipShow"); } }
        public bool ProgFullTipShow { get => _progFullTipShow; set { _progFullTipShow = value; NotifyPropertyChanged("ProgFullTipShow"); } }
        /// <summary>
        /// The setter acts only on a real change, so setting false while already false, as
        /// UnloadedCmd_Execute may do, does nothing.
        /// </summary>
        public bool IsRecording
        {
            get => _isRecording;
            set
            {
                if (_isRecording != value)
                {
                    _isRecording = value;
                    if (_isRecording)
                    {
                        // Starting a recording discards the old list and the key flags, and begins
                        // a fresh 600-step ProgKey.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        pkNow = new ProgKey(600);

                        //开启钩子前先通知下位机
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook is created only after the device has been told, and the worker
                        // is released only after the hook exists.
                        hook = new Hook(HookMode.KB);
                        mre.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The gate is reset before the hook is cleared, so the worker parks at
                            // its next WaitOne instead of picking up a new hook.
                            mre.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        //结束钩子后通知下位机                        
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        if (!_isClosed)
                        {
                            // The new recording is kept only if it has steps and every recorded
                            // press has a matching release (downCnt <= upCnt); for example,
                            // stopping while one key is still held gives downCnt 3 and upCnt 2, so
                            // the list falls back to pkPrev.
                            if (pkNow.step > 0 && pkNow.downCnt <= pkNow.upCnt)
                            {
                                // Step times are turned into intervals once, here, before the
                                // steps go into the list; SaveProg sends pkNow without converting
                                // it again.
                                ClacInterval();
                                LoadPkIntoList(pkNow);
                                FullKeyProgViewModel.Instance.ProgFlagInit(pkNow);
                            }
                            else if (pkPrev.step > 0)
                            {
                                LoadPkIntoList(pkPrev);
                                FullKeyProgViewModel.Instance.ProgFlagInit(pkPrev);
                            }

                        }
                        else
                        {
                            _isClosed = false;
                        }
                        // Runs whether or not the page was closed, so no key stays marked as
                        // pressed after recording ends.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    NotifyPropertyChanged("IsRecording");
                }
            }
        }

        public RelayCommand RightMenuOpen
        {
            get { return _rightMenuOpen; }
            set { _rightMenuOpen = value; }
        }
        /// <summary>
        /// The delay panel opens only outside recording and only when there are steps to change;
        /// TotalDelay starts empty each time.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = string.Empty;
                IsRightOpen = true;
            }
        }
        public RelayCommand ProgMouseCmd
        {
            get => _progMouseCmd; set { _progMouseCmd = value; }
        }
        /// <summary>
        /// The parameter is a "state,index" string; for example, "1,2" queues a state-1 event for
        /// button index 2, timed by the hook's progTim. Nothing is queued when no recording is
        /// running. The write slot wraps at MAX_PROG_STEP.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] s = parameter.ToString().Split(',');
                byte state = Convert.ToByte(s[0]);
                byte index = Convert.ToByte(s[1]);
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = index;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        /// <summary>
        /// Every child of the Grid must be a ProgKeyboardButton with an AppCol from 0 to 2, or the
        /// cast or the array index throws. Loading then runs the same OPEN path as the page
        /// command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (progBtn == null)
            {
                progBtn = new UserControl.ProgKeyboardButton[3];
            }
            foreach (UserControl.ProgKeyboardButton btn in (parameter as Grid).Children)
            {
                progBtn[btn.AppCol] = btn;
            }
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Stopping the recording first notifies the device and clears the key flags, then the
        /// selection, panel, list and roll setting are reset.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            if (IsRightOpen == true)
            {
                IsRightOpen = false;
            }
            if (ProgList.Count > 0)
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
            // The command string is parsed case-insensitively into ProgModePageCmd; a string that
            // is not a member makes Enum.Parse throw.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), ((string)parameter), true))
            {
                case ProgModePageCmd.OPEN:
                    _isClosed = false;
                    // The key is addressed by FullKeyProgViewModel's current physical row and
                    // column, so that selection must be set before OPEN.
                    pkPrev = NavigationViewModel.Instance.fullKeyProg.key[
                                FullKeyProgViewModel.Instance.curPhyRow,
                                FullKeyProgViewModel.Instance.curPhyCol
                             ].prog.Clone();
                    pkNow = null;

                    // The list and roll settings are restored only when the stored macro has
                    // steps; otherwise they keep their current values.
                    if (pkPrev.step > 0)
                    {
                        LoadPkIntoList(pkPrev);
                        IsRoll = pkPrev.isRoll;
                        RollDelay = pkPrev.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(pkPrev);
                    }

                    // The worker thread and its gate are created once per view model and are
                    // reused by later OPENs.
                    if (taskThread == null)
                    {
                        TaskThreadInit();
                    }
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    SaveProg();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    _isClosed = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    // The first step gets "0" and every later step gets the panel's value; for
                    // example, 3 steps with TotalDelay "50" become "0", "50", "50".
                    if (ProgList.Count > 0)
                    {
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
            }
        }

        /// <summary>
        /// Keyboard events arrive with type as the event code and vk as the key code. Only the low
        /// byte of vk indexes KeyList.VK_TO_INDEX, and a row or column of 0xFF means the key has no
        /// position and is dropped. The recording work runs synchronously on the UI thread, so the
        /// pkb flags and ProgFullTipShow change there, and the worker keeps event order by waiting
        /// for each call.
        /// </summary>
        private void HandleHookCall(uint dly, int type, int vk, bool isMouse)
        {
            if ((vk & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte keyRow, keyCol;
                keyRow = KeyList.VK_TO_INDEX[vk & 0xFF, 0];
                keyCol = KeyList.VK_TO_INDEX[vk & 0xFF, 1];
                if (keyRow != 0xFF && keyCol != 0xFF)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        //两种情况拒绝操作：
                        //第一种：按键已经按下但鼠标没有释放抬起；
                        //第二种：按键已经按下但极客状态机没反馈按键抬起;
                        //情形会发生在循环宏中！
                        if (type == 0x100 || type == 0x104)
                        {
                            KeyList.EnterDetected(vk, ref keyRow, ref keyCol);
                            // A press is recorded only if the key is not already held from either
                            // source, so repeated presses of a held key add no steps.
                            if (!FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsMouseDown)
                            {
                                // downCnt counts the press even when the 600-step limit is
                                // reached, so the balance test used at stop time still sees it.
                                pkNow.downCnt++;
                                if (pkNow.step < 600)
                                {
                                    pkNow.interval[pkNow.step] = dly;
                                    pkNow.type[pkNow.step] = 0;
                                    pkNow.keyRow[pkNow.step] = keyRow;
                                    pkNow.keyCol[pkNow.step] = keyCol;
                                    pkNow.status[pkNow.step] = 1;
                                    pkNow.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // The flag is set after the check, so a key held through both the
                            // keyboard and the mouse is recorded once.
                            if (isMouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsMouseDown = true;
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = true;
                            }
                        }
                        else if (type == 0x101 || type == 0x105)
                        {
                            KeyList.EnterDetected(vk, ref keyRow, ref keyCol);
                            // A release clears only its own source's flag; if the other source
                            // still holds the key, it returns without recording, so the up step is
                            // written only when both sources have let go.
                            if (isMouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsMouseDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsMouseDown)
                                {
                                    return;
                                }
                            }


                            pkNow.upCnt++;
                            if (pkNow.step < 600)
                            {
                                pkNow.interval[pkNow.step] = dly;
                                pkNow.type[pkNow.step] = 0;
                                pkNow.keyRow[pkNow.step] = keyRow;
                                pkNow.keyCol[pkNow.step] = keyCol;
                                pkNow.status[pkNow.step] = 0;
                                pkNow.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }

                    });
                }
            }
        }

        /// <summary>
        /// Handles on-screen key presses from clickKeyboardFIFO with the same press and release
        /// rules as HandleHookCall. It uses IsMouseDown as this source's flag and gives the
        /// button's row and column directly, with no lookup.
        /// </summary>
        private void HandleBtnCall(uint dly, byte state, byte btnRow, byte btnCol)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    if (!FullKeyProgViewModel.Instance.pkb[btnRow, btnCol].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[btnRow, btnCol].IsMouseDown)
                    {
                        pkNow.downCnt++;
                        if (pkNow.step < 600)
                        {
                            pkNow.interval[pkNow.step] = dly;
                            pkNow.keyRow[pkNow.step] = btnRow;
                            pkNow.keyCol[pkNow.step] = btnCol;
                            pkNow.status[pkNow.step] = 1;
                            pkNow.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    FullKeyProgViewModel.Instance.pkb[btnRow, btnCol].IsMouseDown = true;
                }

                else
                {
                    FullKeyProgViewModel.Instance.pkb[btnRow, btnCol].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[btnRow, btnCol].IsKeyDown)
                    {
                        return;
                    }
                    pkNow.upCnt++;
                    if (pkNow.step < 600)
                    {
                        pkNow.interval[pkNow.step] = dly;
                        pkNow.keyRow[pkNow.step] = btnRow;
                        pkNow.keyCol[pkNow.step] = btnCol;
                        pkNow.status[pkNow.step] = 0;
                        pkNow.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }

            });
        }
        /// <summary>
        /// Records a mouse step as type 1 with its button and state and no key position. The step
        /// is written on the worker thread before the dispatcher call. The button lights
        /// progBtn[button &gt;&gt; 1]; for example, button 4 lights index 2 and buttons 0 and 1
        /// both light index 0.
        /// </summary>
        private void HandleMouseCall(uint dly, int state, int button)
        {
            if (pkNow.step < 600)
            {
                pkNow.interval[pkNow.step] = dly;
                pkNow.type[pkNow.step] = 1;
                pkNow.mouseButton[pkNow.step] = (byte)button;
                pkNow.status[pkNow.step] = (byte)state;
                pkNow.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)state == 1)
                {
                    progBtn[(byte)button >> 1].IsMouseDown = true;
                }
                else
                {
                    progBtn[(byte)button >> 1].IsMouseDown = false;
                }

            });
        }
        /// <summary>
        /// Rebuilds ProgList with one ProgStep per step of pk; it throws if pk has no steps, which
        /// is why every caller checks step &gt; 0 first.
        /// </summary>
        private void LoadPkIntoList(ProgKey pk)
        {
            if (pk.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < pk.step; i++)
                {
                    ProgList.Add(new ProgStep(pk, i));
                }
            }
            else
            {
                throw new Exception("步骤数为0");
            }
        }
        /// <summary>
        /// Turns step times into gaps in place, working from the end so that each subtraction still
        /// sees the previous step's original value. For example, [100, 250, 400] becomes [100, 150,
        /// 150]; the first entry is left unchanged.
        /// </summary>
        private void ClacInterval()
        {
            for (int i = pkNow.step - 1; i > 0; i--)
            {
                pkNow.interval[i] -= pkNow.interval[i - 1];
            }
        }


        /// <summary>
        /// Runs only while a device connection is selected. EnabledLevel is decremented on entry
        /// and incremented back here only when nothing was sent.
        /// </summary>
        private void SaveProg()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey pk = null;
                // A balanced new recording is preferred; its RollDelay is raised to at least 1, so
                // 0 becomes 1.
                if (pkNow != null && pkNow.step > 0 && pkNow.downCnt <= pkNow.upCnt)
                {
                    pkNow.isRoll = IsRoll;
                    if (RollDelay < 1) RollDelay = 1;
                    pkNow.rollDelay = RollDelay;
                    pk = pkNow;
                }
                else if (pkPrev != null && pkPrev.step > 0)
                {
                    pkPrev.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1) RollDelay = 1;
                        pkPrev.rollDelay = RollDelay;
                    }
                    pk = pkPrev;
                }
                bool needRead = false;
                if (pk != null && pk.step > 0)
                {
                    {
                        byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                        ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                        // The macro is installed into the shared table first, because
                        // UpdateAllStep returns the step total across all keys, and the limit
                        // applies to that total.
                        NavigationViewModel.Instance.fullKeyProg.key[
                            FullKeyProgViewModel.Instance.curPhyRow,
                            FullKeyProgViewModel.Instance.curPhyCol
                            ].mode = (byte)KeyFuncMode.MACRO;
                        NavigationViewModel.Instance.fullKeyProg.key[
                            FullKeyProgViewModel.Instance.curPhyRow,
                            FullKeyProgViewModel.Instance.curPhyCol
                            ].prog = pk;
                        ushort progLen = FullKeyProgViewModel.Instance.UpdateAllStep();
                        // If the total goes over 600, the old mode and macro are put back and the
                        // totals recomputed, so the table matches what the device has; nothing is
                        // sent.
                        if (progLen > 600)
                        {
                            needRead = true;
                            NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                            NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                            FullKeyProgViewModel.Instance.UpdateAllStep();
                            MessageBox.Show("宏步骤总数超过600，配置无效", "提示");
                        }
                        else
                        {
                            // The key's modifier and media settings are reset before it is sent as
                            // a macro key.
                            FullKeyProgViewModel.Instance.Key_ModReset(
                                FullKeyProgViewModel.Instance.curPhyRow,
                                FullKeyProgViewModel.Instance.curPhyCol);
                            FullKeyProgViewModel.Instance.Key_MediaReset(
                                FullKeyProgViewModel.Instance.curPhyRow,
                                FullKeyProgViewModel.Instance.curPhyCol);
                            // The header packet is built in the send-buffer slot at writeAddr.
                            // 16-bit values are stored low byte first; for example, a progLen of
                            // 300 (0x012C) puts 0x2C in byte 18 and 0x01 in byte 19. Byte 3 holds
                            // the row, byte 4 the column, and byte 5 holds the lock state in the
                            // upper nibble with the MACRO mode value in the lower bits.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)progLen;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(progLen >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | ((byte)KeyFuncMode.MACRO));
                            if (pk.step > 0)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)pk.step;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(pk.step >> 8);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = pk.isRoll;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(pk.rollDelay);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(pk.rollDelay >> 8);
                            }
                            // The code waits for room before advancing writeAddr, and the slot
                            // index wraps within the 512-slot ring.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                            int PROG_PACK_TIMES, lastTimes;
                            // With a divisor of 1, the packet count equals the step count and the
                            // last packet carries one step; for example, 5 steps give packets 0 to
                            // 4, each with one step.
                            if (pk.step % 1 == 0)
                            {
                                PROG_PACK_TIMES = pk.step / 1;
                                lastTimes = 1;
                            }
                            else
                            {
                                PROG_PACK_TIMES = pk.step / 1 + 1;
                                lastTimes = pk.step % 1;
                            }

                            for (int i = 0; i < PROG_PACK_TIMES; i++)
                            {
                                // Each data packet repeats the packet count (bytes 3 and 4), its
                                // own index (bytes 5 and 6), the column and row (bytes 8 and 9,
                                // the reverse of the header's order) and the step count (bytes 10
                                // and 11).
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x04;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)PROG_PACK_TIMES;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(PROG_PACK_TIMES >> 8);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)lastTimes;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(pk.step);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(pk.step >> 8);
                                int len;
                                if (i != PROG_PACK_TIMES - 1)
                                {
                                    len = 1;
                                }
                                else
                                {
                                    len = lastTimes;
                                }
                                // Each step takes 8 bytes starting at byte 12. Bytes 12 and 13
                                // hold bits 0 to 15 of the interval, byte 16 the type, byte 17 the
                                // column for keys or the button for mouse steps, byte 18 the row
                                // for keys only, and byte 19 the status.
                                for (int j = 0; j < len; j++)
                                {
                                    int realIndex = i * 1 + j;
                                    int finalPos = j * 8;
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + finalPos] = (byte)pk.interval[realIndex];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + finalPos] = (byte)(pk.interval[realIndex] >> 8);
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + finalPos] = pk.type[realIndex];
                                    if (pk.type[realIndex] == 0)//key
                                    {
                                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + finalPos] = pk.keyCol[realIndex];
                                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + finalPos] = pk.keyRow[realIndex];
                                    }
                                    else if (pk.type[realIndex] == 1)
                                    {
                                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + finalPos] = pk.mouseButton[realIndex];
                                    }
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + finalPos] = pk.status[realIndex];
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                                // 0x200 is the same 512-slot wrap used after the header.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
                            }
                            // After all packets are queued, the key's display is refreshed for the
                            // current row and column.
                            FullKeyProgViewModel.Instance.ReloadKey(
                                FullKeyProgViewModel.Instance.curPhyRow,
                                FullKeyProgViewModel.Instance.curPhyCol);
                        }
                    }
                }
                else
                {
                    needRead = true;
                }
                if (needRead && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }

            }

        }

        /// <summary>
        /// The gate starts closed, so the thread runs at highest priority only once a recording
        /// releases it.
        /// </summary>
        private void TaskThreadInit()
        {
            mre = new ManualResetEvent(false);
            taskThread = new Thread(TaskThreadProc);
            taskThread.Priority = ThreadPriority.Highest;
            taskThread.Start();
        }

        /// <summary>
        /// Each pass waits on the gate, takes the current hook into a local, and drains at most one
        /// entry from each of the three ring buffers in turn, so no source starves the others. A
        /// buffer is empty when its read and write addresses are equal, and each read address wraps
        /// at MAX_PROG_STEP after its entry is handled.
        /// </summary>
        private void TaskThreadProc()
        {
            while (true)
            {
                mre.WaitOne();
                // Holding a local reference means the pass keeps working on one hook even if
                // IsRecording clears the field during it.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are keyboard events; wParam is passed as the event code
                        // and hwnd as the key code.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            HandleHookCall(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {

                            }
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        HandleBtnCall(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                      hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                      hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                      hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        HandleMouseCall(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                                              hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                                              hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);

                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The one-millisecond sleep runs only when all three buffers are empty, so a
                    // backlog is drained without pause.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr &&
                        hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr &&
                        hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }

            }
        }
    }
}

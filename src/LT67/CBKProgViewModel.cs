/*
 * Records a key and mouse macro for one combo key and writes it to the connected keyboard. While
 * recording is on, a hook fills three ring buffers, and a high-priority worker thread (MainLoop)
 * drains them into the ProgKey in pk, one entry per buffer per pass. The UI-facing parts run
 * through the dispatcher, and ProgList is rebuilt from a ProgKey for display. On SAVE, the chosen
 * macro is put into NavigationViewModel's cbkProg entry for the selected combo key and checked
 * against the 600-step total. It is then sent as a series of packets through the device's
 * 512-entry send ring. The ManualResetEvent ThreadStop is the only switch between the recording
 * setter and the worker thread: set lets it run, reset parks it.
 */
using RenraDex.Keyboard.Class;
using RenraDex.Helpers;
using RenraDex.UserControl;

using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;

namespace RenraDex.Keyboard.LT67
{
    public class CBKProgViewModel : ViewModelBase
    {
        #region Singleton

        private static CBKProgViewModel instance;
        /// <summary>
        /// The getter creates the instance on first use, and the public setter lets another
        /// instance replace it.
        /// </summary>
        public static CBKProgViewModel Instance
        {
            get { if (instance == null) instance = new CBKProgViewModel(); return instance; }
            set { instance = value; }
        }

        #endregion

        /// <summary>
        /// Set by the CLOSE page command so the next stop of recording skips rebuilding ProgList
        /// from the captured data; the stop path clears it again.
        /// </summary>
        private bool isClose;
        /// <summary>
        /// Three on-screen buttons indexed by their AppCol, filled in LoadedCmd_Execute and lit by
        /// Proc_MOUSE_ROLL.
        /// </summary>
        private UserControl.ProgKeyboardButton[] progKeyboardButtons;
        /// <summary>
        /// Non-null only while recording. MainLoop copies it into a local once per pass.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// A clone of the macro already stored for the selected combo key, or an empty ProgKey;
        /// shown when nothing new was captured.
        /// </summary>
        private ProgKey held_prog;
        /// <summary>
        /// The macro being captured. OPEN sets it to null, and starting a recording replaces it
        /// with a fresh 600-step ProgKey.
        /// </summary>
        private ProgKey pk;
        private Thread thread;
        /// <summary>
        /// Created unsignaled in StartSubThread; MainLoop blocks on it, so it must exist before
        /// IsRecording is first set to true.
        /// </summary>
        private ManualResetEvent ThreadStop;

        public CBKProgViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        private ObservableCollection<ProgStep> _progList;
        public ObservableCollection<ProgStep> ProgList
        {
            get { return _progList; }
            set { _progList = value; OnPropertyChanged("ProgList"); }
        }

        private bool _isMouseHookStop;
        public bool IsMouseHookStop
        {
            get { return _isMouseHookStop; }
            set { _isMouseHookStop = value; }
        }

        private byte _isRoll;
        public byte IsRoll
        {
            get { return _isRoll; }
            set
            {
                _isRoll = value;
                // Turning roll on with a zero delay puts the delay back to 30, so roll is never
                // enabled with no delay.
                if (_isRoll == 1 && RollDelay == 0) RollDelay = 30;
                OnPropertyChanged("IsRoll");
            }
        }

        /// <summary>
        /// Defaults to 1; UnloadedCmd_Execute puts it back to 1 if it was cleared.
        /// </summary>
        private byte _isComboMode = 1;
        public byte IsComboMode
        {
            get { return _isComboMode; }
            set { _isComboMode = value; OnPropertyChanged("IsComboMode"); }
        }

        private UInt16 _rollDelay = 30;
        public UInt16 RollDelay
        {
            get { return _rollDelay; }
            set { _rollDelay = Convert.ToUInt16(value); OnPropertyChanged("RollDelay"); }
        }

        private bool _isRightOpen;
        public bool IsRightOpen
        {
            get { return _isRightOpen; }
            set { _isRightOpen = value; OnPropertyChanged("IsRightOpen"); }
        }

        private string _totalDelay = "";
        public string TotalDelay
        {
            get { return _totalDelay; }
            set { _totalDelay = value; OnPropertyChanged("TotalDelay"); }
        }

        private bool _isTipShow;
        public bool IsTipShow
        {
            get { return _isTipShow; }
            set { _isTipShow = value; OnPropertyChanged("IsTipShow"); }
        }

        private bool _progFullTipShow;
        public bool ProgFullTipShow
        {
            get { return _progFullTipShow; }
            set { _progFullTipShow = value; OnPropertyChanged("ProgFullTipShow"); }
        }

        private bool _isRecording;
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                // The equality check makes a repeated assignment do nothing. OPEN relies on this
                // when it sets false before a recording has started.
                if (_isRecording != value)
                {
                    _isRecording = value;
                    if (_isRecording)
                    {
                        // Starting clears the displayed list and gives pk room for 600 steps. The
                        // device is then told the hook is opening, the keyboard hook is created,
                        // and the worker thread is released.
                        if (ProgList.Count > 0) ProgList.Clear();
                        pk = new ProgKey(600);
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();

                        hook = new Hook(HookMode.KB);
                        ThreadStop.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The event is reset before the hook is cleared so MainLoop stops
                            // waking up. MainLoop reads hook once per pass, so a pass already
                            // running finishes on its own copy and the next one sees null.
                            ThreadStop.Reset();
                            hook.HookClear(); hook = null;
                        }

                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

                        // When stopping without CLOSE, a capture is shown only if it has steps and
                        // every down has a matching up (downCnt <= upCnt). In that case its
                        // timestamps are first turned into gaps. Otherwise the stored macro is
                        // shown again.
                        if (!isClose)
                        {
                            if (pk.step > 0 && pk.downCnt <= pk.upCnt)
                            {
                                TimeCvt();
                                GenProgList(pk);
                            }
                            else if (held_prog.step > 0) GenProgList(held_prog);
                        }
                        else isClose = false;

                        // Pressed-state flags on the combo key page are cleared so the next
                        // recording does not treat keys as still held.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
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
        /// The delay menu opens only for a finished, non-empty list. TotalDelay is blanked so the
        /// menu starts empty.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "";
                IsRightOpen = true;
            }
        }

        private RelayCommand _progMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get { return _progMouseCmd; }
            set { _progMouseCmd = value; }
        }

        /// <summary>
        /// The parameter is read as "state,row". It is pushed into the hook's mouse FIFO with the
        /// hook timer's current delay, so a click on an on-screen button is recorded like a mouse
        /// event. The write index wraps at MAX_PROG_STEP, so it shares the ring rules MainLoop
        /// reads with.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] strs = parameter.ToString().Split(new char[] { ',' });
                byte state = Convert.ToByte(strs[0]);
                byte row = Convert.ToByte(strs[1]);

                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
           
        }

        /// <summary>
        /// Every child of the Grid must be a ProgKeyboardButton; each is stored at the slot of its
        /// AppCol in a three-slot array. The page is then opened through the OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (progKeyboardButtons == null) progKeyboardButtons = new UserControl.ProgKeyboardButton[3];
            foreach (var child in (parameter as Grid).Children)
            {
                ProgKeyboardButton pkb = (ProgKeyboardButton)child;
                progKeyboardButtons[pkb.AppCol] = pkb;
            }
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Setting IsRecording to false runs the full stop path first: the hook is cleared and the
        /// device is told. After that, the list, the delay menu, and roll and combo are reset to
        /// their defaults.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            if (IsRightOpen) IsRightOpen = false;
            if (ProgList.Count > 0) ProgList.Clear();
            if (IsRoll == 1) IsRoll = 0;
            if (IsComboMode == 0) IsComboMode = 1;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command string is parsed case-insensitively into ProgModePageCmd. A string that
            // names no value makes Enum.Parse throw.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    IsRecording = false;
                    isClose = false;
                    // The stored macro is used only if the key is in PROG mode and has steps. It
                    // is cloned, so on-screen changes reach cbkProg only when SAVE assigns it
                    // back.
                    if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG && NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                        held_prog = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();// 获取上次设置，显示在前端
                    else held_prog = new ProgKey();

                    pk = null; // 重置录制的宏按键,开始录制就为空

                    // IsRoll is set before RollDelay, so the stored rollDelay wins over the 30
                    // that the IsRoll setter may put in. For example, a stored isRoll 1 with
                    // rollDelay 0 ends with RollDelay 0.
                    if (held_prog != null && held_prog.step > 0)
                    {
                        GenProgList(held_prog);
                        IsRoll = held_prog.isRoll;
                        RollDelay = held_prog.rollDelay;
                        IsComboMode = held_prog.isComboMode;
                    }

                    // The worker thread is started once and then kept; later OPENs only release or
                    // park it through IsRecording.
                    if (thread == null) StartSubThread();
                    IsEnabled = true;
                    // Recording starts on its own only when there is no stored macro to show.
                    if (ProgList.Count == 0) IsRecording = true;
                    break;
                case ProgModePageCmd.SAVE:
                    SetCBKTriggerKey();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    // Only marks the page closed. The following IsRecording = false, such as from
                    // unloading, reads this flag.
                    isClose = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step gets the fixed value "4800" and every later step gets the
                        // text typed into TotalDelay.
                        ProgList[0].Interval = "4800";
                        for (int i = 1; i < ProgList.Count; i++) ProgList[i].Interval = TotalDelay;
                    }
                    IsRightOpen = false;
                    break;
                case ProgModePageCmd.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
            }

        }

        /// <summary>
        /// The low byte of vkCode indexes VK_TO_INDEX for a row and column. A code past the table,
        /// or a 255 in either cell, is dropped before any state changes.
        /// </summary>
        private void Proc_KEY_xxx(uint delay, int wParam, int vkCode, bool isMouse)
        {
            if ((vkCode & 0xFF) >= KeyList.VK_TO_INDEX.GetLength(0)) return;
            byte row = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
            byte col = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
            if (row == 255 || col == 255) return;

            // The work runs inside a dispatcher action. The pressed flags and ProgFullTipShow are
            // UI-bound, and Invoke blocks MainLoop until it is done, so events are applied in FIFO
            // order.
            Action act = new Action(() =>
            {
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    // EnterDetected can change row and col through ref, so the held check and the
                    // step use the adjusted cell, not the one from the table.
                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    // A down is recorded only if the cell is not already held by key or mouse.
                    // Repeated downs while held therefore add no steps, but still set the flag.
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        // downCnt counts every recorded down even past the 600-step cap. The
                        // downCnt <= upCnt check in the stop and save paths uses these counts to
                        // find a key still held.
                        pk.downCnt++;
                        if (pk.step < 600)
                        {
                            pk.interval[pk.step] = delay;
                            pk.type[pk.step] = 0;
                            pk.keyRow[pk.step] = row;
                            pk.keyCol[pk.step] = col;
                            pk.status[pk.step] = 1;
                            pk.step++;
                        }
                        else ProgFullTipShow = true;
                    }
                    // The flag is kept per source, so the same cell can be held by the keyboard
                    // and by a mouse click at once.
                    if (isMouse) ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                    else ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;

                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    // An up clears only its own source's flag. If the other source still holds the
                    // cell, no up step is recorded, so each cell gives one down and one up step.
                    if (isMouse)
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                        if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) return;
                    }
                    else
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        if (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown) return;
                    }

                    pk.upCnt++;
                    if (pk.step < 600)
                    {
                        // delay is stored as a raw timestamp here; TimeCvt later turns these
                        // values into gaps between steps.
                        pk.interval[pk.step] = delay;
                        pk.type[pk.step] = 0;
                        pk.keyRow[pk.step] = row;
                        pk.keyCol[pk.step] = col;
                        pk.status[pk.step] = 0;
                        pk.step++;
                    }
                    else ProgFullTipShow = true;
                }
            });
            App.Current.Dispatcher.Invoke(act);
        }

        /// <summary>
        /// Handles clicks from the hook's clickKeyboard FIFO, where row and column arrive already
        /// resolved. It uses the same held-flag rules as Proc_KEY_xxx but only with the mouse flag.
        /// It does not write the type slot.
        /// </summary>
        private void Proc_MOUSE_CLICK(uint delay, byte state, byte row, byte col)
        {
            Action act = new Action(() =>
            {
                if (state == 1)
                {
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        pk.downCnt++;
                        if (pk.step < 600)
                        {
                            pk.interval[pk.step] = delay;
                            pk.keyRow[pk.step] = row;
                            pk.keyCol[pk.step] = col;
                            pk.status[pk.step] = 1;
                            pk.step++;
                        }
                        else ProgFullTipShow = true;
                    }

                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) return;

                    pk.upCnt++;
                    if (pk.step < 600)
                    {
                        pk.interval[pk.step] = delay;
                        pk.keyRow[pk.step] = row;
                        pk.keyCol[pk.step] = col;
                        pk.status[pk.step] = 0;
                        pk.step++;
                    }
                    else ProgFullTipShow = true;
                }
            });
            App.Current.Dispatcher.Invoke(act);
        }

        /// <summary>
        /// Mouse FIFO entries are stored as type 1 steps, with row as mouseButton and state as
        /// status. Unlike the other handlers, pk is written on the worker thread and only the
        /// button highlight goes through the dispatcher.
        /// </summary>
        private void Proc_MOUSE_ROLL(uint delay, int state, int row)
        {
            if (pk.step < 600)
            {
                pk.interval[pk.step] = delay;
                pk.type[pk.step] = 1;
                pk.mouseButton[pk.step] = (byte)row;
                pk.status[pk.step] = (byte)state;
                pk.step++;
            }
            else ProgFullTipShow = true;

            Action act = new Action(() =>
            {
                // row >> 1 maps two row values to each of the three on-screen buttons. For
                // example, rows 2 and 3 both light button 1.
                if ((byte)state == 1) progKeyboardButtons[(byte)row >> 1].IsMouseDown = true;
                else progKeyboardButtons[(byte)row >> 1].IsMouseDown = false;
            });
            App.Current.Dispatcher.Invoke(act);
        }

        /// <summary>
        /// Replaces the list with one ProgStep per captured step. Callers check step &gt; 0 first,
        /// since an empty macro throws "Step Empty".
        /// </summary>
        private void GenProgList(ProgKey pk)
        {
            if (pk.step > 0)
            {
                if (ProgList.Count > 0) ProgList.Clear();
                for (int i = 0; i < pk.step; i++) ProgList.Add(new ProgStep(pk, i));
            }
            else throw new Exception("Step Empty");
        }

        /// <summary>
        /// Turns the captured timestamps into gaps in place. Entry 0 is left as it is.
        /// For example, 0,100,250,400 becomes 0,100,150,150.
        /// </summary>
        private void TimeCvt()
        {
            // Works from the last entry back to the first, so each subtraction still sees the
            // previous entry's raw timestamp rather than a gap already computed.
            for (int i = pk.step - 1; i > 0; i--)
                pk.interval[i] = pk.interval[i] - pk.interval[i - 1]; // [n] = [n] - [n-1]
        }

        /// <summary>
        /// 下发宏数据
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            // The ushort from UpdateCntStep goes into bytes 3 and 4 of each header packet, low
            // byte first.
            ushort cbk_size = ComboKeyProgViewModel.Instance.UpdateCntStep();

            /*触发 Item 1 - 公共数据*/
            // 文件1-1/2
            for (int file = 0; file < 2; file++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cbk_size;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cbk_size >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(file + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                for (int c = (file * 3); c < (file * 3) + 3; c++)
                {
                    if (c < 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (c - (file * 3)) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[c];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (c - (file * 3)) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[c] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (c - (file * 3)) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[c] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (c - (file * 3)) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[c] >> 24);
                    }
                }
                // Each packet waits for room in the send ring before it is committed by advancing
                // writeAddr.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // sendBuf is a 512-entry ring. Each packet takes one entry and first waits for a
                // free one, so a long macro does not write over entries not sent yet.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // 文件2-0
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cbk_size;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cbk_size >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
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

            /*触发 Item 2 - 宏步骤*/
            int step_num = 1; // 每次发送的宏编辑步骤
            int list_cnt = 0; // 总共发送的次数
            int last_step = 0;

            if (prog_key.step % step_num == 0)
            {
                list_cnt = prog_key.step / step_num;
                last_step = 1; // 默认为1
            }
            else { list_cnt = prog_key.step / step_num + 1; last_step = prog_key.step % step_num; }

            // Each step packet repeats the command, packet count, packet index, steps in the
            // packet, key index and total step count. This lets each packet be placed on its own.
            for (int list_index = 0; list_index < list_cnt; list_index++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0E;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)list_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(list_cnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)list_index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(list_index >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)last_step;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                int _last_step;
                if (list_index != list_cnt - 1) _last_step = step_num;
                else _last_step = last_step; // 确定最后一个包的装载数量

                for (int segment_index = 0; segment_index < _last_step; segment_index++)
                {
                    // Each step takes 8 bytes from offset 12. Only the low 16 bits of the interval
                    // are sent; for example, 1000 becomes 0xE8, 0x03 at offsets 12 and 13.
                    int item2_index = list_index + segment_index;
                    int item2_start_addr = segment_index * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + item2_start_addr] = (byte)prog_key.interval[item2_index];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + item2_start_addr] = (byte)(prog_key.interval[item2_index] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + item2_start_addr] = prog_key.type[item2_index]; // 类型，键盘还是鼠标
                    // Key steps carry column then row at offsets 17 and 18, and type 1 steps carry
                    // the mouse button at offset 17. Offset 19 holds the down or up status for
                    // both.
                    if (prog_key.type[item2_index] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + item2_start_addr] = prog_key.keyCol[item2_index]; // Col
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + item2_start_addr] = prog_key.keyRow[item2_index]; // Row
                    }
                    else if (prog_key.type[item2_index] == 1) NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + item2_start_addr] = prog_key.mouseButton[item2_index];  //鼠标滚轮
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + item2_start_addr] = prog_key.status[item2_index]; // 按下还是抬起
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }


        /// <summary>
        /// Needs a connected device, or returns before EnabledLevel is touched. A complete new
        /// capture is saved before the stored macro. If nothing is sent, EnabledLevel is raised
        /// back, but only while it is below zero.
        /// </summary>
        private void SetCBKTriggerKey()
        {
            if (NavigationViewModel.Instance.conn_index == -1) return;
            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev == null) return;

            MainWindowViewModel.Instance.EnabledLevel--;

            ProgKey prog_key = null;
            // 对捕获的宏按键处理
            if (pk != null && pk.step > 0 && pk.downCnt <= pk.upCnt)
            {
                pk.isRoll = IsRoll;
                pk.isComboMode = IsComboMode;
                // For a new capture, RollDelay is raised to at least 1 whether or not roll is on.
                // For the stored macro, the delay is updated only when roll is on.
                if (RollDelay < 1) RollDelay = 1;
                pk.rollDelay = RollDelay;
                prog_key = pk;
            }
            // 如果前端有设置过宏按键，则保存, 且该宏数据重新赋值（不用重新点击宏设置界面）
            else if (held_prog != null && held_prog.step > 0)
            {
                held_prog.isRoll = IsRoll;
                held_prog.isComboMode = IsComboMode;
                if (IsRoll == 1)
                {
                    if (RollDelay < 1) RollDelay = 1;
                    held_prog.rollDelay = RollDelay;
                }

                prog_key = held_prog;
            }

            bool is_all_disable = false;
            if (prog_key != null && prog_key.step > 0)
            {
                // 主按键区域数据更新
                KEY_MODE oldMode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode;
                ProgKey oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog;
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = prog_key;

                // The step total is checked after this key's macro is put into cbkProg. If it is
                // over 600, the key gets its previous mode and macro back and an error is shown
                // instead of sending.
                if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 600)
                {
                    is_all_disable = true;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = oldMode;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = oldProg;
                    ComboKeyProgViewModel.Instance.UpdateCntStep();
                    System.Windows.MessageBox.Show(RenraDex.Properties.Resources.cbk_prog_full, RenraDex.Properties.Resources.msgbox_title_str_error);
                }
                else
                {
                    // CBK_SynData must run before SendProgData, since sending reads this key's
                    // trig_key, is_actived and mode back from cbkProg.
                    ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                    ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                    CBK_SynData();

                    // 下发
                    SendProgData(prog_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                    ComboKeyProgViewModel.Instance.UpdateCBKList();
                }
            }
            else is_all_disable = true;

            if (is_all_disable)
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0) MainWindowViewModel.Instance.EnabledLevel++;
            }

        }

        /// <summary>
        /// Copies the trigger keys and mode from the trigger page's current combo key into the
        /// selected entry and marks it active. This replaces the PROG mode set just before. A
        /// complete new capture is stored as a clone, so the entry no longer shares pk.
        /// </summary>
        private void CBK_SynData()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (UInt32[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();

            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1; // 设置成开启
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            if (pk != null && pk.step > 0 && pk.downCnt <= pk.upCnt)
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = pk.Clone();
        }

        /// <summary>
        /// The thread starts parked because the event begins unsignaled; it runs at the highest
        /// priority to keep up with hook input.
        /// </summary>
        private void StartSubThread()
        {
            ThreadStop = new ManualResetEvent(false);

            thread = new Thread(MainLoop);
            thread.Priority = ThreadPriority.Highest;
            thread.Start();
        }

        /// <summary>
        /// The loop never ends; it blocks on ThreadStop whenever recording is off. Each pass takes
        /// at most one entry from each of the three rings, in a fixed order. An equal read and
        /// write index means a ring is empty, and both indexes wrap at MAX_PROG_STEP.
        /// </summary>
        private void MainLoop()
        {
            while (true)
            {
                ThreadStop.WaitOne(); // Wait to be run

                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // The entry's hwnd field is what is passed on as the key code for
                        // Proc_KEY_xxx.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            Proc_KEY_xxx(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        else while (true) { }

                        hook.hookFIFO.readAddr++; hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        Proc_MOUSE_CLICK(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++; hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        Proc_MOUSE_ROLL(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);

                        hook.clickMouseFIFO.readAddr++; hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The 1 ms sleep happens only when all three rings are empty, so a burst of
                    // input is drained without pauses.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                        Thread.Sleep(1);
                }
            }
        }

    }
}

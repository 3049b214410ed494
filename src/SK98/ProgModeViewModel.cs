/*
 * Records a macro of timed key and mouse steps for the key currently selected in
 * FullKeyProgViewModel, shows it as a step list, and writes it to the connected HID device.
 * Setting IsRecording to true starts a fresh ProgKey and a Hook, then opens the ManualResetEvent
 * gate. A background thread started on OPEN then drains the hook's three ring buffers and hands
 * each event to the UI thread, where it becomes a step. Setting IsRecording to false closes the
 * gate, turns raw timer values into gaps and shows the recording, or falls back to the stored
 * program. SAVE sends one header frame and then one frame per step through the device's 512-slot
 * send ring.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using RenraDex.Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// View model for the macro recording page; it shares key-down flags and the selected key
    /// position with FullKeyProgViewModel, and the connection and key table with
    /// NavigationViewModel.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        private static ProgModeViewModel _instance;

        /// <summary>
        /// Created on first read when nothing has been assigned; the setter can replace it, and the
        /// public constructor allows other instances as well.
        /// </summary>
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
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Only the step list and the two commands exist after construction; lastProg, the thread
        /// and its gate are created on OPEN, the button array on Loaded, and the hook and progKey
        /// when recording starts.
        /// </summary>
        public ProgModeViewModel()
        {
            this.ProgList = new ObservableCollection<ProgStep>();
            this.RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
            this.ProgMouseCmd = new RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        /// <summary>
        /// 脚本步骤集合
        /// </summary>
        private ObservableCollection<ProgStep> _progList;
        public ObservableCollection<ProgStep> ProgList { get{return this._progList;} set{this._progList = value;NotifyPropertyChanged("ProgList");} }
        /// <summary>
        /// 停止全键盘程序化钩子
        /// </summary>
        private bool _isMouseHookStop;
        /// <summary>
        /// Unlike most properties here, the setter raises no change notification.
        /// </summary>
        public bool IsMouseHookStop { get { return this._isMouseHookStop; } set { this._isMouseHookStop = value; } }
        /// <summary>
        /// 开启滚轮模式
        /// </summary>
        private byte _isRoll;
        /// <summary>
        /// Turning roll mode on while RollDelay is 0 puts the delay back to 30; setting 1 with a
        /// delay of 12 keeps 12.
        /// </summary>
        public byte IsRoll { get { return this._isRoll; } set { this._isRoll = value; if (this._isRoll == 1 && this.RollDelay == 0) this.RollDelay = 30; NotifyPropertyChanged("IsRoll"); } }
        /// <summary>
        /// 滚轮延时
        /// </summary>
        private ushort _rollDelay = 30;
        /// <summary>
        /// Starts at 30; ProgSave raises a value below 1 to 1 before storing it in the program.
        /// </summary>
        public ushort RollDelay { get { return this._rollDelay; } set { this._rollDelay = Convert.ToUInt16(value); NotifyPropertyChanged("RollDelay"); } }
        /// <summary>
        /// 延迟快捷面板开关
        /// </summary>
        private bool _isRightOpen; 
        /// <summary>
        /// Opened by RightMenuOpen only when not recording and the list has steps; closed by
        /// APPLY_DELAY, CANCEL_DELAY and unloading.
        /// </summary>
        public bool IsRightOpen { get { return this._isRightOpen; } set { this._isRightOpen = value; NotifyPropertyChanged("IsRightOpen"); } }
        /// <summary>
        /// 总延迟
        /// </summary>
        private string _totalDelay = "0";
        /// <summary>
        /// Kept as text because APPLY_DELAY copies it straight into each step's Interval string; it
        /// is reset to "0" every time the panel opens.
        /// </summary>
        public string TotalDelay { get { return this._totalDelay; } set { this._totalDelay = value; NotifyPropertyChanged("TotalDelay"); } }
        /// <summary>
        /// 提示类型1开关
        /// </summary>
        private bool _isTipShow;
        public bool IsTipShow { get { return this._isTipShow; } set { this._isTipShow = value; NotifyPropertyChanged("IsTipShow"); } }
        /// <summary>
        /// 提示类型3开关
        /// </summary>
        private bool _progFullTipShow;
        /// <summary>
        /// Raised when a step arrives after 800 steps are already stored; cleared when recording
        /// stops.
        /// </summary>
        public bool ProgFullTipShow { get { return this._progFullTipShow; } set { this._progFullTipShow = value; NotifyPropertyChanged("ProgFullTipShow"); } }
        /// <summary>
        /// 页面是否已关闭
        /// </summary>
        private bool isClose;
        /// <summary>
        /// 当前是否在录制
        /// </summary>
        private bool _isRecording;
        /// <summary>
        /// This setter does the whole start and stop sequence, and it does nothing when the value
        /// is unchanged, so setting false while idle has no side effects.
        /// </summary>
        public bool IsRecording
        {
            get {return this._isRecording;}
            set                                            
            {
                if (this._isRecording != value)
                {
                    this._isRecording = value;

                    if (this._isRecording)
                    {
                        // Clears the list and the key flags left over from the previous program,
                        // so the grid only marks keys from the new recording.
                        if (this.ProgList.Count > 0) this.ProgList.Clear();
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        // Capacity 800 matches the step < 800 checks in every handler that appends
                        // a step.
                        progKey = new ProgKey(800);

                        // A conn_index of -1 means no device is selected, so no start command is
                        // sent; recording still goes on locally.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null) NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // The hook fills the FIFOs that ProgReceiveInvoke reads, so it must exist
                        // before the gate opens on the next line.
                        hook = new Hook(HookMode.KB);
                        // Releases the thread's WaitOne; it stays open until recording stops.
                        progReset.Set();
                    }
                    else
                    {
                        // The gate is closed before the hook is cleared, so the thread blocks at
                        // its next WaitOne; a pass already running keeps its own local reference
                        // to the hook.
                        if (this.hook != null)
                        {
                            progReset.Reset();
                            this.hook.HookClear();
                            this.hook = null;
                        }

                        // Sends the end command that pairs with HOOK_OP_CMD above, under the same
                        // connection checks.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null) NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        // isClose is set by the CLOSE page command, and the stop that follows an
                        // unload then skips rebuilding the list; the flag is cleared so the next
                        // stop behaves normally.
                        if (!isClose)
                        {
                            // A recording is kept only if it has steps and every recorded down has
                            // a matching up. For example, 3 downs and 2 ups fails, and the stored
                            // program in lastProg is shown again instead, if it has steps.
                            if (progKey.step > 0 && progKey.downCnt <= progKey.upCnt)
                            {
                                // Gaps must be computed before ApplyProg so the list shows
                                // step-to-step delays; progKey is replaced at every start, so this
                                // runs once per recording.
                                ReCalculateDelay();
                                ApplyProg(progKey);
                                FullKeyProgViewModel.Instance.ProgFlagInit(progKey);
                            }
                            else if (lastProg.step > 0)
                            {
                                ApplyProg(lastProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(lastProg);
                            }
                        }
                        else
                        {
                            isClose = false;
                        }

                        // Releases any keys still marked as held, which matters when recording
                        // stops with a key down.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        this.ProgFullTipShow = false;
                    }
                    NotifyPropertyChanged("IsRecording");
                }
            }
        }

        private RelayCommand _rightMenuOpen;
        /// <summary>
        /// 打开右键菜单命令
        /// </summary>
        public RelayCommand RightMenuOpen { get { return _rightMenuOpen; } set { _rightMenuOpen = value; } }
        /// <summary>
        /// Only opens when there is a finished list to edit; reopening always starts the delay
        /// field at "0".
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }

        private RelayCommand _progMouseCmd;
        /// <summary>
        /// 录制鼠标命令
        /// </summary>
        public RelayCommand ProgMouseCmd { get { return _progMouseCmd; } set { _progMouseCmd = value; } }
        /// <summary>
        /// The parameter text is "state,button", so "1,2" gives state 1 and button 2. The entry
        /// goes into the hook's mouse ring at writeAddr with the hook timer's current delay, and
        /// the button is carried in the row field. Nothing happens unless a hook exists, which is
        /// only while recording.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (this.hook != null)
            {
                string[] pos = parameter.ToString().Split(',');
                byte state = Convert.ToByte(pos[0]);
                byte btn = Convert.ToByte(pos[1]);
                this.hook.clickMouseFIFO.data[this.hook.clickMouseFIFO.writeAddr].type = (byte)1;
                this.hook.clickMouseFIFO.data[this.hook.clickMouseFIFO.writeAddr].delay = this.hook.progTim.GetDelay();
                this.hook.clickMouseFIFO.data[this.hook.clickMouseFIFO.writeAddr].state = state;
                this.hook.clickMouseFIFO.data[this.hook.clickMouseFIFO.writeAddr].row = btn;
                this.hook.clickMouseFIFO.writeAddr++;
                // Wraps the write index at MAX_PROG_STEP; the reader treats readAddr == writeAddr
                // as empty.
                this.hook.clickMouseFIFO.writeAddr %= this.hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// 加载完成事件
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // The array is created once and has three slots. Each grid child is cast to
            // ProgKeyboardButton by the foreach and placed by its AppCol, so AppCol must be 0 to
            // 2. A later load overwrites the same slots.
            if (this.buttons == null) buttons = new ProgKeyboardButton[3];
            foreach (ProgKeyboardButton child in ((System.Windows.Controls.Grid)parameter).Children)
            {
                buttons[child.AppCol] = child;
            }
            this.IsTipShow = false;
            // Runs OPEN at once, which loads the selected key's stored program and starts the
            // receive thread the first time.
            this.PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 卸载事件
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Runs the stop branch of IsRecording; if CLOSE came first, isClose stops it from
            // rebuilding the list just before the list is cleared below.
            this.IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null) FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            if (this.IsRightOpen) this.IsRightOpen = false;
            if (this.ProgList.Count > 0) this.ProgList.Clear();
            // Roll mode is reset so the next key opens from its own stored value.
            if (this.IsRoll == (byte)1) this.IsRoll = (byte)0;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is parsed without regard to case; a name that is not in ProgModePageCmd
            // makes Enum.Parse throw.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd),(string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    this.isClose = false;
                    // Works on a clone of the stored program for the selected physical key, so
                    // isRoll and rollDelay changes reach the key table only when ProgSave assigns
                    // it back.
                    this.lastProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    // With no new recording, ProgSave falls back to lastProg.
                    this.progKey = null;
                    if (this.lastProg.step > 0)
                    {
                        ApplyProg(this.lastProg);
                        this.IsRoll = this.lastProg.isRoll;
                        this.RollDelay = this.lastProg.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(lastProg);
                    }
                    // The thread and its gate are created only once per instance; recording relies
                    // on this, because IsRecording uses progReset.
                    if (progReceive == null) ProgRCThreadStart();
                    this.IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    ProgSave();
                    break;
                case ProgModePageCmd.CLOSE:
                    this.IsEnabled = false;
                    // Only sets flags; the list is cleared later by UnloadedCmd_Execute.
                    this.isClose = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    if (this.ProgList.Count > 0)
                    {
                        // The first step always gets 0 and every later step gets TotalDelay; with
                        // "50" and three steps the intervals become 0, 50, 50.
                        this.ProgList[0].Interval = "0";
                        for (int i = 1; i < this.ProgList.Count; i++)
                        {
                            this.ProgList[i].Interval = this.TotalDelay;
                        }
                    }
                    this.IsRightOpen = false;
                    break;
                case ProgModePageCmd.CANCEL_DELAY:
                    this.IsRightOpen = false;
                    break;
            }
        }

        /// <summary>
        /// 接受键盘钩子事件
        /// </summary>
        /// <param name="delay"></param>
        /// <param name="wParam"></param>
        /// <param name="vkCode"></param>
        /// <param name="isMouse"></param>
        private void KeyboardHookProcInvoke(uint delay, int wParam, int vkCode, bool isMouse)
        {
            HookKeyboardRecv hkk = new HookKeyboardRecv();
            hkk.state = wParam;
            hkk.vkCode = vkCode;
            hkk.row = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
            hkk.col = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
            hkk.delay = delay;
            hkk.progModeViewModel = this;
            hkk.isMouse = isMouse;
            if (hkk.row != 255 && hkk.col != 255) Application.Current.Dispatcher.Invoke(hkk.KeyDetected);
        }
        /// <summary>
        /// Carries one event's values to the UI thread, because the delegate given to Invoke takes
        /// no arguments.
        /// </summary>
        private class HookKeyboardRecv
        {
            public int state;
            public byte row;
            public byte col;
            public int vkCode;
            public ProgModeViewModel progModeViewModel;
            public uint delay;
            public bool isMouse;

            public void KeyDetected()
            {
                // 0x100 and 0x104 are the Windows key-down and system-key-down messages; 0x101 and
                // 0x105 below are the matching key-up messages.
                if (state == 0x100 || state == 0x104)
                {
                    // May rewrite row and col through ref before they are used below.
                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    // A down for a key already held by keyboard or mouse is an auto-repeat or a
                    // second source, so it adds no step. The held flag is still set below, so only
                    // the first down counts.
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        // downCnt rises even when the list is full, so a full recording can still
                        // fail the balance check at stop.
                        progModeViewModel.progKey.downCnt++;
                        if (progModeViewModel.progKey.step < 800)
                        {
                            progModeViewModel.progKey.interval[progModeViewModel.progKey.step] = delay;
                            progModeViewModel.progKey.type[progModeViewModel.progKey.step] = 0x00;
                            progModeViewModel.progKey.keyRow[progModeViewModel.progKey.step] = row;
                            progModeViewModel.progKey.keyCol[progModeViewModel.progKey.step] = col;
                            progModeViewModel.progKey.status[progModeViewModel.progKey.step] = 0x01;
                            progModeViewModel.progKey.step++;
                        }
                        else
                        {
                            progModeViewModel.ProgFullTipShow = true;
                        }
                    }
                    if (isMouse) FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                    else FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                }
                else if (state == 0x101 || state == 0x105)
                {
                    // The up clears only the flag for its own source. If the other source still
                    // holds the key, nothing is recorded, so a key held by both records one down
                    // and one up.
                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    if (isMouse)
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) return;
                    }
                    else
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown) return;
                    }
                    // Counts the up before the capacity check, mirroring downCnt.
                    progModeViewModel.progKey.upCnt++;
                    if (progModeViewModel.progKey.step < 800)
                    {
                        progModeViewModel.progKey.interval[progModeViewModel.progKey.step] = delay;
                        progModeViewModel.progKey.type[progModeViewModel.progKey.step] = 0x00;
                        progModeViewModel.progKey.keyRow[progModeViewModel.progKey.step] = row;
                        progModeViewModel.progKey.keyCol[progModeViewModel.progKey.step] = col;
                        progModeViewModel.progKey.status[progModeViewModel.progKey.step] = 0x00;
                        progModeViewModel.progKey.step++;
                    }
                    else
                    {
                        progModeViewModel.ProgFullTipShow = true;
                    }
                }
            }
        }

        /// <summary>
        /// 接受按键钩子事件
        /// </summary>
        /// <param name="state"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="delay"></param>
        private void KeyboardClickProcInvoke(byte state, byte row, byte col, uint delay)
        {
            HookKeyboardClick hkc = new HookKeyboardClick();
            hkc.state = state;
            hkc.row = row;
            hkc.col = col;
            hkc.delay = delay;
            hkc.progModeViewModel = this;
            Application.Current.Dispatcher.Invoke(hkc.KeyClick);
        }
        private class HookKeyboardClick
        {
            public byte state;
            public byte row;
            public byte col;
            public ProgModeViewModel progModeViewModel;
            public uint delay;
            public void KeyClick()
            {
                // State 1 is a press and any other value is a release. These come from mouse
                // clicks, so they set IsMouseDown rather than IsKeyDown.
                if (state == 1)
                {
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        progModeViewModel.progKey.downCnt++;
                        if (progModeViewModel.progKey.step < 800)
                        {
                            progModeViewModel.progKey.interval[progModeViewModel.progKey.step] = delay;
                            progModeViewModel.progKey.keyRow[progModeViewModel.progKey.step] = row;
                            progModeViewModel.progKey.keyCol[progModeViewModel.progKey.step] = col;
                            progModeViewModel.progKey.status[progModeViewModel.progKey.step] = 0x01;
                            progModeViewModel.progKey.step++;
                        }
                        else
                        {
                            progModeViewModel.ProgFullTipShow = true;
                        }
                    }
                    // Set even when the step was skipped as a repeat, to match the keyboard path.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    // Releasing the click leaves no step while the physical key is still held; the
                    // keyboard up will record it.
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) return;
                    progModeViewModel.progKey.upCnt++;
                    if (progModeViewModel.progKey.step < 800)
                    {
                        progModeViewModel.progKey.interval[progModeViewModel.progKey.step] = delay;
                        progModeViewModel.progKey.keyRow[progModeViewModel.progKey.step] = row;
                        progModeViewModel.progKey.keyCol[progModeViewModel.progKey.step] = col;
                        progModeViewModel.progKey.status[progModeViewModel.progKey.step] = 0x00;
                        progModeViewModel.progKey.step++;
                    }
                    else
                    {
                        progModeViewModel.ProgFullTipShow = true;
                    }
                }
            }
        }

        /// <summary>
        /// 接受鼠标钩子事件
        /// </summary>
        /// <param name="delay"></param>
        /// <param name="wParam"></param>
        /// <param name="btn"></param>
        private void MouseClickProcInvoke(uint delay, int wParam, int btn)
        {
            HookMouseClick hmc = new HookMouseClick();
            hmc.state = wParam;
            hmc.btn = btn;
            hmc.progModeViewModel = this;
            if (this.progKey.step < 800)
            {
                this.progKey.interval[this.progKey.step] = delay;
                // Type 0x01 marks a mouse step; ProgSave then sends mouseButton instead of row and
                // column for it.
                this.progKey.type[this.progKey.step] = 0x01;
                this.progKey.mouseButton[this.progKey.step] = (byte)btn;
                this.progKey.status[this.progKey.step] = (byte)wParam;
                this.progKey.step++;
            }
            else
            {
                this.ProgFullTipShow = true;
            }
            Application.Current.Dispatcher.Invoke(hmc.recMouse);
        }
        /// <summary>
        /// Updates the highlight of one of the three on-screen mouse buttons.
        /// </summary>
        private class HookMouseClick
        {
            public int state;
            public ProgModeViewModel progModeViewModel;
            public int btn;
            public void recMouse()
            {
                if ((byte)state == 0x01)
                {
                    // Button codes share slots in pairs: 0 and 1 go to slot 0, 2 and 3 to slot 1,
                    // 4 and 5 to slot 2.
                    progModeViewModel.buttons[((byte)btn) >> 1].IsMouseDown = true;
                }
                else
                {
                    progModeViewModel.buttons[((byte)btn) >> 1].IsMouseDown = false;
                }
            }
        }

        /// <summary>
        /// Copy of the selected key's stored program, taken on OPEN; it is shown and saved whenever
        /// there is no valid new recording.
        /// </summary>
        private ProgKey _lastProg;
        private ProgKey lastProg { get { return this._lastProg; } set { this._lastProg = value; } }
        /// <summary>
        /// The recording in progress; handlers on both threads write to it while recording.
        /// </summary>
        private ProgKey _progKey;
        private ProgKey progKey { get { return this._progKey; } set { this._progKey = value; } }
        /// <summary>
        /// Receive thread and the gate it waits on; both are created in ProgRCThreadStart.
        /// </summary>
        private Thread progReceive;
        private ManualResetEvent progReset;
        private ProgKeyboardButton[] _buttons;
        private ProgKeyboardButton[] buttons { get { return this._buttons; } set { this._buttons = value; } }
        /// <summary>
        /// Public because it is shared by ProgMouseCmd, the receive thread and the start and stop
        /// code; it is not null only while recording.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// 更新录制的步骤列表
        /// </summary>
        /// <param name="p"></param>
        private void ApplyProg(ProgKey p)
        {
            // Rebuilds the list with one ProgStep for each index from 0 to step - 1. An empty
            // program throws, so every caller checks step > 0 first.
            if (p.step > 0)
            {
                if (this.ProgList.Count > 0) this.ProgList.Clear();
                for (int i = 0; i < p.step; i++)
                {
                    this.ProgList.Add(new ProgStep(p, i));
                }
            }
            else
            {
                throw new Exception("Subscript out of range error!");
            }
        }
        /// <summary>
        /// 重新计算延迟
        /// </summary>
        private void ReCalculateDelay()
        {
            // Runs down to index 1 only, so step 0 keeps its raw timer value while every
            // later step becomes the gap since the step before it. Example: raw 0, 40, 100, 160
            // becomes 0, 40, 60, 60. Walking from the end matters, because each subtraction needs
            // the previous entry still unchanged.
            for (int i = this.progKey.step - 1; i > 0; i--)
            {
                this.progKey.interval[i] = this.progKey.interval[i] - this.progKey.interval[i - 1];
            }
        }
        /// <summary>
        /// 应用并保存设定程序
        /// </summary>
        private void ProgSave()
        {
            // Saving needs a connected device; with conn_index -1 nothing changes.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lowers the window's enabled level while the frames are queued. It is raised
                // again below only when the save is reverted.
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey setKey = null;
                // A fresh recording wins only if it has steps and every down has a matching up;
                // the roll settings are copied into it, with the delay raised to at least 1.
                if (this.progKey != null && this.progKey.step > 0 && this.progKey.downCnt <= this.progKey.upCnt)
                {
                    this.progKey.isRoll = this.IsRoll;
                    if (this.RollDelay < 1) RollDelay = 1;
                    this.progKey.rollDelay = this.RollDelay;
                    setKey = this.progKey;
                }
                else if (this.lastProg != null && this.lastProg.step > 0)
                {
                    // For the stored program, rollDelay is updated only when roll mode is on;
                    // otherwise the old value stays.
                    this.lastProg.isRoll = this.IsRoll;
                    if (this.IsRoll == (byte)1)
                    {
                        if (this.RollDelay < 1) RollDelay = 1;
                        this.lastProg.rollDelay = this.RollDelay;
                    }
                    setKey = this.lastProg;
                }
                bool isRevert = false;
                if (setKey != null && setKey.step > 0)
                {
                    // Mode 1 and the program are stored before UpdateAllStep, so the step total it
                    // returns includes this key.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = setKey;

                    ushort offset = FullKeyProgViewModel.Instance.UpdateAllStep();
                    // More than 800 steps in all programs is refused: the key is reset, a message
                    // is shown, and nothing is sent.
                    if (offset > 800)
                    {
                        isRevert = true;
                        FullKeyProgViewModel.Instance.ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        MessageBox.Show(SK98Resource.PROG090, SK98Resource.CONFIG026);
                    }
                    else
                    {
                        // A key in program mode drops any modifier or media assignment on the same
                        // position.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                        // Header frame, written in place at the ring's write slot. Byte 0 is 8 and
                        // byte 1 is 3, bytes 3 and 4 hold row and column, byte 5 holds locked in
                        // the high nibble with bit 0 set, and 18 and 19 hold offset in
                        // low-byte-first order.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)offset;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(offset >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 0x01);

                        if (setKey.step > 0)
                        {
                            // Step count in low-byte-first order: 300 steps gives byte 6 = 44 and
                            // byte 7 = 1. Byte 8 holds isRoll and bytes 10 and 11 hold rollDelay
                            // in the same order.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)setKey.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(setKey.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = setKey.isRoll;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)setKey.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(setKey.rollDelay >> 8);
                        }

                        // Waits for room before advancing writeAddr, so the frame is filled before
                        // it becomes visible; the ring has 512 slots.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        
                        int setStep;
                        int setMod;
                        // Dividing by 1, the first branch always runs, so setStep equals the step
                        // count and setMod is 1: one frame per step.
                        if (setKey.step % 1 == 0)
                        {
                            setStep = setKey.step / 1;
                            setMod = 1;
                        }
                        else
                        {
                            setStep = setKey.step / 1 + 1;
                            setMod = setKey.step % 1;
                        }

                        // Each step frame has byte 0 = 8 and byte 1 = 4, the frame count in bytes
                        // 3 and 4, the frame index in 5 and 6, setMod in 7, column and row in 8
                        // and 9, and the total steps in 10 and 11.
                        for (int i = 0; i < setStep; i++)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)setStep;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(setStep >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)setMod;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)setKey.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(setKey.step >> 8);

                            int setStep_1;
                            // Every frame carries one step, the last one included, because setMod
                            // is 1.
                            if (i != setStep - 1) setStep_1 = 1;
                            else setStep_1 = setMod;

                            for (int j = 0; j < setStep_1; j++)
                            {
                                // With one step per frame, j is 0, so frame i carries step i in
                                // bytes 12 to 19.
                                int setStep_2 = i + j;
                                int setStep_3 = j * 8;
                                // Interval in low-byte-first order in bytes 12 and 13, type in
                                // byte 16, and status in byte 19.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + setStep_3] = (byte)setKey.interval[setStep_2];
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + setStep_3] = (byte)(setKey.interval[setStep_2] >> 8);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + setStep_3] = setKey.type[setStep_2];
                                // Key steps send column and row in bytes 17 and 18; mouse steps
                                // send the button in byte 17 only.
                                if (setKey.type[setStep_2] == (byte)0)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + setStep_3] = setKey.keyCol[setStep_2];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + setStep_3] = setKey.keyRow[setStep_2];
                                }
                                else if (setKey.type[setStep_2] == (byte)1)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + setStep_3] = setKey.mouseButton[setStep_2];
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + setStep_3] = setKey.status[setStep_2];
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        }
                        // Refreshes this key's display from the updated key table once all frames
                        // are queued.
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else isRevert = true;

                // Only a refused or empty save gives back the enabled level taken above, and never
                // above 0.
                if (isRevert == true && MainWindowViewModel.Instance.EnabledLevel < 0) MainWindowViewModel.Instance.EnabledLevel++;
            }
        }

        /// <summary>
        /// 键盘录制线程开启
        /// </summary>
        private void ProgRCThreadStart()
        {
            // The gate starts closed, so the new thread blocks until recording starts. It runs at
            // highest priority so the hook rings are drained quickly.
            progReset = new ManualResetEvent(false);
            progReceive = new Thread(ProgReceiveInvoke);
            progReceive.Priority = ThreadPriority.Highest;
            progReceive.Start();
        }
        /// <summary>
        /// 键盘录制线程处理逻辑
        /// </summary>
        private void ProgReceiveInvoke()
        {
            // Loops for the life of the process. Each pass waits at the gate, then takes at most
            // one entry from each of the three rings in turn. It sleeps 1 ms only when all three
            // are empty, so it polls instead of spinning.
            while (true)
            {
                this.progReset.WaitOne();
                // A local copy keeps this pass working on one hook even if recording stops and the
                // field is set to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // For keyboard hook entries, the hwnd field carries the key code passed on
                        // as vkCode.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0) this.KeyboardHookProcInvoke(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        else { while (true) { } }
                        hook.hookFIFO.readAddr++;
                        // Advanced only after the handler returns; because Invoke is synchronous,
                        // the UI thread has finished with the entry by then.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        this.KeyboardClickProcInvoke(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The mouse ring stores the button in its row field, both for ProgMouseCmd
                        // and for entries the hook writes.
                        this.MouseClickProcInvoke(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

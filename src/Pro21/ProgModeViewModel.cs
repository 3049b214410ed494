/*
 * Records and saves a macro for the currently selected key. While recording is on, a Hook created
 * in keyboard mode and the page's on-screen clicks fill three ring buffers. One worker thread
 * drains them, and each event becomes a press or release step in a 500-step buffer, updated
 * through the UI dispatcher. Stopping turns the timestamps into gaps and shows the steps as
 * ProgList rows; otherwise the key's stored program, cloned on OPEN, is shown. SAVE writes the
 * chosen program into the shared key table, checks the 500-byte total and queues a header packet
 * plus one packet per step for the connected device. OPEN must run before recording starts,
 * because it creates the worker thread and the event that gates it.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RenraDex.Keyboard.Pro21
{
    public class ProgModeViewModel : Helpers.ViewModelBase
    {
        private static ProgModeViewModel instance;
        /// <summary>
        /// Lazily created shared instance, built on first read. The setter lets another object
        /// replace it, and later reads then return that replacement.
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

        private ObservableCollection<ProgStep> progList;
        /// <summary>
        /// Rows bound to the step list on the page. They are rebuilt from a ProgKey by
        /// UpdateProgList, so edits to a ProgKey do not show until that method runs again.
        /// </summary>
        public ObservableCollection<ProgStep> ProgList
        {
            get { return progList; }
            set
            {
                progList = value;
                RaisePropertyChanged("ProgList");
            }
        }

        /// <summary>
        /// Both commands are wired here, and the list exists before any page command runs, so
        /// RightMenuOpen_Execute and UnloadedCmd_Execute can read ProgList.Count safely.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new Helpers.RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new Helpers.RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        private bool isMouseHookStop = false;
        public bool IsMouseHookStop
        {
            get { return isMouseHookStop; }
            set { isMouseHookStop = value; }
        }

        private byte isRoll = 0;
        /// <summary>
        /// Turning repeat on with a zero delay restores the 30 default. For example, RollDelay 0
        /// then IsRoll = 1 leaves RollDelay at 30, while RollDelay 12 then IsRoll = 1 keeps 12.
        /// Turning repeat off never touches the delay.
        /// </summary>
        public byte IsRoll
        {
            get { return isRoll; }
            set
            {
                isRoll = value;
                if ((isRoll == 1) && (RollDelay == 0))
                {
                    RollDelay = 30;
                }
                RaisePropertyChanged("IsRoll");
            }
        }

        private ushort rollDelay = 30;
        /// <summary>
        /// Repeat delay sent as two little-endian bytes in the SAVE header packet. UpdateProgData
        /// raises it to at least 1 before saving.
        /// </summary>
        public ushort RollDelay
        {
            get { return rollDelay; }
            set
            {
                rollDelay = Convert.ToUInt16(value);
                RaisePropertyChanged("RollDelay");
            }
        }

        private bool isRightOpen = false;
        /// <summary>
        /// Open state of the side panel where one delay is applied to every step. It opens only
        /// through RightMenuOpen_Execute and closes on APPLY_DELAY, CANCEL_DELAY or unload.
        /// </summary>
        public bool IsRightOpen
        {
            get { return isRightOpen; }
            set
            {
                isRightOpen = value;
                RaisePropertyChanged("IsRightOpen");
            }
        }

        private string totalDelay = "0";
        /// <summary>
        /// Delay text typed in the side panel. It is kept as a string and passed unchanged to each
        /// step's Interval in APPLY_DELAY.
        /// </summary>
        public string TotalDelay
        {
            get { return totalDelay; }
            set
            {
                totalDelay = value;
                RaisePropertyChanged("TotalDelay");
            }
        }

        private bool isTipShow = false;
        public bool IsTipShow
        {
            get { return isTipShow; }
            set
            {
                isTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }

        private bool progFullTipShow = false;
        /// <summary>
        /// Set when a press or release arrives after the 500-step buffer is full. It is cleared
        /// only when recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set
            {
                progFullTipShow = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
        }

        /// <summary>
        /// Set by the CLOSE command so that a stop arriving afterwards skips loading the recording
        /// into the list. The stop branch clears it again, and so does OPEN.
        /// </summary>
        private bool isPageClosed = false;

        private bool isRecording = false;
        /// <summary>
        /// The setter acts only on a real change, so assigning the current value twice neither
        /// re-creates the hook nor re-sends the device commands.
        /// </summary>
        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                if (isRecording != value)
                {
                    isRecording = value;
                    if (isRecording)
                    {
                        // Starting a recording discards the shown rows and the key flags and
                        // allocates a fresh 500-step buffer, so each take begins from step 0 with
                        // zero press and release counts.
                        if (ProgList.Count > 0) { ProgList.Clear(); }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        progKeyEx = new ProgKey(500);
                        // The device is told that hooking starts only when a connection is
                        // selected and has a HID device.
                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        hook = new Hook(HookMode.KB);
                        // Releases the worker thread blocked in WaitOne. recordEvent exists only
                        // after InitHook has run from OPEN, so OPEN must come before the first
                        // recording.
                        recordEvent.Set();
                    }
                    else
                    {
                        // The gate is closed before the hook is cleared and dropped, so the worker
                        // stops picking up new passes. Any pass already running holds its own copy
                        // of the hook reference.
                        if (hook != null)
                        {
                            recordEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        if (!isPageClosed)
                        {
                            // A take is used only when it has steps and every recorded press has a
                            // release. For example, press A, press B, release A, release B gives 2
                            // downs and 2 ups, so the take is accepted. If B is still held at the
                            // stop, 2 downs and 1 up fail the check, and the previously stored
                            // program is shown instead.
                            if ((progKeyEx.step > 0) && (progKeyEx.downCnt <= progKeyEx.upCnt))
                            {
                                // Must run before UpdateProgList, so the rows show gaps between
                                // steps rather than raw timestamps.
                                ConvertToInterval();
                                UpdateProgList(progKeyEx);
                                FullKeyProgViewModel.Instance.ProgFlagInit(progKeyEx);
                            }
                            else if (progKey.step > 0)
                            {
                                UpdateProgList(progKey);
                                FullKeyProgViewModel.Instance.ProgFlagInit(progKey);
                            }
                        }
                        else
                        {
                            isPageClosed = false;
                        }
                        // Runs whether or not the take was kept, so no key on the page stays drawn
                        // as held after recording ends.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChanged("IsRecording");
                }
            }
        }

        private Helpers.RelayCommand rightMenuOpen;
        public Helpers.RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set { rightMenuOpen = value; }
        }
        /// <summary>
        /// The panel opens only when there is a finished list to edit, and the delay box is reset
        /// to "0" each time it opens.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if ((!IsRecording) && (ProgList.Count > 0))
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }

        private Helpers.RelayCommand progMouseCmd;
        public Helpers.RelayCommand ProgMouseCmd
        {
            get { return progMouseCmd; }
            set { progMouseCmd = value; }
        }
        /// <summary>
        /// The parameter is "state,row" text. For example, "1,2" queues a press with state 1 and
        /// row 2. The row value is later passed to ShowMouseClickButton as the button number.
        /// Clicks are queued only while a hook exists, which means only while recording.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] strArr = parameter.ToString().Split(',');
                byte state = Convert.ToByte(strArr[0]);
                byte row = Convert.ToByte(strArr[1]);
                // The entry is filled at writeAddr and then writeAddr moves on modulo
                // MAX_PROG_STEP. The worker thread treats readAddr equal to writeAddr as empty, so
                // it sees the entry only after the increment.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Three slots are used, so each child's AppCol must be 0, 1 or 2. ShowMouseClickButton
            // picks the slot by button >> 1; for example, button 4 uses slot 2.
            if (mouseButtons == null)
            {
                mouseButtons = new UserControl.ProgKeyboardButton[3];
            }
            // Every child of the passed Grid is cast to ProgKeyboardButton, so the grid must hold
            // only those buttons.
            foreach (UserControl.ProgKeyboardButton btn in (parameter as Grid).Children)
            {
                mouseButtons[(int)(btn.AppCol)] = btn;
            }
            IsTipShow = false;
            PageCmd.Execute(ProgModePageCmd.OPEN.ToString()); //页面激活就先设置为页面显示
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Setting this to false runs the stop path in the IsRecording setter, which clears the
            // hook, sends the end command and may rebuild the list. The list is then cleared again
            // two lines below.
            IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsRightOpen) { IsRightOpen = false; }
            if (ProgList.Count > 0) { ProgList.Clear(); }
            if (IsRoll == 1) { IsRoll = 0; }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter is matched to the enum by name, ignoring case. Text that matches no
            // name makes Enum.Parse throw.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    {
                        IsRecording = false;
                        isPageClosed = false;
                        // Works on a clone of the stored program, so shown and edited values reach
                        // the shared key table only through SAVE.
                        progKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                        // Dropping the old take makes SAVE fall back to progKey until a new
                        // recording runs.
                        progKeyEx = null;
                        if (progKey.step > 0)
                        {
                            UpdateProgList(progKey);
                            // Roll settings are loaded only when the stored program has steps. An
                            // empty key keeps whatever IsRoll and RollDelay the page already had.
                            IsRoll = progKey.isRoll;
                            RollDelay = progKey.rollDelay;
                            FullKeyProgViewModel.Instance.ProgFlagInit(progKey);
                        }
                        // Only the first OPEN creates the worker thread and its event. Later opens
                        // reuse them.
                        if (recordThread == null) { InitHook(); } //首次点击编程按键，就启动监测线程
                        IsEnabled = true;
                    }
                    break;
                case ProgModePageCmd.SAVE:
                    {
                        UpdateProgData();
                    }
                    break;
                case ProgModePageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        // Marks the page closed, so a stop that follows keeps the device flow but
                        // skips showing the take.
                        isPageClosed = true;
                    }
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    {
                        if (ProgList.Count > 0)
                        {
                            // The first step always gets "5", a whole number its Interval setter
                            // parses. Every later step gets the user's TotalDelay string as typed.
                            ProgList[0].Interval = "5";
                            for (int i = 1; i < ProgList.Count; i++)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }
                        IsRightOpen = false;
                    }
                    break;
                case ProgModePageCmd.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// The three on-screen mouse buttons, held by AppCol index, so the worker's click events
        /// can light the matching button.
        /// </summary>
        private UserControl.ProgKeyboardButton[] mouseButtons;

        /// <summary>
        /// Called on the worker thread for each hook entry. The low byte of the key code picks a
        /// row and column from VK_TO_INDEX, and keys whose row or column is 0xFF are ignored. The
        /// state values 0x100 and 0x104 are the Windows key-down and system-key-down messages;
        /// 0x101 and 0x105 are their key-up forms.
        /// </summary>
        private void ShowKeyboardKey(uint delay, int state, int wParam, bool isMouse)
        {
            byte btmRow, btmCol;
            btmRow = KeyList.VK_TO_INDEX[wParam & 0xFF, 0];
            btmCol = KeyList.VK_TO_INDEX[wParam & 0xFF, 1];
            if ((btmRow != 0xFF) && (btmCol != 0xFF))
            {
                // All reads and writes of the shared key flags and of progKeyEx happen inside this
                // delegate, which Dispatcher.Invoke runs on the UI thread while the worker waits.
                Action callback = delegate ()
                {
                    if ((state == 0x100) || (state == 0x104))
                    { //按下
                        // The position is passed by ref, so this call can change the row and
                        // column before they are used.
                        KeyList.EnterDetected(wParam, ref btmRow, ref btmCol);
                        // A press is recorded only when the key is drawn up from both sources.
                        // This drops auto-repeat key-down messages while the key is held: the
                        // first press sets IsKeyDown, and each repeat then finds it already true.
                        if ((!FullKeyProgViewModel.Instance.pkb[btmRow, btmCol].IsKeyDown) && (!FullKeyProgViewModel.Instance.pkb[btmRow, btmCol].IsMouseDown))
                        {//两个功能全为弹起，才会记入新的
                            // downCnt is counted even when the buffer is full, so the press and
                            // release balance stays correct past 500 steps.
                            progKeyEx.downCnt++;
                            if (progKeyEx.step < 500)
                            {
                                // The value stored here is a timestamp. ConvertToInterval later
                                // turns it into a gap from the previous step.
                                progKeyEx.interval[progKeyEx.step] = delay;
                                progKeyEx.type[progKeyEx.step] = 0;
                                progKeyEx.keyRow[progKeyEx.step] = btmRow;
                                progKeyEx.keyCol[progKeyEx.step] = btmCol;
                                progKeyEx.status[progKeyEx.step] = 1;
                                progKeyEx.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                                //已达到最大录制步数500步
                            }
                        }
                        if (isMouse)
                        {
                            FullKeyProgViewModel.Instance.pkb[btmRow, btmCol].IsMouseDown = true;
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[btmRow, btmCol].IsKeyDown = true;
                        }
                    }
                    else if ((state == 0x101) || (state == 0x105))
                    {//按键弹起
                        KeyList.EnterDetected(wParam, ref btmRow, ref btmCol);
                        // Each source clears only its own flag. The release is recorded once, when
                        // the last of the two sources lets go.
                        if (isMouse)
                        {
                            FullKeyProgViewModel.Instance.pkb[btmRow, btmCol].IsMouseDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[btmRow, btmCol].IsKeyDown)
                            { //如果键盘功能还为按下状态，不记入
                                return;
                            }
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[btmRow, btmCol].IsKeyDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[btmRow, btmCol].IsMouseDown)
                            { //如果鼠标功能还为按下状态，不记入
                                return;
                            }
                        }
                        progKeyEx.upCnt++;
                        if (progKeyEx.step < 500)
                        {
                            progKeyEx.interval[progKeyEx.step] = delay;
                            progKeyEx.type[progKeyEx.step] = 0;
                            progKeyEx.keyRow[progKeyEx.step] = btmRow;
                            progKeyEx.keyCol[progKeyEx.step] = btmCol;
                            progKeyEx.status[progKeyEx.step] = 0;
                            progKeyEx.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                            //已达到最大录制步数500步
                        }
                    }
                };
                // Invoke is synchronous, so the next buffer entry is handled only after this step
                // is stored.
                Application.Current.Dispatcher.Invoke(callback);
            }
        }

        /// <summary>
        /// Handles presses and releases of on-screen keyboard buttons from the clickKeyboardFIFO.
        /// It uses the same held-flag rules as physical keys, except that only the mouse flag is
        /// set or cleared.
        /// </summary>
        private void ShowMouseButton(uint delay, byte state, byte row, byte col)
        {
            Action callback = delegate ()
            {
                if (state == 1)
                { //按下
                    if ((!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) && (!FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown))
                    {//两个功能全为弹起，才会记入新的
                        progKeyEx.downCnt++;
                        if (progKeyEx.step < 500)
                        {
                            progKeyEx.interval[progKeyEx.step] = delay;
                            progKeyEx.keyRow[progKeyEx.step] = row;
                            progKeyEx.keyCol[progKeyEx.step] = col;
                            progKeyEx.status[progKeyEx.step] = 1;
                            progKeyEx.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                            //已达到最大录制步数500步
                        }
                    }
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {//按键弹起
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    { //如果键盘功能还为按下状态，不记入
                        return;
                    }
                    progKeyEx.upCnt++;
                    if (progKeyEx.step < 500)
                    {
                        progKeyEx.interval[progKeyEx.step] = delay;
                        progKeyEx.type[progKeyEx.step] = 0;
                        progKeyEx.keyRow[progKeyEx.step] = row;
                        progKeyEx.keyCol[progKeyEx.step] = col;
                        progKeyEx.status[progKeyEx.step] = 0;
                        progKeyEx.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                        //已达到最大录制步数500步
                    }
                }
            };
            Application.Current.Dispatcher.Invoke(callback);
        }

        /// <summary>
        /// Writes the click step directly on the worker thread, with type 1 and the button number
        /// instead of a row and column. Only the button's look is updated through the dispatcher.
        /// </summary>
        private void ShowMouseClickButton(uint delay, int state, int button)
        {
            if (progKeyEx.step < 500)
            {
                progKeyEx.interval[progKeyEx.step] = delay;
                progKeyEx.type[progKeyEx.step] = 1;
                progKeyEx.mouseButton[progKeyEx.step] = (byte)button;
                progKeyEx.status[progKeyEx.step] = (byte)state;
                progKeyEx.step++;
            }
            else
            {
                ProgFullTipShow = true;
                //已达到最大录制步数500步
            }
            Action callback = delegate ()
            {
                if ((byte)state == 1)
                { //按下
                    // For example, button 0 or 1 maps to slot 0, and button 4 or 5 maps to slot 2.
                    // Buttons above 5 would index past the three slots.
                    mouseButtons[(byte)button >> 1].IsMouseDown = true;
                }
                else
                {//按键弹起
                    mouseButtons[(byte)button >> 1].IsMouseDown = false;
                }

            };
            Application.Current.Dispatcher.Invoke(callback);
        }

        /// <summary>
        /// Rebuilds every row from step 0 up to prog.step. Callers check for steps first, because
        /// an empty program throws here.
        /// </summary>
        private void UpdateProgList(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (ProgList.Count > 0) { ProgList.Clear(); }
                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
            {
                throw new Exception("该按键无编程");

            }
        }

        /// <summary>
        /// Turns the absolute timestamps into gaps from the preceding step. Walking backwards means
        /// each subtraction still sees the untouched earlier value. For example, times 100, 250,
        /// 400 become 100, 150, 150, because entry 0 is left as recorded.
        /// </summary>
        private void ConvertToInterval()
        {
            for (int i = progKeyEx.step - 1; i > 0; i--)
            {
                progKeyEx.interval[i] = progKeyEx.interval[i] - progKeyEx.interval[i - 1];
            }
        }

        /// <summary>
        /// Saves only when a device is selected. EnabledLevel is lowered on entry and raised again
        /// at the end only when nothing was queued. When packets are queued, it stays lowered after
        /// this method returns.
        /// </summary>
        private void UpdateProgData()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey key = null;
                // A complete new take has priority over the stored program. The take always copies
                // the current roll delay, while the stored program copies it only when repeat is
                // on.
                if ((progKeyEx != null) && (progKeyEx.step > 0) && (progKeyEx.downCnt <= progKeyEx.upCnt))
                { //先判断编程步数
                    progKeyEx.isRoll = IsRoll;
                    if (RollDelay < 1) RollDelay = 1;
                    progKeyEx.rollDelay = RollDelay;
                    key = progKeyEx;
                }
                else if ((progKey != null) && (progKey.step > 0))
                {//当录制功能未使用时，保存上一次编程的数据
                    progKey.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1) RollDelay = 1;
                        progKey.rollDelay = RollDelay;
                    }
                    key = progKey;
                }

                bool noSendData = false;
                if ((key != null) && (key.step > 0))
                {
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    // The candidate is put into the shared table first, so UpdateAllStep can
                    // measure the total size that would result with it in place.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = key;
                    UInt16 dataLen = FullKeyProgViewModel.Instance.UpdateAllStep();
                    // The total programmed data across keys is capped at 500 bytes. Over the cap,
                    // this key gets its previous mode and macro back and nothing is queued.
                    if (dataLen > 500)
                    { //编程数据长度上限500B
                        noSendData = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show("编程数据超过上限", "提示");
                    }
                    else
                    {
                        // Queueing starts only after the size check passes. Each packet goes into
                        // the next slot of the device's 512-slot send ring, and writeAddr wraps to
                        // 0 after slot 511.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                        // Data length goes into bytes 18 and 19, low byte first. For example, 300
                        // gives 44 in byte 18 and 1 in byte 19.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)dataLen;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(dataLen >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0; //起始地址
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        // Byte 5 puts the key's locked value in the high nibble and 1 in the low
                        // nibble. For example, locked 1 gives 0x11.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 0x01);
                        if (key.step > 0)
                        { //发送编程基本数据
                            // Step count in bytes 6 and 7, then the repeat flag in byte 8 and the
                            // repeat delay in bytes 10 and 11, each low byte first.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)key.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(key.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = key.isRoll;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)key.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(key.rollDelay >> 8);
                        }
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        //编程计数据字发送完成

                        //开始发送编程数据
                        int report = 0, remain = 0;
                        //储存数据报数
                        if (key.step % 1 == 0)
                        {
                            // With a divisor of 1, report equals key.step and remain is 1. For
                            // example, 12 steps give 12 data packets, each carrying one step.
                            report = key.step / 1;
                            remain = 1;
                            //数据报数刚好为整数
                        }
                        else
                        {
                            report = key.step / 1 + 1;
                            //报数为整数加1
                            remain = key.step % 1;
                            //余数
                        }
                        for (int i = 0; i < report; i++)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0; //起始地址
                            // Every data packet repeats the packet count, its own index, the last
                            // packet's step count, the key position and the total step count, so
                            // each packet can be placed on its own.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)report; //编程报数
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(report >> 8); //编程报数
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i; //起始报号
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8); //起始报号
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)remain; //最后一报步数
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)key.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(key.step >> 8);
                            int totalStep;
                            if (i != (report - 1))
                            { //当前非数据的最后一报
                                totalStep = 1;
                                //每包默认1步编程数据
                            }
                            else
                            { //当前为数据的最后一报
                                totalStep = remain;
                                //每包编程数据按实际计算
                            }
                            for (int j = 0; j < totalStep; j++)
                            {
                                // Each step takes 8 bytes starting at byte 12. With one step per
                                // packet, j is 0 and the step always sits in bytes 12 to 19.
                                int tmpStep = i * 1 + j;
                                int tmpStepRemain = j * 8;
                                // Only the low 16 bits of the interval are sent, in bytes 12 and
                                // 13.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + tmpStepRemain] = (byte)(key.interval[tmpStep]);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + tmpStepRemain] = (byte)(key.interval[tmpStep] >> 8);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + tmpStepRemain] = (key.type[tmpStep]);
                                // Type 0 steps carry a column and row in bytes 17 and 18. Type 1
                                // steps carry the mouse button in byte 17 only.
                                if (key.type[tmpStep] == 0)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + tmpStepRemain] = key.keyCol[tmpStep];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + tmpStepRemain] = key.keyRow[tmpStep];
                                }
                                else if (key.type[tmpStep] == 1)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + tmpStepRemain] = key.mouseButton[tmpStep];
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + tmpStepRemain] = key.status[tmpStep];
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        }
                        //编程数据发送完成
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    noSendData = true;
                }
                // The lowered level is given back only when nothing was queued. This covers both a
                // failed size check and having no steps to save.
                if (noSendData && (MainWindowViewModel.Instance.EnabledLevel < 0)) //操作完执行后需要释放才能退出默认界面
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        /// <summary>
        /// Shared with the worker thread. The IsRecording setter creates and clears it, and
        /// ProgMouseCmd_Execute writes click entries into it.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Clone of the current key's stored program, taken on OPEN. SAVE falls back to it when
        /// there is no complete recording.
        /// </summary>
        private ProgKey progKey;
        /// <summary>
        /// The recording buffer, holding up to 500 steps. It is allocated when recording starts and
        /// dropped on OPEN.
        /// </summary>
        private ProgKey progKeyEx;
        private Thread recordThread;
        /// <summary>
        /// Gate for the worker thread. Set while recording and reset when recording stops, so the
        /// thread blocks between takes.
        /// </summary>
        private ManualResetEvent recordEvent = null;

        /// <summary>
        /// Starts the single worker thread that turns hook buffer entries into steps. It is called
        /// once, from the first OPEN.
        /// </summary>
        private void InitHook()
        {
            recordEvent = new ManualResetEvent(false);
            recordThread = new Thread(() =>
            {
                while (true)
                {
                    recordEvent.WaitOne();
                    // The field is copied once per pass, so if the setter nulls the hook during a
                    // pass, the rest of that pass still works with the same object.
                    Hook hook = this.hook;
                    if (hook != null)
                    {
                        if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                        {
                            if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            {
                                // The entry's wParam field is passed as the message state, and its
                                // hwnd field as the key code.
                                ShowKeyboardKey(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                            }
                            else
                            {
                                for (; ; ) ;
                            }
                            hook.hookFIFO.readAddr++;
                            hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }
                        // Each pass takes at most one entry from each of the three buffers, so
                        // keyboard, on-screen key and mouse events interleave rather than one
                        // draining the others.
                        if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                        {
                            ShowMouseButton(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                            hook.clickKeyboardFIFO.readAddr++;
                            hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }
                        if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                        {
                            ShowMouseClickButton(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                            hook.clickMouseFIFO.readAddr++;
                            hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }
                        // Sleeps 1 ms only when all three buffers are empty, so a backlog is
                        // drained without pauses.
                        if ((hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr) && (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr) && (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr))
                        { //完成数据读取，退出任务
                            Thread.Sleep(1);
                        }
                    }
                }
            });
            // The thread runs at the highest priority, so buffered events are drained quickly
            // while recording.
            recordThread.Priority = ThreadPriority.Highest;
            recordThread.Start();
        }
    }
}

/*
 * Records a keyboard and mouse macro for one combo key and writes it to the connected keyboard
 * over HID. Turning IsRecording on creates a Hook and signals a background thread, which drains
 * three ring buffers (hooked keys, clicked on-screen keys, clicked on-screen mouse buttons) and
 * appends each event as a step to _progKey. Turning it off converts the recorded times to per-step
 * intervals and fills ProgList, or shows _oldProg, the combo's stored macro cloned on OPEN, when
 * the new recording is empty or unbalanced. SAVE picks the new or old macro, checks the shared
 * step total, updates the combo's entry in NavigationViewModel.Instance.cbkProg and queues packets
 * through SendProgData. OPEN must run before recording starts, because it creates the event the
 * recording thread waits on.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.M96F
{
    /// <summary>
    /// Page view model for editing one combo key's macro; most state is static-reachable through
    /// Instance and is shared with ComboKeyProgViewModel, NavigationViewModel and CBKTrigViewModel.
    /// </summary>
    public class CBKProgViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily created by the Instance getter; the setter can replace it, and the next get after
        /// setting null builds a fresh one.
        /// </summary>
        private static CBKProgViewModel _instance;
        /// <summary>
        /// Rows shown in the step list, rebuilt from a ProgKey by ShowProg.
        /// </summary>
        private ObservableCollection<ProgStep> _progList;
        /// <summary>
        /// Set by the CLOSE command; when true, ending a recording skips showing the result and
        /// clears the flag again.
        /// </summary>
        private bool _IsMouseHookStop;
        /// <summary>
        /// Roll flag as a byte; the IsRoll setter treats 1 as on, and UnloadedCmd_Execute puts it
        /// back to 0.
        /// </summary>
        private byte _isRoll;
        private bool _isRightOpen;
        private bool _isTipShow;
        private bool _progFullTipShow;
        private bool _isRecording;
        /// <summary>
        /// Starts at 1, and UnloadedCmd_Execute restores 1 whenever it finds 0.
        /// </summary>
        private byte _isComboMode = 1;
        /// <summary>
        /// Roll delay sent in two bytes by SendProgData; 30 is also the value IsRoll restores when
        /// roll is turned on with a delay of 0.
        /// </summary>
        private ushort _rollDelay = 30;
        /// <summary>
        /// Text typed into the delay menu; APPLY_DELAY copies it into every step's Interval except
        /// the first.
        /// </summary>
        private string _totalDelay = "0";
        private Helpers.RelayCommand _rightMenuOpen;
        private Helpers.RelayCommand _progMouseCmd;
        /// <summary>
        /// Three on-screen mouse buttons, indexed by their AppCol in LoadedCmd_Execute and by mouse
        /// button &gt;&gt; 1 in AddMouseHandle.
        /// </summary>
        private UserControl.ProgKeyboardButton[] _buttonArray;
        /// <summary>
        /// Exists only while recording; the recording thread reads it each pass, so it is assigned
        /// before the thread is signalled and cleared after the thread is told to stop.
        /// </summary>
        public Hook hook;
        
        /// <summary>
        /// Clone of the combo's stored macro taken on OPEN, or an empty ProgKey; shown and saved
        /// when no usable new recording exists.
        /// </summary>
        ProgKey _oldProg;
        /// <summary>
        /// Macro being recorded; null from OPEN until recording starts, which is why
        /// ComboKeyDataSet and SaveProg check it for null.
        /// </summary>
        ProgKey _progKey;

        /// <summary>
        /// Started once per instance by StartRecordProgThread and never replaced, so later OPEN
        /// commands reuse it.
        /// </summary>
        Thread recordProgThread;
        /// <summary>
        /// Gate for the recording thread: set while recording, reset when recording stops.
        /// </summary>
        ManualResetEvent recordProgHandle;

        /// <summary>
        /// Any code that reads Instance before it is set gets a new instance with an empty list and
        /// the default field values.
        /// </summary>
        public static CBKProgViewModel Instance {
            get {
                if (_instance == null) {
                    _instance = new CBKProgViewModel();
                }
                return _instance;
            }
             set { _instance = value; }
        }

        /// <summary>
        /// Only builds the list and commands; the recording thread and its event are created later
        /// by the OPEN command.
        /// </summary>
        public CBKProgViewModel() {

            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new Helpers.RelayCommand(ProgMouseCmd_Execute);
        }

        public ObservableCollection<ProgStep> ProgList {
            get {
                return _progList;
            }

            set {
                _progList = value;
                RaisePropertyChanged(nameof(ProgList));
            }
        }

        /// <summary>
        /// Plain flag with no change notification, so the view is not told when it changes.
        /// </summary>
        public bool IsMouseHookStop
        {
            get
            {
                return _IsMouseHookStop;
            }
            set
            {
                _IsMouseHookStop = value;
            }

        }

        /// <summary>
        /// Setting 1 while RollDelay is 0 also sets RollDelay to 30; for example a stored macro
        /// loaded with isRoll 1 and rollDelay 0 ends up with 30 on screen.
        /// </summary>
        public byte IsRoll {
            get {
                return _isRoll;
            }

            set {
                _isRoll = value;

                // The check reads RollDelay before OPEN assigns it, so in OPEN a 0 delay from the
                // stored macro replaces the 30 again right after.
                if (_isRoll == 1 && RollDelay == 0) {
                    RollDelay = 30;
                }

                RaisePropertyChanged(nameof(IsRoll));
            }
        }

        public byte IsComboMode {
            get {
                return _isComboMode;
            }

            set {
                _isComboMode = value;
                RaisePropertyChanged(nameof(IsComboMode));
            }
        }

        public ushort RollDelay {
            get {
                return _rollDelay;
            }

            set {
                _rollDelay =Convert.ToUInt16(value);
                RaisePropertyChanged(nameof(RollDelay));
            }
        }

        public bool IsRightOpen {
            get {
                return _isRightOpen;
            }

            set {
                _isRightOpen = value;

                RaisePropertyChanged(nameof(IsRightOpen));
            }
        }

        public string TotalDelay {
            get {
                return _totalDelay;
            }

            set {
                _totalDelay = value;

                RaisePropertyChanged(nameof(TotalDelay));
            }
        }

        public bool IsTipShow {
            get {
                return _isTipShow;
            }

            set {
                _isTipShow = value;

                RaisePropertyChanged(nameof(IsTipShow));
            }
        }

        public bool ProgFullTipShow {
            get {
                return _progFullTipShow;
            }

            set {
                _progFullTipShow = value;

                RaisePropertyChanged(nameof(ProgFullTipShow));
            }
        }

        /// <summary>
        /// Only an actual change of value runs the start or stop sequence; setting the current
        /// value again does nothing and raises no notification.
        /// </summary>
        public bool IsRecording {
            get {
                return _isRecording;
            }

            set {
                // Starting clears the list and any earlier recording; stopping releases the hook,
                // restores the device and shows the result.
                if (_isRecording != value) {
                    _isRecording = value;
                    if (_isRecording) {
                        if (ProgList.Count > 0) {
                            ProgList.Clear();
                        }

                        // Fresh macro sized with 600, the same limit the add methods check before
                        // writing a step; the hook is created before the event is set below so
                        // that the woken thread finds it.
                        _progKey = new ProgKey((ushort)600);

                        // Stop hook running cmd.
                        if (NavigationViewModel.Instance.conn_index != -1
                                && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null) {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // Init keyboard hook.
                        hook = new Hook(HookMode.KB);

                        // Notice thread to start capture.
                        recordProgHandle.Set();
                    }
                    else {
                        // The event is reset before the hook is cleared, so the thread stops
                        // taking new passes; a pass already running keeps its own reference to the
                        // hook.
                        if (hook != null) {
                            // Notice thread to stop capture.
                            recordProgHandle.Reset();

                            hook.HookClear();
                            hook = null;
                        }

                        // Start hook running cmd.
                        if (NavigationViewModel.Instance.conn_index != -1
                                && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null) {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        // A CLOSE before this stop means the result is discarded and only the flag
                        // is cleared.
                        if (!IsMouseHookStop) {
                            // The new recording is used only if it has steps and every press has a
                            // release; for example 3 downs and 2 ups fall through to the old
                            // macro.
                            if (_progKey.step > 0 && _progKey.downCnt <= _progKey.upCnt) {
                                // Converts times to intervals in place on _progKey, so this has to
                                // happen exactly once per recording, which the single
                                // true-to-false change here guarantees.
                                ComboStateProcess();
                                ShowProg(_progKey);
                            }
                            else if (_oldProg.step > 0) {
                                ShowProg(_oldProg);
                            }
                        }
                        else {
                            IsMouseHookStop = false;
                        }

                        // Clears the pressed state of the on-screen keys that AddMouseAction and
                        // AddKeyboardAction set during recording.
                        ComboKeyProgViewModel.Instance.KeyDownClear();

                        ProgFullTipShow = false;
                    }

                    RaisePropertyChanged(nameof(IsRecording));
                }
            }
        }

        public Helpers.RelayCommand RightMenuOpen {
            get {
                return _rightMenuOpen;
            }
            set {
                _rightMenuOpen = value;
            }
        }

        public void RightMenuOpen_Execute(object parameter) {

            // The delay menu opens only when not recording and steps exist, and always starts from
            // "0".
            if (!IsRecording && ProgList.Count > 0) {
                TotalDelay = "0";
                IsRightOpen = true;
            }

        }

        public Helpers.RelayCommand ProgMouseCmd {
            get {
                return _progMouseCmd;
            }

            set {
                _progMouseCmd = value;
            }
        }


        /// <summary>
        /// Parameter is a "state,button" string, for example "1,2" gives state 1 and button 2; it
        /// is ignored when not recording because hook is null then.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter) {
            if (hook != null) {
                string[] str_array = parameter.ToString().Split(',');
                byte state = Convert.ToByte(str_array[0]);
                byte button = Convert.ToByte(str_array[1]);
                // Writes one entry at writeAddr of the mouse ring buffer, which the recording
                // thread later turns into a step through AddMouseHandle.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = EventType.MOUSE;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = button;
                hook.clickMouseFIFO.writeAddr++;
                // Wraps the write index at MAX_PROG_STEP; nothing here checks it against readAddr.
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
            
        }

        /// <summary>
        /// The grid's children are all cast to ProgKeyboardButton and stored by AppCol, so each
        /// child must be one and have an AppCol below 3.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) {

            if (_buttonArray == null) {
                _buttonArray = new UserControl.ProgKeyboardButton[3];
            }
            foreach (var item in (parameter as System.Windows.Controls.Grid).Children) {
                var btn = item as UserControl.ProgKeyboardButton;
                _buttonArray[(int)btn.AppCol] = btn;
            }

            IsTipShow = false;

            // Runs the OPEN page command, which loads the stored macro and starts the recording
            // thread.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stops any recording first, which releases the hook and sends the device its hook-end
            // command.
            IsRecording = false;
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }

            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }

            // Restores the defaults so the next combo opened starts with roll off and combo mode
            // 1.
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }

            if (IsComboMode == 0)
            {
                IsComboMode = 1;
            }
        }

        public override void PageCmd_Execute(object parameter) {
            // Case-insensitive parse of the command string; the parameter must be a string naming
            // a ProgModePageCmd value, or the parse throws.
            ProgModePageCmd cmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
            switch (cmd) {
                case ProgModePageCmd.OPEN:

                    // Stops any earlier recording before the stored macro is reloaded.
                    IsRecording = false;
                    IsMouseHookStop = false;

                    // Copy origin prog.
                    if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG
                            && NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0) {

                        // A clone, so editing or recording never changes the stored entry until
                        // SAVE.
                        _oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();

                    }
                    else {
                        _oldProg = new ProgKey();
                    }

                    // Null here makes SaveProg fall back to _oldProg until a new recording starts.
                    _progKey = null;

                    // Load origin prog.
                    if (_oldProg != null && _oldProg.step > 0) {
                        // Shows the stored steps, then takes their roll, delay and combo settings
                        // into the bound properties.
                        ShowProg(_oldProg);

                        IsRoll = _oldProg.isRoll;
                        RollDelay = _oldProg.rollDelay;
                        IsComboMode = _oldProg.isComboMode;

                    }
                    
                    // The thread and its event are created on the first OPEN only; the event
                    // starts reset, so the thread waits until recording begins.
                    if (recordProgThread == null) {
                        StartRecordProgThread();
                    }

                    IsEnabled = true;

                    // With no stored macro, recording starts at once.
                    if (ProgList.Count == 0) {
                        //开始录制
                        IsRecording = true;
                    }

                    break;

                case ProgModePageCmd.SAVE:

                    // Saving keeps IsRecording as it is; SaveProg uses whatever _progKey or
                    // _oldProg hold at that moment.
                    SaveProg();

                    break;

                case ProgModePageCmd.CLOSE:

                    IsEnabled = false;
                    // Marks that the next recording stop must discard its result instead of
                    // showing it.
                    IsMouseHookStop = true;
                    break;

                case ProgModePageCmd.APPLY_DELAY:

                    // The first row gets the fixed interval "4800" and every later row the typed
                    // TotalDelay; for 3 rows and "50" the intervals become "4800", "50", "50".
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "4800";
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
                default:
                    break;
            }
        }

        // Add hooked key event.
        private void AddMouseAction(uint delay, int column, int row, bool is_mouse) {

            // The low byte of row is the key code used as an index into VK_TO_INDEX, whose two
            // columns give the on-screen column and row; 255 in either means the key has no place
            // and the event is dropped.
            if ((row & 0xff) < KeyList.VK_TO_INDEX.GetLength(0)) {

                byte curCol = KeyList.VK_TO_INDEX[row & 0xff, 0];
                byte curRow = KeyList.VK_TO_INDEX[row & 0xff, 1];
                if (curCol != 255 && curRow != 255) {
                    // All work on the shared on-screen keys and on _progKey runs on the UI thread,
                    // and Invoke blocks the recording thread until it is done.
                    Application.Current.Dispatcher.Invoke(() => {
                        // column carries the Windows message: 0x100 and 0x104 are WM_KEYDOWN and
                        // WM_SYSKEYDOWN, 0x101 and 0x105 are WM_KEYUP and WM_SYSKEYUP; other
                        // messages add nothing.
                        if (column == 0x100 || column == 0x104) {
                            // HOOK_KEYDOWN
                            KeyList.EnterDetected(row, ref curRow, ref curCol);
                            // A press is recorded only if the key is not already down from either
                            // source, so Windows' repeated keydown messages for a held key add a
                            // single step.
                            if (!ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsKeyDown
                                    && !ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsMouseDown) {
                                // downCnt grows even when the macro is full, so the counts still
                                // reflect the presses for the balance check on stop and save.
                                _progKey.downCnt++;
                                if (_progKey.step < 600) {
                                    _progKey.interval[_progKey.step] = delay;
                                    _progKey.type[_progKey.step] = 0;
                                    _progKey.keyRow[_progKey.step] = curRow;
                                    _progKey.keyCol[_progKey.step] = curCol;
                                    _progKey.status[_progKey.step] = 1;
                                    _progKey.step++;
                                }
                                else {
                                    ProgFullTipShow = true;
                                }

                            }
                            
                            // Marks which source is holding the key, so a later release from the
                            // other source does not end it.
                            if (is_mouse) {
                                ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsMouseDown = true;
                            }
                            else {
                                ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsKeyDown = true;
                            }
                        }
                        else if (column == 0x101 || column == 0x105) {
                            // HOOK_KEYUP
                            KeyList.EnterDetected(row, ref curRow, ref curCol);
                            // A release from one source while the other still holds the key
                            // records nothing; a key pressed physically and by click therefore
                            // gives one down step and one up step.
                            if (is_mouse) {
                                ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsMouseDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsKeyDown) {
                                    return;
                                }
                            }
                            else {
                                ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsKeyDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsMouseDown) {
                                    return;
                                }
                            }
                            
                            _progKey.upCnt++;
                            if (_progKey.step < 600) {
                                _progKey.interval[_progKey.step] = delay;
                                _progKey.type[_progKey.step] = 0;
                                _progKey.keyRow[_progKey.step] = curRow;
                                _progKey.keyCol[_progKey.step] = curCol;
                                _progKey.status[_progKey.step] = 0;
                                _progKey.step++;
                            }
                            else {
                                ProgFullTipShow = true;
                            }

                        }
                    });
                }
            }
        }

        // Add clicked on-screen key.
        private void AddKeyboardAction(uint delay, byte state, byte curRow, byte curCol) {
            // On-screen clicks use the IsMouseDown flag of the same key grid as hooked keys, so
            // pressing a key both ways records it once.
            Application.Current.Dispatcher.Invoke(() => {
                // state 1 is a press and anything else a release.
                if (state == 1) {
                    // HOOK_KEYDOWN
                    if (!ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsKeyDown
                            && !ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsMouseDown) {
                        _progKey.downCnt++;
                        if (_progKey.step < 600) {
                            _progKey.interval[_progKey.step] = delay;
                            _progKey.keyRow[_progKey.step] = curRow;
                            _progKey.keyCol[_progKey.step] = curCol;
                            _progKey.status[_progKey.step] = 1;
                            _progKey.step++;
                        }
                        else {
                            ProgFullTipShow = true;
                        }
                    }
                    ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsMouseDown = true;
                }
                else {
                    // HOOK_KEYUP
                    ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsMouseDown = false;
                    if (ComboKeyProgViewModel.Instance.pkb[curRow, curCol].IsKeyDown) {
                        return;
                    }
                    _progKey.upCnt++;
                    if (_progKey.step < 600) {
                        _progKey.interval[_progKey.step] = delay;
                        _progKey.keyRow[_progKey.step] = curRow;
                        _progKey.keyCol[_progKey.step] = curCol;
                        _progKey.status[_progKey.step] = 0;
                        _progKey.step++;
                    }
                    else {
                        ProgFullTipShow = true;
                    }

                }
            });
        }

        // Add mouse event handle.
        private void AddMouseHandle(uint delay, int state, int button) {
            // The step is written on the recording thread; only the button highlight below is
            // marshalled to the UI thread.
            if (_progKey.step < 600) {
                _progKey.interval[_progKey.step] = delay;
                _progKey.type[_progKey.step] = EventType.MOUSE;
                _progKey.mouseButton[_progKey.step] = (byte)button;
                _progKey.status[_progKey.step] = (byte)state;
                _progKey.step++;
            }
            else {
                ProgFullTipShow = true;
            }
            Application.Current.Dispatcher.Invoke(() => {
                if ((byte)state == 1) {
                    // The button number halved picks the on-screen button, for example button 4
                    // lights index 2; the index must stay below 3.
                    _buttonArray[(byte)button >> 1].IsMouseDown = true;
                }
                else {
                    _buttonArray[(byte)button >> 1].IsMouseDown = false;
                }
            });
        }

        // Show prog to list.
        private void ShowProg(ProgKey prog) {
            // Replaces the whole list with one row per step of prog, built by ProgStep from the
            // step index.
            if (prog.step > 0) {

                if (ProgList.Count > 0) {
                    ProgList.Clear();
                }

                for (int i = 0; i < prog.step; i++) {
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else {
                // A macro with no steps throws instead of clearing the list, so callers check step
                // before calling.
                throw new Exception("Length of prog can not less than 0!");
            }
        }

        // Convert recorded times to step intervals.
        private void ComboStateProcess() {
            // Walks backwards so each subtraction still sees the earlier absolute value. For
            // example, times 300 and 450 at indices 2 and 3 become 450-300 = 150 at index 3.
            // Index 0 keeps its recorded value.
            for (int i = _progKey.step - 1; i > 0; i--) {
                _progKey.interval[i] -= _progKey.interval[i - 1];
            }

        }

        /// <summary>
        /// Queues one combo's settings and macro into the connected device's send ring buffer;
        /// conn_index must point at a device with a hidDev, which SaveProg checks only for
        /// conn_index.
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd) {
            // Total step count across combos, sent in bytes 3 and 4 of the two trigger packets and
            // the header packet.
            ushort cntStep = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Two trigger packets, numbered 1 and 2 in byte 2; the first carries trig_key[0..2],
            // the second trig_key[3..5].
            for (int i = 0; i < 2; i++) {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)USB_CMD.CMD_SET;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)TASK_CMD.CBK_DATA_UPLOAD;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cntStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cntStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                for (int j = i * 3; j < i * 3 + 3; j++) {
                    if (j < 6) {
                        // Each 32-bit trigger key is stored low byte first in four bytes from
                        // offset 8; for example j = 4 in the second packet lands at bytes 12 to
                        // 15.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }

                // The row is filled first, then WaitSendBufRoom is called, and only then does
                // writeAddr move on and wrap at 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // Header packet, numbered 3 in byte 2, with the combo count, combo index, active flag
            // and mode.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)USB_CMD.CMD_SET;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)TASK_CMD.CBK_DATA_UPLOAD;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cntStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cntStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            // Step count, roll, combo mode and roll delay are written only for a non-empty macro.
            if (prog_key.step > 0) {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int part_num;
            int part_last;
            // Any step count is divisible by 1, so each step gets its own packet: part_num equals
            // the step count and the last part holds 1 step.
            if ((prog_key.step % 1) == 0) {
                part_num = prog_key.step / 1;
                part_last = 1;
            }
            else {
                part_num = prog_key.step / 1 + 1;
                part_last = prog_key.step % 1;
            }

            // One packet per step; for 5 steps, parts 0 to 4 are sent with part_num 5 in bytes 3
            // and 4 and the part number in bytes 5 and 6.
            for (int i = 0; i < part_num; i++) {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)USB_CMD.CMD_SET;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)TASK_CMD.MCU_PROG;
                // cbk_cmd goes in byte 2 of each step packet; SaveProg passes CBK_CMD.CBK_SET.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)part_num;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(part_num >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)part_last;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;
                // Total step count again in bytes 10 and 11, alongside the combo index in byte 8.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                int loop_num;
                if (i != (part_num - 1))
                    loop_num = 1;
                else
                    loop_num = part_last;
                for (int j = 0; j < loop_num; j++) {
                    int index_loop = i + j;
                    int start_index = j * 8;
                    // With one step per packet, j is 0 and index_loop equals i, so step i lands at
                    // offset 12; only the low 16 bits of its interval are sent, in bytes 12 and
                    // 13.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + start_index] = (byte)prog_key.interval[index_loop];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + start_index] = (byte)(prog_key.interval[index_loop] >> 8);
                    // Byte 16 holds the event type; a keyboard step adds column and row in 17 and
                    // 18, a mouse step its button in 17.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + start_index] = prog_key.type[index_loop];
                    if (prog_key.type[index_loop] == EventType.KEYBOARD) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + start_index] = prog_key.keyCol[index_loop];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + start_index] = prog_key.keyRow[index_loop];
                    }
                    else if (prog_key.type[index_loop] == EventType.MOUSE) {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + start_index] = prog_key.mouseButton[index_loop];
                    }
                    // Byte 19 holds the step's status: 1 for a press, 0 for a release in the
                    // keyboard paths, or the mouse state as recorded.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + start_index] = prog_key.status[index_loop];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        // Set combo keyboard data. 
        private void ComboKeyDataSet() {

            // Copies the trigger keys from the trigger page's current combo, so the saved entry
            // does not share that array.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            // Takes the mode from cur_cbk, replacing the PROG mode SaveProg set on this entry just
            // before.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            // Stores a clone of the new recording only if it is balanced; otherwise the entry
            // keeps the macro SaveProg assigned.
            if (_progKey != null && _progKey.step > 0 && _progKey.downCnt <= _progKey.upCnt) {
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = _progKey.Clone();
            }
        }

        // Save keyboard prog, write to mcu.
        private void SaveProg() {
            // With no connection nothing is saved and EnabledLevel is left unchanged.
            if (NavigationViewModel.Instance.conn_index != -1) {

                // Lowered for the save; both early exits below raise it again when it is below
                // zero.
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey progKey = null;
                // Prefers a balanced new recording and writes the current roll and combo settings
                // into it, with roll delay raised to at least 1.
                if (_progKey != null && _progKey.step > 0 && _progKey.downCnt <= _progKey.upCnt) {
                    _progKey.isRoll = IsRoll;
                    _progKey.isComboMode = IsComboMode;

                    if (RollDelay < 1) {
                        RollDelay = 1;
                    }
                    _progKey.rollDelay = RollDelay;

                    progKey = _progKey;
                }
                else if (_oldProg != null && _oldProg.step > 0) {
                    _oldProg.isRoll = IsRoll;
                    _oldProg.isComboMode = IsComboMode;

                    if (IsRoll == 1) {
                        if (RollDelay < 1) {
                            RollDelay = 1;
                        }
                        _oldProg.rollDelay = RollDelay;
                    }

                    progKey = _oldProg;
                }
                
                if (progKey != null && progKey.step > 0) {

                    // Keeps the entry's previous mode and macro so they can be put back if the
                    // total gets too large.
                    KEY_MODE oldMode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = progKey;

                    // The limit of 600 applies to the steps of all combos together. A save that
                    // goes over gives this combo its previous mode and macro back instead of
                    // sending it.
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 600) {
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = oldMode;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = oldProg;
                        ComboKeyProgViewModel.Instance.UpdateCntStep();
                        MessageBox.Show("Prog is too big!", "Error");
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        return;
                    }

                    // Resets this combo's modifier and media settings in ComboKeyProgViewModel
                    // before the entry is filled and sent.
                    ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                    ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                    ComboKeyDataSet();

                    // Sends the macro chosen above, which is the same object that ComboKeyDataSet
                    // may have replaced in the entry with a clone.
                    SendProgData(progKey, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                    ComboKeyProgViewModel.Instance.UpdateCBKList();

                }
                else if (MainWindowViewModel.Instance.EnabledLevel < 0) {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
                
            }
        }

        // Start record prog thread.
        private void StartRecordProgThread() {

            // Starts reset, so the new thread blocks on WaitOne until IsRecording becomes true.
            recordProgHandle = new ManualResetEvent(false);
            recordProgThread = new Thread(RecordProgThread);
            recordProgThread.Priority = ThreadPriority.Highest;
            recordProgThread.Start();
        }

        // Record prog thread.
        private void RecordProgThread() {

            // Runs for the life of the process; each pass handles at most one event from each ring
            // buffer, in the order hooked keys, clicked keys, clicked mouse buttons.
            while (true) {
                // Returns at once while the event is set, so passes repeat back to back while
                // recording.
                recordProgHandle.WaitOne();

                // Local copy, so the whole pass works on one hook even if recording stops meanwhile.
                Hook hook = this.hook;
                if (hook != null) {
                    // readAddr equal to writeAddr means the buffer is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr) {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == EventType.KEYBOARD) {
                            // Passes the message as column and the hwnd field as row, which
                            // AddMouseAction reads as the key code; false marks the event as
                            // coming from the physical keyboard.
                            AddMouseAction(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                    hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                    hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else {
                            while (true) {
                            }
                        }

                        // Advances and wraps the read index only after the event is handled.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Clicks on on-screen keys arrive with their row and column already resolved.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr) {
                        AddKeyboardAction(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Entries written by ProgMouseCmd_Execute, with the button number stored in
                    // the row field.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr) {
                        AddMouseHandle(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                                hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                                hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);

                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    
                    // Sleeps 1 ms only when all three buffers are empty, so a burst of events is
                    // drained without pauses.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr
                            && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr
                            && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr) {
                        Thread.Sleep(1);
                    }

                }

            }

        }

    }
}

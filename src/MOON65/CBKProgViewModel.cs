/*
 * Records a key and mouse macro for one combo-key slot, shows it as an editable step list, and
 * stores it and sends it to the connected device. Turning IsRecording on clears the list, creates
 * a keyboard Hook and sets a ManualResetEvent. That event lets a background thread drain three
 * ring FIFOs on the Hook, and each entry becomes a step in current_prog carrying an absolute time;
 * the two key handlers do their work on the UI dispatcher. Turning recording off resets the event,
 * drops the hook, converts the times into per-step delays and redraws ProgList. The OPEN page
 * command loads the slot's stored macro into tmp_prog. SAVE writes current_prog or tmp_prog into
 * the shared cbkProg table and sends it as packets through the device's 512-row send ring.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Input;

namespace RenraDex.Keyboard.MOON65
{
    public class CBKProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the shared instance. Instance creates one on first read only while
        /// none is stored; the setter and the public constructor both let other instances exist.
        /// </summary>
        private static CBKProgViewModel instance = null;

        public static CBKProgViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CBKProgViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }
        /// <summary>
        /// Starts with an empty step list and wires the two commands. The listener thread, the hook
        /// and the button array are created later, by OPEN, by starting a recording and by
        /// LoadedCmd_Execute.
        /// </summary>
        public CBKProgViewModel()
        {
            ProgList = new ObservableCollection<prog_step>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }
        private ObservableCollection<prog_step> _progList;

        public ObservableCollection<prog_step> ProgList
        {
            get => _progList;
            set
            {
                _progList = value;
                OnPropertyChanged("ProgList");
            }
        }
        private bool _isMouseHookStop = false;

        public bool IsMouseHookStop
        {
            get => _isMouseHookStop;
            set { _isMouseHookStop = value; }
        }
        /// <summary>
        /// Kept as a byte because Save copies it straight into prog_key.is_roll, and SendProgData
        /// sends that as one packet byte.
        /// </summary>
        private byte _isRoll = 0;

        public byte IsRoll
        {
            get => _isRoll;
            set
            {
                _isRoll = value;
                // Switching roll on while RollDelay is 0 restores the default of 30. Switching it
                // off leaves RollDelay as it is.
                if (_isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }
        /// <summary>
        /// Default 1. UnloadedCmd_Execute puts it back to 1, and OPEN overwrites it from a stored
        /// macro.
        /// </summary>
        private byte _isComboMode = 1;

        public byte IsComboMode
        {
            get => _isComboMode;
            set
            {
                _isComboMode = value;
                OnPropertyChanged("IsComboMode");
            }
        }
        /// <summary>
        /// Delay used when roll is on, default 30. Save raises any value below 1 to 1 before
        /// copying it into the macro, and the packet carries it as two bytes, low byte first.
        /// </summary>
        private ushort _rollDelay = 30;

        public ushort RollDelay
        {
            get => _rollDelay;
            set
            {
                _rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }
        private bool _isRightOpen;

        public bool IsRightOpen
        {
            get => _isRightOpen;
            set
            {
                _isRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }
        /// <summary>
        /// Delay text from the right-click menu. APPLY_DELAY copies it into the Interval of every
        /// step but the first, and opening the menu empties it.
        /// </summary>
        private string _totalDelay = "";

        public string TotalDelay
        {
            get => _totalDelay;
            set
            {
                _totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        private bool _isTipShow;

        public bool IsTipShow
        {
            get => _isTipShow;
            set
            {
                _isTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }
        /// <summary>
        /// Raised by the capture handlers when a step arrives while 600 steps are already stored;
        /// lowered when recording stops.
        /// </summary>
        private bool _progFullTipShow;

        public bool ProgFullTipShow
        {
            get => _progFullTipShow;
            set
            {
                _progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }
        private bool _isRecording;

        public bool IsRecording
        {
            get => _isRecording;
            set
            {
                // Only a real change runs the start or stop sequence, so OPEN and
                // UnloadedCmd_Execute can set false freely when nothing is recording.
                if (_isRecording != value)
                {
                    _isRecording = value;
                    if (_isRecording)
                    {
                        /* 录制状态 */
                        if (ProgList.Count > 0)
                        {
                            // Starting a recording discards whatever the list showed, including a
                            // drawn stored macro. tmp_prog itself is kept, so it can be redrawn if
                            // this recording is thrown away.
                            ProgList.Clear();
                        }
                        //开始录制初始化prog
                        current_prog = new prog_key(600);

                        // The connected device, if there is one, gets HOOK_OP_CMD before the hook
                        // is created. A conn_index of -1 or a null hidDev skips this step.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }
                        // The hook must exist before the event is set, because the listener thread
                        // reads this.hook as soon as WaitOne returns and does nothing with a null
                        // hook.
                        hook = new Hook(HookMode.KB);
                        progCaptureStartSws.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The event is reset before the hook is dropped, so the listener
                            // blocks at its next WaitOne. A pass already running works on its own
                            // local copy of the hook, so nulling the field does not affect that
                            // pass.
                            progCaptureStartSws.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        // Mirrors the start sequence: HOOK_ED_CMD goes to the connected device
                        // after the hook is gone.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }
                        // isClear is set by the CLOSE page command. When it is set, this stop
                        // skips conversion and drawing and only clears the flag.
                        if (!isClear)
                        {
                            // A recording is kept only if it has steps and at least as many
                            // releases as presses. Example: down_cnt 3 with up_cnt 2 means a key
                            // was still held, so the recording is thrown away.
                            if (current_prog.step > 0 && current_prog.down_cnt <= current_prog.up_cnt)
                            {
                                // Converts the absolute times into delays. Here is the only place
                                // this happens, so a kept recording is converted once, before it
                                // is drawn and before Save can send it.
                                ProgDataFormat();

                                DrawTaggedProg(current_prog);
                            }
                            else
                            {
                                // Zeroing step makes Save fall back to tmp_prog. The stored macro
                                // is redrawn because the list was cleared when recording began;
                                // with no stored macro the list stays empty.
                                current_prog.step = 0;
                                if (tmp_prog.step > 0)
                                {
                                    DrawTaggedProg(tmp_prog);
                                }
                            }
                        }
                        else
                        {
                            isClear = false;
                        }
                        // Runs on both paths, so the combo page's key-down state is cleared
                        // whenever a recording stops, kept or not.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }
        private RelayCommand _rightMenuOpen;
        /// <summary>
        /// 右键菜单打开
        /// </summary>
        public RelayCommand RightMenuOpen
        {
            get => _rightMenuOpen;
            set { _rightMenuOpen = value; }
        }

        /// <summary>
        /// Opens the delay menu only when nothing is recording and the list has steps, and empties
        /// the old delay text first.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording)
            {
                if (ProgList.Count > 0)
                {
                    TotalDelay = "";
                    IsRightOpen = true;
                }
            }
        }

        private RelayCommand _progMouseCmd;

        public RelayCommand ProgMouseCmd
        {
            get { return _progMouseCmd; }
            set { _progMouseCmd = value; }
        }

        /// <summary>
        /// Queues a click from the on-screen mouse buttons into the hook's mouse FIFO. The
        /// parameter is "state,button"; for example "1,2" gives state 1 and button 2. Nothing
        /// happens unless a recording hook exists.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] strParams = parameter.ToString().Split(',');
                byte state = Convert.ToByte(strParams[0]);
                byte button = Convert.ToByte(strParams[1]);

                // Every field is filled before writeAddr advances, because the listener treats
                // readAddr != writeAddr as an entry ready to read. Type 1 marks the entry as a
                // mouse event.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                // The delay is taken from hook.progTim at the moment of the click, not from the
                // time the listener reads the entry.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = button;

                // Advancing writeAddr, wrapped at MAX_PROG_STEP, is what hands the entry to the
                // listener thread.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// Three on-screen mouse buttons, indexed by their AppCol. ProgCaptureHookMouseDown uses
        /// them to show the pressed state.
        /// </summary>
        private ProgKeyboardButton[] keyCbkButton;
        /// <summary>
        /// Non-null only while recording. The listener thread and ProgMouseCmd_Execute both test it
        /// before use.
        /// </summary>
        public Hook hook = null;
        /// <summary>
        /// Macro being recorded. It holds absolute times during capture and per-step delays after
        /// ProgDataFormat, and it is null after OPEN until a recording starts.
        /// </summary>
        private prog_key current_prog;
        /// <summary>
        /// Clone of the slot's stored macro, or an empty prog_key, set by OPEN. Save uses it when
        /// no new recording has steps.
        /// </summary>
        private prog_key tmp_prog;
        /// <summary>
        /// Listener thread. The first OPEN starts it and it loops for the life of this instance.
        /// </summary>
        private Thread th;
        /// <summary>
        /// Gate for the listener thread: set while recording and reset when recording stops.
        /// StartListenThread creates it unsignaled.
        /// </summary>
        ManualResetEvent progCaptureStartSws = null;

        #region 触发
        /// <summary>
        /// 页面加载时触发
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // The button array is built once; later loads overwrite its entries.
            if (keyCbkButton == null)
            {
                keyCbkButton = new ProgKeyboardButton[3];
            }
            // Every child of the grid is cast to ProgKeyboardButton and stored at its AppCol,
            // which must fall between 0 and 2.
            foreach (ProgKeyboardButton thisBtn in (parameter as System.Windows.Controls.Grid).Children)
            {
                keyCbkButton[(int)thisBtn.AppCol] = thisBtn;
            }
            IsTipShow = false;

            // Loading the page runs the OPEN command, which either draws the stored macro or
            // starts recording.
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// 页面关闭时清楚
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // This runs the stop sequence of IsRecording, so a recording in progress is converted
            // and drawn unless CLOSE set isClear first. The list is then cleared anyway.
            IsRecording = false;
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }
            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            // Roll and combo go back to their defaults of 0 and 1. The next opening starts from
            // these unless OPEN loads a stored macro.
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
            if (IsComboMode == 0)
            {
                IsComboMode = 1;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command string is parsed into prog_key_page_cmd ignoring case. An unknown name
            // makes Enum.Parse throw.
            switch ((prog_key_page_cmd)Enum.Parse(typeof(prog_key_page_cmd), (string)parameter, true))
            {
                case prog_key_page_cmd.OPEN:
                    {
                        // Any recording still running is stopped first. isClear is then cleared so
                        // that the next stop is processed normally.
                        IsRecording = false;
                        isClear = false;
                        // A stored macro is taken only from a slot already in PROG mode with at
                        // least one step, and tmp_prog becomes a clone of it. Every other case
                        // starts from an empty prog_key.
                        if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == key_mode_t.PROG)
                        {
                            if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                            {
                                tmp_prog = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.clone();
                            }
                            else
                            {
                                tmp_prog = new prog_key();
                            }
                        }
                        else
                        {
                            tmp_prog = new prog_key();
                        }
                        // Dropping current_prog makes Save fall back to tmp_prog until a new
                        // recording has steps.
                        current_prog = null;

                        if (tmp_prog != null && tmp_prog.step > 0)
                        {
                            DrawTaggedProg(tmp_prog);

                            // IsRoll is assigned before RollDelay, so any default of 30 that
                            // IsRoll applies is then replaced by the stored delay.
                            IsRoll = tmp_prog.is_roll;
                            RollDelay = tmp_prog.roll_delay;
                            IsComboMode = tmp_prog.is_combo;
                        }
                        ///初始化监听线程
                        if (th == null)
                        {
                            // Only the first opening creates the listener thread; later openings
                            // reuse it.
                            StartListenThread();
                        }
                        IsEnabled = true;

                        // With no stored macro drawn, recording starts straight away.
                        if (ProgList.Count == 0)
                        {
                            //开始录制
                            IsRecording = true;
                        }
                    }
                    break;
                case prog_key_page_cmd.SAVE:
                    {
                        Save();
                    }
                    break;
                case prog_key_page_cmd.CLOSE:
                    {
                        // CLOSE does not stop recording. It only marks the next stop so that the
                        // recording is not converted or drawn.
                        IsEnabled = false;
                        isClear = true;
                    }
                    break;
                case prog_key_page_cmd.APPLY_DELAY:
                    {
                        // The first step gets a fixed delay text of 30 and every later step gets
                        // TotalDelay. The menu closes either way, and an empty list is left alone.
                        if (ProgList.Count > 0)
                        {
                            ProgList[0].Interval = "30";
                            for (int i = 1; i < ProgList.Count; i++)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }
                        IsRightOpen = false;
                    }
                    break;
                case prog_key_page_cmd.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                    }
                    break;
            }
        }
        #region 接收热键消息
        /// <summary>
        /// Set by CLOSE and cleared by the next stop of recording or by OPEN.
        /// </summary>
        private bool isClear = false;

        /// <summary>
        /// Handles one hooked key message on the UI thread through Dispatcher.Invoke, so the
        /// listener thread waits until the step is stored. Only the low byte of wParam indexes
        /// KeyList.VK_TO_INDEX; for example 0x0141 uses index 0x41. Indexes past the table, and a
        /// row or column of 0xFF, drop the message.
        /// </summary>
        private void ProgCaptureHookKeyDown(uint recv_time, int hwnd, int wParam, bool isMouse)
        {
            ///消息(开始/结束录制消息).
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Messages other than the four key-down and key-up kinds fall through the switch
                // and record nothing.
                if ((wParam & 0x00FF) >= KeyList.VK_TO_INDEX.GetLength(0))
                    return;
                byte row = KeyList.VK_TO_INDEX[wParam & 0x00FF, 0];
                byte col = KeyList.VK_TO_INDEX[wParam & 0x00FF, 1];
                if (row == 0xFF || col == 0xFF)
                    return;
                switch (hwnd)
                {
                    case Hook.WM_KEYDOWN:
                    case Hook.WM_SYSKEYDOWN:
                        {
                            // pad_enter_detect may change row and col before the key is looked up
                            // in the pkb grid.
                            KeyList.pad_enter_detect(wParam, ref row, ref col);
                            // A press is stored only when the key is not already held from either
                            // source. As a result, auto-repeated key-downs and a key seen by both
                            // the hook and the device add a single press step.
                            if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                //因触发热键时，一些按键蓝色表示已按下就不触发上下键事件了。
                                // down_cnt grows even when the buffer is full. The press/release
                                // balance check in IsRecording therefore still counts presses that
                                // were not stored.
                                current_prog.down_cnt++;
                                if (current_prog.step < 600)
                                {
                                    current_prog.interval[current_prog.step] = recv_time;
                                    current_prog.type[current_prog.step] = 0;
                                    current_prog.key_row[current_prog.step] = row;
                                    current_prog.key_col[current_prog.step] = col;
                                    current_prog.status[current_prog.step] = 1;
                                    current_prog.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // The held flag is set even when no step was stored, so the later
                            // release is matched against it.
                            if (isMouse)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }
                        }
                        break;
                    case Hook.WM_KEYUP:
                    case Hook.WM_SYSKEYUP:
                        {
                            KeyList.pad_enter_detect(wParam, ref row, ref col);
                            // A release clears only its own source's flag. If the other source
                            // still holds the key, no release step is stored, so every stored
                            // press gets exactly one stored release.
                            if (isMouse)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                {
                                    return;
                                }
                            }
                            // Like down_cnt, up_cnt grows even when the buffer is full.
                            current_prog.up_cnt++;
                            if (current_prog.step < 600)
                            {
                                current_prog.interval[current_prog.step] = recv_time;
                                current_prog.type[current_prog.step] = 0;
                                current_prog.key_row[current_prog.step] = row;
                                current_prog.key_col[current_prog.step] = col;
                                current_prog.status[current_prog.step] = 0;
                                current_prog.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        break;
                }
            }));
        }
        /// <summary>
        /// 宏编辑界面按键状态变化
        /// </summary>
        /// <param name="recv_time"></param>
        /// <param name="state"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        private void ProgCaptureKeyboardEvent(uint recv_time, byte state, byte row, byte col)
        {
            // Stores presses and releases that the device reports through clickKeyboardFIFO, on
            // the UI thread. The device source is tracked in the cell's IsMouseDown flag, the same
            // flag ProgCaptureHookKeyDown uses when isMouse is true, and the hook's IsKeyDown flag
            // pairs against it. Any state other than KEY_DOWN counts as a release.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if ((KEY_STATE_T)state == KEY_STATE_T.KEY_DOWN)
                {
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        current_prog.down_cnt++;
                        if (current_prog.step < 600)
                        {
                            current_prog.interval[current_prog.step] = recv_time;
                            current_prog.key_row[current_prog.step] = row;
                            current_prog.key_col[current_prog.step] = col;
                            current_prog.status[current_prog.step] = 1;
                            current_prog.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        return;
                    }
                    current_prog.up_cnt++;
                    if (current_prog.step < 600)
                    {
                        current_prog.interval[current_prog.step] = recv_time;
                        current_prog.key_row[current_prog.step] = row;
                        current_prog.key_col[current_prog.step] = col;
                        current_prog.status[current_prog.step] = 0;
                        current_prog.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            }));
        }

        private void ProgCaptureHookMouseDown(uint recv_time, int state, int row)
        {
            // Mouse steps are written on the listener thread with type 1, the button in ms_button
            // and the state as status. They do not touch down_cnt or up_cnt, so they never affect
            // whether the recording is kept.
            if (current_prog.step < 600)
            {
                current_prog.interval[current_prog.step] = recv_time;
                current_prog.type[current_prog.step] = 1;
                current_prog.ms_button[current_prog.step] = (byte)row;
                current_prog.status[current_prog.step] = (byte)state;
                current_prog.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            // Only the button highlight goes through the dispatcher. Its index is row / 2 in
            // integer division: values 0 and 1 select the first of the three buttons, 2 and 3 the
            // second, and 4 and 5 the third.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if ((byte)state == 1)
                {
                    keyCbkButton[(byte)row / 2].IsMouseDown = true;
                }
                else
                {
                    keyCbkButton[(byte)row / 2].IsMouseDown = false;
                }
            }));
        }
        #endregion
        #region 保存按键
        /// <summary>
        /// 保存宏编辑
        /// </summary>
        private void Save()
        {
            // Nothing is saved without a connection, because a stored macro is sent to the device
            // straight away.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered for the save. It is raised here only when nothing is
                // sent and the level is below zero; the send path leaves it lowered.
                MainWindowViewModel.Instance.EnabledLevel--;

                prog_key prog_key = null;
                // A new recording with steps takes precedence over the stored macro. Its roll
                // delay is always written, clamped to at least 1.
                if (current_prog != null && current_prog.step > 0)
                {
                    current_prog.is_roll = IsRoll;
                    current_prog.is_combo = IsComboMode;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    current_prog.roll_delay = RollDelay;
                    prog_key = current_prog;
                }
                else if (tmp_prog != null && tmp_prog.step > 0)
                {
                    tmp_prog.is_roll = IsRoll;
                    tmp_prog.is_combo = IsComboMode;
                    // For the stored macro the delay is written only when roll is on. With roll
                    // off, its stored roll_delay is kept.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        tmp_prog.roll_delay = RollDelay;
                    }
                    prog_key = tmp_prog;
                }
                bool backHome = false;
                if (prog_key != null && prog_key.step > 0)
                {
                    // The slot's old mode and macro are kept so they can be put back if the new
                    // macro does not fit.
                    key_mode_t oldMode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode;
                    prog_key oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = key_mode_t.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = prog_key;

                    // The limit of 600 applies to the total number of steps across all combo
                    // slots. If the new macro pushes the total past it, the slot gets its previous
                    // mode and macro back and nothing is sent.
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 600)
                    {
                        // UpdateCntStep is called again after the restore so its count matches the
                        // slot as it was before.
                        backHome = true;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = oldMode;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = oldProg;
                        ComboKeyProgViewModel.Instance.UpdateCntStep();
                        System.Windows.MessageBox.Show("总宏数量超出阈值!请减少宏数量!", "提示!");
                    }
                    else
                    {
                        // The slot's modifier and media settings are reset. UpdateCbkTrigKey then
                        // copies in the trigger keys, active flag and mode that SendProgData reads
                        // from the slot; that mode replaces the PROG set above.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                        UpdateCbkTrigKey();

                        SendProgData(prog_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);

                        // The combo list refreshes only after the packets are queued.
                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }
                }
                else
                {
                    backHome = true;
                }
                if (backHome && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }
        #endregion

        #region 绘制
        /// <summary>
        /// 绘制宏数据
        /// </summary>
        /// <param name="prog"></param>
        private void DrawTaggedProg(prog_key prog)
        {
            // Rebuilds the list with one prog_step per step. Callers check step > 0 first, because
            // a macro with no steps throws here.
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new prog_step(prog, i));
                }
            }
            else
            {
                throw new Exception("绘制宏数据大于0！");
            }
        }
        #endregion

        private void ProgDataFormat()
        {
            //将录制时间转换为相邻步骤的延时
            for (int i = current_prog.step - 1; i > 0; i--)
            {
                // Walks backwards so each subtraction still sees the previous step's absolute
                // time. Example: times 100, 150, 400 become 100, 50, 250; the first step keeps its
                // absolute time.
                current_prog.interval[i] -= current_prog.interval[i - 1];
            }
        }




        /// <summary>
        /// 将宏保存到设备
        /// </summary>
        /// <param name="prog_key"></param>
        /// <param name="index"></param>
        /// <param name="cbk_cmd"></param>
        public void SendProgData(prog_key prog_key, byte index, CBK_CMD cbk_cmd)
        {
            // Needs a live connection at conn_index. Each packet is written into the send-ring row
            // at writeAddr, then WaitSendBufRoom is called, then writeAddr moves to the next of
            // 512 rows. Bytes 3 and 4 of every header packet carry the total step count of all
            // slots, low byte first.
            ushort cbk_total_cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();
            // Two trigger packets, numbered 1 and 2 in byte 2, carry the slot's trigger keys as
            // 32-bit values, low byte first. Packet 1 holds keys 0 to 2 at bytes 8, 12 and 16;
            // packet 2 holds keys 3 and 4 at bytes 8 and 12, and j < 5 stops a sixth.
            for (int i = 0; i < 2; i++)
            {
                //将宏数据发送前置，存储过程适配性写入
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cbk_total_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cbk_total_cnt >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                for (int j = i * 3; j < i * 3 + 3; j++)
                {
                    if (j < 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // The third header packet, numbered 3, carries the slot count, the active flag and the
            // mode. For a non-empty macro it also carries the step count, the roll and combo flags
            // and the roll delay.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cbk_total_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cbk_total_cnt >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;

            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.is_roll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.is_combo;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.roll_delay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.roll_delay >> 8);
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            int addrLength, endCnt;

            // Dividing by one leaves addrLength equal to step and endCnt at 1, so each step goes
            // in its own packet. Example: a 3-step macro sends packets 0, 1 and 2 in bytes 5 and
            // 6, each with 3 in bytes 3 and 4.
            if (prog_key.step % 1 == 0)
            {
                addrLength = prog_key.step / 1;
                endCnt = 1;
            }
            else
            {
                addrLength = prog_key.step / 1 + 1;
                endCnt = prog_key.step % 1;
            }
            for (int i = 0; i < addrLength; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 14;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)addrLength;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(addrLength >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)endCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                int end;
                if (i != addrLength - 1)
                {
                    end = 1;
                }
                else
                {
                    end = endCnt;
                }
                for (int j = 0; j < end; j++)
                {
                    int index_i = i * 1 + j;
                    // The step starts at byte 12. Bytes 12 and 13 hold the low 16 bits of its
                    // delay and byte 16 its type. Key steps put the column and row at 17 and 18,
                    // mouse steps put the button at 17, and byte 19 holds the status.
                    int k = 12 + j * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, k] = (byte)prog_key.interval[index_i];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, k + 1] = (byte)(prog_key.interval[index_i] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, k + 4] = prog_key.type[index_i];
                    if (prog_key.type[index_i] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, k + 5] = prog_key.key_col[index_i];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, k + 6] = prog_key.key_row[index_i];
                    }
                    else if (prog_key.type[index_i] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, k + 5] = prog_key.ms_button[index_i];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, k + 7] = prog_key.status[index_i];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 全局cbk trigKey赋值
        /// </summary>
        private void UpdateCbkTrigKey()
        {
            // Cloning gives the slot its own uint array, so later edits on the trigger page do not
            // change the stored keys.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])(CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone());
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            // The slot receives a clone of a new recording. Without one, it keeps the prog that
            // Save assigned.
            if (current_prog != null && current_prog.step > 0)
            {
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = current_prog.clone();
            }
        }

        #region 线程
        private void StartListenThread()
        {
            // The event starts unsignaled, so the new thread blocks in WaitOne until a recording
            // sets it.
            progCaptureStartSws = new ManualResetEvent(false);
            th = new Thread(new ThreadStart(ExecMethodFunc));
            th.Priority = ThreadPriority.Highest;
            th.Start();
        }
        private void ExecMethodFunc()
        {
            // Each pass waits on the gate, then takes at most one entry from each FIFO, in the
            // order hook, device keyboard, mouse.
            while (true)
            {
                progCaptureStartSws.WaitOne();
                // The field is read once per pass, so a stop that nulls this.hook mid-pass does
                // not leave later lines of that pass facing null.
                Hook hook = this.hook;
                if (hook != null)
                {
                    /* hook过程监听事件 */
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            ProgCaptureHookKeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        // A read index advances only after its handler returns, and wraps at
                        // MAX_PROG_STEP like the write side.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    /* go arm 接收到键盘键的按键监听事件 */
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ProgCaptureKeyboardEvent(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                        hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    /* 鼠标按键监听事件 */
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        ProgCaptureHookMouseDown(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The thread sleeps 1 ms only when all three FIFOs are empty. A burst of
                    // entries drains without delay, while idle passes, which pass WaitOne at once
                    // while the gate is set, do not spin.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}

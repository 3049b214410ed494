/*
 * Records a keyboard and mouse macro for the key currently selected in FullKeyProgViewModel, shows
 * it as a list of steps, and writes it to the connected device. Opening the page takes the key's
 * stored macro as a fallback and starts one worker thread. Turning IsRecording on creates a fresh
 * 360-step buffer and a keyboard Hook, then releases the worker, which drains three ring buffers
 * on that hook (hook events, on-screen key clicks, on-screen mouse clicks) and appends steps
 * stamped with absolute times. Turning it off stops the hook, converts the times into gaps and
 * rebuilds the list. Saving stores the chosen macro in the shared key table and queues it as HID
 * packets.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Threading;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.Mix96
{
    /// <summary>
    /// View model behind the macro recording page, reached through the shared Instance; most of its
    /// state is read and written both on the UI thread and on the worker thread started by
    /// _threadStart.
    /// </summary>
    public class ProgModeViewModel : Helpers.ViewModelBase
    {
        static ProgModeViewModel _ProgModeViewModel;
        /// <summary>
        /// Created on the first get and kept afterwards; the setter can replace the shared object.
        /// </summary>
        public static ProgModeViewModel Instance
        {
            get { return _ProgModeViewModel ?? (_ProgModeViewModel = new ProgModeViewModel()); }
            set { _ProgModeViewModel = value; }
        }

        /// <summary>
        /// Non-null only while recording is on; the worker loop and ProgMouseCmd_Execute both test
        /// it for null to decide whether to accept input.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Copy of the selected key's stored macro, taken on OPEN; it is used when a new recording
        /// is empty or left a key held down.
        /// </summary>
        private ProgKey _progOld;
        /// <summary>
        /// Buffer of the recording in progress, sized for 360 steps; null after OPEN until
        /// recording is first turned on.
        /// </summary>
        private ProgKey _keyProgress;
        /// <summary>
        /// Started once, on the first OPEN, and then reused for every later recording.
        /// </summary>
        private Thread ProgThread;
        /// <summary>
        /// Gate for the worker loop: Set when recording starts and Reset when it stops, so the
        /// worker blocks between recordings.
        /// </summary>
        private ManualResetEvent is_progress_llhook_ready;
        /// <summary>
        /// Set by the CLOSE command so that the next stop of recording skips rebuilding the list;
        /// the stop path clears it again.
        /// </summary>
        private bool _isClose = false;

        /// <summary>
        /// Starts with an empty step list and binds both commands to their handlers.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();

            RightMenuOpen = new Helpers.RelayCommand(this.RightMenuOpen_Execute);
            ProgMouseCmd = new Helpers.RelayCommand(this.ProgMouseCmd_Execute);
        }

        private ObservableCollection<ProgStep> _progList;
        public ObservableCollection<ProgStep> ProgList
        {
            get { return _progList; }
            set
            {
                _progList = value;
                this.OnPropertyChanged("ProgList");
            }
        }

        private bool _isMouseHookStop = false;
        public bool IsMouseHookStop
        {
            get { return _isMouseHookStop; }
            set { _isMouseHookStop = value; }
        }

        /// <summary>
        /// Holds 0 or 1. Turning it on while RollDelay is 0 puts RollDelay back to 30, so a roll
        /// never starts with a zero delay.
        /// </summary>
        private byte _isRoll = 0x00;
        public byte IsRoll
        {
            get { return _isRoll; }
            set
            {
                _isRoll = value;
                if ((_isRoll == 1) && (RollDelay == 0))
                {
                    RollDelay = 30;
                }

                this.OnPropertyChanged("IsRoll");
            }
        }

        /// <summary>
        /// Defaults to 30; SendProgData sends it as two bytes, low byte first.
        /// </summary>
        private ushort _RollDelay = 30;
        public ushort RollDelay
        {
            get { return _RollDelay; }
            set
            {
                _RollDelay = Convert.ToUInt16(value);
                this.OnPropertyChanged("RollDelay");
            }
        }

        private bool _isRightOpen = false;
        public bool IsRightOpen
        {
            get { return _isRightOpen; }
            set
            {
                _isRightOpen = value;
                this.OnPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Text copied into every step except the first by APPLY_DELAY; RightMenuOpen_Execute
        /// resets it to "0" each time the menu opens.
        /// </summary>
        private string _TotalDelay = "0";
        public string TotalDelay
        {
            get { return _TotalDelay; }
            set
            {
                _TotalDelay = value;
                this.OnPropertyChanged("TotalDelay");
            }
        }

        private bool _isTipShow = false;
        public bool IsTipShow
        {
            get { return _isTipShow; }
            set
            {
                _isTipShow = value;
                this.OnPropertyChanged("IsTipShow");
            }
        }

        /// <summary>
        /// Raised when a step is dropped because the recording buffer already holds 360 steps;
        /// cleared when recording stops.
        /// </summary>
        private bool _ProgFullTipShow = false;
        public bool ProgFullTipShow 
        {
            get { return _ProgFullTipShow; }
            set
            {
                _ProgFullTipShow = value;
                this.OnPropertyChanged("ProgFullTipShow");
            }
        }

        /// <summary>
        /// Acts only on a real change, so setting the same value twice runs neither the start nor
        /// the stop path.
        /// </summary>
        private bool _isRecording = false;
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
                        // Starting discards whatever list was shown, including the stored macro
                        // loaded on OPEN.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        // 30 * 12 = 360 steps, the same limit checked in the _product methods and
                        // in _savePeogm.
                        _keyProgress = new ProgKey(30 * 12);
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }
                        // The hook is assigned before the event is Set, so the worker never wakes
                        // to a null hook at the start of a recording.
                        hook = new Hook(HookMode.KB);

                        is_progress_llhook_ready.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The gate is closed before the hook is cleared and dropped, so after
                            // its current pass the worker blocks rather than polling a
                            // half-cleared hook.
                            is_progress_llhook_ready.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }

                        // A CLOSE before this stop leaves the list alone; the flag is consumed in
                        // the else branch.
                        if (!_isClose)
                        {
                            // The new recording is kept only if it has steps and every counted
                            // press has a counted release. For example, A down, B down, A up gives
                            // downCnt 2 and upCnt 1, so it is discarded and the stored macro is
                            // shown again. _updateDelay must run before _refreshList because the
                            // list is built from the converted gaps.
                            if ((_keyProgress.step > 0) && (_keyProgress.downCnt <= _keyProgress.upCnt))
                            {
                                _updateDelay();
                                _refreshList(_keyProgress);
                                FullKeyProgViewModel.Instance.ProgFlagInit(_keyProgress);
                            }
                            else if (_progOld.step > 0)
                            {
                                _refreshList(_progOld);
                                FullKeyProgViewModel.Instance.ProgFlagInit(_progOld);
                            }
                        }
                        else
                        { 
                            _isClose = false;
                        }

                        // Drops the pressed state of the on-screen keys left from the recording.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    this.OnPropertyChanged("IsRecording");
                }
            }
        }

        private Helpers.RelayCommand _rightMenuOpen;
        public Helpers.RelayCommand RightMenuOpen
        {
            get { return _rightMenuOpen; }
            set { _rightMenuOpen = value; }
        }

        /// <summary>
        /// Opens the delay menu only when recording is off and there is at least one step to
        /// change.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if ((IsRecording == false) && (ProgList.Count > 0))
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }

        private Helpers.RelayCommand _progMouseCmd;
        public Helpers.RelayCommand ProgMouseCmd
        {
            get { return _progMouseCmd; }
            set { _progMouseCmd = value; }
        }

        /// <summary>
        /// Queues an on-screen mouse button event while recording is on. The parameter is
        /// "state,button", e.g. "1,2" gives state 1 and button 2. The entry is written at writeAddr
        /// with type 1 and a delay from the hook's timer, and the index then wraps at
        /// MAX_PROG_STEP; the worker loop reads it back and passes the value stored in row to
        /// _productMouseDown as the button.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] MouseState = parameter.ToString().Split(',');
                byte _state = Convert.ToByte(MouseState[0]);
                byte _button = Convert.ToByte(MouseState[1]);

                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = _state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = _button;

                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// The three on-screen mouse buttons, indexed by their AppCol; _productMouseDown lights one
        /// by button &gt;&gt; 1.
        /// </summary>
        UserControl.ProgKeyboardButton[] buttonMouses;

        /// <summary>
        /// Expects a Grid whose children are all ProgKeyboardButton, since the foreach casts each
        /// child; it fills the button table and then runs the OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (buttonMouses == null)
            {
                buttonMouses = new ProgKeyboardButton[3];
            }

            foreach (ProgKeyboardButton item in (parameter as Grid).Children)
            {
                buttonMouses[(int)item.AppCol] = item;
            }

            IsTipShow = false;

            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Leaving the page stops any recording (running the full stop path), deselects the current
        /// key, closes the delay menu, empties the list and turns roll off.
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

        /// <summary>
        /// The parameter is a command name, matched without regard to case; Enum.Parse throws on a
        /// name that is not in ProgModePageCmd.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            ProgModePageCmd cmd_param = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), parameter as string, true);

            switch (cmd_param)
            {
                case ProgModePageCmd.OPEN:
                    {
                        // Any recording still running is stopped before the stored macro is
                        // loaded, and _isClose is cleared afterwards so this stop cannot leave it
                        // set.
                        IsRecording = false;
                        _isClose = false;

                        // The macro comes from the shared key table at the current physical row
                        // and column.
                        _progOld = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                        // With no new recording, a later SAVE falls back to _progOld.
                        _keyProgress = null;
                        // Roll settings are taken from the stored macro only when it has steps;
                        // otherwise the previous IsRoll and RollDelay stay on screen.
                        if (_progOld.step > 0)
                        {
                            _refreshList(_progOld);
                            IsRoll = _progOld.isRoll;
                            RollDelay = _progOld.rollDelay;

                            FullKeyProgViewModel.Instance.ProgFlagInit(_progOld);
                        }

                        // The worker is started only once; later OPENs reuse it.
                        if (ProgThread == null)
                        {
                            _threadStart();
                        }

                        IsEnabled = true;
                    }
                    break;

                case ProgModePageCmd.SAVE:
                    {
                        _savePeogm();
                    }
                    break;

                case ProgModePageCmd.CLOSE:
                    {
                        // Marks the page as closing so that the stop of recording caused by
                        // unloading does not rebuild the list; if no recording is running, the
                        // flag stays set until the next OPEN clears it.
                        this.IsEnabled = false;
                        _isClose = true;
                    }
                    break;

                case ProgModePageCmd.APPLY_DELAY:
                    {
                        // Sets the first step to "0ms" and every later step to TotalDelay, e.g.
                        // four steps with "50ms" become "0ms", "50ms", "50ms", "50ms". An empty
                        // list is left as it is, and the menu closes either way.
                        if (ProgList.Count > 0)
                        {
                            ProgList[0].Interval = "0ms";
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
                    
                default:
                    break;
            }
        }

        /// <summary>
        /// Turns one keyboard hook event into a macro step. The low byte of vk_code indexes
        /// VK_TO_INDEX for a row and column, and 0xFF in either marks a code with no key, which is
        /// ignored. The work is run synchronously on the UI thread through the Dispatcher, because
        /// it touches the on-screen key states and the bound properties.
        /// </summary>
        void _productKeyboarDown(uint time, int state, int vk_code, bool isMouse)
        {
            byte row;
            byte col;

            if ((vk_code & 0xFF) < (KeyList.VK_TO_INDEX.GetLength(0)))
            {
                row = KeyList.VK_TO_INDEX[vk_code & 0xFF, 0];
                col = KeyList.VK_TO_INDEX[vk_code & 0xFF, 1];

                if ((row != 0xFF) && (col != 0xFF))
                {
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        // States 256 and 260 are handled as presses (status 1), and 257 and 261 as
                        // releases (status 0); any other state is ignored.
                        if ((state == 256) || (state == 260))
                        {
                            // EnterDetected can rewrite row and col through ref before they index
                            // pkb.
                            KeyList.EnterDetected(vk_code, ref row, ref col);
                            // A press is counted only if the key is not already held by the
                            // keyboard or by an on-screen click, so repeated downs while held add
                            // nothing.
                            if ((FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false)
                                && (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false))
                            {
                                // downCnt rises before the capacity check, so a press dropped for
                                // lack of room still counts toward the balance test made when
                                // recording stops.
                                _keyProgress.downCnt++;
                                if (_keyProgress.step < (360))
                                {
                                    _keyProgress.interval[_keyProgress.step] = time;
                                    _keyProgress.type[_keyProgress.step] = 0;
                                    _keyProgress.keyRow[_keyProgress.step] = row;
                                    _keyProgress.keyCol[_keyProgress.step] = col;
                                    _keyProgress.status[_keyProgress.step] = 1;

                                    _keyProgress.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }

                            // The held state is recorded by source, so a key held on both the
                            // keyboard and the screen needs both releases.
                            if (isMouse == true)
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }
                        }
                        else if ((state == 257) || (state == 261))
                        {
                            KeyList.EnterDetected(vk_code, ref row, ref col);

                            // A release is recorded only once neither source holds the key. For
                            // example, key held on the keyboard and clicked on screen: the screen
                            // release returns early, and the later keyboard release records the
                            // single up step.
                            if (isMouse == true)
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

                            // As with presses, upCnt rises even when the step itself is dropped
                            // because the buffer is full.
                            _keyProgress.upCnt++;
                            if (_keyProgress.step < (360))
                            {
                                _keyProgress.interval[_keyProgress.step] = time;
                                _keyProgress.type[_keyProgress.step] = 0;
                                _keyProgress.keyRow[_keyProgress.step] = row;
                                _keyProgress.keyCol[_keyProgress.step] = col;
                                _keyProgress.status[_keyProgress.step] = 0;

                                _keyProgress.step++;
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
        /// Turns an on-screen key click into a step, with the same press and release filtering as
        /// _productKeyboarDown. state 1 is a press and anything else is a release. The type entry
        /// is not written here, so the step keeps whatever type value is already at that index.
        /// </summary>
        void _productKeyboardMouseDown(uint time, byte state, byte row, byte col)
        {
            if (state == 1)
            {
                Application.Current.Dispatcher.Invoke((Action)delegate
                {
                    if ((FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false) && (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false))
                    {
                        _keyProgress.downCnt++;
                        if (_keyProgress.step < (360))
                        {
                            _keyProgress.interval[_keyProgress.step] = time;
                            _keyProgress.keyRow[_keyProgress.step] = row;
                            _keyProgress.keyCol[_keyProgress.step] = col;
                            _keyProgress.status[_keyProgress.step] = 1;

                            _keyProgress.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke((Action)delegate
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;

                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                    {
                        return;
                    }

                    _keyProgress.upCnt++;
                    if (_keyProgress.step < (360))
                    {
                        _keyProgress.interval[_keyProgress.step] = time;
                        _keyProgress.keyRow[_keyProgress.step] = row;
                        _keyProgress.keyCol[_keyProgress.step] = col;
                        _keyProgress.status[_keyProgress.step] = 0;

                        _keyProgress.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                });
            }
        }

        /// <summary>
        /// Records an on-screen mouse button step with type 1, the button and the raw state. It is
        /// not filtered for repeats and does not change downCnt or upCnt, so mouse steps never
        /// affect the balance test. The buffer is written on the worker thread, and only the button
        /// highlight goes through the Dispatcher.
        /// </summary>
        void _productMouseDown(uint time, int state, int button)
        {
            if (_keyProgress.step < (360))
            {
                _keyProgress.interval[_keyProgress.step] = time;
                _keyProgress.type[_keyProgress.step] = 1;
                _keyProgress.mouseButton[_keyProgress.step] = (byte)button;
                _keyProgress.status[_keyProgress.step] = (byte)state;

                _keyProgress.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke((Action)delegate
            {
                // button >> 1 picks the button: 0 and 1 give index 0, 2 and 3 give 1, 4 and 5 give
                // 2.
                buttonMouses[(byte)button >> 1].IsMouseDown = ((byte)state == 1);
            });
        }

        /// <summary>
        /// Rebuilds the list with one ProgStep for each index from 0 to step - 1. A macro with no
        /// steps throws a localized error, so callers check step &gt; 0 first.
        /// </summary>
        private void _refreshList(ProgKey RefreshKey)
        {
            if (RefreshKey.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear(); 
                }

                for (int i = 0; i < RefreshKey.step; i++)
                {
                    ProgList.Add(new ProgStep(RefreshKey, i));
                }
            }
            else
            {
                throw new Exception(DriverLan.GetStrByName("ERR_PROG_STEP_LEAST"));
            }
        }

        /// <summary>
        /// Converts absolute times into gaps in place. It walks from the end back so that each
        /// subtraction still sees the previous absolute time: 100, 150, 400 becomes 100, 50, 250.
        /// Index 0 keeps its absolute value, and a second call on the same buffer would change the
        /// gaps again.
        /// </summary>
        void _updateDelay()
        {
            for (int i = (_keyProgress.step - 1); i > 0; i--)
            {
                _keyProgress.interval[i] = _keyProgress.interval[i] - _keyProgress.interval[i - 1];
            }
        }

        /// <summary>
        /// Queues one header packet and then data packets for a key's macro. Each packet is one row
        /// of the connected device's send ring, and writeAddr wraps at 512. It reads the device at
        /// conn_index without checking for -1, so callers must have a connection.
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            //头部
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // Total steps over all keys, sent as bytes 4 and 5, low byte first; the header puts
            // row at byte 6 and column at byte 7.
            ushort all_step = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)all_step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(all_step >> 8);            
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1; //开始数据包
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Byte 8 packs the key's locked value into the high nibble with 1 in the low bit.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | 1);
            // Step count, roll flag and roll delay are written only for a non-empty macro; e.g.
            // rollDelay 300 (0x012C) is sent as 0x2C then 0x01.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }
            // The header takes one ring slot; the data packets follow in the next slots.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int total_cnt;
            int cnt_final;
            // Splits the steps into packets of one step each: remainder by 1 is always 0, so
            // total_cnt equals step and cnt_final is 1. For example, 5 steps give data packets 0
            // to 4, each with a single 8-byte record.
            if ((prog_key.step % 1) == 0)
            {
                total_cnt = prog_key.step / 1;
                cnt_final = 1;
            }
            else
            {
                total_cnt = (prog_key.step / 1) + 1;
                cnt_final = prog_key.step % 1;
            }

            // Each data packet repeats the command, packet count, packet index, column (byte 8),
            // row (byte 9) and step count before its records; note that column and row are in the
            // opposite order from the header.
            for (int i = 0; i < total_cnt; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)total_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(total_cnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)cnt_final;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                int cnt_item;
                // Only the last packet uses cnt_final; the others carry the full count per packet.
                if (i != (total_cnt - 1))
                {
                    cnt_item = 1;
                }
                else
                {
                    cnt_item = cnt_final;
                }

                for (int j = 0; j < cnt_item; j++)
                {
                    // index is the step number, and pointer offsets the record by 8 bytes within
                    // the packet, starting at byte 12.
                    int index = i * 1 + j;
                    int pointer = j * 8;

                    // Only the low 16 bits of the gap are sent, in bytes 12 and 13; e.g. 70000
                    // (0x11170) goes out as 0x70, 0x11.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + pointer] = (byte)prog_key.interval[index];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + pointer] = (byte)(prog_key.interval[index] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + pointer] = prog_key.type[index];
                    // A key step puts column then row in bytes 17 and 18; a mouse step puts its
                    // button in byte 17 only.
                    if (prog_key.type[index] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + pointer] = prog_key.keyCol[index];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + pointer] = prog_key.keyRow[index];
                    }
                    else if (prog_key.type[index] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + pointer] = prog_key.mouseButton[index];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + pointer] = prog_key.status[index];
                }

                // Each data packet moves the ring on by one slot, wrapping at 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Stores and sends the macro for the current key, only when a device is connected.
        /// EnabledLevel is lowered at the start and raised again here only on the paths that send
        /// nothing.
        /// </summary>
        private void _savePeogm()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey prog_new = null;
                // A new recording wins if it has steps and is balanced; its roll flag is copied
                // and its delay is raised to at least 1 (0 becomes 1).
                if ((_keyProgress != null) && (_keyProgress.step > 0) && (_keyProgress.downCnt <= _keyProgress.upCnt))
                {
                    _keyProgress.isRoll = IsRoll;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }

                    _keyProgress.rollDelay = RollDelay;

                    prog_new = _keyProgress;
                }
                else if ((_progOld != null) && (_progOld.step > 0))
                {
                    _progOld.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }

                        _progOld.rollDelay = RollDelay;
                    }                    

                    prog_new = _progOld;
                }

                bool no_change = false;
                // The key is switched to mode 1 with the new macro before the total is counted, so
                // UpdateAllStep includes it.
                if ((prog_new != null) && (prog_new.step > 0))
                {
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog_new;
                    int all_step = FullKeyProgViewModel.Instance.UpdateAllStep();
                    // The 360-step limit covers the macros on all keys together. Going over puts
                    // the key's previous mode and macro back and shows the memory overflow message
                    // instead of sending.
                    if (all_step > (30 * 12))
                    {
                        no_change = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show(DriverLan.GetStrByName("TIP_MEMORY_OVERFLOW"), DriverLan.GetStrByName("COMMON_ERROR"));
                    }
                    else
                    {
                        // Within the limit, the key's modifier and media settings are reset, the
                        // macro is queued as a single-key set, and the key is reloaded on screen.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        SendProgData(prog_new, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    // With no usable macro, nothing is written or sent.
                    no_change = true;
                }

                if (no_change == true)
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }

        /// <summary>
        /// The event is created unsignaled before the thread starts, so the worker blocks until the
        /// first recording begins; the thread runs at highest priority.
        /// </summary>
        void _threadStart()
        {
            is_progress_llhook_ready = new ManualResetEvent(false);
            ProgThread = new Thread(this._progressLoop);
            ProgThread.Priority = ThreadPriority.Highest;
            ProgThread.Start();
        }

        /// <summary>
        /// Worker loop that never ends. Each pass first waits on the gate and then copies this.hook
        /// into a local, so the stop path setting the field to null mid-pass does not affect this
        /// pass. A pass takes at most one entry from each of the three rings, in a fixed order; a
        /// ring is empty when readAddr equals writeAddr, and each read index wraps at
        /// MAX_PROG_STEP.
        /// </summary>
        void _progressLoop()
        {
            while (true)
            {
                is_progress_llhook_ready.WaitOne();

                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are passed on with delay as the time, wParam as the state
                        // and hwnd as the key code, as _productKeyboarDown expects.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            _productKeyboarDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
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
                        // Entries queued by clicks on the on-screen keyboard.
                        _productKeyboardMouseDown(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // Entries queued by ProgMouseCmd_Execute, whose row field holds the
                        // button.
                        _productMouseDown(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Sleeps 1 ms only when all three rings are empty, so queued events are
                    // drained without a delay between them.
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
    }
}

/*
 * Records keystrokes and clicks into a step macro for the selected key, lets the user edit step
 * gaps and repeat settings, and writes the result to the connected device. OPEN loads the key's
 * saved macro and starts a background thread that waits on hookGoOn. Setting IsRecording to true
 * installs a keyboard hook and opens that gate, and the thread then drains the hook's two FIFOs
 * and hands each event to the UI thread, where it becomes a press or release step with an absolute
 * timestamp in _recordProg. Setting IsRecording to false turns those timestamps into gaps and
 * rebuilds ProgList, or falls back to the saved macro. SAVE sums the edited gaps back into
 * timestamps and queues a header packet plus step packets in the device's send ring.
 */
using RenraDex.Keyboard.SK98;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.SK98
{
    public class ME_CustomViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Upper bound on recorded steps; presses or releases past it still raise the counters but
        /// are not stored, and ProgFullTipShow is set instead.
        /// </summary>
        private const int MAX_PROG_STEP = 800;
        /// <summary>
        /// Row count of the device send ring; writeAddr wraps modulo this after each queued packet.
        /// </summary>
        private const int USB_SEND_BUF_LEN = 512;
        /// <summary>
        /// Steps carried by each step packet in CaptureSaveOp; at 1, a macro of n steps goes out as
        /// n step packets.
        /// </summary>
        private const int SUB_PACK_MAX_STEP = 1;
        /// <summary>
        /// Bytes reserved per step inside a step packet, so step j of a packet starts at byte 12 +
        /// j * 8.
        /// </summary>
        private const int CROUSEL_ONE_STEP = 8;
        /// <summary>
        /// Windows keyboard message values compared against each hook entry's wParam; the SYS
        /// variants are handled exactly like the plain ones.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        /// <summary>
        /// State value of a click-keyboard entry that means pressed; any other value is treated as
        /// a release.
        /// </summary>
        private const byte KEY_STATE_DOWN = 1;
        /// <summary>
        /// Mode value written into the key's configuration and header packet when a macro is saved.
        /// </summary>
        private const byte KEY_MODE_CTM = 5;

        /// <summary>
        /// Created on first read and reused afterwards; the setter can replace the shared instance
        /// that other view models reach through this property.
        /// </summary>
        public static ME_CustomViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_CustomViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        private static ME_CustomViewModel _instance;

        /// <summary>
        /// Created when recording starts, cleared and set to null when it stops; ThreadDealFIFO
        /// reads its FIFOs only while it is non-null.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Copy of the selected key's saved macro taken on OPEN; it is the fallback that is shown
        /// and saved when no usable recording exists.
        /// </summary>
        private ME_Custom _formerProg;
        /// <summary>
        /// Receives steps while recording. It is null after OPEN until the first recording starts,
        /// and is replaced by a new buffer whenever a capture is discarded.
        /// </summary>
        private ME_Custom _recordProg;
        /// <summary>
        /// Set by CLOSE; when recording then stops, the capture is thrown away without rebuilding
        /// ProgList.
        /// </summary>
        private bool _escCapture = false;
        private Thread _threadDealFIFO;
        /// <summary>
        /// Gate for the FIFO thread, set while recording and reset when it stops. It is only
        /// created in CreateThreadDealFIFO, which OPEN calls, so OPEN must run before recording
        /// begins.
        /// </summary>
        private ManualResetEvent hookGoOn;

        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
        }

        private ObservableCollection<ME_CustomStep> _progList = null;
        /// <summary>
        /// Rows shown for editing; each row's Interval is the gap before that step, which
        /// ListToCustom sums back into timestamps on save.
        /// </summary>
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get
            {
                return _progList;
            }

            set
            {
                _progList = value;
                Changed("ProgList");
            }
        }

        private byte _isRoll = 0;
        /// <summary>
        /// 1 turns repeat on. Turning it on while RollDelay is 0 seeds the pause with 30.
        /// </summary>
        public byte IsRoll
        {
            get
            {
                return _isRoll;
            }

            set
            {
                _isRoll = value;
                if(_isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                Changed("IsRoll");
            }
        }

        /// <summary>
        /// Default pause of 200, also restored by OPEN for a key with no saved steps.
        /// </summary>
        private uint _rollDelay = 200;
        /// <summary>
        /// Extra pause after the last step before the macro repeats; CaptureSaveOp adds it to the
        /// last timestamp to form the stored rollDelay.
        /// </summary>
        public uint RollDelay
        {
            get
            {
                return _rollDelay;
            }

            set
            {
                // Convert.ToUInt16 keeps the stored value within 0 to 65535; a larger value throws
                // OverflowException and leaves the field unchanged.
                _rollDelay = Convert.ToUInt16(value);
                Changed("RollDelay");
            }
        }


        private bool _isRightOpen = false;
        public bool IsRightOpen
        {
            get
            {
                return _isRightOpen;
            }

            set
            {
                _isRightOpen = value;
                Changed("IsRightOpen");
            }
        }

        private string _totalDelay = "0";
        /// <summary>
        /// Text of the gap that APPLY_DELAY writes into every row after the first; it is reset to
        /// "0" each time the right panel opens.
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
                Changed("TotalDelay");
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
                Changed("IsTipShow");
            }
        }

        private bool _progFullTipShow = false;
        /// <summary>
        /// Set by the recording handlers when a step is dropped at MAX_PROG_STEP, and cleared
        /// whenever recording stops.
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
                Changed("ProgFullTipShow");
            }
        }

        

        private bool _isRecording = false;
        /// <summary>
        /// Starts or stops a recording; nothing runs when the value is unchanged, so repeated
        /// assignments cannot re-run either path.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return _isRecording;
            }

            set
            {
                if(_isRecording != value)
                {
                    _isRecording = value;
                    if (_isRecording)
                    {
                        // Starting wipes the displayed steps and the key flags so the new capture
                        // begins from nothing.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // Each recording gets a new buffer sized to MAX_PROG_STEP.
                        _recordProg = new ME_Custom((ushort)MAX_PROG_STEP);
                        _escCapture = false;
                        // The device is told that recording begins only when a connection is
                        // selected and it has a HID device.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        
                        // The hook must exist before the gate opens, because the FIFO thread reads
                        // this field as soon as it wakes.
                        hook = new Hook(HookMode.KB);
                        hookGoOn.Set();
                        
                    }
                    else
                    {
                        
                        // Removing the hook and closing the gate first means the FIFO thread takes
                        // no further events once its current pass ends, before _recordProg is
                        // finalized below.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            hookGoOn.Reset();
                        }

                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        if (!_escCapture)
                        {
                            // A capture is kept only if it has steps and every counted press has a
                            // counted release; e.g. stopping while a key is still held leaves
                            // downCnt 1 against upCnt 0, and the capture is rejected.
                            if (_recordProg.step > 0 && _recordProg.downCnt <= _recordProg.upCnt)
                            {
                               
                                // Must run before CreateListByCustom, which zeroes delay[0] and
                                // builds the rows from these gaps.
                                LocalToGlobal();

                                
                                CreateListByCustom(_recordProg);

                                
                                // Marks the keys used by the accepted recording in
                                // MixEnterViewModel.
                                MixEnterViewModel.Instance.ProgFlagInit(_recordProg);
                            }
                            else
                            {
                                // Rejected capture: the saved macro is shown again if it has
                                // steps, held-key marks are cleared, and the buffer is emptied so
                                // SAVE falls back to _formerProg.
                                if (_formerProg.step > 0)
                                {
                                    CreateListByCustom(_formerProg);
                                    MixEnterViewModel.Instance.ProgFlagInit(_formerProg);
                                }
                                MixEnterViewModel.Instance.KeyDownClear();
                                _recordProg = new ME_Custom((ushort)MAX_PROG_STEP);
                            }
                        }
                        else
                        {
                            // Escaped capture is dropped; ProgList and the key flags stay as the
                            // start of recording left them, which is empty.
                            _escCapture = false;
                            _recordProg = new ME_Custom((ushort)MAX_PROG_STEP);
                        }
                        // The full warning is cleared whichever way the recording ended.
                        ProgFullTipShow = false;
                    }

                    Changed("IsRecording");
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("OPEN");

        }



        public Helpers.RelayCommand RightMenuOpen { get; set; }
        /// <summary>
        /// The delay panel opens only when there are rows and no recording is running, with its
        /// field reset to "0".
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }

        public override void UnloadedCmd_Execute(object parameter)
        {   
 
            // Stopping any recording first lets the stop path run against the current state before
            // the list and flags are cleared below.
            IsRecording = false;

            // The selected key is deselected and redrawn from its stored settings.
            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
                
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }

            if(ProgList.Count > 0)
            {
                ProgList.Clear();
            }

            if(IsRoll == 1)
            {
                IsRoll = 0;
            }
        }

       

        private bool _isMouseHookStop = false;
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

        // 命令执行
        public override void PageCmd_Execute(object parameter)
        {

            // The command string is matched to ME_CustomPageCMD ignoring case; a string that names
            // no member makes Enum.Parse throw.
            switch((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:
                    _escCapture = false;
                    // The current key's saved macro, taken through Clone, becomes the session
                    // fallback, and _recordProg is dropped so SAVE ignores any earlier capture.
                    _formerProg = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    _recordProg = null;
                    if (_formerProg.step > 0)
                    {
                        for (int i = 0; i < _formerProg.step; i++)
                        {
                            // Rows built from the saved macro pass true, while rows from a new
                            // recording pass false in CreateListByCustom.
                            ProgList.Add(new ME_CustomStep(_formerProg, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(_formerProg);
                        // The repeat flag is applied before RollDelay, so the IsRoll setter's
                        // default of 30 is overwritten by the stored value.
                        IsRoll = _formerProg.isRoll;
                        if (IsRoll == 1)
                        {
                            // Saving stores rollDelay as RollDelay plus the last timestamp, so
                            // subtracting it recovers the user's pause; e.g. stored 230 with a
                            // last timestamp of 200 shows 30.
                            RollDelay = _formerProg.rollDelay - Convert.ToUInt32(_formerProg.delay[_formerProg.step - 1]);
                        }
                    }
                    else
                    {
                        // A key without saved steps starts with repeat off and the default pause
                        // of 200.
                        IsRoll = 0;
                        RollDelay = 200;
                    }

                    // The FIFO thread and its gate are created once, on the first OPEN, and reused
                    // by every later recording.
                    if (_threadDealFIFO == null)
                    {
                        CreateThreadDealFIFO();
                    }
                    IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    CaptureSaveOp();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    // Only flags the capture; it is discarded when IsRecording next goes false.
                    _escCapture = true;
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // Row 0 has no preceding step, so it gets 0. Every
                        // later row gets the same TotalDelay.
                        ProgList[0].Interval = "0";
                        for(int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;
                case ME_CustomPageCMD.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds ProgList from a macro whose delays are already gaps, zeroing the macro's first
        /// delay in place so the first row shows no wait. An empty macro throws, so both callers
        /// check step first.
        /// </summary>
        private void CreateListByCustom(ME_Custom prog)
        {
            if(prog.step > 0)
            {
                prog.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for(int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(prog, i, false));
                }
            }
            else
            {
                throw new Exception("宏不能为空");
            }
            
        }

        /// <summary>
        /// Converts absolute timestamps to gaps, walking backwards so each subtraction still sees
        /// the previous step's original timestamp. Index 0 keeps its value. E.g.
        /// 0,50,120,200 becomes 0,50,70,80.
        /// </summary>
        private void LocalToGlobal()
        {
            for(int i = _recordProg.step - 1; i > 0; i--)
            {
                _recordProg.delay[i] -= _recordProg.delay[i - 1];
            }
        }

        /// <summary>
        /// Runs on the FIFO thread for each keyboard hook entry. The low byte of the key code picks
        /// row and column from KeyList.VK_TO_INDEX, EnterDetected may adjust them, and positions
        /// where KeyList.IsPhyKey is false are ignored. Recording then happens on the UI thread,
        /// and Invoke blocks the FIFO thread until it finishes.
        /// </summary>
        private void KeyMouseProc(uint delay, int wParam, int vkCode, bool isMouse)
        {
            byte row = KeyList.VK_TO_INDEX[vkCode & 255, 0];
            byte col = KeyList.VK_TO_INDEX[vkCode & 255, 1];
            KeyList.EnterDetected(vkCode, ref row, ref col);
            if (!KeyList.IsPhyKey(row, col))
                return;

            Application.Current.Dispatcher.Invoke(() =>
            {
                if(wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN)
                {
                    // A press is recorded only when the key is not already marked down by either
                    // source, so repeated key-down messages while a key is held add no steps.
                    // downCnt rises even when the step is then dropped for lack of room.
                    if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                    {
                        _recordProg.downCnt++;
                        // step is capped at MAX_PROG_STEP; beyond it the press is counted but not
                        // stored.
                        if (_recordProg.step < MAX_PROG_STEP)
                        {
                            _recordProg.delay[_recordProg.step] = delay;
                            _recordProg.row[_recordProg.step] = row;
                            _recordProg.col[_recordProg.step] = col;
                            _recordProg.status[_recordProg.step] = 1;
                            _recordProg.step++;
                        }
                        else
                            ProgFullTipShow = true;
                    }

                    // The down mark is set for the source that sent the press, so the matching
                    // release from that source can be paired with it.
                    if (isMouse)
                    {
                        MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                    }
                    else
                    {
                        MixEnterViewModel.Instance.meb[col, row].IsKeyDown = true;
                    }
                }
                else if(wParam == WM_KEYUP || wParam == WM_SYSKEYUP)
                {
                    // A release clears only its own source's mark; if the other source still holds
                    // the key, no release step is written, keeping one press and one release per
                    // combined hold.
                    if (isMouse)
                    {
                        MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                        if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                            return;
                    }
                    else
                    {
                        MixEnterViewModel.Instance.meb[col, row].IsKeyDown = false;
                        if (MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                            return;
                    }

                    // Stored like a press but with status 0; delay is the hook's timestamp, turned
                    // into gaps only when recording stops.
                    _recordProg.upCnt++;
                    if (_recordProg.step < MAX_PROG_STEP)
                    {
                        _recordProg.delay[_recordProg.step] = delay;
                        _recordProg.row[_recordProg.step] = row;
                        _recordProg.col[_recordProg.step] = col;
                        _recordProg.status[_recordProg.step] = 0;
                        _recordProg.step++;
                    }
                    else
                        ProgFullTipShow = true;
                }
            });
        }

        /// <summary>
        /// Same press and release bookkeeping as KeyMouseProc for click-keyboard entries, which
        /// already carry row and column and always use the mouse mark.
        /// </summary>
        private void MouseClickKeyboard(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == KEY_STATE_DOWN)
                {
                    if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                    {
                        _recordProg.downCnt++;
                        if (_recordProg.step < MAX_PROG_STEP)
                        {
                            _recordProg.delay[_recordProg.step] = delay;
                            _recordProg.row[_recordProg.step] = row;
                            _recordProg.col[_recordProg.step] = col;
                            _recordProg.status[_recordProg.step] = 1;
                            _recordProg.step++;
                        }
                        else
                            ProgFullTipShow = true;
                    }

                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                }
                else
                {
                    // Clearing the mouse mark first lets a keyboard hold on the same key suppress
                    // this release.
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                        return;

                    _recordProg.upCnt++;
                    if (_recordProg.step < MAX_PROG_STEP)
                    {
                        _recordProg.delay[_recordProg.step] = delay;
                        _recordProg.row[_recordProg.step] = row;
                        _recordProg.col[_recordProg.step] = col;
                        _recordProg.status[_recordProg.step] = 0;
                        _recordProg.step++;
                    }
                    else
                        ProgFullTipShow = true;
                }
            });
        }

        /// <summary>
        /// Builds the macro to save, stores it in the selected key's configuration and queues it to
        /// the device; nothing happens without a selected connection. EnabledLevel is lowered on
        /// entry and raised here only when there was nothing to send.
        /// </summary>
        private void CaptureSaveOp()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ME_Custom prog = null;
                // A new recording wins over the saved macro; ListToCustom first writes the edited
                // intervals back as cumulative timestamps.
                if (_recordProg != null && _recordProg.step > 0)
                {
                    ListToCustom(_recordProg);
                    _recordProg.isRoll = IsRoll;
                    // The pause is at least 1; e.g. intervals 0,50,70,80 give a last timestamp of
                    // 200, and RollDelay 30 makes rollDelay 230. This branch sets rollDelay even
                    // when repeat is off.
                    if(RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    _recordProg.rollDelay = RollDelay + Convert.ToUInt32(_recordProg.delay[_recordProg.step - 1]);
                    prog = _recordProg;
                }
                else if (_formerProg != null && _formerProg.step > 0)
                {
                    ListToCustom(_formerProg);
                    _formerProg.isRoll = IsRoll;
                    // For the saved macro rollDelay is recomputed only when repeat is on;
                    // otherwise the loaded value is kept.
                    if(IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        _formerProg.rollDelay = RollDelay + Convert.ToUInt32(_formerProg.delay[_formerProg.step - 1]);
                    }
                    
                    prog = _formerProg;
                }

                if (prog != null && prog.step > 0)
                {
                    // The selected key is unlocked, switched to KEY_MODE_CTM and given the chosen
                    // macro, colour and repeat settings.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = KEY_MODE_CTM;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = prog;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = prog.rollDelay;

                    // Value from MixEnterViewModel, sent in header bytes 3 and 4, low byte first.
                    ushort allStep = MixEnterViewModel.Instance.GetAllStep();

                    // Header packet layout: bytes 0 to 2 are fixed values, 3-4 allStep, 5-6 column
                    // and row, 7-12 locked, mode, colour flag and RGB, 13 repeat flag, 14-17
                    // rollDelay and 18-19 step count, every multi-byte field low byte first.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        0] = 8;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        1] = 9;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        3] = (byte)allStep;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                       4] = (byte)(allStep >> 8);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                      2] = 0;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        5] = MixEnterViewModel.Instance.curKeyColNum;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        6] = MixEnterViewModel.Instance.curKeyRowNum;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        18] = (byte)prog.step;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        19] = (byte)(prog.step >> 8);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        13] = prog.isRoll;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                       14] = (byte)prog.rollDelay;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    15] = (byte)(prog.rollDelay >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    16] = (byte)(prog.rollDelay >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                   17] = (byte)(prog.rollDelay >> 24);


                    // The row is filled first, then WaitSendBufRoom is called, then writeAddr
                    // moves to the next row, wrapping at 512.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= USB_SEND_BUF_LEN;

                    int subPackCntAll;
                    int subPackStepAll;
                    // Splits the steps into packets of at most SUB_PACK_MAX_STEP; e.g. with a
                    // limit of 3, 7 steps give 3 packets, the last holding 1. At the current limit
                    // of 1, each step gets its own packet.
                    if (prog.step % SUB_PACK_MAX_STEP == 0)
                    {
                        subPackCntAll = prog.step / SUB_PACK_MAX_STEP;
                        subPackStepAll = SUB_PACK_MAX_STEP;
                    }
                    else
                    {
                        subPackCntAll = prog.step / SUB_PACK_MAX_STEP + 1;
                        subPackStepAll = prog.step % SUB_PACK_MAX_STEP;
                    }

                    // Each step packet repeats the packet count (3-4), its own index (5-6), its
                    // step count (7), key column and row (8-9) and the total step count (10-11)
                    // before its step data.
                    for (int i = 0; i < subPackCntAll; i++)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            0] = 8;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            1] = 10;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            2] = 0;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            3] = (byte)subPackCntAll;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            4] = (byte)(subPackCntAll >> 8);

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            5] = (byte)i;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            6] = (byte)(i >> 8);

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            7] = (byte)subPackStepAll;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                             8] = MixEnterViewModel.Instance.curKeyColNum;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            9] = MixEnterViewModel.Instance.curKeyRowNum;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            10] = (byte)prog.step;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            11] = (byte)(prog.step >> 8);

                        

                        // Every packet except the last is full; the last carries the remainder
                        // counted above.
                        int curStep = (i != subPackCntAll - 1) ? SUB_PACK_MAX_STEP : subPackStepAll;

                        for (int j = 0; j < curStep; j++)
                        {
                            // index is the step's position in the whole macro; arrIndex is its
                            // byte offset inside this packet.
                            int index = i * SUB_PACK_MAX_STEP + j;
                            int arrIndex = j * CROUSEL_ONE_STEP;

                            // Each step uses 8 bytes: its timestamp low byte first at 12-15, byte
                            // 16 not written, then column, row and press or release status at
                            // 17-19.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                12 + arrIndex] = (byte)prog.delay[index];

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                13 + arrIndex] = (byte)(prog.delay[index] >> 8);

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                14 + arrIndex] = (byte)(prog.delay[index] >> 16);

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                15 + arrIndex] = (byte)(prog.delay[index] >> 24);

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                17 + arrIndex] = prog.col[index];

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                18 + arrIndex] = prog.row[index];

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                                19 + arrIndex] = prog.status[index];
                        }

                        // Same order as the header: wait for room, then advance and wrap
                        // writeAddr.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= USB_SEND_BUF_LEN;
                    }

                    // Redraws the key so the grid reflects the newly saved settings.
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else
                {
                    // Nothing was saved, so the decrement made on entry is undone, but only while
                    // the level is negative.
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }
        /// <summary>
        /// Writes ProgList back as cumulative timestamps: entry i becomes the sum of intervals 0
        /// through i, so 0,50,70,80 becomes 0,50,120,200. Intervals are parsed with
        /// Convert.ToUInt32, so non-numeric text throws, and step itself is not changed.
        /// </summary>
        private void ListToCustom(ME_Custom custom)
        {
            for (int i = 0; i < ProgList.Count; i++)
            {
                custom.delay[i] = 0;
                if (i > 0)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        custom.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    custom.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }

        /// <summary>
        /// Creates the gate closed, so the new highest-priority thread blocks until a recording
        /// opens it.
        /// </summary>
        private void CreateThreadDealFIFO()
        {
            hookGoOn = new ManualResetEvent(false);
            _threadDealFIFO = new Thread(ThreadDealFIFO);
            _threadDealFIFO.Priority = ThreadPriority.Highest;
            _threadDealFIFO.Start();
        }

        /// <summary>
        /// Endless consumer loop: while the gate is open it takes at most one entry from each hook
        /// FIFO per pass, then sleeps 1 ms. A FIFO is empty when readAddr equals writeAddr, and
        /// both read indices wrap at hook.MAX_PROG_STEP.
        /// </summary>
        private void ThreadDealFIFO()
        {
            while (true)
            {
                hookGoOn.WaitOne();
                // The field is read once into a local, so a pass keeps using the same hook even if
                // recording stops and sets the field to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only entries of type 0 are recorded, with the entry's hwnd value passed
                        // as the key code; other entries are still consumed by the index advance
                        // below.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            KeyMouseProc(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, Convert.ToInt32(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam), hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Click entries carry the key position directly, so they skip the key-code
                        // lookup.
                        MouseClickKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                // The 1 ms sleep keeps the loop from spinning when both FIFOs are empty.
                Thread.Sleep(1);
            }
        }
    }
}

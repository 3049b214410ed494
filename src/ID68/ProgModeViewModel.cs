/*
 * Records a macro of key presses, on-screen key clicks and mouse-button clicks for the currently
 * selected key, shows its steps for editing, and writes it to the connected device. Turning
 * IsRecording on creates a fresh ProgKey and a keyboard Hook, then releases a worker thread. That
 * thread drains the hook's three ring buffers into the ProgKey through the Add_*_To_Seq methods,
 * which pair presses with releases using held flags on the UI dispatcher. Turning recording off
 * stops the hook, converts running times into per-step delays and fills ProgList. The OPEN page
 * command must run before recording starts, because it creates the wait event and the thread that
 * the IsRecording setter uses.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using RenraDex.Helpers;
using RenraDex.Keyboard.ID68;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.ID68
{
    public class ProgModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Capacity of a recorded ProgKey. SaveProg also uses it as the limit on the step total
        /// summed over all keys.
        /// </summary>
        private const ushort PROG_MAX_STEP = 600;

        /// <summary>
        /// Non-null only between starting and stopping a recording. The worker thread and
        /// ProgMouseCmd_Execute both test it before touching its buffers.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Taken with Clone() from the selected key at OPEN. It is shown and saved whenever the new
        /// recording is empty or has more presses than releases.
        /// </summary>
        private ProgKey key_prog_orig;
        /// <summary>
        /// Set to null at OPEN and replaced with an empty ProgKey each time recording starts. Only
        /// the worker thread's Add_*_To_Seq calls append steps to it.
        /// </summary>
        private ProgKey key_prog_record;
        /// <summary>
        /// Three on-screen mouse buttons, indexed by their AppCol in LoadedCmd_Execute and by
        /// arrIndex &gt;&gt; 1 in Add_MouseButton_To_Seq.
        /// </summary>
        private ProgKeyboardButton[] ProgKeyboardButtonArr;
        /// <summary>
        /// Raised by the CLOSE command so that the next stop of recording skips showing and
        /// flagging steps. The stop path clears it again.
        /// </summary>
        private bool IsProgModeClose;
        /// <summary>
        /// Created once, by the first OPEN, and never replaced, so every later recording reuses the
        /// same worker.
        /// </summary>
        private Thread PROG_MODE_THREAD;
        /// <summary>
        /// Gates the worker thread: Set when recording starts and Reset when recording stops with a
        /// live hook.
        /// </summary>
        private ManualResetEvent PROG_MODE_WAIT;

        private static ProgModeViewModel _instance;
        /// <summary>
        /// Lazily creates one shared instance on first read, with no locking. The setter can
        /// replace it.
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
            set { _instance = value; }
        }

        public ProgModeViewModel()
        {
            // ProgList must exist before any property setter runs, since IsRecording and the
            // commands read ProgList.Count.
            ProgList = new ObservableCollection<ProgStep>();

            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        private ObservableCollection<ProgStep> _progList;
        public ObservableCollection<ProgStep> ProgList
        {
            get { return _progList; }
            set
            {
                _progList = value;
                NotifyPropertyChanged("ProgList");
            }
        }

        private bool _isThreadStop;
        public bool IsMouseHookStop
        {
            get { return _isThreadStop; }
            set { _isThreadStop = value; }
        }

        private byte _isRoll = 0;
        /// <summary>
        /// Selecting roll (value 1) while RollDelay is 0 puts the delay back to 30, so a roll macro
        /// never starts with a zero delay here.
        /// </summary>
        public byte IsRoll
        {
            get { return _isRoll; }
            set
            {
                _isRoll = value;
                if (_isRoll == 1)
                {
                    if (RollDelay == 0)
                    {
                        RollDelay = 30;
                    }
                }
                NotifyPropertyChanged("IsRoll");
            }
        }

        /// <summary>
        /// Unloading the view resets COMBO_MODE_00 to this same default, COMBO_MODE_01.
        /// </summary>
        private byte _isComboMode = (byte)COMBO_MODE_TYPE.COMBO_MODE_01;
        public byte IsComboMode
        {
            get { return _isComboMode; }
            set
            {
                _isComboMode = value;

                NotifyPropertyChanged("IsComboMode");
            }
        }

        private ushort _rollDelay = 30;
        public ushort RollDelay
        {
            get { return _rollDelay; }
            set
            {
                // The value is already a ushort, so the conversion returns it unchanged.
                _rollDelay = Convert.ToUInt16(value);
                NotifyPropertyChanged("RollDelay");
            }
        }

        private bool _isRightOpen;
        public bool IsRightOpen
        {
            get { return _isRightOpen; }
            set
            {
                _isRightOpen = value;
                NotifyPropertyChanged("IsRightOpen");
            }
        }

        // Right Menu Total Delay
        // modify all step's delay
        private string _totalDelay = LAN.Key_prog_total_delay_placeholder; 
        /// <summary>
        /// Bound as text. APPLY_DELAY copies this exact string into the Interval of every step
        /// after the first, so the placeholder text reaches those steps if the user enters nothing.
        /// </summary>
        public string TotalDelay
        {
            get { return _totalDelay; }
            set
            {
                _totalDelay = value;
                NotifyPropertyChanged("TotalDelay");
            }
        }

        // show help text
        private bool _isTipShow;
        /// <summary>
        /// Cleared each time the view loads.
        /// </summary>
        public bool IsTipShow
        {
            get { return _isTipShow; }
            set
            {
                _isTipShow = value;
                NotifyPropertyChanged("IsTipShow");
            }
        }

        // Prog buffer full, show Tip
        private bool _progFullTipShow;
        /// <summary>
        /// Raised by any Add_*_To_Seq call that finds 600 steps already stored. It is cleared when
        /// recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return _progFullTipShow; }
            set
            {
                _progFullTipShow = value;
                NotifyPropertyChanged("ProgFullTipShow");
            }
        }

        private bool _isRecording;
        /// <summary>
        /// Starting and stopping a recording both happen in this setter. The order of steps in each
        /// branch matters to the worker thread.
        /// </summary>
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                // Acts only on a real change, so the repeated false assignments from OPEN and from
                // unloading do nothing while recording is already off.
                if (_isRecording != value)
                {
                    _isRecording = value;

                    if (_isRecording)
                    {
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }

                        // Clears the per-key marks left from the previously shown macro before a
                        // new one is captured.
                        FullKeyProgViewModel.Instance.ProgFlagClear();

                        // A fresh buffer per recording. This resets step, downCnt and upCnt
                        // together, because the acceptance test on stop compares the two counters.
                        key_prog_record = new ProgKey(PROG_MAX_STEP);

                        // conn_index of -1 means no device is connected. In that case recording
                        // still runs locally and no hook command is sent.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }

                        // The hook is assigned before the event is Set. When the worker wakes it
                        // therefore reads a non-null hook and starts draining at once.
                        hook = new Hook(HookMode.KB);

                        PROG_MODE_WAIT.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Reset comes before the hook is cleared so the worker blocks on its
                            // next pass. The pass already running uses its own local copy of the
                            // hook.
                            PROG_MODE_WAIT.Reset();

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

                        if (IsProgModeClose == false)
                        {
                            // A recording is accepted only if it has steps and no press is left
                            // without a release. For example, downCnt 3 and upCnt 2 fail, and the
                            // stored macro is shown again instead. Both counters keep counting
                            // after the buffer is full, so the test still works then.
                            if (key_prog_record.step > 0 && key_prog_record.downCnt <= key_prog_record.upCnt)
                            {
                                // Must run before ShowProgSteps, because the rows are built from
                                // the interval array and should show per-step delays, not running
                                // times.
                                UpdateCurDelayTime();
                                ShowProgSteps(key_prog_record);
                                FullKeyProgViewModel.Instance.ProgFlagInit(key_prog_record);
                            }
                            else if (key_prog_orig.step > 0)
                            {
                                ShowProgSteps(key_prog_orig);
                                FullKeyProgViewModel.Instance.ProgFlagInit(key_prog_orig);
                            }
                        }
                        else
                        {
                            // Consumes the CLOSE flag so that only the stop right after a CLOSE
                            // skips the display.
                            IsProgModeClose = false;
                        }

                        // Clears the held flags of all keys so a key still shown as down does not
                        // block presses in the next recording.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    NotifyPropertyChanged("IsRecording");
                }
            }
        }


        private RelayCommand _rightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get { return _rightMenuOpen; }
            set
            {
                _rightMenuOpen = value;
            }
        }
        public void RightMenuOpen_Execute(object parameter)
        {
            // The delay menu opens only while not recording and when there are steps to change.
            // The input is reset to its placeholder on each opening.
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = LAN.Key_prog_total_delay_placeholder;
                IsRightOpen = true;
            }
        }

        private RelayCommand _progMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get { return _progMouseCmd; }
            set
            {
                _progMouseCmd = value;
            }
        }
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                // Clicks made while no recording is running are dropped by the hook test above.
                string[] valueArr = parameter.ToString().Split(',');

                byte state = Convert.ToByte(valueArr[0]);     // 1-Down 0-Up
                byte index = Convert.ToByte(valueArr[1]);

                // Writes the slot first and advances writeAddr last, so the worker, which compares
                // readAddr with writeAddr, never sees a half-filled entry.
                int idx = (int)hook.clickMouseFIFO.writeAddr;

                hook.clickMouseFIFO.data[idx].type = (byte)CLICK_TYPE.CLICK_MOUSE;
                // The delay comes from the same timer the hook uses for key events, so mouse steps
                // fit into the shared running-time sequence.
                hook.clickMouseFIFO.data[idx].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[idx].state = state;
                hook.clickMouseFIFO.data[idx].row = index;

                hook.clickMouseFIFO.writeAddr++;
                // Wraps at MAX_PROG_STEP. For example, with 600 slots, writeAddr 599 becomes 0.
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            if (ProgKeyboardButtonArr == null)
            {
                ProgKeyboardButtonArr = new ProgKeyboardButton[3];
            }

            foreach (ProgKeyboardButton b in (parameter as Grid).Children)
            {
                ProgKeyboardButtonArr[(int)b.AppCol] = b;
            }

            IsTipShow = false;

            // Loading the page runs the same open path as the "Open" page command.
            PageCmd.Execute("Open"); //open
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;

            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsRightOpen)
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

            if (IsComboMode == (byte)COMBO_MODE_TYPE.COMBO_MODE_00)
            {
                IsComboMode = (byte)COMBO_MODE_TYPE.COMBO_MODE_01;
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            
            // Parsing ignores case, so "Open" matches OPEN. A string that names no member makes
            // Enum.Parse throw.
            ProgModePageCmd cmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
            
            switch (cmd)
            {
                case ProgModePageCmd.OPEN:
                    {
                        // Stops a recording left running. Because key_prog_record is nulled right
                        // after, any stop logic has to run before that.
                        IsRecording = false;
                        IsProgModeClose = false;

                        // Reads the macro stored for the selected key from the shared full-key
                        // table.
                        key_prog_orig = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                        key_prog_record = null;
                        // Steps and the roll and combo settings load only when the stored macro
                        // has steps. Otherwise the values from the last session stay until
                        // unloading resets them.
                        if (key_prog_orig.step > 0)
                        {
                            ShowProgSteps(key_prog_orig);
                            IsRoll = key_prog_orig.isRoll;
                            RollDelay = key_prog_orig.rollDelay;
                            IsComboMode = key_prog_orig.isComboMode;

                            FullKeyProgViewModel.Instance.ProgFlagInit(key_prog_orig);
                        }

                        // The worker is created on the first OPEN only. Later openings find it
                        // waiting on the event.
                        if (PROG_MODE_THREAD == null) { CreateWaitThreadControl(); }

                        IsEnabled = true;
                        break;
                    }
                case ProgModePageCmd.SAVE:
                    {
                        SaveProg();
                        break;
                    }
                case ProgModePageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        // Marks the closing so that a recording stopped afterwards does not refill
                        // the step list.
                        IsProgModeClose = true;
                        break;
                    }
                case ProgModePageCmd.APPLY_DELAY:
                    {
                        if (ProgList.Count > 0)
                        {
                            // The first step's interval is set to a fixed value. Only the later
                            // steps take the user's total delay.
                            ProgList[0].Interval = "4800";

                            for (int i = 1; i < ProgList.Count; i++)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }

                        IsRightOpen = false;

                        break;
                    }
                case ProgModePageCmd.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                        break;
                    }
            }

        }

        private void Add_KeyDown_To_Seq(uint delay, int wParam, int hwnd, bool isMouse)
        {
            byte phyRow, phyCol;

            if ((hwnd & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                phyRow = KeyList.VK_TO_INDEX[(hwnd & 0xFF), 0];
                phyCol = KeyList.VK_TO_INDEX[(hwnd & 0xFF), 1];

                if (phyRow != 0xFF && phyCol != 0xFF)
                {
                    Application.Current.Dispatcher.Invoke(
                        new Action(
                    delegate ()
                    {
                        if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                        {
                            // A press is recorded only when the key is held neither by the
                            // keyboard nor by an on-screen click. A real press together with a
                            // click on the same key gives one step.
                            // EnterDetected may change phyRow and phyCol, and the changed
                            // values are used for the held check, the step and the held flags.
                            KeyList.EnterDetected(hwnd, ref phyRow, ref phyCol);
                            if (FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsKeyDown == false
                                && FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsMouseDown == false)
                            {
                                // Counted even when the buffer is full, so the press/release
                                // balance stays correct for the test on stop and on save.
                                key_prog_record.downCnt++;
                                // Keeps step at most 600. Beyond that, events only update counters
                                // and flags and raise the full tip.
                                if (key_prog_record.step < PROG_MAX_STEP)
                                {
                                    key_prog_record.interval[key_prog_record.step] = delay;
                                    key_prog_record.type[key_prog_record.step] = (byte)PROG_BEHAVIOUR.BEHAVIOUR_KEY;
                                    key_prog_record.keyRow[key_prog_record.step] = phyRow;
                                    key_prog_record.keyCol[key_prog_record.step] = phyCol;
                                    key_prog_record.status[key_prog_record.step] = (byte)(ONE_BYTE.BIT_0);
                                    key_prog_record.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }

                            // The held flag is set whether or not a step was written. Key
                            // auto-repeat while the key is down therefore adds no further press
                            // steps.
                            if (isMouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsMouseDown = true;
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsKeyDown = true;
                            }
                        }
                        //keyup
                        else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                        {
                            // The release must resolve to the same row and column as the press so
                            // the held flags match.
                            KeyList.EnterDetected(hwnd, ref phyRow, ref phyCol);
                            // A release is written only when neither source still holds the key.
                            // Example: a physical press then an on-screen click give one press
                            // step. Releasing the click clears IsMouseDown and returns because
                            // IsKeyDown is set. Releasing the key then writes the single release
                            // step.
                            if (isMouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsMouseDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsKeyDown == true)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsKeyDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsMouseDown == true)
                                {
                                    return;
                                }
                            }

                            // Counted before the capacity test, for the same reason as downCnt.
                            key_prog_record.upCnt++;
                            if (key_prog_record.step < PROG_MAX_STEP)
                            {
                                key_prog_record.interval[key_prog_record.step] = delay;
                                key_prog_record.type[key_prog_record.step] = (byte)PROG_BEHAVIOUR.BEHAVIOUR_KEY;
                                key_prog_record.keyRow[key_prog_record.step] = phyRow;
                                key_prog_record.keyCol[key_prog_record.step] = phyCol;
                                key_prog_record.status[key_prog_record.step] = (byte)(ONE_BYTE.BIT_NONE);
                                key_prog_record.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    }
                      ));
                }
            }
        }

        private void Add_MouseKey_To_Seq(byte state, byte phyRow, byte phyCol, uint delay)
        {
            Application.Current.Dispatcher.Invoke(
              new Action(
            delegate ()
            {
                if (state == (byte)CLICK_STATE.CLICK_DOWN)
                {
                    // A click on a key that is already held by the keyboard or by an earlier click
                    // adds no press step.
                    if (FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsKeyDown == false
                        && FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsMouseDown == false)
                    {
                        key_prog_record.downCnt++;
                        if (key_prog_record.step < PROG_MAX_STEP)
                        {
                            key_prog_record.interval[key_prog_record.step] = delay;
                            key_prog_record.keyRow[key_prog_record.step] = phyRow;
                            key_prog_record.keyCol[key_prog_record.step] = phyCol;
                            key_prog_record.status[key_prog_record.step] = (byte)(ONE_BYTE.BIT_0);
                            key_prog_record.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }

                    FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsMouseDown = false;
                    // If the physical key is still down, the release is left for that key's own up
                    // event.
                    if (FullKeyProgViewModel.Instance.pkb[phyRow, phyCol].IsKeyDown == true)
                    {
                        return;
                    }

                    key_prog_record.upCnt++;
                    if (key_prog_record.step < PROG_MAX_STEP)
                    {
                        key_prog_record.interval[key_prog_record.step] = delay;
                        key_prog_record.keyRow[key_prog_record.step] = phyRow;
                        key_prog_record.keyCol[key_prog_record.step] = phyCol;
                        key_prog_record.status[key_prog_record.step] = (byte)(ONE_BYTE.BIT_NONE);
                        key_prog_record.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            }
              ));
        }

        private void Add_MouseButton_To_Seq(byte state, int arrIndex, uint delay)
        {
            if (key_prog_record.step < PROG_MAX_STEP)
            {
                key_prog_record.interval[key_prog_record.step] = delay;
                key_prog_record.type[key_prog_record.step] = (byte)PROG_BEHAVIOUR.BEHAVIOUR_BUTTON;
                // arrIndex is stored as given, while the on-screen button is chosen by arrIndex >>
                // 1. For example, indexes 4 and 5 both light button 2.
                key_prog_record.mouseButton[key_prog_record.step] = (byte)arrIndex;
                key_prog_record.status[key_prog_record.step] = state;
                key_prog_record.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            // Only the button highlight needs the UI thread. The step itself was already written
            // on the worker thread above.
            Application.Current.Dispatcher.Invoke(
            new Action(
          delegate ()
          {
              if (state == (byte)CLICK_STATE.CLICK_DOWN)
              {
                  ProgKeyboardButtonArr[(byte)arrIndex >> 1].IsMouseDown = true;
              }
              else
              {
                  ProgKeyboardButtonArr[(byte)arrIndex >> 1].IsMouseDown = false;
              }
          }
            ));
        }



        private void ShowProgSteps(ProgKey progKey)
        {
            if (progKey.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                for (int i = 0; i < progKey.step; i++)
                {
                    ProgList.Add(new ProgStep(progKey, i));
                }
            }
            else
            {
                throw new Exception("ProgList Error!");
            }
        }

        /// <summary>
        /// Recorded delays are running times. Walking from the end keeps each earlier value intact
        /// until it has been subtracted. For example, 100, 250, 400, 700 become 100, 150, 150, 300.
        /// Index 0 stays as it was stored.
        /// </summary>
        private void UpdateCurDelayTime()
        {
            // Going downward means interval[i - 1] still holds its running time when it is
            // subtracted.
            for (int i = key_prog_record.step - 1; i > 0; i--)
            {
                key_prog_record.interval[i] = key_prog_record.interval[i] - key_prog_record.interval[i - 1];
            }
        }

        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(0x08);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03; //fun code

            // The header carries the step total over all keys, low byte first. For example, 300
            // gives 0x2C then 0x01.
            ushort progSize = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(progSize);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(progSize >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)1; //send_times
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;

            // The key's locked value sits in the high nibble with bit 0 set. For example, locked 1
            // gives 0x11.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | 1);

            // The step count, roll flag, combo mode and roll delay are written only when the macro
            // has steps, each two-byte value low byte first.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }

            // Waits for room before advancing writeAddr, so the slot becomes visible to the sender
            // only after it is fully written.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int newLoop, newRem;
            // With a divisor of 1 the remainder is zero for any count, so newLoop equals step and
            // newRem is 1. For example, 5 steps give 5 reports of one step each.
            if (prog_key.step % 1 == 0) 
            {
                newLoop = (prog_key.step / 1);  //1个step分1次发
                newRem = 1;                     
            }
            else 
            {
                newLoop = (prog_key.step / 1) + 1;
                newRem = (prog_key.step % 1);   //最后1次发几个step
            }


            for (int i = 0; i < newLoop; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(0x08);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x04; //fun code
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;              //cmd
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)newLoop;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(newLoop >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)newRem;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                int remLoop;
                // Only the last report takes newRem steps. With newRem and the default both 1,
                // every report carries exactly one step.
                if (i == (newLoop - 1))
                {
                    remLoop = newRem;  //每次1个step
                }
                else
                {
                    remLoop = 1;
                }
                for (int j = 0; j < remLoop; j++)
                {
                    // newJ is i + j and newBuff is j * 8, so with one step per report, report i
                    // holds step i at offset 12: interval in 12-13, type in 16, location in 17-18,
                    // status in 19.
                    int newJ = i + j;
                    int newBuff = j * 8;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + newBuff] = (byte)(prog_key.interval[newJ]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + newBuff] = (byte)(prog_key.interval[newJ] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + newBuff] = (prog_key.type[newJ]);
                    // Key steps send column then row. Button steps send only the button index in
                    // byte 17.
                    if (prog_key.type[newJ] == (byte)PROG_BEHAVIOUR.BEHAVIOUR_KEY)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + newBuff] = prog_key.keyCol[newJ];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + newBuff] = prog_key.keyRow[newJ];
                    }
                    else if (prog_key.type[newJ] == (byte)PROG_BEHAVIOUR.BEHAVIOUR_BUTTON)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + newBuff] = prog_key.mouseButton[newJ];
                    }

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + newBuff] = (prog_key.status[newJ]);
                }
               
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private void SaveProg()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey saveProg = null;
                // Uses the same acceptance rule as stopping a recording. If that rule fails, the
                // macro loaded at OPEN is used when it has steps.
                if (key_prog_record != null && key_prog_record.step > 0 && key_prog_record.downCnt <= key_prog_record.upCnt)
                {
                    key_prog_record.isRoll = IsRoll;
                    key_prog_record.isComboMode = IsComboMode;
                    // Roll delay is held to 1..6000 before storing. For example, 0 becomes 1 and
                    // 9000 becomes 6000. The recorded macro is clamped whatever IsRoll is.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    if (RollDelay > 6000)
                    {
                        RollDelay = 6000;
                    }
                    key_prog_record.rollDelay = RollDelay;
                    saveProg = key_prog_record;
                }
                else if (key_prog_orig != null && key_prog_orig.step > 0)
                {
                    key_prog_orig.isRoll = IsRoll;
                    key_prog_orig.isComboMode = IsComboMode;
                    // For the stored macro, the roll delay changes only when roll is on. Otherwise
                    // it keeps the delay it had.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        if (RollDelay > 6000)
                        {
                            RollDelay = 6000;
                        }
                        key_prog_orig.rollDelay = RollDelay;
                    }
                    saveProg = key_prog_orig;
                }

                bool isFail = false;
                if (saveProg != null && saveProg.step > 0)
                {
                    // The previous mode and macro are kept so the assignment below can be undone.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)FUNC_MODE.PROG_MODE;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = saveProg;

                    // The key is assigned first and then the total over all keys is checked. If
                    // the total goes over 600, that key gets its previous mode and macro back and
                    // nothing is sent.
                    if (FullKeyProgViewModel.Instance.UpdateAllStep() > PROG_MAX_STEP)
                    {
                        // Undoes the assignment and recomputes the total, so the device-wide step
                        // count again matches the restored table.
                        isFail = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        FullKeyProgViewModel.Instance.UpdateAllStep();

                        MessageBox.Show(LAN.Key_prog_full_tip, LAN.Tip);    // prog buffer full
                    }
                    else
                    {
                        // Clears the key's modifier and media settings before the macro is sent,
                        // then reloads the key's view from the updated table.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                        //send
                        SendProgData(saveProg, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    // Neither a valid recording nor a stored macro was available, so nothing is
                    // written or sent.
                    isFail = true;
                }

                // Gives back the level taken on entry, but only while it is below zero.
                if (isFail && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }


        private void CreateWaitThreadControl()
        {
            // Starts unsignalled, so the new thread blocks until a recording begins.
            PROG_MODE_WAIT = new ManualResetEvent(false);
            PROG_MODE_THREAD = new Thread(Prog_Mode_Thread);
            // Highest priority keeps the hook buffers drained quickly so their rings do not wrap
            // onto unread entries.
            PROG_MODE_THREAD.Priority = ThreadPriority.Highest;
            PROG_MODE_THREAD.Start();
        }

        private void Prog_Mode_Thread()
        {

            while (true)
            {
                PROG_MODE_WAIT.WaitOne();

                // A local copy, so the hook being cleared by the UI thread during a pass does not
                // change the object used for the rest of that pass.
                Hook hook = this.hook;

                if (hook != null)
                {
                    // Unequal read and write positions mean at least one unread entry. Both
                    // positions wrap at MAX_PROG_STEP.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)CLICK_TYPE.CLICK_KEY)
                        {
                            Add_KeyDown_To_Seq(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                                false);
                        }
                        else
                        {
                            while (true); //err
                        }

                        // readAddr is advanced only after the entry has been fully processed,
                        // because Add_KeyDown_To_Seq waits on the dispatcher.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // On-screen keyboard clicks, already resolved to a row and column.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        Add_MouseKey_To_Seq(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                      hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                      hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col,
                                      hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // On-screen mouse-button clicks written by ProgMouseCmd_Execute. The row field
                    // carries the button index.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        Add_MouseButton_To_Seq(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                                         hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row,
                                         hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // A short sleep only when every buffer is empty, so bursts are drained one
                    // entry per buffer per pass without any delay.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }

    }
}

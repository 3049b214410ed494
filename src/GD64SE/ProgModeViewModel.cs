/*
 * Records a keyboard and mouse macro for the key currently selected in FullKeyProgViewModel, shows
 * its steps in ProgList, and queues the result for the connected device. Turning IsRecording on
 * clears the list, creates a keyboard Hook and opens a gate for a background polling thread. That
 * thread drains the hook's three ring buffers into the CallBackHandler overloads, which append
 * down and up steps to recordProg. Turning IsRecording off removes the hook, turns time stamps
 * into gaps, and shows either the new recording or the backup taken when the page opened. The SAVE
 * page command writes the chosen macro into the shared key table and queues one header report plus
 * one data report per step. The OPEN command must run before recording starts, because it creates
 * the event that the IsRecording setter signals.
 */
using RenraDex.UserControl;
using Helpers;
using MenuItems;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.GD64SE
{
    /// <summary>
    /// View model for the macro recording page. Other code reaches it through Instance, but the
    /// public constructor and the Instance setter allow other instances to exist or be swapped in.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        #region Singleton

        /// <summary>
        /// Backing field for Instance. It stays null until the first read.
        /// </summary>
        private static ProgModeViewModel _instance = null;

        /// <summary>
        /// Builds the instance on the first read. Setting it to null makes the next read build a
        /// fresh one.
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

        #endregion Singleton

        #region Constants

        /// <summary>
        /// Cap on the steps one recording may hold. The same value is the ceiling for the total
        /// that UpdateAllStep returns when saving.
        /// </summary>
        private const ushort MaxProgStep = 800;
        /// <summary>
        /// Number of slots in the device send buffer. The write index wraps modulo this value after
        /// each report is filled.
        /// </summary>
        private const int MaxSendQueue = 512;
        /// <summary>
        /// Steps packed into each data report. At 1, every step gets a report of its own.
        /// </summary>
        private const int StepsPerReport = 1;
        /// <summary>
        /// Byte stride of one step inside a data report's payload, which starts at byte 12.
        /// </summary>
        private const int StepDataLength = 8;

        #endregion Constants

        #region Members

        /// <summary>
        /// The default roll delay, 30, is also what IsRoll restores when loop mode is turned on
        /// while the delay is 0.
        /// </summary>
        private ushort _RollDelay = 30;
        /// <summary>
        /// Kept as text because APPLY_DELAY copies it straight into each ProgStep.Interval string.
        /// </summary>
        private string _TotalDelay = "0";
        private ObservableCollection<ProgStep> _ProgList;
        /// <summary>
        /// Plain flag with no change notification.
        /// </summary>
        private bool _IsMouseHookStop = false;

        /// <summary>
        /// 0x01 means loop mode is on and 0x00 means off. The value is sent unchanged as byte 8 of
        /// the header report.
        /// </summary>
        private byte _IsRoll;
        private bool _IsRightOpen = false;
        private bool _IsTipShow = false;
        private bool _ProgFullTipShow = false;
        /// <summary>
        /// Set by CLOSE so that the next stop of a recording leaves the list alone. The stop path
        /// then clears it again.
        /// </summary>
        private bool _IsPageClosed = false;
        private bool _IsRecording = false;

        private RelayCommand _RightMenuOpen;
        private RelayCommand _ProgMouseCmd;

        #endregion Members

        #region Non Property

        /// <summary>
        /// The three mouse-button controls, indexed by their AppCol and filled on load. The mouse
        /// callback indexes it with label &gt;&gt; 1.
        /// </summary>
        private ProgKeyboardButton[] appButtonArray = null;

        /// <summary>
        /// Non-null only while recording. The polling thread works on a local copy of this
        /// reference.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// The current key's stored macro, taken at OPEN. It is shown when a recording is unusable,
        /// and saved when no new recording qualifies.
        /// </summary>
        private ProgKey masterProgBackup;
        /// <summary>
        /// The macro being recorded. It is null after OPEN and is replaced with a new ProgKey each
        /// time recording starts.
        /// </summary>
        private ProgKey recordProg;

        /// <summary>
        /// Created once by OPEN and never stopped. It loops for the life of the process.
        /// </summary>
        private Thread pollingThread;
        /// <summary>
        /// Gate for the polling thread: set while recording and reset on stop.
        /// </summary>
        private ManualResetEvent pollingMre;

        #endregion

        #region Constructors

        /// <summary>
        /// Starts with an empty list and wires the two commands. The polling thread and event are
        /// not created until OPEN runs.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();

            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        #endregion Constructors

        #region Properties

        public ObservableCollection<ProgStep> ProgList
        {
            get { return _ProgList; }
            set { _ProgList = value; NotifyPropertyChanged("ProgList"); }
        }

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
        /// Turning loop mode on while RollDelay is 0 puts the delay back to 30. Turning it off
        /// leaves the delay untouched.
        /// </summary>
        public byte IsRoll
        {
            get { return _IsRoll; }
            set
            {
                _IsRoll = value;
                if (_IsRoll == 0x01)
                {
                    if (RollDelay == 0)
                    {
                        RollDelay = 30;
                    }
                }
                NotifyPropertyChanged("IsRoll");
            }
        }

        public UInt16 RollDelay
        {
            get { return _RollDelay; }
            set
            {
                // The value is already a ushort, so the conversion cannot fail or change it.
                _RollDelay = Convert.ToUInt16(value);
                NotifyPropertyChanged("RollDelay");
            }
        }

        public bool IsRightOpen
        {
            get { return _IsRightOpen; }
            set
            {
                _IsRightOpen = value;
                NotifyPropertyChanged("IsRightOpen");
            }
        }

        public string TotalDelay
        {
            get { return _TotalDelay; }
            set
            {
                _TotalDelay = value;
                NotifyPropertyChanged("TotalDelay");
            }
        }

        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set
            {
                _IsTipShow = value;
                NotifyPropertyChanged("IsTipShow");
            }
        }

        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set
            {
                _ProgFullTipShow = value;
                NotifyPropertyChanged("ProgFullTipShow");
            }
        }

        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                // Only a real change does anything, so setting false while already stopped (from
                // OPEN or unload) does not repeat the stop path.
                if (_IsRecording != value)
                {
                    _IsRecording = value;

                    if (_IsRecording)
                    {
                        // Start path: clear the old list and the key flags, then give the new
                        // recording MaxProgStep slots.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }

                        FullKeyProgViewModel.Instance.ProgFlagClear();

                        recordProg = new ProgKey(MaxProgStep);

                        // conn_index of -1 means no device is connected. Otherwise the connected
                        // device, if it has a HID handle, is sent HOOK_OP_CMD.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {

                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // The hook must exist before the gate opens, because the polling thread
                        // skips its pass while hook is null.
                        hook = new Hook(HookMode.KB);
                        pollingMre.Set();
                    }
                    else
                    {
                        // The gate is reset before the hook is cleared, so the polling thread
                        // blocks at its next WaitOne. A pass already under way finishes with its
                        // local copy of the hook.
                        if (hook != null)
                        {
                            pollingMre.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        // The connected device, if any, is sent HOOK_ED_CMD to match the
                        // HOOK_OP_CMD sent at start.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // After CLOSE, the list and flags are not rebuilt. The flag is reset so
                        // later stops behave normally.
                        if (!_IsPageClosed)
                        {
                            // A recording is used only if it has steps and every counted down has
                            // an up (downCnt <= upCnt). For example, 3 downs and 2 ups (a key
                            // still held) falls back to the backup.
                            if (recordProg.step > 0 && recordProg.downCnt <= recordProg.upCnt)
                            {
                                //calc delay to interval
                                DelayCalc();
                                //update display List
                                ListUpdate(recordProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(recordProg);
                            }
                            else
                            {
                                // The backup is shown only if it has steps, since ListUpdate
                                // throws on an empty macro.
                                if (masterProgBackup.step > 0)
                                {
                                    ListUpdate(masterProgBackup);
                                    FullKeyProgViewModel.Instance.ProgFlagInit(masterProgBackup);
                                }
                            }
                        }
                        else
                        {
                            _IsPageClosed = false;
                        }

                        // Runs on every stop, including after CLOSE, so no key is left shown as
                        // pressed.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    NotifyPropertyChanged("IsRecording");
                }
            }
        }

        #endregion Properties

        #region Commands

        public RelayCommand RightMenuOpen
        {
            get { return _RightMenuOpen; }
            set { _RightMenuOpen = value; }
        }
        /// <summary>
        /// Opens the delay panel only when not recording and there are steps to edit. The total is
        /// reset to "0" each time.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording)
            {
                if (ProgList.Count > 0)
                {
                    TotalDelay = "0";
                    IsRightOpen = true;
                }
            }
        }

        public RelayCommand ProgMouseCmd
        {
            get { return _ProgMouseCmd; }
            set { _ProgMouseCmd = value; }
        }

        /// <summary>
        /// Queues an on-screen mouse click while recording and ignores it otherwise. The parameter
        /// is "state,row" text: for example, "1,2" gives state 1 and row 2. The polling thread
        /// hands the entry to the three-argument CallBackHandler, where row becomes the button
        /// label.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] paras = parameter.ToString().Split(',');
                byte states = Convert.ToByte(paras[0]);
                byte rows = Convert.ToByte(paras[1]);

                // Fills the slot at writeAddr with type 1 and a delay read from the hook's timer.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = states;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = rows;

                // The write index is advanced only after the slot is filled, so the reader never
                // sees a half-written entry. It wraps at the hook's MAX_PROG_STEP.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        #endregion Commands
        #region pubilc method

        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton, each with AppCol
        /// from 0 to 2. The method then runs OPEN through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (appButtonArray == null)
            {
                appButtonArray = new ProgKeyboardButton[3];
            }
            // A later load overwrites the slots by AppCol, so the array always holds the controls
            // most recently loaded.
            foreach (ProgKeyboardButton ctrl in (parameter as Grid).Children)
            {
                appButtonArray[ctrl.AppCol] = ctrl;
            }
            IsTipShow = false;

            PageCmd.Execute(ProgModePageCmd.OPEN.ToString());
        }

        /// <summary>
        /// Stopping first lets the stop path rebuild the list, unless CLOSE ran. The rest then
        /// clears the key selection, the panel, the list and loop mode.
        /// </summary>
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

            if (IsRoll == 0x01)
            {
                IsRoll = 0x00;
            }
        }

        /// <summary>
        /// The string is parsed ignoring case. Text that matches no ProgModePageCmd makes
        /// Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                // Stops any recording, takes the backup from the key at the current physical row
                // and column, and clears recordProg. It loads the list and roll settings only when
                // the backup has steps.
                case ProgModePageCmd.OPEN:
                    IsRecording = false;
                    _IsPageClosed = false;

                    masterProgBackup = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    // With recordProg null, SAVE falls back to the backup until a new recording is
                    // made.
                    recordProg = null;

                    if (masterProgBackup.step > 0)
                    {
                        ListUpdate(masterProgBackup);
                        IsRoll = masterProgBackup.isRoll;
                        RollDelay = masterProgBackup.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(masterProgBackup);
                    }
                    // The polling thread and its event are created on the first OPEN only.
                    if (pollingThread == null)
                    {
                        PollingInit();
                    }

                    IsEnabled = true;
                    break;

                case ProgModePageCmd.SAVE:

                    // Writes the chosen macro to the key table and queues it for the device.
                    MultiKeyUpdate();

                    break;

                // Marks the page closed so the stop during unload skips rebuilding the list.
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    _IsPageClosed = true;
                    break;

                // The first step's interval is set to "4" and every later step to the TotalDelay
                // text. For example, three steps with TotalDelay "50" become "4", "50", "50". Only
                // the displayed items are changed here.
                case ProgModePageCmd.APPLY_DELAY:

                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "4";
                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }

                    IsRightOpen = false;
                    break;

                // Closes the panel without changing any interval.
                case ProgModePageCmd.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
            }
        }
        #endregion pubilc method

        #region Hook Callback

        /// <summary>
        /// Keyboard-hook entries. The low byte of hwnd is the virtual-key code, mapped through
        /// VK_TO_INDEX to a row and column; 0xFF in either drops the event. The body runs through a
        /// synchronous Invoke on the UI dispatcher, so the polling thread waits for each event.
        /// </summary>
        private void CallBackHandler(uint delay, Int32 wParam, Int32 hwnd, bool isMausefilter)
        {
            byte row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
            byte col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
            if (row != 0xFF && col != 0xFF)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN) // WM_KEYDOWN OR WM_SYSKEYDOWN
                    {
                        // EnterDetected may change row and col through ref before they are used.
                        KeyList.EnterDetected(hwnd, ref row, ref col);
                        // A down counts only if the key is not already held by keyboard or mouse,
                        // so auto-repeat downs add no steps. Past MaxProgStep, the down is still
                        // counted but not stored, and the full tip is shown.
                        if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown
                            && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                        {
                            recordProg.downCnt++;

                            if (recordProg.step < MaxProgStep)
                            {
                                recordProg.interval[recordProg.step] = delay;
                                recordProg.type[recordProg.step] = 0x00;
                                recordProg.keyRow[recordProg.step] = row;
                                recordProg.keyCol[recordProg.step] = col;
                                recordProg.status[recordProg.step] = 0x01;
                                recordProg.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        // The polling thread always passes false, so hook events set IsKeyDown.
                        if (isMausefilter)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }
                    }
                    else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP) // WM_KEYUP OR WM_SYSKEYUP
                    {
                        KeyList.EnterDetected(hwnd, ref row, ref col);

                        // The matching flag is cleared first. If the other source still holds the
                        // key, no up is recorded, so a key held both ways gives one up, when the
                        // last source lets go.
                        if (isMausefilter)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                            {
                                return;
                            }
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                return;
                            }
                        }

                        // Counted even when the step cannot be stored, so the down/up balance
                        // checked at stop stays accurate.
                        recordProg.upCnt++;

                        if (recordProg.step < MaxProgStep)
                        {
                            recordProg.interval[recordProg.step] = delay;
                            recordProg.type[recordProg.step] = 0x00;
                            recordProg.keyRow[recordProg.step] = row;
                            recordProg.keyCol[recordProg.step] = col;
                            recordProg.status[recordProg.step] = 0x00;
                            recordProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// On-screen keyboard clicks taken from clickKeyboardFIFO. A state of 0x01 is a down and
        /// anything else is an up. Row and col are used directly. Unlike the hook overload, the
        /// step type is not written here.
        /// </summary>
        private void CallBackHandler(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (state == 0x01) //down
                {
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown
                        && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {

                        recordProg.downCnt++;

                        if (recordProg.step < MaxProgStep)
                        {
                            recordProg.interval[recordProg.step] = delay;
                            recordProg.keyRow[recordProg.step] = row;
                            recordProg.keyCol[recordProg.step] = col;
                            recordProg.status[recordProg.step] = 0x01;
                            recordProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // Clicks always mark IsMouseDown, so a physical key press on the same key
                    // keeps the up from being recorded until both are released.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else // up
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        return;
                    }

                    recordProg.upCnt++;

                    if (recordProg.step < MaxProgStep)
                    {
                        recordProg.interval[recordProg.step] = delay;
                        recordProg.keyRow[recordProg.step] = row;
                        recordProg.keyCol[recordProg.step] = col;
                        recordProg.status[recordProg.step] = 0x00;
                        recordProg.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }

            }));
        }

        /// <summary>
        /// Mouse button events. The step is stored directly on the polling thread, with type 0x01,
        /// the label as button and the state as status. No downCnt or upCnt is changed, so mouse
        /// steps never affect the balance checked at stop.
        /// </summary>
        private void CallBackHandler(uint delay, Int32 state, Int32 label)
        {
            if (recordProg.step < MaxProgStep)
            {
                recordProg.interval[recordProg.step] = delay;
                recordProg.type[recordProg.step] = 0x01;
                recordProg.mouseButton[recordProg.step] = (byte)label;
                recordProg.status[recordProg.step] = (byte)state;
                recordProg.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            // The label picks the control as label >> 1: for example, labels 2 and 3 both light
            // index 1. A state of 0x01 shows it pressed and anything else released.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if ((byte)state == 0x01) //down
                {
                    appButtonArray[(byte)label >> 1].IsMouseDown = true;
                }
                else
                {
                    appButtonArray[(byte)label >> 1].IsMouseDown = false;
                }
            }));
        }

        #endregion

        #region private method

        /// <summary>
        /// Rebuilds the list with one ProgStep per stored step. An empty macro throws, which is why
        /// every caller checks step &gt; 0 first.
        /// </summary>
        private void ListUpdate(ProgKey prog)
        {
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
                throw new Exception("##ProgKeyboardModeViewModel - ListUpdate() : prog is invalid");
            }
        }

        /// <summary>
        /// Turns the stored time stamps into gaps between steps. It walks backwards so each
        /// subtraction uses the earlier step's value before that value is itself changed. Going
        /// forwards would subtract an already-reduced number. For example, stamps 0, 10, 40, 100 at
        /// indexes 0 to 3 become 0, 10, 30, 60. Index 0 keeps the value it was recorded
        /// with.
        /// </summary>
        private void DelayCalc()
        {
            //calc delay to interval
            for (int i = recordProg.step - 1; i > 0; i--)
            {
                recordProg.interval[i] -= recordProg.interval[i - 1];
            }
        }

        /// <summary>
        /// Requires a connected device. EnabledLevel is lowered at the start and raised again only
        /// on the paths that queue nothing. After a successful queue it is left lowered here.
        /// </summary>
        private void MultiKeyUpdate()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                return;
            }

            MainWindowViewModel.Instance.EnabledLevel--;

            ProgKey prog = null;
            bool restoreEnabled;

            // A valid recording wins over the backup. A recording always stores RollDelay, raised
            // to at least 1. The backup takes a new delay only when loop mode is on. For example,
            // RollDelay 0 with loop on is stored as 1.
            if (recordProg != null && recordProg.step > 0 && recordProg.downCnt <= recordProg.upCnt)
            {
                recordProg.isRoll = IsRoll;
                if (RollDelay < 1)
                {
                    RollDelay = 1;
                }
                recordProg.rollDelay = RollDelay;
                prog = recordProg;
            }
            else if (masterProgBackup != null && masterProgBackup.step > 0)
            {
                masterProgBackup.isRoll = IsRoll;
                if (IsRoll == 0x01)
                {
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    masterProgBackup.rollDelay = RollDelay;
                }
                prog = masterProgBackup;
            }

            // Cleared here and set below only when nothing is sent, either because the limit is
            // exceeded or because there is no macro.
            restoreEnabled = false;

            if (prog != null && prog.step > 0)
            {
                // The old mode and macro are kept so they can be put back if the new macro pushes
                // the total over the limit.
                byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                // Mode 1 and the new macro are put in place before UpdateAllStep, so the total it
                // returns includes this key.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog;

                // The total returned for all keys must not exceed MaxProgStep (800). Above that,
                // the key gets its previous mode and macro back, nothing is queued and an error
                // box is shown.
                ushort timeTotal = FullKeyProgViewModel.Instance.UpdateAllStep();
                if (timeTotal > MaxProgStep)
                {
                    restoreEnabled = true;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                    // The total is recomputed after the restore, so the shared count again matches
                    // the old macros.
                    FullKeyProgViewModel.Instance.UpdateAllStep();
                    MessageBox.Show(GlobalStr.Str_Save_Tips15, GlobalStr.Str_Window_Error);
                }
                else
                {
                    //mod reset
                    FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                    // Header report: bytes 0, 1 and 2 hold 8, 3 and 0; bytes 3 and 4 hold row and
                    // column. Bytes 18 and 19 hold the total, low byte first: 300 gives 44 then 1.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)timeTotal;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(timeTotal >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                    //key information
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4 | 1);

                    // Step count, loop flag and roll delay are each written low byte first into
                    // bytes 6 and 7, 8, and 10 and 11.
                    if (prog.step > 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)prog.step;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(prog.step >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = prog.isRoll;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.rollDelay;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.rollDelay >> 8);
                    }

                    // Waits for room before publishing. The filled slot becomes visible to the
                    // sender when writeAddr advances, wrapping at MaxSendQueue.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= MaxSendQueue;

                    // When steps divide evenly, the count is steps / StepsPerReport with a full
                    // last report. Otherwise one more report carries the leftover. With
                    // StepsPerReport 1, 5 steps give 5 reports and a remainder of 1.
                    int multiPacketCnt;
                    int remainder;

                    if ((prog.step % StepsPerReport) == 0)
                    {
                        multiPacketCnt = prog.step / StepsPerReport;
                        remainder = StepsPerReport;
                    }
                    else
                    {
                        multiPacketCnt = (prog.step / StepsPerReport) + 1;
                        remainder = (prog.step % StepsPerReport);
                    }

                    // Each data report holds byte 1 = 4, the report count in bytes 3 and 4, and
                    // this report's index in bytes 5 and 6. Byte 7 holds the remainder, bytes 8
                    // and 9 the column then the row (the reverse of the header), and bytes 10 and
                    // 11 the step count.
                    for (int multiCnt = 0; multiCnt < multiPacketCnt; multiCnt++)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)multiPacketCnt;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(multiPacketCnt >> 8);

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)multiCnt;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(multiCnt >> 8);

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)remainder;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.step;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.step >> 8);

                        int subpackCnt;

                        // Only the last report is cut to the remainder. Every other report carries
                        // StepsPerReport steps.
                        if (multiCnt == (multiPacketCnt - 1))
                        {
                            subpackCnt = remainder;
                        }
                        else
                        {
                            subpackCnt = StepsPerReport;
                        }

                        for (int singleCnt = 0; singleCnt < subpackCnt; singleCnt++)
                        {
                            // With StepsPerReport 1, singleCnt is always 0, so report n carries
                            // step n.
                            int signalPacketCnt = multiCnt + singleCnt;
                            int offsetIndex = (singleCnt * StepDataLength);
                            // Each step starts at 12 + 8 × slot. The interval is written low byte
                            // first in the next two bytes, so only its low 16 bits are sent. Bytes
                            // 14 and 15 of the slot are not written.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offsetIndex] = (byte)prog.interval[signalPacketCnt];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offsetIndex] = (byte)(prog.interval[signalPacketCnt] >> 8);

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + offsetIndex] = prog.type[signalPacketCnt];

                            // A key step sends its column then its row in bytes 17 and 18. A mouse
                            // step sends only its button in byte 17. Byte 19 carries status for
                            // both.
                            if (prog.type[signalPacketCnt] == 0)
                            {
                                //Parameter1_LB
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offsetIndex] = prog.keyCol[signalPacketCnt];
                                //Parameter2_LB
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offsetIndex] = prog.keyRow[signalPacketCnt];

                            }
                            else if (prog.type[signalPacketCnt] == 1)
                            {
                                //Parameter1_LB
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offsetIndex] = prog.mouseButton[signalPacketCnt];
                            }
                            //Status_LB
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offsetIndex] = prog.status[signalPacketCnt];
                        }

                        // Each data report is published the same way as the header, after waiting
                        // for room.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= MaxSendQueue;
                    }

                    //refresh key lib
                    FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                }
            }
            else
            {
                restoreEnabled = true;
            }

            // The level is raised only when nothing was sent and it is still below zero.
            if (restoreEnabled && MainWindowViewModel.Instance.EnabledLevel < 0)
            {
                MainWindowViewModel.Instance.EnabledLevel++;
            }
        }

        /// <summary>
        /// The event starts unset, so the new thread blocks until recording begins. It runs at the
        /// highest priority.
        /// </summary>
        private void PollingInit()
        {
            pollingMre = new ManualResetEvent(false);

            pollingThread = new Thread(new ThreadStart(PollingProc));

            pollingThread.Priority = ThreadPriority.Highest;

            pollingThread.Start();
        }

        /// <summary>
        /// Each pass waits on the gate and works on a local copy of hook, so nulling the field at
        /// stop cannot break a pass already under way. A pass takes at most one entry from each of
        /// the three rings. A ring is empty when readAddr equals writeAddr, and the thread sleeps 1
        /// ms only when all three are empty.
        /// </summary>
        private void PollingProc()
        {
            while (true)
            {
                pollingMre.WaitOne();

                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries from the system hook go to the keyboard overload with
                        // isMausefilter false.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            CallBackHandler(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // Invoke is synchronous, so the read index advances only after the handler
                        // has finished with the entry.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Entries from on-screen keyboard clicks carry a state, row and column and
                        // go to the click overload.
                        CallBackHandler(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The entry's row is passed as the mouse button label, matching how
                        // ProgMouseCmd_Execute fills it.
                        CallBackHandler(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The thread sleeps only when all three rings are empty, so a backlog is
                    // drained without pauses.
                    if ((hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr)
                    && (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr)
                   && (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr))
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }

        #endregion
    }
}

/*
 * Records a keyboard macro for one combo-key slot and sends it to the connected keyboard. Starting
 * recording tells the device, creates a keyboard Hook and opens a gate for a high-priority
 * background loop. That loop drains the hook's three ring buffers (physical keys, on-screen key
 * clicks and on-screen mouse buttons) and hands each entry to a handler. Each handler appends a
 * step to progNew and updates pressed-key flags on the UI thread. Stopping recording closes the
 * gate, drops the hook, turns timestamps into gaps and shows the steps in ProgList. Saving picks
 * the new or the stored macro, checks the shared step budget, stores it in the slot and queues HID
 * report rows with triggers, settings and steps.
 */
namespace RenraDex.Keyboard.SK75 {
    using RenraDex.UserControl;
    using Helpers;
    using System;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Used through the Instance singleton by other view models; the page's Loaded, Page and
    /// Unloaded commands drive its life cycle, and IsRecording switches capture on and off.
    /// </summary>
    public class CBKProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for Instance, created on its first read.
        /// </summary>
        private static CBKProgViewModel instance = null;
        /// <summary>
        /// Backs ProgList; ShowProgList clears and refills this collection from a ProgKey.
        /// </summary>
        private ObservableCollection<ProgStep> programStep;
        /// <summary>
        /// Backs RollDelay; it starts at 30, and IsRoll sets it back to 30 when roll is switched on
        /// while it is 0.
        /// </summary>
        private ushort txIntervals = 30;
        private byte isRoll;
        /// <summary>
        /// Starts at 1, and UnloadedCmd_Execute puts it back to 1 when leaving the page.
        /// </summary>
        private byte isComboMode = 1;
        private bool isRighOpen;
        private bool isTipShow;
        private bool progFullTipShow;
        private bool isRecording;
        /// <summary>
        /// Set by the CLOSE page command so that the next stop of recording shows no steps; the
        /// stop branch clears it again, and OPEN clears it too.
        /// </summary>
        private bool isClose;
        private bool raisePropertyChanged;
        private RelayCommand rightMenuOpen;
        private RelayCommand progMouseCmd;
        /// <summary>
        /// The three on-screen mouse buttons, placed by their AppCol in LoadedCmd_Execute and
        /// looked up by button &gt;&gt; 1 in GetMouseClickEvent.
        /// </summary>
        private ProgKeyboardButton[] progButtons;
        /// <summary>
        /// Non-null only while recording; ProgMouseCmd_Execute writes into its mouse FIFO and
        /// DataProcessLoop reads all three of its FIFOs.
        /// </summary>
        public Hook hook;
        private Thread DataProcessThread;
        /// <summary>
        /// Gate for DataProcessLoop: set while recording and reset when it stops. It is created in
        /// StartDataProcess, so that must run before IsRecording is first set to true.
        /// </summary>
        private ManualResetEvent back_manualResetEvent;
        /// <summary>
        /// The slot's stored macro as loaded by OPEN, or an empty ProgKey when the slot holds none.
        /// </summary>
        private ProgKey progOld;
        /// <summary>
        /// Buffer for the current recording; null after OPEN until recording starts.
        /// </summary>
        private ProgKey progNew;
        /// <summary>
        /// Default text for the delay menu, restored each time RightMenuOpen_Execute opens it.
        /// </summary>
        private string totalDelay = "12 hour";

        /// <summary>
        /// Starts with an empty step list and wires the two commands; the loop thread and the hook
        /// are created later, by the OPEN page command and by IsRecording.
        /// </summary>
        public CBKProgViewModel()
        {
            this.ProgList = new ObservableCollection<ProgStep>();
            this.RightMenuOpen = new RelayCommand(new Action<object>(this.RightMenuOpen_Execute));
            this.ProgMouseCmd = new RelayCommand(new Action<object>(this.ProgMouseCmd_Execute));
        }

        /// <summary>
        /// The setter swaps the whole collection and notifies; the code here only clears and
        /// refills the existing one.
        /// </summary>
        public ObservableCollection<ProgStep> ProgList
        {
            get => 
                this.programStep;
            set
            {
                this.programStep = value;
                base.RaisePropertyChanged("ProgList");
            }
        }

        public bool IsMouseHookStop
        {
            get => 
                this.raisePropertyChanged;
            set
            {
                this.raisePropertyChanged = value;
            }
        }

        public byte IsRoll
        {
            get => 
                this.isRoll;
            set
            {
                this.isRoll = value;
                // Turning roll on with a zero delay sets RollDelay first; e.g. IsRoll = 1 while
                // RollDelay is 0 leaves RollDelay at 30.
                if ((this.isRoll == 1) && (this.RollDelay == 0))
                {
                    this.RollDelay = 30;
                }
                base.RaisePropertyChanged("IsRoll");
            }
        }

        public byte IsComboMode
        {
            get => 
                this.isComboMode;
            set
            {
                this.isComboMode = value;
                base.RaisePropertyChanged("IsComboMode");
            }
        }

        /// <summary>
        /// Backed by txIntervals; ProgEdSave raises any value below 1 to 1 before saving.
        /// </summary>
        public ushort RollDelay
        {
            get => 
                this.txIntervals;
            set
            {
                this.txIntervals = Convert.ToUInt16(value);
                base.RaisePropertyChanged("RollDelay");
            }
        }

        /// <summary>
        /// Open state of the delay menu; APPLY_DELAY, CANCEL_DELAY and UnloadedCmd_Execute close
        /// it.
        /// </summary>
        public bool IsRightOpen
        {
            get => 
                this.isRighOpen;
            set
            {
                this.isRighOpen = value;
                base.RaisePropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Text copied as is into every step but the first by APPLY_DELAY.
        /// </summary>
        public string TotalDelay
        {
            get => 
                this.totalDelay;
            set
            {
                this.totalDelay = value;
                base.RaisePropertyChanged("TotalDelay");
            }
        }

        public bool IsTipShow
        {
            get => 
                this.isTipShow;
            set
            {
                this.isTipShow = value;
                base.RaisePropertyChanged("IsTips");
            }
        }

        /// <summary>
        /// Raised by the step handlers when a step arrives after 600 are stored, and cleared when
        /// recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get => 
                this.progFullTipShow;
            set
            {
                this.progFullTipShow = value;
                base.RaisePropertyChanged("ProgFullTipShow");
            }
        }

        public bool IsRecording
        {
            get => 
                this.isRecording;
            set
            {
                // Only a real change runs the start or stop sequence, so setting the same value
                // twice does nothing and raises no notification.
                if (this.isRecording != value)
                {
                    this.isRecording = value;
                    if (this.isRecording)
                    {
                        // Starting discards the steps on show; the stored macro stays in progOld.
                        if (this.ProgList.Count > 0)
                        {
                            this.ProgList.Clear();
                        }
                        // A fresh buffer sized for 600 steps; every handler stops appending at
                        // step 600.
                        this.progNew = new ProgKey(600);
                        // The device is told only when a connection is selected and it has a HID
                        // device.
                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        this.hook = new Hook(HookMode.KB);
                        // Opening the gate last means the loop only sees a fully built hook and
                        // progNew.
                        this.back_manualResetEvent.Set();
                    }
                    else
                    {
                        if (this.hook != null)
                        {
                            // The gate closes before the hook is cleared and dropped, so the loop
                            // blocks at WaitOne on its next pass instead of reading a hook being
                            // torn down.
                            this.back_manualResetEvent.Reset();
                            this.hook.HookClear();
                            this.hook = null;
                        }
                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // While the page is closing nothing is shown and isClose is reset.
                        // Otherwise the new recording is shown only if it has steps and each
                        // counted press has a release (downCnt <= upCnt); if not, the stored macro
                        // is shown again when it has steps.
                        if (!this.isClose)
                        {
                            // E.g. pressing A and B and releasing only A gives downCnt 2 and upCnt
                            // 1, so the recording is neither converted nor shown, and progOld is
                            // shown instead if it has steps.
                            if ((this.progNew.step > 0) && (this.progNew.downCnt <= this.progNew.upCnt))
                            {
                                // Must come before ShowProgList so the list shows gaps rather than
                                // raw timestamps.
                                this.ProgTurnRelative();
                                this.ShowProgList(this.progNew);
                            }
                            else if (this.progOld.step > 0)
                            {
                                this.ShowProgList(this.progOld);
                            }
                        }
                        else
                        {
                            this.isClose = false;
                        }
                        // Pressed flags on the shared key grid are cleared so the next recording
                        // starts with no key marked down.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        this.ProgFullTipShow = false;
                    }
                    base.RaisePropertyChanged("IsRecording");
                }
            }
        }

        public RelayCommand RightMenuOpen
        {
            get => 
                this.rightMenuOpen;
            set
            {
                this.rightMenuOpen = value;
            }
        }

        public RelayCommand ProgMouseCmd
        {
            get => 
                this.progMouseCmd;
            set
            {
                this.progMouseCmd = value;
            }
        }

        /// <summary>
        /// Created on first read; the setter can replace the shared object.
        /// </summary>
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
            set => 
                instance = value;
        }

        /// <summary>
        /// Handles one physical key event from the hook FIFO. The low byte of vk indexes
        /// KeyList.VK_TO_INDEX for the key's row and column; codes beyond the table, or with 0xff
        /// in either cell, are dropped with no step. Dispatcher.Invoke runs the rest on the UI
        /// thread and blocks the loop thread until it returns, since the key grid and
        /// ProgFullTipShow are UI-bound.
        /// </summary>
        private void GetTriggerKey(uint timerKey, int msg, int vk, bool isMouse)
        {
            byte row = 0;
            byte col = 0;
            if ((vk & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                row = KeyList.VK_TO_INDEX[vk & 0xff, 0];
                col = KeyList.VK_TO_INDEX[vk & 0xff, 1];
                if ((row != 0xff) && (col != 0xff))
                {
                    Application.Current.Dispatcher.Invoke(delegate {
                        if ((msg == Hook.WM_KEYDOWN) || (msg == Hook.WM_SYSKEYDOWN))
                        {
                            // EnterDetected may change row and col through ref, so the adjusted
                            // position is what gets recorded and flagged.
                            KeyList.EnterDetected(vk, ref row, ref col);
                            // A press counts only if the key is held by neither the keyboard nor
                            // an on-screen click, so repeated key-down messages while a key is
                            // held add no steps.
                            if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                // downCnt grows even when the buffer is full, so the balance check
                                // at stop still sees the press.
                                this.progNew.downCnt++;
                                if (this.progNew.step < 600)
                                {
                                    // Each step stores the raw timestamp it was given;
                                    // ProgTurnRelative later turns these into gaps. Type 0 marks a
                                    // key step and status 1 a press.
                                    this.progNew.interval[this.progNew.step] = timerKey;
                                    this.progNew.type[this.progNew.step] = 0;
                                    this.progNew.keyRow[this.progNew.step] = row;
                                    this.progNew.keyCol[this.progNew.step] = col;
                                    this.progNew.status[this.progNew.step] = 1;
                                    this.progNew.step = (ushort) (this.progNew.step + 1);
                                }
                                else
                                {
                                    this.ProgFullTipShow = true;
                                }
                            }
                            // The source flag is set even for repeats, keeping per-source state
                            // current for the release branch.
                            if (isMouse)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }
                        }
                        else if ((msg == Hook.WM_KEYUP) || (msg == Hook.WM_SYSKEYUP))
                        {
                            KeyList.EnterDetected(vk, ref row, ref col);
                            // A release clears only its own source's flag and writes no step while
                            // the other source still holds the key. E.g. a key held on the
                            // keyboard and clicked on screen: when the click lets go, IsMouseDown
                            // becomes false but IsKeyDown is still true, so nothing is recorded
                            // until the keyboard release.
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
                            // Like downCnt, upCnt grows before the capacity check.
                            this.progNew.upCnt++;
                            if (this.progNew.step < 600)
                            {
                                this.progNew.interval[this.progNew.step] = timerKey;
                                this.progNew.type[this.progNew.step] = 0;
                                this.progNew.keyRow[this.progNew.step] = row;
                                this.progNew.keyCol[this.progNew.step] = col;
                                // Status 0 marks a release.
                                this.progNew.status[this.progNew.step] = 0;
                                this.progNew.step = (ushort) (this.progNew.step + 1);
                            }
                            else
                            {
                                this.ProgFullTipShow = true;
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Handles one on-screen key click from clickKeyboardFIFO, where row and column arrive
        /// directly instead of through a key code. It follows the same press and release rules as
        /// GetTriggerKey, with the on-screen flag IsMouseDown as its own source, and writes no type
        /// value for the step.
        /// </summary>
        private void GetMouseOpEvent(uint timerKey, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(delegate {
                if (state == 1)
                {
                    // A press is recorded only when the key is held by neither source.
                    if (!(ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown || ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown))
                    {
                        this.progNew.downCnt++;
                        if (this.progNew.step < 600)
                        {
                            this.progNew.interval[this.progNew.step] = timerKey;
                            this.progNew.keyRow[this.progNew.step] = row;
                            this.progNew.keyCol[this.progNew.step] = col;
                            this.progNew.status[this.progNew.step] = 1;
                            this.progNew.step = (ushort) (this.progNew.step + 1);
                        }
                        else
                        {
                            this.ProgFullTipShow = true;
                        }
                    }
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    // The release is recorded only when the keyboard is not still holding the same
                    // key.
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        this.progNew.upCnt++;
                        if (this.progNew.step < 600)
                        {
                            this.progNew.interval[this.progNew.step] = timerKey;
                            this.progNew.keyRow[this.progNew.step] = row;
                            this.progNew.keyCol[this.progNew.step] = col;
                            this.progNew.status[this.progNew.step] = 0;
                            this.progNew.step = (ushort) (this.progNew.step + 1);
                        }
                        else
                        {
                            this.ProgFullTipShow = true;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Handles one on-screen mouse-button event from clickMouseFIFO. The step (type 1, button,
        /// state) is written straight away on the loop thread; only the button highlight goes
        /// through the dispatcher. No pressed-state check is made and downCnt and upCnt stay
        /// unchanged, so each event becomes a step and mouse steps play no part in the balance
        /// checked at stop.
        /// </summary>
        private void GetMouseClickEvent(uint timerKey, int state, int button)
        {
            if (this.progNew.step < 600)
            {
                this.progNew.interval[this.progNew.step] = timerKey;
                this.progNew.type[this.progNew.step] = 1;
                this.progNew.mouseButton[this.progNew.step] = (byte) button;
                this.progNew.status[this.progNew.step] = (byte) state;
                this.progNew.step = (ushort) (this.progNew.step + 1);
            }
            else
            {
                this.ProgFullTipShow = true;
            }
            Application.Current.Dispatcher.Invoke(delegate {
                if (((byte) state) == 1)
                {
                    // Buttons map in pairs: 0 or 1 lights progButtons[0], 2 or 3 progButtons[1],
                    // and 4 or 5 progButtons[2].
                    this.progButtons[((byte) button) >> 1].IsMouseDown = true;
                }
                else
                {
                    this.progButtons[((byte) button) >> 1].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// Creates the gate closed and starts the loop at highest priority, where it blocks at once
        /// until recording opens the gate. OPEN calls this only while no thread exists, so one loop
        /// serves the singleton.
        /// </summary>
        private void StartDataProcess()
        {
            this.back_manualResetEvent = new ManualResetEvent(false);
            this.DataProcessThread = new Thread(new ThreadStart(this.DataProcessLoop));
            this.DataProcessThread.Priority = ThreadPriority.Highest;
            this.DataProcessThread.Start();
        }

        /// <summary>
        /// While the gate is open, each pass takes at most one entry from each of the hook's three
        /// ring buffers in a fixed order (keys, on-screen key clicks, mouse buttons). A buffer is
        /// empty when readAddr equals writeAddr.
        /// </summary>
        private void DataProcessLoop()
        {
            while (true)
            {
                this.back_manualResetEvent.WaitOne();
                // Reading the field once keeps this pass on one Hook even if IsRecording sets the
                // field to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only type 0 entries are handled; others are consumed with no effect. The
                        // entry's wParam goes in as the message and its hwnd as the key code.
                        switch (hook.hookFIFO.data[(int) hook.hookFIFO.readAddr].type)
                        {
                            case 0:
                                this.GetTriggerKey(hook.hookFIFO.data[(int) hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[(int) hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[(int) hook.hookFIFO.readAddr].hwnd, false);
                                break;

                            default:
                                break;
                        }
                        // readAddr moves forward and wraps to 0 after MAX_PROG_STEP - 1, the same
                        // wrap the writers use for writeAddr.
                        hook.hookFIFO.readAddr = (ushort) (hook.hookFIFO.readAddr + 1);
                        hook.hookFIFO.readAddr = (ushort) (hook.hookFIFO.readAddr % ((ushort) hook.MAX_PROG_STEP));
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        this.GetMouseOpEvent(hook.clickKeyboardFIFO.data[(int) hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[(int) hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[(int) hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[(int) hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr = (ushort) (hook.clickKeyboardFIFO.readAddr + 1);
                        hook.clickKeyboardFIFO.readAddr = (ushort) (hook.clickKeyboardFIFO.readAddr % ((ushort) hook.MAX_PROG_STEP));
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The mouse entry's row field carries the button number, as written by
                        // ProgMouseCmd_Execute.
                        this.GetMouseClickEvent(hook.clickMouseFIFO.data[(int) hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[(int) hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[(int) hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr = (ushort) (hook.clickMouseFIFO.readAddr + 1);
                        hook.clickMouseFIFO.readAddr = (ushort) (hook.clickMouseFIFO.readAddr % ((ushort) hook.MAX_PROG_STEP));
                    }
                    // Sleeping only when all three are empty lets a burst drain with no pause
                    // between entries.
                    if (((hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr) && (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr)) && (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr))
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }

        /// <summary>
        /// Expects the page's Grid; each child must be a ProgKeyboardButton whose AppCol, 0 to 2,
        /// picks its place in the three-entry array. The array is kept across loads, and each load
        /// ends by running the OPEN page command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (this.progButtons == null)
            {
                this.progButtons = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton button in (parameter as System.Windows.Controls.Grid).Children)
            {
                this.progButtons[(int) button.AppCol] = button;
            }
            this.IsTipShow = false;
            this.PageCmd.Execute("OPEN");
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is matched to ProgModePageCmd ignoring case; Enum.Parse throws for a name
            // that is not in the enum.
            ProgModePageCmd key = (ProgModePageCmd) Enum.Parse(typeof(ProgModePageCmd), (string) parameter, true);
            switch (key)
            {
                case ProgModePageCmd.OPEN:
                    this.isClose = false;
                    // The slot's macro is taken only when the slot is in PROG mode and has steps;
                    // otherwise progOld is a fresh ProgKey.
                    if ((NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG) && (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0))
                    {
                        this.progOld = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                    }
                    else
                    {
                        this.progOld = new ProgKey();
                    }
                    // Clearing progNew means a save before any new recording falls back to
                    // progOld.
                    this.progNew = null;
                    if ((this.progOld != null) && (this.progOld.step > 0))
                    {
                        this.ShowProgList(this.progOld);
                        // Roll, delay and combo settings load from the stored macro only when it
                        // has steps; otherwise the current values stay, which UnloadedCmd_Execute
                        // resets to roll off and combo mode 1.
                        this.IsRoll = this.progOld.isRoll;
                        this.RollDelay = this.progOld.rollDelay;
                        this.IsComboMode = this.progOld.isComboMode;
                    }
                    // The loop is created once and reused by later opens.
                    if (this.DataProcessThread == null)
                    {
                        this.StartDataProcess();
                    }
                    this.IsEnabled = true;
                    // With no stored macro on show, recording starts at once; this must follow
                    // StartDataProcess because the IsRecording setter uses the gate.
                    if (this.ProgList.Count == 0)
                    {
                        this.IsRecording = true;
                    }
                    break;

                case ProgModePageCmd.CLOSE:
                    // CLOSE only marks the close; the stop itself comes from UnloadedCmd_Execute
                    // setting IsRecording to false, which then shows no steps.
                    this.IsEnabled = false;
                    this.isClose = true;
                    break;

                case ProgModePageCmd.SAVE:
                    this.ProgEdSave();
                    break;

                case ProgModePageCmd.APPLY_DELAY:
                    // The first step gets 0 and every later step gets the TotalDelay text as is;
                    // e.g. three steps with TotalDelay "50" end up as "0", "50", "50".
                    if (this.ProgList.Count > 0)
                    {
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
        /// Stops recording first, so the hook is dropped and the device told before the list is
        /// emptied; then roll and combo mode go back to 0 and 1.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            this.IsRecording = false;
            if (this.IsRightOpen)
            {
                this.IsRightOpen = false;
            }
            if (this.ProgList.Count > 0)
            {
                this.ProgList.Clear();
            }
            if (this.IsRoll == 1)
            {
                this.IsRoll = 0;
            }
            if (this.IsComboMode == 0)
            {
                this.IsComboMode = 1;
            }
        }

        /// <summary>
        /// Runs only while a connection is selected. It lowers MainWindowViewModel.EnabledLevel by
        /// one first; on the paths that send nothing (no steps, or the step budget exceeded) it
        /// raises the level again, but only while it is below zero. After a send the level stays
        /// lowered here.
        /// </summary>
        private void ProgEdSave()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel instance = MainWindowViewModel.Instance;
                int enabledLevel = instance.EnabledLevel;
                instance.EnabledLevel = enabledLevel - 1;
                ProgKey prog_key = null;
                // A new recording with steps takes priority over the stored macro.
                if ((this.progNew != null) && (this.progNew.step > 0))
                {
                    this.progNew.isRoll = this.IsRoll;
                    this.progNew.isComboMode = this.IsComboMode;
                    // RollDelay is raised to at least 1 before being copied, even with roll off;
                    // e.g. 0 becomes 1.
                    if (this.RollDelay < 1)
                    {
                        this.RollDelay = 1;
                    }
                    this.progNew.rollDelay = this.RollDelay;
                    prog_key = this.progNew;
                }
                else if ((this.progOld != null) && (this.progOld.step > 0))
                {
                    this.progOld.isRoll = this.IsRoll;
                    this.progOld.isComboMode = this.IsComboMode;
                    // For the stored macro the delay is overwritten only when roll is on, so with
                    // roll off it keeps its stored rollDelay.
                    if (this.IsRoll == 1)
                    {
                        if (this.RollDelay < 1)
                        {
                            this.RollDelay = 1;
                        }
                        this.progOld.rollDelay = this.RollDelay;
                    }
                    prog_key = this.progOld;
                }
                bool flag = false;
                if ((prog_key != null) && (prog_key.step > 0))
                {
                    // The slot's mode and macro are kept so they can be put back if the budget
                    // check fails.
                    KEY_MODE oldMode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = prog_key;
                    // If all slots together go over 600 steps, the slot gets its previous mode and
                    // macro back and the user is told that the macro storage is full.
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 600)
                    {
                        flag = true;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = oldMode;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = oldProg;
                        ComboKeyProgViewModel.Instance.UpdateCntStep();
                        MessageBox.Show("编程存储空间已满。", "刷新完成");
                    }
                    else
                    {
                        // On success the slot's mod and media settings are reset, trigger data is
                        // copied in, the report rows are queued and the list refreshed. SaveCTKey
                        // sets the slot's mode from CBKTrigViewModel.cur_cbk, replacing the PROG
                        // mode set above.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte) ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte) ComboKeyProgViewModel.Instance.new_cbk_index);
                        this.SaveCTKey();
                        this.SendProgData(prog_key, (byte) ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }
                }
                else
                {
                    flag = true;
                }
                if (flag && (MainWindowViewModel.Instance.EnabledLevel < 0))
                {
                    MainWindowViewModel mainWindow = MainWindowViewModel.Instance;
                    enabledLevel = mainWindow.EnabledLevel;
                    mainWindow.EnabledLevel = enabledLevel + 1;
                }
            }
        }

        /// <summary>
        /// Called by the on-screen mouse buttons with a "state,button" string, e.g. "1,2" for state
        /// 1 of button 2. While recording it writes one entry into clickMouseFIFO stamped with
        /// progTim.GetDelay(); the button travels in the row field to GetMouseClickEvent. With no
        /// hook the click is ignored; a missing part or non-numeric text throws.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (this.hook != null)
            {
                string[] strArray = parameter.ToString().Split(new char[] { ',' });
                byte state = Convert.ToByte(strArray[0]);
                byte row = Convert.ToByte(strArray[1]);
                this.hook.clickMouseFIFO.data[this.hook.clickMouseFIFO.writeAddr].type = 1;
                this.hook.clickMouseFIFO.data[this.hook.clickMouseFIFO.writeAddr].delay = this.hook.progTim.GetDelay();
                this.hook.clickMouseFIFO.data[this.hook.clickMouseFIFO.writeAddr].state = state;
                this.hook.clickMouseFIFO.data[this.hook.clickMouseFIFO.writeAddr].row = row;
                // The entry counts as queued once writeAddr moves past it, with the same wrap at
                // MAX_PROG_STEP as the reader.
                this.hook.clickMouseFIFO.writeAddr = (ushort) (this.hook.clickMouseFIFO.writeAddr + 1);
                this.hook.clickMouseFIFO.writeAddr = (ushort) (this.hook.clickMouseFIFO.writeAddr % ((ushort) this.hook.MAX_PROG_STEP));
            }
        }

        /// <summary>
        /// The delay menu opens only when not recording and with steps on show, and each opening
        /// resets the delay text.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!this.IsRecording && (this.ProgList.Count > 0))
            {
                this.TotalDelay = "12 hour";
                this.IsRightOpen = true;
            }
        }

        /// <summary>
        /// Copies the trigger keys and mode from CBKTrigViewModel.cur_cbk into the selected slot
        /// and sets is_actived to 1. When a new recording has steps, the slot's prog is set to
        /// progNew.Clone().
        /// </summary>
        private void SaveCTKey()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[]) CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            if ((this.progNew != null) && (this.progNew.step > 0))
            {
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = this.progNew.Clone();
            }
        }

        /// <summary>
        /// Queues HID report rows into the connected device's sendBuf ring of 0x200 rows. Each row
        /// starts with 8; rows with 13 in byte 1 carry the slot's triggers and settings, rows with
        /// 14 carry the steps. Multi-byte numbers are written low byte first. Expects conn_index to
        /// point to a connection with a HID device.
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            // cntStep is the step total over all slots from UpdateCntStep; e.g. 300 goes out as
            // 0x2C in byte 3 and 0x01 in byte 4.
            ushort cntStep = ComboKeyProgViewModel.Instance.UpdateCntStep();
            // Two trigger rows, numbered 1 and 2 in byte 2, each carry three of the six trigger
            // keys: row 1 holds keys 0 to 2 and row 2 keys 3 to 5.
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte) cntStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte) (cntStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte) (i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                for (int j = i * 3; j < (i * 3) + 3; j++)
                {
                    if (j < 6)
                    {
                        // Each trigger key takes 4 bytes from offset 8; e.g. key j = 4 in row 2
                        // sits at 8 + (4 - 3) * 4 = 12 through 15.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + ((j - (i * 3)) * 4)] = (byte) NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + ((j - (i * 3)) * 4)] = (byte) (NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + ((j - (i * 3)) * 4)] = (byte) (NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 0x10);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + ((j - (i * 3)) * 4)] = (byte) (NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 0x18);
                    }
                }
                // Moving writeAddr ends the row; the modulo keeps it inside the 0x200-row ring.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (ushort) (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (ushort) (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 0x200);
            }
            // The third header row holds key_cnt, the slot index, is_actived and mode, then, when
            // the macro has steps, the step count, roll flag, combo mode and roll delay.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte) cntStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte) (cntStep >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte) NavigationViewModel.Instance.cbkProg.key[index].mode;
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte) prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte) (prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte) prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte) (prog_key.rollDelay >> 8);
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (ushort) (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr + 1);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (ushort) (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 0x200);
            int packetCnt = 0;
            int lastCnt = 0;
            // The step count is split into packets of one step, and any number modulo 1 is 0, so
            // packetCnt equals step and lastCnt is 1; e.g. 5 steps give 5 step rows of one step
            // each.
            if ((prog_key.step % 1) == 0)
            {
                packetCnt = prog_key.step / 1;
                lastCnt = 1;
            }
            else
            {
                packetCnt = (prog_key.step / 1) + 1;
                lastCnt = prog_key.step % 1;
            }
            for (int k = 0; k < packetCnt; k++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 14;
                // Each step row repeats the command, packet count, its own packet number k,
                // lastCnt, slot index and total step count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte) cbk_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte) packetCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte) (packetCnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte) k;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte) (k >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte) lastCnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte) prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte) (prog_key.step >> 8);
                // Only the last packet uses lastCnt; with one step per packet, stepIndex = k + n
                // equals k.
                int packetSteps = (k != (packetCnt - 1)) ? 1 : lastCnt;
                for (int n = 0; n < packetSteps; n++)
                {
                    int stepIndex = k + n;
                    // Each step takes 8 bytes from offset 12: the low two bytes of the interval at
                    // 12 and 13, type at 16, the key's column and row at 17 and 18 for type 0 or
                    // the mouse button at 17 for type 1, and status at 19.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + (n * 8)] = (byte) prog_key.interval[stepIndex];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + (n * 8)] = (byte) (prog_key.interval[stepIndex] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x10 + (n * 8)] = prog_key.type[stepIndex];
                    if (prog_key.type[stepIndex] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x11 + (n * 8)] = prog_key.keyCol[stepIndex];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x12 + (n * 8)] = prog_key.keyRow[stepIndex];
                    }
                    else if (prog_key.type[stepIndex] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x11 + (n * 8)] = prog_key.mouseButton[stepIndex];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0x13 + (n * 8)] = prog_key.status[stepIndex];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (ushort) (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (ushort) (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr % 0x200);
            }
        }

        /// <summary>
        /// Rebuilds ProgList with one ProgStep per step of prog, passing the step index. An empty
        /// macro throws, so each caller here checks step &gt; 0 first.
        /// </summary>
        private void ShowProgList(ProgKey prog)
        {
            if (prog.step <= 0)
            {
                throw new Exception("绋户╇绋啩璇锋娴杩涓涓姹?");
            }
            if (this.ProgList.Count > 0)
            {
                this.ProgList.Clear();
            }
            for (int i = 0; i < prog.step; i++)
            {
                this.ProgList.Add(new ProgStep(prog, i));
            }
        }

        /// <summary>
        /// Turns the recorded timestamps into gaps from the previous step. The loop runs from the
        /// end, so each subtraction still reads an unchanged earlier value. The loop stops above
        /// index 0, so entry 0 keeps its recorded value.
        /// </summary>
        private void ProgTurnRelative()
        {
            for (int i = this.progNew.step - 1; i > 0; i--)
            {
                // E.g. timestamps 100, 250, 400 become 100, 150, 150.
                this.progNew.interval[i] = this.progNew.interval[i] - this.progNew.interval[i - 1];
            }
        }
    }
}

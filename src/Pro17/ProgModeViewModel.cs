/*
 * Records a key macro for one key and sends it to a connected device. While recording is on, a
 * separate high-priority thread drains three ring buffers held by a Hook object: hook key events,
 * keyboard click events and mouse click events. Each event becomes a down or up step in a 500-step
 * program, and the pressed state of the on-screen buttons is updated through the UI dispatcher.
 * Turning recording off turns the recorded absolute times into gaps and lists the steps, or falls
 * back to the program taken when the page opened. Saving puts the chosen program into the shared
 * per-key table, checks the total step count over all keys, and queues one header report plus one
 * report per step into the device's 512-slot send buffer. The OPEN page command must run first,
 * because it takes the saved copy and starts the worker thread.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Pro17
{
    /// <summary>
    /// Reached through the static Instance property. It keeps its own recording state, while the
    /// per-key table, the current physical row and column, the held flags and the device connection
    /// are read and written through the FullKeyProgViewModel and NavigationViewModel singletons.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Creates the shared instance on the first read if none is set; the setter can replace it
        /// with any object, including null, which the next read then replaces with a fresh one.
        /// </summary>
        public static ProgModeViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProgModeViewModel();
                }
                return ProgModeViewModel.instance;
            }
            set
            {
                ProgModeViewModel.instance = value;
            }
        }

        /// <summary>
        /// Starts with an empty step list and binds both commands to their Execute methods. The
        /// worker thread is not started here; the OPEN page command starts it.
        /// </summary>
        public ProgModeViewModel()
        {
            this.ProgList = new ObservableCollection<ProgStep>();
            this.RightMenuOpen = new RelayCommand(new Action<object>(this.RightMenuOpen_Execute));
            this.ProgMouseCmd = new RelayCommand(new Action<object>(this.ProgMouseCmd_Execute));
        }

        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return this.progList;
            }
            set
            {
                this.progList = value;
                this.OnPropertyChanged("ProgList");
            }
        }

        /// <summary>
        /// Unlike the other bindable properties, setting this raises no change notification.
        /// </summary>
        public bool IsMouseHookStop
        {
            get
            {
                return this.isMouseHookStop;
            }
            set
            {
                this.isMouseHookStop = value;
            }
        }

        /// <summary>
        /// A byte flag where 1 turns roll on. It is copied into the program's isRoll when saving.
        /// </summary>
        public byte IsRoll
        {
            get
            {
                return this.isRoll;
            }
            set
            {
                this.isRoll = value;
                // Turning roll on with a delay of 0 fills in 30 first. For example, IsRoll = 1
                // with RollDelay 0 gives a delay of 30, while a delay of 45 stays 45. Setting
                // IsRoll to 0 leaves the delay as it is.
                if (this.isRoll == 1 && this.RollDelay == 0)
                {
                    this.RollDelay = 30;
                }
                this.OnPropertyChanged("IsRoll");
            }
        }

        public ushort RollDelay
        {
            get
            {
                return this.rollDelay;
            }
            set
            {
                // The value is already a ushort, so the conversion returns it unchanged.
                this.rollDelay = System.Convert.ToUInt16(value);
                this.OnPropertyChanged("RollDelay");
            }
        }

        public bool IsRightOpen
        {
            get
            {
                return this.isRightOpen;
            }
            set
            {
                this.isRightOpen = value;
                this.OnPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Kept as text because APPLY_DELAY copies it straight into each step's Interval string.
        /// RightMenuOpen_Execute resets it to "0" each time the menu opens.
        /// </summary>
        public string TotalDelay
        {
            get
            {
                return this.totalDelay;
            }
            set
            {
                this.totalDelay = value;
                this.OnPropertyChanged("TotalDelay");
            }
        }

        /// <summary>
        /// Cleared each time the page is loaded.
        /// </summary>
        public bool IsTipShow
        {
            get
            {
                return this.isTipShow;
            }
            set
            {
                this.isTipShow = value;
                this.OnPropertyChanged("IsTipShow");
            }
        }

        /// <summary>
        /// Set by any recording path that finds the 500-step buffer full, and cleared when
        /// recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get
            {
                return this.progFullTipShow;
            }
            set
            {
                this.progFullTipShow = value;
                this.OnPropertyChanged("ProgFullTipShow");
            }
        }

        /// <summary>
        /// Only a real change of value does anything, so setting the same value twice neither
        /// restarts a running recording nor stops one again.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return this.isRecording;
            }
            set
            {
                if (this.isRecording != value)
                {
                    this.isRecording = value;
                    if (this.isRecording)
                    {
                        // Starting a new recording drops the listed steps and the key flags and
                        // makes a fresh 500-step buffer, so any earlier recording that was not
                        // saved is lost.
                        if (this.ProgList.Count > 0)
                        {
                            this.ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        this.recordProg = new ProgKey(500);
                        // The device gets the hook-start command only when a connection is
                        // selected and has a HID device. Recording still goes ahead without one.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook has to be assigned before the event is set, because the worker
                        // thread reads this.hook after each wait and skips all queues while it is
                        // null.
                        this.hook = new Hook(HookMode.KB);
                        this.hookEvent.Set();
                    }
                    else
                    {
                        // The event is reset first so the worker blocks at its next WaitOne.
                        // Clearing the field makes a pass that has already passed the wait find
                        // null on its next read.
                        if (this.hook != null)
                        {
                            this.hookEvent.Reset();
                            this.hook.HookClear();
                            this.hook = null;
                        }
                        // Mirrors the start: the hook-end command is sent only when a connection
                        // with a HID device is selected.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // When the stop follows CLOSE, nothing is listed or flagged, and the
                        // isClosing marker is used up here.
                        if (!this.isClosing)
                        {
                            // A recording is accepted only if it has at least one step and every
                            // down has a matching up. For example, 3 downs and 2 ups means a key
                            // was still held, so the saved program is listed instead. Mouse steps
                            // do not change either count.
                            if (this.recordProg.step > 0 && this.recordProg.downCnt <= this.recordProg.upCnt)
                            {
                                // Intervals are converted before listing, so the ProgStep items
                                // and the later save both see gaps rather than absolute times.
                                this.ConvertIntervals();
                                this.ShowProg(this.recordProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(this.recordProg);
                            }
                            else if (this.savedProg.step > 0)
                            {
                                // Falls back to the program copied at OPEN, so an unfinished or
                                // empty recording leaves the key's stored macro on screen.
                                this.ShowProg(this.savedProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(this.savedProg);
                            }
                        }
                        else
                        {
                            this.isClosing = false;
                        }
                        // Held-key state is cleared on every stop, including one that follows
                        // CLOSE.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        this.ProgFullTipShow = false;
                    }
                    this.OnPropertyChanged("IsRecording");
                }
            }
        }

        public RelayCommand RightMenuOpen
        {
            get
            {
                return this.rightMenuOpen;
            }
            set
            {
                this.rightMenuOpen = value;
            }
        }

        /// <summary>
        /// The delay menu opens only when not recording and with at least one step listed, and it
        /// starts from a delay of "0".
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!this.IsRecording && this.ProgList.Count > 0)
            {
                this.TotalDelay = "0";
                this.IsRightOpen = true;
            }
        }

        public RelayCommand ProgMouseCmd
        {
            get
            {
                return this.progMouseCmd;
            }
            set
            {
                this.progMouseCmd = value;
            }
        }

        /// <summary>
        /// Does not record anything itself. It pushes an on-screen mouse button event into the
        /// hook's mouse queue, so the worker thread handles it in order with other queued events.
        /// It does nothing unless a recording is running. The parameter is text in the form
        /// "state,button"; for example "1,2" gives state 1, which ProcessMouseClick treats as a
        /// press, and button 2.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (this.hook != null)
            {
                string[] array = parameter.ToString().Split(new char[]
                {
                    ','
                });
                byte state = System.Convert.ToByte(array[0]);
                byte button = System.Convert.ToByte(array[1]);
                // Fills the slot at writeAddr. Type 1 marks a mouse entry, the delay is read from
                // the hook's timer at the time of the click, and the button goes into the row
                // field.
                this.hook.clickMouseFIFO.data[(int)this.hook.clickMouseFIFO.writeAddr].type = 1;
                this.hook.clickMouseFIFO.data[(int)this.hook.clickMouseFIFO.writeAddr].delay = this.hook.progTim.GetDelay();
                this.hook.clickMouseFIFO.data[(int)this.hook.clickMouseFIFO.writeAddr].state = state;
                this.hook.clickMouseFIFO.data[(int)this.hook.clickMouseFIFO.writeAddr].row = button;
                // The write index wraps at MAX_PROG_STEP; with 500, a write at index 499 moves
                // writeAddr to 0.
                this.hook.clickMouseFIFO.writeAddr += 1;
                this.hook.clickMouseFIFO.writeAddr %= this.hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// Expects a Grid whose children are all ProgKeyboardButton. Each child is stored at its
        /// AppCol, so AppCol must be 0, 1 or 2 to fit the three-slot array, and ProcessMouseClick
        /// later finds these buttons by button &gt;&gt; 1.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (this.mouseButtons == null)
            {
                this.mouseButtons = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton progKeyboardButton in (parameter as Grid).Children)
            {
                this.mouseButtons[(int)progKeyboardButton.AppCol] = progKeyboardButton;
            }
            this.IsTipShow = false;
            // Goes through PageCmd so OPEN runs, which loads the key's stored program and starts
            // the worker thread if needed.
            base.PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Recording is stopped first, so the hook is cleared and the device gets the end
            // command before the list and roll state are reset.
            this.IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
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
                // Goes through the setter so the change is announced; RollDelay is left as it is.
                this.IsRoll = 0;
            }
        }

        /// <summary>
        /// The parameter is a command name parsed case-insensitively; for example, "save" selects
        /// SAVE. A name that is not in the enum makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ProgModePageCmd)(Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true)))
            {
                case ProgModePageCmd.OPEN:
                    // Any running recording is stopped first. isClosing is then cleared as well,
                    // because the IsRecording setter only clears it when a recording was actually
                    // running.
                    this.IsRecording = false;
                    this.isClosing = false;
                    // Takes the key's stored program through Clone() for the current physical row
                    // and column. recordProg is dropped, so SAVE uses this program until a new
                    // recording is accepted.
                    this.savedProg = NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    this.recordProg = null;
                    // Roll settings and key flags are loaded only from a program that has steps;
                    // otherwise the previous IsRoll and RollDelay stay. Setting IsRoll may briefly
                    // fill in 30, which the next line overwrites with the stored delay.
                    if (this.savedProg.step > 0)
                    {
                        this.ShowProg(this.savedProg);
                        this.IsRoll = this.savedProg.isRoll;
                        this.RollDelay = this.savedProg.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(this.savedProg);
                    }
                    // The worker thread is created once and reused on later opens; only the event
                    // decides whether it runs.
                    if (this.hookThread == null)
                    {
                        this.StartHookThread();
                    }
                    this.IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    this.SaveProg();
                    break;
                // Marks the close so the next stop of a recording skips listing steps. It does not
                // stop a recording by itself.
                case ProgModePageCmd.CLOSE:
                    this.IsEnabled = false;
                    this.isClosing = true;
                    break;
                // The first step gets a fixed "500" and every later step gets the menu's
                // TotalDelay text. For example, 3 steps with TotalDelay "20" become 500, 20, 20.
                // Only the listed ProgStep items are written here, and the menu closes whether or
                // not there were steps.
                case ProgModePageCmd.APPLY_DELAY:
                    if (this.ProgList.Count > 0)
                    {
                        this.ProgList[0].Interval = "500";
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
        /// Runs on the worker thread. The low byte of vkCode indexes KeyList.VK_TO_INDEX to get a
        /// physical row and column, and a key mapped to 255 in either is ignored. All state changes
        /// happen inside a synchronous Dispatcher.Invoke, so the worker waits on the UI thread for
        /// each event.
        /// </summary>
        private void ProcessKeyHook(uint delay, int message, int vkCode, bool isMouse)
        {
            byte row = KeyList.VK_TO_INDEX[vkCode & 255, 0];
            byte col = KeyList.VK_TO_INDEX[vkCode & 255, 1];
            if (row != 255 && col != 255)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
                {
                    // Plain and system key-down messages are handled the same way.
                    if (message == Hook.WM_KEYDOWN || message == Hook.WM_SYSKEYDOWN)
                    {
                        // A step is recorded only on the first down of a key that is not already
                        // held by keyboard or mouse. This means auto-repeat does not fill the
                        // macro with repeated presses.
                        // EnterDetected may move row and col, so it is called before the held
                        // check and before the indices are stored.
                        KeyList.EnterDetected(vkCode, ref row, ref col);
                        if (!FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsMouseDown)
                        {
                            // downCnt counts every accepted down even when the buffer is full, so
                            // the down/up balance checked at stop still holds when steps are
                            // dropped.
                            recordProg.downCnt += 1;
                            if (recordProg.step < 500)
                            {
                                // The interval stores the raw delay from the hook, which
                                // ConvertIntervals later turns into gaps. Type 0 marks a key step
                                // and status 1 a press.
                                recordProg.interval[(int)recordProg.step] = delay;
                                recordProg.type[(int)recordProg.step] = 0;
                                recordProg.keyRow[(int)recordProg.step] = row;
                                recordProg.keyCol[(int)recordProg.step] = col;
                                recordProg.status[(int)recordProg.step] = 1;
                                recordProg.step += 1;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }

                        }
                        // The held flag is set whether or not a step was stored, so later downs of
                        // the same held key are skipped.
                        if (isMouse)
                        {
                            FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsMouseDown = true;
                            return;
                        }
                        FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsKeyDown = true;
                        return;
                    }
                    else
                    {
                        // On key-up, the releasing source's own flag is cleared first, and an up
                        // step is stored only once the other source no longer holds the key. For
                        // example, key down, then mouse down, then key up stores nothing until the
                        // mouse up comes.
                        if (message == Hook.WM_KEYUP || message == Hook.WM_SYSKEYUP)
                        {
                            KeyList.EnterDetected(vkCode, ref row, ref col);
                            if (isMouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsMouseDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsKeyDown)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsKeyDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsMouseDown)
                                {
                                    return;
                                }
                            }
                            // Status 0 marks a release. upCnt is counted before the capacity
                            // check, the same way as downCnt.
                            recordProg.upCnt += 1;
                            if (recordProg.step < 500)
                            {
                                recordProg.interval[(int)recordProg.step] = delay;
                                recordProg.type[(int)recordProg.step] = 0;
                                recordProg.keyRow[(int)recordProg.step] = row;
                                recordProg.keyCol[(int)recordProg.step] = col;
                                recordProg.status[(int)recordProg.step] = 0;
                                recordProg.step += 1;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        return;
                    }
                });
            }
        }

        /// <summary>
        /// Handles the keyboard click queue. Row and column arrive directly, so no virtual-key
        /// lookup is done. State 1 is a press and counts as a mouse hold; any other state is a
        /// release. It follows the same one-step-per-hold rule as ProcessKeyHook, and the whole
        /// body runs on the UI thread.
        /// </summary>
        private void ProcessKeyClick(uint delay, byte state, byte row, byte col)
        {
            System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
            {
                if (state == 1)
                {
                    if (!FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsMouseDown)
                    {
                        recordProg.downCnt += 1;
                        if (recordProg.step < 500)
                        {
                            recordProg.interval[(int)recordProg.step] = delay;
                            recordProg.keyRow[(int)recordProg.step] = row;
                            recordProg.keyCol[(int)recordProg.step] = col;
                            recordProg.status[(int)recordProg.step] = 1;
                            recordProg.step += 1;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // Marked held even when the press was skipped because the keyboard already
                    // held the key.
                    FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsMouseDown = true;
                    return;
                }
                // Any state other than 1 releases the mouse hold. The up step is stored only if
                // the keyboard is not also holding the key.
                FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsMouseDown = false;
                if (!FullKeyProgViewModel.Instance.pkb[(int)row, (int)col].IsKeyDown)
                {
                    recordProg.upCnt += 1;
                    if (recordProg.step < 500)
                    {
                        recordProg.interval[(int)recordProg.step] = delay;
                        recordProg.keyRow[(int)recordProg.step] = row;
                        recordProg.keyCol[(int)recordProg.step] = col;
                        recordProg.status[(int)recordProg.step] = 0;
                        recordProg.step += 1;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Unlike the key paths, every mouse event is stored with no held-state filter, and the
        /// step is written on the worker thread before the dispatcher call; only the button
        /// highlight goes through the UI thread. Mouse steps leave downCnt and upCnt unchanged.
        /// </summary>
        private void ProcessMouseClick(uint delay, int state, int button)
        {
            if (this.recordProg.step < 500)
            {
                this.recordProg.interval[(int)this.recordProg.step] = delay;
                this.recordProg.type[(int)this.recordProg.step] = 1;
                this.recordProg.mouseButton[(int)this.recordProg.step] = (byte)button;
                this.recordProg.status[(int)this.recordProg.step] = (byte)state;
                this.recordProg.step += 1;
            }
            else
            {
                this.ProgFullTipShow = true;
            }
            System.Windows.Application.Current.Dispatcher.Invoke((Action)delegate
            {
                if ((byte)state == 1)
                {
                    // The button code picks a slot by shifting right once: 0 and 1 go to slot 0, 2
                    // and 3 to slot 1, 4 and 5 to slot 2.
                    this.mouseButtons[(int)((byte)button) >> 1].IsMouseDown = true;
                    return;
                }
                this.mouseButtons[(int)((byte)button) >> 1].IsMouseDown = false;
            });
        }

        /// <summary>
        /// Rebuilds the list with one ProgStep per step, each built from the program and its index.
        /// A program with no steps throws instead of clearing the list, so every caller here checks
        /// step &gt; 0 first.
        /// </summary>
        private void ShowProg(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (this.ProgList.Count > 0)
                {
                    this.ProgList.Clear();
                }
                for (uint steki = 0; steki < prog.step; steki += 1u)
                {
                    this.ProgList.Add(new ProgStep(prog, (int)steki));
                }
                return;
            }
            throw new Exception("このプログラムには最低一つの動作が含まれている必要があります。");
        }

        /// <summary>
        /// Recorded intervals are absolute times. This turns them into gaps by walking backwards,
        /// so each subtraction still reads the unconverted value before it. Example: absolute
        /// 0,100,250,400 becomes 0,100,150,150. Index 0 is not changed by the loop.
        /// </summary>
        private void ConvertIntervals()
        {
            // Called only after step > 0 has been checked, so the start index is at least 0.
            for (int steki = (int)(this.recordProg.step - 1u); steki > 0; steki--)
            {
                this.recordProg.interval[steki] -= this.recordProg.interval[steki - 1];
            }
        }

        /// <summary>
        /// Does nothing without a selected connection. It picks the accepted recording, or else the
        /// program copied at OPEN, copies the roll settings into it and puts it in the table as
        /// mode 1. It then either restores the table or queues the reports to the device.
        /// </summary>
        private void SaveProg()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel mainWindow = MainWindowViewModel.Instance;
                // The UI enabled level is lowered for the send. Here it is raised again only on
                // the failure paths (nothingSent set). On success it stays lowered here.
                int level = mainWindow.EnabledLevel - 1;
                mainWindow.EnabledLevel = level;
                ProgKey progKey = null;
                // Same acceptance test as when recording stops, so a recording with an unmatched
                // down is never saved.
                if (this.recordProg != null && this.recordProg.step > 0 && this.recordProg.downCnt <= this.recordProg.upCnt)
                {
                    this.recordProg.isRoll = this.IsRoll;
                    // For a new recording, the floor of 1 and the delay copy apply whatever IsRoll
                    // is. A RollDelay of 0 is stored as 1, and the raised value also shows on
                    // screen.
                    if (this.RollDelay < 1)
                    {
                        this.RollDelay = 1;
                    }
                    this.recordProg.rollDelay = this.RollDelay;
                    progKey = this.recordProg;
                }
                else if (this.savedProg != null && this.savedProg.step > 0)
                {
                    this.savedProg.isRoll = this.IsRoll;
                    // Unlike the recording branch, the saved program keeps its own rollDelay
                    // unless roll is on.
                    if (this.IsRoll == 1)
                    {
                        if (this.RollDelay < 1)
                        {
                            this.RollDelay = 1;
                        }
                        this.savedProg.rollDelay = this.RollDelay;
                    }
                    progKey = this.savedProg;
                }
                bool nothingSent = false;
                if (progKey != null && progKey.step > 0)
                {
                    // The key's previous mode and program are kept so they can be put back if the
                    // total turns out too large.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].prog;
                    NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].prog = progKey;
                    // The total is over all keys, not just this one. Going over 500 puts this
                    // key's previous mode and macro back and sends nothing.
                    ushort totalSteps = FullKeyProgViewModel.Instance.UpdateAllStep();
                    if (totalSteps > 500)
                    {
                        nothingSent = true;
                        NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        // Recounted after the restore so the totals match the table again before
                        // the message shows.
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show("プログラムのステップは500ステップを超えてはいはいけません。", "プログラムモード");
                    }
                    else
                    {
                        // Within the limit, this key's modifier and media settings are reset
                        // before the new macro's reports are queued.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        // The header report goes into the current send slot. Bytes 0 and 1 are 8
                        // and 3, bytes 3 and 4 hold the physical row and column, byte 5 holds the
                        // locked flag, bytes 6-7 hold the step count, byte 8 the roll flag, bytes
                        // 10-11 the roll delay, and bytes 18-19 the total steps over all keys.
                        // Multi-byte values are little-endian; for example, 300 total steps give
                        // 0x2C then 0x01.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)totalSteps;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(totalSteps >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        // The key's locked value goes in the high nibble and the low bit is always
                        // set; for example, locked 1 gives (1 << 4) | 1 = 0x11.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[(int)FullKeyProgViewModel.Instance.curPhyRow, (int)FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 1);
                        if (progKey.step > 0)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)progKey.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(progKey.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = progKey.isRoll;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)progKey.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(progKey.rollDelay >> 8);
                        }
                        // The slot index wraps at 512, so 511 becomes 0. The header uses one slot
                        // before the data reports.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        uint chunkCount;
                        uint lastChunkSteps;
                        // With a divisor of 1, the remainder is always 0. So chunkCount equals step and
                        // lastChunkSteps is 1, which means one step per report. For example, 3 steps give 3
                        // data reports, numbered 0 to 2.
                        if (progKey.step % 1u == 0u)
                        {
                            chunkCount = progKey.step / 1u;
                            lastChunkSteps = 1u;
                        }
                        else
                        {
                            chunkCount = progKey.step / 1u + 1u;
                            lastChunkSteps = progKey.step % 1u;
                        }
                        // Each data report has 8 and 4 in bytes 0 and 1, the report count in bytes
                        // 3-4, this report's number in bytes 5-6, the number of steps it carries
                        // in byte 7, the key's column and row in bytes 8 and 9, and the program's
                        // total steps in bytes 10-11.
                        for (uint chunk = 0u; chunk < chunkCount; chunk += 1u)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)chunkCount;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(chunkCount >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)chunk;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(chunk >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)lastChunkSteps;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)progKey.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(progKey.step >> 8);
                            uint chunkSteps;
                            if (chunk != chunkCount - 1u)
                            {
                                chunkSteps = 1u;
                            }
                            else
                            {
                                chunkSteps = lastChunkSteps;
                            }
                            // Each step takes an 8-byte block starting at offset 12: the interval
                            // low and high bytes at 12-13, the type at 16, the key column and row
                            // at 17-18 for type 0 or the mouse button at 17 for type 1, and the
                            // status at 19. With one step per report, stepIndex equals chunk, so
                            // report n carries step n.
                            for (uint stepInChunk = 0u; stepInChunk < chunkSteps; stepInChunk += 1u)
                            {
                                uint stepIndex = chunk + stepInChunk;
                                uint stepOffset = stepInChunk * 8u;
                                // Only the low 16 bits of the interval are sent; for example, 1000
                                // goes out as 0xE8 then 0x03.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + (int)stepOffset] = (byte)progKey.interval[(int)stepIndex];
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + (int)stepOffset] = (byte)(progKey.interval[(int)stepIndex] >> 8);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + (int)stepOffset] = progKey.type[(int)stepIndex];
                                if (progKey.type[(int)stepIndex] == 0)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + (int)stepOffset] = progKey.keyCol[(int)stepIndex];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + (int)stepOffset] = progKey.keyRow[(int)stepIndex];
                                }
                                else if (progKey.type[(int)stepIndex] == 1)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + (int)stepOffset] = progKey.mouseButton[(int)stepIndex];
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + (int)stepOffset] = progKey.status[(int)stepIndex];
                            }
                            // Every data report takes its own slot, wrapping at 512 like the
                            // header.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        }
                        // ReloadKey for the current key is called only after all reports are
                        // queued.
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    nothingSent = true;
                }
                // On a failure path, the level lowered at the start is raised again, but only
                // while it is still below 0.
                if (nothingSent && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel mainWindowAgain = MainWindowViewModel.Instance;
                    level = mainWindowAgain.EnabledLevel + 1;
                    mainWindowAgain.EnabledLevel = level;
                }
            }
        }

        /// <summary>
        /// Creates the event unsignalled, so the new thread blocks in WaitOne until a recording
        /// starts. The thread runs at the highest priority.
        /// </summary>
        private void StartHookThread()
        {
            this.hookEvent = new ManualResetEvent(false);
            this.hookThread = new Thread(new ThreadStart(this.HookThreadProc));
            this.hookThread.Priority = ThreadPriority.Highest;
            this.hookThread.Start();
        }

        /// <summary>
        /// Runs in an endless loop. Each pass waits on the event, which stays signalled during
        /// recording, then takes at most one entry from each of the three queues in a fixed order:
        /// hook, keyboard click, mouse click. It sleeps 1 ms only when all three are empty. The
        /// hook is read into a local once per pass, so clearing the field halfway through a pass
        /// does not affect that pass.
        /// </summary>
        private void HookThreadProc()
        {
            while (true)
            {
                this.hookEvent.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A queue has entries when readAddr differs from writeAddr. Reads wrap at
                    // MAX_PROG_STEP the same way writes do.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only type 0 entries are processed, but every entry is consumed. The
                        // wParam field is passed as the message and the hwnd field as the
                        // virtual-key code.
                        if (hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].type == 0)
                        {
                            this.ProcessKeyHook(hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].hwnd, false);
                        }
                        hook.hookFIFO.readAddr += 1u;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        this.ProcessKeyClick(hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr += 1u;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The row field of a mouse entry carries the button, as
                        // ProgMouseCmd_Execute writes it.
                        this.ProcessMouseClick(hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.readAddr].delay, (int)hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.readAddr].state, (int)hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr += 1u;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }

        private static ProgModeViewModel instance;

        private ObservableCollection<ProgStep> progList;

        private bool isMouseHookStop;

        private byte isRoll;

        /// <summary>
        /// Starts at 30, the same value IsRoll fills in when roll is turned on with a zero delay.
        /// </summary>
        private ushort rollDelay = 30;

        private bool isRightOpen;

        private string totalDelay = "0";

        private bool isTipShow;

        private bool progFullTipShow;

        /// <summary>
        /// Set by CLOSE and read once when recording stops; cleared there or by OPEN.
        /// </summary>
        private bool isClosing;

        private bool isRecording;

        private RelayCommand rightMenuOpen;

        private RelayCommand progMouseCmd;

        /// <summary>
        /// The three on-screen mouse buttons, indexed by AppCol and filled on load.
        /// ProcessMouseClick updates them from the UI thread.
        /// </summary>
        private ProgKeyboardButton[] mouseButtons;

        /// <summary>
        /// Public and shared with the worker thread. It is set when recording starts and cleared
        /// when it stops, and ProgMouseCmd_Execute checks it to decide whether to queue a click.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Copy of the key's program taken at OPEN; used as the fallback for display and saving.
        /// </summary>
        private ProgKey savedProg;

        /// <summary>
        /// The current 500-step recording buffer, null after OPEN until a recording starts. The
        /// worker thread writes it both directly and through the dispatcher.
        /// </summary>
        private ProgKey recordProg;

        private Thread hookThread;

        /// <summary>
        /// Signalled while recording so the worker runs, and reset to park it.
        /// </summary>
        private ManualResetEvent hookEvent;
    }
}

/*
 * Records a macro of key and mouse steps for the key selected at FullKeyProgViewModel.curPhyRow
 * and curPhyCol, shows it as a list, and writes it to the connected HID device. Setting
 * IsRecording to true clears the list, creates a 600-step ProgKey and a keyboard Hook, and
 * releases a worker thread. The worker polls three ring buffers on that Hook and turns each entry
 * into a down or up step on the UI thread. Setting IsRecording to false turns timer readings into
 * intervals and rebuilds the list from the new macro if its presses and releases balance, or else
 * from the backup macro loaded by PageCmd OPEN. PageCmd SAVE checks the total step count over all
 * keys and queues packets in the device send buffer, while the hook, newProg, mre and the pkb down
 * flags are shared between the UI thread and the worker.
 */
using RenraDex.UserControl;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.ObjectModel;

namespace RenraDex.Keyboard.M64F
{
    /// <summary>
    /// One view model drives the macro page, and the worker thread, hook and macros are held as
    /// instance fields, so the single shared Instance is expected to be the only copy in use.
    /// </summary>
    public class ProgModeViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Instance is created on first read without any locking, and the public setter replaces it
        /// for every later reader.
        /// </summary>
        private static ProgModeViewModel instance = null;
        public static ProgModeViewModel Instance 
        {
            get
            {
                if (instance == null)
                    instance = new ProgModeViewModel();
                return instance;
            }
            set { instance = value; }
        }

        private ObservableCollection<ProgStep> progList = null;
        /// <summary>
        /// Holds one ProgStep per recorded step, rebuilt by generateProgListFromProg. Add and Clear
        /// are reported by the collection itself, and the setter raises a change only when the
        /// whole collection is replaced.
        /// </summary>
        public ObservableCollection<ProgStep> ProgList
        {
            get { return progList; }
            set { progList = value; OnPropertyChanged("ProgList"); }
        }

        private bool isMouseHookStop = false;
        /// <summary>
        /// Setting this flag raises no change notification, so bound views do not see new values.
        /// </summary>
        public bool IsMouseHookStop
        {
            get { return isMouseHookStop; }
            set { isMouseHookStop = value; }
        }

        private byte isRoll = 0;
        /// <summary>
        /// Used as a 0 or 1 flag. Turning roll on while RollDelay is 0 puts RollDelay back to 30,
        /// so a delay of 0 with roll on can't come from this setter. For example, IsRoll 0 to 1
        /// with RollDelay 0 gives RollDelay 30.
        /// </summary>
        public byte IsRoll
        {
            get { return isRoll; }
            set
            {
                isRoll = value;
                if ((isRoll == 1) && (RollDelay == 0)) RollDelay = 30;
                OnPropertyChanged("IsRoll");
            }
        }

        private byte isComboMode = 1;
        /// <summary>
        /// Starts at 1, and UnloadedCmd_Execute puts it back to 1 when the page is left.
        /// </summary>
        public byte IsComboMode
        {
            get { return isComboMode; }
            set
            {
                isComboMode = value;
                OnPropertyChanged("IsComboMode");
            }
        }

        private ushort rollDelay = 30;
        /// <summary>
        /// The setter accepts any ushort. The range 1 to 6000 is applied only in saveProg, which
        /// writes the clamped value back through this property.
        /// </summary>
        public ushort RollDelay
        {
            get { return rollDelay; }
            set
            {
                rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        private bool isRightOpen = false;
        /// <summary>
        /// Opened only by RightMenuOpen_Execute when not recording and the list has steps. It is
        /// closed again by APPLY_DELAY, CANCEL_DELAY and unloading.
        /// </summary>
        public bool IsRightOpen
        {
            get { return isRightOpen; }
            set
            {
                isRightOpen = value; OnPropertyChanged("IsRightOpen");
            }
        }

        private string totalDelay = "0";
        /// <summary>
        /// Holds free text that APPLY_DELAY copies unchanged into the Interval of every step after
        /// the first. It is reset to "0" each time the menu opens.
        /// </summary>
        public string TotalDelay
        {
            get { return totalDelay; }
            set
            {
                totalDelay = value; OnPropertyChanged("TotalDelay");
            }
        }

        private bool isTipShow = false;
        public bool IsTipShow
        {
            get { return isTipShow; }
            set { isTipShow = value; OnPropertyChanged("IsTipShow"); }
        }
        private bool progFullTipShow = false;
        /// <summary>
        /// Set to true whenever a step would fall past index 599 and is dropped. Stopping a
        /// recording clears it.
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set { progFullTipShow = value; OnPropertyChanged("ProgFullTipShow"); }
        }

        /// <summary>
        /// Set by PageCmd CLOSE. When a recording then stops, the list is not rebuilt and the flag
        /// is cleared, so each CLOSE affects only one stop, and OPEN also clears it.
        /// </summary>
        private bool isExitProg = false;

        private bool isRecording = false;
        /// <summary>
        /// Work is done only when the value actually changes, so the false writes from OPEN and
        /// unloading do nothing when recording is already off.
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
                        // The old list is cleared as soon as recording starts, so during recording
                        // the list shows nothing until the stop rebuilds it.
                        if (ProgList.Count > 0)
                            ProgList.Clear();
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        // A capacity of 600 matches the step < 600 checks in the recording
                        // methods, which drop extra steps instead of writing past the arrays.
                        newProg = new ProgKey(600);
                        // The device is told about the hook only when a connection exists and has
                        // a device object, and the same guard covers HOOK_ED_CMD on stop.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        // The hook is assigned before mre.Set releases the worker, so the worker's
                        // first pass after waking finds a hook to read.
                        hook = new Hook(HookMode.KB);
                        mre.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // mre is reset first so the worker blocks at its next WaitOne. A pass
                            // already running keeps its own local copy of the hook, so nulling the
                            // field does not affect it.
                            mre.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

                        if (!isExitProg)
                        {
                            // newProg is used only if it has steps and every counted press has a
                            // matching release. For example, 3 downs and 2 ups fails this test,
                            // and the backup macro is shown instead.
                            if (newProg.step > 0 && newProg.downCnt <= newProg.upCnt)
                            {
                                // Intervals must be turned into gaps before the list is built,
                                // because the ProgStep entries are made from the stored interval
                                // values.
                                calculationDelay();
                                generateProgListFromProg(newProg);
                                // The on-screen key flags are set from whichever macro the list
                                // now shows.
                                FullKeyProgViewModel.Instance.ProgFlagInit(newProg);
                            }
                            else if (backupProg.step > 0)
                            {
                                generateProgListFromProg(backupProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(backupProg);
                            }
                        }
                        else
                        {
                            isExitProg = false;
                        }

                        // Down flags left over from the recording are cleared whichever macro was
                        // chosen, so the next recording starts with no key marked as held.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        private Helpers.RelayCommand rightMenuOpen;
        public Helpers.RelayCommand RightMenuOpen { get { return rightMenuOpen; } set { rightMenuOpen = value; } }
        /// <summary>
        /// Opens the delay menu only outside recording and only when there are steps to change, and
        /// starts the entered delay at "0".
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }

        private Helpers.RelayCommand progMouseCmd;
        public Helpers.RelayCommand ProgMouseCmd { get { return progMouseCmd; } set { progMouseCmd = value; } }
        /// <summary>
        /// Queues an on-screen mouse click for the worker, and it does nothing unless a hook
        /// exists, which means a recording is running.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                // The parameter text is split on commas. For "1,2", mouse_button is 1 and row is
                // 2, and Convert.ToByte throws on text that is not a number from 0 to 255.
                String[] para_value = parameter.ToString().Split(',');
                byte mouse_button = Convert.ToByte(para_value[0]);
                byte row = Convert.ToByte(para_value[1]);


                // The first field is stored as state and the second as row. The worker later
                // records state as the step status and row as the mouse button value.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                // The delay is a reading of the hook's timer. calculationDelay later turns these
                // readings into gaps between steps.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = mouse_button;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                // The write index wraps at MAX_PROG_STEP, and the worker reads up to this index
                // with its own read index.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        public ProgModeViewModel() : base()
        {
            // The list exists before any command can run, because the commands and the IsRecording
            // setter read ProgList without a null check.
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new Helpers.RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new Helpers.RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        /// <summary>
        /// Three slots indexed by each button's AppCol value. progKeyboardSwithMouse reaches the
        /// same slots with the mouse value shifted right by one, so values 0 to 5 map to slots 0 to
        /// 2.
        /// </summary>
        ProgKeyboardButton[] progKeyboardButtons = null;
        /// <summary>
        /// Non-null only while recording. The worker reads this field, so it is public and replaced
        /// as a whole instead of changed in place.
        /// </summary>
        public Hook hook = null;
        /// <summary>
        /// Macro taken from the stored key at OPEN through Clone. It is shown again when a
        /// recording yields nothing usable, and saved when there is no new macro.
        /// </summary>
        ProgKey backupProg = null;
        ProgKey newProg = null;
        /// <summary>
        /// Created once by threadMouseEventInit and never replaced, and mre is the event it waits
        /// on before each pass.
        /// </summary>
        Thread th;
        ManualResetEvent mre;

        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton, because the
        /// foreach casts each child and throws on any other type. Each AppCol value must be 0, 1 or
        /// 2.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (progKeyboardButtons == null)
                progKeyboardButtons = new ProgKeyboardButton[3];
            foreach (ProgKeyboardButton pkb in (parameter as Grid).Children)
            {
                progKeyboardButtons[(int)(pkb.AppCol)] = pkb;
            }
            IsTipShow = false;
            // Loading the view runs the same setup as the OPEN command.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Recording is stopped first so the hook is removed and the device is told before the
            // list and settings are reset.
            IsRecording = false;

            if (FullKeyProgViewModel.Instance.curKey != null) FullKeyProgViewModel.Instance.curKey.IsSelected = false;

            if (IsRightOpen)
                IsRightOpen = false;

            if (ProgList.Count > 0)
                ProgList.Clear();
            // Roll and combo are put back to their starting values of 0 and 1, so the next key
            // that has no macro opens with the defaults.
            if (IsRoll == 1)
                IsRoll = 0;
            if (IsComboMode == 0)
                IsComboMode = 1;
        }


        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" and "OPEN" both match. Text that names no
            // ProgModePageCmd value throws, and a non-string parameter fails the cast.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    IsRecording = false;
                    isExitProg = false;
                    // The selected physical key's stored macro is read here, so curPhyRow and
                    // curPhyCol must be set before OPEN runs.
                    backupProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    newProg = null;
                    // Roll, delay and combo settings are loaded only from a macro that has steps.
                    // An empty macro leaves the page's current settings as they are.
                    if (backupProg.step > 0)
                    {
                        generateProgListFromProg(backupProg);
                        IsRoll = backupProg.isRoll;
                        RollDelay = backupProg.rollDelay;
                        IsComboMode = backupProg.isComboMode;
                        FullKeyProgViewModel.Instance.ProgFlagInit(backupProg);
                    }
                    // The worker is started only once per instance. Later OPEN calls reuse it,
                    // since it loops forever waiting on mre.
                    if (th == null)
                        threadMouseEventInit();
                    // IsEnabled is set on OPEN and cleared on CLOSE.
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    // saveProg does nothing unless a device is connected.
                    saveProg();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    // Marks the next stop of recording as an exit, so that stop does not rebuild
                    // the list.
                    isExitProg = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step always gets the zero text and the others get TotalDelay.
                        // For 4 steps, step 0 gets "0m0s0ms" and steps 1 to 3 get the entered
                        // text.
                        ProgList[0].Interval = "0m0s0ms";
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
            }
        }

        /// <summary>
        /// Turns one physical key message into a step. The body runs through Dispatcher.Invoke,
        /// which blocks the worker until it ends, so newProg and the pkb flags are changed only on
        /// the UI thread.
        /// </summary>
        private void progKeyboadSwithKey(uint delay, int state, int key, bool isMouse)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only the low byte of key is used as the index. For example, 0x141 looks up row
                // 0x41, and an index past the table is ignored.
                if ((key & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
                {
                    byte row, col;
                    row = KeyList.VK_TO_INDEX[key & 0xff, 0];
                    col = KeyList.VK_TO_INDEX[key & 0xff, 1];
                    // A table entry holding 0xff in either column has no matching key on the
                    // board, so the message is dropped.
                    if ((row != 0xff) && (col != 0xff))
                    {
                        if ((state == Hook.WM_KEYDOWN) || (state == Hook.WM_SYSKEYDOWN))
                        {
                            // Only the first press of a key adds a step, so auto-repeat presses
                            // while the key is held add nothing. A physical key and the on-screen
                            // key share this check, so a key held by either source records one
                            // press.
                            // EnterDetected may change row and column through ref before they
                            // are checked and stored.
                            KeyList.EnterDetected(key, ref row, ref col);
                            if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                // downCnt is counted even when the buffer is full, so the balance
                                // test done at stop still sees every press.
                                newProg.downCnt++;
                                if (newProg.step < 600)
                                {
                                    newProg.interval[newProg.step] = delay;
                                    newProg.type[newProg.step] = 0;
                                    newProg.keyRow[newProg.step] = row;
                                    newProg.keyCol[newProg.step] = col;
                                    newProg.status[newProg.step] = 1;
                                    newProg.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // The flag for this source is set whether or not a step was added, so
                            // a held key keeps blocking repeats until it is released.
                            if (isMouse)
                                FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            else
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }
                        else if (state == Hook.WM_KEYUP || (state == Hook.WM_SYSKEYUP))
                        {
                            // A release is recorded only after both sources have let go. For
                            // example, if a key is held on the keyboard and clicked on screen,
                            // letting go of the mouse first records nothing, and the later
                            // keyboard release records the up step.
                            KeyList.EnterDetected(key, ref row, ref col);
                            if (isMouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                                    return;
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                    return;
                            }
                            // upCnt counts releases even when the step is dropped, so the balance
                            // test stays in step with downCnt.
                            newProg.upCnt++;
                            if (newProg.step < 600)
                            {
                                newProg.interval[newProg.step] = delay;
                                newProg.type[newProg.step] = 0;
                                newProg.keyRow[newProg.step] = row;
                                newProg.keyCol[newProg.step] = col;
                                newProg.status[newProg.step] = 0;
                                newProg.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Records on-screen key clicks read from clickKeyboardFIFO, which already hold row and
        /// column. State 1 is a press and any other value is a release, and only the mouse-source
        /// flag is changed here.
        /// </summary>
        private void progKeyboardSWithKey(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    // The same repeat check as for physical keys is used, so a key already held on
                    // the keyboard adds no second down step.
                    if (!FullKeyProgViewModel.Instance.pkb[row , col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        newProg.downCnt++;
                        if (newProg.step < 600)
                        {
                            newProg.interval[newProg.step] = delay;
                            newProg.keyRow[newProg.step] = row;
                            newProg.keyCol[newProg.step] = col;
                            newProg.status[newProg.step] = 1;
                            newProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    // If the physical key is still held, the release is left for the keyboard path
                    // to record.
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                        return;
                    newProg.upCnt++;
                    if (newProg.step < 600)
                    {
                        newProg.interval[newProg.step] = delay;
                        newProg.keyRow[newProg.step] = row;
                        newProg.keyCol[newProg.step] = col;
                        newProg.status[newProg.step] = 0;
                        newProg.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Records an on-screen mouse step. Unlike the key paths, it writes newProg on the worker
        /// thread before the dispatcher call and changes neither counter, so mouse steps do not
        /// affect the balance test at stop.
        /// </summary>
        private void progKeyboardSwithMouse(uint delay,int state, int tmp)
        {
            if (newProg.step < 600)
            {
                newProg.interval[newProg.step] = delay;
                newProg.type[newProg.step] = 1;
                newProg.mouseButton[newProg.step] = (byte)tmp;
                newProg.status[newProg.step] = (byte)state;
                newProg.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)state == 1)
                {
                    // Button state is the status value, where 1 means down. The mouse value
                    // shifted right by one picks the button, so 2 or 3 pick slot 1.
                    progKeyboardButtons[((byte)tmp) >> 1].IsMouseDown = true;
                }
                else
                {
                    progKeyboardButtons[((byte)tmp) >> 1].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// Rebuilds the list with one ProgStep for each index from 0 to step - 1. It throws on an
        /// empty macro, so every caller in this view model checks step &gt; 0 first.
        /// </summary>
        private void generateProgListFromProg(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                    ProgList.Clear();
                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
            {
                throw new Exception("Prog Step is 0");
            }
        }

        private void calculationDelay()
        {
            // Turns timer readings into gaps between consecutive steps by walking down to index 1,
            // so index 0 keeps its raw value. For example, readings [0,100,250,400]
            // become [0,100,150,150]. The walk runs backwards so each subtraction still sees the
            // raw previous value.
            for (int i = newProg.step -1; i > 0; i--)
            {
                newProg.interval[i] = newProg.interval[i] - newProg.interval[i - 1];
            }
        }

        /// <summary>
        /// Writes a macro into the device send buffer, a ring of 512 rows. First it writes one
        /// header row, then one row for each step. A connection must exist, because conn_index is
        /// used without a check, and saveProg checks this before calling.
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Header row layout: byte 0 is 8, byte 1 is 3, byte 2 is 1, bytes 4 and 5 hold the
            // total steps over all keys with the low byte first, byte 6 is the row and byte 7 is
            // the column.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            ushort allStep = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = ((byte)allStep);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = ((byte)(allStep >> 8));
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Byte 8 holds the key's locked value in the high nibble and 1 in bit 0, so locked 1
            // gives 0x11.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = ((byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked) << 4 | 1));
            // For an empty macro, bytes 9 to 14 are not written in this row. Otherwise they hold
            // the step count, roll flag, combo flag and roll delay, with the low byte first for
            // the two-byte fields.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = ((byte)(prog_key.step));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ((byte)(prog_key.step >> 8));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = ((byte)(prog_key.rollDelay));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = ((byte)(prog_key.rollDelay >> 8));
            }
            // The row is filled first and becomes part of the queue only when writeAddr moves past
            // it, once WaitSendBufRoom returns. The index wraps at 512.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int tx_count;
            int last_tx_count;
            // Any integer modulo 1 is 0, so the first branch always runs, giving tx_count equal to
            // the step count and last_tx_count of 1. For example, 5 steps go out in 5 rows of one
            // step each.
            if ((prog_key.step % 1) == 0)
            {
                tx_count = prog_key.step / 1;
                last_tx_count = 1;
            }
            else
            {
                tx_count = (prog_key.step / 1) + 1;
                last_tx_count = prog_key.step % 1;
            }
            for (int i = 0; i < tx_count; i++)
            {
                // Step row layout: byte 1 is 4, byte 2 is the command, bytes 3 and 4 hold the row
                // count, bytes 5 and 6 hold this row's index, byte 7 is the last row's step count,
                // byte 8 is the column, byte 9 is the row, and bytes 10 and 11 hold the step
                // count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = ((byte)prog_cmd);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = ((byte)tx_count);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = ((byte)(tx_count >> 8));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = ((byte)i);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = ((byte)(i >> 8));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = ((byte)last_tx_count);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ((byte)prog_key.step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ((byte)(prog_key.step >> 8));
                int cur_tx_count;
                // Every row but the last carries 1 step, and the last carries last_tx_count, which
                // is also 1.
                if (i != (tx_count - 1))
                {
                    cur_tx_count = 1;
                }
                else
                {
                    cur_tx_count = last_tx_count;
                }
                for (int k = 0; k < cur_tx_count; k++)
                {
                    // Each step takes an 8-byte slot starting at byte 12. Bytes 12 and 13 hold the
                    // low 16 bits of the uint interval, byte 16 the type, byte 17 the column or
                    // mouse button, byte 18 the row, and byte 19 the status, while bytes 14 and 15
                    // are not written.
                    int idx = i * 1 + k;
                    int offset = k * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = ((byte)prog_key.interval[idx]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = ((byte)(prog_key.interval[idx] >> 8));

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + offset] = prog_key.type[idx];
                    // Key steps send both column and row, and mouse steps send only the button in
                    // byte 17. Any other type value writes neither field.
                    if (prog_key.type[idx] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = prog_key.keyCol[idx];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = prog_key.keyRow[idx];
                    }
                    else if (prog_key.type[idx] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = prog_key.mouseButton[idx];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = prog_key.status[idx];
                }
                // Each step row goes into the queue the same way as the header, after
                // WaitSendBufRoom and with the index wrapping at 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Saves only while a device is connected. EnabledLevel is lowered at the start and raised
        /// again in this method only on the paths that send nothing.
        /// </summary>
        private void saveProg()
        {
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey saveProg = null;
                // A new recording is preferred if it has steps and balanced presses. Its roll
                // delay is clamped to 1 to 6000 every time, so 0 becomes 1 and 7000 becomes 6000.
                if (newProg != null && newProg.step > 0 && newProg.downCnt <= newProg.upCnt)
                {
                    newProg.isRoll = IsRoll;
                    newProg.isComboMode = IsComboMode;
                    if (RollDelay < 1) RollDelay = 1;
                    if (RollDelay > 6000) RollDelay = 6000;
                    newProg.rollDelay = RollDelay;
                    saveProg = newProg;
                }
                else if (backupProg != null && backupProg.step > 0)
                {
                    // For the backup macro, the delay is clamped and copied only when roll is on.
                    // Otherwise the backup keeps the delay it was loaded with.
                    backupProg.isRoll = IsRoll;
                    backupProg.isComboMode = IsComboMode;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1) RollDelay = 1;
                        if (RollDelay > 6000) RollDelay = 6000;
                        backupProg.rollDelay = RollDelay;
                    }
                    saveProg = backupProg;
                }
                bool isExecute = false;
                if (saveProg != null && saveProg.step > 0)
                {
                    // The key's current mode and macro are kept so they can be put back if the new
                    // total is too large.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    // The new macro is put in place before counting, because UpdateAllStep totals
                    // what is stored on every key, including this one.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = saveProg;
                    // When the steps over all keys add up to more than 600, the key gets its previous
                    // mode and macro back and a message is shown instead of sending anything.
                    if (FullKeyProgViewModel.Instance.UpdateAllStep() > 600)
                    {
                        isExecute = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        // Counting again after the restore makes the total match the stored macros
                        // before the message is shown.
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show("_____", "_____");
                    }
                    else
                    {
                        // The key's modifier and media settings are reset before the macro is
                        // sent. ReloadKey runs after the packets are queued.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        SendProgData(saveProg, (FullKeyProgViewModel.Instance.curPhyRow), (FullKeyProgViewModel.Instance.curPhyCol), PROG_CMD.PROG_SINGE_SET);
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow , FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    // No macro with steps was found, so nothing is sent and EnabledLevel is given
                    // back below.
                    isExecute = true;
                }
                // EnabledLevel is raised only while it is below 0, so it can't go above 0 from
                // here.
                if (isExecute && MainWindowViewModel.Instance.EnabledLevel < 0)
                    MainWindowViewModel.Instance.EnabledLevel++;
            }
        }

        /// <summary>
        /// The event starts unsignaled, so the new thread blocks at its first WaitOne until a
        /// recording starts. The thread runs at the highest priority.
        /// </summary>
        private void threadMouseEventInit()
        {
            mre = new ManualResetEvent(false);
            th = new Thread(mouseEventCallBack);
            th.Priority = ThreadPriority.Highest;
            th.Start();
        }

        /// <summary>
        /// Worker loop that never ends. Each pass waits for mre and copies the hook to a local, so
        /// a stop that nulls the field mid-pass does not affect that pass. It then handles at most
        /// one entry from each of the three queues, in the order hook keys, on-screen keys, then
        /// on-screen mouse.
        /// </summary>
        private void mouseEventCallBack()
        {
            while (true)
            {
                mre.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write indexes mean a queue is empty, and both indexes wrap at
                    // MAX_PROG_STEP.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's wParam is passed as the message state and its hwnd field
                            // as the key code, with false marking a physical key source.
                            progKeyboadSwithKey(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true) ;
                        }

                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Screen-key entries already carry row and column, which are passed on
                        // with the delay and state.
                        progKeyboardSWithKey(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The entry's row field is passed on as the mouse value, which picks both
                        // the stored button and the on-screen button slot.
                        progKeyboardSwithMouse(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The thread sleeps only when all three queues are empty, so a backlog is
                    // drained without pauses and an idle recording does not spin the CPU.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr)
                        if (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr)
                            if (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                                Thread.Sleep(1);
                }
            }
        }
    }
}

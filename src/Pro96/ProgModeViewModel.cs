/*
 * Records a macro for the currently selected key, shows its steps in a list and sends it to the
 * connected device. Opening the page clones the key's stored macro into inProg and, the first time
 * only, starts a worker thread that waits on manualResetEvent. Turning IsRecording on creates a
 * fresh outProg and a Hook and signals the event, so the thread drains the hook's three FIFOs and
 * appends press, release and mouse steps. Turning it off stops the hook, converts the delays and
 * shows whichever macro is usable. Save stores that macro in the key table and streams it out in
 * paged packets.
 */
using System;
using System.Threading;
using System.Collections.ObjectModel;
using System.Windows;
using RenraDex.UserControl;
using RenraDex.Helpers;

using System.Windows.Forms;

namespace RenraDex.Keyboard.Pro96
{
    public class ProgModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for Instance; the getter creates a new view model on first read if none
        /// was assigned, and the setter can replace it.
        /// </summary>
        static ProgModeViewModel _Instance;
        public static ProgModeViewModel Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new ProgModeViewModel();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Starts with an empty step list and binds both commands; the worker thread and its event
        /// are created later, by the OPEN page command.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        ObservableCollection<ProgStep> _ProgList;
        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return _ProgList;
            }
            set
            {
                _ProgList = value;
                OnPropertyChanged("ProgList");
            }
        }


        bool _IsMouseHookStop;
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

        byte _IsRoll;
        public byte IsRoll
        {
            get
            {
                return _IsRoll;
            }
            set
            {
                // Setting the value to 1 while RollDelay is 0 restores the default of 30, so
                // switching repeat on does not leave a zero delay; other values leave RollDelay as
                // it is.
                _IsRoll = value;
                if (_IsRoll==1)
                {
                    if (this.RollDelay == 0)
                        RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }

        /// <summary>
        /// Default repeat delay; Save raises a value below 1 to 1 before copying it into the macro
        /// (for the stored macro, only when IsRoll is 1).
        /// </summary>
        ushort _RollDelay = 30;
        public ushort RollDelay
        {
            get
            {
                return _RollDelay;
            }
            set
            {
                _RollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        bool _IsRightOpen;
        public bool IsRightOpen
        {
            get
            {
                return _IsRightOpen;
            }
            set
            {
                _IsRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Text typed in the delay menu; APPLY_DELAY copies it into the Interval of every step but
        /// the first, and opening the menu clears it.
        /// </summary>
        string _TotalDelay = "";
        public string TotalDelay
        {
            get
            {
                return _TotalDelay;
            }
            set
            {
                _TotalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        bool _IsTipShow;
        public bool IsTipShow
        {
            get
            {
                return _IsTipShow;
            }
            set
            {
                _IsTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }

        /// <summary>
        /// Raised when a press or release arrives while the macro already holds 800 steps; that
        /// step is dropped, and stopping a recording clears the flag.
        /// </summary>
        bool _ProgFullTipShow;
        public bool ProgFullTipShow
        {
            get
            {
                return _ProgFullTipShow;
            }
            set
            {
                _ProgFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }


        bool _IsRecording;
        public bool IsRecording
        {
            get
            {
                return _IsRecording;
            }
            set
            {
                // Only a real change acts, so setting the same value twice neither restarts the
                // hook nor rebuilds the list.
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording)
                    {
                        if (this.ProgList.Count > 0)
                        {
                            this.ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        // Each start builds a new outProg, so steps from an earlier recording are
                        // not carried over.
                        outProg = new ProgKey(0x0320);
                        // The start command goes to the device only when a connection is selected
                        // and it has a HID device; the end command on stop uses the same test.
                        if(NavigationViewModel.Instance.conn_index!=-1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev!=null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        // The hook is created before the event is set, so the worker thread finds
                        // it on its first pass. manualResetEvent exists only after InitThread, so
                        // OPEN must have run before a recording starts.
                        hook = new Hook(HookMode.KB);
                        manualResetEvent.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Resetting before the hook is dropped parks the worker thread at
                            // WaitOne; a pass already past WaitOne keeps its own copy of the old
                            // hook.
                            manualResetEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if(NavigationViewModel.Instance.conn_index!=-1 &&NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev!=null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        // When CLOSE has set pageClose, stopping skips rebuilding the list and
                        // only clears the flag, because the page is going away.
                        if (!pageClose)
                        {
                            // A recording is used only if it has steps and no press is left
                            // without its release (downCnt not above upCnt); otherwise the list
                            // falls back to the stored macro in inProg, if that has steps.
                            if (outProg.step > 0 && outProg.downCnt <= outProg.upCnt)
                            {
                                //操作顺序调整为第一次延时为0，第一次的间隔为第一次按键松开之后的时间
                                //这里用累加变量添加间隔记不住之前的操作，因此反向操作一次从后向前操作
                                RecordDelayReSet();
                                ProgUi(outProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(outProg);
                            }
                            else if (inProg.step > 0)
                            {
                                ProgUi(inProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(inProg);
                            }
                        }
                        else
                        {
                            pageClose = false;
                        }
                        // Runs whichever branch was taken, clearing the key-down display and the
                        // full-macro tip after every stop.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        this.ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        RelayCommand _RightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get
            {
                return _RightMenuOpen;
            }
            set
            {
                _RightMenuOpen = value;
            }
        }
        /// <summary>
        /// Opens the delay menu only when no recording is running and there are steps to change,
        /// and starts it with an empty delay text.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!this.IsRecording && this.ProgList.Count > 0)
            {
                TotalDelay = "";
                IsRightOpen = true;
            }
        }

        RelayCommand _ProgMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get
            {
                return _ProgMouseCmd;
            }
            set
            {
                _ProgMouseCmd = value;
            }
        }
        /// <summary>
        /// The parameter is a string of the form "state,row"; for example "1,4" gives state 1 and
        /// row 4. The pair is queued in the mouse FIFO as type 1 with the hook timer's current
        /// delay, and the worker thread turns it into a step. Outside a recording hook is null and
        /// the click is ignored.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                // A parameter without a comma makes arrCmd[1] throw IndexOutOfRangeException, and
                // a part that is not a number in byte range makes Convert.ToByte throw.
                string[] arrCmd = parameter.ToString().Split(',');
                byte state = Convert.ToByte(arrCmd[0]);
                byte row = Convert.ToByte(arrCmd[1]);
                hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// The parameter must be the Grid holding the ProgKeyboardButton controls. Each one is
        /// stored at the index given by its AppCol, which ClickMouseDown later uses to show a
        /// pressed button, and then the OPEN command loads the macro. A child of any other type
        /// makes the foreach cast throw InvalidCastException.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // The array is created once and refilled on every load, so a later load replaces the
            // stored buttons.
            if(progBtn==null)
            {
                progBtn = new ProgKeyboardButton[3];
            }
            foreach(ProgKeyboardButton btn in (parameter as System.Windows.Controls.Grid).Children)
            {
                progBtn[btn.AppCol] = btn;
            }
            this.IsTipShow = false;

            this.PageCmd.Execute("open");
        }

        /// <summary>
        /// If a recording is running, stopping it first releases the hook and sends the end
        /// command. The rest resets the page, so the next load starts with no selected key, closed
        /// menu, no steps and repeat off.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            this.IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (this.IsRightOpen)
                this.IsRightOpen = false;
            if (ProgList.Count > 0)
                ProgList.Clear();
            if (IsRoll==1)
                IsRoll = 0;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The name is parsed without regard to case, so "open" from LoadedCmd_Execute selects
            // OPEN; a name that is not a ProgModePageCmd member makes Enum.Parse throw.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (String)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    // A running recording is stopped first, then pageClose is cleared so later
                    // stops rebuild the list again.
                    IsRecording = false;
                    pageClose = false;
                    // inProg holds the Clone() of the macro stored for the selected physical key.
                    // outProg is dropped, so Save uses inProg until a new recording finishes.
                    inProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    outProg = null;
                    // Repeat settings are loaded only from a stored macro that has steps;
                    // otherwise IsRoll and RollDelay keep their current values.
                    if (inProg.step>0)
                    {
                        ProgUi(inProg);
                        IsRoll = inProg.isRoll;
                        RollDelay = inProg.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(inProg);
                    }
                    // The worker thread and its event are created only on the first OPEN and are
                    // then reused by every later recording.
                    if (t == null)
                    {
                        InitThread();//创建线程
                    }
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    Save();
                    break;
                case ProgModePageCmd.CLOSE:
                    // pageClose tells the stop that follows from UnloadedCmd_Execute not to
                    // rebuild the list.
                    IsEnabled = false;
                    pageClose = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step always gets 0 and every later step gets the typed text;
                        // with "50" and four steps, the intervals become 0, 50, 50, 50.
                        ProgList[0].Interval = "0";
                        for (int step = 1; step < ProgList.Count; step++)
                            ProgList[step].Interval = TotalDelay;
                    }
                    this.IsRightOpen = false;
                    break;
                case ProgModePageCmd.CANCEL_DELAY:
                    this.IsRightOpen = false;
                    break;
            }
        }


        /// <summary>
        /// Handles one keyboard entry from the hook FIFO on the worker thread. The low byte of
        /// vkCode looks up a row and a column in VK_TO_INDEX, and a value of 255 in either means
        /// the key has no place in the table, so it is ignored. The rest runs on the UI thread
        /// through Dispatcher.Invoke, which blocks the worker until the step is appended.
        /// </summary>
        void KB_Hook_KeyDownEvent(uint delay, int key, int vkCode, bool isMouse)
        {
            byte row = 255; //must!!!
            byte col = 255; //must!!!
            row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
            col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
            if (row != 255 && col != 255)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Codes 0x0100 and 0x0104 are handled as presses (status 1), and 0x0101 and
                    // 0x0105 as releases (status 0); any other code adds nothing.
                    if (key == 0x0100 || key == 0x0104)
                    {
                        // EnterDetected may change row and col through ref before the key flags
                        // are read.
                        KeyList.EnterDetected(vkCode, ref row, ref col);
                        // A press is recorded only when the key is held neither by keyboard nor by
                        // a click, so repeated press events while a key is held add no steps.
                        if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                        {

                            // downCnt rises even when a full macro drops the step, so the counts
                            // follow presses, not stored steps.
                            outProg.downCnt++;
                            if (outProg.step < 800)
                            {
                                outProg.interval[outProg.step] = delay;
                                outProg.type[outProg.step] = 0;
                                outProg.keyRow[outProg.step] = row;
                                outProg.keyCol[outProg.step] = col;
                                outProg.status[outProg.step] = 1;
                                outProg.step++;
                            }
                            else
                            {
                                this.ProgFullTipShow = true;
                            }
                        }
                        if (isMouse)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }
                    }
                    else if (key == 0x0101 || key == 0x0105)
                    {
                        KeyList.EnterDetected(vkCode, ref row, ref col);
                        // A release clears only its own source's flag. If the other source still
                        // holds the key, the method returns and no release step is stored, so a
                        // key pressed through both sources yields one press and one release.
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
                        {
                            // Reached only when neither source still holds the key.
                            outProg.upCnt++;
                            if (outProg.step < 800)
                            {
                                outProg.interval[outProg.step] = delay;
                                outProg.type[outProg.step] = 0;
                                outProg.keyRow[outProg.step] = row;
                                outProg.keyCol[outProg.step] = col;
                                outProg.status[outProg.step] = 0;
                                outProg.step++;
                            }
                            else
                            {
                                this.ProgFullTipShow = true;
                            }
                        }
                    }
                }));

            }
        }



        /// <summary>
        /// Rebuilds the visible list with one ProgStep per step index; a macro of 3 steps gives
        /// entries for indexes 0, 1 and 2. Callers check step first, because an empty macro throws.
        /// </summary>
        void ProgUi(ProgKey key)
        {
            if (key.step > 0)
            {
                if (this.ProgList.Count > 0)
                {
                    this.ProgList.Clear();
                }
                for (int i = 0; i < key.step; i++)
                {
                    this.ProgList.Add(new ProgStep(key, i));
                }
            }
            else
            {
                throw new Exception("录制文件空！");
            }
        }


        /// <summary>
        /// Treats each stored interval as a running value and turns it into the gap from the
        /// previous step. The walk runs from the last step down, so each subtraction still sees the
        /// unchanged previous value. For 50, 120, 200 the result is 50, 70, 80, where walking
        /// forward would give 50, 70, 130. The first value is kept as it is.
        /// </summary>
        void RecordDelayReSet()
        {
            for (int i = outProg.step - 1; i > 0; i--)
            {
                outProg.interval[i] = outProg.interval[i] - outProg.interval[i - 1];
            }
        }

        /// <summary>
        /// Current recording hook, set and cleared by the IsRecording setter. The worker thread and
        /// ProgMouseCmd_Execute both test it for null.
        /// </summary>
        public Hook hook = null;
        /// <summary>
        /// Macro being recorded; created at each recording start and cleared by OPEN.
        /// </summary>
        ProgKey outProg = null;
        /// <summary>
        /// Clone of the macro stored for the selected key, used when there is no complete
        /// recording.
        /// </summary>
        ProgKey inProg = null;
        /// <summary>
        /// Set by CLOSE; cleared when a recording stops or the page opens.
        /// </summary>
        bool pageClose;
        /// <summary>
        /// The buttons from the loaded Grid, indexed by AppCol.
        /// </summary>
        ProgKeyboardButton[] progBtn;
        /// <summary>
        /// Writes the chosen macro into the key table and sends it to the connected device; with no
        /// connection (conn_index -1) nothing happens. EnabledLevel is lowered first, and this
        /// method raises it again only when nothing was sent and the level is below 0.
        /// </summary>
        void Save()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey key = null;
                // A recording rejected when it stopped (a press left unreleased) is not saved.
                if (outProg != null && outProg.step > 0 && outProg.downCnt <= outProg.upCnt)
                {
                    // For a finished recording the delay is raised to at least 1 and copied
                    // whether or not repeat is on.
                    outProg.isRoll = this.IsRoll;
                    if (this.RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    outProg.rollDelay = this.RollDelay;
                    key = outProg;
                }
                else if (inProg != null && inProg.step > 0)
                {
                    // For the stored macro the repeat flag is always updated, but the delay only
                    // when repeat is on.
                    inProg.isRoll = this.IsRoll;
                    if(IsRoll==1)
                    {
                        if (this.RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        inProg.rollDelay = this.RollDelay;
                    }
                    key = inProg;
                }
                // NO_NEED marks the cases where nothing is sent: there is no usable macro, or the
                // step total is over the limit.
                bool NO_NEED = false;
                if (key != null && key.step > 0)
                {
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    // The key is switched to mode 1 with the new macro before UpdateAllStep counts
                    // the total, so the count includes it.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = key;

                    // len is the step total over all keys. Above 0x320 (800) the key gets its
                    // previous mode and macro back and nothing is sent.
                    ushort len = FullKeyProgViewModel.Instance.UpdateAllStep();
                    if (len > 0x320)
                    {
                        NO_NEED = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        System.Windows.MessageBox.Show("步数超出上限，请删减按键步骤！","警告");
                    }
                    else
                    {
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                        // The header packet is built in the send-buffer slot at writeAddr: bytes 0
                        // and 1 give the command, bytes 3 and 4 the row and column, and byte 5 the
                        // locked value shifted left by 4 with bit 0 set (locked 1 gives 0x11).
                        // Values over one byte go low byte first; a len of 300 gives byte 18 0x2C
                        // and byte 19 0x01.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,0] = 0x08;//按键编程
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;//验证
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(len);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(len >> 8); 
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4 | 0x01);

                        // This is always true here, because the branch needs key.step above 0.
                        // Bytes 6-7 carry the step count, byte 8 the repeat flag and bytes 10-11
                        // the repeat delay.
                        if (key.step > 0)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(key.step);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(key.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = key.isRoll;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)key.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(key.rollDelay >> 8);
                        }

                        // WaitSendBufRoom is called before writeAddr moves on, and the index wraps
                        // at 512, so slot 511 is followed by slot 0.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                        int ALL_PAGE;
                        int Remain8;
                        // Any integer mod 1 is 0, so this branch runs every time. Each page
                        // carries exactly one step, ALL_PAGE equals key.step and Remain8 is 1;
                        // with 5 steps, pages 0 to 4 are sent.
                        if ((key.step % 1) == 0)
                        {
                            ALL_PAGE = key.step / 1;
                            Remain8 = 1;
                        }
                        else
                        {
                            ALL_PAGE = key.step / 1 + 1;
                            Remain8 = key.step % 1;
                        }
                        for (int pageNum = 0; pageNum < ALL_PAGE; pageNum++)
                        {
                            // Each page packet repeats the page count (bytes 3-4), its own page
                            // number (5-6), the number of steps in it (7), the column and row (8,
                            // 9) and the step count (10-11), all low byte first.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x04;//分页传输
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)ALL_PAGE;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(ALL_PAGE >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)pageNum;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(pageNum >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)Remain8;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)key.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(key.step >> 8);

                            int Remain8_2;
                            if (pageNum == ALL_PAGE - 1)
                                Remain8_2 = Remain8;
                            else
                                Remain8_2 = 1;
                            // Each step takes 8 bytes starting at byte 12. With one step per page,
                            // stepNum equals pageNum and OFFERSET is 0.
                            for (int step = 0; step < Remain8_2; step++)
                            {
                                int stepNum = pageNum + step;
                                int OFFERSET = step * 8;
                                // Only the low 16 bits of the interval are sent; 1000 gives 0xE8
                                // then 0x03. Byte 16 holds the step type.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + OFFERSET] = (byte)key.interval[stepNum];
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + OFFERSET] = (byte)(key.interval[stepNum] >> 8);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + OFFERSET] = key.type[stepNum];
                                // A type 0 step sends its column and row in bytes 17 and 18, and a
                                // type 1 step its mouse button in byte 17; byte 19 holds the press
                                // or release status either way.
                                if (key.type[stepNum] == 0)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + OFFERSET] = key.keyCol[stepNum];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + OFFERSET] = key.keyRow[stepNum];
                                }
                                else if (key.type[stepNum] == 1)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + OFFERSET] = key.mouseButton[stepNum];
                                }
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + OFFERSET] = key.status[stepNum];
                            }
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        }
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);//KB_Hook_KeyDownEvent()中修改过，重新加载数据！
                    }
                }
                else
                    NO_NEED = true;
                if (NO_NEED && MainWindowViewModel.Instance.EnabledLevel < 0)//快速修改导致EnableLevel小于0
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        /// <summary>
        /// Creates the event unsignaled, so the new thread blocks at WaitOne until a recording
        /// starts; the thread runs at Highest priority.
        /// </summary>
        void InitThread()
        {
            manualResetEvent = new ManualResetEvent(false);
            t = new Thread(ThreadRun);
            t.Priority = ThreadPriority.Highest;
            t.Start();
        }

        Thread t;
        public ManualResetEvent manualResetEvent;
        /// <summary>
        /// The loop never ends. While the event is reset, it blocks. While the event is set, each
        /// pass takes at most one entry from each of the three FIFOs, and it sleeps 1 ms only when
        /// all three are empty.
        /// </summary>
        void ThreadRun()
        {
            while (true)
            {
                manualResetEvent.WaitOne();
                // A local copy is taken because the UI thread sets this.hook to null on stop; the
                // pass keeps using the old object rather than reading null midway.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // A type 0 entry passes its wParam as the event code and its hwnd field as
                        // the vkCode.
                        if (hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].type == 0)//键盘
                        {
                            KB_Hook_KeyDownEvent(hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].delay,
                              hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].wParam,
                              hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].hwnd,
                              false);
                        }
                        else//解决鼠标钩子和键盘钩子冲突问题
                        {
                            while (true) ; //应该不存在进入这个函数
                        }
                        // readAddr moves only after the handler returns, and the handler waits for
                        // the UI thread, so keyboard entries are applied one at a time and in
                        // order.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;

                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        //处理软键盘程序录制
                        ClickKeyDown(hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].delay,
                          hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].state,
                          hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].row,
                          hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Mouse entries are the ones queued by ProgMouseCmd_Execute.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        ClickMouseDown(hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if ((hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr) &&
                        (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr) &&
                        (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr))
                        Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Records a press (state 0x01) or a release from the on-screen keyboard at row and col on
        /// the UI thread. The click is tracked in IsMouseDown and a physical press in IsKeyDown,
        /// with the same pairing rules as the keyboard handler.
        /// </summary>
        void ClickKeyDown(uint delay, byte state, byte row, byte col)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (state == 0x01)
                {
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        outProg.downCnt++;
                        if (outProg.step < 800)
                        {
                            outProg.interval[outProg.step] = delay;
                            outProg.keyRow[outProg.step] = row;
                            outProg.keyCol[outProg.step] = col;
                            outProg.status[outProg.step] = 1;
                            outProg.step++;
                        }
                        else
                        {
                            this.ProgFullTipShow = true;
                        }
                    }
                    // The click flag is set even when a full macro dropped the press, so the later
                    // release still finds it.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    // Any state other than 0x01 counts as a release; while the physical key is
                    // still down, no release step is stored.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                        return;
                    outProg.upCnt++;
                    if (outProg.step < 800)
                    {
                        outProg.interval[outProg.step] = delay;
                        outProg.keyRow[outProg.step] = row;
                        outProg.keyCol[outProg.step] = col;
                        outProg.status[outProg.step] = 0;
                        outProg.step++;
                    }
                    else
                    {
                        this.ProgFullTipShow = true;
                    }
                }
            }));

        }

        #region 鼠标
        /// <summary>
        /// Appends a type 1 step directly on the worker thread, unlike the key handlers, and then
        /// updates the pressed look of one button on the UI thread. The button value shifted right
        /// by one picks the slot; 4 gives progBtn[2], and any value of 6 or more falls outside the
        /// three-slot array.
        /// </summary>
        void ClickMouseDown(uint delay, int state, int button)
        {
            if (outProg.step < 800)
            {
                outProg.interval[outProg.step] = delay;
                outProg.type[outProg.step] = 1;
                outProg.mouseButton[outProg.step] = (byte)button;
                outProg.status[outProg.step] = (byte)state;
                outProg.step++;
            }
            else
            {
                // A full macro drops the step, but the button display below still changes.
                this.ProgFullTipShow = true;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // State 1 shows the button as pressed; any other state shows it released.
                if ((byte)state == 1)
                {
                    progBtn[(byte)button >> 1].IsMouseDown = true;
                }
                else
                {
                    progBtn[(byte)button >> 1].IsMouseDown = false;
                }
            }));
        }

        #endregion

    }
}

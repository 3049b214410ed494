/*
 * Records a key-press program for the currently selected key and sends it to the connected device.
 * PageCmd OPEN loads the key's stored program into prog_old and starts a polling thread once.
 * Setting IsRecording to true creates an empty prog_new and a Hook, then releases the thread. The
 * thread drains three ring buffers filled by the hook and by on-screen keyboard and mouse clicks,
 * and appends steps to prog_new on the UI dispatcher. Setting IsRecording to false turns the
 * recorded timestamps into gaps and shows whichever program is complete; SAVE writes that program
 * into the key table and queues header and step packets in the device's send buffer.
 */
using System;
using System.Collections.ObjectModel;
using RenraDex.Helpers;
using System.Windows;
using System.Windows.Controls;
using RenraDex.UserControl;
using System.Threading;

namespace RenraDex.Keyboard.SK68
{
    /// <summary>
    /// Page view model shared through a single instance. The fields hook, prog_new and probeEvent
    /// are used by both the UI thread and the polling thread started in ProbeTaskInit.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        private static ProgModeViewModel instance = null;
        /// <summary>
        /// Builds an instance on the first read if none is set. Assigning null makes the next read
        /// build a fresh one.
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

        private ObservableCollection<ProgStep> progList;
        private bool isMouseHookStop;
        /// <summary>
        /// Roll flag: 1 turns roll on. SaveFIFOBuf copies it into the saved program, and the header
        /// packet carries it.
        /// </summary>
        private byte isRoll;
        /// <summary>
        /// Roll delay; the default of 30 is also restored by the IsRoll setter when roll is turned
        /// on with a zero delay.
        /// </summary>
        private UInt16 rollDelay = 30;
        private bool isRightOpen;
        /// <summary>
        /// Text entered in the right-hand menu. APPLY_DELAY copies it into the interval of every
        /// listed step after the first.
        /// </summary>
        private string totalDelay = "";
        private bool isTipShow;
        private bool progFullTipShow;
        /// <summary>
        /// Set by CLOSE. The next time recording stops, the list is not rebuilt from either
        /// program, and the flag is cleared.
        /// </summary>
        private bool isClosed;
        private bool isRecording;

        private RelayCommand rightMenuOpen;
        private RelayCommand progMouseCmd;
        /// <summary>
        /// The three on-screen mouse buttons, indexed by AppCol in LoadedCmd_Execute.
        /// ClickMouseProc indexes this array by button &gt;&gt; 1.
        /// </summary>
        private ProgKeyboardButton[] progMouseBtn;

        /// <summary>
        /// Non-null only while recording. The polling thread copies it into a local on each pass.
        /// </summary>
        public Hook hook;       //编程状态下的钩子
        
        private ProgKey prog_old;           //老的按键编程
        private ProgKey prog_new;           //新的按键编程

        /// <summary>
        /// Polling thread, created on the first OPEN and then reused for every later recording. Its
        /// loop has no exit.
        /// </summary>
        private Thread probe;
        /// <summary>
        /// Gate for the polling loop: Set when recording starts, Reset when it stops, and created
        /// unsignalled.
        /// </summary>
        private ManualResetEvent probeEvent;

        /// <summary>
        /// Only the list and the two commands are built here. The hook, the thread and both
        /// programs are set up later by OPEN and IsRecording.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();

            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute); 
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
                RaisePropertyChanged("ProgList");
            }
        }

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

        public byte IsRoll
        {
            get
            {
                return this.isRoll;
            }
            set
            {
                this.isRoll = value;
                // Turning roll on while the delay is 0 puts the delay back to 30. Example:
                // RollDelay 0, IsRoll set to 1, RollDelay becomes 30. A nonzero delay is kept as
                // it is.
                if (this.isRoll == 1 && this.RollDelay == 0)
                {
                    this.RollDelay = 30;
                }
                RaisePropertyChanged("IsRoll");
            }
        }

        public UInt16 RollDelay
        {
            get
            {
                return this.rollDelay;
            }
            set
            {
                this.rollDelay = Convert.ToUInt16(value);
                RaisePropertyChanged("RollDelay");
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
                RaisePropertyChanged("IsRightOpen");
            }
        }

        public string TotalDelay
        {
            get
            {
                return this.totalDelay;
            }
            set
            {
                this.totalDelay = value;
                RaisePropertyChanged("TotalDelay");
            }
        }

        public bool IsTipShow
        {
            get
            {
                return this.isTipShow;
            }
            set
            {
                this.isTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }

        public bool ProgFullTipShow
        {
            get
            {
                return this.progFullTipShow;
            }
            set
            {
                this.progFullTipShow = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
        }

        /// <summary>
        /// Starts or stops capture; the setter does all the work. Starting clears the list, key
        /// flags and prog_new, then hooks the keyboard. Stopping unhooks, converts timestamps and
        /// shows the recorded program if it is complete, otherwise the stored one.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return this.isRecording;
            }
            set
            {
                // Repeated writes of the same value do nothing. UnloadedCmd_Execute always writes
                // false, and this check keeps the stop steps from running again when recording is
                // already off.
                if (this.isRecording != value)
                {
                    this.isRecording = value;
                    if (this.isRecording)
                    {
                        if (this.ProgList.Count > 0)
                        {
                            this.ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();

                        // Capacity 600 matches the step limit checked in AcceptData,
                        // ClickKeyboardProc and ClickMouseProc.
                        prog_new = new ProgKey(600);

                        // A conn_index of -1 means no device is selected, so the device command is
                        // sent only when one is connected and has a HID handle.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook is assigned before the event is set, so the polling thread sees
                        // a non-null hook once it is released.
                        hook = new Hook(HookMode.KB);
                        probeEvent.Set();

                    }
                    else
                    {
                        // Reset comes before the hook is cleared, so the loop blocks on its next
                        // WaitOne. A pass already running keeps its local reference to the hook.
                        if (hook != null)
                        {
                            probeEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        // When the page was closed, nothing is rebuilt; only isClosed is reset for
                        // the next opening.
                        if (!isClosed)
                        {
                            // A recording counts as complete only if it has steps and no press is
                            // left without a release. Example: A pressed and still held when
                            // recording stops gives downCnt 1 and upCnt 0, so prog_new is dropped
                            // and prog_old is shown if it has steps. Mouse steps change neither
                            // counter.
                            if (prog_new.step > 0 && prog_new.downCnt <= prog_new.upCnt)
                            {
                                if (prog_new.step > 1)
                                {
                                    // Interval values are recorded as timestamps; walking
                                    // backwards from the last step turns each into the gap since
                                    // the previous step, so step i keeps interval[i] -
                                    // interval[i-1]. Example: stamps 0, 120, 300, 450 become 0,
                                    // 120, 180, 150. The loop stops at i > 0, so step 0
                                    // keeps its recorded value.
                                    for (int i = (prog_new.step - 1); i > 0; i--)
                                    {
                                        prog_new.interval[i] = prog_new.interval[i] - prog_new.interval[i - 1];
                                    }
                                }

                                ProgListChange(prog_new);
                                FullKeyProgViewModel.Instance.ProgFlagInit(prog_new);
                            }
                            else if (prog_old.step > 0)
                            {
                                ProgListChange(prog_old);
                                FullKeyProgViewModel.Instance.ProgFlagInit(prog_old);
                            }
                        }
                        else
                        {
                            isClosed = false;
                        }
                        // Clears the pressed marks on the on-screen keys and hides the
                        // full-program tip, whichever program was shown.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        this.ProgFullTipShow = false;
                    }

                    RaisePropertyChanged("IsRecording");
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
        /// The delay menu opens only outside recording and only when there are steps to apply a
        /// delay to. Each opening starts with an empty delay text.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording && this.ProgList.Count > 0)
            {
                this.TotalDelay = "";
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
        /// The parameter is a "state,row" string. It is written into the on-screen mouse ring
        /// buffer only while recording, because hook is null otherwise. Example: "1,2" queues state
        /// 1 with row 2; KeyCtrlTask passes row 2 as the button, and ClickMouseProc then marks
        /// progMouseBtn[1].
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                // Only the first two comma-separated parts are read. Each must parse as a byte, or
                // Convert.ToByte throws.
                string[] p = parameter.ToString().Split(',');
                byte state = Convert.ToByte(p[0]);
                byte row = Convert.ToByte(p[1]);
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;  //1表示鼠标事件
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr++;
                // The write index wraps at MAX_PROG_STEP. The reader treats equal read and write
                // indexes as an empty buffer.
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }

        }


        /// <summary>
        /// Collects the mouse buttons from the Grid, then runs OPEN to load the selected key's
        /// program.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (this.progMouseBtn == null)
            {
                this.progMouseBtn = new ProgKeyboardButton[3];
            }

            // Every child of the Grid is cast to ProgKeyboardButton and stored at its AppCol,
            // which must lie in 0 to 2 for the array of three.
            foreach (ProgKeyboardButton btn in ((Grid)parameter).Children)
            {
                this.progMouseBtn[btn.AppCol] = btn;
            }

            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Recording is stopped first, because stopping can refill the list. The list and roll flag
        /// are then cleared so the next opening starts empty.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            if(FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if(IsRightOpen == true)
            {
                IsRightOpen = false;
            }

            if (this.ProgList.Count > 0)
            {
                this.ProgList.Clear();
            }

            if(this.IsRoll ==1 )
            {
                this.IsRoll=0;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command name is matched to ProgModePageCmd without regard to case. A name with
            // no match makes Enum.Parse throw.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    isClosed = false;
                    //当前按键的编程数据拷贝给编程页
                    prog_old = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    prog_new = null;
                    
                    // List, roll settings and key marks are loaded only if the stored program has
                    // steps. Otherwise IsRoll and RollDelay keep the values from the previous
                    // page.
                    if (prog_old.step > 0)
                    {
                        ProgListChange(prog_old);
                        this.IsRoll = prog_old.isRoll;
                        this.RollDelay = prog_old.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(prog_old);

                    }

                    // The polling thread is created once and outlives closing the page, so later
                    // OPENs reuse it.
                    if (probe == null)
                    {
                        ProbeTaskInit();
                    }

                    this.IsEnabled = true;
                    break;

                case ProgModePageCmd.SAVE:

                    SaveFIFOBuf();
                    break;
                // Disables the page and sets isClosed. When UnloadedCmd_Execute later stops
                // recording, the list is not refilled.
                case ProgModePageCmd.CLOSE:
                    this.IsEnabled = false;
                    isClosed = true;
                    break;

                // The first step gets a fixed interval string, and every later step gets
                // TotalDelay as entered. The menu closes either way.
                case ProgModePageCmd.APPLY_DELAY:
                    if (this.ProgList.Count > 0)
                    {
                        this.ProgList[0].Interval = "4800";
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
        /// Runs on the polling thread for each hooked key event. delay is the timestamp from the
        /// hook, and wParam is the window message. The low byte of kCode selects a row of
        /// VK_TO_INDEX, and a row or column of 255 means the key is not on the layout, so the event
        /// is ignored.
        /// </summary>
        private void AcceptData(uint delay, int wParam, int kCode, bool isMouse)
        {
            
            byte row, col;
            row = KeyList.VK_TO_INDEX[kCode & 0xff, 0];
            col = KeyList.VK_TO_INDEX[kCode & 0xff, 1];
           
            if (col != 255 && row != 255)
            {

                // Invoke waits for the UI thread, so steps are added one at a time and in buffer
                // order. The key flags are touched on the same thread as the on-screen keys.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                    {
                        // A down is recorded only if the key is not already held by either source,
                        // so auto-repeat and a second press from the other source add no steps.
                        // The row and column are passed by ref, so the detected position may
                        // replace the one read from the table.
                        KeyList.EnterDetected(kCode, ref row, ref col);
                        if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                        {

                            // The press is counted even when the program is full. This keeps
                            // downCnt and upCnt balanced, so the completeness check still works
                            // after the limit is reached.
                            prog_new.downCnt++;            //按下、抬起次数++
                                                          //更新按键的状态
                            if (prog_new.step < 600)
                            {

                                
                                prog_new.interval[prog_new.step] = delay;
                                prog_new.type[prog_new.step] = 0;

                                prog_new.keyRow[prog_new.step] = row;
                                prog_new.keyCol[prog_new.step] = col;

                                prog_new.status[prog_new.step] = 1;
                                prog_new.step++;
                            }
                            else
                            {
                                this.ProgFullTipShow = true;
                            }
                        }
                        // The source's own held flag is set whether or not a step was added, so a
                        // later press from the same source is treated as auto-repeat.
                        if (isMouse)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }

                    }
                    else if (wParam == 0x0101 || wParam == 0x105)
                    {
                        // 0x0101 and 0x105 are the Windows WM_KEYUP and WM_SYSKEYUP messages. A
                        // release clears only its own source's flag and records a step only once
                        // neither source holds the key. Example: physical press (step), on-screen
                        // press (no step), physical release (returns, on-screen still held),
                        // on-screen release (one release step).
                        KeyList.EnterDetected(kCode, ref row, ref col);
                        if (isMouse)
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

                        // Counted before the limit check, for the same balance reason as downCnt.
                        prog_new.upCnt++;
                        //更新按键的状态
                        if (prog_new.step < 600)
                        {
                            prog_new.interval[prog_new.step] = delay;
                            prog_new.type[prog_new.step] = 0;
                            prog_new.keyRow[prog_new.step] = row;
                            prog_new.keyCol[prog_new.step] = col;
                            prog_new.status[prog_new.step] = 0;
                            prog_new.step++;
                        }
                        else
                        {
                            this.ProgFullTipShow = true;
                        }
                    }

                });
                }
        }


        /// <summary>
        /// Same recording rules as AcceptData, for clicks on the on-screen keyboard. Here state 1
        /// is a press, the row and column come ready-made, and IsMouseDown is this source's held
        /// flag.
        /// </summary>
        private void ClickKeyboardProc(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        prog_new.downCnt++;            //按下、抬起次数++
                        if (prog_new.step < 600)
                        {
                            prog_new.interval[prog_new.step] = delay;
                            prog_new.type[prog_new.step] = 0;

                            prog_new.keyRow[prog_new.step] = row;
                            prog_new.keyCol[prog_new.step] = col;

                            prog_new.status[prog_new.step] = 1;
                            prog_new.step++;
                        }
                        else
                        {
                            this.ProgFullTipShow = true;
                        }
                    }
                    // Set even when the key was already down, so the on-screen source is marked as
                    // holding it.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        return;
                    }

                    prog_new.upCnt++;
                    //更新按键的状态
                    if (prog_new.step < 600)
                    {
                        prog_new.interval[prog_new.step] = delay;
                        prog_new.type[prog_new.step] = 0;
                        prog_new.keyRow[prog_new.step] = row;
                        prog_new.keyCol[prog_new.step] = col;
                        prog_new.status[prog_new.step] = 0;
                        prog_new.step++;
                    }
                    else
                    {
                        this.ProgFullTipShow = true;
                    }
                }
            });
        }

        //软鼠标按键的记录和按钮状态刷新
        private void ClickMouseProc(uint delay, int state, int button)
        {
            // Unlike the other two sources, the step is written on the polling thread before the
            // dispatcher call. Mouse steps touch neither downCnt nor upCnt, and they keep status
            // as given.
            if (prog_new.step < 600)
            {
                prog_new.interval[prog_new.step] = delay;
                prog_new.type[prog_new.step] = 1;
                prog_new.mouseButton[prog_new.step] = (byte)button;
                prog_new.status[prog_new.step] = (byte)state;
                prog_new.step++;
            }
            else
            {
                this.ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)state == 1)
                {
                    // The button value is shifted right by one to pick the on-screen button: 0 and
                    // 1 select index 0, 2 and 3 select index 1, 4 and 5 select index 2.
                    this.progMouseBtn[(byte)button >> 1].IsMouseDown = true;
                }
                else
                {
                    this.progMouseBtn[(byte)button >> 1].IsMouseDown = false;
                }
            });
        }

        //更新软件列表和页面渲染
        //先清空，再填充
        private void ProgListChange(ProgKey prog)
        {
            // Rebuilds the list with one ProgStep per recorded step, numbered 0 to step-1. Every
            // caller in this class checks step > 0 first, so the throw is reached only by an empty
            // program.
            if (prog.step > 0)
            {
                if (this.ProgList.Count > 0)
                {
                    this.ProgList.Clear();
                }


                for (int j = 0; j < prog.step; j++)
                {
                    this.ProgList.Add(new ProgStep(prog, j));
                }
            }
            else
            {
                throw new Exception("no prog recode!");
            }
            
        }
        
        //保存页面数据
        private void SaveFIFOBuf()
        {
            // Does nothing without a connected device.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lowers EnabledLevel for the save. This method raises it back only on the paths
                // that set isExceed, and only while it is below zero.
                MainWindowViewModel.Instance.EnabledLevel--;         

                ProgKey prog = null;
                // The new recording wins when it is complete, using the same test as stopping.
                // Otherwise the stored program is saved with the current roll flag. For a new
                // recording the delay is raised to at least 1; for the stored one only when roll
                // is on.
                if (this.prog_new != null && this.prog_new.step > 0 && this.prog_new.downCnt <= this.prog_new.upCnt)
                {
                    this.prog_new.isRoll = this.IsRoll;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    this.prog_new.rollDelay = this.RollDelay;
                    prog = this.prog_new;
                }
                else if (this.prog_old != null && this.prog_old.step > 0)
                {
                    this.prog_old.isRoll = this.IsRoll;
                    if (this.IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        this.prog_old.rollDelay = this.RollDelay;
                    }
                    prog = this.prog_old;
                }

                // isExceed marks every path that queues no step packets: no program to save, or a
                // total over 600.
                bool isExceed = false;
                if (prog != null && prog.step > 0)
                {
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog;

                    //计算当前的偏移地址读取全部编程数据发送给SK
                    UInt16 curAddr = FullKeyProgViewModel.Instance.UpdateAllStep();
                    // UpdateAllStep returns the total over all programmed keys. Above 600 the key
                    // is reset and a warning is shown instead of sending.
                    if (curAddr > 600)
                    {
                        isExceed = true;
                        FullKeyProgViewModel.Instance.ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        MessageBox.Show("大于600步或者FLASH上限，请更换按键", "警告");
                    }
                    else
                    {
                        // Clears the key's other assignments, since mode 1 now gives it a program.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                        // Header packet in the next send-buffer slot. Byte 3 is the row, 4 the
                        // column, 6-7 the step count, 8 the roll flag, 10-11 the roll delay and
                        // 18-19 the address from UpdateAllStep. Every 16-bit value is written low
                        // byte first. Example: 300 steps gives 0x2C in byte 6 and 0x01 in byte 7.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)curAddr;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(curAddr >> 8);

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                        
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        
                        // The locked flag sits in the high nibble and 1 in the low nibble.
                        // Example: locked 1 gives 0x11, locked 0 gives 0x01.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked) << 4) | (1));
                        if (prog.step > 0)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)prog.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(prog.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = prog.isRoll;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.rollDelay >> 8);
                        }

                        // Each slot in sendBuf.data holds one packet. The write index wraps at 512
                        // slots.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                        //配置数据包
                        int num, size;
                        // step % 1 is always 0, so num equals the step count and size is 1. Each
                        // step therefore goes out in its own packet, and the else branch is never
                        // taken.
                        if (prog.step % 1 == 0)
                        {
                            num = prog.step / 1;
                            size = 1;
                        }
                        else
                        {
                            num = prog.step / 1 + 1;
                            size = prog.step % 1;
                        }

                        // One packet per step, each repeating the step total and the key position.
                        // Bytes 3-4 hold num, 5-6 the packet index i, 7 the size, 8 the column, 9
                        // the row and 10-11 the step count.
                        for (int i = 0; i < num; i++)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x04;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)num;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(num >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)size;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.step >> 8);
                            int tempSize2;

                            // Only the last packet takes size, which here is also 1, so each
                            // packet holds one step.
                            if (i != num - 1)
                            {
                                tempSize2 = 1;
                            }
                            else
                            {
                                tempSize2 = size;
                            }

                            for (int k = 0; k < tempSize2; k++)
                            {
                                int step = i * 1 + k;
                                // Each step fills an 8-byte block from byte 12, and with k always
                                // 0 that block is bytes 12 to 19.
                                int interval = k * 8;

                                // The interval goes in as two bytes, low byte first. Example: 450
                                // is written as 0xC2 then 0x01.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + interval] = (byte)prog.interval[step];
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + interval] = (byte)(prog.interval[step] >> 8);
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + interval] = prog.type[step];       //类型，键盘/鼠标
                                // Key steps carry the column in byte 17 and the row in byte 18.
                                // Mouse steps carry only the button in byte 17, so byte 18 keeps
                                // whatever the slot last held.
                                if (prog.type[step] == 0)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + interval] = prog.keyCol[step];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + interval] = prog.keyRow[step];
                                }
                                else if (prog.type[step] == 1)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + interval] = prog.mouseButton[step];
                                }
                                
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + interval] = prog.status[step];    //按键状态，抬起/按下 0/1
                            }
                            // Each step packet takes a new slot under the same wrap at 512. After
                            // the loop, ReloadKey reads the key back.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                        }
                        //重新回读一次当前按键的数据
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    isExceed = true;
                }

                // Lets the page be used again when nothing was sent. Other paths leave
                // EnabledLevel lowered.
                if (isExceed)
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }


        //启动线程：新键监听线程
        private void ProbeTaskInit()
        {
            // The event starts unsignalled, so the new thread blocks until recording first begins.
            probeEvent = new ManualResetEvent(false);
            probe = new Thread(KeyCtrlTask);
            // Highest priority keeps the buffers drained promptly while recording.
            probe.Priority = ThreadPriority.Highest;
            probe.Start();
        }

        //新按键监听
        private void KeyCtrlTask()
        {
            while (true)
            {
                // Returns at once while the event is set, so the loop keeps cycling throughout
                // recording.
                probeEvent.WaitOne();
                // A local copy keeps this pass working on one hook even if stopping sets the field
                // to null mid-pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    //按键钩子处理
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        //0表示键盘事件
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // Type 0 entries are physical keyboard events and the rest are mouse
                            // events. That choice becomes the isMouse flag, and the entry's hwnd
                            // field is passed as the key code.
                            AcceptData(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            AcceptData(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, true);
                        }
                        // At most one entry is taken from each buffer per pass, in this order:
                        // hook, then on-screen keyboard, then on-screen mouse.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;

                    }

                    //软键盘点击处理
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // The on-screen keyboard buffer supplies state, row and column directly,
                        // so no table lookup is needed.
                        ClickKeyboardProc(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    //软鼠标点击处理
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The mouse buffer's row field, filled from the command parameter in
                        // ProgMouseCmd_Execute, is passed as the button number.
                        ClickMouseProc(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Sleeps 1 ms only when all three buffers are empty. While any buffer has
                    // entries, the loop runs without pausing.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr
                                    && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

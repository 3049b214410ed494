/*
 * Records a macro of key presses and mouse clicks for the key selected on the full-key page, lists
 * its steps, and sends the saved macro to the connected device. Turning IsRecording on creates a
 * Hook and wakes a worker thread (ReplayProcess). That thread drains three ring buffers and
 * appends steps to newProg, applying keyboard and click steps on the UI thread. Turning recording
 * off turns recorded times into per-step gaps and rebuilds ProgList. The page commands load a copy
 * of the stored macro, save it back under a 600-step total over all keys, and set step delays.
 */
using RenraDex.UserControl;
using Helpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.M96F
{
    public class ProgModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the shared instance: the getter builds one only while it is null, and
        /// the setter can replace it.
        /// </summary>
        static ProgModeViewModel instance;
        public static ProgModeViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProgModeViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Builds an empty step list and wires both commands. threadEvent is created only by the
        /// OPEN page command, and starting a recording calls Set on it, so OPEN must run before a
        /// recording starts.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand((o) => RightMenuOpen_Execute(o));
            ProgMouseCmd = new RelayCommand((o) => ProgMouseCmd_Execute(o));
        }

        ObservableCollection<ProgStep> progList;
        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return this.progList;
            }
            set
            {
                this.progList = value;
                OnPropertyChanged("ProgList");
            }
        }

        bool isMouseHookStop = false;
        public bool IsMouseHookStop
        {
            get { return isMouseHookStop; }
            set { this.isMouseHookStop = value; }
        }

        bool isPageClosed = false;

        /// <summary>
        /// Roll flag stored as a byte; only the value 1 is tested here and in SAVE.
        /// </summary>
        byte isRoll;
        public byte IsRoll
        {
            get
            {
                return isRoll;
            }
            set
            {
                this.isRoll = value;

                // Switching roll on while RollDelay is 0 puts the delay back to its default of 30;
                // any other delay is left as it is.
                if (isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }

                OnPropertyChanged("IsRoll");
            }
        }

        /// <summary>
        /// Defaults to 30. SAVE raises values below 1 to 1 before copying the delay into the macro,
        /// and SendProgData writes it as two bytes, low byte first.
        /// </summary>
        ushort rollDelay = 30;
        public ushort RollDelay
        {
            get { return rollDelay; }
            set
            {
                this.rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        /// <summary>
        /// Combo flag, 1 by default; UnloadedCmd puts it back to 1, and OPEN loads it from the
        /// stored macro when that macro has steps.
        /// </summary>
        byte isComboMode = 1;
        public byte IsComboMode
        {
            get { return isComboMode; }
            set
            {
                this.isComboMode = value;
                OnPropertyChanged("IsComboMode");
            }
        }

        bool isRightOpen = false;
        public bool IsRightOpen
        {
            get { return isRightOpen; }
            set
            {
                this.isRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Delay text that APPLY_DELAY gives every step but the first; it is kept as a string
        /// because it is copied straight into each ProgStep.Interval. Each opening of the menu
        /// resets it to "30".
        /// </summary>
        string totalDelay = "30";
        public string TotalDelay
        {
            get { return totalDelay; }
            set
            {
                this.totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        bool isTipShow;
        public bool IsTipShow
        {
            get { return isTipShow; }
            set
            {
                this.isTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }

        /// <summary>
        /// Set by the recording handlers once the macro holds 600 steps, and cleared when recording
        /// stops.
        /// </summary>
        bool progFullTipShow;
        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set
            {
                this.progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }

        bool isRecording;
        public bool IsRecording
        {
            get
            {
                return isRecording;
            }
            set
            {
                // The equality check makes a repeated assignment of the same value do nothing, so
                // OPEN and UnloadedCmd can set false freely; only a running recording is affected.
                if (isRecording != value)
                {
                    this.isRecording = value;

                    // Start of a recording: the old list and key flags are cleared and a fresh
                    // ProgKey collects the steps. A connected device is sent HOOK_OP_CMD. The
                    // event is set only after the hook is assigned, so the first woken pass of the
                    // worker already finds it.
                    if (isRecording == true)
                    {
                        //清空ProgList
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }

                        FullKeyProgViewModel.Instance.ProgFlagClear();

                        newProg = new ProgKey(600);
                        // conn_index is -1 when no device is connected; it is checked before
                        // fastConnList is indexed, and a null hidDev is skipped as well.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        hook = new Hook(HookMode.KB);
                        threadEvent.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Stop of a recording: the event is reset first so the worker goes
                            // back to waiting in WaitOne after its current pass. That pass keeps
                            // using its local copy of the hook even though the field is cleared
                            // next.
                            threadEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        // isPageClosed is set by CLOSE. When it is set, the take is dropped and
                        // the flag is cleared for the next recording.
                        if (isPageClosed == false)
                        {
                            // A take is kept only if it has steps and no more presses than
                            // releases. For example, 3 downs with 3 ups, or 2 downs with 3 ups,
                            // are kept. 3 downs with 2 ups means a key is still held, and the list
                            // falls back to the loaded modKeyProg. Mouse steps from MouseProc
                            // change neither counter.
                            if (newProg.step > 0 && newProg.downCnt <= newProg.upCnt)
                            {
                                // Must run before CreateProgList so that the list shows gaps
                                // rather than raw times. It runs only here, once per kept take.
                                ProgCaluDelay();

                                CreateProgList(newProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(newProg);
                            }
                            else if (modKeyProg.step > 0)
                            {
                                CreateProgList(modKeyProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(modKeyProg);
                            }
                        }
                        else
                        {
                            isPageClosed = false;
                        }

                        // Clears the hold marks this take left on the on-screen keyboard and hides
                        // the full-macro tip.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }

                    OnPropertyChanged("IsRecording");
                }
            }
        }

        /// <summary>
        /// Hook of the running recording; it is non-null only between start and stop, and it is
        /// read by the worker thread and by ProgMouseCmd.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working macro of the selected key, taken by OPEN from the Clone of the stored macro. It
        /// is the fallback whenever a new take is not kept.
        /// </summary>
        ProgKey modKeyProg;
        /// <summary>
        /// Macro being recorded. OPEN sets it to null, and it stays null until a recording starts;
        /// SAVE checks for that before using it.
        /// </summary>
        ProgKey newProg;

        //录制倍速线程
        Thread replayThread;
        /// <summary>
        /// Gate of the worker loop: it is set while recording so the worker runs, and reset on stop
        /// so the worker blocks in WaitOne. It is created together with the thread in OPEN.
        /// </summary>
        ManualResetEvent threadEvent;

        RelayCommand rightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set { rightMenuOpen = value; }
        }

        /// <summary>
        /// The delay menu opens only when no recording is running and the list has at least one
        /// step; each opening resets the delay text to "30".
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording) return;
            if (ProgList.Count <= 0) return;

            TotalDelay = "30";
            IsRightOpen = true;
        }

        RelayCommand progMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get { return progMouseCmd; }
            set { progMouseCmd = value; }
        }

        /// <summary>
        /// The string form of the parameter must be "state,row". For example, "1,2" gives state 1
        /// and row 2. With fewer than two parts, or with parts that are not numbers, Split and
        /// Convert throw. The call does nothing while no recording is running.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] arr = parameter.ToString().Split(',');
                byte state = Convert.ToByte(arr[0]);
                byte row = Convert.ToByte(arr[1]);
                
                // Fills the slot at the write index of the click ring, stamping it with the hook's
                // timer value. ReplayProcess later hands the row field to MouseProc as the mouse
                // button.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                // The write index wraps back to 0 after MAX_PROG_STEP - 1, matching the way the
                // reader wraps its index.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
                
            }
        }

        /// <summary>
        /// Every child of the Grid parameter must be a ProgKeyboardButton whose AppCol is 0 to 2.
        /// Each one is stored at labelList[AppCol], the slots that MouseProc marks as pressed. The
        /// array is made once, and later loads overwrite its slots.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (labelList == null)
            {
                labelList = new ProgKeyboardButton[3];
            }

            foreach (var item in ((Grid)parameter).Children)
            {
                ProgKeyboardButton t_item = (ProgKeyboardButton)item;
                labelList[t_item.AppCol] = t_item;
            }

            IsTipShow = false;

            // The OPEN page command runs only after the labels are in place.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Turning recording off first runs the stop path of the IsRecording setter, which
            // keeps or drops the take depending on isPageClosed. After that, the selection, menu,
            // list, roll flag and combo mode are reset.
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
            if (this.IsRoll == 1)
            {
                this.IsRoll = 0;
            }
            if (this.IsComboMode == 0)
            {
                this.IsComboMode = 1;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is matched to ProgModePageCmd ignoring case, so "open" selects OPEN; a
            // name that is not in the enum makes Enum.Parse throw.
            ProgModePageCmd pageType = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
            switch (pageType)
            {
                case ProgModePageCmd.OPEN:
                    // A running recording is stopped and the closed flag is cleared before the
                    // stored macro of the selected key is loaded.
                    IsRecording = false;
                    isPageClosed = false;
                    //打开窗口，加载该窗口的编程数据
                    modKeyProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();

                    // With newProg cleared, SAVE uses modKeyProg unless a new recording is made
                    // after this point.
                    newProg = null;
                    // Roll, delay and combo settings are taken from the stored macro only when it
                    // has steps; otherwise the values left by the previous page stay.
                    if (modKeyProg.step > 0)
                    {
                        CreateProgList(modKeyProg);
                        IsRoll = modKeyProg.isRoll;
                        RollDelay = modKeyProg.rollDelay;
                        IsComboMode = modKeyProg.isComboMode;
                        FullKeyProgViewModel.Instance.ProgFlagInit(modKeyProg);
                    }
                    // The worker thread and its event are made once per view-model instance. The
                    // worker's loop has no exit, so later OPENs reuse the same thread.
                    if (replayThread == null)
                    {
                        threadEvent = new ManualResetEvent(false);
                        //创建线程处理接受到的数据
                        ThreadStart replayPorcess = new ThreadStart(ReplayProcess);
                        //线程对象，方法保存进线程，线程入口
                        replayThread = new Thread(replayPorcess);
                        //线程级别
                        replayThread.Priority = ThreadPriority.Highest;
                        //线程启动
                        replayThread.Start();
                    }

                    this.IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    {
                        // Saving needs a connected device; while conn_index is -1, nothing is
                        // stored or sent.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            // EnabledLevel is lowered by one here. It is raised again further down
                            // only when nothing was sent.
                            int enterProg_LV = --MainWindowViewModel.Instance.EnabledLevel;

                            ProgKey result = null;
                            // A new take is used only if it has steps and is balanced. Its
                            // RollDelay is raised to at least 1 whether roll is on or not.
                            if (newProg != null && newProg.step > 0 && newProg.downCnt <= newProg.upCnt)
                            {
                                newProg.isRoll = IsRoll;
                                newProg.isComboMode = IsComboMode;
                                if (RollDelay < 1)
                                {
                                    RollDelay = 1;
                                }
                                newProg.rollDelay = RollDelay;

                                result = newProg;
                            }
                            else if (modKeyProg != null && modKeyProg.step > 0)
                            {
                                // For the loaded macro, the delay is clamped and copied only when
                                // roll is 1. Otherwise the macro keeps the delay it was loaded
                                // with.
                                modKeyProg.isRoll = IsRoll;
                                modKeyProg.isComboMode = IsComboMode;
                                if (IsRoll == 1)
                                {
                                    if (RollDelay < 1)
                                    {
                                        RollDelay = 1;
                                    }
                                    modKeyProg.rollDelay = RollDelay;
                                }

                                result = modKeyProg;
                            }

                            // resetProg marks the outcomes in which nothing is sent: no macro with
                            // steps, or a save that would push the total past 600.
                            bool resetProg = false;
                            if (result != null && result.step > 0)
                            {
                                // The key's previous mode and macro are kept so they can be put
                                // back. Mode 1 and the new macro are written before the total is
                                // counted, so the new macro is included in the count.
                                byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                                ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = result;
                                // The limit applies to the sum of steps over all keys, not just
                                // this one. When saving would pass 600, the key gets its previous
                                // mode and macro back and nothing is sent.
                                if (FullKeyProgViewModel.Instance.UpdateAllStep() > 600)
                                {
                                    resetProg = true;
                                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                                    FullKeyProgViewModel.Instance.UpdateAllStep();
                                    MessageBox.Show(Application.Current.FindResource("KeyboardErr_Prog_MaxStep").ToString(), Application.Current.FindResource("App_Name").ToString());
                                }
                                else
                                {
                                    // The key's modifier and media assignments are reset before
                                    // the macro is sent, and the key is redrawn afterwards.
                                    FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                                    FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                                    // The total that gets sent includes this key's new macro,
                                    // because SendProgData calls UpdateAllStep again after the
                                    // table was updated.
                                    SendProgData(result, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                                    FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                                }
                            }
                            else
                            {
                                resetProg = true;
                            }
                            // The level is raised back only while it is below 0. For example, an
                            // entry level of 0 drops to -1 and returns to 0 when nothing was sent,
                            // while an entry level of 1 drops to 0 and stays there.
                            if (resetProg && MainWindowViewModel.Instance.EnabledLevel < 0)
                            {
                                enterProg_LV = ++MainWindowViewModel.Instance.EnabledLevel;
                            }
                        }
                    }
                    break;
                case ProgModePageCmd.CLOSE:
                    // Marks the page closed so the next stop of a recording drops the take. If no
                    // recording is running, the flag stays set until the next OPEN.
                    isPageClosed = true;
                    this.IsEnabled = false;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    // The first step gets "0" and every later step gets TotalDelay; for example, 3
                    // steps with "50" become "0", "50", "50".
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "0";
                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay;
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
        /// 录制键盘处理
        /// </summary>
        /// <param name="timeInterval">与上一次录制的时间间隔</param>
        /// <param name="wParam">按键消息 256/260按下  257/261松开</param>
        /// <param name="hwnd">KP_LIST中的键盘键值</param>
        /// <param name="isMouse">是否为录制鼠标键</param>
        void KeyboardProc(uint timeInterval, int wParam, int hwnd, bool isMouse)
        {
            byte row, col;

            // Only the low byte of hwnd is used as a row of VK_TO_INDEX. Values past the table's
            // rows are dropped, and 255 in either column means the key has no cell, so nothing is
            // recorded.
            if ((hwnd & 0x000000FF) >= KeyList.VK_TO_INDEX.GetLength(0)) return;
            row = KeyList.VK_TO_INDEX[hwnd & 0x000000FF, 0];
            col = KeyList.VK_TO_INDEX[hwnd & 0x000000FF, 1];
            if (row == 255 || col == 255) return;

            // Invoke runs the rest synchronously on the UI thread, so the worker waits until the
            // step and the hold marks are updated.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Down and system-down messages record a press, and up and system-up messages
                // record a release; any other message records nothing.
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    // row and col are passed by ref, so the cell used below is the one
                    // EnterDetected leaves for this hwnd.
                    KeyList.EnterDetected(hwnd, ref row, ref col);
                    // A press is recorded only while the cell is held by neither key nor mouse. As
                    // a result, repeated down messages while a key stays down add one step, not
                    // many.
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                    {
                        // downCnt grows even when the macro is full, so the balance check in the
                        // IsRecording setter still counts every press.
                        this.newProg.downCnt++;
                        // Steps fill indexes 0 to 599; once all 600 are used, further events only
                        // raise the full tip.
                        if (this.newProg.step < 600)
                        {
                            this.newProg.interval[this.newProg.step] = timeInterval;
                            this.newProg.type[this.newProg.step] = 0;
                            this.newProg.keyRow[this.newProg.step] = row;
                            this.newProg.keyCol[this.newProg.step] = col;
                            this.newProg.status[this.newProg.step] = 1;

                            this.newProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }

                    // Hold marks are kept per source, key or mouse, so that the release logic
                    // below can tell which source still holds the cell.
                    if (isMouse)
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                    }
                    else
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    KeyList.EnterDetected(hwnd, ref row, ref col);
                    if (isMouse)
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                        // When the other source still holds the cell, this return ends only the
                        // dispatcher callback, so neither a release step nor upCnt is added.
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown== true) return;
                    }
                    else
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == true) return;
                    }

                    // upCnt grows even when the macro is full, so it stays comparable with
                    // downCnt.
                    this.newProg.upCnt++;
                    if (this.newProg.step < 600)
                    {
                        this.newProg.interval[this.newProg.step] = timeInterval;
                        this.newProg.type[this.newProg.step] = 0;
                        this.newProg.keyRow[this.newProg.step] = row;
                        this.newProg.keyCol[this.newProg.step] = col;
                        this.newProg.status[this.newProg.step] = 0;


                        this.newProg.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// 鼠标点击的录制
        /// </summary>
        void ClickKeyboardProc(uint timeInterval, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Clicks on the on-screen keyboard follow the same rules as KeyboardProc: state 1
                // is a press, any other value is a release, and the hold marks decide whether a
                // step is added.
                if (state == 1)
                {
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                    {
                        this.newProg.downCnt++;
                        if (this.newProg.step < 600)
                        {
                            this.newProg.interval[this.newProg.step] = timeInterval;
                            this.newProg.keyRow[this.newProg.step] = row;
                            this.newProg.keyCol[this.newProg.step] = col;
                            this.newProg.status[this.newProg.step] = 1;

                            this.newProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // The mouse mark is set after the check, so later presses on the same cell are
                    // skipped until a release clears the mark.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true) return;

                    this.newProg.upCnt++;
                    if (this.newProg.step < 600)
                    {
                        this.newProg.interval[this.newProg.step] = timeInterval;
                        this.newProg.keyRow[this.newProg.step] = row;
                        this.newProg.keyCol[this.newProg.step] = col;
                        this.newProg.status[this.newProg.step] = 0;

                        this.newProg.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// 录制鼠标点击的处理
        /// </summary>
        void MouseProc(uint timeInterval, int state, int button)
        {
            // Runs on the worker thread: the step is written directly, not through the dispatcher.
            // Neither downCnt nor upCnt changes, so mouse steps do not affect whether a take is
            // kept.
            if (this.newProg.step < 600)
            {
                this.newProg.interval[this.newProg.step] = timeInterval;
                this.newProg.type[this.newProg.step] = 1;
                this.newProg.mouseButton[this.newProg.step] = (byte)button;
                this.newProg.status[this.newProg.step] = (byte)state;
                this.newProg.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)state == 1)
                {
                    // button >> 1 picks the label: buttons 0 and 1 give label 0, 2 and 3 give
                    // label 1, and 4 and 5 give label 2.
                    labelList[(byte)button >> 1].IsMouseDown = true;
                }
                else
                {
                    labelList[(byte)button >> 1].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// Three labels filled by LoadedCmd, indexed by AppCol there and by button &gt;&gt; 1 in
        /// MouseProc.
        /// </summary>
        ProgKeyboardButton[] labelList;

        /// <summary>
        /// Rebuilds ProgList from a macro. Every caller checks step &gt; 0 first, because a macro
        /// without steps makes this method throw.
        /// </summary>
        void CreateProgList(ProgKey prog_key)
        {
            if (prog_key.step <= 0)
            {
                throw new Exception("Prog key step <= 0");
            }

            if (this.ProgList.Count > 0)
            {
                this.ProgList.Clear();
            }

            // Adds one ProgStep per recorded index, in order, built from the macro and that index.
            for (int i = 0; i < prog_key.step; i++)
            {
                this.ProgList.Add(new ProgStep(prog_key, i));
            }
        }

        /// <summary>
        /// 计算延迟
        /// </summary>
        void ProgCaluDelay()
        {
            // Turns the cumulative times taken while recording into per-step gaps. It walks
            // backwards so that each subtraction still reads the unchanged time of the step before
            // it. Index 0 keeps its recorded value. Example: [0, 100, 250, 400] becomes
            // [0, 100, 150, 150].
            for (int i = newProg.step - 1; i > 0; i--)
            {
                newProg.interval[i] = newProg.interval[i] - newProg.interval[i - 1];
            }
        }

        /// <summary>
        /// Queues packets in the connected device's send ring of 512 slots: one header with the
        /// totals and this key's settings, then one packet per step. It indexes fastConnList by
        /// conn_index, so it needs a connected device with a hidDev.
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // The total over all keys is counted after the key table was updated. For example, a
            // total of 300 is written as 0x2C in byte 4 and 0x01 in byte 5.
            ushort total_step = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = Convert.ToByte(total_step & 0xFF);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Convert.ToByte((total_step >> 8) & 0xFF);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // locked goes into the upper four bits and bit 0 is set; for example, locked 1 gives
            // 0x11.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | 0x01);
            // Step count (bytes 9 and 10), roll flag (11), combo flag (12) and roll delay (13 and
            // 14) are written only for a macro with steps.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = Convert.ToByte(prog_key.step & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = Convert.ToByte((prog_key.step >> 8) & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = Convert.ToByte(prog_key.rollDelay & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = Convert.ToByte((prog_key.rollDelay >> 8) & 0xFF);
            }
            // WaitSendBufRoom is called before the write index moves past the filled slot, and the
            // index then wraps from 511 to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int whole_cyc, left_step;

            // Any integer modulo 1 is 0, so whole_cyc becomes the step count and left_step becomes
            // 1. Each packet therefore carries one step; for example, 5 steps give 5 packets
            // numbered 0 to 4.
            if ((prog_key.step % 1) == 0)
            {
                whole_cyc = (prog_key.step / 1); left_step = 1;
            }
            else
            {
                whole_cyc = (prog_key.step / 1) + 1; left_step = (prog_key.step % 1);
            }

            // Each step packet repeats the packet count (bytes 3 and 4), its own index (5 and 6),
            // steps per packet (7), column (8), row (9) and the macro's step count (10 and 11).
            for (int i = 0; i < whole_cyc; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = Convert.ToByte(whole_cyc & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = Convert.ToByte((whole_cyc >> 8) & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = Convert.ToByte(i & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = Convert.ToByte((i >> 8) & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = Convert.ToByte(left_step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = Convert.ToByte(prog_key.step & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = Convert.ToByte((prog_key.step >> 8) & 0xFF);


                int group_len;

                // The last packet carries left_step steps and every other packet carries one; with
                // left_step 1, both cases send one step.
                if (i != (whole_cyc - 1))
                {
                    group_len = 1;
                }
                else
                {
                    group_len = left_step;
                }


                // With one step per packet, j is 0, so pos equals i and offset is 0; the step's
                // fields start at byte 12.
                for (int j = 0; j < group_len; j++)
                {
                    int pos = (i * 1 + j);
                    int offset = (j * 8);

                    // Only the low 16 bits of the interval are written, low byte first; for
                    // example, 1500 gives 0xDC then 0x05.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = Convert.ToByte(prog_key.interval[pos] & 0xFF);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = Convert.ToByte((prog_key.interval[pos] >> 8) & 0xFF);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + offset] = Convert.ToByte(prog_key.type[pos] & 0xFF);
                    // Key steps (type 0) carry column and row in bytes 17 and 18, while mouse
                    // steps (type 1) carry the button in byte 17.
                    if (prog_key.type[pos] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = Convert.ToByte(prog_key.keyCol[pos]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = Convert.ToByte(prog_key.keyRow[pos]);
                    }
                    else if (prog_key.type[pos] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = Convert.ToByte(prog_key.mouseButton[pos] & 0xFF);
                    }
                    // The press or release status recorded for the step goes into byte 19.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = Convert.ToByte(prog_key.status[pos] & 0xFF);
                }

                // The same wait-then-advance step as for the header, once per step packet.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        // 开始编程
        void ReplayProcess()
        {
            // Worker loop of the thread made in OPEN. It blocks while threadEvent is reset. While
            // the event is set, each pass handles at most one entry from each of the three rings,
            // so the sources take turns.
            while (true)
            {
                //等待一个触发信号
                threadEvent.WaitOne();

                // A local copy keeps the pass working on the same hook even if recording stops
                // and the field is cleared meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A ring is empty when its read and write indexes are equal.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only entries of type 0 are handed to KeyboardProc; an entry of any other
                        // type is still consumed by the index step below.
                        switch (hook.hookFIFO.data[hook.hookFIFO.readAddr].type)
                        {
                            case 0:
                                KeyboardProc(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                             hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                             hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                                             false);
                                break;
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ClickKeyboardProc(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The row field of this entry holds the mouse button that ProgMouseCmd wrote.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        MouseProc(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                                  hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                                  hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Sleeps 1 ms only when all three rings are empty, so a ring with entries is
                    // drained without pauses.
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

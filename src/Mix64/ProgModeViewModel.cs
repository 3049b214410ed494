/*
 * Records a macro for one key and queues it for the connected device. Turning IsRecording on
 * creates a Hook and signals a worker thread, which the OPEN page command must create first. That
 * thread drains three ring buffers (low-level key messages, HID key reports, mouse clicks) into
 * ProcessKeyInput, ProcessKeyState and ProcessMouse, and these append steps to newKey, doing UI
 * work through the Dispatcher. Turning recording off converts the timestamps to gaps and shows the
 * steps in ProgList; if the recording is empty or unbalanced, it shows oldKey, the macro loaded at
 * OPEN. SAVE writes the chosen macro into NavigationViewModel's key table and queues it as rows in
 * the device's send buffer through SendProgData.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenraDex.Helpers;
using RenraDex.UserControl;
using System.Threading;

namespace RenraDex.Keyboard.Mix64
{
    /// <summary>
    /// View model for the macro recording page: it holds the step being recorded, the list shown to
    /// the user and the worker thread that feeds recording.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance: null until the first read, and the setter can replace it.
        /// </summary>
        private static ProgModeViewModel instance = null;
        /// <summary>
        /// Rows shown in the step list, rebuilt from a ProgKey by ProgDataShow.
        /// </summary>
        private ObservableCollection<ProgStep> progList;
        private bool isMouseHookStop;
        /// <summary>
        /// 1 means roll is on; ProgModeSave copies this into the saved macro's isRoll.
        /// </summary>
        private byte isRoll;
        /// <summary>
        /// Delay used with roll; 30 is also the value IsRoll puts back when roll is turned on while
        /// this is 0.
        /// </summary>
        private ushort rollDelay = 30;
        private bool isRightMenuOpen;
        /// <summary>
        /// Text typed in the right-hand menu; APPLY_DELAY copies it to every step except the first.
        /// </summary>
        private String totalDelay = "";
        /// <summary>
        /// Set by CLOSE. The next stop of recording then neither shows nor flags the recording, and
        /// only clears this flag.
        /// </summary>
        private bool isDelayEdit;
        private bool isTipShow;
        private bool isProgFullTipShow;
        private bool isRecording;
        private RelayCommand rightMenuOpen;
        private RelayCommand progMouseCmd;

        /// <summary>
        /// Three on-screen mouse buttons, stored by their AppCol in LoadedCmd_Execute and looked up
        /// by button number shifted right by one in ProcessMouse.
        /// </summary>
        private ProgKeyboardButton[] progKeyBtn;

        /// <summary>
        /// Exists only while recording: created when IsRecording turns on and set to null when it
        /// turns off. The worker thread reads its FIFOs.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Macro taken from the key table at OPEN; it is shown again when a new recording is
        /// unusable.
        /// </summary>
        private ProgKey oldKey;
        /// <summary>
        /// Macro being recorded, created with room for 360 steps when recording starts and set to
        /// null at OPEN.
        /// </summary>
        private ProgKey newKey;

        /// <summary>
        /// Created once by HookThreadCreate on the first OPEN and never replaced here.
        /// </summary>
        private Thread hookThread;
        /// <summary>
        /// Gate for the worker thread: set while recording, reset when recording stops.
        /// </summary>
        private ManualResetEvent hookEvent;

        public static ProgModeViewModel Instance
        {
            get
            {
                // Created on first read, so later readers share that object unless the setter
                // replaces it.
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

        public ProgModeViewModel()
        {
            // The list starts empty, and both commands are bound to their Execute methods here.
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        public ObservableCollection<ProgStep> ProgList
        {
            get { return progList; }
            set { progList = value; OnPropertyChanged("ProgList"); }
        }

        public bool IsMouseHookStop
        {
            get { return isMouseHookStop; }
            set { isMouseHookStop = value; }
        }

        public byte IsRoll
        {
            get { return isRoll; }
            set
            {
                isRoll = value;
                // Turning roll on while RollDelay is 0 puts back 30; turning roll off leaves
                // RollDelay as it is.
                if (isRoll == 1)//开启断连
                {
                    if (RollDelay == 0)
                    {
                        RollDelay = 30;
                    }
                }
                OnPropertyChanged("IsRoll");
            }
        }

        public ushort RollDelay
        {
            get { return rollDelay; }
            set { rollDelay = Convert.ToUInt16(value); OnPropertyChanged("RollDelay"); }
        }

        public bool IsRightOpen
        {
            get { return isRightMenuOpen; }
            set { isRightMenuOpen = value; OnPropertyChanged("IsRightOpen"); }
        }

        public String TotalDelay
        {
            get { return totalDelay; }
            set { totalDelay = value; OnPropertyChanged("TotalDelay"); }
        }

        public bool IsTipShow
        {
            get { return isTipShow; }
            set { isTipShow = value; OnPropertyChanged("IsTipShow"); }
        }

        public bool ProgFullTipShow
        {
            get { return isProgFullTipShow; }
            set { isProgFullTipShow = value; OnPropertyChanged("ProgFullTipShow"); }
        }

        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                // Only a real change does anything, so setting false while idle (as OPEN and
                // unloading do) has no side effects.
                if (isRecording != value)
                {
                    isRecording = value;

                    if (isRecording)
                    {
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }

                        // The list, the per-key flags and newKey all start empty before any input
                        // is taken.
                        FullKeyProgViewModel.Instance.ProgFlagClear();//程序开始前统一修改程序列表

                        newKey = new ProgKey(360);

                        // The device is told that recording starts only when conn_index is not -1
                        // and that entry has a hidDev.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        hook = new Hook(HookMode.KB);

                        // hookEvent is created by HookThreadCreate, which only OPEN calls, so OPEN
                        // must run before recording starts. Setting the event lets the worker
                        // thread drain the new hook's FIFOs.
                        hookEvent.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Reset comes before the hook is cleared so the worker blocks after
                            // its current pass. The worker reads the field into a local, so a pass
                            // already running keeps its own reference.
                            hookEvent.Reset();

                            hook.HookClear();
                            hook = null;
                        }

                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        // After CLOSE (isDelayEdit true), nothing is shown and only the flag is
                        // cleared.
                        if (isDelayEdit == false)
                        {
                            // A recording is used only if it has steps and no press is left
                            // unmatched (downCnt not above upCnt). For example, 3 downs and 2 ups
                            // fall back to oldKey. ProcessDalay runs first so that the list shows
                            // gaps rather than timestamps.
                            if (newKey.step > 0 && newKey.downCnt <= newKey.upCnt)
                            {
                                ProcessDalay();
                                ProgDataShow(newKey);

                                FullKeyProgViewModel.Instance.ProgFlagInit(newKey);
                            }
                            else if (oldKey.step > 0)
                            {
                                ProgDataShow(oldKey);
                                FullKeyProgViewModel.Instance.ProgFlagInit(oldKey);
                            }
                        }
                        else
                        {
                            isDelayEdit = false;
                        }

                        // Held-key highlights and the full-list tip are cleared on every stop,
                        // whichever macro is shown.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }

                    OnPropertyChanged("IsRecording");
                }

            }
        }

        public RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set { rightMenuOpen = value; }
        }

        /// <summary>
        /// Opens the delay menu only when not recording and there are steps to edit, starting with
        /// empty text.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "";
                IsRightOpen = true;
            }
        }

        public RelayCommand ProgMouseCmd
        {
            get { return progMouseCmd; }
            set { progMouseCmd = value; }
        }

        /// <summary>
        /// Only acts while recording. The parameter is text such as "1,2", which gives state 1 and
        /// button 2. Convert.ToByte throws on text that is not a number from 0 to 255, and a
        /// missing part throws an index error.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] param = parameter.ToString().Split(',');
                byte state = Convert.ToByte(param[0]);
                byte btn = Convert.ToByte(param[1]);

                // Type 1 marks a mouse entry. The button goes in the row field, which the worker
                // passes to ProcessMouse as btn.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = btn;

                // writeAddr wraps at MAX_PROG_STEP; the worker sees the entry as soon as writeAddr
                // differs from readAddr.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// Expects a Grid whose children are all ProgKeyboardButton with AppCol from 0 to 2; any
        /// other child type makes the foreach cast throw. Ends by running OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (progKeyBtn == null)
            {
                progKeyBtn = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton btn in (parameter as Grid).Children)
            {
                progKeyBtn[btn.AppCol] = btn;
            }

            IsTipShow = false;

            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Runs the full stop sequence if recording. The list is emptied right after, so
            // whatever the stop showed does not stay.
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

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter is a ProgModePageCmd name, matched without regard to case; Enum.Parse
            // throws for unknown names.
            ProgModePageCmd pageCmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);

            switch (pageCmd)
            {
                case ProgModePageCmd.OPEN:
                    {
                        // Stops any recording before reloading; with no recording running this
                        // does nothing.
                        IsRecording = false;
                        isDelayEdit = false;
                        // oldKey is the Clone() of the stored macro at the current physical row
                        // and column. newKey stays null until recording starts, which ProgModeSave
                        // checks.
                        oldKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                        newKey = null;
                        // The list and roll settings are loaded only when the stored macro has
                        // steps; otherwise the previous IsRoll and RollDelay remain.
                        if (oldKey.step > 0)
                        {
                            ProgDataShow(oldKey);//编程列表初始化
                            IsRoll = oldKey.isRoll;
                            RollDelay = oldKey.rollDelay;
                            FullKeyProgViewModel.Instance.ProgFlagInit(oldKey);//编程列表初始化
                        }
                        // The worker thread is made once and reused for every later OPEN.
                        if (hookThread == null)
                        {
                            HookThreadCreate();
                        }

                        IsEnabled = true;
                    }
                    break;
                case ProgModePageCmd.SAVE:
                    {
                        ProgModeSave();
                    }
                    break;
                case ProgModePageCmd.CLOSE:
                    {
                        // Disables the page and marks the next stop to leave the recording
                        // unshown.
                        IsEnabled = false;
                        isDelayEdit = true;
                    }
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    {

                        // The first step's interval becomes 0 and each later step gets the same
                        // text. For example, TotalDelay "50" on four steps gives 0, 50, 50, 50.
                        if (ProgList.Count > 0)
                        {
                            ProgList[0].Interval = "0";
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
        /// Runs on the worker thread. The low byte of lParam picks a row of KeyList.VK_TO_INDEX;
        /// values past the table, or with a row or column of 0xFF, are dropped. The rest goes
        /// through Dispatcher.Invoke, which waits for the UI thread, so the FIFO entry is consumed
        /// only after its step is stored.
        /// </summary>
        private void ProcessKeyInput(uint delay, int wParam, int lParam, bool IsMouse)//编程类别处理
        {
            if ((lParam & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = KeyList.VK_TO_INDEX[lParam & 0xff, 0];
                byte col = KeyList.VK_TO_INDEX[lParam & 0xff, 1];

                if (row != 0xFF && col != 0xFF)
                {
                    Application.Current.Dispatcher.Invoke(() =>          // 子线程--> UI线程
                    {
                        if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                        {
                            KeyList.EnterDetected(lParam, ref row, ref col);
                            // A down is stored only when neither the keyboard flag nor the mouse
                            // flag for that key is set, so repeated down messages for a held key
                            // add no step.
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false
                                && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                            {
                                newKey.downCnt++;
                                // Past 360 steps nothing is stored and the full tip is shown, but
                                // downCnt still grows.
                                if (newKey.step < 360)
                                {
                                    newKey.interval[newKey.step] = delay;
                                    newKey.type[newKey.step] = 0;
                                    newKey.keyRow[newKey.step] = row;
                                    newKey.keyCol[newKey.step] = col;
                                    newKey.status[newKey.step] = 1;
                                    newKey.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // IsMouse picks which of the two flags marks the key as held.
                            if (IsMouse)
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
                            KeyList.EnterDetected(lParam, ref row, ref col);
                            // An up clears its own flag and records nothing while the other flag
                            // still holds the key. A key held from both sources stores one up, on
                            // the second release.
                            if (IsMouse)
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

                            // upCnt grows even when the list is full, so it still pairs with
                            // downCnt in the balance check at stop.
                            newKey.upCnt++;
                            if (newKey.step < 360)
                            {
                                newKey.interval[newKey.step] = delay;
                                newKey.type[newKey.step] = 0;
                                newKey.keyRow[newKey.step] = row;
                                newKey.keyCol[newKey.step] = col;
                                newKey.status[newKey.step] = 0;
                                newKey.step++;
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
        /// Handles HID key reports with the same rules as ProcessKeyInput, but row and column
        /// arrive directly. State 1 is a press and any other value a release. This path marks the
        /// key with IsMouseDown.
        /// </summary>
        private void ProcessKeyState(uint delay, byte state, byte row, byte col)//点击键盘事件处理
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 0x1)
                {
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false
                                && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                    {
                        newKey.downCnt++;
                        if (newKey.step < 360)
                        {
                            newKey.interval[newKey.step] = delay;
                            newKey.keyRow[newKey.step] = row;
                            newKey.keyCol[newKey.step] = col;
                            newKey.status[newKey.step] = 1;
                            newKey.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // Set even when no step was stored, so a second press report for a held key
                    // adds nothing.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        return;
                    }

                    newKey.upCnt++;
                    if (newKey.step < 360)
                    {
                        newKey.interval[newKey.step] = delay;
                        newKey.keyRow[newKey.step] = row;
                        newKey.keyCol[newKey.step] = col;
                        newKey.status[newKey.step] = 0;
                        newKey.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Writes newKey on the worker thread itself, unlike the key paths. Mouse steps (type 1)
        /// change neither downCnt nor upCnt, so they never affect the balance check. Only the
        /// button highlight goes through the Dispatcher.
        /// </summary>
        private void ProcessMouse(uint delay, int state, int btn)//点击鼠标事件处理
        {
            if (newKey.step < 360)
            {
                newKey.interval[newKey.step] = delay;
                newKey.type[newKey.step] = 1;
                newKey.mouseButton[newKey.step] = (byte)btn;
                newKey.status[newKey.step] = (byte)state;
                newKey.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    // Buttons map two to one screen button: btn 0 or 1 lights index 0, 2 or 3
                    // index 1, and 4 or 5 index 2.
                    progKeyBtn[(byte)btn >> 1].IsMouseDown = true;
                }
                else
                {
                    progKeyBtn[(byte)btn >> 1].IsMouseDown = false;
                }
            });
        }

        private void ProgDataShow(ProgKey prog_key)
        {
            // Rebuilds ProgList for steps 0 to step-1. Callers check step > 0 first, because an
            // empty macro throws here.
            if (prog_key.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < prog_key.step; i++)
                {
                    ProgList.Add(new ProgStep(prog_key, i));
                }
            }
            else
            {
                throw new Exception("(ProgErrorCode.NOD_DETECTED)");
            }
        }

        private void ProcessDalay()
        {
            // Recorded intervals are absolute timestamps; walking backwards turns each one into
            // the gap since the step before it, so every subtraction still reads an untouched
            // earlier value. Example: stamps 0, 100, 250, 400 become 0, 100, 150, 150. Entry 0
            // is left as recorded.
            for (int i = newKey.step - 1; i > 0; i--)
            {
                newKey.interval[i] -= newKey.interval[i - 1];
            }
        }

        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Queues one header row, then one row per step, in the device's sendBuf, a ring of 512
            // rows; conn_index must not be -1, which ProgModeSave checks. Header bytes 0 and 1 are
            // 8 and 3, bytes 4-5 hold the all-key step total from UpdateAllStep, and bytes 6-7 the
            // row and column.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            ushort keyboard_step = FullKeyProgViewModel.Instance.UpdateAllStep();
            // Multi-byte values go low byte first; for example, a total of 300 gives 0x2C then
            // 0x01.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(keyboard_step);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(keyboard_step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(1);//index

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Byte 8 puts the key's locked value in the high four bits and 1 in the low four.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row,phy_col].locked << 4) | (1));

            // Step count (bytes 9-10), roll flag (11) and roll delay (13-14) are written only when
            // the macro has steps.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)(prog_key.step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(prog_key.rollDelay);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }

            // Advancing writeAddr publishes the row; it wraps at 512.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int payload_cnt;
            int last_payload;
            // Any integer modulo 1 is 0, so the first branch is the one taken: one step per row,
            // payload_cnt equals step and last_payload is 1. Five steps give five rows of one step
            // each.
            if ((prog_key.step % 1) == 0)
            {
                payload_cnt = prog_key.step / 1;
                last_payload = 1;
            }
            else
            {
                payload_cnt = prog_key.step / 1 + 1;
                last_payload = prog_key.step % 1;
            }

            for (int i = 0; i < payload_cnt; i++)
            {
                // Step row: byte 1 is 4, byte 2 the command, bytes 3-4 the row count, bytes 5-6
                // this row's index, byte 7 last_payload, then column, row and the step count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(prog_cmd);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(payload_cnt);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(payload_cnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(last_payload);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                int payload_length;
                if (i != payload_cnt - 1)
                {
                    payload_length = 1;
                }
                else
                {
                    payload_length = last_payload;
                }

                // Each step takes 8 bytes from offset 12: interval low and high at 12-13, type at
                // 16, key column and row or mouse button at 17-18, status at 19. Only the low 16
                // bits of the interval are sent.
                for (int j = 0; j < payload_length; j++)
                {
                    int data_block = i * 1 + j;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + j * 8] = (byte)(prog_key.interval[data_block]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + j * 8] = (byte)(prog_key.interval[data_block] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + j * 8] = prog_key.type[data_block];

                    // Type 0 sends the key position and type 1 the mouse button; any other type
                    // sends only interval, type and status.
                    if (prog_key.type[data_block] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + j * 8] = prog_key.keyCol[data_block];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + j * 8] = prog_key.keyRow[data_block];
                    } else if (prog_key.type[data_block] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + j * 8] = prog_key.mouseButton[data_block];
                    }

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + j * 8] = prog_key.status[data_block];
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private void ProgModeSave()
        {
            // Acts only with a device (conn_index not -1). EnabledLevel is lowered first and
            // raised again here only when nothing is sent, so after a send the decrement stays.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey key = null;

                // A new recording is used when it has steps and no unmatched press. Its RollDelay
                // is raised to at least 1 whether roll is on or not.
                if (newKey != null && newKey.step > 0 && newKey.downCnt <= newKey.upCnt)
                {
                    newKey.isRoll = IsRoll;

                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    newKey.rollDelay = RollDelay;

                    key = newKey;
                }
                else if (oldKey != null && oldKey.step > 0)
                {
                    oldKey.isRoll = IsRoll;

                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        oldKey.rollDelay = RollDelay;
                    }

                    key = oldKey;
                }

                bool IsPromptSaveProperly = false;

                if (key != null && key.step > 0)
                {
                    // The old mode and macro are kept so the table can be restored if the total is
                    // too large.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    // Mode 1 and the macro are written into the table first, and only then is
                    // UpdateAllStep asked for the total.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = key;

                    // The limit of 360 steps covers every key together; exceeding it puts the
                    // key's previous mode and macro back and nothing is sent.
                    if (FullKeyProgViewModel.Instance.UpdateAllStep() > 360)
                    {
                        IsPromptSaveProperly = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show("The total number of macro steps exceeds the limit.", "Tip");
                    }
                    else
                    {
                        // Key_ModReset and Key_MediaReset run for the key before SendProgData
                        // queues the macro with PROG_SINGE_SET, and ReloadKey follows.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                        SendProgData(key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);

                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    // No macro with steps: nothing is sent, and EnabledLevel is given back below.
                    IsPromptSaveProperly = true;
                }
                // The level is raised back only if it is below 0.
                if (IsPromptSaveProperly == true
                    && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        private void HookThreadCreate()
        {
            // Starting unsignaled keeps the new thread blocked until recording sets the event; the
            // thread runs at Highest priority.
            hookEvent = new ManualResetEvent(false);//创建一个手动重置的ManualResetEvent实例并设置初始值为false
            hookThread = new Thread(new ThreadStart(HookMessageConvey));
            hookThread.Priority = ThreadPriority.Highest;
            hookThread.Start();
        }

        private void HookMessageConvey()
        {
            // Never returns. Each pass waits on hookEvent, then handles at most one entry from
            // each FIFO in turn: low-level key messages, HID key reports, mouse clicks. It sleeps
            // 1 ms only when all three are empty, so a busy buffer is drained without pause.
            while (true)
            {
                hookEvent.WaitOne();//收到一个信号stop为false则停止工作

                // Local copy keeps the hook referenced for this pass even if IsRecording clears
                // the field meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    //LowLevelHooks KeyBoard
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries carry a window message in wParam and key data in hwnd,
                        // which is passed on as lParam.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            ProcessKeyInput(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                            hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                            hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            for(; ; )
                            {
                                
                            }
                        }

                        // readAddr advances only after the entry is handled and wraps at
                        // MAX_PROG_STEP, the same as writeAddr.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    //HID KeyBoard
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ProcessKeyState(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    //HID Mouse
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The mouse FIFO's row field carries the button number, as written by
                        // ProgMouseCmd_Execute.
                        ProcessMouse(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);

                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr
                        && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr
                        && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

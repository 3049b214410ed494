/*
 * Records a macro for one combination-key slot from the keyboard hook and from clicks on the
 * on-screen keyboard and mouse buttons. It shows the macro as an editable step list and sends it
 * to the connected HID device. PageCmd OPEN loads the slot's stored macro into progPage and starts
 * one background thread the first time. Setting IsRecording to true creates a Hook and releases
 * that thread, which drains three circular FIFOs into progInten, mostly through the UI dispatcher.
 * Setting it to false stops the hook, turns progInten's times into gaps and rebuilds ProgList.
 * SAVE checks the total step budget before writing packets into the device's send buffer.
 */
using RenraDex.UserControl;
using System;
using System.Threading;
using System.Windows.Controls;

namespace RenraDex.Keyboard.Mix96
{
    /// <summary>
    /// One shared instance is reached through Instance, and other view models use the same pattern
    /// (NavigationViewModel, ComboKeyProgViewModel, CBKTrigViewModel). Per-key held flags live in
    /// ComboKeyProgViewModel.Instance.pkb, and the slot being edited is
    /// ComboKeyProgViewModel.Instance.new_cbk_index.
    /// </summary>
    public class CBKProgViewModel : Helpers.ViewModelBase
    {
        private static CBKProgViewModel instance = null;
        /// <summary>
        /// Created on the first get when nothing is assigned. The setter can replace or clear it,
        /// and a later get then builds a fresh one.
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
            set => instance = value;
        }

        /// <summary>
        /// Non-null only while recording. The event thread and ProgMouseCmd_Execute both test it
        /// before they touch its FIFOs.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Copy of the slot's stored macro, made on OPEN, or an empty ProgKey. It is shown again
        /// when a recording is discarded, and it is saved when nothing new was recorded.
        /// </summary>
        private ProgKey progPage;
        /// <summary>
        /// Recording buffer created with room for 360 steps each time recording starts. OPEN sets
        /// it to null, so every reader except the recording callbacks checks it first.
        /// </summary>
        private ProgKey progInten;
        /// <summary>
        /// Started once by mre_init and reused by every later page open. It is gated by mre instead
        /// of being restarted.
        /// </summary>
        private Thread eventThread;
        private ManualResetEvent mre;
        /// <summary>
        /// Set by CLOSE so the next stop of recording skips rebuilding the list. That stop clears
        /// it again.
        /// </summary>
        private bool pageclose;

        public CBKProgViewModel()
        {
            ProgList = new System.Collections.ObjectModel.ObservableCollection<ProgStep>();

            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
            // Both commands use the same RelayCommand wrapper. ProgMouseCmd expects a "state,row"
            // string parameter.
            ProgMouseCmd = new Helpers.RelayCommand(ProgMouseCmd_Execute);
        }

        private System.Collections.ObjectModel.ObservableCollection<ProgStep> progList;
        public System.Collections.ObjectModel.ObservableCollection<ProgStep> ProgList
        {
            get => progList;
            set
            {
                progList = value;
                OnPropertyChanged("ProgList");
            }
        }

        /// <summary>
        /// 关闭键盘hook开关
        /// </summary>
        public bool IsMouseHookStop { get; set; }
        /// <summary>
        /// 1-Roll 0-not roll default 0
        /// </summary>
        private byte isroll = 0;
        /// <summary>
        /// Storing 1 raises a zero RollDelay to 30, so turning roll on never leaves a zero delay.
        /// Other values are stored without checks.
        /// </summary>
        public byte IsRoll
        {
            get => isroll;
            set
            {
                isroll = value;

                if (isroll == 1)
                {
                    if (RollDelay == 0) { RollDelay = 30; }
                }

                OnPropertyChanged("IsRoll");
            }
        }
        ushort rollDelay = 30;
        public ushort RollDelay
        {
            get => rollDelay;
            set
            {
                rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        bool isRightOpen;
        public bool IsRightOpen
        {
            get => isRightOpen;
            set
            {
                isRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }
        /// <summary>
        /// Kept as text because it is copied straight into each ProgStep.Interval by APPLY_DELAY.
        /// RightMenuOpen resets it to "0".
        /// </summary>
        string totalDelay = "0";
        public string TotalDelay
        {
            get => totalDelay;
            set
            {
                totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        bool isTipShow = false;
        /// <summary>
        /// loaded update
        /// </summary>
        public bool IsTipShow
        {
            get => isTipShow;
            set
            {
                isTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }

        bool progFullTipShow;
        /// <summary>
        /// Raised by any recording callback that finds progInten already holding 360 steps. It is
        /// cleared whenever recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get => progFullTipShow;
            set
            {
                progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }

        private bool isRecording = false;
        public bool IsRecording
        {
            get => isRecording;
            set
            {
                // Only a real change runs either branch. The false branch therefore always follows
                // a true one, and that true branch created progInten.
                if (isRecording != value)
                {
                    isRecording = value;

                    if (isRecording)
                    {
                        if (ProgList.Count > 0)
                        {
                            // Starting a new recording wipes the visible list. progPage is kept,
                            // so a discarded take can still restore it.
                            ProgList.Clear();
                        }

                        progInten = new ProgKey(360);
                        // The device command is sent only when conn_index selects a connection
                        // entry that has a hidDev.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // The hook must exist before mre.Set. Otherwise the released event thread
                        // would read a null field and loop without its 1 ms sleep, because that
                        // sleep sits inside the null check.
                        hook = new Hook(HookMode.KB);
                        mre.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // mre is reset before the hook is cleared. The thread then blocks at
                            // its next WaitOne, and a pass already running keeps its own local
                            // copy of the old hook.
                            mre.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        if (!pageclose)
                        {
                            // The new take is used only if it has steps and every press has a
                            // release (downCnt <= upCnt). For example, stopping while A is still
                            // held gives downCnt 1 and upCnt 0, so the list falls back to progPage
                            // if that has steps.
                            if (progInten.step > 0 && progInten.downCnt <= progInten.upCnt)
                            {
                                // The conversion has to run before the list is built so each
                                // ProgStep sees gaps. progInten keeps those gaps afterwards, and
                                // that is what ProgSave sends.
                                ProgSpanProcess();
                                UpdateProgListFromKey(progInten);
                            }
                            else if (progPage.step > 0)
                            {
                                UpdateProgListFromKey(progPage);
                            }
                        }
                        else
                        {
                            pageclose = false;
                        }

                        // This runs on every stop, including a stop after CLOSE, and it hides the
                        // "full" tip for the next take.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }

                    OnPropertyChanged("IsRecording");
                }
            }
        }
        public Helpers.RelayCommand RightMenuOpen { get; set; }
        /// <summary>
        /// parameter pgrid list selected item 
        /// </summary>
        /// <param name="parameter"></param>
        public void RightMenuOpen_Execute(object parameter)
        {
            // The delay menu opens only for a finished, non-empty list. TotalDelay starts at "0"
            // each time the menu is opened.
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }
        public Helpers.RelayCommand ProgMouseCmd { get; set; }
        /// <summary>
        /// parameter : keycolo - scancode , 
        /// </summary>
        /// <param name="parameter"></param>
        public void ProgMouseCmd_Execute(object parameter)
        {
            // Ignored unless recording. The parameter is split on commas: the first field is the
            // state and the second is the button row. For example, "1,2" queues a press of row 2.
            if (hook != null)
            {
                string[] sep = parameter.ToString().Split(',');
                byte state = Convert.ToByte(sep[0]);
                byte row = Convert.ToByte(sep[1]);

                // Entries are written in place at writeAddr, and writeAddr is advanced afterwards
                // with a wrap at MAX_PROG_STEP. The event thread treats read == write as empty and
                // passes each entry to SetMouseProg.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        UserControl.ProgKeyboardButton[] progsKeyboard;
        /// <summary>
        /// The controls are kept so SetMouseProg can light them up. The foreach casts every Grid
        /// child to ProgKeyboardButton, and each AppCol must be 0 to 2 to fit the three-slot array.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            //加载页面成功后将keyboard控件获取
            if (progsKeyboard == null)
            {
                progsKeyboard = new ProgKeyboardButton[3];
            }

            foreach (ProgKeyboardButton kc in (parameter as Grid).Children)
            {
                progsKeyboard[kc.AppCol] = kc;
            }

            IsTipShow = false;
            // Opening always goes through OPEN after the controls are stored, so the event thread
            // and the initial state are set up before any recording starts.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Stops recording first, so the hook and device command are undone before the list and the
        /// roll setting are reset.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;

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
        }

        /// <summary>
        /// The command string is parsed case-insensitively into ProgModePageCmd. A string that
        /// names no member makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    {
                        // Forcing recording off comes before progInten is set to null. The false
                        // branch reads progInten, so this order matters.
                        IsRecording = false;
                        pageclose = false;
                        // Only a slot already in PROG mode with at least one step is cloned. Any
                        // other slot starts from an empty ProgKey.
                        if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG
                            && NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                        {
                            progPage = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                        }
                        else
                        {
                            progPage = new ProgKey();
                        }
                        progInten = null;

                        if ((progPage != null) && (progPage.step > 0))
                        {
                            UpdateProgListFromKey(progPage);
                            IsRoll = progPage.isRoll;
                            RollDelay = progPage.rollDelay;
                        }

                        // mre_init must run before IsRecording can become true, because the true
                        // branch calls mre.Set. The thread is created only once.
                        if (eventThread == null)
                        {
                            mre_init();
                        }

                        IsEnabled = true;

                        // An empty slot starts recording at once. A slot that already has a macro
                        // waits for the user.
                        if (ProgList.Count == 0)
                        {
                            IsRecording = true;
                        }
                    }; break;
                case ProgModePageCmd.SAVE:
                    {
                        ProgSave();
                    }; break;
                case ProgModePageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        // This marks only the upcoming stop as a close. The stop itself comes from
                        // a later IsRecording = false, for example in UnloadedCmd_Execute.
                        pageclose = true;
                    }; break;
                case ProgModePageCmd.APPLY_DELAY:
                    {
                        if (ProgList.Count > 0)
                        {
                            // The first step always gets 0 and every later step gets the same
                            // TotalDelay. For example, with three steps and "50", the result is 0,
                            // 50, 50.
                            ProgList[0].Interval = "0";
                            for (int i = 1; i < ProgList.Count; i++)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }

                        IsRightOpen = false;
                    }; break;
                case ProgModePageCmd.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                    }; break;
            }
        }

        #region 监听键盘动作
        /// <summary>
        /// 监听有效键盘
        /// </summary>
        /// <param name="delay"></param>
        /// <param name="state"></param>
        /// <param name="vkcode"></param>
        /// <param name="fromMouse"></param>
        private void CallBack_MouseKey(uint delay, int state, int vkcode, bool fromMouse)
        {
            // Runs on the event thread for each hooked key event. Only the low byte of vkcode
            // indexes VK_TO_INDEX, and codes past the table's first dimension are dropped.
            if ((vkcode & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = KeyList.VK_TO_INDEX[(vkcode & 0xFF), 0];
                byte col = KeyList.VK_TO_INDEX[(vkcode & 0xFF), 1];

                // A row or column of 0xFF marks a virtual key with no position on this keyboard,
                // so the event is ignored.
                if (row != 0xFF && col != 0xFF)
                {
                    // Invoke waits for the UI thread. The step append and the held flags therefore
                    // run there, one event at a time, in FIFO order.
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        switch (state)
                        {
                            #region WM_KEYDOWN
                            // Key down and system key down are handled alike, and so are the two
                            // key-up messages below.
                            case Hook.WM_KEYDOWN:
                            case Hook.WM_SYSKEYDOWN:
                                {
                                    // A down event counts only when the key is not already held by
                                    // either the physical key or an on-screen click. This keeps
                                    // auto-repeat and double sources from adding extra presses.
                                    // EnterDetected may replace row and col, so the held check,
                                    // the flags and the stored step all use the adjusted position.
                                    KeyList.EnterDetected(vkcode, ref row, ref col);
                                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                    {
                                        // downCnt grows even when the buffer is full, so the press
                                        // and release balance used by the stop and save checks
                                        // still counts presses that were not stored.
                                        progInten.downCnt++;
                                        if (progInten.step < 360)
                                        {
                                            // Type 0 marks a keyboard step and status 1 marks a
                                            // press. The interval holds the delay passed in from
                                            // the hook FIFO.
                                            progInten.interval[progInten.step] = delay;
                                            progInten.type[progInten.step] = 0;
                                            progInten.keyRow[progInten.step] = row;
                                            progInten.keyCol[progInten.step] = col;
                                            progInten.status[progInten.step] = 1;
                                            progInten.step++;
                                        }
                                        else
                                        {
                                            ProgFullTipShow = true;
                                        }
                                    }

                                    // The flag is set after the check, for a held key as well. A
                                    // second source pressing an already-held key only marks that
                                    // source.
                                    if (fromMouse)
                                    {
                                        ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                                    }
                                    else
                                    {
                                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                                    }

                                }; break;
                            #endregion
                            case Hook.WM_KEYUP:
                            case Hook.WM_SYSKEYUP:
                                {
                                    KeyList.EnterDetected(vkcode, ref row, ref col);
                                    // Only this source's flag is cleared. If the other source
                                    // still holds the key, the method leaves without recording a
                                    // release, so one up step is stored only when both sources
                                    // have let go.
                                    if (fromMouse)
                                    {
                                        ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                        if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                        if (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                        {
                                            break;
                                        }
                                    }

                                    // Like downCnt, upCnt counts releases even past the 360-step
                                    // limit.
                                    progInten.upCnt++;
                                    if (progInten.step < 360)
                                    {
                                        progInten.interval[progInten.step] = delay;
                                        progInten.type[progInten.step] = 0;
                                        progInten.keyRow[progInten.step] = row;
                                        progInten.keyCol[progInten.step] = col;
                                        progInten.status[progInten.step] = 0;
                                        progInten.step++;
                                    }
                                    else
                                    {
                                        ProgFullTipShow = true;
                                    }
                                }; break;
                        }

                    });
                }
            }
        }

        /// <summary>
        /// 侦测Colume动作
        /// </summary>
        /// <param name="delay"></param>
        /// <param name="state"></param>
        /// <param name="colume"></param>
        private void CallBack_ColumeKey(uint delay, byte state, byte row, byte col)
        {
            // Handles clicks on the on-screen key buttons, which arrive with a row and column
            // already resolved. They use the IsMouseDown flag, while physical keys use IsKeyDown.
            App.Current.Dispatcher.Invoke(() =>
            {
                // State 1 is a press. Any other value is treated as a release.
                if (state == 1)
                {
                    // A press is stored only if neither source already holds that key, the same
                    // rule as for hooked keys.
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        progInten.downCnt++;
                        if (progInten.step < 360)
                        {
                            // The step's type entry is not written here and keeps whatever the
                            // ProgKey holds at that index.
                            progInten.interval[progInten.step] = delay;
                            progInten.keyRow[progInten.step] = row;
                            progInten.keyCol[progInten.step] = col;
                            progInten.status[progInten.step] = 1;
                            progInten.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }

                    }

                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    // The click's flag is cleared first. If the physical key is still down, the
                    // release is not recorded.
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        return;
                    }

                    progInten.upCnt++;
                    if (progInten.step < 360)
                    {
                        progInten.interval[progInten.step] = delay;
                        progInten.keyRow[progInten.step] = row;
                        progInten.keyCol[progInten.step] = col;
                        progInten.status[progInten.step] = 0;
                        progInten.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// 更新按键宏列表(MSD按键驱动模式)
        /// </summary>
        /// <param name="pk"></param>
        private void UpdateProgListFromKey(ProgKey pk)
        {
            // Callers check step > 0 before calling. A step count of zero throws with the
            // load-failure message instead of leaving the list empty.
            if (pk.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                // One ProgStep is made per stored step, with its index in pk, in step order.
                for (int i = 0; i < pk.step; i++)
                {
                    ProgList.Add(new ProgStep(pk, i));
                }
            }
            else
            {
                throw new Exception(Multiple_Language.StorageLoadFail);
            }
        }

        /// <summary>
        /// progInten 使用宏智能录制器
        /// 寻找开始VK_CTRL开始的动作
        /// </summary>
        private void ProgSpanProcess()
        {
            // Turns absolute timestamps into gaps between steps. It walks backwards so each
            // subtraction still reads the absolute value of the step before; going forwards would
            // subtract an already-converted gap. Entry 0 is never changed. Example: 100,
            // 250, 400 becomes 100, 150, 150.
            for (int i = progInten.step - 1; i > 0; i--)
            {
                progInten.interval[i] = progInten.interval[i] - progInten.interval[i - 1];
            }
        }
        #endregion

        /// <summary>
        /// 发送宏数据
        /// </summary>
        /// <param name="prog_key"></param>
        /// <param name="index"></param>
        /// <param name="cbk_cmd"></param>
        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            // Writes packets straight into the active connection's send buffer. It relies on
            // conn_index naming an entry with a hidDev, and ProgSave checks only that conn_index
            // is not -1. cnt_step is the step total across all slots, taken from UpdateCntStep.
            ushort cnt_step = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Pages 1 and 2 each carry three of the slot's six trigger keys. Byte 0 is 8, byte 1
            // is 13, byte 2 is the page number, bytes 3 and 4 hold cnt_step low then high, and
            // byte 6 holds the slot index.
            for (byte i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13; //macro
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(cnt_step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt_step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                // For i = 0 the loop covers trig_key[0..2] and for i = 1 it covers trig_key[3..5],
                // so the < 6 test holds in both packets.
                for (int trigIndex = i * 3; trigIndex < i * 3 + 3; trigIndex++)
                {
                    if (trigIndex < 6)
                    {
                        // Each trigger key takes four bytes, low byte first, starting at 8, 12 and
                        // 16. For example, 0x00000104 is written as 04 01 00 00.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (trigIndex - i * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[trigIndex];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (trigIndex - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[trigIndex] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (trigIndex - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[trigIndex] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (trigIndex - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[trigIndex] >> 24);
                    }
                }
                // A packet is one row of the 512-row circular buffer. The index wraps, so row 511
                // is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            //发送页码为 3
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            // Page 3 carries the slot header. It repeats cnt_step, adds key_cnt at byte 5, and
            // adds the slot index, is_actived and mode at bytes 6 to 8.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt_step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt_step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            // The mode sent is the one stored in the slot when this runs. ProgSave's path calls
            // UpdatePageNewCBKFromRecord first, and that copies the mode from cur_cbk.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;

            // The step count, roll flag and roll delay are filled in only when the macro has
            // steps. Byte 12 is not written.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)(prog_key.step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(prog_key.rollDelay);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int total_page;
            int remin_page;
            // With a page size of one, the remainder is always zero. So total_page equals step and
            // remin_page is 1. For example, 5 steps give five packets with one step each.
            if (prog_key.step % 1 == 0)
            {
                total_page = prog_key.step / 1;
                remin_page = 1;
            }
            else
            {
                total_page = prog_key.step / 1 + 1;
                remin_page = prog_key.step % 1;
            }
            // Step packets use byte 1 = 14 and byte 2 = cbk_cmd. They carry the page count at
            // bytes 3-4, the page index at 5-6, the last-page fill at 7, the slot at 8 and the
            // step count at 10-11.
            for (int i = 0; i < total_page; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 14;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)total_page;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(total_page >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)remin_page;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                // Every page holds one step, because both choices equal 1 here. The inner loop
                // therefore runs once with j = 0.
                int pageMaxNum = (i != total_page - 1) ? 1 : remin_page;
                for (int j = 0; j < pageMaxNum; j++)
                {
                    // jIdx = i + j matches the step index only because each page holds one step.
                    int jIdx = i + j;
                    int jByteIdx = j * 8;
                    // Only the low 16 bits of each interval are sent, at bytes 12 and 13. For
                    // example, 70000 ms arrives as 4464.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + jByteIdx] = (byte)prog_key.interval[jIdx];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + jByteIdx] = (byte)(prog_key.interval[jIdx] >> 8);
                    // Byte 16 is the step type. A keyboard step (0) sends column then row in bytes
                    // 17 and 18, and a mouse step (1) sends its button in byte 17.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + jByteIdx] = prog_key.type[jIdx];
                    if (prog_key.type[jIdx] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + jByteIdx] = prog_key.keyCol[jIdx];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + jByteIdx] = prog_key.keyRow[jIdx];
                    }
                    else if (prog_key.type[jIdx] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + jByteIdx] = prog_key.mouseButton[jIdx];
                    }
                    // The status, press (1) or release (0) as stored when recording, goes in byte
                    // 19 for every step type.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + jByteIdx] = prog_key.status[jIdx];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 暂时存储当前录制的宏步骤
        /// </summary>
        private void UpdatePageNewCBKFromRecord()
        {
            // The trigger array is cloned, so later edits in CBKTrigViewModel do not change the
            // saved slot.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            // This overwrites the PROG mode that ProgSave set just before. The slot and the
            // packets carry cur_cbk's mode.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            // A balanced recording replaces the slot's macro with a copy. Otherwise the slot keeps
            // the macro ProgSave stored, which is progPage.
            if (progInten != null && progInten.step > 0 && progInten.downCnt <= progInten.upCnt)
            {
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = progInten.Clone();
            }
        }

        /// <summary>
        /// 保存/更新当前录制的宏 
        /// </summary>
        private void ProgSave()
        {
            // Does nothing without a selected connection. This also keeps EnabledLevel unchanged.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The level is lowered before validation. It is raised again below only on the
                // invalid path, and only while it is negative, so a successful save leaves the
                // decrement in place here.
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey pk = null;
                // A fresh balanced recording takes priority over the macro loaded on OPEN.
                if ((progInten != null) && (progInten.step > 0) && (progInten.downCnt <= progInten.upCnt))
                {
                    progInten.isRoll = IsRoll;
                    // A recorded macro always gets a roll delay of at least 1, whether or not roll
                    // is on. RollDelay is raised too, so the UI shows the clamped value.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }

                    progInten.rollDelay = RollDelay;

                    pk = progInten;
                }
                else if ((progPage != null) && (progPage.step > 0))
                {
                    progPage.isRoll = IsRoll;

                    // For the loaded macro, the roll delay is replaced only when roll is on. With
                    // roll off, the stored delay is kept.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        progPage.rollDelay = RollDelay;
                    }

                    pk = progPage;
                }

                bool isNotValid = false;
                if (pk != null && pk.step > 0)
                {
                    // The old mode and macro are kept so the slot can be rolled back if the new
                    // macro does not fit.
                    KEY_MODE oldMode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog;
                    //在配置列 中指向录制genre宏
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    //将config中的内容更新为prog实例
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = pk;
                    // The step total across all macros, including this one, is checked after it is
                    // assigned. Over 360, the combination gets its previous mode and macro back
                    // instead of being sent.
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 360)
                    {
                        isNotValid = true;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = oldMode;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = oldProg;
                        // The total is recomputed after the rollback, so the step count reflects
                        // the restored macro again.
                        ComboKeyProgViewModel.Instance.UpdateCntStep();
                        System.Windows.MessageBox.Show(Multiple_Language.ProgStepFull, Multiple_Language.WarningTitle);
                    }
                    else
                    {
                        // These resets and the record copy happen before the send, so SendProgData
                        // reads the final slot state.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        UpdatePageNewCBKFromRecord();
                        //发送数据
                        SendProgData(pk, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                        // The visible combination list is refreshed only after the packets are
                        // queued.
                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }
                }
                else
                {
                    isNotValid = true;
                }

                // Covers both the over-limit case and the case where there was nothing to save.
                if (isNotValid)
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }
        #region events

        /// <summary>
        /// 创建事件onHook
        /// </summary>
        private void mre_init()
        {
            // The event starts unsignaled, so the new thread blocks until recording first begins.
            mre = new ManualResetEvent(false);
            // The thread runs OperateMouseKey at the highest priority, so queued hook events are
            // drained promptly.
            eventThread = new Thread(OperateMouseKey);
            eventThread.Priority = ThreadPriority.Highest;
            eventThread.Start();
        }

        /// <summary>
        /// hook event 线程
        /// </summary>
        private void OperateMouseKey()
        {
            // The loop has no exit condition. When recording stops, the thread just waits on mre.
            while (true)
            {
                // This blocks while recording is off. While mre is set, the call returns at once
                // and the loop keeps polling.
                mre.WaitOne();
                //loop
                Hook hook = this.hook;
                // The field is read once per pass into a local, so IsRecording clearing it
                // mid-pass does not affect this pass.
                if (hook != null)
                {
                    // Each FIFO is a ring that is empty when its read and write indexes match. At
                    // most one entry is taken from each ring per pass, so the three sources take
                    // turns.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // Hook entries of type 0 pass wParam as the message state and hwnd as
                            // the virtual-key code. They are marked as not from the mouse.
                            CallBack_MouseKey(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            for (; ; ) ;    //this should never be reach
                        }
                        // The read index moves only after the callback has finished. Because
                        // Invoke is synchronous, the entry is fully handled by then.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // On-screen key clicks already carry their row and column, so they go to
                        // CallBack_ColumeKey without a table lookup.
                        CallBack_ColumeKey(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The row field holds the mouse button number recorded by
                        // ProgMouseCmd_Execute.
                        SetMouseProg(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The thread sleeps 1 ms only when all three rings are empty, so a burst of
                    // events is drained without pauses.
                    if ((hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr)
                        && (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr)
                        && (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr))
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }

        /// <summary>
        /// 设置鼠标动作
        /// </summary>
        /// <param name="delay"></param>
        /// <param name="state"></param>
        /// <param name="row"></param>
        private void SetMouseProg(uint delay, int state, int row)
        {
            // The step is written on the event thread. Only the button highlight below goes
            // through the dispatcher. Type 1 marks a mouse step, and its button number is stored
            // in mouseButton.
            if (progInten.step < 360)
            {
                progInten.interval[progInten.step] = delay;
                progInten.type[progInten.step] = 1;
                progInten.mouseButton[progInten.step] = (byte)row;
                progInten.status[progInten.step] = (byte)state;
                progInten.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            // The highlight changes even when the step was not stored because the buffer is full.
            App.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)state == 1)
                {
                    // Button numbers map two to a control: 0-1 to slot 0, 2-3 to slot 1 and 4-5 to
                    // slot 2. For example, row 3 shifted right by one selects progsKeyboard[1].
                    progsKeyboard[(byte)row >> 1].IsMouseDown = true;
                }
                else
                {
                    progsKeyboard[(byte)row >> 1].IsMouseDown = false;
                }
            });
        }

        #endregion
    }
}

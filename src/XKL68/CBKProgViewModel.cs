/*
 * Records a keyboard and mouse macro while a Hook is active, shows the captured steps as a list,
 * and on save writes the macro into the shared combo-key table and queues it as packets into the
 * connected HID device's send ring buffer. Opening the page loads a clone of the stored macro into
 * curProg, starts one worker thread, and starts recording when the list is empty. While recording,
 * the worker thread drains the hook's three FIFOs into KeyboardProc, ClickKeyBoardProc and
 * MouseProc, which append steps to prog_key. Stopping recording turns cumulative delays into
 * per-step gaps and refills ProgList. The UI thread and the worker share prog_key, hook and
 * waitHandle, so waitHandle must exist before IsRecording is first set to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading;
using RenraDex.UserControl;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.XKL68
{
    /// <summary>
    /// XKL68的宏编程的业务逻辑相关
    /// </summary>
    public class CBKProgViewModel : ViewModelBase
    {
        #region 单例

        /// <summary>
        /// Backing field for the lazily created shared instance; the Instance setter can replace
        /// it.
        /// </summary>
        private static CBKProgViewModel instance = null;

        /// <summary>
        /// Creates the view model on the first get and returns that same object afterwards, unless
        /// something assigns a different one through the setter.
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
            set { instance = value; }
        }
        #endregion

        #region 字段

        /// <summary>
        /// Standard Win32 keyboard message identifiers, compared against the wParam values taken
        /// from the hook FIFO in KeyboardProc.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Number of steps packed into each step packet by SendProgData; with the value 1, every
        /// packet carries exactly one step.
        /// </summary>
        private const int CBK_SET_N = 1;

        /// <summary>
        /// Three on-screen mouse buttons, filled by LoadedCmd_Execute at the index given by each
        /// button's AppCol and highlighted by MouseProc.
        /// </summary>
        private ProgKeyboardButton[] BnearyButtonArr;
        /// <summary>
        /// Non-null only between the start and stop of a recording; the worker thread and
        /// ProgMouseCmd_Execute both test it before touching its FIFOs.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working copy of the macro stored for the selected combo key, or an empty ProgKey; it is
        /// used when no new recording has steps.
        /// </summary>
        private ProgKey curProg;
        /// <summary>
        /// Macro being captured by the current recording, created with room for 600 steps; OPEN
        /// sets it to null until recording starts.
        /// </summary>
        private ProgKey prog_key;
        /// <summary>
        /// Worker thread that drains the hook FIFOs; it is created once, on the first OPEN, and
        /// then reused.
        /// </summary>
        private Thread progThread;
        /// <summary>
        /// Gate for the worker loop: set while recording so the loop runs, reset when recording
        /// stops so the loop blocks at WaitOne.
        /// </summary>
        private ManualResetEvent waitHandle;
        /// <summary>
        /// Set by CLOSE so that the next stop of recording throws away the capture instead of
        /// turning it into list rows; that stop, or the next OPEN, clears it.
        /// </summary>
        private bool isFromPageClose = false;

        #endregion

        #region 属性

        /// <summary>
        /// Rows shown to the user, one ProgStep per macro step, rebuilt from scratch by
        /// ProgData2ProgList.
        /// </summary>
        private ObservableCollection<ProgStep> prog_list;
        public ObservableCollection<ProgStep> ProgList
        {
            set
            {
                prog_list = value;
                RaisePropertyChanged("ProgList");
            }
            get { return prog_list; }
        }

        /// <summary>
        /// Plain flag with no change notification; nothing in this class reads it.
        /// </summary>
        private bool is_mouse_hook_stop = false;

        public bool IsMouseHookStop
        {
            get { return is_mouse_hook_stop; }
            set { is_mouse_hook_stop = value; }
        }


        /// <summary>
        /// 0 or 1; stored in the macro's isRoll field and sent in the header packet.
        /// </summary>
        private byte is_roll = 0;
        public byte IsRoll
        {
            set
            {
                is_roll = value;

                // Switching roll on while the delay is 0 puts the delay back to 30, so a rolling
                // macro is never saved with a zero delay from here.
                if ((is_roll == 1) && (roll_delay == 0))
                {
                    RollDelay = 30;
                }

                RaisePropertyChanged("IsRoll");
            }
            get { return is_roll; }
        }

        private byte is_combo_mode = 1;
        public byte IsComboMode
        {
            set
            {
                is_combo_mode = value;
                RaisePropertyChanged("IsComboMode");
            }
            get { return is_combo_mode; }
        }

        /// <summary>
        /// Roll delay that SendProgData writes into the macro; the setter raises the change
        /// notification even when the value is the same.
        /// </summary>
        private ushort roll_delay = 30;
        public ushort RollDelay
        {
            set
            {
                roll_delay =  Convert.ToUInt16(value);
                RaisePropertyChanged("RollDelay");
            }
            get { return roll_delay; }
        }

        /// <summary>
        /// Controls the right-click delay menu, which RightMenuOpen_Execute opens and APPLY_DELAY
        /// or CANCEL_DELAY closes.
        /// </summary>
        private bool is_right_open = false;
        public bool IsRightOpen
        {
            set
            {
                is_right_open = value;
                RaisePropertyChanged("IsRightOpen");

            }
            get { return is_right_open; }
        }

        /// <summary>
        /// Text typed into the delay menu; APPLY_DELAY copies it into every row except the first,
        /// and opening the menu clears it.
        /// </summary>
        private string total_delay = String.Empty;
        public string TotalDelay
        {
            set
            {
                total_delay = value;
                RaisePropertyChanged("TotalDelay");
            }
            get { return total_delay; }
        }

        /// <summary>
        /// Tip visibility; LoadedCmd_Execute resets it to false.
        /// </summary>
        private bool is_tip_show = false;
        public bool IsTipShow
        {
            set
            {
                is_tip_show = value;
                RaisePropertyChanged("IsTipShow");
            }
            get
            {
                return is_tip_show;
            }
        }


        /// <summary>
        /// Raised by the capture procedures when a step would go past the 600-step limit; stopping
        /// recording clears it.
        /// </summary>
        private bool is_prog_full_tip_show = false;
        public bool ProgFullTipShow
        {
            set
            {
                is_prog_full_tip_show = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
            get
            {
                return is_prog_full_tip_show;
            }
        }

        /// <summary>
        /// Starting and stopping recording happen in this setter, so the order of the steps below
        /// matters.
        /// </summary>
        private bool is_recording = false;
        public bool IsRecording
        {
            set
            {
                // Setting the same value again does nothing, so a stop without a prior start skips
                // all the teardown work and never reads prog_key.
                if (is_recording != value)
                {
                    is_recording = value;

                    // Start: clear the list, allocate a fresh 600-step capture, tell the connected
                    // device, install the keyboard hook, then wake the worker thread.
                    if (is_recording == true)
                    {
                        // Old rows are cleared here; the stored macro stays in curProg as a
                        // fallback.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }

                        // A new capture is made on every start, so a restart drops any steps
                        // captured earlier that were not saved.
                        prog_key = new ProgKey(600);

                        // The device call is sent only while a connection is selected and that
                        // connection has a HID device.
                        if((NavigationViewModel.Instance.conn_index != -1) 
                            && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();

                        // The hook has to exist before the worker is woken, because the worker
                        // skips its pass whenever hook is null.
                        hook = new Hook(HookMode.KB);

                        // Needs waitHandle created by UIProgThread; OPEN calls UIProgThread before
                        // it can set IsRecording to true.
                        waitHandle.Set();
                    }
                    else
                    {
                        // Stop: reset the gate first so the worker blocks on its next pass; the
                        // worker works on a local copy of hook, so nulling the field here does not
                        // break a pass that is already running.
                        if (hook != null)
                        {
                            waitHandle.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        // The matching device call is sent under the same connection check as at
                        // start.
                        if ((NavigationViewModel.Instance.conn_index != -1 )
                            && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

                        // A stop caused by closing the page keeps the current rows and ignores the
                        // capture.
                        if (isFromPageClose == false)
                        {
                            // The new capture is used only if it has steps and every press
                            // recorded has a release (downCnt <= upCnt). Otherwise the stored
                            // macro is shown again if it has steps.
                            if ((prog_key.step > 0) && (prog_key.downCnt <= prog_key.upCnt))
                            {
                                // Must run before ProgData2ProgList so the rows show gaps between
                                // steps rather than cumulative delays.
                                FixProgData();
                                ProgData2ProgList(prog_key);
                            }
                            else if (curProg.step > 0)
                            {
                                // This branch runs when the capture is empty or has an unreleased
                                // press; the capture stays in prog_key, but SendProgData ignores
                                // it only if its step is 0.
                                ProgData2ProgList(curProg);
                            }
                        }
                        else
                        {
                            // The CLOSE flag is used up here so that a later recording on the same
                            // instance converts normally.
                            isFromPageClose = false;
                        }

                        // Runs on every stop, including a stop caused by closing the page.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }

                    RaisePropertyChanged("IsRecording");
                }

            }
            get { return is_recording; }
        }


        #endregion

        #region attr

        private RelayCommand rightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            set { rightMenuOpen = value; }
            get { return rightMenuOpen; }
        }

        /// <summary>
        /// Opens the delay menu only when not recording and there is at least one row, and clears
        /// any text typed earlier.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if ((IsRecording == false) && (ProgList.Count > 0))
            {
                TotalDelay = String.Empty;
                IsRightOpen = true;
            }
        }


        private RelayCommand progMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            set { progMouseCmd = value; }
            get { return progMouseCmd; }
        }

        /// <summary>
        /// Called from the on-screen mouse buttons during recording. It writes one click event into
        /// the hook's mouse FIFO, which the worker thread later hands to MouseProc.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                // The parameter must be the text "state,row" with both parts parseable as bytes;
                // for example "1,2" gives state 1 and row 2, and MouseProc then highlights
                // BnearyButtonArr[2 >> 1], which is index 1.
                string str = parameter.ToString();

                string[] str_arr = str.Split(',');

                byte clickMouseState = Convert.ToByte(str_arr[0]);      /* 表示鼠标点击动作的按下和弹起 */
                byte clickMouseRow   = Convert.ToByte(str_arr[1]);

                // Type 1 marks a mouse entry. The delay is read from the hook's timer at the
                // moment of the click, so it lines up with the delays of hooked key events.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type  = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = clickMouseState;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = clickMouseRow;
                hook.clickMouseFIFO.writeAddr++;
                // The write index wraps at MAX_PROG_STEP, making the FIFO a ring; the worker
                // compares readAddr with writeAddr to find pending entries.
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Creates an empty list and binds both commands to their Execute methods; worker thread
        /// and gate are created later, by OPEN.
        /// </summary>
        public CBKProgViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();

            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }
        #endregion 

        #region 公共方法
        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton, and each AppCol
        /// must be 0 to 2; any other child makes the foreach cast throw.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {

            if (BnearyButtonArr == null)
            {
                BnearyButtonArr = new ProgKeyboardButton[3];
            }

            // Entries are overwritten on each load, so the array points at the buttons of the
            // latest loaded view.
            foreach (ProgKeyboardButton bnearyButton in (parameter as Grid).Children)
                BnearyButtonArr[bnearyButton.AppCol] = bnearyButton;

            IsTipShow = false;
 
            // Loading always runs OPEN, which loads the stored macro and may start recording.
            PageCmd.Execute(ProgModePageCmd.OPEN.ToString());
        }

        /// <summary>
        /// Puts the page back to defaults on unload: stops recording, closes the menu, empties the
        /// list, turns roll off and combo mode on.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
      
            // If CLOSE ran first, isFromPageClose makes this stop skip building rows.
            IsRecording = false;
            if(IsRightOpen == true)
                IsRightOpen = false;

            if (ProgList.Count > 0)
                ProgList.Clear();

            if(IsRoll == 1)
                IsRoll = 0;

            if (IsComboMode == 0)
                IsComboMode = 1;
        }

        /// <summary>
        /// Handles page commands given as text names of ProgModePageCmd.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also works; a name that matches no member makes
            // Enum.Parse throw.
            ProgModePageCmd progModePageCmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (String)parameter, true);
            switch (progModePageCmd)
            {
                case ProgModePageCmd.OPEN:
                    {
                        isFromPageClose = false;

                        // The stored macro is used only if the selected combo key is in PROG mode
                        // and has steps. A clone is taken so edits stay local until SAVE.
                        if ((NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG)
                            && (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0))
                        {
                            curProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                        }
                        else
                        {
                            curProg = new ProgKey();
                        }

                        // Clearing the capture makes SendProgData fall back to curProg until a new
                        // recording with steps exists.
                        prog_key = null;

                        if ((curProg != null) && (curProg.step > 0))
                        {
                            ProgData2ProgList(curProg);
                            IsRoll = curProg.isRoll;
                            RollDelay = curProg.rollDelay;
                            IsComboMode = curProg.isComboMode;
                        }

                        // Only the first OPEN starts the worker; later opens reuse the same thread
                        // and gate.
                        if (progThread == null)
                            UIProgThread();

                        IsEnabled = true;

                        // With no stored steps there is nothing to show, so recording starts at
                        // once.
                        if(ProgList.Count == 0)
                            IsRecording = true;
                    }
                    break;
                case ProgModePageCmd.SAVE:
                    {
                        SendProgData();
                    }
                    break;
                case ProgModePageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        // Only marks the close; the recording itself is stopped by
                        // UnloadedCmd_Execute through IsRecording.
                        isFromPageClose = true;
                    }
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    {
                        // The first row always gets the fixed text 4800, and every later row gets
                        // the TotalDelay text as typed; an empty TotalDelay is copied as is.
                        if (ProgList.Count > 0)
                        {
                            ProgList[0].Interval = "4800";

                            for (Int32 index = 1; index < ProgList.Count; index++)
                            {
                                ProgList[index].Interval = TotalDelay;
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
        #endregion 

        #region 内部方法

        /// <summary>
        /// Runs on the worker thread for one hooked keyboard event, maps the virtual key to a row
        /// and column, and appends a press or release step to prog_key on the UI thread.
        /// </summary>
        private void KeyboardProc(UInt32 interval, int hookWparam, int hookHwnd, bool isStyleXi)
        {
            uint interval_tmp = interval;
            int hookWparamTmp = hookWparam;
            int hookHwndTmp = hookHwnd;
            bool isStyleXiTmp = isStyleXi;

            // Only the low byte of the key value is used, and it must be a valid row index into
            // VK_TO_INDEX; larger values are dropped.
            if ((hookHwndTmp & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = (KeyList.VK_TO_INDEX[hookHwndTmp & 0xff, 0]);
                byte col = (KeyList.VK_TO_INDEX[hookHwndTmp & 0xff, 1]);

                // A table entry with 0xff in row or column means the key has no position, and the
                // event is ignored. Dispatcher.Invoke blocks the worker until the UI thread has
                // finished the lambda.
                if ((row != 0xff) && (col != 0xff))
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // A press adds a step only if the key is not already held by keyboard or
                        // mouse, so a held key's repeated down messages produce one step.
                        if ((hookWparamTmp == WM_KEYDOWN) || (hookWparamTmp == WM_SYSKEYDOWN))
                        {
                            KeyList.EnterDetected(hookHwndTmp, ref row, ref col);
                            // EnterDetected can change row and col through ref before the held
                            // state is checked.
                            if ((ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false)
                                && (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false))
                            {
                                // The press counter goes up even when the capture is full, which
                                // keeps the downCnt/upCnt comparison in IsRecording matched to
                                // what the user pressed.
                                prog_key.downCnt++;

                                if (prog_key.step < 600)
                                {

                                    prog_key.interval[prog_key.step] = interval_tmp;
                                    prog_key.type[prog_key.step] = 0;
                                    prog_key.keyRow[prog_key.step] = row;
                                    prog_key.keyCol[prog_key.step] = col;
                                    prog_key.status[prog_key.step] = 1;

                                    prog_key.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // The held flag is set on every down message, whether or not a step
                            // was added.
                            if(isStyleXiTmp)
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            else
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;

                        }
                        else if ((hookWparamTmp == WM_KEYUP) || (hookWparamTmp == WM_SYSKEYUP))
                        {
                            // Releases are handled the same way: the flag for this source is
                            // cleared, and a release step is recorded only if the other source is
                            // not still holding the key.
                            KeyList.EnterDetected(hookHwndTmp, ref row, ref col);


                            // Example: a key held by both keyboard and mouse records no release
                            // when only one of them lets go; the step is added when the second one
                            // lets go.
                            if (isStyleXiTmp)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                if(ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                if (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == true)
                                {
                                    return;
                                }
                            }



                            // Only a release that reaches this point counts toward upCnt, so each
                            // press recorded has at most one matching release.
                            prog_key.upCnt++;

                            if (prog_key.step < 600)
                            {
                                prog_key.interval[prog_key.step] = interval_tmp;
                                prog_key.type[prog_key.step] = 0;
                                prog_key.keyRow[prog_key.step] = row;
                                prog_key.keyCol[prog_key.step] = col;
                                prog_key.status[prog_key.step] = 0;
                                prog_key.step++;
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
        /// Handles one entry from the click-keyboard FIFO the same way as KeyboardProc, with the
        /// row and column supplied directly. A click sets IsMouseDown, so a key that is both hooked
        /// and clicked records one press.
        /// </summary>
        private void ClickKeyBoardProc(UInt32 delay, byte state, byte row, byte col)
        {
            UInt32 delay_tmp = delay;
            byte state_tmp = state;
            byte row_tmp   = row;
            byte col_tmp   = col;

            // The arguments were copied to locals first, so the lambda runs with fixed values on
            // the UI thread while the worker waits.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // State 1 is a press; any other value is handled as a release.
                if (state_tmp == 1)
                {
                    // No step is added if the key is already held by either source, matching
                    // KeyboardProc's duplicate rule.
                    if (!(ComboKeyProgViewModel.Instance.pkb[row_tmp, col_tmp].IsKeyDown == true
                        || ComboKeyProgViewModel.Instance.pkb[row_tmp, col_tmp].IsMouseDown == true))
                    {
                        prog_key.downCnt++;
                        if (prog_key.step < 600)
                        {
                            prog_key.interval[prog_key.step] = delay_tmp;
                            prog_key.keyRow[prog_key.step] = row_tmp;
                            prog_key.keyCol[prog_key.step] = col_tmp;
                            prog_key.status[prog_key.step] = 1;
                            prog_key.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }

                    // The mouse flag is set even when no step was recorded.
                    ComboKeyProgViewModel.Instance.pkb[row_tmp, col_tmp].IsMouseDown = true;
                }
                else
                {
                    // Releases clear the mouse flag and return early if the keyboard still holds
                    // the key, so no unmatched release step is added.
                    ComboKeyProgViewModel.Instance.pkb[row_tmp, col_tmp].IsMouseDown = false;
                    if (ComboKeyProgViewModel.Instance.pkb[row_tmp, col_tmp].IsKeyDown == true)
                    {
                        return;
                    }

                    prog_key.upCnt++;

                    if (prog_key.step < 600)
                    {
                        prog_key.interval[prog_key.step] = delay_tmp;
                        prog_key.keyRow[prog_key.step] = row_tmp;
                        prog_key.keyCol[prog_key.step] = col_tmp;
                        prog_key.status[prog_key.step] = 0;
                        prog_key.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }

            }));
        }

        /// <summary>
        /// Appends a mouse step from the mouse FIFO and shows the button state on the on-screen
        /// button. The step is written straight from the worker thread; only the button update goes
        /// through the dispatcher.
        /// </summary>
        private void MouseProc(UInt32 delay, int state, int button)
        {
            UInt32 delay_tmp    = delay;
            int state_tmp       = state;
            int button_tmp      = button;

            // Mouse steps do not change downCnt or upCnt, so they have no effect on the
            // completeness check made when recording stops.
            if (prog_key.step < 600)
            {
                prog_key.interval[prog_key.step] = delay_tmp;
                prog_key.type[prog_key.step] = 1;
                prog_key.mouseButton[prog_key.step] = (byte)button_tmp;
                prog_key.status[prog_key.step] = (byte)state_tmp;
                prog_key.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // The button value shifted right by one picks the on-screen button; for example,
                // values 0 and 1 both go to BnearyButtonArr[0]. State 1 lights it and any other
                // value clears it.
                BnearyButtonArr[(byte)button_tmp >> 1].IsMouseDown = ((byte)state_tmp == 1) ? true : false;
            }));


        }

        /// <summary>
        /// Rebuilds every row from the macro's first step up to its step count; callers check that
        /// step is above 0 first.
        /// </summary>
        private void ProgData2ProgList(ProgKey key)
        {
            if (key.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                for (int index = 0; index < key.step; index++)
                {
                    ProgList.Add(new ProgStep(key, index));
                }
            }
            else
            {
                // Reached only with a macro that has no steps; the thrown message comes from
                // MyStr.
                throw new Exception(MyStr.PALY_TYPE_NOT_FOUND);
            }
        }

        /// <summary>
        /// Turns the capture's cumulative delays into gaps between steps. The loop runs from the
        /// end backward so each subtraction still sees the earlier, unchanged value; for example,
        /// 100, 250, 400 becomes 100, 150, 150, and step 0 keeps its own delay.
        /// </summary>
        private void FixProgData()
        {
            for (int index = prog_key.step - 1; index > 0; index--)
            {
                prog_key.interval[index] -= prog_key.interval[index - 1];
            }
        }

        /// <summary>
        /// 发送指定的宏编程
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            // Queues a whole combo key into the device send ring: two trigger packets, one header
            // packet, then the step packets. The selected connection must exist, since conn_index
            // is used without a check here. The 16-bit total from UpdateCntStep goes into bytes 3
            // and 4, low byte first.
            UInt16 sum = ComboKeyProgViewModel.Instance.UpdateCntStep();

            /* 先同步所有宏编程 */
            for (int index_key = 0; index_key < 2; index_key++)
            {
                // Trigger packets: byte 2 is 1 for the first and 2 for the second, and byte 6 is
                // the combo key index. The other header bytes are fixed values written as-is.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(index_key + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)sum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(sum >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // The first packet carries trig_key 0 to 2 and the second carries 3 and 4; key1 <
                // 5 stops entry 5. Each 32-bit value takes four bytes from offset 8, low byte
                // first; for example, trig_key 3 goes to bytes 8 to 11 of the second packet.
                for (int key1 = index_key * 3; key1 < (index_key * 3 + 3); key1++)
                {
                    if (key1 < 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (key1 - index_key * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[key1]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (key1 - index_key * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[key1] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (key1 - index_key * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[key1] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (key1 - index_key * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[key1] >> 24);
                    }
                }

                // Waits for free room before advancing the write index, then wraps it at 512
                // slots; the step packet loop repeats this order.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }


            // Header packet: byte 2 is 3, byte 5 is the key count, and bytes 6 to 8 are index,
            // active flag and mode, all read from the combo-key table, which the caller must fill
            // first.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)sum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(sum >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (NavigationViewModel.Instance.cbkProg.key[index].is_actived);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;

            // Macro fields are written only when there are steps: step count in bytes 9 and 10,
            // roll flag, combo-mode flag, and the 16-bit roll delay in bytes 13 and 14, low byte
            // first.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)(prog_key.step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // pack_step is the step count divided by CBK_SET_N, rounded up, and pack_remainder is
            // the number of steps in the last packet. For example, with CBK_SET_N at 1 and 7
            // steps, 7 % 1 is 0, giving 7 packets with 1 step in the last. With 0 steps, no step
            // packets are sent.
            int pack_step;
            int pack_remainder;
            if ((prog_key.step % CBK_SET_N) == 0)
            {
                pack_step = prog_key.step / CBK_SET_N;
                pack_remainder = CBK_SET_N;
            }
            else
            {
                pack_step = (prog_key.step / CBK_SET_N) + 1;
                pack_remainder = prog_key.step % CBK_SET_N;
            }

            for (int i = 0; i < pack_step; i++)
            {
                // Each step packet header has the command, the total packet count (bytes 3 to 4),
                // this packet's number (5 to 6), the size of the last packet (7), the combo key
                // index (8) and the total step count (10 to 11).
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)14;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)pack_step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(pack_step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)pack_remainder;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                // Full packets carry CBK_SET_N steps and the final packet carries the remainder.
                int pack_n = (i != (pack_step - 1)) ? CBK_SET_N : pack_remainder;

                for (int indexN = 0; indexN < pack_n; indexN++)
                {
                    // Turns the packet number and the slot within the packet into the step's index
                    // in the macro arrays.
                    int indexNSum = i * CBK_SET_N + indexN;

                    // Each step takes 8 bytes from offset 12. Only the low 16 bits of the interval
                    // are sent, in bytes 12 and 13, low byte first.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + indexN * 8] = (byte)prog_key.interval[indexNSum];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + indexN * 8] = (byte)(prog_key.interval[indexNSum] >> 8);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + indexN * 8] = prog_key.type[indexNSum];
                    // Key steps (type 0) send column then row; mouse steps (type 1) send the
                    // button in the same byte. Other type values send neither.
                    if (prog_key.type[indexNSum] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + indexN * 8] = prog_key.keyCol[indexNSum];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + indexN * 8] = prog_key.keyRow[indexNSum];
                    }
                    else if (prog_key.type[indexNSum] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + indexN * 8] = prog_key.mouseButton[indexNSum];
                    }

                    // Byte 19 holds the press or release state for both kinds of step.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + indexN * 8] = prog_key.status[indexNSum];
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Fills the selected combo-key entry with a copy of the trigger keys and the mode from
        /// CBKTrigViewModel, and marks the entry active. The trigger array is cloned so later
        /// trigger edits do not change the stored entry.
        /// </summary>
        private void CopyTrigProgData()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (UInt32[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = (byte)1;

            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;

            // When a new recording with steps exists, the entry gets a clone of it. Otherwise the
            // entry keeps the macro reference the caller stored before.
            if ((prog_key != null) && (prog_key.step > 0))
            {
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = prog_key.Clone();
            }
        }


        /// <summary>
        /// 同步宏编程数据
        /// </summary>
        private void SendProgData()
        {
            // Does nothing while no connection is selected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lowers the window's enabled level for the send; only the paths that send nothing
                // raise it again here.
                MainWindowViewModel.Instance.EnabledLevel--;

                // Picks what to save: a new recording with steps wins over the stored macro, and
                // with neither, nothing is sent.
                ProgKey sendProg = null;

                if ((prog_key != null) && (prog_key.step > 0))
                {
                    prog_key.isRoll = this.IsRoll;
                    prog_key.isComboMode = this.IsComboMode;

                    // For a new recording the roll delay is raised to at least 1 whether or not
                    // roll is on.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }

                    prog_key.rollDelay = RollDelay;

                    sendProg = prog_key;
                }
                else if ((curProg != null) && (curProg.step > 0))
                {
                    // For the stored macro, the flags always come from the page, but the delay is
                    // updated only while roll is on; with roll off, the macro keeps its earlier
                    // delay.
                    curProg.isRoll = IsRoll;
                    curProg.isComboMode = IsComboMode;

                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }

                        curProg.rollDelay = RollDelay;
                    }

                    sendProg = curProg;
                }

                // True when nothing was sent, telling the code at the end to undo the decrement.
                bool isEnabledLevsNotCut = false;
                if ((sendProg != null) && (sendProg.step > 0))
                {

                    // The entry is changed before the size check, because UpdateCntStep counts the
                    // entry's new steps.
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = sendProg;

                    // If all stored macros together come to more than 600 steps, the selected
                    // combo key is removed, a message is shown, and nothing is sent.
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 600)
                    {
                        isEnabledLevsNotCut = true;
                        ComboKeyProgViewModel.Instance.CBK_Remove((byte)(ComboKeyProgViewModel.Instance.new_cbk_index));

                        MessageBox.Show(MyStr.TOO_LONG, MyStr.INFO);

                    }
                    else
                    {
                        // Run in this order before CopyTrigProgData, which must fill the table
                        // before the packet builder reads trigger keys, active flag and mode from
                        // it.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)(ComboKeyProgViewModel.Instance.new_cbk_index));
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)(ComboKeyProgViewModel.Instance.new_cbk_index));
                        CopyTrigProgData();

                        // The macro is sent with the CBK_SET command at the index of the selected
                        // combo key, and then the combo list is refreshed.
                        SendProgData(sendProg, (byte)(ComboKeyProgViewModel.Instance.new_cbk_index), CBK_CMD.CBK_SET);
                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }

                }
                else
                {
                    isEnabledLevsNotCut = true;
                }

                // The level is raised only if it is still below 0, so it never goes above 0 here.
                if ((isEnabledLevsNotCut == true)
                    && (MainWindowViewModel.Instance.EnabledLevel < 0))
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }

            }
        }

        /// <summary>
        /// Creates the gate in the reset state and starts the worker at the highest priority; it
        /// waits until a recording sets the gate.
        /// </summary>
        private void UIProgThread()
        {
            waitHandle = new ManualResetEvent(false);
            progThread = new Thread(UIProgThreadWhile);
            progThread.Priority = ThreadPriority.Highest;
            progThread.Start();
        }

        /// <summary>
        /// Loops forever: blocks while the gate is reset, then handles at most one entry from each
        /// of the three FIFOs per pass, and sleeps 1 ms when all three are empty.
        /// </summary>
        private void UIProgThreadWhile()
        {
            while (true)
            {
                waitHandle.WaitOne();
                // A local copy keeps the whole pass on one Hook, even if IsRecording nulls the
                // field on the UI thread during the pass.
                Hook hook = this.hook;

                if (hook != null)
                {
                    // A FIFO has pending entries when its read index is not equal to its write
                    // index; read indexes wrap at MAX_PROG_STEP, like the write side.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            KeyboardProc(   hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                            hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                            hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                                            false);
                        else
                        {
                            while (true) { }
                        }

                        // The read index moves on only after the handler returns, so the entry
                        // being handled cannot be overwritten by a write that reaches that slot
                        // first.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Click-keyboard entries carry the row and column directly, so no key lookup
                    // is needed.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ClickKeyBoardProc(  hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col
                                            );
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The mouse FIFO's row field is passed as the button number, which matches how
                    // ProgMouseCmd_Execute fills it.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        MouseProc(  hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                                    hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                                    hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The sleep runs only when all three FIFOs are empty, so the loop does not
                    // spin at full speed while recording is idle.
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

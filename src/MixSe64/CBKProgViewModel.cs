/*
 * Records a key and mouse macro for one combination key and saves it to a connected device.
 * Turning IsRecording on clears the list, starts a keyboard Hook and releases a high-priority
 * worker thread. That thread drains the hook's three ring buffers and turns each event into a down
 * or up step in prog_key_cur, going through the UI dispatcher. Turning recording off stops the
 * hook and then either converts the captured times into per-step gaps and shows them in ProgList,
 * or falls back to the stored macro. Saving checks the 360-step total across all combination keys,
 * updates the shared model in NavigationViewModel and queues report rows into the device's send
 * buffer through SendProgData.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Threading;
using System.Windows.Interop;
using RenraDex.UserControl;
using System.Drawing.Imaging;
using RenraDex.Keyboard.MixSe64;
using System.Media;

namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// Exposes recording state, roll settings and commands to the view, and keeps two macros.
    /// prog_key_origin is taken from the stored entry when the page opens; prog_key_cur is the one
    /// being captured. Most work reads and writes the shared singletons NavigationViewModel and
    /// ComboKeyProgViewModel, and new_cbk_index there selects which combination key this page
    /// edits.
    /// </summary>
    public class CBKProgViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it is created on the first read of Instance and can be
        /// replaced through its setter.
        /// </summary>
        private static CBKProgViewModel instance = null;
        private ObservableCollection<ProgStep> CBKProgList;
        private bool is_mouse_hook_stop;
        /// <summary>
        /// Roll flag kept as a byte; the code tests it against 1 and copies it into ProgKey.isRoll
        /// unchanged.
        /// </summary>
        private byte is_roll;
        /// <summary>
        /// Starting roll delay; IsRoll also puts 30 back when roll is switched on while the delay
        /// is 0.
        /// </summary>
        private ushort roll_delay = 30;
        private bool _is_right_open;
        private string total_delay = "0";
        private bool _is_tip_show;
        private bool _is_prog_full_tip_show;
        /// <summary>
        /// Set by the CLOSE page command so that the next switch of IsRecording to false throws the
        /// capture away instead of committing it; that switch clears the flag again.
        /// </summary>
        private bool is_close;
        private bool is_recording;
        private Helpers.RelayCommand _RightMenuOpen;
        private Helpers.RelayCommand _ProgMouseCmd;
        /// <summary>
        /// On-screen mouse buttons, indexed by their AppCol in LoadedCmd_Execute;
        /// CBKProg_OnMouseUpDown reaches them as row shifted right by one, and the array holds
        /// three entries.
        /// </summary>
        private ProgKeyboardButton[] kb;
        /// <summary>
        /// Created when recording starts and cleared when it stops; the worker thread and
        /// ProgMouseCmd_Execute only act while it is non-null.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Macro taken with Clone() from the stored entry on OPEN. It is shown when a capture is
        /// rejected and is saved when no new capture exists.
        /// </summary>
        private ProgKey prog_key_origin;
        /// <summary>
        /// Macro being recorded. It is null after OPEN until recording starts, which makes
        /// CBKProg_Save and PatchKeyMapAssign fall back to prog_key_origin.
        /// </summary>
        private ProgKey prog_key_cur;
        private Thread CBKProg_Thread;
        /// <summary>
        /// Gate for the worker: it is Set when recording starts and Reset when it stops, so the
        /// thread blocks in WaitOne while nothing is being captured.
        /// </summary>
        private ManualResetEvent CBKProg_WH;

        public static CBKProgViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new CBKProgViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public CBKProgViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new Helpers.RelayCommand(ProgMouseCmd_Execute);
        }

        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return CBKProgList;
            }
            set
            {
                CBKProgList = value;
                OnPropertyChanged("ProgList");
            }
        }

        public bool IsMouseHookStop
        {
            get
            {
                return is_mouse_hook_stop;
            }
            set
            {
                is_mouse_hook_stop = value;
            }
        }

        public byte IsRoll
        {
            get
            {
                return is_roll;
            }
            set
            {
                is_roll = value;
                // Switching roll on while the delay is 0 restores the default 30, so a roll never
                // starts with no delay; switching roll off keeps whatever delay is set.
                if (is_roll == 1)
                {
                    if(RollDelay == 0)
                        RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }

        public ushort RollDelay
        {
            get
            {
                return roll_delay;
            }
            set
            {
                roll_delay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        public bool IsRightOpen
        {
            get
            {
                return _is_right_open;
            }
            set
            {
                _is_right_open = value;
                OnPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Delay typed into the delay panel, kept as text and copied as text into each ProgStep by
        /// APPLY_DELAY.
        /// </summary>
        public string TotalDelay
        {
            get
            {
                return total_delay;
            }
            set
            {
                total_delay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        public bool IsTipShow
        {
            get
            {
                return _is_tip_show;
            }
            set
            {
                _is_tip_show = value;
                OnPropertyChanged("IsTipShow");
            }
        }

        /// <summary>
        /// Notice shown when a capture reaches 360 steps; it is hidden again whenever recording
        /// stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get
            {
                return _is_prog_full_tip_show;
            }
            set
            {
                _is_prog_full_tip_show = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }

        public bool IsRecording
        {
            get
            {
                return is_recording;
            }
            set
            {
                // Only a real change runs the start or stop work below; setting the same value
                // again does nothing and raises no change notice.
                if (is_recording != value)
                {
                    is_recording = value;
                    if (is_recording == true)
                    {
                        // Starting a capture clears the visible list and begins a new prog_key_cur
                        // with the argument 360, the same cap the event handlers check before
                        // adding a step.
                        if (ProgList.Count > 0)
                            ProgList.Clear();
                        prog_key_cur = new ProgKey((ushort)360);
                        // A connected device is told before the hook is created, and HOOK_ED_CMD
                        // is sent on stop. Both calls check conn_index for -1 and hidDev for null
                        // first.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        hook = new Hook(HookMode.KB);
                        // Releases the worker thread, which then finds the new hook and starts
                        // reading its buffers. CBKProg_WH is created in CBKProg_InitThread, so
                        // OPEN must have run before recording starts.
                        CBKProg_WH.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The gate is reset before the hook is cleared, so the worker stops
                            // waking for a hook that is about to go away; the worker's local copy
                            // of the field covers a pass already in progress.
                            CBKProg_WH.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        // A stop after CLOSE discards the capture outright, without validation and
                        // without rebuilding the list.
                        if (is_close == true)
                        {
                            is_close = false;
                            prog_key_cur = new ProgKey((ushort)360);
                        }
                        else
                        {
                            // A capture is kept only if it has steps and no key is still held,
                            // judged by the counts: 3 downs and 3 ups pass, 3 downs and 2 ups
                            // fail. Accepted captures have their times turned into gaps before
                            // they are shown.
                            if (prog_key_cur.step > 0 && prog_key_cur.downCnt <= prog_key_cur.upCnt)
                            {
                                PKC_SinglePress_Map();
                                PatchUiList(prog_key_cur);
                            }
                            else
                            {
                                // The rejected capture is dropped, so Save falls back to the
                                // stored macro shown here.
                                prog_key_cur = new ProgKey((ushort)360);
                                // If there is no stored macro either, the list stays empty as it
                                // was cleared when recording started.
                                if (prog_key_origin.step > 0)
                                    PatchUiList(prog_key_origin);
                            }
                        }
                        // Runs on every stop path once the capture is settled, together with
                        // hiding the full-macro notice.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        public Helpers.RelayCommand RightMenuOpen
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

        public void RightMenuOpen_Execute(object parameter)
        {
            // The delay panel opens only while not recording and with at least one step shown; its
            // input starts at "0" each time.
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }

        public Helpers.RelayCommand ProgMouseCmd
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

        public void ProgMouseCmd_Execute(object parameter)
        {
            // Clicks on the on-screen mouse buttons are recorded only while a hook exists, that
            // is, while recording.
            if (hook != null)
            {
                // The parameter is a comma-separated "state,row" string, for example "1,0".
                // Convert.ToByte throws if either part is not a number from 0 to 255, and a
                // missing part throws IndexOutOfRangeException.
                string[] param = parameter.ToString().Split(new char[] { ',' });
                byte state = Convert.ToByte(param[0]);
                byte row = Convert.ToByte(param[1]);
                // The entry is written into the hook's mouse ring at writeAddr, with a delay taken
                // from the hook's timer, and then writeAddr moves on, wrapping to 0 at
                // MAX_PROG_STEP. The worker thread reads it back and hands it to
                // CBKProg_OnMouseUpDown.
                hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.writeAddr].type = (byte)KEY_TYPE.MOUSE;
                hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Every child of the grid must be a ProgKeyboardButton or the foreach cast throws, and
            // each AppCol must be 0, 1 or 2 to fit in kb.
            if (kb == null)
                kb = new ProgKeyboardButton[3];
            Grid g = parameter as Grid;
            foreach (ProgKeyboardButton pkb in g.Children)
            {
                kb[pkb.AppCol] = pkb;
            }

            IsTipShow = false;
            // Opening the page loads the stored macro and may start recording straight away.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Leaving the page stops recording first, which commits or discards the capture. It
            // then resets the panel, the list and the roll flag so the next open starts fresh.
            IsRecording = false;
            if (IsRightOpen == true)
                IsRightOpen = false;
            if (ProgList.Count > 0)
                ProgList.Clear();
            if (IsRoll == 1)
                IsRoll = 0;
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" and "OPEN" both match; a string that names no member
            // throws ArgumentException.
            ProgModePageCmd c = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
            switch (c)
            {
                case ProgModePageCmd.OPEN:
                    // Any running capture is stopped and the close flag cleared before the stored
                    // entry is read.
                    IsRecording = false;
                    is_close = false;
                    // The stored macro is used only when the selected entry is in PROG mode and
                    // has steps. Otherwise an empty ProgKey is used, so later checks of
                    // prog_key_origin.step see 0.
                    if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG && NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                    {
                        prog_key_origin = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                    }
                    else
                    {
                        prog_key_origin = new ProgKey();
                    }
                    // Clearing prog_key_cur makes a save before any new recording use
                    // prog_key_origin.
                    prog_key_cur = null;
                    if (prog_key_origin != null && prog_key_origin.step > 0)
                    {
                        PatchUiList(prog_key_origin);
                        // Roll settings are loaded only from a stored macro that has steps;
                        // otherwise the current values remain.
                        IsRoll = prog_key_origin.isRoll;
                        RollDelay = prog_key_origin.rollDelay;
                    }
                    // The worker thread is created once and reused each time the page opens.
                    if (CBKProg_Thread == null)
                        CBKProg_InitThread();
                    IsEnabled = true;
                    // With nothing stored to show, recording starts at once.
                    if (ProgList.Count == 0)
                        IsRecording = true;
                    break;
                case ProgModePageCmd.SAVE:
                    CBKProg_Save();
                    break;
                case ProgModePageCmd.CLOSE:
                    // CLOSE only disables the page and marks is_close; the capture is discarded
                    // when IsRecording next goes false.
                    IsEnabled = false;
                    is_close = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step gets 30 and every later step gets the typed value; with
                        // three steps and "50" typed, the intervals read 30, 50, 50. TotalDelay is
                        // a string and is passed on as typed.
                        ProgList[0].Interval = "30";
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles one keyboard hook event from the worker thread. The low byte of hwnd is the
        /// virtual-key code used to look up a row and column in KeyList.VK_TO_INDEX; codes past the
        /// table, or mapped to 0xFF in either coordinate, are ignored. The step is appended inside
        /// Dispatcher.Invoke, so the worker waits until the UI thread has recorded it.
        /// </summary>
        private void CBKProg_OnKeyDown(UInt32 delay, int wParam, int hwnd, bool isMouse)
        {
            byte i, j;
            if ((hwnd & 0xFF) >= KeyList.VK_TO_INDEX.GetLength(0))
                return;
            i = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
            j = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
            if (i == 0xFF || j == 0xFF)
                return;
            Application.Current.Dispatcher.Invoke(delegate
            {
                switch (wParam)
                {
                    case Hook.WM_KEYDOWN:
                    case Hook.WM_SYSKEYDOWN:
                        // EnterDetected takes the row and column by ref and may change them before
                        // they are stored.
                        KeyList.EnterDetected(hwnd, ref i, ref j);
                        // A down step is recorded only on the first press. If the key is already
                        // down from the keyboard or from an on-screen click, nothing is added, so
                        // repeated key-down messages for a held key add no step.
                        if (ComboKeyProgViewModel.Instance.pkb[i, j].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[i, j].IsMouseDown == false)
                        {
                            prog_key_cur.downCnt++;
                            // Steps stop at 360; past that, downCnt still rises but only the
                            // full-macro notice is shown.
                            if (prog_key_cur.step < 360)
                            {
                                prog_key_cur.interval[prog_key_cur.step] = delay;
                                prog_key_cur.type[prog_key_cur.step] = (byte)KEY_TYPE.KEY;
                                prog_key_cur.keyRow[prog_key_cur.step] = i;
                                prog_key_cur.keyCol[prog_key_cur.step] = j;
                                prog_key_cur.status[prog_key_cur.step] = (byte)KEY_DEV_ACT.DOWN;
                                prog_key_cur.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        // The held flag for the event's source, keyboard or on-screen mouse, is
                        // set whether or not a step was added.
                        if (isMouse == false)
                        {
                            ComboKeyProgViewModel.Instance.pkb[i, j].IsKeyDown = true;
                        }
                        else
                        {
                            ComboKeyProgViewModel.Instance.pkb[i, j].IsMouseDown = true;
                        }
                        break;
                    case Hook.WM_KEYUP:
                    case Hook.WM_SYSKEYUP:
                        KeyList.EnterDetected(hwnd, ref i, ref j);
                        if (isMouse == false)
                        {
                            ComboKeyProgViewModel.Instance.pkb[i, j].IsKeyDown = false;
                            // If the same key is still held by the other source, the release is
                            // not recorded yet. Only the release that leaves both flags clear
                            // writes the up step, so one press held both ways gives a single down
                            // and a single up.
                            if (ComboKeyProgViewModel.Instance.pkb[i, j].IsMouseDown == true)
                            {
                                return;
                            }
                        }
                        else
                        {
                            ComboKeyProgViewModel.Instance.pkb[i, j].IsMouseDown = false;
                            if (ComboKeyProgViewModel.Instance.pkb[i, j].IsKeyDown == true)
                            {
                                return;
                            }
                        }
                        // upCnt, like downCnt, rises even when no step is added, so the balance
                        // test on stop still reflects every counted press and release.
                        prog_key_cur.upCnt++;
                        if (prog_key_cur.step < 360)
                        {
                            prog_key_cur.interval[prog_key_cur.step] = delay;
                            prog_key_cur.type[prog_key_cur.step] = (byte)KEY_TYPE.KEY;
                            prog_key_cur.keyRow[prog_key_cur.step] = i;
                            prog_key_cur.keyCol[prog_key_cur.step] = j;
                            prog_key_cur.status[prog_key_cur.step] = (byte)KEY_DEV_ACT.UP;
                            prog_key_cur.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Handles a click on an on-screen key at row and col, with state 1 for a press and any
        /// other value for a release. It shares the held flags and the two-source rule with
        /// CBKProg_OnKeyDown, so a key pressed both physically and by click counts once.
        /// </summary>
        private void CBKProg_OnMouseClick(UInt32 delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (state == 1)
                {
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                    {
                        prog_key_cur.downCnt++;
                        if (prog_key_cur.step < 360)
                        {
                            prog_key_cur.interval[prog_key_cur.step] = delay;
                            prog_key_cur.keyRow[prog_key_cur.step] = row;
                            prog_key_cur.keyCol[prog_key_cur.step] = col;
                            prog_key_cur.status[prog_key_cur.step] = (byte)KEY_DEV_ACT.DOWN;
                            prog_key_cur.step++;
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
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                    {
                        return;
                    }
                    prog_key_cur.upCnt++;
                    if (prog_key_cur.step < 360)
                    {
                        prog_key_cur.interval[prog_key_cur.step] = delay;
                        prog_key_cur.keyRow[prog_key_cur.step] = row;
                        prog_key_cur.keyCol[prog_key_cur.step] = col;
                        prog_key_cur.status[prog_key_cur.step] = (byte)KEY_DEV_ACT.UP;
                        prog_key_cur.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Records a press or release of the mouse button given by row, storing state unchanged as
        /// the step status. The step is written on the worker thread before the Invoke; only the
        /// button highlight goes through the dispatcher. The highlight index is row shifted right
        /// by one: rows 0 and 1 light kb[0], 2 and 3 light kb[1], and 4 and 5 light kb[2].
        /// </summary>
        private void CBKProg_OnMouseUpDown(UInt32 delay, int state, int row)
        {
            if (prog_key_cur.step < 360)
            {
                prog_key_cur.interval[prog_key_cur.step] = delay;
                prog_key_cur.type[prog_key_cur.step] = (byte)KEY_TYPE.MOUSE;
                prog_key_cur.mouseButton[prog_key_cur.step] = (byte)(row);
                prog_key_cur.status[prog_key_cur.step] = (byte)state;
                prog_key_cur.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            Application.Current.Dispatcher.Invoke(delegate
            {
                if ((byte)state == 1)
                {
                    kb[(byte)row >> 1].IsMouseDown = true;
                }
                else
                {
                    kb[(byte)row >> 1].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// Rebuilds ProgList with one ProgStep per step of the given macro. Callers check step
        /// first, because an empty macro throws here.
        /// </summary>
        private void PatchUiList(ProgKey prog_key)
        {
            if (prog_key.step > 0)
            {
                if (ProgList.Count > 0)
                    ProgList.Clear();
                for (int i = 0; i < prog_key.step; i++)
                    ProgList.Add(new ProgStep(prog_key, i));
            }
            else
            {
                throw new Exception("PatchUiList: no valid data!");
            }
        }

        private void PKC_SinglePress_Map()
        {
            // Turns the cumulative times captured during recording into per-step gaps. It walks
            // from the last step down so that each subtraction still reads the unchanged value of
            // the step before it. Step 0 keeps its captured value. Example: intervals 0,
            // 50, 120, 200 become 0, 50, 70, 80.
            for (int i = (int)prog_key_cur.step - 1; i > 0; i--)
            {
                prog_key_cur.interval[i] -= prog_key_cur.interval[i - 1];
            }
        }

        /// <summary>
        /// Queues the given macro for combination key index as rows in the device send buffer, a
        /// ring of 512 rows whose writeAddr wraps to 0. Rows are written in order: two rows of
        /// trigger keys, one row of settings, then one row per step. Every row starts with 8
        /// followed by 13 or 14. The caller must ensure conn_index is valid; this method does not
        /// check it.
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            // Total step count over all combination keys, recomputed here and placed low byte
            // first in bytes 3 and 4 of the first three rows.
            ushort cbk_step_cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();
            // CMD0
            for (int i = 0; i < 2; i++) //i = 0 - 1
            {
                // Rows 1 and 2, numbered by i + 1 in byte 2, carry the trigger keys. Row 1 takes
                // trig_key[0] to [2] and row 2 takes [3] and [4].
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(cbk_step_cnt & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cbk_step_cnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // Each row has three slots from byte 8, each holding one key as four bytes, low
                // byte first. In row 2 the third slot, j = 5, is skipped by the j < 5 test.
                // Example: i = 1, j = 4 writes at 8 + (4 - 3) * 4 = 12.
                for (int j = i * 3; j < i * 3 + 3; j++) //j = 0 - 2
                {
                    if (j < 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] & 0xFF);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }
                // Each finished row advances writeAddr by one, wrapping from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            // CMD1
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            // In the settings row, byte 2 is 3, byte 5 is the number of combination keys, byte 6
            // is the index, byte 7 is the active flag and byte 8 is the mode.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(cbk_step_cnt & 0xFF);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cbk_step_cnt >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            
            // Step count, roll flag and roll delay are written only when the macro has steps; the
            // two 16-bit values go low byte first, and byte 12 is not written.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)(prog_key.step & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(prog_key.rollDelay & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            // CMD2-xx
            int psp_cnt, psp_cnt_mod;
            int k, m, n;
            // With a divisor of 1 the remainder is 0 for any step count, so psp_cnt equals the
            // step count and psp_cnt_mod is 1, giving one step per row. A 5-step macro gives 5
            // rows with i from 0 to 4.
            if (prog_key.step % 1 == 0)
            {
                psp_cnt = prog_key.step / 1;
                psp_cnt_mod = 1;
            }
            else
            {
                psp_cnt = prog_key.step / 1 + 1;
                psp_cnt_mod = prog_key.step % 1;
            }
            for (int i = 0; i < psp_cnt; i++)
            {
                // In each step row, byte 2 is the command, bytes 3-4 the row count, 5-6 this row's
                // index, 7 the number of steps in the last row, 8 the key index and 10-11 the step
                // count; two-byte values go low byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 14;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;
                //payload
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)psp_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(psp_cnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)psp_cnt_mod;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                // The last row carries psp_cnt_mod steps and the others carry one; with both equal
                // to 1, every row carries a single step.
                if (i == psp_cnt - 1)
                    k = psp_cnt_mod;
                else
                    k = 1;
                for (int j = 0; j < k; j++)
                {
                    // m is the step number and n its offset within the row, which is 0 here
                    // because j stays 0. Only the low 16 bits of the interval are sent, so 70000
                    // would go out as 4464.
                    m = i * 1 + j;
                    n = j * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + n] = (byte)(prog_key.interval[m] & 0xFF);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + n] = (byte)(prog_key.interval[m] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + n] = prog_key.type[m];
                    // Byte 17 holds the column for a key step or the button for a mouse step. Byte
                    // 18, the row, is written only for key steps, and byte 19, the status, is
                    // written for both.
                    if (prog_key.type[m] == (byte)KEY_TYPE.KEY)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + n] = prog_key.keyCol[m];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + n] = prog_key.keyRow[m];
                    }
                    else if (prog_key.type[m] == (byte)KEY_TYPE.MOUSE)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + n] = prog_key.mouseButton[m];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + n] = prog_key.status[m];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Writes the trigger keys, the active flag and the mode from CBKTrigViewModel.cur_cbk into
        /// the selected entry. The trigger array is cloned, so later edits to cur_cbk's array do
        /// not reach the stored entry. The macro is replaced by a clone of prog_key_cur only when a
        /// capture exists; otherwise the entry keeps the prog set in CBKProg_Save.
        /// </summary>
        private void PatchKeyMapAssign()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (UInt32[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            if (prog_key_cur != null && prog_key_cur.step > 0)
            {
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = prog_key_cur.Clone();
            }
        }

        /// <summary>
        /// Saves the new capture, or failing that the stored macro, to the selected entry and
        /// queues it for the device, but only while a device is connected. Each macro gets IsRoll,
        /// and its roll delay is raised to at least 1 before being stored; for the stored macro the
        /// delay is only updated while roll is on.
        /// </summary>
        private void CBKProg_Save()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered before the work. It is raised again here only on the
                // paths that send nothing, and only if it is below 0.
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey prog_key = null;
                if (prog_key_cur != null && prog_key_cur.step > 0)
                {
                    prog_key_cur.isRoll = IsRoll;
                    if (RollDelay < 1)
                        RollDelay = 1;
                    prog_key_cur.rollDelay = RollDelay;
                    prog_key = prog_key_cur;
                }
                else if (prog_key_origin != null && prog_key_origin.step > 0)
                {
                    prog_key_origin.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                            RollDelay = 1;
                        prog_key_origin.rollDelay = RollDelay;
                    }
                    prog_key = prog_key_origin;
                }
                bool is_back_up = false;
                if (prog_key != null && prog_key.step > 0)
                {
                    // The old mode and macro are kept so the entry can be put back if the new
                    // total is too large.
                    KEY_MODE oldMode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = prog_key;
                    // The entry is switched to PROG with the new macro before counting, so the
                    // total includes it. If other keys hold 300 steps and this macro has 80, the
                    // total of 380 is rejected.
                    ushort cbk_step_cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();
                    // The step limit of 360 applies to the total across all combination keys. When
                    // it is exceeded, this key gets its previous mode and macro back and the user
                    // is told, instead of anything being sent.
                    if (cbk_step_cnt > 360)
                    {
                        is_back_up = true;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = oldMode;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = oldProg;
                        ComboKeyProgViewModel.Instance.UpdateCntStep();
                        MessageBox.Show(Local.CBK_PROG_FULL, Local.TIP);
                    }
                    else
                    {
                        // On success, the selected index is passed to CBK_ModReset and
                        // CBK_MediaReset. PatchKeyMapAssign then completes the entry before its
                        // data is queued with CBK_SET and the list is refreshed.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        PatchKeyMapAssign();
                        SendProgData(prog_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }
                }
                else
                {
                    // With no macro to save, the entry is left untouched and the lowered level is
                    // restored below.
                    is_back_up = true;
                }
                if (is_back_up == true && MainWindowViewModel.Instance.EnabledLevel < 0)
                    MainWindowViewModel.Instance.EnabledLevel++;
            }
        }

        /// <summary>
        /// Creates the gate in its closed state and starts the worker at highest priority; called
        /// from OPEN only when no thread exists yet.
        /// </summary>
        private void CBKProg_InitThread()
        {
            CBKProg_WH = new ManualResetEvent(false);
            CBKProg_Thread = new Thread(CBKProg_GenMapThreadFunc);
            CBKProg_Thread.Priority = ThreadPriority.Highest;
            CBKProg_Thread.Start();
        }

        /// <summary>
        /// Worker loop. It blocks on CBKProg_WH while not recording, then polls the hook's three
        /// rings, handling at most one entry from each per pass so that keyboard events, on-screen
        /// key clicks and mouse-button clicks interleave. A ring is empty when readAddr equals
        /// writeAddr, and readAddr wraps to 0 at MAX_PROG_STEP.
        /// </summary>
        private void CBKProg_GenMapThreadFunc()
        {
            while (true)
            {
                CBKProg_WH.WaitOne();
                // The field is read once into a local, so if IsRecording clears it on the UI
                // thread, it does not become null in the middle of a pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Entries of type 0 are keyboard events and go to CBKProg_OnKeyDown with
                        // isMouse set to false.
                        if (hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].type == 0)
                        {
                            CBKProg_OnKeyDown(hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        CBKProg_OnMouseClick(hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        CBKProg_OnMouseUpDown(hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.readAddr].delay,
                            hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.readAddr].state,
                            hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // When all three rings are empty the loop sleeps 1 ms instead of spinning;
                    // while entries remain it goes straight to the next pass.
                    if ((hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr) && (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr) &&
                        (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)) //consumer thread is much faster than producer hook thread
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

/*
 * Records a key and mouse macro for the currently selected physical key, shows it as a list of
 * steps, and writes it to the connected keyboard over HID. Turning IsRecording on creates a
 * keyboard Hook and releases a background thread that drains the hook's three ring buffers into a
 * 600-step prog_key cache. Turning it off converts the recorded times into gaps and shows the
 * result. PageCmd drives the page: OPEN clones the key's stored macro, SAVE checks the 600-step
 * total across all keys and queues a header frame plus one frame per step, and CLOSE marks the
 * next stop as a discard. State is shared with the NavigationViewModel and FullKeyProgViewModel
 * singletons, and key-state changes from the background thread are marshalled onto the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using RenraDex.Helpers;
using RenraDex.UserControl;
using System.Threading;

namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// Page view model with a single shared instance; the recording thread, the hook and both step
    /// caches live here and are reused across page openings.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        #region private
        /// <summary>
        /// Backing store for Instance; filled on the first read unless a value was assigned first.
        /// </summary>
        private static ProgModeViewModel m_Instance;
        private ObservableCollection<prog_step> prog_list;
        private bool IsMouseHookClose;
        /// <summary>
        /// 1 selects roll mode. Assigning 1 through IsRoll while RollDelay is 0 also sets RollDelay
        /// to 30.
        /// </summary>
        private byte is_roll;
        private bool right_open;
        private bool bIsTipShow;
        private bool prog_full_tip_show;
        /// <summary>
        /// Set by CLOSE and read when recording stops: while true, the stop discards the recording
        /// and clears the flag. OPEN also clears it.
        /// </summary>
        private bool m_cancel_prog_signal;
        private bool btn_recording_state;
        /// <summary>
        /// Three on-screen mouse buttons indexed by their AppCol, filled in LoadedCmd_Execute.
        /// FillButtonMouse picks a slot with button &gt;&gt; 1, so button values 0 to 5 land in
        /// slots 0 to 2.
        /// </summary>
        private ProgKeyboardButton[] prog_key_btn_list;
        /// <summary>
        /// Clone of the key's stored macro taken on OPEN. It is shown and saved whenever the
        /// new-recording cache has no usable steps.
        /// </summary>
        private prog_key left_m_key_prog_cache;
        /// <summary>
        /// Cache for a new recording, allocated with room for 600 steps when recording starts and
        /// set to null on OPEN. PROG_SAVE prefers it over the clone when its step count is above
        /// zero.
        /// </summary>
        private prog_key left_m_key_prog_cache_hold;
        /// <summary>
        /// Thread running receiver_key_config; it is created only once, on the first OPEN.
        /// </summary>
        private Thread hxt;
        /// <summary>
        /// Gate for the receiver thread. It is set while recording and reset on stop; being a
        /// manual-reset event, it lets every loop pass through while set.
        /// </summary>
        private ManualResetEvent m_key_hook_event;
        /// <summary>
        /// Combo flag copied into the saved macro; it starts at 1, and UnloadedCmd_Execute restores
        /// 1 if it was 0.
        /// </summary>
        private byte combo_mode_sel = 1;
        /// <summary>
        /// Roll delay, starting at 30; PROG_SAVE clamps it to 1..6000 before storing it.
        /// </summary>
        private UInt16 roll_delay = 30;
        /// <summary>
        /// Text used by APPLY_DELAY for every list row after the first; opening the right menu
        /// resets it to "1000".
        /// </summary>
        private string progTotalDelay = "1000";
        /// <summary>
        /// Steps packed into each HID step frame by SendProgData. Each step takes 8 bytes from
        /// offset 12, so with 1 a macro of N steps is sent as N step frames after the header.
        /// </summary>
        private const int PROG_STEPS_PER_FRAME = 1;
        #endregion
        //***********************
        #region public
        public Hook hook;

        /** 单例访问器 */
        public static ProgModeViewModel Instance
        {
            // Creates the instance on first read; later reads return the same object.
            get
            {
                if (m_Instance == null)
                    m_Instance = new ProgModeViewModel();
                return m_Instance;
            }
            set
            {
                m_Instance = value;
            }
        }

        /** 单例构造函数 */
        public ProgModeViewModel()
        {
            // ProgList is assigned through its property so bound views get a change notice, and
            // the two commands are bound to their handlers.
            ProgList = new ObservableCollection<prog_step>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }
        //*************
        public ObservableCollection<prog_step> ProgList
        {
            get
            {
                return prog_list;
            }
            set
            {
                prog_list = value;
                NotifyPropertyChanged("ProgList");
            }
        }
        public bool IsMouseHookStop
        {
            get { return IsMouseHookClose; }
            set { IsMouseHookClose = value; }
        }
        /// <summary>
        /// Roll flag shown in the page. OPEN loads it from the stored macro and PROG_SAVE copies it
        /// into the saved one.
        /// </summary>
        public byte IsRoll
        {
            get { return is_roll; }
            set
            {
                is_roll = value;
                // Example: switching to roll while RollDelay is 0 sets it to 30, so the roll delay
                // never starts at zero.
                if (is_roll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                NotifyPropertyChanged("IsRoll");
            }
        }
        public byte IsComboMode
        {
            get { return combo_mode_sel; }
            set
            {
                combo_mode_sel = value;
                NotifyPropertyChanged("IsComboMode");
            }
        }
        /// <summary>
        /// Delay between repeats in roll mode. It is sent low byte first at offsets 13 and 14 of
        /// the header frame.
        /// </summary>
        public UInt16 RollDelay
        {
            get { return roll_delay; }//loop length
            set
            {
                roll_delay = Convert.ToUInt16(value);
                NotifyPropertyChanged("RollDelay");
            }
        }
        public bool IsRightOpen
        {
            get { return right_open; }
            set
            {
                right_open = value;
                NotifyPropertyChanged("IsRightOpen");
            }
        }
        public string TotalDelay
        {
            get { return progTotalDelay; }
            set
            {
                progTotalDelay = value;
                NotifyPropertyChanged("TotalDelay");
            }
        }
        public bool IsTipShow
        {
            get { return bIsTipShow; }
            set
            {
                bIsTipShow = value;
                NotifyPropertyChanged("IsTipShow");
            }
        }
        /// <summary>
        /// Raised when an event arrives after the cache already holds 600 steps; cleared when
        /// recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return prog_full_tip_show; }
            set
            {
                prog_full_tip_show = value;
                NotifyPropertyChanged("ProgFullTipShow");
            }
        }
        /// <summary>
        /// Starting or stopping a recording happens only on a real change, so repeated assignments
        /// of false, as in OPEN and UnloadedCmd_Execute, never run the stop logic twice.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return btn_recording_state;
            }
            set
            {
                if (btn_recording_state != value)
                {
                    btn_recording_state = value;
                    // Start: clear the list and the key flags, allocate a fresh 600-step cache,
                    // notify the device, create the hook, and only then open the gate. The cache
                    // must exist before the gate opens, because the receiver thread writes into
                    // it.
                    if (btn_recording_state)
                    {
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        /***********  enable to record ****************/
                        left_m_key_prog_cache_hold = new prog_key(600);
                        // A conn_index of -1 means no device is connected, so no device command is
                        // sent; a null hidDev is also skipped.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }
                        // A new Hook starts with empty buffers, so events from an earlier session
                        // are never replayed.
                        hook = new Hook(HookMode.KB);
                        m_key_hook_event.Set();
                        /***********  enable to record  ****************/
                    }
                    else
                    {
                        // Closing the gate before dropping the hook makes the thread block at its
                        // next WaitOne. The null check covers stopping when no hook exists.
                        if (hook != null)
                        {
                            m_key_hook_event.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }
                        // A recording is kept only if it has steps and every recorded down has a
                        // matching up. Example: press A, release A gives down 1 and up 1, which is
                        // kept. Stopping while A is still held gives down 1 and up 0, so the cache
                        // count is zeroed and the cloned macro is shown again.
                        if (!m_cancel_prog_signal)
                        {
                            if (left_m_key_prog_cache_hold.step > 0 && left_m_key_prog_cache_hold.down_cnt <= left_m_key_prog_cache_hold.up_cnt)
                            {
                                // Times are turned into gaps before the list is built, so the rows
                                // show the converted values.
                                ADJUST_CYCLE_DELAY_TIME(left_m_key_prog_cache_hold);

                                PROG_TO_LIST_VIEW(left_m_key_prog_cache_hold);
                                FullKeyProgViewModel.Instance.ProgFlagInit(left_m_key_prog_cache_hold);
                            }
                            else
                            {
                                // Zeroing the step count makes PROG_SAVE skip this cache and fall
                                // back to the clone.
                                left_m_key_prog_cache_hold.step = 0;
                                if (left_m_key_prog_cache.step > 0)
                                {
                                    PROG_TO_LIST_VIEW(left_m_key_prog_cache);
                                    FullKeyProgViewModel.Instance.ProgFlagInit(left_m_key_prog_cache);
                                }
                            }
                        }
                        else
                        {
                            // A cancelled stop keeps nothing, and the flag is consumed so the next
                            // stop behaves normally.
                            m_cancel_prog_signal = false;
                        }
                        // Clears the pressed-key display and the full-buffer tip whichever branch
                        // ran.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    NotifyPropertyChanged("IsRecording");
                }
            }
        }
        //***********************
        public RelayCommand RightMenuOpen { get; set; }
        /// <summary>
        /// Opens the delay menu only when not recording and the list has rows, resetting the delay
        /// text to 1000 each time.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "1000";
                IsRightOpen = true;
            }
        }
        public RelayCommand ProgMouseCmd { get; set; }
        /// <summary>
        /// Records an on-screen mouse button press or release. The parameter is "action,button",
        /// for example "1,2" giving state 1 and button 2; a non-numeric part or a value above 255
        /// makes Convert.ToByte throw.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            // Entries are written only while a hook exists, that is while recording.
            if (hook != null)
            {
                string[] par = parameter.ToString().Split(',');
                byte mouse_action = Convert.ToByte(par[0]);
                byte mouse_button = Convert.ToByte(par[1]);
                // The entry goes into clickMouseFIFO at writeAddr with type 1, the hook timer's
                // current delay, the action as state and the button in the row field; the receiver
                // thread reads it back as FillButtonMouse(delay, state, row).
                hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.writeAddr].state = mouse_action;
                hook.clickMouseFIFO.data[(int)hook.clickMouseFIFO.writeAddr].row = mouse_button;
                // writeAddr wraps modulo MAX_PROG_STEP; nothing here stops it from passing
                // readAddr.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton with AppCol 0 to
        /// 2; another child type fails the foreach cast, and a larger AppCol is outside the array.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // The array is created once; later loads replace its entries with the new buttons.
            if (prog_key_btn_list == null)
            {
                prog_key_btn_list = new ProgKeyboardButton[3] { null, null, null, };
            }
            foreach (ProgKeyboardButton key in (parameter as Grid).Children)
            {
                prog_key_btn_list[key.AppCol] = key;
            }
            IsTipShow = false;
            // Loading the page always runs OPEN, which loads the current key's macro.
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Unloading stops any recording, deselects the key, closes the menu, empties the list, and
        /// returns roll to 0 and combo to 1.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsRightOpen) IsRightOpen = false;
            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
            if (IsComboMode == 0)
            {
                IsComboMode = 1;
            }
        }
        /// <summary>
        /// The string parameter is matched case-insensitively to prog_key_page_cmd; a name that
        /// does not match makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((prog_key_page_cmd)Enum.Parse(typeof(prog_key_page_cmd), (string)parameter, true))
            {
                case prog_key_page_cmd.OPEN:
                    {
                        // Any running recording is stopped while the cancel flag still holds its
                        // old value, so a stop after CLOSE discards the recording; the flag is
                        // cleared afterwards.
                        IsRecording = false;
                        m_cancel_prog_signal = false;
                        //clone function is vital!
                        left_m_key_prog_cache = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.clone();
                        // With no new recording, PROG_SAVE uses the clone until a new one is made.
                        left_m_key_prog_cache_hold = null;
                        // Only a stored macro with steps replaces the list and the roll and combo
                        // settings; otherwise the page keeps its current values.
                        if (left_m_key_prog_cache.step > 0)
                        {
                            PROG_TO_LIST_VIEW(left_m_key_prog_cache);
                            IsRoll = left_m_key_prog_cache.is_roll;
                            RollDelay = left_m_key_prog_cache.roll_delay;
                            IsComboMode = left_m_key_prog_cache.is_combo;
                            FullKeyProgViewModel.Instance.ProgFlagInit(left_m_key_prog_cache);
                        }
                        // The receiver thread is started on the first OPEN only; its loop has no
                        // exit, so later openings reuse it.
                        if (hxt == null)
                        {
                            hxt_init();
                        }
                        IsEnabled = true;
                    }
                    break;
                case prog_key_page_cmd.SAVE:
                    PROG_SAVE();
                    break;
                // CLOSE does not stop a recording itself; it only makes the next stop discard it.
                case prog_key_page_cmd.CLOSE:
                    {
                        IsEnabled = false;
                        m_cancel_prog_signal = true;
                    }
                    break;
                // The first row gets the fixed value "4800" and every later row gets TotalDelay;
                // an empty list only closes the menu.
                case prog_key_page_cmd.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "4800";
                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;
                // Closes the menu without changing any row.
                case prog_key_page_cmd.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
            }
        }

        #endregion
        //***********************
        #region private
        /////////////////////////////////////////////////
        private void FillKeyDown(UInt32 delay, int msg, int vk_code, bool is_mouse)
        {
            // Maps a virtual key code to a matrix row and column through KeyList.VK_TO_INDEX,
            // using only its low byte. Codes past the table, or mapped to 0xFF in either column,
            // are dropped.
            byte key_col, key_row;
            if (KeyList.VK_TO_INDEX.GetLength(0) > (vk_code & 0xff))
            {
                key_row = KeyList.VK_TO_INDEX[vk_code & 0xff, 0];
                key_col = KeyList.VK_TO_INDEX[vk_code & 0xff, 1];
                if (key_row != 0xFF && key_col != 0xFF)
                {
                    // The update runs on the UI thread through Dispatcher.Invoke, so the receiver
                    // thread waits until each event is applied before taking the next one.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // pad_enter_detect may rewrite row and column for this code before they
                        // are used.
                        if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)
                        {
                            KeyList.pad_enter_detect(vk_code, ref key_row, ref key_col);
                            // A down is stored only if the key is not already held by either
                            // source. Windows repeats WM_KEYDOWN while a key is held, and only the
                            // first of those becomes a step and raises down_cnt.
                            if (!FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsMouseDown)
                            {
                                left_m_key_prog_cache_hold.down_cnt++;
                                // At 600 steps the event is not stored and the tip is shown;
                                // down_cnt is still raised, so the down and up counts no longer
                                // match.
                                if (left_m_key_prog_cache_hold.step < 600)
                                {
                                    left_m_key_prog_cache_hold.interval[left_m_key_prog_cache_hold.step] = delay;
                                    left_m_key_prog_cache_hold.type[left_m_key_prog_cache_hold.step] = 0;
                                    left_m_key_prog_cache_hold.key_row[left_m_key_prog_cache_hold.step] = key_row;
                                    left_m_key_prog_cache_hold.key_col[left_m_key_prog_cache_hold.step] = key_col;
                                    left_m_key_prog_cache_hold.status[left_m_key_prog_cache_hold.step] = 1;
                                    left_m_key_prog_cache_hold.step += 1;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }

                            // The held flag is set even when no step was added, so the next
                            // repeated down is ignored.
                            if (is_mouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsMouseDown = true;
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsKeyDown = true;
                            }
                        }
                        else if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
                        {
                            KeyList.pad_enter_detect(vk_code, ref key_row, ref key_col);

                            if (is_mouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsMouseDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsKeyDown)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsKeyDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsMouseDown)
                                {
                                    return;
                                }
                            }

                            // An up for a key that was already held before recording began is
                            // still stored. It raises up_cnt above down_cnt, which the stop check
                            // still accepts.
                            left_m_key_prog_cache_hold.up_cnt++;
                            if (left_m_key_prog_cache_hold.step < 600)
                            {
                                left_m_key_prog_cache_hold.interval[left_m_key_prog_cache_hold.step] = delay;
                                left_m_key_prog_cache_hold.type[left_m_key_prog_cache_hold.step] = 0;
                                left_m_key_prog_cache_hold.key_row[left_m_key_prog_cache_hold.step] = key_row;
                                left_m_key_prog_cache_hold.key_col[left_m_key_prog_cache_hold.step] = key_col;
                                left_m_key_prog_cache_hold.status[left_m_key_prog_cache_hold.step] = 0;
                                left_m_key_prog_cache_hold.step += 1;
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
        /// Same down and up rules as FillKeyDown for clickKeyboardFIFO entries, with row and column
        /// given directly and state 1 meaning down; any other state is treated as an up.
        /// </summary>
        private void FillKeyMouse(UInt32 delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        left_m_key_prog_cache_hold.down_cnt++;
                        if (left_m_key_prog_cache_hold.step < 600)
                        {
                            left_m_key_prog_cache_hold.interval[left_m_key_prog_cache_hold.step] = delay;
                            left_m_key_prog_cache_hold.key_row[left_m_key_prog_cache_hold.step] = row;
                            left_m_key_prog_cache_hold.key_col[left_m_key_prog_cache_hold.step] = col;
                            left_m_key_prog_cache_hold.status[left_m_key_prog_cache_hold.step] = 1;
                            left_m_key_prog_cache_hold.step += 1;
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
                    // If the keyboard still holds the key, the release stays silent, as in
                    // FillKeyDown.
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                    {
                        return;
                    }
                    left_m_key_prog_cache_hold.up_cnt++;
                    if (left_m_key_prog_cache_hold.step < 600)
                    {
                        left_m_key_prog_cache_hold.interval[left_m_key_prog_cache_hold.step] = delay;
                        left_m_key_prog_cache_hold.key_row[left_m_key_prog_cache_hold.step] = row;
                        left_m_key_prog_cache_hold.key_col[left_m_key_prog_cache_hold.step] = col;
                        left_m_key_prog_cache_hold.status[left_m_key_prog_cache_hold.step] = 0;
                        left_m_key_prog_cache_hold.step += 1;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }
        /// <summary>
        /// Stores a mouse button step as type 1 with the button and the state as received. It is
        /// not counted in down_cnt or up_cnt, so button steps never affect the check made when
        /// recording stops.
        /// </summary>
        private void FillButtonMouse(UInt32 delay, int state, int button)
        {
            if (left_m_key_prog_cache_hold.step < 600)
            {
                left_m_key_prog_cache_hold.interval[left_m_key_prog_cache_hold.step] = delay;
                left_m_key_prog_cache_hold.type[left_m_key_prog_cache_hold.step] = 1;
                left_m_key_prog_cache_hold.ms_button[left_m_key_prog_cache_hold.step] = (byte)button;
                left_m_key_prog_cache_hold.status[left_m_key_prog_cache_hold.step] = (byte)state;
                left_m_key_prog_cache_hold.step += 1;
            }
            else
            {
                ProgFullTipShow = true;
            }
            // Only the highlight of the on-screen button needs the UI thread; example: button 4 >>
            // 1 selects slot 2, and state 1 lights it while any other state clears it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)state == 1)
                {
                    prog_key_btn_list[(byte)button >> 1].IsMouseDown = true;
                }
                else
                {
                    prog_key_btn_list[(byte)button >> 1].IsMouseDown = false;
                }
            });
        }
        /// <summary>
        /// Rebuilds ProgList with one prog_step per recorded step, replacing any rows already
        /// shown.
        /// </summary>
        private void PROG_TO_LIST_VIEW(prog_key pk)
        {
            if (pk.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < pk.step; i++)
                {
                    ProgList.Add(new prog_step(pk, i));
                }
                return;
            }
            // Reached only for a macro with no steps; every caller here checks the step count
            // first.
            throw new Exception("the prog in keyboard is null");
        }

        /// <summary>
        /// Turns recorded timestamps into gaps between steps. It walks backward so each subtraction
        /// still reads the unchanged earlier value. Example: intervals 0,100,250,400 become
        /// 0,100,150,150. Index 0 keeps its value because the loop stops at i &gt; 0.
        /// </summary>
        private void ADJUST_CYCLE_DELAY_TIME(prog_key left_m_key_prog_cache_hold)
        {
            if (left_m_key_prog_cache_hold.step > 1)
            {
                for (int i = (left_m_key_prog_cache_hold.step - 1); i > 0; i--)
                {
                    left_m_key_prog_cache_hold.interval[i] = left_m_key_prog_cache_hold.interval[i] - left_m_key_prog_cache_hold.interval[i - 1];
                }
            }

        }
        /// <summary>
        /// Queues one header frame and then the step frames for one key into the connected device's
        /// 512-slot sendBuf, using the slot at writeAddr as a byte row. conn_index must point at an
        /// entry with a hidDev, since nothing here checks either one.
        /// </summary>
        public void SendProgData(prog_key prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // Total step count across all keys, sent low byte first. Example: 600 = 0x0258 puts
            // 0x58 in byte 4 and 0x02 in byte 5.
            UInt16 sum = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)sum;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(sum >> 8);

            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // The key's locked value sits in the high nibble and 1 in the low nibble; example:
            // locked 1 gives 0x11.
            NavigationViewModel.Instance.
                fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] =
                (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | 1);
            // Step count, roll flag, combo flag and roll delay are written into the header only
            // when the macro has steps.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.is_roll;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.is_combo;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.roll_delay;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.roll_delay >> 8);
            }
            // writeAddr advances only after WaitSendBufRoom returns, then wraps at 512.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            //****************
            int steps, final_remains;
            // Splits the steps into frames. Example with 4 per frame: 10 steps give 3 frames, the
            // last carrying 2, and 8 steps give 2 frames, the last carrying 4. With the current
            // value of 1 the remainder is always 0, so there is one frame per step and
            // final_remains is 1.
            if (prog_key.step % PROG_STEPS_PER_FRAME == 0)
            {
                steps = (prog_key.step / PROG_STEPS_PER_FRAME);
                final_remains = PROG_STEPS_PER_FRAME;
            }
            else
            {
                steps = prog_key.step / PROG_STEPS_PER_FRAME + 1;
                final_remains = (prog_key.step % PROG_STEPS_PER_FRAME);
            }
            // Each step frame carries 8 and 4, the command, the frame count, the frame index and
            // the last frame's step count. It then gives column before row, the reverse of the
            // header, followed by the total step count, all 16-bit values low byte first.
            for (int i = 0; i < steps; i++)
            {
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)steps;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(steps >> 8);
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;

                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)final_remains;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.
                    fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                int remain;
                // Every frame but the last is full; the last carries final_remains steps.
                if (i != (steps - 1))
                {
                    remain = PROG_STEPS_PER_FRAME;
                }
                else
                {
                    remain = final_remains;
                }
                for (int j = 0; j < remain; j++)
                {
                    // Example with 1 per frame: frame 2, j 0 sends step 2 in bytes 12 to 19.
                    int step_index = i * PROG_STEPS_PER_FRAME + j;
                    byte substep = (byte)(j * 8);
                    // Only the low 16 bits of the interval are sent, in bytes 12 and 13 of the
                    // step's slice.
                    NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                        sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + substep] =
                          (byte)prog_key.interval[step_index];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + substep] =
                        (byte)(prog_key.interval[step_index] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + substep] =
                        prog_key.type[step_index];
                    // A key step (type 0) sends column then row in bytes 17 and 18; a mouse step
                    // (type 1) sends its button in byte 17. The status byte follows at 19 for
                    // both.
                    if (prog_key.type[step_index] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + substep] =
                            prog_key.key_col[step_index];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + substep] =
                            prog_key.key_row[step_index];
                    }
                    else
                    if (prog_key.type[step_index] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + substep] =
                            prog_key.ms_button[step_index];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + substep] =
                        prog_key.status[step_index];
                }
                // Each frame waits for room before the write index moves, as the header did.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.
                    sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Saves only while a device is connected. EnabledLevel is lowered first and raised again
        /// below only when nothing is sent; after a successful send it is left lowered here.
        /// </summary>
        private void PROG_SAVE()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                prog_key pk = null;
                // A new recording wins. Its roll delay is clamped and stored even when roll is
                // off; example: 0 becomes 1 and 7000 becomes 6000, and the page shows the clamped
                // value.
                if (left_m_key_prog_cache_hold != null && left_m_key_prog_cache_hold.step > 0)
                {
                    left_m_key_prog_cache_hold.is_roll = IsRoll;
                    left_m_key_prog_cache_hold.is_combo = IsComboMode;
                    if (RollDelay < 1) RollDelay = 1;
                    if (RollDelay > 6000) RollDelay = 6000;
                    left_m_key_prog_cache_hold.roll_delay = RollDelay;
                    pk = left_m_key_prog_cache_hold;
                }
                else if (left_m_key_prog_cache != null && left_m_key_prog_cache.step > 0)
                {
                    // For the cloned macro, the roll delay changes only in roll mode, so a stored
                    // delay survives while roll is off.
                    left_m_key_prog_cache.is_roll = IsRoll;
                    left_m_key_prog_cache.is_combo = IsComboMode;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1) RollDelay = 1;
                        if (RollDelay > 6000) RollDelay = 6000;
                        left_m_key_prog_cache.roll_delay = RollDelay;
                    }
                    pk = left_m_key_prog_cache;
                }

                // Res marks that nothing was sent, either because there were no steps or because
                // the total exceeded 600.
                bool Res = false;
                if (pk != null && pk.step > 0)
                {
                    // The prog is put in place before the count so that UpdateAllStep includes it.
                    // If all keys together exceed 600 steps, the key gets its previous mode and
                    // macro back and nothing is sent.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    prog_key oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = pk;
                    if (FullKeyProgViewModel.Instance.UpdateAllStep() > 600)
                    {
                        Res = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        // Recounts after restoring, so the totals match the key's previous macro
                        // again.
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show("write key failed,longest 600 step!", "程序错误");
                    }
                    else
                    {
                        // Runs Key_ModReset and Key_MediaReset for this key before sending, and
                        // ReloadKey only after SendProgData has queued every frame.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        SendProgData(pk, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    // Nothing to save; the lowered EnabledLevel is raised again below.
                    Res = true;
                }
                // EnabledLevel is raised again only if it is below zero.
                if (Res && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        /// <summary>
        /// The gate starts closed, so the new thread blocks until a recording starts; it runs at
        /// the highest thread priority.
        /// </summary>
        private void hxt_init()
        {
            m_key_hook_event = new ManualResetEvent(false);
            hxt = new Thread(receiver_key_config);
            hxt.Priority = ThreadPriority.Highest;
            hxt.Start();
        }
        /// <summary>
        /// Each pass waits at the gate, then takes at most one entry from each of the three ring
        /// buffers in a fixed order. An entry is empty when readAddr equals writeAddr, and reads
        /// wrap modulo MAX_PROG_STEP.
        /// </summary>
        private void receiver_key_config()
        {

            while (true)
            {
                m_key_hook_event.WaitOne();
                // A local copy keeps this pass on one hook even if the stop logic sets the field
                // to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {

                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries pass their delay, their wParam as the message and their
                        // hwnd field as the key code to FillKeyDown, which is marked as a keyboard
                        // event.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            FillKeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true) ;

                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;

                    }
                    // On-screen key clicks go to FillKeyMouse.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        FillKeyMouse(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // On-screen mouse button entries go to FillButtonMouse; the row field holds
                    // the button, as written by ProgMouseCmd_Execute.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        FillButtonMouse(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The thread sleeps 1 ms only when all three buffers are empty, so a backlog
                    // is drained without pausing.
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

        #endregion

    }
}

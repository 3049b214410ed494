/*
 * Records which keys trigger a combo key and switches the mode page for that combo. When no combo
 * is selected, OPEN starts a keyboard hook and a polling thread. The thread drains the hook's
 * FIFOs and hands each press to the UI thread, which sets a bit in cur_cbk.trig_key and appends a
 * label to TrigList. When an index is set, OPEN clones that stored combo and rebuilds TrigList
 * from its bitmask instead. NEXT, turning recording off and unloading all stop the hook by parking
 * the thread before clearing it, and the last two also send HOOK_ED_CMD to the connected HID
 * device.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace RenraDex.Keyboard.MOON65
{
    public partial class CBKTrigViewModel : Helpers.ViewModelBase
    {
        #region singleton
        /// <summary>
        /// Created lazily on first get; assigning null through the setter makes the next get build
        /// a fresh instance.
        /// </summary>
        private static CBKTrigViewModel _instance;
        public static CBKTrigViewModel Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new CBKTrigViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        /// <summary>
        /// Combo being edited, either new or a clone of a stored one; trig_key holds one uint mask
        /// per physical row, with one bit per column taken from KeyList.SCAN_VALUE_LIST.
        /// </summary>
        public combo_key cur_cbk;

        /// <summary>
        /// Non-null only from a new-combo OPEN until the next stop; the polling thread reads it on
        /// every pass.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Copy of trig_key taken when editing a stored combo and used to rebuild TrigList; null
        /// for a new combo.
        /// </summary>
        private uint[] key_tmp;
        /// <summary>
        /// Set by CLOSE and SELECTOR_RETURN, cleared again by OPEN and by recording turning off.
        /// </summary>
        private bool end_cmd_flag = false;
        private System.Threading.Thread thread;
        /// <summary>
        /// Gates the polling thread: Set lets it loop, Reset parks it at WaitOne; created together
        /// with the thread in thread_init.
        /// </summary>
        private ManualResetEvent threadManualEvent;

        public CBKTrigViewModel()
        {
            TrigList = new ObservableCollection<combo_key_trig_text>();
        }

        private ObservableCollection<combo_key_trig_text> _trig_list;
        public ObservableCollection<combo_key_trig_text> TrigList
        {
            get { return _trig_list; }
            set
            {
                _trig_list = value;
                OnPropertyChanged("TrigList");
            }
        }

        private bool _is_tip_show = false;
        public bool IsTipShow
        {
            get { return _is_tip_show; }
            set
            {
                _is_tip_show = value;
                OnPropertyChanged("IsTipShow");
            }
        }

        private bool _prog_full_tip_show = false;
        public bool ProgFullTipShow
        {
            get { return _prog_full_tip_show; }
            set
            {
                _prog_full_tip_show = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }

        private Visibility _selector_visible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get { return _selector_visible; }
            set
            {
                _selector_visible = value;
                OnPropertyChanged("SelectorVisible");
            }
        }



        private bool _is_recording = false;
        public bool IsRecording
        {
            get
            {
                return _is_recording;
            }
            set
            {
                // Equal assignments return early, so teardown and the change notification run only
                // on a real transition.
                if (_is_recording != value)
                {
                    _is_recording = value;

                    // Only the switch to off does work; switching on just raises the notification.
                    if(!_is_recording)
                    {
                        if (hook != null)
                        {
                            // Parking the thread first stops new passes; a pass already past
                            // WaitOne finishes with its own local copy of the hook.
                            threadManualEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        // A conn_index of -1 means no device is connected, and this check also
                        // guards the list lookup.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        if (end_cmd_flag)
                        {
                            end_cmd_flag = false;
                        }

                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }

                    OnPropertyChanged("IsRecording");
                }
            }
        }




        #region Load
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            // Loading always lands on the MOD page, which writes cur_cbk.mode, so cur_cbk must
            // already be assigned.
            PageCmd.Execute("MOD");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {

            if (hook != null)
            {
                threadManualEvent.Reset();
                hook.HookClear();
                hook = null;
            }


            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            ComboKeyProgViewModel.Instance.KeyDownClear();
            ProgFullTipShow = false;

            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            if (TrigList.Count > 0) TrigList.Clear();

            // Back to -1 so the next OPEN records a new combo rather than editing a stored one.
            ComboKeyProgViewModel.Instance.new_cbk_index = -1;
            selector_hide();
        }
        #endregion

        #region page_cmd
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string; matching ignores case, so "mod" gives MOD, and a
            // name outside the enum throws.
            cbk_trig_page_cmd _parameter = (cbk_trig_page_cmd)Enum.Parse(typeof(cbk_trig_page_cmd), (string)parameter, true);

            switch (_parameter)
            {
                case cbk_trig_page_cmd.OPEN:

                    end_cmd_flag = false;


                    if (TrigList.Count > 0) TrigList.Clear();
                    ComboKeyProgViewModel.Instance.TrigFlagClear();
                    key_tmp = null;

                    // -1 means a new combo: record live key presses; any other value is an index
                    // into cbkProg.key to edit.
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        cur_cbk = new combo_key();

                        // The thread is created once for the singleton and never exits; later
                        // OPENs only Set the event again.
                        if (thread == null)
                        {
                            thread_init();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook is assigned before Set so the first pass after waking sees it.
                        hook = new Hook(HookMode.KB);
                        threadManualEvent.Set();
                    }
                    else
                    {
                        cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();
                        // Working on a clone keeps the stored combo unchanged until it is saved.
                        key_tmp = cur_cbk.trig_key.Clone() as uint[];
                        key_co_code2trig_key_package(key_tmp);
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        // Editing always reopens on the MOD page, which overwrites the cloned mode
                        // with MOD.
                        PageCmd_Execute("MOD");
                    }
                    
                    IsEnabled = true;
                    break;

                case cbk_trig_page_cmd.CLEAR:
                    // Five zeroed row masks, so later presses start from no trigger keys.
                    cur_cbk.trig_key = new uint[5];
                    TrigList.Clear();
                    break;

                case cbk_trig_page_cmd.NEXT:

                    if (hook != null)
                    {
                        threadManualEvent.Reset();
                        hook.HookClear();
                        hook = null;
                    }

                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        // The new combo takes the slot after the last stored one; with three
                        // stored at 0..2 it becomes index 3.
                        ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                    }

                    selector_show();
                    break;

                case cbk_trig_page_cmd.MOD:
                    cur_cbk.mode = key_mode_t.MOD;
                    CurPage = modPage;
                    selector_hide();
                    break;

                case cbk_trig_page_cmd.PROG:
                    cur_cbk.mode = key_mode_t.PROG;
                    CurPage = progPage;
                    selector_hide();
                    break;

                case cbk_trig_page_cmd.MEDIA:
                    cur_cbk.mode = key_mode_t.MEDIA;
                    CurPage = mediaPage;
                    selector_hide();
                    break;

                case cbk_trig_page_cmd.SAVE:
                    prog_complete();
                    break;

                case cbk_trig_page_cmd.SELECTOR_RETURN:
                case cbk_trig_page_cmd.CLOSE:
                    IsEnabled = false;
                    end_cmd_flag = true;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// The low byte of hwnd is used as a virtual-key index into VK_TO_INDEX, which gives an app
        /// row and column.
        /// </summary>
        private void key_hook_handel(uint DAQ_Key, int wParam, int hwnd, bool is_mouse)
        {
            byte row, col;

            // For example, hwnd 0x1A5 uses index 0xA5; if the table has no row at that index, the
            // event is dropped.
            if (((hwnd & 0xff)) >= KeyList.VK_TO_INDEX.GetLength(0))
            {
                return;
            }

            row = KeyList.VK_TO_INDEX[(hwnd & 0xff), 0];
            col = KeyList.VK_TO_INDEX[(hwnd & 0xff), 1];

            if ((KeyList.is_phy_key(row, col) == true) && (row != 0xff) && (col != 0xff))
            {
                // Invoke blocks the polling thread until the UI thread has handled the event, so
                // TrigList and the pkb flags change only on the UI thread and in FIFO order.
                Application.Current.Dispatcher.Invoke(() =>
                {

                    if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                    {
                        // Only the first press of a key that is not held runs the keypad-enter
                        // adjustment and shows the tip; auto-repeat downs skip both.
                        if ((ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false) && (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false))
                        {
                            KeyList.pad_enter_detect(hwnd, ref row, ref col);

                            ProgFullTipShow = true;
                        }

                        if (is_mouse)
                            ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        else
                            ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;

                        KeyList.app_to_phy_index(ref row, ref col);

                        // The bit test ignores duplicates: if app key row 2, column 3 maps to
                        // physical row r and column c, the first press ORs SCAN_VALUE_LIST[c] into
                        // trig_key[r] and adds one label, and later presses find the bit set and
                        // add nothing.
                        if ((cur_cbk.trig_key[row] & KeyList.SCAN_VALUE_LIST[col]) == 0)
                        {
                            cur_cbk.trig_key[row] |= KeyList.SCAN_VALUE_LIST[col];
                            // Labels are indexed by app position, so the physical indices are
                            // converted back before the lookup.
                            KeyList.phy_to_app_index(ref row, ref col);
                            TrigList.Add(new combo_key_trig_text(KeyList.KEY_CHAR_LIST[row, col]));
                        }
                    }
                    else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                    {
                        // Key-up runs the keypad-enter adjustment every time, so the same flag set
                        // on key-down is cleared.
                        KeyList.pad_enter_detect(hwnd, ref row, ref col);

                        if (is_mouse)
                        {
                            ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                        }
                        else
                        {
                            ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        }


                    }

                });
            }
        }


        /// <summary>
        /// Handles clicks on the on-screen keyboard: state 1 adds the key under the same rule as a
        /// real press, and any other state clears IsMouseDown.
        /// </summary>
        private void click_key_handel(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    // A key that is already held physically or by mouse is not added again through
                    // a click.
                    if ((ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false) && (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false) && KeyList.is_phy_key(row, col))
                    {
                        KeyList.app_to_phy_index(ref row, ref col);
                        if ((cur_cbk.trig_key[row] & KeyList.SCAN_VALUE_LIST[col]) == 0)
                        {
                            cur_cbk.trig_key[row] |= KeyList.SCAN_VALUE_LIST[col];
                            KeyList.phy_to_app_index(ref row, ref col);
                            TrigList.Add(new combo_key_trig_text(KeyList.KEY_CHAR_LIST[row, col]));
                        }
                    }
                }
                else
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                }
            });
        }

        private void selector_show()
        {
            // Skips the assignment when already visible, so no redundant change notification is
            // raised.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void selector_hide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }


        /// <summary>
        /// Clears TrigList for a key that has steps; a key with zero steps is rejected with an
        /// exception.
        /// </summary>
        private void Flag_2_str(prog_key prog_key)
        {
            if (prog_key.step > 0)
            {
                if (TrigList.Count > 0)
                {
                    TrigList.Clear();
                }
            }
            else
            {
                throw new Exception("push a trig_key with no trig");
            }
        }

        /// <summary>
        /// Rebuilds TrigList from a stored mask by scanning five rows by fifteen columns and adding
        /// one label for each set bit, in row-then-column order.
        /// </summary>
        private void key_co_code2trig_key_package(uint[] k)
        {
            string x = "";
            byte r = 0;
            byte c = 0;

            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    // A bit counts only when every bit of that column's scan value is present in
                    // the row mask.
                    if ((k[i] & KeyList.SCAN_VALUE_LIST[j]) == KeyList.SCAN_VALUE_LIST[j])
                    {
                        if (x != "") x += ", ";
                        r = (byte)i;
                        c = (byte)j;
                        KeyList.phy_to_app_index(ref r, ref c);

                        TrigList.Add(new combo_key_trig_text(KeyList.KEY_CHAR_LIST[r, c]));
                    }
                }
            }
        }

        public void SendProgData(prog_key prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
        }

        private void prog_complete()
        {
        }
        //--------------	hook ---------------------------
        private void thread_init()
        {
            //开辟线程变量
            threadManualEvent = new ManualResetEvent(false);

            //线程初始化
            thread = new System.Threading.Thread(new System.Threading.ThreadStart(thread_save_hook));
            // Highest priority keeps the FIFOs drained promptly while keys are being recorded.
            thread.Priority = System.Threading.ThreadPriority.Highest;
            thread.Start();
        }



        /// <summary>
        /// Loops forever, handling at most one entry from each of the two consumed FIFOs per pass.
        /// </summary>
        private void thread_save_hook()
        {
            while (true)
            {
                threadManualEvent.WaitOne();

                // Reads the field once so that another thread setting it to null mid-pass cannot
                // break this pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only type 0 entries reach key_hook_handel; other types are consumed
                        // without action.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            key_hook_handel(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        hook.hookFIFO.readAddr++;
                        // Wraps the read index, so MAX_PROG_STEP - 1 plus one becomes 0.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        click_key_handel(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Sleeps only when all three FIFOs, including clickMouseFIFO, which this loop
                    // does not read, have read equal to write.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                }

            }
        }


    }
}

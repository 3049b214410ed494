/*
 * Captures the set of keys that triggers a combo key and lets the user pick what the combo does
 * next. On OPEN for a new combo, a worker thread is started once, the device is sent HOOK_OP_CMD,
 * a keyboard Hook is created and an event is signalled so the worker polls the hook's FIFOs. Each
 * polled entry is marshalled to the UI thread, which flags the key as down in
 * ComboKeyProgViewModel.pkb, ORs its bit into cur_cbk.trig_key and appends its label to TrigList.
 * NEXT stops the hook and shows the selector, and MOD, PROG and MEDIA set the mode and navigate to
 * the matching page. Turning IsRecording off or unloading the page undoes the hook in the same
 * order: reset the event, clear the hook, null the field, then send HOOK_ED_CMD.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Threading;

namespace RenraDex.Keyboard.U98
{
    public class CBKTrigViewModel : ViewModelBase
    {
        /// <summary>
        /// Standard Win32 keyboard message codes, compared against the wParam of each hooked
        /// keyboard event to tell presses from releases.
        /// </summary>
        const int WM_KEYDOWN = 0x0100;
        const int WM_KEYUP = 0x0101;
        const int WM_SYSKEYDOWN = 0x0104;
        const int WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Lazy singleton: created on first read of Instance, and the setter can replace it.
        /// </summary>
        static CBKTrigViewModel _instance = null;
        public static CBKTrigViewModel Instance {
            get
            {
                if (_instance == null) _instance = new CBKTrigViewModel();
                return _instance;
            }
            set { _instance = value; }
        }
        /// <summary>
        /// The combo being edited: a fresh ComboKey for a new entry, or a clone of the stored one
        /// when editing, so changes stay off the stored combo until saved elsewhere.
        /// </summary>
        public ComboKey cur_cbk;

        Visibility _SelectorVisible = Visibility.Hidden;
        public CBKTrigViewModel()
        {
            TrigList = new ObservableCollection<TrigText>();
        }

        ObservableCollection<TrigText> _TrigList = null;
        public ObservableCollection<TrigText> TrigList
        {
            get { return _TrigList; }
            set { _TrigList = value; OnPropertyChanged("TrigList"); }
        }

        bool _IsTipShow = false;
        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set { _IsTipShow = value; OnPropertyChanged("IsTipShow"); }
        }

        bool _ProgFullTipShow = false;
        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set { _ProgFullTipShow = value; OnPropertyChanged("ProgFullTipShow"); }
        }


        public Visibility SelectorVisible
        {
            get { return _SelectorVisible; }
            set { _SelectorVisible = value; OnPropertyChanged("SelectorVisible"); }
        }

        /// <summary>
        /// Set by CLOSE or SELECTOR_RETURN and cleared again when IsRecording turns false.
        /// </summary>
        bool autostop_flag = false;

        bool _IsRecording = false;
        public bool IsRecording
        {
            get
            {
                return _IsRecording;
            }
            set
            {
                // Teardown runs only when the value actually changes to false, so setting false
                // twice does not send HOOK_ED_CMD twice.
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (!_IsRecording)
                    {
                        if (hook != null)
                        {
                            // The event is reset before the hook is cleared so the worker thread
                            // blocks on its next WaitOne instead of polling a hook being torn
                            // down.
                            HookThreadEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        // conn_index of -1 means no device is selected, so no end-of-hook command
                        // is sent.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }

                        if (autostop_flag)
                        {
                            autostop_flag = false;
                        }

                        // Releases the pressed-key flags on the on-screen keyboard so keys held
                        // when recording stopped do not stay highlighted.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        public Hook hook;

        /// <summary>
        /// Copy of the stored trigger bits taken when an existing combo is opened; reset to null on
        /// every OPEN.
        /// </summary>
        uint[] save_key = null;
        Thread MyThread = null;
        /// <summary>
        /// Gates the worker thread: set while a hook is live, reset to park the thread. Created in
        /// StartGuiThread, so it exists only after the first new-combo OPEN.
        /// </summary>
        ManualResetEvent HookThreadEvent = null;

        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;

            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Performs the same hook teardown as turning IsRecording off, then also deselects the
        /// current key, empties the trigger list, resets new_cbk_index to -1 so the next OPEN
        /// starts a new combo, and hides the selector.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                HookThreadEvent.Reset();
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

            ComboKeyProgViewModel.Instance.KeyDownClear();
            ProgFullTipShow = false;

            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            
            if (TrigList.Count > 0) { 
                TrigList.Clear(); 
            }

            ComboKeyProgViewModel.Instance.new_cbk_index = -1;

            HideSelector();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command string is parsed case-insensitively, so "open" and "OPEN" both match; a
            // string naming no CBKTrigPageCmd makes Enum.Parse throw, and a non-string parameter
            // fails the cast.
            switch (Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true))
            {
                case CBKTrigPageCmd.OPEN:

                    autostop_flag = false;
                    if (TrigList.Count > 0) { 
                        TrigList.Clear(); 
                    }
                    ComboKeyProgViewModel.Instance.TrigFlagClear();
                    save_key = null;

                    // An index of -1 means a new combo is being created and keys must be captured
                    // live; any other index points at an existing combo in cbkProg.key to edit.
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        cur_cbk = new ComboKey();
                        // The worker thread is started only once and then kept, parked or running,
                        // across later OPENs.
                        if (MyThread == null)
                        {
                            StartGuiThread();
                        }

                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }

                        if (hook != null)
                        {
                            hook.HookClear();
                        }
                        // The previous hook is cleared before a new one replaces it; Set then
                        // wakes the worker, which reads this.hook on each pass.
                        hook = new Hook(HookMode.KB);
                        HookThreadEvent.Set();                       
                    }
                    else
                    {
                        // Editing path: the existing trigger is cloned, its labels are rebuilt
                        // into TrigList by KeyInit, and the page jumps straight to the selector
                        // through a recursive NEXT without starting a hook.
                        cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();
                        save_key = (uint[])cur_cbk.trig_key.Clone();

                        KeyInit(save_key);

                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        PageCmd_Execute("NEXT");
                    }

                    IsEnabled = true;

                    break;

                case CBKTrigPageCmd.CLEAR:
                    
                    // Six zeroed rows drop every captured bit; the pressed-key flags in pkb are
                    // left as they are.
                    cur_cbk.trig_key = new uint[6];
                    TrigList.Clear();

                    break;
                case CBKTrigPageCmd.NEXT:


                    if (hook != null)
                    {
                        HookThreadEvent.Reset();
                        hook.HookClear();
                        hook = null;
                    }

                    // Only a new combo gets an index here: key_cnt is the next free slot, so with
                    // 3 stored combos the new one becomes index 3. When editing, the index set by
                    // the caller is kept.
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                    }
                    ShowSelector();
                    break;

                case CBKTrigPageCmd.MOD:
                    cur_cbk.mode = KEY_MODE.MOD;
                    CurPage = new Uri("/Keyboard/U98/ComboKeyModPage.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case CBKTrigPageCmd.PROG:
                    cur_cbk.mode = KEY_MODE.PROG;
                    CurPage = new Uri("/Keyboard/U98/ComboKeyMacroPage.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case CBKTrigPageCmd.MEDIA:
                    cur_cbk.mode = KEY_MODE.MEDIA;
                    CurPage = new Uri("/Keyboard/U98/ComboKeyMediaPage.xaml", UriKind.Relative);
                    HideSelector();
                    break;

                case CBKTrigPageCmd.SAVE:
                    SaveTrigKey();
                    break;
                case CBKTrigPageCmd.SELECTOR_RETURN:
                case CBKTrigPageCmd.CLOSE:
                    // Disables the page and marks the stop as automatic; the flag is cleared again
                    // when IsRecording turns false.
                    IsEnabled = false;
                    autostop_flag = true;
                    break;
                case CBKTrigPageCmd.RECORD:
                case CBKTrigPageCmd.COMPLETE:
                case CBKTrigPageCmd.APPLY_DELAY:
                case CBKTrigPageCmd.CANCEL_DELAY:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles one hooked keyboard event on the worker thread. The low byte of kbdFlags is a
        /// virtual-key code used as a row of VK_TO_INDEX, whose two columns give the on-screen row
        /// and column; 255 in either column means the key has no position.
        /// </summary>
        void keyboardHook(uint delay, int wParam, int kbdFlags, bool mouse)
        {
            if ((kbdFlags & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = KeyList.VK_TO_INDEX[kbdFlags & 0xFF, 0];
                byte col = KeyList.VK_TO_INDEX[kbdFlags & 0xFF, 1];
                if (KeyList.IsPhyKey(row, col))
                {
                    if ((row != 255) && (col != 255))
                    {
                        // Invoke runs the update on the UI thread, because TrigList is an
                        // ObservableCollection and pkb keys drive bound visuals.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN)
                            {
                                // The detection step and tip run only on the first press of a key,
                                // not on auto-repeat while it is already flagged down by keyboard
                                // or mouse.
                                if ((ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown || ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown) == false)
                                {
                                    // EnterDetected takes row and col by ref and may rewrite them,
                                    // so every later use refers to the possibly adjusted position.
                                    KeyList.EnterDetected(kbdFlags, ref row, ref col);
                                    ProgFullTipShow = true;
                                }

                                if (mouse)
                                {
                                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                                }
                                else
                                {
                                    ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                                }


                                // trig_key is indexed by physical row with one ScanValueList bit
                                // per physical column. For example, physical row 2, column 3 sets
                                // trig_key[2] |= ScanValueList[3]. The indices are mapped back to
                                // app space only to look up the label in keyStr.
                                KeyList.AppToPhyIndex(ref row, ref col);
                                // A key whose bit is already set adds nothing, so TrigList never
                                // shows the same key twice.
                                if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                                {
                                    cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];
                                    KeyList.PhyToAppIndex(ref row, ref col);
                                    TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                                }

                            }
                            else if (wParam == WM_KEYUP || wParam == WM_SYSKEYUP)
                            {
                                // On release, EnterDetected runs unconditionally so the flag
                                // cleared is at the same position that was set on press.
                                KeyList.EnterDetected(kbdFlags, ref row, ref col);
                                if (mouse)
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
            }
        }

        /// <summary>
        /// Handles a click on the on-screen keyboard. State 1 is a press: the key is added the same
        /// way as a hooked key, unless it is already flagged down. Any other state clears only
        /// IsMouseDown at the given position.
        /// </summary>
        void clickKeyBoard(uint delay, byte state, byte phy_row, byte phy_col)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if ((state == 1))
                {
                    if ((ComboKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown || ComboKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown) == false)
                    {
                        // Positions that are not physical keys are ignored, so a press there adds
                        // no bit or label.
                        if (KeyList.IsPhyKey(phy_row, phy_col))
                        {
                            KeyList.AppToPhyIndex(ref phy_row, ref phy_col);
                            if ((cur_cbk.trig_key[phy_row] & KeyList.ScanValueList[phy_col]) == 0)
                            {
                                cur_cbk.trig_key[phy_row] |= KeyList.ScanValueList[phy_col];
                                KeyList.PhyToAppIndex(ref phy_row, ref phy_col);
                                TrigList.Add(new TrigText(KeyList.keyStr[phy_row, phy_col]));
                            }
                        }

                    }
                }
                else
                {

                    ComboKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown = false;

                }
            });
        }

        void ShowSelector()
        {
            // Both helpers change the property only when needed, so no PropertyChanged is raised
            // for an unchanged value. HideSelector acts only on Visible, so a Collapsed value is
            // left as it is.
            if (SelectorVisible != Visibility.Visible) { SelectorVisible = Visibility.Visible; }
        }

        void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible) { SelectorVisible = Visibility.Hidden; }
        }

        /// <summary>
        /// A ProgKey with zero steps is rejected with an exception; otherwise the trigger list is
        /// emptied.
        /// </summary>
        private void ProgKeyInit(ProgKey a)
        {
            if (a.step > 0)
            {
                if (TrigList.Count > 0) { TrigList.Clear(); }
            }
            else
            {
                throw new Exception("ZeroKeyEvent");
            }
        }

        /// <summary>
        /// Walks all 6 rows × 18 columns of the stored trigger. Every column whose full
        /// ScanValueList mask is present adds a label, in row-then-column order. For example, bits
        /// at row 0 column 5 and row 1 column 2 list the first before the second.
        /// </summary>
        void KeyInit(uint[] key_data)
        {
            string s = "";
            byte app_row = 0;
            byte app_col = 0;
            for (int i = 0; i < 6; ++i)
            {
                for (int j = 0; j < 18; ++j)
                {
                    if ((key_data[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        if (s != "")
                        {
                            s += "+";
                        }
                        app_row = (byte)i;
                        app_col = (byte)j;
                        KeyList.PhyToAppIndex(ref app_row, ref app_col);
                        TrigList.Add(new TrigText(KeyList.keyStr[app_row, app_col]));
                    }
                }
            }
        }


        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
        }

        void SaveTrigKey()
        {
        }

        /// <summary>
        /// The event starts unsignalled, so the new thread blocks on WaitOne until OPEN calls Set.
        /// </summary>
        void StartGuiThread()
        {
            HookThreadEvent = new ManualResetEvent(false);
            MyThread = new Thread(new ThreadStart(GUIThread));
            MyThread.Priority = ThreadPriority.Highest;
            MyThread.Start();
        }

        /// <summary>
        /// Polls the current hook's ring buffers. Each pass handles at most one keyboard entry and
        /// one click entry, advancing each read index modulo MAX_PROG_STEP, so an index reaching
        /// MAX_PROG_STEP wraps to 0.
        /// </summary>
        void GUIThread()
        {
            while (true)
            {
                HookThreadEvent.WaitOne();
                // this.hook is copied to a local first because the UI thread can null the field at
                // any time; the copy keeps this pass working on one hook object.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            // The entry's hwnd field is passed as kbdFlags, and keyboardHook reads
                            // its low byte as the virtual-key code.
                            keyboardHook(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        clickKeyBoard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The 1 ms sleep happens only when all three FIFOs, including clickMouseFIFO,
                    // are drained; otherwise the loop continues at once to keep up with queued
                    // input.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

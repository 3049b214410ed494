/*
 * Records the trigger keys of a combo key. When a new combo key is opened, OPEN installs a
 * keyboard hook, and a background thread drains the hook's FIFOs; each physical key press or
 * on-screen key click sets a bit in cur_cbk.trig_key and adds a name to TrigList. When an existing
 * combo key is edited, its trigger bits are listed without a hook and the flow jumps straight to
 * NEXT. PageCmd_Execute drives the page: OPEN starts capture, NEXT ends it and shows the selector,
 * and MOD, PROG and MEDIA pick the mode and navigate. Key states, new_cbk_index, the active
 * connection and cbkProg are shared with ComboKeyProgViewModel and NavigationViewModel.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Threading;

namespace RenraDex.Keyboard.YU65
{
    public class CBKTrigViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared instance; the Instance setter can replace
        /// it.
        /// </summary>
        private static CBKTrigViewModel _instance = null;

        /// <summary>
        /// The combo key being edited. It is a new ComboKey for a new key, or the Clone() of the
        /// stored cbkProg entry when editing.
        /// </summary>
        public ComboKey cur_cbk;
        ObservableCollection<TrigText> _trigList = null;
        bool _isTipShow = false;
        bool _progFullTip = false;
        Visibility _selectorVis = Visibility.Hidden;
        bool _isRecording = false;
        /// <summary>
        /// Set by CLOSE and SELECTOR_RETURN; cleared by OPEN and when recording stops.
        /// </summary>
        private bool bNeedRestorePage = false;

        /// <summary>
        /// Non-null only while a new key's triggers are being captured; the hook thread reads it
        /// afresh on every pass.
        /// </summary>
        public Hook hook = null;
        /// <summary>
        /// Copy of the edited key's trigger bits; null when a new key is being recorded.
        /// </summary>
        uint[] pending_trig_key = null;
        Thread hook_trig_key;
        /// <summary>
        /// Gates HookThreadProc: Set while capture runs, Reset before the hook is cleared so the
        /// thread blocks in WaitOne.
        /// </summary>
        ManualResetEvent hook_signtrig_key;

        public static CBKTrigViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CBKTrigViewModel();
                }
                return CBKTrigViewModel._instance;
            }
            set
            {
                _instance = value;
            }
        }

        public ObservableCollection<TrigText> TrigList
        {
            get { return _trigList; }
            set
            {
                _trigList = value;
                RaisePropertyChanged("TrigList");
            }
        }
        public bool IsTipShow
        {
            get { return _isTipShow; }
            set
            {
                _isTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }
        public bool ProgFullTipShow
        {
            get { return _progFullTip; }
            set
            {
                _progFullTip = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
        }
        public Visibility SelectorVisible
        {
            get { return _selectorVis; }
            set
            {
                _selectorVis = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                // Acts only on a real change, so setting the same value twice does not tear down
                // twice or raise a second notification.
                if (_isRecording != value)
                {
                    _isRecording = value;
                    if (!_isRecording)
                    {
                        //结束触发键录入

                        if (hook != null)
                        {
                            // Order matters: the event is reset first so the hook thread stops
                            // polling, then the hook is cleared and dropped.
                            hook_signtrig_key.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        // conn_index -1 means no connection; the && short-circuit keeps
                        // fastConnList from being indexed with -1. HOOK_ED_CMD pairs with the
                        // HOOK_OP_CMD sent by OPEN.
                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        if (bNeedRestorePage)
                        {
                            bNeedRestorePage = false;
                        }

                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        //清除课总体提示，清除已经选中的按键
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChanged("IsRecording");
                }
            }
        }

        public CBKTrigViewModel()
        {
            TrigList = new ObservableCollection<TrigText>();
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Each load starts a fresh OPEN, so a new key begins capturing and an edited key goes
            // straight to the selector.
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Same teardown as stopping recording, so leaving the page never leaves the hook
            // installed or the thread polling.
            if (hook != null)
            {
                hook_signtrig_key.Reset();
                hook.HookClear();
                hook = null;

            }

            if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            ComboKeyProgViewModel.Instance.KeyDownClear();
            //清除课总体提示，清除已经选中的按键
            ProgFullTipShow = false;
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (TrigList.Count > 0)
            {
                TrigList.Clear();
            }
            // Resetting to -1 makes the next OPEN treat the page as recording a new combo key.
            ComboKeyProgViewModel.Instance.new_cbk_index = -1;
            HideSelector();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is matched to a CBKTrigPageCmd name ignoring case; a name that
            // matches none makes Enum.Parse throw.
            switch ((CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true))
            {
                case CBKTrigPageCmd.OPEN:
                    bNeedRestorePage = false;
                    if (TrigList.Count > 0)
                    {
                        TrigList.Clear();
                    }

                    // Old trigger flags and pending bits are dropped before either branch fills
                    // them again.
                    ComboKeyProgViewModel.Instance.TrigFlagClear();
                    pending_trig_key = null;

                    // -1 marks a new combo key; any other value is the index of the stored key
                    // being edited.
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        cur_cbk = new ComboKey();
                        // The hook thread is created once and reused by later OPENs, which only
                        // Set its event.
                        if (hook_trig_key == null)
                        {
                            StartHookThread();
                        }

                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            // The device is told that hooking starts before the Hook is built and
                            // the thread is woken to read it.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        hook = new Hook(HookMode.KB);
                        hook_signtrig_key.Set();
                    }
                    else
                    {
                        //修改按键 复制组合键对象
                        cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();
                        // The edited key's trigger bits are copied into pending_trig_key and
                        // listed; TrigFlagInit marks them, and NEXT then shows the selector
                        // without installing any hook.
                        pending_trig_key = (uint[])cur_cbk.trig_key.Clone();
                        LoadTrigList(pending_trig_key);
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        PageCmd_Execute("NEXT");
                    }
                    IsEnabled = true;
                    break;

                case CBKTrigPageCmd.CLEAR:
                    // Clears the five rows of trigger bits and the shown names; the pkb key states
                    // are left as they are.
                    cur_cbk.trig_key = new uint[5];
                    TrigList.Clear();
                    break;

                case CBKTrigPageCmd.NEXT:
                    // Ends capture in the same Reset, HookClear, null order as the IsRecording
                    // setter.
                    if (hook != null)
                    {
                        hook_signtrig_key.Reset();
                        hook.HookClear();
                        hook = null;

                    }
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        // A new key gets the slot after the last stored one, e.g. key_cnt 3 gives
                        // new_cbk_index 3.
                        ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                    }
                    ShowSelector();
                    break;

                case CBKTrigPageCmd.MOD:
                    // Each mode command stores the mode on cur_cbk, navigates to that mode's page
                    // and hides the selector.
                    cur_cbk.mode = KEY_MODE.MOD;
                    CurPage = new Uri("Keyboard/YU65/CBKTrigMode.xaml", UriKind.Relative);
                    HideSelector();
                    break;

                case CBKTrigPageCmd.PROG:
                    cur_cbk.mode = KEY_MODE.PROG;
                    CurPage = new Uri("Keyboard/YU65/CBKTrigProg.xaml", UriKind.Relative);
                    HideSelector();
                    break;

                case CBKTrigPageCmd.MEDIA:
                    cur_cbk.mode = KEY_MODE.MEDIA;
                    CurPage = new Uri("Keyboard/YU65/CBKTrigMedia.xaml", UriKind.Relative);
                    HideSelector();
                    break;

                case CBKTrigPageCmd.SAVE:
                    SaveTrigKey();
                    break;

                case CBKTrigPageCmd.SELECTOR_RETURN:
                case CBKTrigPageCmd.CLOSE:
                    // CLOSE and SELECTOR_RETURN both disable the page and set the restore flag.
                    IsEnabled = false;
                    bNeedRestorePage = true;
                    break;

            }

        }

        /// <summary>
        /// Runs on the hook thread. The low byte of hotkey indexes VK_TO_INDEX to get an app row
        /// and column, which must be a physical key with neither value 0xFF. The work is done on
        /// the UI thread through Dispatcher.Invoke, which blocks the hook thread until it finishes.
        /// </summary>
        void HandleHookKey(uint delay, int vkAndMsg, int hotkey, bool isMouse)
        {
            if (((hotkey & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0)))
            {
                byte row = KeyList.VK_TO_INDEX[hotkey & 0xFF, 0], col = KeyList.VK_TO_INDEX[hotkey & 0xFF, 1];
                if ((KeyList.IsPhyKey(row, col)) && (row != 0xFF) && (col != 0xFF))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if ((vkAndMsg == Hook.WM_KEYDOWN) || (vkAndMsg == Hook.WM_SYSKEYDOWN))
                        {
                            // Only the first press of a key that is neither key-down nor
                            // mouse-down calls EnterDetected, which may change row and col, and
                            // shows the full tip.
                            if ((!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) && (!ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown))
                            {
                                KeyList.EnterDetected(hotkey, ref row, ref col);
                                ProgFullTipShow = true;
                            }
                            if (isMouse)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }
                            // trig_key and ScanValueList are indexed by physical row and column,
                            // so the app index is converted first and converted back for the
                            // keyStr name.
                            KeyList.AppToPhyIndex(ref row, ref col);
                            // The bit is added only once, so repeated keydowns from a held key add
                            // no second TrigList entry; e.g. a row value of 0 with
                            // ScanValueList[col] 4 becomes 4, and a later keydown sees 4 & 4 != 0
                            // and skips.
                            if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                            {
                                cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];
                                KeyList.PhyToAppIndex(ref row, ref col);
                                TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                            }
                        }
                        else if ((vkAndMsg == Hook.WM_KEYUP) || (vkAndMsg == Hook.WM_SYSKEYUP))
                        {
                            // Key-up always runs EnterDetected, then clears the flag matching the
                            // source of the event.
                            KeyList.EnterDetected(hotkey, ref row, ref col);
                            if (isMouse)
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

        /// <summary>
        /// row and col come from the click FIFO already in app coordinates. State 1 is a press that
        /// adds the key's trigger bit, same as a key press; any other state clears IsMouseDown.
        /// </summary>
        void HandleClickKey(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    // A key already held on the keyboard or with the mouse is not added again by a
                    // click.
                    if ((!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) && (!ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown) && KeyList.IsPhyKey(row, col))
                    {
                        KeyList.AppToPhyIndex(ref row, ref col);
                        if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                        {
                            cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];
                            KeyList.PhyToAppIndex(ref row, ref col);
                            TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                        }
                    }
                }
                else
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                }
            });
        }
        void ShowSelector()
        {
            // Sets the property only on a change, so no extra change notification is raised.
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;  //组合键选择器弹出
            }
        }

        void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        void LoadTrigKey(ProgKey pk)
        {
            // A step count of 0 throws; a positive step only clears the shown names.
            if (pk.step > 0)
            {
                if (TrigList.Count > 0)
                {
                    TrigList.Clear();
                }
            }
            else
            {
                throw new Exception("LoadTrigKey[0]内部错误!");
            }

        }

        /// <summary>
        /// Rebuilds the names from trigger bits: 5 rows by 15 columns, row-major, so keys must hold
        /// at least 5 entries. A key counts when all bits of its ScanValueList mask are set in that
        /// row.
        /// </summary>
        void LoadTrigList(uint[] keys)
        {
            string strTmp = "";
            byte row = 0, col = 0;

            for (int i = 0; i < 5; ++i)
            {
                for (int j = 0; j < 15; ++j)
                {
                    if ((keys[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        if (strTmp != "")
                        {
                            strTmp += "+";
                        }
                        row = (byte)i;
                        col = (byte)j;
                        // i and j are physical positions; keyStr needs the app position.
                        KeyList.PhyToAppIndex(ref row, ref col);
                        TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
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

        void StartHookThread()
        {
            // The event starts unsignaled, so the thread blocks until OPEN sets it; the thread
            // runs at Highest priority.
            hook_signtrig_key = new ManualResetEvent(false);
            hook_trig_key = new Thread(HookThreadProc);
            hook_trig_key.Priority = ThreadPriority.Highest;
            hook_trig_key.Start();
        }

        /// <summary>
        /// Polls for ever while the event is set. The hook is copied to a local so that the UI
        /// thread nulling the field cannot affect the current pass.
        /// </summary>
        void HookThreadProc()
        {
            while (true)
            {
                hook_signtrig_key.WaitOne();

                Hook hook = this.hook;
                if (hook != null)
                {
                    // Each pass handles at most one entry from the hook FIFO and one from the
                    // click FIFO; readAddr equal to writeAddr means the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // For type 0 entries the wParam field is passed as the message and the
                            // hwnd field as the hotkey code.
                            HandleHookKey(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        ++hook.hookFIFO.readAddr;
                        // Wraps the read index as a ring buffer, e.g. with MAX_PROG_STEP 100,
                        // readAddr 99 becomes 100 and then 0.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        HandleClickKey(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        ++hook.clickKeyboardFIFO.readAddr;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The thread sleeps 1 ms only when all three FIFOs are empty; otherwise it
                    // loops straight on.
                    if ((hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr) && (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr) && (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr))
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }

    }
}

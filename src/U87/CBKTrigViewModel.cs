/*
 * Records the trigger keys of a combo key for the keyboard editor, either live from a keyboard
 * hook or by loading an existing combo key. A background thread drains the hook's FIFOs and hands
 * each event to the UI thread. There, the event sets a bit in cur_cbk.trig_key and appends a label
 * to TrigList. The hook field and the mre event are shared between the UI and the worker: OPEN
 * creates the hook and sets mre, and every shutdown path resets mre before dropping the hook.
 * NEXT, MOD, PROG and MEDIA then move on through a selector whose visibility is driven by
 * SelectorVisible.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using RenraDex.Helpers;
using System.Threading;

namespace RenraDex.Keyboard.U87
{
    public class CBKTrigViewModel : ViewModelBase
    {
        /* Common */
        private static CBKTrigViewModel _instance;
        /// <summary>
        /// Created lazily on first read, without locking; the setter lets callers replace the
        /// shared instance.
        /// </summary>
        public static CBKTrigViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new CBKTrigViewModel();
                return _instance;
            }

            set { _instance = value; }
        }

        /// <summary>
        /// trig_key holds six row masks, one bit per column, as CLEAR's new uint[6] and
        /// TrigListInit's 6-by-17 scan assume.
        /// </summary>
        public ComboKey cur_cbk = null;
        private ObservableCollection<TrigText> trigList = null;
        private Visibility selectorVisible = Visibility.Hidden;
        private bool isTipShow;
        private bool progFullTipShow = false;
        private bool isRecording = false;
        private bool isSelectorOpen = false;
        public Hook hook = null;
        /// <summary>
        /// Holds a separate array copy of the loaded key's trigger masks when an existing combo key
        /// is edited; null while a new one is recorded.
        /// </summary>
        uint[] or_trig_key;
        /// <summary>
        /// Created on the first new recording and reused afterwards; mre gates it, with Set letting
        /// the loop run and Reset parking it at WaitOne.
        /// </summary>
        Thread thd;
        ManualResetEvent mre = null;

        public CBKTrigViewModel()
        {
            this.TrigList = new ObservableCollection<TrigText>();
        }

        /* Page Viewer ViewModel */
        #region TrigList
        public ObservableCollection<TrigText> TrigList
        {
            get
            {
                return trigList;
            }
            set
            {
                trigList = value;
                RaisePropertyChanged("TrigList");
            }
        }
        #endregion
        #region IsTipShow        
        public bool IsTipShow
        {
            get
            {
                return isTipShow;
            }

            set
            {
                isTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }
        #endregion
        #region ProgFullTipShow
        public bool ProgFullTipShow
        {
            get
            {
                return progFullTipShow;
            }
            set
            {
                progFullTipShow = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
        }
        #endregion
        #region SelectorVisible
        public Visibility SelectorVisible
        {
            get
            {
                return selectorVisible;
            }
            set
            {
                selectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }
        #endregion
        #region IsRecording
        public bool IsRecording
        {
            get
            {
                return isRecording;
            }

            set
            {
                // Only a real change does anything, and only switching off has side effects;
                // switching on just raises the notification.
                if (this.isRecording != value)
                {
                    this.isRecording = value;
                    if (!this.isRecording)
                    {
                        //Shutdown CBK hook
                        if (this.hook != null)
                        {
                            // Resetting first parks the worker at its next WaitOne; the worker
                            // reads this.hook into a local, so nulling it here does not pull the
                            // reference out from under a pass in progress.
                            mre.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        //Shutdwon KB M0/M1 transmit data to pc
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            // Reached only when a connection is selected and its HID device
                            // exists; HOOK_ED_CMD pairs with the HOOK_OP_CMD sent when recording
                            // starts.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        if (isSelectorOpen)
                        {
                            isSelectorOpen = false;
                        }

                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChanged("IsRecording");
                }
            }
        }
        #endregion

        /* Function */
        public override void LoadedCmd_Execute(object parameter)
        {
            // Each load of the page runs OPEN, so every visit starts with an empty trigger list.
            IsTipShow = false;
            this.PageCmd.Execute("Open");
        }

        /// <summary>
        /// Repeats the IsRecording shutdown, then deselects the current key, empties the list and
        /// sets new_cbk_index back to -1, so the next OPEN records a new combo key.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            //Shutdown CBK hook
            if (this.hook != null)
            {
                mre.Reset();
                hook.HookClear();
                hook = null;
            }

            //Shutdwon KB M0/M1 transmit data to pc
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            ComboKeyProgViewModel.Instance.KeyDownClear();
            ProgFullTipShow = false;
            // The cast to object makes this a plain reference check that bypasses any == overload
            // on the key type.
            if ((object)ComboKeyProgViewModel.Instance.curKey != null)
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;

            if (this.TrigList.Count > 0)
                this.TrigList.Clear();
            ComboKeyProgViewModel.Instance.new_cbk_index = -1;
            ChangePage();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a CBKTrigPageCmd member, matched
            // case-insensitively ("Open" selects OPEN); any other text makes Enum.Parse throw.
            switch ((CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true))
            {
                case CBKTrigPageCmd.OPEN:
                    isSelectorOpen = false;
                    if (this.TrigList.Count > 0)
                        this.TrigList.Clear();
                    ComboKeyProgViewModel.Instance.TrigFlagClear();
                    or_trig_key = null;
                    // An index of -1 means a new combo key, recorded live from the hook.
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        //Enable CBK hook
                        cur_cbk = new ComboKey();
                        // Only the first recording creates the thread and mre; later ones reuse
                        // them.
                        if (thd == null)
                            HookThreadStart();

                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook is assigned before mre.Set so that the woken worker finds it
                        // non-null.
                        hook = new Hook(HookMode.KB);
                        mre.Set();
                    }
                    else
                    {
                        // Editing an existing key starts no hook. Its stored triggers fill the
                        // list, and CLOSE then disables the page and marks the selector open.
                        cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();
                        or_trig_key = (uint[])cur_cbk.trig_key.Clone();
                        TrigListInit(or_trig_key);
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        PageCmd_Execute("CLOSE");
                    }
                    this.IsEnabled = true;
                    break;
                case CBKTrigPageCmd.CLEAR:
                    // Six zeroed rows let every key be added again; the key-down flags in pkb are
                    // left as they are.
                    cur_cbk.trig_key = new uint[6];
                    this.TrigList.Clear();
                    break;
                case CBKTrigPageCmd.NEXT:
                    //Shutdown CBK hook
                    if (hook != null)
                    {
                        // NEXT stops recording the same way the other shutdown paths do.
                        mre.Reset();
                        hook.HookClear();
                        hook = null;
                    }
                    //Reload CBK Hook
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        // A new key takes the index equal to the current key count; with three
                        // keys stored it gets index 3.
                        ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                    }
                    ChangePageDelay();
                    break;
                case CBKTrigPageCmd.MOD:
                    // MOD, PROG and MEDIA each set the mode, point CurPage at the matching viewer
                    // and hide the selector.
                    cur_cbk.mode = KEY_MODE.MOD;
                    CurPage = new Uri("pack://application:,,/RenraDex;component/Keyboard/U87/CBKModViewer.xaml", UriKind.Relative);
                    ChangePage();
                    break;
                case CBKTrigPageCmd.PROG:
                    cur_cbk.mode = KEY_MODE.PROG;
                    CurPage = new Uri("pack://application:,,/RenraDex;component/Keyboard/U87/CBKProgViewer.xaml", UriKind.Relative);
                    ChangePage();
                    break;
                case CBKTrigPageCmd.MEDIA:
                    cur_cbk.mode = KEY_MODE.MEDIA;
                    CurPage = new Uri("pack://application:,,/RenraDex;component/Keyboard/U87/CBKMediaViewer.xaml", UriKind.Relative);
                    ChangePage();
                    break;
                case CBKTrigPageCmd.SAVE:
                    SaveToProgXML();
                    break;
                case CBKTrigPageCmd.SELECTOR_RETURN:
                // Both commands disable the page and mark the selector as open.
                case CBKTrigPageCmd.CLOSE:
                    this.IsEnabled = false;
                    this.isSelectorOpen = true;
                    break;
            }
        }

        /// <summary>
        /// Runs on the worker thread. The low byte of col is a virtual-key code looked up in
        /// VK_TO_INDEX, and row is the window message. Codes past the table, and entries of 0xff,
        /// are ignored.
        /// </summary>
        private void Hook_EventCBKDetected(uint address, int row, int col, bool mouseState)
        {
            if ((col & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte i = KeyList.VK_TO_INDEX[col & 0xff, 0], j = KeyList.VK_TO_INDEX[col & 0xff, 1];
                if (KeyList.IsPhyKey(i, j) && i != 0xff && j != 0xff)
                {
                    // Invoke blocks the worker until the UI thread has run this, because pkb and
                    // the bound TrigList belong to the UI.
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        switch (row)
                        {
                            case Hook.WM_KEYDOWN:
                            case Hook.WM_SYSKEYDOWN:
                                {
                                    // Only a first press, with the key not already shown as down,
                                    // calls EnterDetected, which may change i and j, and raises
                                    // ProgFullTipShow; held-key repeats skip both.
                                    if (!ComboKeyProgViewModel.Instance.pkb[i, j].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[i, j].IsMouseDown)
                                    {
                                        KeyList.EnterDetected(col, ref i, ref j);
                                        ProgFullTipShow = true;
                                    }

                                    if (mouseState)
                                        ComboKeyProgViewModel.Instance.pkb[i, j].IsMouseDown = true;
                                    else
                                    {
                                        ComboKeyProgViewModel.Instance.pkb[i, j].IsKeyDown = true;
                                    }
                                    // The mask uses physical indexes, so the position is
                                    // converted, and the bit test keeps each key to one list entry
                                    // however often it is pressed. It is converted back to the app
                                    // index to fetch the label.
                                    KeyList.AppToPhyIndex(ref i, ref j);
                                    if ((cur_cbk.trig_key[i] & KeyList.ScanValueList[j]) == 0)
                                    {
                                        cur_cbk.trig_key[i] |= KeyList.ScanValueList[j];
                                        KeyList.PhyToAppIndex(ref i, ref j);
                                        TrigList.Add(new TrigText(KeyList.keyStr[i, j]));
                                    }
                                }
                                break;
                            case Hook.WM_KEYUP:
                            case Hook.WM_SYSKEYUP:
                                {
                                    // A release always calls EnterDetected and then clears the
                                    // flag matching the event source.
                                    KeyList.EnterDetected(col, ref i, ref j);
                                    if (mouseState)
                                    {
                                        ComboKeyProgViewModel.Instance.pkb[i, j].IsMouseDown = false;
                                    }
                                    else
                                    {
                                        ComboKeyProgViewModel.Instance.pkb[i, j].IsKeyDown = false;
                                    }
                                }
                                break;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Handles entries from clickKeyboardFIFO, which already carry matrix row and col. A state
        /// of 1 adds the key if it is physical, not already down and not yet in the mask; any other
        /// state only clears IsMouseDown.
        /// </summary>
        private void Hook_EventClickKeyboardDetected(uint address, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke((Action)delegate
            {
                if (state == 1)
                {
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        if (KeyList.IsPhyKey(row, col))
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
                }
                else
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// Shows the selector; ChangePage hides it. Each one raises a change only when the value
        /// really differs.
        /// </summary>
        private void ChangePageDelay()
        {
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }

        private void ChangePage()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Clears the list when step is positive, and throws for a step of zero or less.
        /// </summary>
        private void ParseProgKey(ProgKey pk)
        {
            if (pk.step > 0)
            {
                if (this.TrigList.Count > 0)
                    this.TrigList.Clear();
                for (int i = 0; i < pk.step; i++)
                {
                }
            }
            else
            {
                throw new Exception("Step < 0");
            }
        }

        /// <summary>
        /// Rebuilds the list from the masks by scanning 6 rows by 17 columns in row-major order. A
        /// row with the bits for columns 0 and 3 set gives two labels, column 0 first.
        /// </summary>
        private void TrigListInit(uint[] trig_key)
        {
            string li = "";
            byte row = 0, col = 0;
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 17; j++)
                {
                    // A bit is counted only when the whole ScanValueList value is present in the
                    // row mask.
                    if ((trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        if (li != "")
                            li += "\n";
                        row = (byte)i;
                        col = (byte)j;
                        KeyList.PhyToAppIndex(ref row, ref col);
                        TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                    }
                }
            }
        }

        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
        }

        private void SaveToProgXML()
        {
        }

        private void HookThreadStart()
        {
            // The event starts unsignaled, so the thread blocks until OPEN sets it; the thread
            // runs at the highest priority.
            mre = new ManualResetEvent(false);
            thd = new Thread(new ThreadStart(Thd_Proc));
            thd.Priority = ThreadPriority.Highest;
            thd.Start();
        }

        /// <summary>
        /// Loops forever. Each FIFO is a ring that is empty when readAddr equals writeAddr, and
        /// each pass consumes at most one entry from hookFIFO and one from clickKeyboardFIFO.
        /// </summary>
        private void Thd_Proc()
        {
            while (true)
            {
                mre.WaitOne();
                // A local copy keeps this pass working on one hook even if the UI thread nulls the
                // field meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    //HOOK FIFO DETECT
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0x00)
                        {
                            // Type 0x00 entries pass wParam as the message and hwnd as the key
                            // code, with mouseState false.
                            Hook_EventCBKDetected(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }

                        hook.hookFIFO.readAddr++;
                        // Wraps the read index: with MAX_PROG_STEP N, an index of N-1 advances to
                        // N and becomes 0.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    //KB M0/M1 DETECT
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        Hook_EventClickKeyboardDetected(
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr &&
                        hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr &&
                        hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        // Sleeping 1 ms when the three rings show no pending entries keeps the
                        // waiting loop from spinning at full speed.
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

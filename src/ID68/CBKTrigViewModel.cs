/*
 * Records the trigger key combination for a combo key on the ID68 page. On OPEN for a new key, it
 * creates an empty ComboKey, tells the connected HID device to start hooking, installs a keyboard
 * Hook and signals an event. That event wakes a background thread that drains the hook's ring
 * buffers. Each captured key sets one bit in cur_cbk.trig_key and appends a label to TrigList on
 * the UI thread. Editing an existing key instead rebuilds TrigList from that key's stored bits and
 * jumps straight to MOD. Leaving recording or unloading the page blocks the thread, drops the
 * hook, sends the device its end-hook command and clears the key-down state kept by
 * ComboKeyProgViewModel.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using RenraDex.Helpers;
using Application = System.Windows.Application;

namespace RenraDex.Keyboard.ID68
{
    public class CBKTrigViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created on first read of Instance, without locking; the setter can replace the
        /// shared instance.
        /// </summary>
        static CBKTrigViewModel instance = null;
        public static CBKTrigViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CBKTrigViewModel();
                }
                return CBKTrigViewModel.instance;
            }
            set { CBKTrigViewModel.instance = value; }
        }

        /// <summary>
        /// Starts hidden; SelectorShow and SelectorReturn toggle it when the user moves between the
        /// trigger step and the mode selector.
        /// </summary>
        private Visibility _selectorVisible = Visibility.Hidden;

        /// <summary>
        /// Combo key being edited; trig_key holds one bitmask per physical row, with the bit for a
        /// column taken from KeyList.ScanValueList.
        /// </summary>
        public ComboKey cur_cbk;
        public CBKTrigViewModel()
        {
            // Created here so the page commands and callbacks can call Count, Clear and Add
            // without null checks.
            TrigList = new ObservableCollection<TrigText>();
        }

        private ObservableCollection<TrigText> _TrigList;
        public ObservableCollection<TrigText> TrigList
        {
            get { return _TrigList; }
            set
            {
                _TrigList = value;
                this.OnPropertyChanged("TrigList");
            }
        }

        bool _IsTipShow;
        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set
            {
                _IsTipShow = value;
                this.OnPropertyChanged("IsTipShow");
            }
        }

        bool _progFullTipShow;
        public bool ProgFullTipShow
        {
            get { return _progFullTipShow; }
            set
            {
                _progFullTipShow = value;
                this.OnPropertyChanged("ProgFullTipShow");
            }
        }

        public Visibility SelectorVisible
        {
            get
            {
                return _selectorVisible;
            }
            set
            {
                _selectorVisible = value;
                this.OnPropertyChanged("SelectorVisible");
            }
        }

        /// <summary>
        /// Set by SELECTOR_RETURN and CLOSE, and cleared on OPEN and when recording stops.
        /// </summary>
        bool is_exit_page;

        bool _IsRecording;
        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                // Teardown and notification run only on a real change, so assigning false twice
                // does the work once.
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (!_IsRecording)
                    {
                        // Reset comes first so Hook_Run blocks in WaitOne before the hook is
                        // cleared; the thread copies the field into a local, so a pass already
                        // running finishes with the old object.
                        if (hook != null)
                        {
                            hook_event.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        // conn_index of -1 means no connection; otherwise that entry's device, if
                        // it has a HID device, gets the end-hook command.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }
                        if (is_exit_page)
                        {
                            is_exit_page = false;
                        }
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;

                    }
                    this.OnPropertyChanged("IsRecording");
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            // Loading the page always runs the OPEN command.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Does the same teardown as setting IsRecording to false, then deselects the current key
        /// and empties the list. Setting new_cbk_index to -1 makes the next OPEN start a new key.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook_event.Reset();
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
            if (TrigList.Count > 0)
            {
                TrigList.Clear();
            }
            ComboKeyProgViewModel.Instance.new_cbk_index = -1;
            SelectorReturn();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a CBKTrigPageCmd, compared case-insensitively;
            // Enum.Parse throws on any other name.
            switch ((CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true))
            {
                case CBKTrigPageCmd.OPEN:
                    is_exit_page = false;
                    if (TrigList.Count > 0)
                    {
                        TrigList.Clear();
                    }
                    // Trigger flags and the previous trigger are reset before either branch runs.
                    ComboKeyProgViewModel.Instance.TrigFlagClear();
                    pre_trig_key = null;
                    // -1 means a new combo key is being created; any other value indexes an
                    // existing entry in cbkProg.key.
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        cur_cbk = new ComboKey();

                        // The polling thread is started once per instance and reused on later
                        // openings, since th is never set back to null.
                        if (th == null)
                        {
                            Init_Thread();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }
                        // Any earlier hook is cleared before a new keyboard hook replaces it.
                        if (hook != null)
                        {
                            hook.HookClear();
                        }
                        hook = new Hook(HookMode.KB);
               
                        // Releases Hook_Run from WaitOne so it starts polling the new hook.
                        hook_event.Set();
                    }
                    else
                    {
                        // Edit path: pre_trig_key is an element copy of the trigger rows and is
                        // used to rebuild TrigList. The recursive MOD command then forces mode MOD
                        // and navigates to the mod page, whatever mode the stored key had.
                        cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();
                        pre_trig_key = (UInt32[])cur_cbk.trig_key.Clone();
                        AnalyseKey(pre_trig_key);
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        PageCmd_Execute("MOD");
                    }
                    IsEnabled = true;
                    break;
                case CBKTrigPageCmd.CLEAR:
                    {
                        // Resets to five zero rows and empties the labels; the key-down flags in
                        // pkb are left as they are.
                        cur_cbk.trig_key = new UInt32[5];
                        TrigList.Clear();
                    }
                    break;
                case CBKTrigPageCmd.NEXT:
                    {
                        // Recording ends here; the same reset, clear, drop order as in
                        // IsRecording.
                        if (hook != null)
                        {
                            hook_event.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        // For a new key, flags are allocated and new_cbk_index becomes key_cnt,
                        // the slot after the existing keys. For example, with three keys it
                        // becomes 3.
                        if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                        {
                            ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk); //生成新键，分配标志位
                            ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                        }
                        SelectorShow();
                    }
                    break;
                case CBKTrigPageCmd.MOD:
                    {
                        // MOD, PROG and MEDIA each set the key mode, load the matching page and
                        // hide the selector.
                        cur_cbk.mode = KEY_MODE.MOD;
                        CurPage = new Uri("Keyboard/ID68/CBKModPage.xaml", UriKind.Relative);
                        SelectorReturn();
                    }
                    break;
                case CBKTrigPageCmd.PROG:
                    {
                        cur_cbk.mode = KEY_MODE.PROG;
                        CurPage = new Uri("Keyboard/ID68/CBKProgPage.xaml", UriKind.Relative);
                        SelectorReturn();
                    }
                    break;
                case CBKTrigPageCmd.MEDIA:
                    {
                        cur_cbk.mode = KEY_MODE.MEDIA;
                        CurPage = new Uri("Keyboard/ID68/CBKMediaPage.xaml", UriKind.Relative);
                        SelectorReturn();
                    }
                    break;
                case CBKTrigPageCmd.SAVE:
                    {
                        SaveCbk();
                    }
                    break;
                case CBKTrigPageCmd.SELECTOR_RETURN:
                // Both only disable the page and mark the exit; the hook is torn down when
                // IsRecording goes false or on unload.
                case CBKTrigPageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        is_exit_page = true;
                    }
                    break;
                default:
                    { }
                    break;
            }
        }
        /// <summary>
        /// Runs on the polling thread. Only the low byte of hwnd is used, as a row index into
        /// VK_TO_INDEX, which yields an app row and column.
        /// </summary>
        private void HookCallBack(UInt32 delay, int wParam, int hwnd, bool type)
        {
            int tempWParam = wParam;
            int temp = hwnd;
            CBKTrigViewModel pcbkTrigView = this;
            bool ptype = type;
            // Codes beyond the table, entries mapped to 0xFF, and non-physical keys are dropped
            // before any UI work.
            if (((temp & 0xff) >= KeyList.VK_TO_INDEX.GetLength(0)))
            {
                return;
            }
            byte row = KeyList.VK_TO_INDEX[temp & 0xff, 0];
            byte col = KeyList.VK_TO_INDEX[temp & 0xff, 1];
            if (!KeyList.IsPhyKey(row, col) || (row == 0xFF || col == 0xff))
            {
                return;
            }

            // Invoke blocks the polling thread until the UI thread has applied the event, so
            // events are handled in buffer order.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (tempWParam == (int)WM.KEYDOWN || tempWParam == (int)WM.SYSKEYDOWN)
                {
                    // Only a press of a key not already held runs EnterDetected, which may adjust
                    // row and col, and shows the tip; repeated KEYDOWNs while the key is held skip
                    // this.
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        KeyList.EnterDetected(temp, ref row, ref col);
                        ProgFullTipShow = true;
                    }

                    // Hook_Run always passes false, so keyboard-hook presses set IsKeyDown.
                    if (ptype)
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                    }
                    else
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }

                    // pkb and keyStr are indexed by app coordinates and trig_key by physical ones,
                    // so the code converts, tests, then converts back for the label.
                    KeyList.AppToPhyIndex(ref row, ref col);           //转换成物理轴信息
                    // The bit test drops duplicates: pressing the same key twice sets its bit once
                    // and adds one label.
                    if ((pcbkTrigView.cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0) //只记录还没有记录的键
                    {
                        pcbkTrigView.cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];


                        KeyList.PhyToAppIndex(ref row, ref col);
                        pcbkTrigView.TrigList.Add(new TrigText(KeyList.keyStr[row, col]));     //显示更新
                    }
                }
                else if (tempWParam == (int)WM.KEYUP || tempWParam == (int)WM.SYSKEYUP)
                {
                    // Release only clears the held flag; the captured combination in trig_key
                    // stays after keys are let go.
                    KeyList.EnterDetected(temp, ref row, ref col);
                    if (ptype)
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
        /// <summary>
        /// Handles clickKeyboardFIFO entries, which already carry app row and column, so no VK
        /// lookup is done. A press is recorded only when the key is physical and neither flag is
        /// set; the press does not set IsMouseDown, and release clears it.
        /// </summary>
        private void ClickCallBack(UInt32 delay, byte state, byte row, byte col) //鼠标按键回调
        {
            byte temp_row = row;
            byte temp_col = col;
            CBKTrigViewModel pcbkTrigView = this;
            byte pstate = state;
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (pstate == (byte)CLICK_STATE.PRESSED)
                {
                    if (!ComboKeyProgViewModel.Instance.pkb[temp_row, temp_col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[temp_row, temp_col].IsMouseDown && KeyList.IsPhyKey(temp_row, temp_col))
                    {

                        KeyList.AppToPhyIndex(ref temp_row, ref temp_col);
                        if ((pcbkTrigView.cur_cbk.trig_key[temp_row] & KeyList.ScanValueList[temp_col]) == 0)
                        {
                            pcbkTrigView.cur_cbk.trig_key[temp_row] |= KeyList.ScanValueList[temp_col];

                            KeyList.PhyToAppIndex(ref temp_row, ref temp_col);
                            pcbkTrigView.TrigList.Add(new TrigText(KeyList.keyStr[temp_row, temp_col]));     //显示更新
                        }
                    }

                }
                else
                {
                    ComboKeyProgViewModel.Instance.pkb[temp_row, temp_col].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// The check avoids raising a change notification when the selector is already visible.
        /// </summary>
        private void SelectorShow()
        {
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }

        private void SelectorReturn()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Throws when step is zero or negative; otherwise it only empties TrigList.
        /// </summary>
        private void AnalyseKey(ProgKey key)
        {
            if (key.step <= 0) throw new Exception("app没有检测到配置文件的数据低");
            if (TrigList.Count > 0)
            {
                TrigList.Clear();
            }
        }
        /// <summary>
        /// Scans 5 rows by 15 columns, so labels come out in row-major order, not press order. A
        /// bit counts only if every bit of ScanValueList[j] is set in key[i]. For example, key[1]
        /// matching ScanValueList[2] gives physical (1,2), which is converted to app indices for
        /// the label.
        /// </summary>
        private void AnalyseKey(UInt32[] key)
        {
            byte phy_row=0, phy_col =0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    if ((key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        phy_row = (byte)(i);
                        phy_col = (byte)(j);
                        KeyList.PhyToAppIndex(ref phy_row, ref phy_col);
                        TrigList.Add(new TrigText(KeyList.keyStr[phy_row, phy_col]));
                    }
                }
            }
        }
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
           
        }
        private void SaveCbk()
        {
        }

        #region 线程
        /// <summary>
        /// Replaced on the UI thread and read by Hook_Run, which copies it to a local each pass.
        /// </summary>
        public Hook hook;
        UInt32[] pre_trig_key = null;
        Thread th;
        ManualResetEvent hook_event;

        /// <summary>
        /// The event starts unsignaled, so the new thread waits until OPEN sets it.
        /// </summary>
        private void Init_Thread()
        {
            hook_event = new ManualResetEvent(false);
            th = new Thread(Hook_Run);
            th.Priority = ThreadPriority.Highest;
            th.Start();
        }

        /// <summary>
        /// Loops forever. Each pass waits on the event, then handles at most one entry from the
        /// keyboard buffer and one from the click buffer. It sleeps 1 ms only when all three
        /// buffers, including the unread mouse buffer, are empty.
        /// </summary>
        private void Hook_Run()
        {
            while (true)
            {
                hook_event.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Ring buffer: equal read and write indexes mean empty. After a read the index
                    // wraps modulo MAX_PROG_STEP, so MAX_PROG_STEP-1 advances to 0.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)    //键盘标准按键
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            HookCallBack(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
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
                    // Click entries are consumed with the same wraparound as the keyboard buffer.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)    //键盘控制按键
                    {
                        ClickCallBack(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if ((hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr) && (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr) && (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr))    //键盘鼠标控制按键
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
        #endregion
    }

}

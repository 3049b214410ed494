/*
 * View model for the page where the trigger keys of a combo key are captured, either from a
 * keyboard hook or from an existing key being edited. PageCmd_Execute drives the flow: OPEN starts
 * capture or loads an existing key, NEXT stops capture and shows the mode selector, and
 * MOD/PROG/MEDIA pick a mode and navigate. A background thread started once by lcInit runs MonKB.
 * MonKB drains the hook's FIFOs and passes each entry to HandleKeyboardEvent, which marshals to
 * the UI thread. That handler updates cur_cbk.trig_key bits and the displayed TrigList. The hook,
 * manualResetEvent and cur_cbk are shared between the UI thread and that monitor thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Threading;

namespace RenraDex.Keyboard.MixSe64
{
    public class CBKTrigViewModel : Helpers.ViewModelBase
    {
        private static CBKTrigViewModel mInstance;
        /// <summary>
        /// Shared instance, created lazily on the first get; the setter can replace it.
        /// </summary>
        public static CBKTrigViewModel Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new CBKTrigViewModel();
                }
                return mInstance;
            }
            set
            {
                mInstance = value;
            }
        }

        private Visibility mSelectorVisible = Visibility.Hidden;

        /// <summary>
        /// Combo key being edited; trig_key holds 5 bitmask words, one per physical row, with one
        /// ScanValueList bit per column.
        /// </summary>
        public ComboKey cur_cbk;

        /// <summary>
        /// Set by SELECTOR_RETURN/CLOSE and cleared again by OPEN and when recording stops.
        /// </summary>
        private bool TempIsEnabled;

        public CBKTrigViewModel()
        {
            TrigList = new ObservableCollection<TrigText>();
        }

        private ObservableCollection<TrigText> mTrigList;
        public ObservableCollection<TrigText> TrigList
        {
            get { return mTrigList; }
            set
            {
                mTrigList = value;
                RaisePropertyChanged("TrigList");
            }
        }

        private bool mIsTipShow;
        public bool IsTipShow
        {
            get { return mIsTipShow; }
            set
            {
                mIsTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }

        private bool mProgFullTipShow;
        public bool ProgFullTipShow
        {
            get { return mProgFullTipShow; }
            set
            {
                mProgFullTipShow = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
        }

        public Visibility SelectorVisible
        {
            get { return mSelectorVisible; }
            set
            {
                mSelectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }

        private bool mIsRecording;
        public bool IsRecording
        {
            get { return mIsRecording; }
            set
            {
                // Acts only on a real change, so setting the same value twice does not repeat the
                // teardown or raise the notification.
                if (mIsRecording != value)
                {
                    mIsRecording = value;
                    if (mIsRecording == false)
                    {
                        /*退出时卸载钩子*/
                        if (hook != null)
                        {
                            // Resets before the hook is cleared so the monitor thread blocks in
                            // WaitOne instead of polling a hook that is being removed.
                            manualResetEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        /*断开硬件连接*/
                        if (NavigationViewModel.Instance.conn_index != -1
                        && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            // Tells the connected device that hooking has ended; skipped when no
                            // connection index is set or its device is null.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        /*恢复通信,之前页面录制时打开的 很重要*/
                        if (TempIsEnabled == true)
                        {
                            TempIsEnabled = false;
                        }

                        // Clears the on-screen pressed-key state and hides the tip, so a later
                        // session starts with no keys shown as held.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChanged("IsRecording");
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Page teardown: same hook and device shutdown as stopping recording, plus clearing the
        /// selection and the trigger list.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            /*退出时卸载钩子*/
            if (hook != null)
            {
                manualResetEvent.Reset();
                hook.HookClear();
                hook = null;
            }

            /*断开硬件连接*/
            if (NavigationViewModel.Instance.conn_index != -1
            && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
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

            // With the index back at -1, the next OPEN treats the page as adding a new key rather
            // than editing one.
            ComboKeyProgViewModel.Instance.new_cbk_index = -1;/* 新增键索引 标志 无 */

            HideSelector();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the parameter case-insensitively into the command enum; a non-string
            // parameter or an unknown name throws.
            CBKTrigPageCmd cmd = (CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true);//转换类型

            switch (cmd)
            {
                case CBKTrigPageCmd.OPEN:
                    TempIsEnabled = false;

                    if (TrigList.Count > 0)
                    {
                        TrigList.Clear();
                    }

                    /*清除复合键触发信号量和码延时标志*/
                    ComboKeyProgViewModel.Instance.TrigFlagClear();

                    tempTrigKey = null;

                    // An index of -1 means a new key is being added. Any other value is the
                    // position of an existing key in cbkProg.key to edit.
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {/* 新增 进入修改新增键触发页面 */
                        cur_cbk = new ComboKey();//创建新键

                        // The monitor thread and its event are created only once and then reused
                        // for later OPENs.
                        if (_thMonKB == null)/* 监视整个键盘线程  创建两个标志位 和 线程 */
                        {
                            lcInit();
                        }

                        /*连接硬件 */
                        if (NavigationViewModel.Instance.conn_index != -1
                        && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // The hook must exist before the event is set, because MonKB reads
                        // this.hook as soon as it is released from WaitOne.
                        hook = new Hook(HookMode.KB);
                        manualResetEvent.Set();
                    }
                    else/* 修改 进入修改列表触发页面 */
                    {
                        // Edits a clone, so the stored key is not changed while the page is open.
                        cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();
                        /*对 trig_key初始化*/
                        tempTrigKey = (UInt32[])cur_cbk.trig_key.Clone();
                        // Fills TrigList with the labels of the keys already set in the copied
                        // trigger bits.
                        SendTrigKey(tempTrigKey);
                        //更新复合键触发信号量和码延时标志
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);

                        // Editing skips capture entirely and goes straight to the MOD page through
                        // a recursive call, so no hook is installed on this path.
                        PageCmd_Execute("MOD");
                    }

                    IsEnabled = true;

                    break;

                case CBKTrigPageCmd.CLEAR:
                    // Five zeroed words, one per row read by SendTrigKey, so the key has no
                    // trigger bits.
                    cur_cbk.trig_key = new UInt32[5];
                    TrigList.Clear();
                    break;

                case CBKTrigPageCmd.NEXT:
                    /*退出时卸载钩子*/
                    if (hook != null)
                    {
                        // Capture stops here so keys pressed while choosing a mode are not added
                        // to the trigger.
                        manualResetEvent.Reset();
                        hook.HookClear();
                        hook = null;
                    }

                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);//更新复合键触发信号量和码延时标志
                        // A new key is given the slot after the existing ones; for example, with
                        // key_cnt 3 the new index is 3.
                        ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                    }

                    ShowSelector();
                    break;
                case CBKTrigPageCmd.MOD:
                    // MOD, PROG and MEDIA each set the key mode, load the matching page by
                    // relative URI and hide the selector.
                    cur_cbk.mode = KEY_MODE.MOD;
                    CurPage = new Uri("Keyboard/MixSe64/CBKModView.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case CBKTrigPageCmd.PROG:
                    cur_cbk.mode = KEY_MODE.PROG;
                    CurPage = new Uri("Keyboard/MixSe64/CBKProgView.xaml", UriKind.Relative);
                    HideSelector();
                    break;
                case CBKTrigPageCmd.MEDIA:
                    cur_cbk.mode = KEY_MODE.MEDIA;
                    CurPage = new Uri("Keyboard/MixSe64/CBKMediaView.xaml", UriKind.Relative);
                    HideSelector();
                    break;

                case CBKTrigPageCmd.SAVE:
                    Save();
                    break;

                case CBKTrigPageCmd.SELECTOR_RETURN:
                case CBKTrigPageCmd.CLOSE:
                    IsEnabled = false;
                    TempIsEnabled = true;
                    break;
                default:
                    break;
            }
        }

        public Hook hook;
        /// <summary>
        /// Copy of an edited key's trigger bits, taken on the edit path of OPEN.
        /// </summary>
        private UInt32[] tempTrigKey;

        /*监视按键键值*/
        private void HandleKeyboardEvent(UInt32 delay, Int32 wParam, Int32 hwnd, bool IsMouseKey)
        {
            Int32 message = wParam;
            byte row, col;
            // The low byte of the value passed as hwnd indexes VK_TO_INDEX; values past the
            // table's first dimension are ignored. A row or column of 0xFF marks an unmapped key.
            if ((hwnd & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                if (KeyList.IsPhyKey(row, col) && (row != 0xFF && col != 0xFF))
                {
                    // Runs on the UI thread because it changes TrigList and key visuals bound to
                    // the view, while this method is called from the monitor thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (message == Hook.WM_KEYDOWN || message == Hook.WM_SYSKEYDOWN)
                        {
                            // Only the first key-down shows the press effect and the tip; repeated
                            // key-downs while the key is held find the flag already set.
                            if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                            {/*显示按键 只有第一次反应显示效果 如果重按不显示*/
                                // EnterDetected takes row and col by ref and can change them
                                // before the pkb flags are set.
                                KeyList.EnterDetected(hwnd, ref row, ref col);
                                ProgFullTipShow = true;
                            }

                            if (IsMouseKey)
                            {/*模拟点击效果*/
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }
                            // The bit test uses physical coordinates. For example, if the physical
                            // position is row 2, col 4, trig_key[2] is tested against
                            // ScanValueList[4]. The value is converted back to app coordinates
                            // only to look up the label.
                            KeyList.AppToPhyIndex(ref row, ref col);
                            // Only a key not yet in the trigger is added, so each key shows once
                            // in TrigList however often it is pressed.
                            if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                            { /* 当按下的代码没存进去 则存进去并显示 */
                                cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];
                                KeyList.PhyToAppIndex(ref row, ref col);
                                TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                            }
                        }
                        else if (message == Hook.WM_KEYUP || message == Hook.WM_SYSKEYUP)
                        {
                            // Key-up goes through the same EnterDetected mapping as key-down so
                            // the same pkb cell is released.
                            KeyList.EnterDetected(hwnd, ref row, ref col);
                            if (IsMouseKey)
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

        /*监视按键键值 分离*/
        private void HandleKeyboardEvent(UInt32 delay, byte state, byte row, byte col)
        {
            // Handles entries that already carry a row and column, as app coordinates; state 1 is
            // a press, and any other state clears the cell's IsMouseDown flag.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false && KeyList.IsPhyKey(row, col))
                    {/*显示按键 只有第一次反应显示效果 如果重按不显示*/
                        // Same add-once rule as the hook handler: convert to physical indices,
                        // test the row bit, and store and list the key only if the bit is clear.
                        KeyList.AppToPhyIndex(ref row, ref col);
                        if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                        { /* 当按下的代码没存进去 则存进去并显示 */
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

        private void ShowSelector()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        private void HideSelector()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        private void ShowProgKey(ProgKey prog_key)
        {
            if (prog_key.step > 0)
            {
                if (TrigList.Count > 0)
                {
                    TrigList.Clear();
                }
                return;
            }
            throw new Exception("Program key has no steps");
        }

        /*  发送触发键 */
        private void SendTrigKey(UInt32[] trig_key)
        {
            string text = "";
            byte row = 0, col = 0;

            // Walks 5 rows by 14 columns and adds a label for each set bit. For example, a set
            // ScanValueList[3] bit in trig_key[1] converts row 1, col 3 to app indices and adds
            // keyStr at that position.
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if ((trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        if (text != "")
                        {
                            text += "+";
                        }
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

        private void Save()
        {

        }

        /*监视整个键盘*/
        private Thread _thMonKB;
        private ManualResetEvent manualResetEvent;
        /// <summary>
        /// Must run before the first hook is installed, since OPEN and the teardown paths use
        /// manualResetEvent.
        /// </summary>
        private void lcInit()
        {
            // Starts unsignaled, so the thread waits until OPEN sets the event after creating the
            // hook.
            manualResetEvent = new ManualResetEvent(false);
            _thMonKB = new Thread(new ThreadStart(MonKB));
            _thMonKB.Priority = ThreadPriority.Highest;/*将当前线程的优先级设置为 Highest。Highest指定此线程的优先级高于具有 Normal 优先级的线程，但低于具有 RealTime 优先级的线程。这是决定线程什么时候可以执行的一个条件*/
            _thMonKB.Start();
        }


        /*重写线程*/
        private void MonKB()
        {
            // Polling loop that runs for the life of the thread; WaitOne blocks it while the event
            // is reset.
            while (true)
            {
                manualResetEvent.WaitOne();
                // Reads the field once into a local so a hook cleared from the UI thread mid-pass
                // does not become null partway through.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Each FIFO is a ring buffer; unequal read and write positions mean at least
                    // one entry is waiting. At most one entry per FIFO is handled each pass.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            HandleKeyboardEvent(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {

                            }
                        }
                        hook.hookFIFO.readAddr++;
                        // Wraps the read position at MAX_PROG_STEP; for example, with 100 steps, a
                        // read position of 99 becomes 0 after the increment.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        HandleKeyboardEvent(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Sleeps 1 ms only when the hook FIFO and click-keyboard FIFO are both drained
                    // and the mouse FIFO's positions are equal; otherwise it loops again at once.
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
    }
}

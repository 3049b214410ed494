/*
 * Records the key chord that triggers a combo key and shows it as a list of key labels. For a new
 * combo key, OPEN installs a keyboard hook. A long-lived worker thread drains the hook's ring
 * buffers and marshals each press onto the UI thread, which sets a bit in cur_cbk.trig_key and
 * appends a label to TrigList. For an existing combo key, OPEN clones it, rebuilds the labels from
 * its bitmask and goes straight to NEXT. NEXT stops the hook and shows the mode selector. The
 * selector's MOD, PROG and MEDIA commands set the mode and navigate away, while unloading or
 * turning off IsRecording tears recording down.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.MC65
{
    public class CBKTrigViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared instance; the public setter can replace it
        /// and the public constructor can still make others.
        /// </summary>
        private static CBKTrigViewModel instance = null;

        /// <summary>
        /// Combo key being edited: trig_key holds one bitmask per physical row, with the bit
        /// ScanValueList[col] marking a pressed column.
        /// </summary>
        public ComboKey cur_cbk;

        #region 界面显示
        /// <summary>
        /// Labels of the recorded keys, in the order they were added.
        /// </summary>
        private ObservableCollection<TrigText> trigList;

        /// <summary>
        /// Starts Hidden, so the selector keeps its layout space while invisible.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;

        private bool es_isTipShow;

        /// <summary>
        /// Raised on the first press of a physical key during recording and cleared whenever
        /// recording stops or the page unloads.
        /// </summary>
        private bool pa_isProgFullTipShow;

        public static CBKTrigViewModel Instance
        {
            // Creates the instance on the first read and returns the same object afterwards,
            // unless the setter has swapped it.
            get
            {
                // 如果类的实例不存在则创建，否则直接返回
                if (instance == null)
                {
                    instance = new CBKTrigViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Starts with an empty list; the setter raises the change so bindings pick up the new
        /// collection.
        /// </summary>
        public CBKTrigViewModel()
        {
            TrigList = new ObservableCollection<TrigText>();
        }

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

        public bool IsTipShow
        {
            get
            {
                return es_isTipShow;
            }
            set
            {
                es_isTipShow = value;

                RaisePropertyChanged("IsTipShow");
            }
        }

        public bool ProgFullTipShow
        {
            get
            {
                return pa_isProgFullTipShow;
            }
            set
            {
                pa_isProgFullTipShow = value;

                RaisePropertyChanged("ProgFullTipShow");
            }
        }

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

        /// <summary>
        /// Only the transition to false has an effect, in the IsRecording setter.
        /// </summary>
        private bool isRecording = false;

        public Hook hook;

        /// <summary>
        /// When editing, this is a separate copy of the existing trig_key; OPEN resets it to null
        /// first.
        /// </summary>
        private uint[] g_new_keyDown;
        /// <summary>
        /// Worker that drains the hook buffers; it is created once and its loop never exits.
        /// </summary>
        private Thread hookRxRefreshThread;
        /// <summary>
        /// Gate for the worker: Set lets it loop, Reset parks it at WaitOne. It is created along
        /// with the thread, before any hook exists.
        /// </summary>
        private ManualResetEvent m_clockEvent;

        /// <summary>
        /// Setting the current value does nothing and raises no event; switching to false stops the
        /// hook, notifies the device, clears key state and hides the tip.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return isRecording;
            }
            set
            {
                if (isRecording != value)
                {
                    isRecording = value;

                    if (isRecording == false)
                    {
                        // 释放钩子句柄
                        if (this.hook != null)
                        {
                            // The event is reset first so the worker parks at its next wait.
                            // Because the worker copies this.hook into a local each pass, later
                            // passes see null after the field is cleared.
                            m_clockEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        #region 下发停止命令
                        // The stop command goes only to the selected fast connection, and only if
                        // one is selected (index not -1) and it has a HID device.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // 记录结束状态
                        if (isRecordFromBtn == true)
                        {
                            isRecordFromBtn = false;
                        }
                        #endregion

                        // 清空钩子队列
                        ComboKeyProgViewModel.Instance.KeyDownClear();

                        // 完整提示
                        ProgFullTipShow = false;
                    }

                    RaisePropertyChanged("IsRecording");
                }
            }
        }

        #region 每次进入显示界面，创建新的combokey、或编辑新的combokey
        /// <summary>
        /// Each load hides the tip and replays OPEN, so the lists and hook state are rebuilt every
        /// time the page appears.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // 提示消息框
            this.IsTipShow = false;

            #region PageCmd
            PageCmd.Execute("OPEN");
            #endregion
        }
        #endregion

        #region Unload触发，清空查询
        /// <summary>
        /// Does the same teardown as turning IsRecording off, then also deselects the current key,
        /// empties the labels and resets the selection state.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // 释放钩子句柄
            if (this.hook != null)
            {
                m_clockEvent.Reset();
                hook.HookClear();
                hook = null;
            }

            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            // 清空钩子队列
            ComboKeyProgViewModel.Instance.KeyDownClear();

            // 关闭遮罩证明遍历按键序列结束
            ProgFullTipShow = false;

            if(ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            if(TrigList.Count > 0)
            {
                TrigList.Clear();
            }

            // Setting -1 makes the next OPEN treat the page as creating a new combo key rather
            // than editing one.
            ComboKeyProgViewModel.Instance.new_cbk_index = -1;

            #region hide selector
            HideSelector();
            #endregion
        }
        #endregion

        private bool isRecordFromBtn = false;
        #region PageCmd
        /// <summary>
        /// The name is parsed case-insensitively, so "open" and "OPEN" both work. A non-string
        /// parameter fails the cast, and an unknown name makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            var cmd = (CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true);

            switch (cmd)
            {
                #region 监听方式
                case CBKTrigPageCmd.OPEN:
                    isRecordFromBtn = false;

                    // 清空触发队列
                    if (TrigList.Count > 0)
                    {
                        TrigList.Clear();
                    }

                    // Trigger flags and the labels are reset together so the view and the key
                    // state start from the same empty chord.
                    ComboKeyProgViewModel.Instance.TrigFlagClear();

                    g_new_keyDown = null;

                    // 已存在的combokey直接编辑就行
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        // 创建获取cbk的实例
                        cur_cbk = new ComboKey();

                        // The worker thread and its event are made only once; later OPENs reuse
                        // them.
                        if (hookRxRefreshThread == null)
                        {
                            CreateHookRxRefreshThread();
                        }

                        #region 下发开始命令
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        #endregion

                        // 初始化钩子
                        hook = new Hook(HookMode.KB);

                        // The gate opens only after the hook is assigned, so the worker's first
                        // pass finds a hook to read.
                        m_clockEvent.Set();
                    }
                    else
                    {
                        // 获取已存在的combokey
                        cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();

                        // Array.Clone gives a new array, so later changes to cur_cbk.trig_key do
                        // not alter this copy.
                        g_new_keyDown = (uint[])cur_cbk.trig_key.Clone();

                        // Labels are rebuilt from the stored bitmask, because no presses are
                        // replayed when editing.
                        TriggerTrigList(g_new_keyDown);

                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);

                        // 之前的按键已经存在，直接就可以设置为完成的状态
                        PageCmd_Execute("NEXT");
                    }

                    // Both branches leave the page enabled; CLOSE and SELECTOR_RETURN are the
                    // commands that disable it.
                    IsEnabled = true;
                    break;
                #endregion

                #region 清空监听序列
                // The chord is reset to five zeroed rows, the same row count that TriggerTrigList
                // scans. The hook is left running, so recording continues from empty.
                case CBKTrigPageCmd.CLEAR:
                    cur_cbk.trig_key = new uint[5];

                    TrigList.Clear();

                    break;
                #endregion

                #region 切换到下一个页面，切换出去的时候，要确定触发按键已经值为0
                // The hook is dropped before the selector appears, so no further presses change
                // the chosen chord.
                case CBKTrigPageCmd.NEXT:
                    // 释放钩子句柄
                    if (this.hook != null)
                    {
                        m_clockEvent.Reset();
                        hook.HookClear();
                        hook = null;
                    }

                    // A new combo key gets the slot just past the existing ones; for example, with
                    // key_cnt 3 it takes index 3.
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);

                        // 要记录一下index，索引还没有
                        ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                    }

                    ShowSelector();
                    break;
                #endregion

                #region 切换到模块选择的页面
                // The mode is set on cur_cbk itself, and the page then navigates to the matching
                // editor.
                case CBKTrigPageCmd.MOD:
                    // 使用新记录的按键，而不是触发队列里的按键
                    // 因为触发队列作为全局静态变量会被修改，导致界面刷新反复触发
                    cur_cbk.mode = KEY_MODE.MOD;

                    CurPage = new Uri("/Keyboard/MC65/Pages/KeyMODPage.xaml", UriKind.Relative);

                    HideSelector();
                    break;
                #endregion

                #region 切换到宏定义的页面
                case CBKTrigPageCmd.PROG:
                    // 使用新记录的按键，而不是触发队列里的按键
                    // 因为触发队列作为全局静态变量会被修改，导致界面刷新反复触发
                    cur_cbk.mode = KEY_MODE.PROG;

                    CurPage = new Uri("/Keyboard/MC65/Pages/KeyPROGPage.xaml", UriKind.Relative);

                    HideSelector();
                    break;
                #endregion

                #region 切换到媒体的页面
                case CBKTrigPageCmd.MEDIA:
                    // 使用新记录的按键，而不是触发队列里的按键
                    // 因为触发队列作为全局静态变量会被修改，导致界面刷新反复触发
                    cur_cbk.mode = KEY_MODE.MEDIA;

                    CurPage = new Uri("/Keyboard/MC65/Pages/KeyMEDIAPage.xaml", UriKind.Relative);

                    HideSelector();
                    break;
                #endregion

                #region 保存宏序列
                case CBKTrigPageCmd.SAVE:
                    CBKKeySave();
                    break;
                #endregion

                // Both commands disable the page and flag isRecordFromBtn, which IsRecording
                // clears again when it goes false.
                case CBKTrigPageCmd.SELECTOR_RETURN:
                case CBKTrigPageCmd.CLOSE:
                    IsEnabled = false;
                    isRecordFromBtn = true;
                    break;

                default:
                    break;
            }
        }
        #endregion

        #region 获取钩子的按键主循环
        #region 获取键盘钩取操作
        /// <summary>
        /// Runs on the worker thread. Only the low byte of vkCode indexes VK_TO_INDEX, so 0x141 is
        /// looked up as 0x41. Codes beyond the table are ignored.
        /// </summary>
        private void KeyboardHookProc(uint delay, int wParams, int vkCode, bool flags)
        {
            byte row = 0, col = 0;

            // 越界处理
            if ((vkCode & 0xFF) >= KeyList.VK_TO_INDEX.GetLength(0))
            {
                return;
            }

            // 获取row和col
            row = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
            col = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];

            // The value 0xff in either coordinate means the code has no key position, so the event
            // is dropped.
            if (KeyList.IsPhyKey(row, col)==true && row != 0xff && col != 0xff)
            {
                // 主线程分发更新界面
                Application.Current.Dispatcher.Invoke(delegate ()
                {
                    // 查看是否按下了Enter退出
                    if (wParams == Hook.WM_KEYDOWN || wParams == Hook.WM_SYSKEYDOWN)
                    {
                        // This runs only for a key not already held by keyboard or mouse, so
                        // auto-repeat does not reshow the tip or re-run EnterDetected.
                        if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                        {
                            // 检查有没有Enter，有的话需要检查一下hook链表触发按键序列内是否已经有忽略标志按键了
                            KeyList.EnterDetected(vkCode, ref row, ref col);

                            ProgFullTipShow = true;
                        }

                        // The worker always passes false here, so hook presses set IsKeyDown
                        // rather than IsMouseDown.
                        if (flags)
                        {
                            ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        }
                        else
                        {
                            ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }

                        // 将APP读到的逻辑按键位置转变成物理键
                        KeyList.AppToPhyIndex(ref row, ref col);

                        // 序列录制过程中，可能会录制到已有的按键
                        if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                        {
                            // The bit is OR'd in only when missing, so pressing a key already in
                            // the chord adds no second label.
                            cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];

                            #region 全局触发按键序列的刷新
                            // 将物理键转变成逻辑键
                            KeyList.PhyToAppIndex(ref row, ref col);

                            // Row and col were converted back to app indices just above, so keyStr
                            // is indexed by the on-screen layout.
                            TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                            #endregion
                        }
                    }
                    else if (wParams == Hook.WM_KEYUP || wParams == Hook.WM_SYSKEYUP)
                    {
                        // EnterDetected also runs on release before the flag is cleared, using the
                        // same row/col adjustment as on press.
                        KeyList.EnterDetected(vkCode, ref row, ref col);

                        if (flags)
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
        #endregion

        #region HookRxRefreshThread
        /// <summary>
        /// The event starts non-signaled, so the new thread blocks until OPEN sets it.
        /// </summary>
        private void CreateHookRxRefreshThread()
        {
            m_clockEvent = new ManualResetEvent(false);
            this.hookRxRefreshThread = new Thread(new ThreadStart(HookRxRefreshFun));
            this.hookRxRefreshThread.Priority = ThreadPriority.Highest;//提升线程优先级
            this.hookRxRefreshThread.Start();
        }

        /// <summary>
        /// Each pass handles at most one entry from the keyboard buffer and one from the click
        /// buffer. Read indices wrap modulo MAX_PROG_STEP, so an index at MAX_PROG_STEP-1 goes back
        /// to 0.
        /// </summary>
        private void HookRxRefreshFun()
        {
            while (true)
            {
                m_clockEvent.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    #region 鼠标键盘钩子钩取操作，分别处理按键信息
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // For type 0 entries, the entry's hwnd field is passed as the virtual key
                        // code.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            KeyboardHookProc(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true) { }
                        }

                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ClickKeyboardHookProc(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The thread sleeps 1 ms only when all three buffers look empty, so an idle
                    // hook does not busy-loop.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                    #endregion
                }
            }
        }
        #endregion

        #region 获取面板按键按下
        /// <summary>
        /// Handles presses on the on-screen keyboard: row and col arrive as app indices and are
        /// converted to physical ones only to set the chord bit. Unlike the hook path, state 1 does
        /// not set IsKeyDown or IsMouseDown; any other state clears IsMouseDown.
        /// </summary>
        private void ClickKeyboardHookProc(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(delegate ()
            {
                if (state == 1)
                {
                    if(ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false && KeyList.IsPhyKey(row,col))
                    {
                        // 将APP读到的逻辑按键位置转变成物理键
                        KeyList.AppToPhyIndex(ref row, ref col);

                        // 序列录制过程中，可能会录制到已有的按键
                        if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                        {
                            cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];

                            #region 全局触发按键序列的刷新
                            // 将物理键转变成逻辑键
                            KeyList.PhyToAppIndex(ref row, ref col);

                            TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                            #endregion
                        }
                    }
                }
                else
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                }
            });
        }
        #endregion
        #endregion

        #region 选择器显示
        /// <summary>
        /// The property is changed only on a real transition, so no redundant PropertyChanged is
        /// raised.
        /// </summary>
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
        #endregion

        #region 编辑宏序列
        private void TriggerTrigList(ProgKey pgkey)
        {
            if (pgkey.step > 0)
            {
                // 清空触发队列
                if (TrigList.Count > 0)
                {
                    TrigList.Clear();
                }

                for (int i = 0; i < pgkey.step; i++)
                {

                }
            }
            else
            {
                throw new System.Exception("错误，该Combokey不存在按键序列可供触发");
            }
        }
        #endregion

        #region 图形化显示触发序列
        /// <summary>
        /// Scans five physical rows by sixteen columns and adds a label for each column whose full
        /// ScanValueList mask is set. The labels come out in row-then-column order, not in press
        /// order: for example, bits for columns 1 and 4 in row 0 yield the column 1 label first.
        /// </summary>
        private void TriggerTrigList(uint[] trig_key)
        {
            byte row = 0, col = 0;
            for (int phy_row = 0; phy_row < 5; phy_row++)
            {
                for (int phy_col = 0; phy_col < 16; phy_col++)
                {
                    if((trig_key[phy_row] & KeyList.ScanValueList[phy_col]) == KeyList.ScanValueList[phy_col])
                    {
                        row = (byte)phy_row;
                        col = (byte)phy_col;

                        // 将物理键转变成逻辑键
                        KeyList.PhyToAppIndex(ref row, ref col);

                        TrigList.Add(new TrigText(KeyList.keyStr[row,col]));
                    }
                }
            }
        }
        #endregion


        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
        }

        #region 保存CBKKey
        private void CBKKeySave()
        {

        }
        #endregion
    }
}

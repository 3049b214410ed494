/*
 * Records which keys trigger a combo key and steers the trigger page through its steps. For a new
 * combo key, OPEN starts one polling thread, tells the connected device to start reporting keys,
 * creates a keyboard Hook and signals the thread. The thread drains the hook's ring buffers and
 * hands each entry to a handler that runs on the UI dispatcher, sets the key's scan bit in
 * cur_cbk.trig_key and appends its label to TrigList. For an existing key, OPEN copies the stored
 * key and rebuilds TrigList from its bits instead. NEXT stops the hook and shows the selector,
 * PROG/MOD/MEDIA set the mode and navigate, and unloading or turning IsRecording off tears the
 * hook and device reporting down.
 */
using RenraDex.Keyboard.Class;
using RenraDex.Keyboard.Views;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

using RenraDex.Helpers;

namespace RenraDex.Keyboard.LT67
{
    public class CBKTrigViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance, which creates the shared view model on first read; the
        /// setter lets callers replace it.
        /// </summary>
        private static CBKTrigViewModel instance = null;
        /// <summary>
        /// Key being edited: trig_key holds one uint bitmask per physical row, with column bits
        /// taken from KeyList.ScanValueList, and CLEAR and Trig_All_SetText both treat it as five
        /// rows.
        /// </summary>
        public ComboKey cur_cbk;
        private ObservableCollection<TrigText> trig_list;
        /// <summary>
        /// Set by SELECTOR_RETURN and CLOSE, cleared by OPEN and when recording is switched off.
        /// </summary>
        private bool saving = false;

        #region 开放的属性    

        public static CBKTrigViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new CBKTrigViewModel();
                return instance;
            }
            set => instance = value;
        }
        public CBKTrigViewModel()
        {
            TrigList = new ObservableCollection<TrigText>();
        }
        public ObservableCollection<TrigText> TrigList
        {
            get => trig_list;
            set
            {
                trig_list = value;
                RaisePropertyChanged(nameof(TrigList));
            }
        }
        private bool isTipShow = false;
        public bool IsTipShow
        {
            get => isTipShow;
            set
            {
                isTipShow = value;
                RaisePropertyChanged(nameof(IsTipShow));
            }
        }
        private bool progFullTipShow = false;
        public bool ProgFullTipShow
        {
            get => progFullTipShow;
            set
            {
                progFullTipShow = value;
                RaisePropertyChanged(nameof(ProgFullTipShow));
            }
        }
        private Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get => selectorVisible;
            set
            {
                selectorVisible = value;
                RaisePropertyChanged(nameof(SelectorVisible));
            }
        }
        private bool isRecording = false;
        public bool IsRecording
        {
            get => isRecording;
            set
            {
                // Acts only on a real change; switching off stops the hook, sends HOOK_ED_CMD to
                // the connected device, clears key-down state and hides the tip.
                if (isRecording != value)
                {
                    isRecording = value;
                    if (isRecording == false)
                    {
                        if (hook != null)
                        {
                            // Resetting the event first parks the polling thread at its next
                            // WaitOne, and a pass already running keeps its own copy of the hook.
                            hook_start_ev.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        // conn_index of -1 means no selected connection, so the list is indexed
                        // only when it is not -1.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();  //通知单片机关闭响应
                            }
                        }
                        if (saving == true)
                        {
                            saving = false;
                        }
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChanged(nameof(IsRecording));
                }
            }
        }
        /// <summary>
        /// Read by the polling thread on every pass, so clearing it to null is how recording stops.
        /// </summary>
        public Hook hook = null;// 全局
        /// <summary>
        /// Original trigger bits of an edited key, or null when a new key is being added.
        /// </summary>
        private uint[] old_trig_key = null;
        #endregion
        #region ViewModel方法        
        /// <summary>
        /// Each time the page loads, it hides the tip and runs the same OPEN path a command would.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Same teardown as switching recording off, plus deselecting the current key, emptying the
        /// list and resetting new_cbk_index to -1 so the next OPEN takes the add path.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook_start_ev.Reset();
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();  //通知单片机关闭响应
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
            SelectorHide();
        }

        /// <summary>
        /// Handles key reports from the device (row and col are app indexes, state 0x01 is press);
        /// a press is ignored while pkb already marks that key down by keyboard or mouse.
        /// </summary>
        private void HandlerClickKeyboard(uint delta, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (state == 0x01)  // 按键按下
                {
                    // 硬件按键
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                    {
                        if (KeyList.IsPhyKey(row, col))  // 是物理按键
                        {
                            // trig_key is indexed by physical position, so the index is converted
                            // before the bit test and converted back before looking up the label.
                            KeyList.AppToPhyIndex(ref row, ref col);
                            // OR leaves the value unchanged only when the bit is already set, so a
                            // key pressed twice adds a single label.
                            if (cur_cbk.trig_key[row] == (cur_cbk.trig_key[row] | KeyList.ScanValueList[col]))
                            {
                                return;
                            }

                            cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];

                            KeyList.PhyToAppIndex(ref row, ref col);
                            TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                        }
                    }
                }
                else
                {
                    // 抬起
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                }
            });
        }
        /// <summary>
        /// Handles OS keyboard hook events: the low byte of vkCode selects a row in VK_TO_INDEX,
        /// whose two columns give the app row and col, with 0xff marking an unmapped key.
        /// </summary>
        private void HandlerProgHookMouseDown(uint delta, int wParam, int vkCode, bool is_mouse)
        {
            // Masking to the low byte and checking against the table's first dimension keeps the
            // lookup in range.
            if ((vkCode & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                if (KeyList.IsPhyKey(row, col) && row != 0xff && col != 0xff)  // 如果该按键是硬件按键
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        if ((wParam == Hook.WM_KEYDOWN) || (wParam == Hook.WM_SYSKEYDOWN))  // 按下
                        {
                            if ((ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false) &&
                                (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false))
                            {
                                // EnterDetected may rewrite row and col through its ref
                                // parameters; it runs only when pkb shows the key is not already
                                // down.
                                KeyList.EnterDetected(vkCode, ref row, ref col);
                                ProgFullTipShow = true;
                            }

                            // Keyboard and mouse presses are tracked in separate pkb flags, and a
                            // release clears only the flag for its own source.
                            if (is_mouse == true)
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                            }
                            else
                            {
                                ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }

                            KeyList.AppToPhyIndex(ref row, ref col);
                            // The bit and label are added only when the key is not yet in the
                            // trigger set, so auto-repeat key-down events add nothing.
                            if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                            {
                                cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];
                                KeyList.PhyToAppIndex(ref row, ref col);
                                TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                            }
                        }
                        else if ((wParam == Hook.WM_KEYUP) || (wParam == Hook.WM_SYSKEYUP))  // 抬起
                        {
                            KeyList.EnterDetected(vkCode, ref row, ref col);
                            if (is_mouse == true)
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
        /// Created once by SetThreadStart and never cleared, so later OPENs reuse the running
        /// thread.
        /// </summary>
        Thread hook_thread = null;
        /// <summary>
        /// Gates the polling loop: OPEN sets it for a new key, and every teardown resets it.
        /// </summary>
        ManualResetEvent hook_start_ev = null;
        /// <summary>
        /// 处理点击事件
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a CBKTrigPageCmd member in any case, or the
            // cast or Enum.Parse throws.
            switch ((CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, ignoreCase: true))
            {
                default:
                    break;
                case CBKTrigPageCmd.OPEN:  // 打开触发面板
                    #region
                    saving = false;
                    if (TrigList.Count > 0)
                    {
                        TrigList.Clear();
                    }
                    ComboKeyProgViewModel.Instance.TrigFlagClear();

                    old_trig_key = null;
                    // new_cbk_index of -1 means Add was chosen rather than editing a stored key.
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)  // 表示用户点击了添加而非编辑
                    {
                        cur_cbk = new ComboKey();
                        if (hook_thread == null)
                        {
                            //开启按键检测线程
                            SetThreadStart();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();  //通知单片机按键
                            }
                        }
                        // The hook is created before the event is set so the thread finds a
                        // non-null hook on its first signalled pass.
                        hook = new Hook(HookMode.KB);
                        hook_start_ev.Set();   //发送开始
                    }
                    else
                    {
                        // 复制数据
                        cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();

                        // Array Clone gives a separate uint array, so old_trig_key keeps the
                        // starting bits while cur_cbk.trig_key changes.
                        old_trig_key = (uint[])cur_cbk.trig_key.Clone();

                        Trig_All_SetText(old_trig_key);

                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        // SELECTOR_RETURN sets IsEnabled false and saving true; the line after it
                        // sets IsEnabled back to true, so editing ends enabled with saving set.
                        PageCmd_Execute("SELECTOR_RETURN");
                    }

                    IsEnabled = true;
                    #endregion
                    break;
                case CBKTrigPageCmd.CLEAR:  // 清空触发列表
                    // Replaces the array with five zeroed rows; the pkb key-down flags are left as
                    // they are.
                    cur_cbk.trig_key = new uint[5] { 0, 0, 0, 0, 0  };
                    TrigList.Clear();
                    break;
                case CBKTrigPageCmd.NEXT:  // 下一步：停止检测并打开选择栏
                    if (hook != null)
                    {
                        hook_start_ev.Reset();
                        hook.HookClear();
                        hook = null;
                    }
                    // For a new key, new_cbk_index moves from -1 to key_cnt, the position after
                    // the stored keys, so the page stops treating it as an add until unload resets
                    // it.
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                    }
                    SelectorShow();
                    break;
                case CBKTrigPageCmd.PROG:  // 进入宏模式
                    cur_cbk.mode = KEY_MODE.PROG;
                    // CurPage takes a relative Uri, which switches the page to the chosen mode's
                    // editor.
                    CurPage = new Uri("TrigProg.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case CBKTrigPageCmd.MOD:  // 进入修饰模式
                    cur_cbk.mode = KEY_MODE.MOD;
                    CurPage = new Uri("TrigMod.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case CBKTrigPageCmd.MEDIA:  // 进入媒体模式
                    cur_cbk.mode = KEY_MODE.MEDIA;
                    CurPage = new Uri("TrigMedia.xaml", UriKind.Relative);
                    SelectorHide();
                    break;
                case CBKTrigPageCmd.SAVE:  // 进入保存页面
                    SaveTrig();
                    break;
                case CBKTrigPageCmd.SELECTOR_RETURN:  // 选择栏回退
                // Both commands disable the page and mark it as saving.
                case CBKTrigPageCmd.CLOSE:  // 关闭触发面板
                    IsEnabled = false;
                    saving = true;
                    break;
            }
        }

        /// <summary>
        /// Visibility changes only when it differs, avoiding a redundant property-changed
        /// notification.
        /// </summary>
        private void SelectorShow()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }
        private void SelectorHide()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Throws when step is zero or negative; otherwise it empties TrigList.
        /// </summary>
        private void SetDetail(ProgKey set)
        {
            if (set.step > 0)
            {
                if (TrigList.Count > 0)
                {
                    TrigList.Clear();
                }
                for (int i = 0; i < set.step; i++)
                {
                }
            }
            else
            {
                throw new Exception("SetDetail：KeyDetail.step是小于等于0的。");
            }
        }
        /// <summary>
        /// Scans rows 0 to 4 and columns 0 to 14, adding a label for each column whose full
        /// ScanValueList mask is set; for example, two matching columns in row 1 add two labels, in
        /// row-then-column order. all_trig needs at least five entries.
        /// </summary>
        private void Trig_All_SetText(uint[] all_trig)
        {
            string txt = "";
            byte row = 0;
            byte col = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    if ((all_trig[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        if (txt != "")
                        {
                            txt += " + ";
                        }
                        row = (byte)i;
                        col = (byte)j;
                        // Stored bits use physical indexes, while keyStr is indexed by app
                        // position.
                        KeyList.PhyToAppIndex(ref row, ref col);
                        TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                    }
                }
            }
        }
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
        }
        private void SaveTrig()
        {
        }
        /// <summary>
        /// 触发检测线程集合
        /// </summary>
        private void SetThreadStart()
        {
            // The event starts unsignalled, so the new thread blocks until OPEN sets it.
            hook_start_ev = new ManualResetEvent(false);

            hook_thread = new Thread(new ThreadStart(hook_thread_CallBack));
            hook_thread.Priority = ThreadPriority.Highest;
            hook_thread.Start();
        }
        /// <summary>
        /// 按键检测线程回调函数
        /// </summary>
        private void hook_thread_CallBack()
        {
            // Each signalled pass consumes at most one entry from hookFIFO and one from
            // clickKeyboardFIFO.
            while (true)
            {
                hook_start_ev.WaitOne();
                Hook hook = this.hook;

                // hook can be set to null from the UI thread while this loop is running, so each
                // pass takes its own copy and checks that.
                if (hook != null)
                {
                    #region
                    // Unequal read and write positions mean the ring buffer holds unread entries.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only keyboard-type entries are dispatched, but readAddr advances past
                        // every entry either way.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            // The entry's hwnd field is passed as the handler's vkCode argument,
                            // and is_mouse is false for these entries.
                            HandlerProgHookMouseDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }

                        hook.hookFIFO.readAddr++;

                        // Wraps the ring index: with MAX_PROG_STEP of 8, readAddr 7 becomes 8 and
                        // is reset to 0.
                        if (hook.hookFIFO.readAddr >= hook.MAX_PROG_STEP)
                        {
                            hook.hookFIFO.readAddr = 0;
                        }
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {

                        HandlerClickKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++;

                        if (hook.clickKeyboardFIFO.readAddr >= hook.MAX_PROG_STEP)
                        {
                            hook.clickKeyboardFIFO.readAddr = 0;
                        }
                    }
                    #endregion
                    // Sleeps one millisecond only when all three buffers, including
                    // clickMouseFIFO, read as empty, so the loop does not spin while idle.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr)  // 如果BUFFER空了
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

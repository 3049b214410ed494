/*
 * Records which keys trigger a combo key and lets the user pick the action mode (MOD, PROG or
 * MEDIA), which opens the matching sub-page. For a new key, OPEN starts a worker thread, asks the
 * connected HID device to start recording and installs a keyboard hook. The worker drains the
 * hook's ring buffers and passes each event to KeyboardCallback or HidKeyboardCallback. Those
 * callbacks run on the UI dispatcher, set bits in cur_cbk.trig_key and append labels to TrigList.
 * For an existing key, OPEN instead clones the stored key, lists its trigger bits and jumps to
 * MOD. State is shared with ComboKeyProgViewModel (new_cbk_index, pkb press flags, trigger flags)
 * and NavigationViewModel (connection list, stored combo keys).
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace RenraDex.Keyboard.XKL68
{
    //增加连发组合键配置的ViewModel
    public class CBKTrigViewModel : ViewModelBase
    {
        static CBKTrigViewModel instance;
        /// <summary>
        /// The shared instance is created on the first read and is not locked. The setter can
        /// replace it, and because the constructor is public, other instances can also exist.
        /// </summary>
        static public CBKTrigViewModel Instance
        {
            get
            {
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

        public CBKTrigViewModel()
        {
            // TrigList starts empty so bindings have a collection before the first OPEN.
            TrigList = new ObservableCollection<TrigText>();
        }

        //用户当前编辑的组合键
        public ComboKey cur_cbk;
        /// <summary>
        /// Set by CLOSE and SELECTOR_RETURN; cleared again by OPEN and when recording stops.
        /// </summary>
        bool isCanceled = false;
        /// <summary>
        /// Copy of the edited key's trigger bitmap taken on OPEN; stays null when a new key is
        /// being created.
        /// </summary>
        uint[] old_trig_key;
        //组合键触发标志
        ObservableCollection<TrigText> trigList;
        public ObservableCollection<TrigText> TrigList
        {
            get
            {
                return trigList;
            }
            set
            {
                trigList = value;
                OnPropertyChanged(nameof(TrigList));
            }
        }

        bool isTipShow = false;
        public bool IsTipShow
        {
            get
            {
                return isTipShow;
            }
            set
            {
                isTipShow = value;
                OnPropertyChanged(nameof(IsTipShow));
            }
        }

        bool progFullTipShow = false;
        public bool ProgFullTipShow
        {
            get
            {
                return progFullTipShow;
            }
            set
            {
                progFullTipShow = value;
                OnPropertyChanged(nameof(ProgFullTipShow));
            }
        }

        private Visibility selectorVisible = Visibility.Hidden;
        public Visibility SelectorVisible
        {
            get
            {
                return selectorVisible;
            }
            set
            {
                selectorVisible = value;
                OnPropertyChanged(nameof(SelectorVisible));
            }
        }

        bool isRecording = false;
        public bool IsRecording
        {
            get
            {
                return isRecording;
            }
            set
            {
                // Acts only on a real change, so setting false twice does not send the stop
                // sequence twice.
                if (isRecording != value)
                {
                    isRecording = value;
                    if (!isRecording)
                    {
                        if (hook != null)
                        {
                            // The event is reset first so the worker blocks at WaitOne on its next
                            // pass. The hook field is nulled last; the worker copies it into a
                            // local, so a pass already running keeps a valid reference.
                            mev.Reset(); // 重置消息事件标志位
                            hook.HookClear();//清除键盘鼠标钩子                    
                            hook = null;//决定了是否可以开始录制?是否可以释放钩子                   
                        }
                        // conn_index -1 means there is no connection. The device is told to end
                        // recording only when a connection with a HID device exists.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();//中断录制
                            }
                        }
                        if (isCanceled)
                        {
                            isCanceled = false;
                        }
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;//关闭提示框
                    }
                    OnPropertyChanged(nameof(IsRecording));
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;//关闭提示框
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Runs the same stop sequence as setting IsRecording to false, but leaves isRecording
        /// unchanged. It then deselects the current key, empties the list and resets new_cbk_index
        /// to -1, so the next OPEN treats the key as new.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                mev.Reset(); // 重置消息事件标志位
                hook.HookClear();//清除键盘鼠标钩子                    
                hook = null;//决定了是否可以开始录制?是否可以释放钩子                   
            }
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();//中断录制
                }
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();
            ProgFullTipShow = false;//关闭提示框
            if(ComboKeyProgViewModel.Instance.curKey != null)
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
            // The parameter must be a string naming a CBKTrigPageCmd member, in any letter case.
            // Any other string makes Enum.Parse throw, and a non-string fails the cast.
            CBKTrigPageCmd sendCmd = (CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true);
            switch (sendCmd)
            {
                case CBKTrigPageCmd.OPEN:
                    isCanceled = false;
                    if (TrigList.Count > 0)
                    {
                        TrigList.Clear();
                    }
                    ComboKeyProgViewModel.Instance.TrigFlagClear();
                    old_trig_key = null;
                    // An index of -1 means a new key; any other value indexes an existing entry in
                    // cbkProg.key.
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)//新建按键
                    {
                        cur_cbk = new ComboKey();
                        // The worker thread is created only once per instance. Later OPENs reuse
                        // it and only signal the event again.
                        if (mev_thread == null)
                        {
                            MsgEventProcessInit();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();//开始录制
                            }
                        }
                        // The hook is assigned before mev.Set, so the worker finds it non-null as
                        // soon as it wakes.
                        hook = new Hook(HookMode.KB);
                        mev.Set(); // 设置消息事件标志位
                    }
                    else//修改按键
                    {
                        // The stored key is cloned so edits do not change it directly. Its
                        // trig_key is cloned a second time to keep the original bits in
                        // old_trig_key.
                        cur_cbk = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].Clone();
                        old_trig_key = (uint[])(cur_cbk.trig_key.Clone());
                        TrigList_Add(old_trig_key);
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        // Editing goes straight to the MOD page, which sets cur_cbk.mode to MOD
                        // whatever mode the stored key had.
                        PageCmd_Execute("MOD");
                    }
                    IsEnabled = true;
                    break;
                case CBKTrigPageCmd.CLEAR:
                    // A new five-word bitmap, one word per physical row, drops every recorded
                    // trigger bit; pkb press flags are left as they are.
                    cur_cbk.trig_key = new uint[5];
                    TrigList.Clear();
                    break;
                case CBKTrigPageCmd.NEXT:
                    if (hook != null)
                    {
                        mev.Reset(); // 重置消息事件标志位
                        hook.HookClear();//清除键盘鼠标钩子                    
                        hook = null;//决定了是否可以开始录制?是否可以释放钩子                   
                    }
                    // A new key gets index key_cnt, the slot just past the stored keys. From then
                    // on new_cbk_index is no longer -1.
                    if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                    {
                        ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                        ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                    }
                    SelectorApply();
                    break;
                case CBKTrigPageCmd.MOD:
                    cur_cbk.mode = KEY_MODE.MOD;
                    CurPage = new Uri("Keyboard/XKL68/CBKMod.xaml", UriKind.Relative);
                    SelectorReturn();
                    break;
                case CBKTrigPageCmd.PROG:
                    cur_cbk.mode = KEY_MODE.PROG;
                    CurPage = new Uri("Keyboard/XKL68/CBKProg.xaml", UriKind.Relative);
                    SelectorReturn();
                    break;
                case CBKTrigPageCmd.MEDIA:
                    cur_cbk.mode = KEY_MODE.MEDIA;
                    CurPage = new Uri("Keyboard/XKL68/CBKMedia.xaml", UriKind.Relative);
                    SelectorReturn();
                    break;
                case CBKTrigPageCmd.SAVE:
                    CBKSaveSendCmd();
                    break;
                case CBKTrigPageCmd.SELECTOR_RETURN:
                // Both commands only disable the page and mark it canceled; the hook stays
                // installed until recording stops or the page unloads.
                case CBKTrigPageCmd.CLOSE:
                    IsEnabled = false;
                    isCanceled = true;
                    break;
                default:
                    break;
            }
        }

        public Hook hook;
        void KeyboardCallback(uint delay, int msg, int vkcode, bool is_ext)
        {
            // The low byte of the key code is used as a row index into VK_TO_INDEX; codes past its
            // first dimension are ignored.
            if ((vkcode & 0xff) >= KeyList.VK_TO_INDEX.GetLength(0))
            {
                return;
            }
            byte r1 = KeyList.VK_TO_INDEX[vkcode & 0xff, 0];
            byte c1 = KeyList.VK_TO_INDEX[vkcode & 0xff, 1];
            // A row or column of 255, or a cell that is not a physical key, means the key has no
            // mapping, so the event is dropped.
            if (!KeyList.IsPhyKey(r1, c1) || r1== 255 || c1== 255)
            {
                return;
            }
            // Invoke is synchronous, so the worker waits for the UI thread to apply each event
            // before it advances the read index, keeping events in order.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)//按下
                {
                    // Only a press of a key not already marked down runs enter detection and shows
                    // the tip. Auto-repeat key-downs skip this step.
                    if (!(ComboKeyProgViewModel.Instance.pkb[r1, c1].IsKeyDown || ComboKeyProgViewModel.Instance.pkb[r1, c1].IsMouseDown))
                    {
                        // EnterDetected takes r1 and c1 by ref and may replace them before the pkb
                        // cell is chosen.
                        KeyList.EnterDetected(vkcode, ref r1, ref c1);//回车判定
                        ProgFullTipShow = true;//加载提示框
                    }
                    // ISR_Process always passes false here, so presses from the hook path set
                    // IsKeyDown.
                    if (is_ext)
                    {
                        ComboKeyProgViewModel.Instance.pkb[r1, c1].IsMouseDown = true;
                    }
                    else
                    {
                        ComboKeyProgViewModel.Instance.pkb[r1, c1].IsKeyDown = true;
                    }
                    // trig_key is indexed by physical row, with ScanValueList[c] as the column
                    // mask. For physical row 2, column 3, this sets trig_key[2] |=
                    // ScanValueList[3]. The index is then converted back to app indexes to look up
                    // the label in keyStr.
                    KeyList.AppToPhyIndex(ref r1, ref c1);
                    // A mask that is already set means the key is already listed, so repeated
                    // presses add no duplicate label.
                    if ((cur_cbk.trig_key[r1] & KeyList.ScanValueList[c1]) == 0)
                    {
                        cur_cbk.trig_key[r1] |= KeyList.ScanValueList[c1];//bit位图显示，适合硬件端解析
                        KeyList.PhyToAppIndex(ref r1, ref c1);
                        TrigList.Add(new TrigText(KeyList.keyStr[r1, c1]));
                    }
                }
                else if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)//抬起
                {
                    // Enter detection runs on release too, so the same pkb cell that the press
                    // marked is cleared.
                    KeyList.EnterDetected(vkcode, ref r1, ref c1);//回车判定
                    if (is_ext)
                    {
                        ComboKeyProgViewModel.Instance.pkb[r1, c1].IsMouseDown = false;
                    }
                    else
                    {
                        ComboKeyProgViewModel.Instance.pkb[r1, c1].IsKeyDown = false;
                    }
                }
            }));
        }

        /// <summary>
        /// Handles key events reported by the device through clickKeyboardFIFO, where state 0x01
        /// means a press. Presses here do not set pkb flags; a release clears only IsMouseDown.
        /// </summary>
        void HidKeyboardCallback(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (state == 0x01)
                {
                    // A press is ignored while the same cell is marked down, so a key already seen
                    // through the OS hook is not added twice.
                    if (!(ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown || ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown))
                    {
                        if (KeyList.IsPhyKey(row, col))
                        {
                            KeyList.AppToPhyIndex(ref row, ref col);
                            if ((cur_cbk.trig_key[row] & KeyList.ScanValueList[col]) == 0)
                            {
                                cur_cbk.trig_key[row] |= KeyList.ScanValueList[col];//bit位图显示，适合硬件端解析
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
            }));
        }

        void SelectorReturn()
        {
            if (SelectorVisible == Visibility.Visible)
            {
                SelectorVisible = Visibility.Hidden;
            }
        }

        void SelectorApply()
        {
            if (SelectorVisible != Visibility.Visible)
            {
                SelectorVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// A ProgKey with a step of 0 or less is rejected with an exception; otherwise TrigList is
        /// cleared.
        /// </summary>
        void ProgTrigShowAdapter(ProgKey prog_key)
        {
            if (prog_key.step > 0)
            {
                if (TrigList.Count > 0)
                {
                    TrigList.Clear();
                }
                for (int i = 0; i < prog_key.step; i++)
                {
                }
            }
            else
            {
                throw new Exception("normal mode key need not edit trig");
            }
        }

        /// <summary>
        /// Walks 5 rows by 16 columns of the bitmap in row-major order. A column counts only when
        /// every bit of ScanValueList[j] is set, and each match adds one label. For example,
        /// trig_key[0] holding the masks for columns 1 and 4 adds two entries, column 1 first.
        /// </summary>
        void TrigList_Add(uint[] trig_key)
        {
            string lbl = "";
            byte r = 0;
            byte c = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    if ((trig_key[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        if (lbl != "")
                        {
                            lbl += " + ";
                        }
                        r = (byte)i;
                        c = (byte)j;
                        KeyList.PhyToAppIndex(ref r, ref c);
                        TrigList.Add(new TrigText(KeyList.keyStr[r, c]));      
                    }
                }
            }
        }
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
        }

        void CBKSaveSendCmd()
        {

        }

        #region 回车判定及相关事件
        /// <summary>
        /// Gates the worker thread: Set while recording and Reset when recording stops. Because it
        /// is a manual-reset event, it stays signaled, so the worker loops without blocking until
        /// Reset.
        /// </summary>
        ManualResetEvent mev = null; // 消息事件
        private Thread mev_thread; // 线程变量
        private void MsgEventProcessInit()
        {
            mev = new ManualResetEvent(false); // 初始化事件状态  
            mev_thread = new Thread(new ThreadStart(ISR_Process));
            // The worker runs at the highest thread priority.
            mev_thread.Priority = System.Threading.ThreadPriority.Highest; // 设置线程优先级为最高优先级  
            mev_thread.Start(); // 启动线程       
        }

        /// <summary>
        /// Each pass takes at most one entry from hookFIFO and one from clickKeyboardFIFO. Each
        /// read index wraps modulo MAX_PROG_STEP; with a size of 100, readAddr 99 becomes 0.
        /// </summary>
        void ISR_Process()
        {
            while (true)
            {
                mev.WaitOne(); // 等待消息  
                // Reading the field once keeps this pass on one hook even if the stop path nulls
                // the field meanwhile.
                Hook hook = this.hook;

                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's wParam is passed as the message and its hwnd field as
                            // the key code.
                            KeyboardCallback(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,false);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= (hook.MAX_PROG_STEP);
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        HidKeyboardCallback(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= (hook.MAX_PROG_STEP);
                    }
                    // The thread sleeps 1 ms only when hookFIFO, clickKeyboardFIFO and
                    // clickMouseFIFO are all empty. Otherwise it loops again at once to drain the
                    // backlog.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr
                        && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr
                        && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
        #endregion
    }
}

/*
 * Records the trigger keys of a combo key from global keyboard input and drives the pages where
 * the user picks what the combo does. PageCmd_Execute("OPEN") either starts a fresh ComboKey,
 * turning on a keyboard Hook and a worker thread, or clones an existing entry from cbkProg and
 * goes straight to the Prog page. The worker thread waits on AcceptMessageEvent, drains the hook's
 * keyboard and click FIFOs, and passes each event to HookKBProc or HookMSProc. Those handlers run
 * on the UI dispatcher, set bits in cur_cbk.trig_key and add labels to TrigList. Ending recording,
 * unloading or moving to NEXT resets the event and clears the hook, while ComboKeyProgViewModel
 * holds the per-key pressed state and the index of the combo being edited.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Resources;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// View model for combo key trigger recording, usually reached through the Instance singleton;
    /// pages and the worker thread share its fields.
    /// </summary>
    public class CBKTrigViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance, created on first read and replaceable through the setter.
        /// </summary>
        private static CBKTrigViewModel instance;
        // 组合键编辑页面显示
        public ComboKey cur_cbk;
        // 组合键触发键列表
        ObservableCollection<TrigText> trig_list;
        // 正在录制
        bool is_recording;
        // 是否显示提示信息
        bool tip_show;
        // 是否小于最大录制数
        bool prog_full_tip_show;
        // 取消修改后，返回组合键类型选择页面的标志
        bool return_record;
        // 钩子，用来监听全局键盘事件
        public Hook hook;
        // 记录之前的组合键设置（用于编辑模式）
        uint[] last_trig_key;
        /// <summary>
        /// Created once by InitWorkerThread and never replaced here, so one worker thread serves
        /// every recording session.
        /// </summary>
        System.Threading.Thread run_thread;
        /// <summary>
        /// Gate for the worker thread; it is Set when a new hook is created and Reset before the
        /// hook is cleared. In this class hook only becomes non-null after InitWorkerThread has
        /// created this event, so the Reset calls guarded by hook != null find it in place.
        /// </summary>
        System.Threading.ManualResetEvent AcceptMessageEvent;

        public static CBKTrigViewModel Instance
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

        /// <summary>
        /// The type selector starts hidden and is shown only by NEXT.
        /// </summary>
        private Visibility selectorVisible = Visibility.Hidden;

        // 构造函数
        public CBKTrigViewModel()
        {
            // Assigned through the property so bindings get the change notice.
            TrigList = new ObservableCollection<TrigText>();
        }

        // 触发键列表，需要动态显示
        public ObservableCollection<TrigText> TrigList
        {
            get { return trig_list; }
            set
            {
                trig_list = value;
                RaisePropertyChanged("TrigList");
            }
        }
        // 是否需要显示提示信息
        public bool IsTipShow
        {
            get { return tip_show; }
            set
            {
                tip_show = value;
                RaisePropertyChanged("IsTipShow");
            }
        }
        // 是否还能录入更多组合键
        public bool ProgFullTipShow
        {
            get { return prog_full_tip_show; }
            set
            {
                prog_full_tip_show = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
        }
        // 设置组合键类型界面显示或隐藏
        public Visibility SelectorVisible
        {
            get { return selectorVisible; }
            set
            {
                selectorVisible = value;
                RaisePropertyChanged("SelectorVisible");
            }
        }
        // 是否开始录制组合键
        public bool IsRecording
        {
            get { return is_recording; }
            set
            {
                // Acts only on a real change, so setting false twice does not repeat the device
                // command or the clears.
                if (is_recording != value)
                {
                    is_recording = value;
                    if (!is_recording)
                    {
                        if (hook != null)
                        {
                            // Reset first so the worker blocks at its next WaitOne; it keeps its
                            // own copy of hook, so nulling the field cannot break a pass already
                            // running.
                            AcceptMessageEvent.Reset();

                            hook.HookClear();
                            hook = null;
                        }
                        // The device is told only when a connection is selected (conn_index not
                        // -1) and that connection has a HID device.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        if (return_record)
                        {
                            return_record = false;
                        }
                        // Clears the pressed marks so the key map shows nothing held when
                        // recording stops.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChanged("IsRecording");
                }
            }
        }
        /// <summary>
        /// On load the tip is hidden and the page goes through the same OPEN path as a command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            // 组合键录入提示信息隐藏
            IsTipShow = false;
            // 进入录入模式界面
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Teardown matches IsRecording = false, then also deselects the current key, empties the
        /// trigger list and closes the selector.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                AcceptMessageEvent.Reset();
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            ComboKeyProgViewModel.Instance.KeyDownClear();
            ProgFullTipShow = false;
            if (ComboKeyProgViewModel.Instance.curKey != null) ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            if (TrigList.Count > 0) TrigList.Clear();
            // -1 makes the next OPEN record a new combo instead of editing an existing one.
            ComboKeyProgViewModel.Instance.new_cbk_index = -1;
            SelectorClose();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is parsed to CBKTrigPageCmd ignoring case; a non-string
            // parameter or an unknown name throws before the switch.
            CBKTrigPageCmd model = (CBKTrigPageCmd)Enum.Parse(typeof(CBKTrigPageCmd), (string)parameter, true);
            switch (model)
            {
                // 组合键录入页面打开
                case CBKTrigPageCmd.OPEN:
                    {
                        return_record = false;
                        if (TrigList.Count > 0) TrigList.Clear();
                        ComboKeyProgViewModel.Instance.TrigFlagClear();
                        last_trig_key = null;
                            // -1 means a new combo; any other value is an index into cbkProg.key
                            // for the entry being edited.
                            if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                            {
                                // 初始化组合键编辑
                                // 组合键编辑后会生成一个组合键
                                cur_cbk = new ComboKey();
                                // The worker thread is started only once and reused by later
                                // sessions.
                                if (run_thread == null)
                                    InitWorkerThread();
                                if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                                // The event must be Set after the hook exists so the worker finds
                                // a hook to poll on its first pass.
                                hook = new Hook(HookMode.KB);
                                AcceptMessageEvent.Set();
                            }
                            else
                            {
                                // 编辑组合键
                                // 加载编辑组合键触发键列表
                                cur_cbk = (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index] as ComboKey).Clone();
                                // An array clone of the uint values, so later edits to
                                // cur_cbk.trig_key do not change last_trig_key.
                                last_trig_key = (uint[])cur_cbk.trig_key.Clone();
                                // Rebuilds the visible key labels from the stored trigger bits.
                                ComboKeyTrigListInit(last_trig_key);
                                ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                                // Editing skips recording and the selector: this call sets mode
                                // PROG and opens the Prog page.
                                PageCmd_Execute("PROG");
                            }
                            // Set on both the new and the edit path; CLOSE and SELECTOR_RETURN
                            // clear it.
                            IsEnabled = true;
                    }
                    break;
                // 组合键录入刷新界面上方触发键列表
                case CBKTrigPageCmd.CLEAR:
                    {
                        // Gives five empty rows, the same row count that
                        // ComboKeyTrigListInit(uint[]) scans.
                        cur_cbk.trig_key = new uint[5];
                            TrigList.Clear();
                    }
                    break;
                // 跳转到类型选择页面
                case CBKTrigPageCmd.NEXT:
                    {
                        // Stops capture before the selector opens, so keys pressed while choosing
                        // a type are not recorded.
                        if (hook != null)
                        {
                            AcceptMessageEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if (ComboKeyProgViewModel.Instance.new_cbk_index == -1)
                        {
                            ComboKeyProgViewModel.Instance.TrigFlagInit(cur_cbk);
                            // A new combo takes the next free slot: with 3 stored keys, key_cnt is
                            // 3 and that becomes its index.
                            ComboKeyProgViewModel.Instance.new_cbk_index = NavigationViewModel.Instance.cbkProg.key_cnt;
                        }
                        SelectorOpen();
                    }
                    break;
                // 跳转到Mod设置页面
                case CBKTrigPageCmd.MOD:
                    {
                        // Each type command sets cur_cbk.mode, loads that type's page and hides
                        // the selector.
                        cur_cbk.mode = KEY_MODE.MOD;
                            CurPage = new Uri("Keyboard/LT64/CBKTrigMod.xaml", UriKind.Relative);
                            SelectorClose();
                    }
                    break;
                // 跳转到Prog设置页面
                case CBKTrigPageCmd.PROG:
                    {
                        cur_cbk.mode = KEY_MODE.PROG;
                            CurPage = new Uri("Keyboard/LT64/CBKTrigProg.xaml", UriKind.Relative);
                            SelectorClose();
                    }
                    break;
                // 跳转到Media设置页面
                case CBKTrigPageCmd.MEDIA:
                    {
                        cur_cbk.mode = KEY_MODE.MEDIA;
                            CurPage = new Uri("Keyboard/LT64/CBKTrigMedia.xaml", UriKind.Relative);
                            SelectorClose();
                    }
                    break;
                // 保存快捷组合键
                case CBKTrigPageCmd.SAVE:
                    {
                        Save();
                    }
                    break;
                // 返回或关闭
                case CBKTrigPageCmd.SELECTOR_RETURN:
                // Both commands disable the page and mark return_record.
                case CBKTrigPageCmd.CLOSE:
                    {
                        IsEnabled = false;
                            return_record = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps a hooked virtual key to a row and column on the key map; 0xff in VK_TO_INDEX means
        /// the key has no position. Dispatcher.Invoke blocks the worker until the UI work is done,
        /// so events are handled in FIFO order.
        /// </summary>
        private void HookKBProc(uint time, int wParam, int vkCode, bool injected)
        {
            byte row, col;
            // Only the low byte is used, so 0x141 is looked up as 0x41, and only if it is below
            // the table's first dimension.
            if ((vkCode & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                if (KeyList.IsPhyKey(row, col) && row != 0xff && col != 0xff)
                    Application.Current.Dispatcher.Invoke(() => { mark(); });
            }

            // mark按钮
            void mark()
            {
                // System key messages count too, so keys pressed with Alt are recorded.
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    // row and col are passed by ref, so the values used below are the ones it
                    // leaves.
                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    // 如果第一次按键，重复出现警告
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        // Set only when the key is neither key-down nor mouse-down, so auto-repeat
                        // of a held key does not set it again.
                        ProgFullTipShow = true;
                    }
                    // injected decides which flag marks the key as held: the mouse flag or the key
                    // flag.
                    if (injected)
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                    }
                    else
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }

                    // trig_key is indexed by physical position: row picks the uint and col the
                    // bit. For row 2 and col 5 the test reads bit 5 of trig_key[2], and the update
                    // ORs in 0x20.
                    KeyList.AppToPhyIndex(ref row, ref col);
                    // 没有重复按下同一个键
                    if (((cur_cbk.trig_key[row] >> col) & 1) != 1)
                    {
                        // 在触发键列表中显示按下的键
                        cur_cbk.trig_key[row] |= (uint)(1 << col);
                        // Back to app indices to fetch the label. The bit test means each key is
                        // listed once however often it is pressed.
                        KeyList.PhyToAppIndex(ref row, ref col);
                        TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                    }
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    // Release only clears the held flag; the trig_key bit and the list entry stay.
                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    if (injected)
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    }
                    else
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    }
                }

            }
        }

        /// <summary>
        /// Handles click events with a ready-made row and column on the UI thread; state 1 is a
        /// press and any other value is a release.
        /// </summary>
        private void HookMSProc(uint time, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() => { mark(); });

            // mark按钮
            void mark()
            {
                if (state == 1)
                {
                    // A press counts only on a physical key that is not already held by keyboard
                    // or mouse.
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown && KeyList.IsPhyKey(row, col))
                    {
                        // 没有重复按下同一个键
                        KeyList.AppToPhyIndex(ref row, ref col);
                        if (((cur_cbk.trig_key[row] >> col) & 1) != 1)
                        {
                            // 在触发键列表中显示按下的键
                            cur_cbk.trig_key[row] |= (uint)(1 << col);
                            KeyList.PhyToAppIndex(ref row, ref col);
                            TrigList.Add(new TrigText(KeyList.keyStr[row, col]));
                        }
                    }
                }
                else
                {
                    // A release clears only the mouse flag and leaves trig_key unchanged.
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                }
            }
        }

        /// <summary>
        /// Assigns only when the value would change, so no change notice is raised for nothing.
        /// </summary>
        void SelectorOpen()
        {
            if (SelectorVisible != Visibility.Visible)
                SelectorVisible = Visibility.Visible;
        }

        /// <summary>
        /// Hides only from Visible; an already hidden selector is left alone.
        /// </summary>
        void SelectorClose()
        {
            if (SelectorVisible == Visibility.Visible)
                SelectorVisible = Visibility.Hidden;
        }

        // 编辑组合键，加载已有的组合键Key List
        void ComboKeyTrigListInit(ProgKey prog_key)
        {
            if (prog_key.step > 0)
            {
                if (TrigList.Count > 0) TrigList.Clear();
                for (int i = 0; i < prog_key.step; i++)
                {

                }
            }
            else
            {
                throw new Exception("快捷键步数错误!");
            }
        }
        /// <summary>
        /// Scans 5 rows of 14 columns and tests each column's mask from ScanValueList against
        /// arr[i]. Every match adds a label in row-major order, so arr must hold at least 5
        /// entries. A match at row 1, column 3 adds the label for PhyToAppIndex(1, 3).
        /// </summary>
        void ComboKeyTrigListInit(uint[] arr)
        {
            string str = "";
            byte row = 0, col = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 14; j++)
                {
                    if ((arr[i] & KeyList.ScanValueList[j]) == KeyList.ScanValueList[j])
                    {
                        if (str != "")
                            str += '-';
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

        void Save()
        {
        }

        /// <summary>
        /// The event starts unsignaled, so the new thread blocks until OPEN sets it. The thread
        /// runs at highest priority so hook events are consumed quickly.
        /// </summary>
        private void InitWorkerThread()
        {
            AcceptMessageEvent = new System.Threading.ManualResetEvent(false);
            run_thread = new System.Threading.Thread(new System.Threading.ThreadStart(ThreadProc));
            run_thread.Priority = System.Threading.ThreadPriority.Highest;
            run_thread.Start();
        }

        /// <summary>
        /// Endless loop. Each pass waits on the event, takes a copy of hook, handles at most one
        /// entry from each of the two read FIFOs, and sleeps when there is no work.
        /// </summary>
        private void ThreadProc()
        {
            while (true)
            {
                AcceptMessageEvent.WaitOne();
                // The local copy keeps this pass on one hook even if the UI thread sets the field
                // to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // The FIFOs are ring buffers: a read index that differs from the write index
                    // means an entry is waiting.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are keyboard events; the entry's hwnd field is passed as
                        // vkCode, with injected set to false.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            HookKBProc(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true) { }
                        }
                        // The read index wraps at MAX_PROG_STEP, so after MAX_PROG_STEP - 1 it
                        // returns to 0.
                        hook.hookFIFO.readAddr++; hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Click entries supply row and col directly, so no virtual key mapping is
                        // needed.
                        HookMSProc(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++; hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Sleeps 1 ms only when all three FIFOs are empty, so a busy queue is drained
                    // without delay.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

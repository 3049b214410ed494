/*
 * Edits one of four layer-switch key slots by capturing which physical key should act as that
 * slot's trigger. OPEN loads the slot chosen by FullKeyProgViewModel.cur_layer_key_index from
 * NavigationViewModel.layer_key, starts a keyboard Hook and releases a background thread. That
 * thread polls two queues on the hook: system key events (hookFIFO) and clicks on the on-screen
 * keyboard (clickKeyboardFIFO). Both lead to the same update: a key-down on a physical key records
 * its row and column in the slot and lights that key on screen. SAVE stops capture, deactivates
 * other active slots bound to the same key, stores the slot and queues one packet describing all
 * four slots. OPEN must run before SAVE, because the slot is only loaded there.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows;
using RenraDex;
using RenraDex.Keyboard;

namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// 层切换键的编辑视图模型类
    /// </summary>
    public class KeyLayerViewModel : ViewModelBase
    {



        /// <summary>
        /// Shared instance, created on the first read of Instance; the setter replaces it.
        /// </summary>
        private static KeyLayerViewModel instance;
        public static KeyLayerViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new KeyLayerViewModel();
                return instance;
            }
            set { instance = value; }
        }

        public KeyLayerViewModel()
        {

        }

        /// <summary>
        /// 钩子状态键
        /// </summary>
        private bool _IsHookStop = false;
        /// <summary>
        /// 钩子状态键
        /// </summary>
        public bool IsHookStop { get => _IsHookStop; set => _IsHookStop = value; }

        private string _DesContent;

        public string DesContent
        {
            get { return _DesContent; }
            set
            {
                _DesContent = value;
                RaisePropertyChanged(nameof(DesContent));
            }
        }

        /// <summary>
        /// Bool view of the slot's is_actived byte: any non-zero byte reads as true, and the setter
        /// writes 1 or 0. Until OPEN runs, it reflects a freshly constructed layer_key_t.
        /// </summary>
        public bool IsActiced
        {
            get => Convert.ToBoolean(layer_key.is_actived);
            set
            {
                layer_key.is_actived = Convert.ToByte(value);
                RaisePropertyChanged(nameof(IsActiced));
            }
        }

        /// <summary>
        /// Bool view of the slot's is_up_trig byte, with the same 1/0 mapping as IsActiced. It is
        /// sent as the fourth byte of the slot in the packet built by Key_LayerReset.
        /// </summary>
        public bool IsKeyUpTrig
        {
            get => Convert.ToBoolean(layer_key.is_up_trig);
            set
            {
                layer_key.is_up_trig = Convert.ToByte(value);
                RaisePropertyChanged(nameof(IsKeyUpTrig));
            }
        }

        /// <summary>
        /// Loading the view runs the OPEN branch of PageCmd_Execute.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Stops capture when the view unloads: the hook is cleared and set to null, so the worker
        /// thread's next snapshot is null and it only sleeps. A connected device gets HOOK_ED_CMD,
        /// and all key-down highlights are cleared. The thread itself is not stopped and is reused
        /// by the next OPEN.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        { 
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// Read by the worker thread on every pass and replaced or cleared on the UI thread; the
        /// worker copies it to a local first.
        /// </summary>
        public Hook hook = null;
        /// <summary>
        /// The slot being edited: taken from NavigationViewModel.layer_key on OPEN, changed by the
        /// capture handlers and stored back on SAVE.
        /// </summary>
        layer_key_t layer_key = new layer_key_t();
        public override void PageCmd_Execute(object parameter)
        {
            // parameter must be a string naming a key_layer_page_cmd member, matched without
            // regard to case. Any other string makes Enum.Parse throw, and a non-string makes the
            // cast throw.
            switch ((key_layer_page_cmd)Enum.Parse(typeof(key_layer_page_cmd), (string)parameter, true))
            {
                case key_layer_page_cmd.OPEN:
                    {
                        // One of the four slots, the same four that the loops in Key_LayerReset
                        // walk.
                        layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance. cur_layer_key_index];
                        RaisePropertyChanged(nameof(IsActiced));
                        RaisePropertyChanged(nameof(IsKeyUpTrig));
                        // Stored rows are one less than KEY_CHAR_LIST rows (see hook_GetByte), so
                        // one is added back here. A stored row 2 shows the label at table row 3.
                        DesContent = KeyList.KEY_CHAR_LIST[layer_key.row + 1, layer_key.col].ToString();
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The worker thread is created on the first OPEN only; later opens reuse
                        // it and just signal it.
                        if (thread == null)
                        {
                            API_THREAD_INIT();
                        }
                        hook = new Hook(HookMode.KB);
                        // The ManualResetEvent stays signalled after Set, so the worker keeps
                        // looping instead of blocking again.
                        mevent.Set();
                        IsEnabled = true;
                    }
                    break;
                // Capture stops before Key_LayerReset runs, so the worker no longer feeds new key
                // events into layer_key.
                case key_layer_page_cmd.SAVE:
                    {
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }


                        Key_LayerReset();

                    }
                    break;
                // Leaves without storing: the slot in NavigationViewModel.layer_key is not written
                // back here.
                case key_layer_page_cmd.CLOSE:
                    {
                        IsEnabled = false;
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                    }
                    break;
            }
        }

        /*************连接发送*****************/

        /// <summary>
        /// 连接发送
        /// </summary>
        private void Key_LayerReset()
        {
            // Nothing is stored or sent while no device is connected (conn_index -1 or no device
            // handle), so edits made then are lost.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
              
                // Lowers MainWindowViewModel.EnabledLevel before the slot is stored and the packet
                // is queued.
                MainWindowViewModel.Instance.EnabledLevel--;
                // Keeps a key bound to at most one active slot. For example, if slot 0 and slot 2
                // both use row 1, col 5 and slot 2 is saved active, slot 0 becomes inactive with
                // row and col set to 0.
                if (layer_key.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if(i != FullKeyProgViewModel.Instance.cur_layer_key_index)
                        {
                            if(NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                            {
                                if(NavigationViewModel.Instance.layer_key[i].row == layer_key.row)
                                {
                                    if (NavigationViewModel.Instance.layer_key[i].col == layer_key.col)
                                    {
                                        NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                        NavigationViewModel.Instance.layer_key[i].row = 0;
                                        NavigationViewModel.Instance.layer_key[i].col = 0;
                                    }
                                }
                            }
                        }
                    }                   
                }
                // The slot is written back before the packet is built, because the loop below
                // reads all four slots from NavigationViewModel.layer_key.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = layer_key;
                FullKeyProgViewModel.Instance.RaisePropertyChanged(nameof(FullKeyProgViewModel.Instance.LayerKeyText));
                // Packet row layout: byte 0 is MASTER_PROC, byte 1 is 12, then four bytes per slot
                // from byte 2 (is_actived, row, col, is_up_trig). Slot 3 fills bytes 14 to 17.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;
                for (int i = 0; i < 4; i++)
                {
                   
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2+i*4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }
                // Commits the row by advancing writeAddr, wrapping at 512. A write at row 511
                // moves writeAddr to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /****************************
		*线程函数
		*****************************/

        /// <summary>
        /// 绑定逻辑线程
        /// </summary>
        Thread thread = null;

        /// <summary>
        /// 绑定逻辑线程事件
        /// </summary>
        ManualResetEvent mevent = null;

        /// <summary>
        /// 线程初始化
        /// </summary>
        void API_THREAD_INIT()
        {
            // Created unsignalled, so the new thread blocks in WaitOne until OPEN calls Set.
            mevent = new ManualResetEvent(false);
            thread = new Thread(API_THREAD_MAIN);
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Start();
        }



        /// <summary>
        /// 线程主函数，处理钩子队列中的按键事件
        /// </summary>
        void API_THREAD_MAIN()
        {
            // Each pass takes at most one entry from each queue, then sleeps for 1 ms. A burst of
            // events is therefore drained one entry per queue per pass.
            while (true)
            {
                // 线程重启
                mevent.WaitOne();
                // A local snapshot, so a UI-thread change to this.hook partway through the pass
                // cannot turn the queue reads below into null accesses.
                Hook hook = this.hook;
                if (hook != null)
                { 
                    // The queue is empty when readAddr equals writeAddr; only type 0 entries are
                    // passed on, with wParam as the message and hwnd as the key code.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            hook_GetByte(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // The read index wraps at hook.MAX_PROG_STEP, the same size used for both
                        // queues.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            // Entries from the on-screen keyboard already carry row and col in
                            // KEY_CHAR_LIST coordinates plus a press state.
                            hook_kb_GetByte(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                }
                Thread.Sleep(1);
                
            }
        }

        /**********************自定义函数*************************/
        private void hook_GetByte(int wParams, int vkCode) //键盘钩子结果显示
        {

            byte row = 0;
            byte col = 0;



            // Runs on the worker thread. Events are ignored unless the slot is active and
            // IsHookStop is false, so an inactive slot never captures a key.
            if (IsActiced && !IsHookStop)
            {
                
                if (wParams == Hook.WM_KEYDOWN || wParams == Hook.WM_SYSKEYDOWN)
                {
                    // Only the low 8 bits of the key code index VK_TO_INDEX. pad_enter_detect may
                    // then adjust row and col through its ref parameters before the physical-key
                    // check.
                    row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                    KeyList.pad_enter_detect(vkCode, ref row, ref col);
                    if (KeyList.is_phy_key(row, col))
                    {
                        // Stores the row one lower than the table row; DesContent and the
                        // highlight keep using the table row. A key at table row 4, col 7 is
                        // stored as row 3, col 7.
                        layer_key.row = (byte)(row - 1);
                        layer_key.col = col;
                        DesContent = KeyList.KEY_CHAR_LIST[row, col].ToString();
                        // pkb belongs to the UI, so the highlight is set through the dispatcher.
                        // Invoke blocks the worker until the UI thread has run it.
                        Application.Current.Dispatcher.Invoke(new Action(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }));
                    }
                }
                else if (wParams == Hook.WM_KEYUP || wParams == Hook.WM_SYSKEYUP)
                {
                    // A release only clears the highlight and leaves layer_key alone, so the last
                    // physical key pressed stays recorded.
                    row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                    KeyList.pad_enter_detect(vkCode, ref row, ref col);
                    if (KeyList.is_phy_key(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        }));
                    }
                }
            
            }

        }


        /// <summary>
        /// 单键编辑视图 鼠标监听转换单键
        /// </summary>
        /// <param name="state"></param>
        /// <param name="_row"></param>
        /// <param name="_col"></param>
        private void hook_kb_GetByte(byte state, byte _row, byte _col)
        {

            byte row = _row;
            byte col = _col;



            if (IsActiced && !IsHookStop)
            {


                // State 1 counts as a press and records the key; any other state counts as a
                // release and only clears the highlight.
                if (state == 1)
                {
                    if (KeyList.is_phy_key(row, col))
                    {
                        layer_key.row = (byte)(row - 1);
                        layer_key.col = col;
                        DesContent = KeyList.KEY_CHAR_LIST[row, col].ToString();
                        Application.Current.Dispatcher.Invoke(new Action(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }));
                    }
                }
                else
                {
                    if (KeyList.is_phy_key(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        }));
                    }
                }

            }



        }

    }
}

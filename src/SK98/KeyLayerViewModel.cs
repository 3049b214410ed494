/*
 * Lets the user choose which physical key serves as the current layer key, either by pressing it
 * on the real keyboard or by clicking it on the on-screen keyboard, and then writes all four
 * layer-key slots to the connected device. OPEN reads the selected slot from NavigationViewModel
 * into local_layer_key and sends the device HOOK_OP_CMD. It also starts the single worker thread
 * on first use and creates a keyboard Hook. The worker polls the hook's two FIFOs and feeds each
 * entry into a handler that rewrites the local row and column and highlights the key. SAVE drops
 * the hook and packs the four slots into one send-buffer row, while unload drops the hook and
 * sends HOOK_ED_CMD.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK98
{
    /// <summary>
    /// 按键层模式
    /// </summary>
    public class KeyLayerViewModel : ViewModelBase
    {
        private static KeyLayerViewModel _instance;
        /// <summary>
        /// When true, both handlers ignore every event. Nothing in this class sets it, so it is
        /// only changed through IsHookStop.
        /// </summary>
        bool is_hook_stop = false;             //hook是否关闭
        string des_content;                     //描述内容
        /// <summary>
        /// Recreated on every OPEN and released with HookClear then null on SAVE, CLOSE and unload.
        /// The worker reads this field on each pass, so setting it to null stops event handling
        /// without stopping the thread.
        /// </summary>
        public Hook hook;                      //钩子实例对象

        /// <summary>
        /// Holds the layer_key entry chosen at OPEN. The handlers change its row and column, and
        /// Update_Key_Layer assigns it back into the same slot of
        /// NavigationViewModel.Instance.layer_key.
        /// </summary>
        layer_key_t local_layer_key;                // 本地按键层数据
        /// <summary>
        /// Created once by Start_thread on the first OPEN and kept for the life of this instance.
        /// </summary>
        private Thread processing_thread;           // 工作线程
        /// <summary>
        /// A manual-reset event that OPEN sets and this class never resets. After the first OPEN,
        /// WaitOne no longer blocks, so the worker polls every millisecond from then on.
        /// </summary>
        ManualResetEvent processing_event;          // 线程事件

        public static KeyLayerViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new KeyLayerViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        public KeyLayerViewModel()
        {
        }

        public bool IsHookStop
        {
            get
            {
                return this.is_hook_stop;
            }

            set
            {
                this.is_hook_stop = value;
            }
        }

        public string DesContent
        {
            get
            {
                return this.des_content;
            }

            set
            {
                this.des_content = value;
                NotifyChanged("");
            }
        }

        public bool IsActiced
        {
            get
            {
                // is_actived is stored as a byte. Convert.ToBoolean reads 0 as false and any
                // non-zero value as true, and the setter stores 1 or 0.
                return Convert.ToBoolean(local_layer_key.is_actived);
            }
            set
            {
                local_layer_key.is_actived = Convert.ToByte(value);
                NotifyChanged("IsActiced");
            }
        }

        // 例程命令
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs the OPEN branch of PageCmd_Execute through the command object.
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Tears down in the reverse order of OPEN: the hook is released first, then
            // HOOK_ED_CMD goes to the device. That call is made only when conn_index is not -1 and
            // that connection has a HID device, which mirrors the HOOK_OP_CMD sent at OPEN.
            // Finally, all highlighted keys are cleared.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a KeyLayerPageCmd member, matched without
            // regard to case. A null or unknown name makes the cast or Enum.Parse throw.
            KeyLayerPageCmd conv_item = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (conv_item)
            {
                case KeyLayerPageCmd.OPEN:
                    // cur_layer_key_index selects the slot being edited. Update_Key_Layer writes
                    // back to that same index, so the index must not change between OPEN and SAVE.
                    local_layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    NotifyChanged("IsActiced");
                    // Shows the key already assigned to this slot before any new key is pressed.
                    DesContent = KeyList.keyStr[local_layer_key.row, local_layer_key.col].ToString();
                    if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    // Only the first OPEN starts the worker. Later OPENs reuse the same thread and
                    // event.
                    if (processing_thread == null)
                    {
                        // 启动线程
                        Start_thread();
                    }
                    // new hook
                    hook = new Hook(HookMode.KB);
                    // The event is set only after the hook exists, so the worker's first pass
                    // after waking finds a hook to read.
                    processing_event.Set();     // 激活处理线程
                    IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    {
                        // Dropping the hook first means the worker stops feeding new events into
                        // local_layer_key before it is written back.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }

                        // Update_Key_Layer does nothing when no device is connected, which leaves
                        // the shared slot unchanged.
                        Update_Key_Layer();
                    }
                    break;
                case KeyLayerPageCmd.CLOSE:
                    // CLOSE only disables the page and drops the hook. The local edits are not
                    // written back.
                    IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 钩子检测
        /// </summary>
        /// <param name="wParam">检测类型</param>
        /// <param name="lParam">检测数据</param>
        private void KeyboardHook_Detected(int wParam, int lParam)
        {
            // Runs on the worker thread. Both flags are checked again for every event, so clearing
            // IsActiced stops key capture from the next event on.
            if (IsActiced && !this.IsHookStop)
            {
                // wParam 0x0100 or 0x0104 is treated as a press, and 0x0101 or 0x0105 as a
                // release. Any other value is ignored.
                if ((wParam == 0x0100) || (wParam == 0x0104))
                {
                    {
                        // The low byte of lParam indexes VK_TO_INDEX, whose two columns give the
                        // row and column. EnterDetected receives the full lParam and may change
                        // both by ref. Keys that IsPhyKey rejects are skipped.
                        byte key_row = KeyList.VK_TO_INDEX[((byte)lParam), 0];
                        byte key_col = KeyList.VK_TO_INDEX[((byte)lParam), 1];
                        KeyList.EnterDetected(lParam, ref key_row, ref key_col);
                        if (KeyList.IsPhyKey(key_row, key_col))
                        {
                            // Only presses change the chosen key, so the last physical key pressed
                            // wins.
                            local_layer_key.row = key_row;
                            local_layer_key.col = key_col;
                            DesContent = KeyList.keyStr[key_row, key_col].ToString();

                            // pkb is shown in the UI, so the flag is set through the dispatcher.
                            // Invoke blocks the worker until the UI thread has run the delegate.
                            Application.Current.Dispatcher.Invoke(delegate       //任务中调用
                            {
                                FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsKeyDown = true;
                            });
                        }
                    }
                }
                else if ((wParam == 0x0101) || (wParam == 0x0105))
                {
                    {
                        byte key_row = KeyList.VK_TO_INDEX[((byte)lParam), 0];
                        byte key_col = KeyList.VK_TO_INDEX[((byte)lParam), 1];
                        KeyList.EnterDetected(lParam, ref key_row, ref key_col);

                        // A release only clears the highlight and leaves local_layer_key as the
                        // press set it.
                        if (KeyList.IsPhyKey(key_row, key_col))
                        {
                            Application.Current.Dispatcher.Invoke(delegate       //任务中调用
                            {
                                FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsKeyDown = false;
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 显示窗口Hook
        /// </summary>
        /// <param name="sta">状态，1按下 其他松开</param>
        /// <param name="row">按下行</param>
        /// <param name="col">按下列</param>
        private void MouseHook_Down(byte sta, byte row, byte col)
        {
            // Follows the same rules as the keyboard path, but the row and column come straight
            // from the on-screen click, so no virtual-key lookup is needed. sta 1 selects and
            // highlights the key, and any other value only clears the highlight.
            if (IsActiced && !this.IsHookStop)
            {
                if (sta == 1)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        local_layer_key.row = row;
                        local_layer_key.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();

                        Application.Current.Dispatcher.Invoke(delegate       //任务中调用
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                else
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(delegate       //任务中调用
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        //更新按键层配置
        private void Update_Key_Layer()
        {
            // The whole update is skipped when conn_index is -1, so without a connection neither
            // the shared slots nor the send buffer change.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                int i;
                MainWindowViewModel.Instance.EnabledLevel--;        //退回选项卡layer标记

                // This runs only when the edited slot is active. Any other active slot bound to
                // the same row and column is reset to 0,0,0, so one physical key never serves two
                // layers. Example: if slot 1 is saved at row 3, column 5 while slot 2 is active at
                // 3,5, slot 2 becomes inactive at 0,0.
                if (local_layer_key.is_actived == 1)       //激活验证
                {
                    //解除其他层激活,确保只有唯一激活
                    for (i = 0; i < 4; i++)
                    {
                        if ((i != FullKeyProgViewModel.Instance.cur_layer_key_index) && 
                            (NavigationViewModel.Instance.layer_key[i].is_actived == 1) && 
                            (NavigationViewModel.Instance.layer_key[i].row == local_layer_key.row) && 
                            (NavigationViewModel.Instance.layer_key[i].col == local_layer_key.col))
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }

                // The write-back comes after the clash check, so the check compares only against
                // the other slots.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = local_layer_key;
                FullKeyProgViewModel.Instance.NotifyChanged("curLayerKeyIndex");       //强制刷新全解构按键层选项卡

                // Each send-buffer row is one outgoing packet. Bytes 0 and 1 are the header. Slot
                // i then fills bytes 2+i*4, 3+i*4 and 4+i*4 with its active flag, row and column,
                // so slot 0 uses 2 to 4 and slot 3 uses 14 to 16. Bytes 5, 9 and 13 are not
                // written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0C;

                for (i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + (i * 4)] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + (i * 4)] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + (i * 4)] = NavigationViewModel.Instance.layer_key[i].col;
                }

                // writeAddr moves on only after the whole row is filled. The modulo wraps the
                // 512-row ring, so row 511 is followed by row 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }


        // 线程函数
        private void processing_thread_fun()
        {
            // Loops without end. Each pass takes at most one entry from each FIFO and then sleeps
            // 1 ms.
            while (true)
            {
                processing_event.WaitOne();
                // Copies the field into a local, so a SAVE or CLOSE that sets it to null cannot
                // leave this pass holding null partway through.
                Hook hook = this.hook;

                if (hook != null)
                {
                    // The FIFO is empty when readAddr equals writeAddr. Both FIFOs wrap their read
                    // index at hook.MAX_PROG_STEP.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        ////添加事件处理流程
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
			                // For keyboard entries, the hwnd field is the value passed on as
			                // lParam.
			                this.KeyboardHook_Detected(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }

                        // readAddr advances only after the handler returns, including its
                        // dispatcher Invoke.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    
                    // Clicks on the on-screen keyboard arrive through this second FIFO, which
                    // follows the same index rules.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ////添加事件处理流程
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
			                this.MouseHook_Down(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);       //添加延时
            }
        }

        /// <summary>
        /// Creates both the event and the thread. PageCmd_Execute calls it only while
        /// processing_thread is null, so it runs once. The event starts unsignalled, so the thread
        /// waits in WaitOne until OPEN sets it.
        /// </summary>
        private void Start_thread()
        {
            // 线程事件初始
            processing_event = new ManualResetEvent(false);

            // 启动线程
            processing_thread = new Thread(processing_thread_fun);
            processing_thread.Priority = ThreadPriority.BelowNormal;
            processing_thread.Start();

        }

    }
}

/*
 * Lets the user choose which physical key drives the layer-key slot selected in
 * FullKeyProgViewModel, and whether that slot is active and triggers on key-up, then sends all
 * four slots to the connected device. OPEN loads the slot from NavigationViewModel.layer_key and
 * tells the device that capture is starting. It starts a background worker the first time and
 * installs a keyboard Hook. The worker drains the hook's two ring buffers and hands presses to
 * KeyDownHandler or EventTypeHandler, which set the chosen row and column and light the key on
 * screen. SAVE stops the hook and queues one packet in the device send ring. CLOSE and unload stop
 * the hook, and unload also tells the device that capture has ended.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using RenraDex.Keyboard.M96F;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.M96F
{
    public class KeyLayerViewModel : ViewModelBase
    {
        private static KeyLayerViewModel _instance = null;
        /// <summary>
        /// Created on first read if nothing has been assigned; assigning null makes the next read
        /// create a fresh instance.
        /// </summary>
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
            set { _instance = value; }
        }

        public KeyLayerViewModel()
        {

        }


        #region 属性定义
        private bool _IsHookStop = false;
        /// <summary>
        /// Both event handlers check this: while it is true, key events are still drained from the
        /// FIFOs but ignored. Changing it raises no change notification.
        /// </summary>
        public bool IsHookStop
        {
            get { return _IsHookStop; }
            set { _IsHookStop = value; }
        }

        /// <summary>
        /// Text shown for the chosen key, taken from KeyList.keyStr at the current row and column;
        /// it is set on OPEN and on every accepted press, including from the worker thread.
        /// </summary>
        private string _DesContent;
        public string DesContent
        {
            get { return _DesContent; }
            set
            {
                _DesContent = value;
                RaisePropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Bridges the byte flag in cur_layer_key to a bool: any nonzero byte reads as true, and
        /// writing stores 1 or 0. While false, both event handlers ignore input, so pressing a key
        /// cannot change the chosen key.
        /// </summary>
        public bool IsActiced
        {
            get
            {
                return Convert.ToBoolean(cur_layer_key.is_actived);
            }

            set
            {
                cur_layer_key.is_actived = Convert.ToByte(value);
                RaisePropertyChanged("IsActiced");
            }
        }

        /// <summary>
        /// Same byte-to-bool bridge for the key-up flag; here it is only stored and packed into the
        /// packet in SAVE, and key handling does not read it.
        /// </summary>
        public bool IsKeyUpTrig
        {
            get
            {
                return Convert.ToBoolean(cur_layer_key.is_up_trig);
            }

            set
            {
                cur_layer_key.is_up_trig = Convert.ToByte(value);
                RaisePropertyChanged("IsKeyUpTrig");
            }
        }
        #endregion
        #region 命令定义

        /// <summary>
        /// 页面完成载入 命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page always runs the OPEN branch.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 页面完成卸载 命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // With the hook dropped, no new events arrive; the worker keeps looping but sees null
            // and does nothing.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // Runs only when a device is connected (conn_index -1 means none); this pairs with the
            // HOOK_OP_CMD sent in OPEN.
            if ((NavigationViewModel.Instance.conn_index != -1) &&
                (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                //标记结束按键映射
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            //清除按键状态
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a KeyLayerPageCmd member, matched ignoring
            // case; an unknown name makes Enum.Parse throw.
            KeyLayerPageCmd cmd = (KeyLayerPageCmd)System.Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case KeyLayerPageCmd.OPEN:      /* 打开 */ 
                    // Works on the slot picked by cur_layer_key_index; the two notifications
                    // refresh the check boxes because their getters read the record just loaded.
                    cur_layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    RaisePropertyChanged("IsActiced");
                    RaisePropertyChanged("IsKeyUpTrig");
                    DesContent = KeyList.keyStr[cur_layer_key.row, cur_layer_key.col].ToString();

                    if ((NavigationViewModel.Instance.conn_index != -1) &&
                        (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                    {
                        //标记开始按键映射
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }

                    // The worker and its start event are created once per view model and reused on
                    // later OPENs.
                    if (hookThread == null)
                    {
                        HookInit();
                    }

                    // The start event is manual-reset and nothing here resets it, so once set, the
                    // worker polls every millisecond from then on.
                    hook = new Hook(HookMode.KB);
                    hookThreadStart.Set();

                    IsEnabled = true;
                    break;

                case KeyLayerPageCmd.SAVE:      /* 保存 */
                    // Capture is stopped before the record is sent, so later presses are no longer
                    // processed.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SendData_SetLayerKey();
                    break;

                case KeyLayerPageCmd.CLOSE:     /* 关闭 */
                    // CLOSE sends nothing to the device.
                    IsEnabled = false;

                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Replaced on each OPEN and set to null on SAVE, CLOSE and unload; the worker reads it
        /// once per pass.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working record for the selected slot: loaded on OPEN, changed by the key handlers and
        /// check boxes, and stored back into layer_key on SAVE.
        /// </summary>
        layer_key_t cur_layer_key = new layer_key_t();
        Thread hookThread;                      /* 按键处理线程 */
        /// <summary>
        /// Blocks the worker until OPEN has installed a hook.
        /// </summary>
        ManualResetEvent hookThreadStart;

        /// <summary>
        /// Handles one captured keyboard message on the worker thread. The low byte of the
        /// virtual-key code indexes VK_TO_INDEX to get a matrix row and column, which EnterDetected
        /// takes by ref so it can change them for that code. Keys rejected by IsPhyKey are ignored.
        /// A press makes that key the slot's key and lights it; a release only unlights it, so the
        /// last key pressed stays chosen. Other message types are ignored.
        /// </summary>
        private void KeyDownHandler(int type, int vkCode)
        {
            if (IsActiced && !IsHookStop)
            {
                const int WM_KEYDOWN = 0x100;
                const int WM_SYSKEYDOWN = 0x104;

                const int WM_KEYUP = 0x101;
                const int WM_SYSKEYUP = 0x105;

                if ((type == WM_KEYDOWN) || (type == WM_SYSKEYDOWN))
                {
                    byte row_index = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
                    byte col_index = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
                    KeyList.EnterDetected(vkCode, ref row_index, ref col_index);

                    if (KeyList.IsPhyKey(row_index, col_index))
                    {
                        cur_layer_key.row = row_index;
                        cur_layer_key.col = col_index;
                        DesContent = KeyList.keyStr[row_index, col_index].ToString();

                        // Invoke runs the update on the UI thread, where the key display is bound,
                        // and the worker waits until it has finished.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row_index, col_index].IsKeyDown = true;
                        });
                    }
                }
                else if ((type == WM_KEYUP) || (type == WM_SYSKEYUP))
                {
                    byte row_index = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
                    byte col_index = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
                    KeyList.EnterDetected(vkCode, ref row_index, ref col_index);

                    if (KeyList.IsPhyKey(row_index, col_index))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row_index, col_index].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Same as KeyDownHandler, but for events that already carry a matrix row and column
        /// instead of a virtual-key code. A state of 1 is a press; any other state is handled as a
        /// release.
        /// </summary>
        private void EventTypeHandler(byte state, byte row, byte col)
        {
            if (IsActiced && !IsHookStop)
            {
                const byte MOUSE_MSG_PRESS = 1;

                //按键按下
                if (state == MOUSE_MSG_PRESS)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        cur_layer_key.row = row;
                        cur_layer_key.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                //按键抬起
                else
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 按键按下转换线程初始化
        /// </summary>
        private void HookInit()
        {
            // The event starts unsignalled, so the new thread blocks until OPEN sets it; the
            // worker runs at BelowNormal priority.
            hookThreadStart = new ManualResetEvent(false);
            hookThread = new Thread(hookThreadBody);
            hookThread.Priority = ThreadPriority.BelowNormal;
            hookThread.Start();
        }

        /// <summary>
        /// 保存编辑的激活层数据
        /// </summary>
        void SendData_SetLayerKey()
        {
            //连接了设备
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                // Runs only with a connected device; EnabledLevel is decremented before the packet
                // is queued.
                MainWindowViewModel.Instance.EnabledLevel--;

                //如果设置了，去掉选中的其他层
                if (cur_layer_key.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index && NavigationViewModel.Instance.layer_key[i].is_actived == 1 && 
                            NavigationViewModel.Instance.layer_key[i].row == cur_layer_key.row &&
                            NavigationViewModel.Instance.layer_key[i].col == cur_layer_key.col)
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }

                // The edited record goes into the selected slot before packing, so the packet
                // holds the new value; layer_key_state is raised so FullKeyProgViewModel refreshes
                // its slot display.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = cur_layer_key;
                FullKeyProgViewModel.Instance.RaisePropertyChanged("layer_key_state");
                
                // One packet goes into the current row of the 512-row send ring; bytes 0 and 1
                // hold 8 and 12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;

                // Each of the four slots takes four bytes starting at 2 + i*4: active flag, row,
                // column, key-up flag. Slot 0 fills bytes 2-5 and slot 3 fills bytes 14-17, so the
                // packet uses bytes 0 to 17.
                for (byte i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }

                // writeAddr advances only after every byte is written, which makes the packet the
                // next entry in the ring; 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// 用于将事件队列转换为数据传输队列的线程体
        /// </summary>
        void hookThreadBody()
        {
            // Never returns. Each pass waits on the start event, takes at most one entry from each
            // of the hook's two FIFOs, and then sleeps 1 ms.
            while (true)
            {
                hookThreadStart.WaitOne();

                // hook is set to null from the UI thread on SAVE, CLOSE and unload, so it is
                // read once into a local for this pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // readAddr equal to writeAddr means the FIFO is empty. Entries whose type is
                    // not 0 are skipped but still consumed, so the read index always moves past
                    // them.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        const int EVENT_KEY_DOWN = 0;

                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == EVENT_KEY_DOWN)
                        {
                            // The entry's wParam field is passed as the message type and its hwnd
                            // field as the virtual-key code.
                            KeyDownHandler(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }

                        hook.hookFIFO.readAddr++;
                        // Both FIFOs wrap at MAX_PROG_STEP.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The second FIFO carries events with a state plus a matrix row and column,
                    // which go to EventTypeHandler.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        const int EVENT_KEY_DOWN = 0;

                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == EVENT_KEY_DOWN)
                        {
                            EventTypeHandler(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                Thread.Sleep(1);
            }
        }
    }
}

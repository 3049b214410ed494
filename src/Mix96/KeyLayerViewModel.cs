/*
 * Drives the page that assigns a physical key to one of four layer-key slots. Opening copies the
 * selected slot from NavigationViewModel into curLayerKey, sends HOOK_OP_CMD to the connected HID
 * device and installs a keyboard Hook. A background thread is started once and then released by a
 * signal; it polls the hook's two ring buffers, and each captured key-down becomes the slot's new
 * row and column and lights that key on the FullKeyProgViewModel grid. Saving clears the same key
 * from the other active slots, writes the slot back and queues a packet describing all four slots
 * in the device send buffer. Closing or unloading removes the hook, and unloading also sends
 * HOOK_ED_CMD and clears key-down highlights.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.IO.Compression;
using System.IO.Ports;

namespace RenraDex.Keyboard.Mix96
{
    public class KeyLayerViewModel : Helpers.ViewModelBase
    {
        // Singleton
        private static KeyLayerViewModel _instance;
        /// <summary>
        /// Created on first read and replaceable through the setter, so every caller reaches the
        /// shared instance through this property.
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
            set
            {
                _instance = value;
            }
        }

        // Private Members
        private layer_key_t curLayerKey;
        /// <summary>
        /// Polling thread; it stays null until the first OPEN, which starts it through ThreadStart,
        /// and later opens reuse the same thread.
        /// </summary>
        private Thread _thread_save_f;
        /// <summary>
        /// Gate for the polling thread: created unset in ThreadStart and set on OPEN. Nothing in
        /// this class resets it, so once set the thread keeps polling every millisecond.
        /// </summary>
        private ManualResetEvent hook_signal;

        /// <summary>
        /// When true, HandleKeyDown and HandleRawPressKeyboard ignore all input even while the slot
        /// is active; this class only reads it.
        /// </summary>
        private bool _hook_stop = false;
        public bool IsHookStop
        {
            get { return _hook_stop; }
            set { _hook_stop = value; }
        }

        private string _des_content;
        /// <summary>
        /// Text for the chosen key, read from KeyList.keyStr at the slot's row and column;
        /// refreshed on OPEN and on every accepted key press.
        /// </summary>
        public string DesContent
        {
            get
            {
                return _des_content;
            }
            set
            {
                _des_content = value;
                OnPropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Maps the slot's byte flag to a bool: any non-zero byte reads as true, and writing stores
        /// 1 or 0. Key captures are accepted only while this is true.
        /// </summary>
        public bool IsActiced
        {
            get { return Convert.ToBoolean(curLayerKey.is_actived); }
            set
            {
                curLayerKey.is_actived = Convert.ToByte(value);
                OnPropertyChanged("IsActiced");
            }
        }

        /// <summary>
        /// Same byte-to-bool mapping for the trigger-on-release flag, which SaveToKeymap sends as
        /// the fourth byte of each slot.
        /// </summary>
        public bool IsKeyUpTrig
        {
            get { return Convert.ToBoolean(curLayerKey.is_up_trig); }
            set
            {
                curLayerKey.is_up_trig = Convert.ToByte(value);
                OnPropertyChanged("IsKeyUpTrig");
            }
        }

        // App模式 Page 事件处理函数
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs the OPEN branch; Enum.Parse ignores case, so "Open" matches
            // OPEN.
            PageCmd.Execute("Open");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clearing and dropping the hook makes the polling thread skip both FIFOs on its next
            // passes, since it does nothing while the field is null.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // The device gets HOOK_ED_CMD, the counterpart of the HOOK_OP_CMD sent on OPEN, only
            // when a connection index is set (not -1) and that entry has a HID device.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            FullKeyProgViewModel.Instance.KeyDownClear();       // 按键按快捷键会导致按键按下图片一直显示无法消去
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The string is parsed case-insensitively; an unknown name makes Enum.Parse throw
            // instead of reaching the default branch, and a non-string parameter fails the cast.
            KeyLayerPageCmd cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case KeyLayerPageCmd.OPEN:
                    // Loads the slot picked on the grid by cur_layer_key_index, then refreshes
                    // both bound checkboxes and the key text from it.
                    curLayerKey = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    OnPropertyChanged("IsActiced");
                    OnPropertyChanged("IsKeyUpTrig");
                    DesContent = KeyList.keyStr[curLayerKey.row, curLayerKey.col].ToString();

                    if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    // The thread must exist before the event is used, because ThreadStart is what
                    // creates hook_signal, and hook_signal.Set runs a few lines below.
                    if (_thread_save_f == null)
                        ThreadStart();

                    // A new keyboard hook for each open; the polling thread reads it through the
                    // hook field, so it starts draining this hook's FIFOs once the signal is set.
                    hook = new Hook(HookMode.KB);
                    hook_signal.Set();
                    IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    // Removing the hook first stops the polling thread from picking up new entries
                    // before SaveToKeymap reads curLayerKey.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SaveToKeymap();
                    break;
                case KeyLayerPageCmd.CLOSE:
                    // CLOSE only disables the page and drops the hook; it neither saves nor sends
                    // HOOK_ED_CMD, which happens on unload.
                    IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    break;
                default: break;
            }
        }
        /// <summary>
        /// 创建新的线程去处理hook获取到的数据
        /// </summary>
        private void KB_Thread_fx()
        {
            // Consumer of both hook FIFOs: each pass handles at most one entry from each and then
            // sleeps 1 ms, so a burst of N queued keys takes about N passes to drain.
            while (true)
            {
                // Blocks until OPEN sets the event; because a ManualResetEvent stays set, every
                // later wait returns at once.
                hook_signal.WaitOne();
                //---------------根据数据判断按键按下和松开
                Hook hook = this.hook;
                // The field is read once into a local, so clearing the field to null on the UI
                // thread mid-pass cannot null out the reads below.
                if (hook != null)
                {
                    // Equal read and write positions mean the ring is empty; after handling,
                    // readAddr advances and wraps at MAX_PROG_STEP, so with a size of 8 position 7
                    // moves to 0.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // For type 0 entries, the entry's wParam field is passed as the message
                        // code and its hwnd field as the key code.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            HandleKeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The second ring of the same hook carries raw row/column press events and is
                    // drained the same way, one entry per pass.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            HandleRawPressKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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

        /// <summary>
        /// Shared between the UI thread, which creates and clears it, and the polling thread, which
        /// reads it.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// The first argument is a Windows keyboard message code and the second a virtual-key code.
        /// Key-down codes (WM_KEYDOWN 0x0100, WM_SYSKEYDOWN 0x0104) select and light the key, while
        /// key-up codes (0x0101, 0x0105) only clear the light, so the last key pressed stays
        /// selected.
        /// </summary>
        private void HandleKeyDown(int keydown_type, int wParam)
        {
            if (IsActiced && !IsHookStop)     // 当处于激活按键状态时触发HandleKeyDown
            {
                if (0X0100 == keydown_type || 0X0104 == keydown_type)
                {
                    // 获取物理行列列表的物理行列
                    byte phy_row = KeyList.VK_TO_INDEX[wParam & 0xFF, 0];
                    byte phy_col = KeyList.VK_TO_INDEX[wParam & 0xFF, 1];
                    // The key code's low byte picks a row/column pair from VK_TO_INDEX;
                    // EnterDetected can rewrite both through ref, and IsPhyKey then rejects pairs
                    // that are not a physical key.
                    KeyList.EnterDetected(wParam, ref phy_row, ref phy_col);
                    if (KeyList.IsPhyKey(phy_row, phy_col))
                    {
                        curLayerKey.row = phy_row;
                        curLayerKey.col = phy_col;
                        DesContent = KeyList.keyStr[phy_row, phy_col].ToString();
                        // The grid highlight is set through the dispatcher, and Invoke blocks this
                        // thread until the UI thread has run it.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = true;
                        });
                    }
                }
                else if (0X0101 == keydown_type || 0X0105 == keydown_type)
                {
                    // 获取物理行列列表的物理行列
                    byte phy_row = KeyList.VK_TO_INDEX[wParam & 0xFF, 0];
                    byte phy_col = KeyList.VK_TO_INDEX[wParam & 0xFF, 1];
                    KeyList.EnterDetected(wParam, ref phy_row, ref phy_col);
                    if (KeyList.IsPhyKey(phy_row, phy_col))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = false;
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Same rules for row/column events: state 0x01 selects and lights the key, and any other
        /// state only clears the light.
        /// </summary>
        private void HandleRawPressKeyboard(byte _state, byte _row, byte _col)
        {
            if (IsActiced && !IsHookStop) // 当处于激活按键状态时触发HandleRawPressKeyboard
            {
                if (0X01 == _state)
                {
                    if (KeyList.IsPhyKey(_row, _col))
                    {
                        curLayerKey.row = _row;
                        curLayerKey.col = _col;
                        DesContent = KeyList.keyStr[_row, _col].ToString();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = true;
                        });
                    }
                }
                else
                {
                    if (KeyList.IsPhyKey(_row, _col))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The event starts unset, so the new thread waits at WaitOne until OPEN sets it; the
        /// thread runs at below-normal priority.
        /// </summary>
        private void ThreadStart()
        {
            hook_signal = new ManualResetEvent(false);
            _thread_save_f = new Thread(KB_Thread_fx);
            _thread_save_f.Priority = ThreadPriority.BelowNormal;
            _thread_save_f.Start();
        }

        /// <summary>
        /// Does nothing unless a device with a HID handle is connected; otherwise it lowers
        /// MainWindowViewModel's EnabledLevel by one before storing and sending.
        /// </summary>
        private void SaveToKeymap()
        {
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // An active slot claims its key exclusively: every other active slot with the same
                // row and column is deactivated and zeroed. For example, saving slot 2 on row 3,
                // column 5 clears slot 0 if slot 0 also held row 3, column 5. The loop covers four
                // slots.
                if (curLayerKey.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index && NavigationViewModel.Instance.layer_key[i].is_actived == 1 && 
                            NavigationViewModel.Instance.layer_key[i].row == curLayerKey.row && NavigationViewModel.Instance.layer_key[i].col == curLayerKey.col)
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = curLayerKey;
                FullKeyProgViewModel.Instance.OnPropertyChanged("LayerKey");
                // 发送数据保存
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;
                // After the two header bytes 8 and 12, each slot takes four bytes starting at byte
                // 2 (active, row, column, up-trigger), so slot i fills bytes 2+4i through 5+4i and
                // slot 3 ends at byte 17.
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }
                // Moves to the next send-buffer entry, wrapping at 512 so entry 511 is followed by
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
    }
}

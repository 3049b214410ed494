/*
 * Lets the user pick which physical key acts as the selected layer key and whether it triggers on
 * release, then writes all four layer-key entries to the connected device. OPEN loads the entry
 * chosen by FullKeyProgViewModel.cur_layer_key_index into a working copy, tells the device to
 * start hook mode, creates a keyboard Hook and wakes a worker thread. That thread drains the
 * hook's two FIFOs, updates the working copy's row and column, and highlights the pressed key on
 * the UI thread. SAVE drops the hook and queues the layer-key record in the device send buffer,
 * and unloading drops the hook and tells the device to end hook mode.
 */
using RenraDex.Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.Mix64
{
    public class KeyLayerViewModel : ViewModelBase
    {
        /// <summary>
        /// The shared instance, created lazily by the Instance getter on first read; the setter
        /// lets another instance replace it for later reads.
        /// </summary>
        private static KeyLayerViewModel _instance;
        /// <summary>
        /// When true, both hook handlers ignore every event; it is only changed through IsHookStop.
        /// </summary>
        private bool _is_hook_stop;
        /// <summary>
        /// Replaced on every OPEN and set to null on SAVE, CLOSE and unload; the worker thread
        /// reads it once per pass, so null here just makes the thread idle.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working copy of the layer key being edited, written into
        /// NavigationViewModel.Instance.layer_key only by SendKeyLayerData. Its row holds the
        /// physical row minus one, so physical row 3 is kept as 2 and shown again through
        /// keyStr[row + 1, col].
        /// </summary>
        private layer_key_t _layer_key;
        /// <summary>
        /// Created on the first OPEN and reused by every later opening of the page.
        /// </summary>
        private System.Threading.Thread _hook_thread;
        /// <summary>
        /// Starts unsignalled, so the worker thread blocks until the first OPEN sets it.
        /// </summary>
        private System.Threading.ManualResetEvent _hook_thread_mre;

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
                return _is_hook_stop;
            }
            set
            {
                _is_hook_stop = value;
            }
        }

        #region 绑定控件的属性
        private string _desContent;
        public string DesContent
        {
            get
            {
                return this._desContent;
            }
            set
            {
                this._desContent = value;
                this.OnPropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Any non-zero byte reads as true, and setting writes 1 or 0, the value SendKeyLayerData
        /// compares against.
        /// </summary>
        public bool IsActiced
        {
            get
            {
                return Convert.ToBoolean(this._layer_key.is_actived);
            }
            set
            {
                this._layer_key.is_actived = Convert.ToByte(value);
                this.OnPropertyChanged("IsActiced");
            }
        }

        /// <summary>
        /// Same byte-to-bool mapping for the release-trigger flag, which goes out as the fourth
        /// byte of each layer-key group.
        /// </summary>
        public bool IsKeyUpTrig
        {
            get
            {
                return Convert.ToBoolean(this._layer_key.is_up_trig);
            }
            set
            {
                this._layer_key.is_up_trig = Convert.ToByte(value);
                this.OnPropertyChanged("IsKeyUpTrig");
            }
        }
        #endregion




        public override void LoadedCmd_Execute(Object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(Object parameter)
        {
            // Dropping the hook first stops the worker thread from reading new events. A
            // conn_index of -1 means no device, and the device is only told to leave hook mode
            // when one is connected with a HID handle.
            if (this.hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1  && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            // Clears any key left highlighted by the hook handlers.
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // Parsing ignores case; a string that names no KeyLayerPageCmd makes Enum.Parse throw.
            KeyLayerPageCmd cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), ((String)parameter), true);
            switch (cmd)
            {
                case KeyLayerPageCmd.OPEN:
                    // The entry is loaded without the property setters, so the two bound
                    // properties are refreshed by hand next.
                    _layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    this.OnPropertyChanged("IsActiced");
                    this.OnPropertyChanged("IsKeyUpTrig");
                    /** 程序描述 */
                    DesContent = (KeyList.keyStr[_layer_key.row + 1, _layer_key.col]).ToString();
                    if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    /** 启动钩子监听线程 */
                    if (_hook_thread == null)
                    {
                        Hook_Thread_Init();
                    }
                    // A fresh hook is created on every opening, and the event is set after this
                    // assignment so the thread finds the hook on its next pass.
                    hook = new Hook(HookMode.KB);
                    _hook_thread_mre.Set();
                    /** 开启本页面 */
                    this.IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    // The hook is removed before sending so no further key press can change the
                    // working copy while it is written out.
                    if (this.hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SendKeyLayerData();
                    break;
                case KeyLayerPageCmd.CLOSE:
                    // Closing disables the page without sending; unsent edits stay in the working
                    // copy until the next OPEN reloads it.
                    this.IsEnabled = false;
                    if (this.hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    break;
            }
        }


        #region 键值转换功能
        /// <summary>
        /// Runs on the worker thread. Key-down messages (0x0100 and 0x0104, the Windows key-down
        /// and system-key-down codes) make the pressed key the new layer key; key-up messages
        /// (0x0101, 0x0105) only remove its highlight. Other messages are ignored.
        /// </summary>
        private void HookDealKey(int wparam, int vkCode)
        {
            if (this.IsActiced == true && this.IsHookStop == false)
            {
                if (wparam == 0x0104 || wparam == 0x0100)
                {
                    byte phy_row, phy_col;
                    // The low byte of the virtual-key code indexes VK_TO_INDEX, whose two columns
                    // give row and column; EnterDetected may then change both through its ref
                    // arguments.
                    phy_row = KeyList.VK_TO_INDEX[(vkCode & 0xff), 0];
                    phy_col = KeyList.VK_TO_INDEX[(vkCode & 0xff), 1];
                    KeyList.EnterDetected(vkCode, ref phy_row, ref phy_col);
                    if (KeyList.IsPhyKey(phy_row, phy_col))
                    {
                        // Stored one row lower than the physical row: physical row 4 is kept as 3.
                        _layer_key.row = (byte)(phy_row - 1);
                        _layer_key.col = phy_col;
                        DesContent = (KeyList.keyStr[phy_row, phy_col]).ToString();
                        // The key grid is bound to the UI, so its flag is changed through the
                        // dispatcher, which blocks this thread until the UI thread has run the
                        // delegate.
                        Application.Current.Dispatcher.Invoke(delegate ()
                        {
                            FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = true;
                        });
                    }
                }
                else if (wparam == 0x0105 || wparam == 0x0101)
                {
                    byte _row, _col;
                    _row = KeyList.VK_TO_INDEX[(vkCode & 0xff), 0];
                    _col = KeyList.VK_TO_INDEX[(vkCode & 0xff), 1];
                    KeyList.EnterDetected(vkCode, ref _row, ref _col);
                    if (KeyList.IsPhyKey(_row, _col))
                    {
                        Application.Current.Dispatcher.Invoke(delegate ()
                        {
                            FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Handles entries of the click FIFO, which already carry physical row and column, so no
        /// virtual-key lookup is needed; type 1 is a press and any other value a release.
        /// </summary>
        private void HookDealMouse(byte type, byte row, byte col)
        {
            byte phy_row, phy_col;
            phy_row = row;
            phy_col = col;
            if (this.IsActiced == true && this.IsHookStop == false)
            {
                if (type == 1)      // DOWN
                {
                    if (KeyList.IsPhyKey(phy_row, phy_col) == true)
                    {
                        _layer_key.row = (byte)(phy_row - 1);
                        _layer_key.col = phy_col;
                        DesContent = (KeyList.keyStr[phy_row, phy_col]).ToString();
                        Application.Current.Dispatcher.Invoke(delegate ()
                        {
                            FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = true;
                        });
                    }
                }
                else    // UP
                {
                    if (KeyList.IsPhyKey(phy_row, phy_col) == true)
                    {
                        Application.Current.Dispatcher.Invoke(delegate ()
                        {
                            FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = false;
                        });
                    }
                }
            }
        }
        #endregion




        #region 钩子监听线程
        private void Hook_Thread_Init()
        {
            // The thread runs at below-normal priority and waits on this event before each pass.
            _hook_thread_mre = new System.Threading.ManualResetEvent(false);
            _hook_thread = new System.Threading.Thread(Hook_Thread_ServeFunc);
            _hook_thread.Priority = System.Threading.ThreadPriority.BelowNormal;
            _hook_thread.Start();
        }

        /// <summary>
        /// Only runs with a connected device that has a HID handle. If the edited entry is active,
        /// any other of the four entries that is active on the same row and column is switched off
        /// and zeroed, so two active entries do not share a key. The working copy then replaces its
        /// slot in the table, and all four entries are queued as one record.
        /// </summary>
        private void SendKeyLayerData()
        {
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                if (_layer_key.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index)
                        {
                            if (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                            {
                                if ((NavigationViewModel.Instance.layer_key[i].row == _layer_key.row) && (NavigationViewModel.Instance.layer_key[i].col == _layer_key.col))
                                {
                                    NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                    NavigationViewModel.Instance.layer_key[i].row = 0;
                                    NavigationViewModel.Instance.layer_key[i].col = 0;
                                }
                            }
                        }
                    }
                }
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = _layer_key;
                FullKeyProgViewModel.Instance.OnPropertyChanged("layer_key");

                // The record starts with two fixed bytes at offsets 0 and 1, written into the slot
                // at the buffer's current write address.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0C;
                for (int i = 0; i < 4; i++)
                {
                    // Each entry takes four bytes from offset 2 + i * 4: active flag, row, column
                    // and release flag; entry 3 fills offsets 14 to 17.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }
                // The write address wraps at 512, so after slot 511 the next record goes to slot
                // 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /** 线程函数 */
        private void Hook_Thread_ServeFunc()
        {
            while (true)
            {
                // A ManualResetEvent stays signalled until it is reset, so after the first OPEN
                // this loop keeps polling about once a millisecond.
                _hook_thread_mre.WaitOne();
                // The field is read once into a local, so another thread setting it to null during
                // this pass cannot break the accesses below.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write addresses mean the FIFO is empty; each pass takes at
                    // most one entry from each FIFO.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)        // KEYBOARD
                        {
                            // The entry's hwnd field is what gets passed as the virtual-key code.
                            HookDealKey(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else    // MOUSE
                        {
                            for (; ; ) ;
                        }
                        hook.hookFIFO.readAddr++;
                        // The read address wraps modulo MAX_PROG_STEP, returning to 0 after the
                        // last slot.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0) // KEYBOARD
                        {
                            // The entry's state field is passed as HookDealMouse's press or
                            // release type.
                            HookDealMouse(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            for (; ; ) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                System.Threading.Thread.Sleep(1);
            }
        }  
        #endregion
    }
}

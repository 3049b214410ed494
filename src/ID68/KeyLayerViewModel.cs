/*
 * Lets the user choose which physical key acts as the layer key for the slot picked in
 * FullKeyProgViewModel, either by pressing it on the real keyboard or by clicking it on the
 * on-screen board, and then queues all layer-key slots for the connected device. OPEN loads the
 * slot's record from NavigationViewModel.layer_key into _layer_key and sends HOOK_OP_CMD to the
 * device. It then creates a keyboard Hook and signals a background thread, started once, that
 * drains the hook's two FIFOs. Each captured press rewrites the working row and column and
 * DesContent, and lights the key on the board through the UI dispatcher. SAVE drops the hook,
 * writes the record back, deactivates other active slots that use the same key, and packs the four
 * slots into one sendBuf entry.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.ID68
{
    public class KeyLayerViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first get of Instance; the setter can replace it.
        /// </summary>
        static KeyLayerViewModel instance = null;
        public new static KeyLayerViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new KeyLayerViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// Number of layer-key slots. Both the duplicate check and the packet loop walk this many
        /// layer_key entries, and the four-byte-per-slot layout from offset 2 ends at byte 17 for
        /// slot 3.
        /// </summary>
        private const int MAX_KEY_LAYER = 4;

        //构造函数
        public KeyLayerViewModel():base()
        {

        }
        /// <summary>
        /// When true, both hookKBE_event and clickKBE_event drop every event even if IsActiced is
        /// set.
        /// </summary>
        bool isHookStop = false;
        public bool IsHookStop
        {
            get
            {
                return isHookStop;
            }
            set { isHookStop = value; }
        }
        string desContent;
        public string DesContent
        {
            get
            {
                return desContent;
            }
            set
            {
                desContent = value;
                OnPropertyChanged(nameof(DesContent));
            }
        }
        public Hook hook = null;
        /// <summary>
        /// Record being edited. OPEN replaces it with the stored entry for cur_layer_key_index, and
        /// its values reach NavigationViewModel.layer_key only in Click_BtnKeyLayerSave.
        /// </summary>
        private layer_key_t _layer_key = new layer_key_t();
        /// <summary>
        /// The thread and its event are created together by _keyLayerEventThreadInit on the first
        /// OPEN and are never replaced, so later OPENs only call Set.
        /// </summary>
        private System.Threading.Thread _keyLayerEventThread;
        private ManualResetEvent _keyLayerEventThreadFlag;

        /// <summary>
        /// Maps the byte is_actived to a bool: any nonzero byte reads as true, and the setter
        /// stores 1 or 0. While it is false, both event handlers ignore input.
        /// </summary>
        public bool IsActiced
        {
            get
            {
                return Convert.ToBoolean(_layer_key.is_actived);
            }
            set
            {
                _layer_key.is_actived = Convert.ToByte( value);
                OnPropertyChanged(nameof(IsActiced));
            }
        }
        /// <summary>
        /// Same byte-to-bool mapping for is_up_trig, which is sent as the fourth byte of each slot
        /// in the save packet.
        /// </summary>
        public bool IsKeyUpTrig
        {
            get
            {
                return Convert.ToBoolean(_layer_key.is_up_trig);
            }
            set
            {

                _layer_key.is_up_trig = Convert.ToByte(value);
                OnPropertyChanged(nameof(IsKeyUpTrig));
            }
        }
        //Loaded
        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes Loaded through PageCmd so that all opening work happens in the OPEN case.
            PageCmd.Execute(KeyLayerPageCmd.OPEN.ToString());
        }
        //Unloaded
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Unloaded drops the hook and, when a device is connected (conn_index is -1 when none
            // is), sends HOOK_ED_CMD, which balances the HOOK_OP_CMD sent on OPEN. It then clears
            // all key-down highlights.
            if(hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        //Page Cmd
        public override void PageCmd_Execute(object parameter)
        {
            // The string parameter is parsed case-insensitively, so "open" selects OPEN. A string
            // that names no member makes Enum.Parse throw.
            switch ((KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd),(string)parameter,true))
            {
                case KeyLayerPageCmd.OPEN:
                    _layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    OnPropertyChanged(nameof(IsActiced));
                    OnPropertyChanged(nameof(IsKeyUpTrig));
                    // The board row is one more than the stored row (see hookKBE_event), so a
                    // stored row of 2 with column 5 displays keyStr[3, 5].
                    DesContent = KeyList.keyStr[_layer_key.row + 1, _layer_key.col].ToString();
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                    }
                    // The worker thread is started only on the first OPEN. Later OPENs reuse it
                    // and just replace the hook it reads.
                    if (_keyLayerEventThread == null)
                    {
                        _keyLayerEventThreadInit();
                    }
                    hook = new Hook(HookMode.KB);
                    // Nothing in this code calls Reset, so once signalled the worker thread polls
                    // about every millisecond from then on. It skips its work only while hook is
                    // null.
                    _keyLayerEventThreadFlag.Set();
                    IsEnabled = true;


                    break;
                case KeyLayerPageCmd.SAVE:
                    // The hook is dropped before saving so that no further capture can change
                    // _layer_key while the packet is being built.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    Click_BtnKeyLayerSave();

                    break;
                case KeyLayerPageCmd.CLOSE:
                    // CLOSE only disables the page and drops the hook. HOOK_ED_CMD is sent on
                    // Unloaded, not here.
                    IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    break;
            }
        }


        /// <summary>
        ///  钩子事件处理
        /// </summary>
        /// <param name="wParam">触发键盘事件类别</param>
        /// <param name="vkCode">触发的按键虚拟码</param>
        private void hookKBE_event(int wParam, int vkCode)
        {
            if(IsActiced == false)
            {
                return;
            }
            if(IsHookStop == true)
            {
                return;
            }
            if(wParam == (int)Msg.KeyDown || wParam == (int)Msg.SysKeyDown)
            {
                // Only the low byte of the virtual-key code indexes VK_TO_INDEX: column 0 of the
                // table gives the board row and column 1 the board column.
                byte vk_code = (byte)(vkCode & 0xFF);
                byte nr = KeyList.VK_TO_INDEX[vk_code, 0];
                byte nc = KeyList.VK_TO_INDEX[vk_code, 1];
                // EnterDetected receives the full, unmasked vkCode and can rewrite nr and nc
                // before the IsPhyKey test.
                KeyList.EnterDetected(vkCode, ref nr, ref nc);
                if(KeyList.IsPhyKey(nr,nc))
                {
                    // The stored row is the board row minus one. For example, board row 3 is
                    // stored as 2, and OPEN adds the 1 back when it builds DesContent.
                    _layer_key.row = (byte)(nr - 1);
                    _layer_key.col = nc;
                    DesContent = KeyList.keyStr[nr, nc].ToString();
                    // Invoke runs the highlight on the UI thread and blocks this worker thread
                    // until that finishes.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        //在页面处显示按键标记
                        FullKeyProgViewModel.Instance.pkb[nr, nc].IsKeyDown = true;
                    });

                }
            }
            else if(wParam == (int)Msg.KeyUp || wParam == (int)Msg.SysKeyUp)
            {
                // A release only clears the highlight. The selection stays at the last key
                // pressed.
                byte vk_code = (byte)(vkCode & 0xFF);
                byte nr = KeyList.VK_TO_INDEX[vk_code, 0];
                byte nc = KeyList.VK_TO_INDEX[vk_code, 1];

                KeyList.EnterDetected(vkCode, ref nr, ref nc);
                if (KeyList.IsPhyKey(nr, nc))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[nr, nc].IsKeyDown = false;
                    });
                }
            }
        }
        /// <summary>
        /// 键盘单击按下事件处理函数
        /// </summary>
        /// <param name="state">PRESSED OR RELEASE</param>
        private void clickKBE_event(byte state,byte row,byte col)
        {
            if (IsActiced == false)
            {
                return;
            }
            if (IsHookStop == true)
            {
                return;
            }
            // Clicks already carry board coordinates, so no virtual-key lookup is needed. They
            // then follow the same rules as hookKBE_event.
            byte nr, nc;
            nr = row;
            nc = col;
            // Any state other than PRESSED is treated as a release.
            if (state == (byte)(CLICK_STATE.PRESSED))
            {

                if(KeyList.IsPhyKey(nr,nc))
                {
                    _layer_key.row = (byte)(nr - 1);
                    _layer_key.col = nc;
                    DesContent = KeyList.keyStr[nr, nc].ToString();

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        //在页面处显示按键标记
                        FullKeyProgViewModel.Instance.pkb[nr, nc].IsKeyDown = true;
                    });

                }
            }
            else
            {
                if (KeyList.IsPhyKey(nr, nc))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[nr, nc].IsKeyDown = false;
                    });
                }
            }
        }

        /// <summary>
        /// 开启线程监控按键事件
        /// </summary>
        private void _keyLayerEventThreadInit()
        {
            // The event starts unsignalled, so the new thread blocks in WaitOne until OPEN calls
            // Set.
            _keyLayerEventThreadFlag = new ManualResetEvent(false);
            _keyLayerEventThread = new System.Threading.Thread(_key_event_thread);
            _keyLayerEventThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            _keyLayerEventThread.Start();
        }

        /// <summary>
        /// 保存按键层信息到RAM
        /// </summary>
        private void Click_BtnKeyLayerSave()
        {
            // Nothing is saved, locally or to the device, unless a connection index is set and
            // that entry has a device.
            if(NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // When the edited slot is active, another active slot on the same row and column
                // is switched off and zeroed, so no two active slots share a key. For example, if
                // slot 0 is saved at 2,5 and slot 3 is active at 2,5, slot 3 becomes 0,0,0 and
                // keeps its is_up_trig.
                if(_layer_key.is_actived == 1)
                {
                    for (int i = 0; i < MAX_KEY_LAYER; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index)
                        {
                            if((NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                                && (NavigationViewModel.Instance.layer_key[i].row == _layer_key.row)
                                && (NavigationViewModel.Instance.layer_key[i].col == _layer_key.col) 
                                )
                            {
                                NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                NavigationViewModel.Instance.layer_key[i].row = 0;
                                NavigationViewModel.Instance.layer_key[i].col = 0;
                            }
                        }
                    }
                }
                // Written back after the duplicate pass, which skips cur_layer_key_index, so the
                // edited slot itself is never zeroed.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = _layer_key;
                FullKeyProgViewModel.Instance.OnPropertyChanged(nameof(FullKeyProgViewModel.LayerKeyText));

                //发送数据到下位机
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                // Bytes 0 and 1 of the entry are fixed header values. Byte 1 selects the layer-key
                // command.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0C;//按键层代码

                //存在多组按键层参数需要发送
                for (int i = 0; i < MAX_KEY_LAYER; i++)
                {
                    // Slot i fills bytes 2+4i to 5+4i with the active flag, row, column and
                    // up-trigger flag. For example, slot 2 uses bytes 10 to 13.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }
                // Advancing writeAddr adds the finished entry to the 512-entry ring. The modulo
                // wraps 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        //按键事件扫描处理线程
        private void _key_event_thread()
        {
            while (true)
            {
                // Blocks only until the first OPEN. After that the event stays signalled and
                // WaitOne returns at once.
                _keyLayerEventThreadFlag.WaitOne();
                // The field is read once per pass, since the UI thread can set it to null at any
                // time.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A FIFO is empty when its read and write indexes are equal. Each pass takes
                    // at most one entry from each FIFO, then sleeps 1 ms.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE) // 键盘事件
                        {
                            // The entry's hwnd field carries the key code and is passed as vkCode.
                            hookKBE_event(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else //鼠标事件
                        {
                            while (true) ;
                        }
                        // The read index wraps at MAX_PROG_STEP, so that value is the FIFO's
                        // capacity.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE) // 键盘事件
                        {
                            // Clicked keys come through a separate FIFO with state, row and column
                            // fields, handled by clickKBE_event.
                            clickKBE_event(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else //鼠标事件
                        {
                            while (true) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);//延时1MS
            }
        }
    }
}

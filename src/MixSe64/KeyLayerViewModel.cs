/*
 * Lets the user choose which physical key serves as one of four layer keys, then writes all four
 * layer-key records to the connected device. Opening the page copies the selected record from
 * NavigationViewModel.Instance.layer_key and tells the device to enter hook mode. It also starts
 * one background thread on first use and creates a keyboard Hook. The thread polls the hook's two
 * ring buffers and passes keyboard messages and on-screen key clicks to capture methods; while the
 * record is active, these store the pressed key's row and column and light that key on the shared
 * key grid through the UI dispatcher. Saving clears any other active record that uses the same
 * key, then queues one packet into the device's 512-slot send ring.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Threading;

namespace RenraDex.Keyboard.MixSe64
{
    public class KeyLayerViewModel : ViewModelBase
    {
        /// <summary>
        /// Instance creates the view model on its first read. The setter can replace it, and later
        /// reads return whatever was stored.
        /// </summary>
        private static KeyLayerViewModel _instance;
        public static KeyLayerViewModel Instance
        {
            get
            {
                if (null == _instance)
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
        /// <summary>
        /// While IsHookStop is true, both capture methods ignore all input. Its setter raises no
        /// change notification.
        /// </summary>
        private bool _isHookStop = false;
        private string _desContent;
        public bool IsHookStop
        {
            get { return _isHookStop; }
            set { _isHookStop = value;  }
        }
        public string DesContent
        {
            get { return _desContent; }
            set { _desContent = value; NotifyPropertyChanged("DesContent");}
        }
        /// <summary>
        /// Working record being edited. Changes reach NavigationViewModel.Instance.layer_key only
        /// when SAVE writes it back at cur_layer_key_index.
        /// </summary>
        private layer_key_t _layerkey;
        /// <summary>
        /// Convert.ToBoolean treats any nonzero is_actived byte as true. The setter stores exactly
        /// 1 or 0.
        /// </summary>
        public bool IsActiced
        {
            get { return Convert.ToBoolean(_layerkey.is_actived); }
            set { _layerkey.is_actived = Convert.ToByte(value); NotifyPropertyChanged("IsActiced"); }
        }
        /// <summary>
        /// Same byte-to-bool mapping as IsActiced, applied to is_up_trig; the save packet carries
        /// this byte in the fourth position of each record.
        /// </summary>
        public bool IsKeyUpTrig
        {
            get { return Convert.ToBoolean(_layerkey.is_up_trig); }
            set { _layerkey.is_up_trig = Convert.ToByte(value); NotifyPropertyChanged("IsKeyUpTrig"); }
        }

        /// <summary>
        /// Loading the view runs the OPEN branch of PageCmd_Execute.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Teardown on unload: stops the hook, sends HOOK_ED_CMD if a device is connected, and
        /// clears every key-down highlight. The background thread keeps looping, but with hook null
        /// it only sleeps.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (null != hook)
            {
                hook.HookClear();
                hook = null;
            }
            // conn_index is -1 when nothing is connected, so it is checked before fastConnList is
            // indexed.
            if (NavigationViewModel.Instance.conn_index != -1 &&
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        /// <summary>
        /// Public so the background thread can read it. OPEN replaces it, and SAVE, CLOSE and
        /// unload clear it and set it to null.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Created once by HookKey_Task and reused by every later OPEN.
        /// </summary>
        private Thread HookKey_Thread = null;
        /// <summary>
        /// A ManualResetEvent stays signalled after Set, and nothing here resets it. After the
        /// first OPEN, WaitOne in the handler therefore never blocks again.
        /// </summary>
        ManualResetEvent HookKey_Handle;
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse matches the parameter case-insensitively. A string that names no member
            // throws ArgumentException.
            KeyLayerPageCmd cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (cmd)
            {
                //打开视图
                case KeyLayerPageCmd.OPEN:
                    {
                        // cur_layer_key_index picks which of the four records this page edits.
                        _layerkey = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];

                        // Refreshes both checkboxes for the newly loaded record, then shows its
                        // key name. Stored rows are one below the keyStr row, hence row + 1:
                        // stored row 2 displays keyStr[3, col].
                        NotifyPropertyChanged("IsActiced");
                        NotifyPropertyChanged("IsKeyUpTrig");
                        //将获取的按键显示在UI
                        DesContent = KeyList.keyStr[_layerkey.row + 1, (int)_layerkey.col].ToString();
                        // Hook mode is requested only when a connection and its hidDev both exist.
                        // The local hook below is created either way.
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // Only the first OPEN starts the thread. This also creates HookKey_Handle,
                        // which the Set call below requires.
                        if (null == HookKey_Thread)
                            HookKey_Task();
                        // A fresh Hook on each OPEN. The thread always reads whichever hook is
                        // current in the field.
                        hook = new Hook(HookMode.KB);                 
                        // Releases the waiting handler thread so it starts draining the new hook's
                        // FIFOs.
                        HookKey_Handle.Set();
                        IsEnabled = true;
                    }
                    break;
                //保存视图
                case KeyLayerPageCmd.SAVE:
                    {
                        // The hook is cleared before saving, so no further capture can change
                        // _layerkey while it is packed.
                        if (null != hook)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                        KeyLayerViewModel_SaveCmd();
                    }
                    break;
                //关闭视图
                case KeyLayerPageCmd.CLOSE:
                    {
                        // CLOSE drops edits to _layerkey without saving. The next OPEN reloads the
                        // record from NavigationViewModel.
                        IsEnabled = false;
                        if (null != hook)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 键盘钩子消息
        /// </summary>
        private void KeyLayer_KeyBoard_Capture(int wParam, int vkey)
        {
            // Input is captured only while the record is active and capture is not paused.
            // Otherwise both press and release are ignored, so nothing is highlighted.
            if (IsActiced && !IsHookStop)
            {
                // On a key-down or system-key-down message, the key is recorded as the layer key.
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    byte phy_r, phy_c;
                    // VK_TO_INDEX is looked up by the low byte of vkey: column 0 gives the
                    // physical row and column 1 gives the physical column.
                    phy_r = KeyList.VK_TO_INDEX[vkey & 0xff, 0];
                    phy_c = KeyList.VK_TO_INDEX[vkey & 0xff, 1];
                    // EnterDetected receives the virtual key and may rewrite the row and column
                    // through ref before they are validated.
                    KeyList.EnterDetected(vkey, ref phy_r, ref phy_c);
                    // Only positions accepted by IsPhyKey are stored. The row is saved as phy_r -
                    // 1, matching the + 1 applied when the record is displayed.
                    if (KeyList.IsPhyKey(phy_r, phy_c))
                    {
                        //保存数据到模型
                        _layerkey.row = (byte)(phy_r - 1);
                        _layerkey.col = phy_c;
                        DesContent = KeyList.keyStr[phy_r, phy_c].ToString();

                        // Runs on the hook thread, so the grid change is marshalled to the UI
                        // thread. Invoke blocks until the dispatcher has run it.
                        Application.Current.Dispatcher.Invoke(
                                    new Action(
                                        () =>
                                        {
                                            FullKeyProgViewModel.Instance.pkb[phy_r, phy_c].IsKeyDown = true;
                                        })
                                        );
                    }
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    // A release only clears the grid highlight. The layer key chosen on key-down
                    // stays stored.
                    byte phy_r, phy_c;
                    phy_r = KeyList.VK_TO_INDEX[vkey & 0xff, 0];
                    phy_c = KeyList.VK_TO_INDEX[vkey & 0xff, 1];
                    KeyList.EnterDetected(vkey, ref phy_r, ref phy_c);
                    if (KeyList.IsPhyKey(phy_r, phy_c))
                    {
                        Application.Current.Dispatcher.Invoke(
                                    new Action(
                                        () =>
                                        {
                                            FullKeyProgViewModel.Instance.pkb[phy_r, phy_c].IsKeyDown = false;
                                        })
                                        );
                 
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标钩子消息
        /// </summary>
        private void ClickKeyboardCapture(byte state, byte row, byte col)
        {
            // Same rules as keyboard capture, but the row and column come directly from an
            // on-screen click with no virtual-key lookup. State 1 is a press; any other state is
            // handled as a release.
            if (IsActiced && !IsHookStop)
            {
                if (state == 1)
                {
                    byte phy_r, phy_c;
                    phy_c = col;
                    phy_r = row;
                    if (KeyList.IsPhyKey(phy_r, phy_c))
                    {
                        //保存数据到模型
                        _layerkey.row = (byte)(phy_r - 1);
                        _layerkey.col = phy_c;
                        DesContent = KeyList.keyStr[phy_r, phy_c].ToString();

                        Application.Current.Dispatcher.Invoke(
                                    new Action(
                                        () =>
                                        {
                                            FullKeyProgViewModel.Instance.pkb[phy_r, phy_c].IsKeyDown = true;
                                        })
                                        );
                    }
                }
                else
                {
                    byte phy_r, phy_c;
                    phy_c = col;
                    phy_r = row;
                    if (KeyList.IsPhyKey(phy_r, phy_c))
                    {
                        Application.Current.Dispatcher.Invoke(
                                    new Action(
                                        () =>
                                        {
                                            FullKeyProgViewModel.Instance.pkb[phy_r, phy_c].IsKeyDown = false;
                                        })
                                        );
                    }
                }
            }
        }
        /// <summary>
        /// 键盘钩子处理
        /// </summary>
        private void HookKey_Task()
        {
            // The event starts unsignalled, so the new thread waits in WaitOne until OPEN calls
            // Set right after this method returns.
            HookKey_Handle = new ManualResetEvent(false);
            HookKey_Thread = new Thread(HookKey_Handler);
            HookKey_Thread.Priority = ThreadPriority.BelowNormal;
            HookKey_Thread.Start();

        }
        /// <summary>
        /// 保存设备配置
        /// </summary>
        private void KeyLayerViewModel_SaveCmd()
        {
            // Saving requires a connection index and its hidDev. Without them nothing changes,
            // including the stored record.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                // EnabledLevel is decremented once per save that passes the connection check.
                MainWindowViewModel.Instance.EnabledLevel--;
                // When the edited record is active, any other active record on the same row and
                // column is deactivated and zeroed. For example, if records 0 and 2 both hold row
                // 2, column 5, saving record 2 clears record 0.
                if (_layerkey.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index &&
                            NavigationViewModel.Instance.layer_key[i].is_actived == 1 &&
                            NavigationViewModel.Instance.layer_key[i].row == _layerkey.row &&
                            NavigationViewModel.Instance.layer_key[i].col == _layerkey.col)
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }
                // The edited record is written back before packing, so the packet carries the new
                // values.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = _layerkey;
                FullKeyProgViewModel.Instance.NotifyPropertyChanged("LAYER_KEY");
                //设置命令头标志
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                // The two header bytes go into columns 0 and 1 of the current write slot, and the
                // four records follow.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0C;
                // Each record takes four bytes starting at column 2: is_actived, row, col,
                // is_up_trig. Record i fills columns 2+4i to 5+4i, so record 3 uses columns 14 to
                // 17.
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }
                // Advances to the next send slot and wraps at 512, so slot 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }
        /// <summary>
        /// 钩子消息处理
        /// </summary>
        private void HookKey_Handler()
        {
            // Each pass handles at most one entry from each FIFO, then sleeps 1 ms, so a burst of
            // entries is drained one per pass.
            while (true)
            {
                HookKey_Handle.WaitOne();
                // Copies the field once so a hook replaced or set to null from the UI thread does
                // not change mid-pass.
                Hook hook = this.hook;
                if (null != hook)
                {
                    // The FIFO is empty when readAddr equals writeAddr.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's hwnd field is passed as the virtual-key argument of the
                            // capture method.
                            KeyLayer_KeyBoard_Capture(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) { }
                        }
                        hook.hookFIFO.readAddr++;
                        // The read index wraps at the hook's MAX_PROG_STEP, which is also the ring
                        // size here.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The click FIFO uses the same empty test, entry type check and wrap as the
                    // keyboard FIFO.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            ClickKeyboardCapture(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) { }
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

/*
 * Lets the user choose which physical key serves as the currently selected layer key, either by
 * pressing it on the keyboard or by clicking it on the on-screen layout, and then sends all four
 * layer-key entries to the connected device. Opening the page copies the selected entry from
 * NavigationViewModel.layer_key and tells the device to enter hook mode. It then creates a Hook
 * and, on the first open only, starts a reader thread that polls the hook's keyboard and click
 * queues every millisecond. Each captured press updates the shown key name, highlights the key in
 * FullKeyProgViewModel.pkb through the dispatcher and stores its physical row and column in the
 * working copy. Saving writes that copy back and queues a packet in the device send ring, and
 * unloading ends hook mode.
 */
using System;
using System.Windows;
using RenraDex.Helpers;
using System.Threading;

using System.Windows.Input;
namespace RenraDex.Keyboard.Pro17
{
    public class KeyLayerViewModel:ViewModelBase
    {
        private static KeyLayerViewModel _instance = null;
        /// <summary>
        /// When true, both hook handlers ignore captured input even while the layer key is active.
        /// </summary>
        private bool _is_hookStop = false;
        private string _appKeyString = "";
        /// <summary>
        /// Current capture source. The reader thread reads this field once per pass, so setting it
        /// to null (on SAVE, CLOSE or unload) stops processing from the next pass.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working copy of the layer key being edited. OPEN fills it from
        /// NavigationViewModel.layer_key, only KeyLayerSave writes it back, and its row and col
        /// hold physical indexes.
        /// </summary>
        private layer_key_t _layerKey;

        /// <summary>
        /// Created once and not replaced in this class, so reopening the page reuses the same
        /// polling thread.
        /// </summary>
        private Thread _hookFIFOThread = null;
        /// <summary>
        /// Starts unsignalled. OPEN sets it and nothing here resets it, so after the first open the
        /// thread polls every millisecond.
        /// </summary>
        private ManualResetEvent _hookFIFOEvent;
        public KeyLayerViewModel()
        {
             
        }
        /// <summary>
        /// Created on first read; the setter can replace the shared instance.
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

            set { _instance = value;  }

        }
        public bool IsHookStop
        {
            get
            {
                return _is_hookStop;
            }
            set { _is_hookStop = value; }
        }
        public String DesContent
        {
            get
            {
                return _appKeyString;
            }
            set
            {
                _appKeyString = value;
                RaisePropertyChanged(()=>DesContent);
            }
        }
        /// <summary>
        /// Maps the byte flag to a bool: any nonzero is_actived reads as true, and writing stores 1
        /// or 0. Both handlers check it, so while it is false, captured keys do not change the
        /// selection.
        /// </summary>
        public bool IsActiced 
        {
            get
            {
                return Convert.ToBoolean(_layerKey.is_actived);
            }
            set
            {
                _layerKey.is_actived = Convert.ToByte(value);
                //没有保存到设备
                RaisePropertyChanged(() => IsActiced);
            }
        }
        /// <summary>
        /// Runs the OPEN branch of PageCmd_Execute each time the view loads.
        /// </summary>
        public override void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute(KeyLayerPageCmd.OPEN.ToString());
        }
        /// <summary>
        /// Tears down what OPEN set up: clears and drops the hook, sends HOOK_ED_CMD to pair with
        /// the HOOK_OP_CMD sent on open, and clears key-down highlights. The reader thread keeps
        /// running and will find hook null.
        /// </summary>
        public override void UnloadedCmd_Execute(Object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        /// <summary>
        /// parameter must be a string naming a KeyLayerPageCmd, matched ignoring case. Any other
        /// string makes Enum.Parse throw, and a non-string makes the cast throw.
        /// </summary>
        public override void PageCmd_Execute(Object parameter)
        {
            var cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case (KeyLayerPageCmd.OPEN):

                    // The index chosen in FullKeyProgViewModel selects which layer-key entry is
                    // edited.
                    _layerKey = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    RaisePropertyChanged(() => IsActiced);
                    // Stored coordinates are physical. PhyToAppIndex converts them in place to the
                    // layout indexes that keyStr uses, so the label matches the on-screen key.
                    byte index_col = _layerKey.col;
                    byte index_row = _layerKey.row;
                    KeyList.PhyToAppIndex(ref index_row, ref index_col);
                    DesContent = KeyList.keyStr[index_row, index_col].ToString();
                    
                    // Hook mode is requested only when a connection is selected and it has a HID
                    // device.
                    if (NavigationViewModel.Instance.conn_index != -1)
                     {
                         if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                         {
                             NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                         }
                     }
                    // The thread must exist before Set is called below, because
                    // FIFOReadThreadCreate is what creates _hookFIFOEvent.
                    if (_hookFIFOThread == null)
                    {
                        FIFOReadThreadCreate();
                    }
                    // Replaces any previous hook with a fresh keyboard-mode hook.
                    hook = new Hook(HookMode.KB);
                    // Releases the reader thread's WaitOne; the event stays signalled afterwards.
                    _hookFIFOEvent.Set();
                    IsEnabled = true;
                    break;

                // The hook is dropped first so the reader thread stops applying captured keys to
                // _layerKey before it is saved.
                case (KeyLayerPageCmd.SAVE):
                     if(hook != null)
                     {
                         hook.HookClear();
                         hook = null;
                     }
                     KeyLayerSave();
                    break;

                // Disables the page and stops capture but leaves hook mode on the device; that
                // mode is ended on unload.
                case (KeyLayerPageCmd.CLOSE):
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
        /// Runs on the reader thread for each keyboard queue entry. a is compared with the codes in
        /// the existing comments: 0x100 or 0x104 counts as a press, 0x101 or 0x105 as a release,
        /// and any other value is ignored. The low byte of b indexes VK_TO_INDEX, with column 0
        /// giving the layout row and column 1 the layout column; for example, b = 0x141 uses entry
        /// 0x41.
        /// </summary>
        private void HOOK_KB_KEYBOARD_MODE(int a, int b)
        {
            byte[] alpha = new byte[2];
            if (IsActiced&&IsHookStop == false  )
            {
                if (a == 0x00000100 || a == 0x00000104)/* 按下虚拟键 */
                {
                    alpha[0] = KeyList.VK_TO_INDEX[b & 0xFF, 0];
                    alpha[1] = KeyList.VK_TO_INDEX[b & 0xFF, 1];

                    // EnterDetected receives the full b and the pair by reference, so it may
                    // rewrite the pair before the physical-key check.
                    KeyList.EnterDetected(b, ref alpha[0], ref alpha[1]);
                    // Only codes that map to a key on the layout are applied; others leave the
                    // selection unchanged.
                    if (KeyList.IsPhyKey(alpha[0], alpha[1]))
                    {
                        DesContent = KeyList.keyStr[alpha[0], alpha[1]].ToString();
                        // pkb feeds the UI, so the highlight is set on the dispatcher thread.
                        // Invoke blocks the reader until the highlight is done.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[alpha[0], alpha[1]].IsKeyDown = true;
                        });
                        // The conversion follows the highlight because pkb and keyStr use layout
                        // indexes while the device stores physical ones; alpha is reused to hold
                        // the physical pair.
                        KeyList.AppToPhyIndex(ref alpha[0], ref alpha[1]);
                        _layerKey.row = alpha[0];
                        _layerKey.col = alpha[1];
                    }
                }
                else if (a == 0x00000101 || a == 0x00000105)/* 放开虚拟键 */
                {
                    // A release only clears the highlight, so the selection stays at the last
                    // pressed key.
                    alpha[0] = KeyList.VK_TO_INDEX[b & 0xFF, 0];
                    alpha[1] = KeyList.VK_TO_INDEX[b & 0xFF, 1];

                    KeyList.EnterDetected(b, ref alpha[0], ref alpha[1]);
                    if (KeyList.IsPhyKey(alpha[0], alpha[1]))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[alpha[0], alpha[1]].IsKeyDown = false;
                        });
                    }

                }

            }
        }
        /// <summary>
        /// Same flow as the keyboard handler, but for clicks on the on-screen layout, which already
        /// arrive as layout row and column. state 1 is a press, and any other value is a release.
        /// </summary>
        private void HOOK_MS_KEYBOARD_MODE(byte state, byte a, byte col)
        {
            byte row = a;
            if (IsActiced && IsHookStop == false)
            {
                /* 按下鼠标 */
                if (state == 1)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        DesContent = KeyList.keyStr[row, col].ToString();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                        // Invoke has already run the highlight with layout indexes before the
                        // captured row and col are converted in place here.
                        KeyList.AppToPhyIndex(ref row, ref col);
                        _layerKey.row = row;
                        _layerKey.col = col;
                    }
                }
                /* 放开鼠标 */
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
        /// Creates the wait event before the thread so HookFIFOReadFunction never finds it null;
        /// the thread runs at below-normal priority.
        /// </summary>
        private void FIFOReadThreadCreate()
        {
            _hookFIFOEvent = new ManualResetEvent(false);
            _hookFIFOThread = new Thread(HookFIFOReadFunction);
            _hookFIFOThread.Priority = ThreadPriority.BelowNormal;
            _hookFIFOThread.Start();
        }
        /// <summary>
        /// Does nothing unless a connection with a HID device is selected. When the edited key is
        /// active, any other active entry on the same physical row and column is deactivated and
        /// zeroed. For example, saving entry 1 at row 2, col 5 clears entry 3 if entry 3 is active
        /// at 2, 5. The loops assume four layer-key entries.
        /// </summary>
        private void KeyLayerSave()
        {
            if (NavigationViewModel.Instance.conn_index != -1
                && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                if (_layerKey.is_actived == 1)
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        if ((i != FullKeyProgViewModel.Instance.cur_layer_key_index)
                            && (NavigationViewModel.Instance.layer_key[i].is_actived == 1)
                            && (NavigationViewModel.Instance.layer_key[i].row == _layerKey.row)
                            && (NavigationViewModel.Instance.layer_key[i].col == _layerKey.col))
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;                           
                        }
                    }
                }
                // Writes the working copy back, then notifies on cur_layer_key_index so views
                // bound to it refresh.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = _layerKey;
                FullKeyProgViewModel.Instance.RaisePropertyChanged(() => FullKeyProgViewModel.Instance.cur_layer_key_index);
                // Builds one packet in the send-ring row at writeAddr. Bytes 0 and 1 hold 0x08 and
                // 12, and each of the four entries then takes three bytes at a stride of four; for
                // example, entry 3 fills bytes 14, 15 and 16 with is_actived, row and col. Bytes
                // 5, 9 and 13 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;
                for (int i = 0; i < 4; ++i)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                }
                // The write position advances only after the row is filled, wrapping at 512, so
                // 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Endless polling loop on the worker thread: it waits on the event, then handles at most
        /// one keyboard entry and one click entry per pass before sleeping 1 ms. Both queues are
        /// rings: an entry is pending while readAddr differs from writeAddr, and readAddr wraps at
        /// MAX_PROG_STEP.
        /// </summary>
        private void HookFIFOReadFunction()
        {
            while(true)
            {
                _hookFIFOEvent.WaitOne();
                // One snapshot per pass, so a hook set to null on the UI thread mid-pass is not
                // dereferenced here.
                Hook hook = this.hook;
             if(hook != null)
             {
                /* 键盘 */
                if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                {
                    // A type 0 entry passes its wParam and hwnd as a and b to the keyboard
                    // handler.
                    if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                    {
                        /* 自定义模式 */
                        HOOK_KB_KEYBOARD_MODE(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                    }
                    /* 内部错误！ */
                    else
                    {
                        while (true) ;
                    }
                    // readAddr advances only after the entry has been handled.
                    hook.hookFIFO.readAddr++;
                    hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                }
                /* 鼠标 */
                if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                {
                    if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                    {
                        // Click entries pass state, row and col straight to the mouse handler.
                        HOOK_MS_KEYBOARD_MODE(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                    }
                    /* 内部错误 */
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
    }
}

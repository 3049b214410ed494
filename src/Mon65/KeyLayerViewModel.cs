/*
 * Lets the user pick which physical key triggers one of four layer-switch entries by pressing it
 * on the real keyboard or clicking it on the on-screen board. OPEN copies the selected entry from
 * the shared layer_key table, sends HOOK_OP_CMD to the connected device and creates a keyboard
 * Hook. A background thread drains the hook's two FIFOs and records each pressed physical key into
 * the buffer. SAVE clears the conflicting entries, writes the buffer back into the table and
 * queues one configuration packet in the device send ring. Unloading or CLOSE drops the hook, and
 * unloading also sends HOOK_ED_CMD to the device.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// View model for the layer-key page; page commands run on the UI thread while HOOK_LISTEN runs
    /// on its own thread, and the two share hook, _layer_key_buf and DesContent.
    /// </summary>
    public class KeyLayerViewModel : ViewModelBase
    {

        /// <summary>
        /// Lazily created singleton; the getter does no locking, so the first access should come
        /// from a single thread.
        /// </summary>
        private static KeyLayerViewModel _instance = null;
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

        /// <summary>
        /// Plain flag with no change notification; while it is true, DATA_UPDATE and
        /// MOUSE_DATA_UPDATE ignore every key event.
        /// </summary>
        private bool _IsHookStop;
        public bool IsHookStop
        {
            get { return _IsHookStop; }
            set { _IsHookStop = value; }
        }

        private string _DesContent;
        public string DesContent
        {
            get { return _DesContent; }
            set
            {
                _DesContent = value;
                OnPropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Set by OPEN and set to null by SAVE, CLOSE and unload; HOOK_LISTEN reads it from the
        /// other thread, so clearing it is how input capture stops.
        /// </summary>
        public Hook hook = null;


        /// <summary>
        /// A copy of the entry in layer_key; SAVE writes it back to the shared table.
        /// </summary>
        private layer_key_t _layer_key_buf;

        /// <summary>
        /// Created once by HOOK_LISTEN_INIT and never replaced, so later OPENs reuse the same
        /// listener thread.
        /// </summary>
        private Thread _HookListenThread;
        /// <summary>
        /// Starts unsignalled so the listener blocks until the first OPEN; nothing here resets it,
        /// so after that the loop polls about once per millisecond.
        /// </summary>
        private ManualResetEvent _HookListenEvent;

        /// <summary>
        /// Maps the buffer's is_actived byte to a bool: any nonzero byte reads as true, and the
        /// setter stores 1 or 0.
        /// </summary>
        public bool IsActiced
        {
            get { return Convert.ToBoolean(_layer_key_buf.is_actived); }
            set
            {
                _layer_key_buf.is_actived = Convert.ToByte(value);
                OnPropertyChanged("IsActiced");
            }
        }

        /*=================================================*/


        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page always runs the same path as an OPEN command.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Teardown mirrors OPEN: it drops the hook so the listener skips its queues, tells the
        /// device to leave hook mode, and clears on-screen pressed keys.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }


            // conn_index of -1 means no device is connected, so nothing is sent.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }

            // Clears highlights that a key-down could leave on the board without a matching
            // key-up.
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also selects OPEN; a string that names no member
            // makes Enum.Parse throw.
            KeyLayerPageCmd action = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);//字符串转枚举 
            switch (action)
            {
                case KeyLayerPageCmd.OPEN:
                    // The stored row is one less than the board row index, so the lookup below
                    // adds 1; for example, stored row 2 reads keyStr[3, col].
                    _layer_key_buf = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];

                    // The buffer was replaced without going through the IsActiced setter, so the
                    // binding is refreshed by hand.
                    OnPropertyChanged("IsActiced");
                    DesContent = KeyList.keyStr[_layer_key_buf.row + 1, _layer_key_buf.col].ToString();

                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                    }

                    // The listener is created on the first OPEN only; later OPENs just give it a
                    // new hook.
                    if (_HookListenThread == null)
                    {
                        HOOK_LISTEN_INIT();
                    }
                    // The hook is created before the event is set, so the listener's first pass
                    // already has a queue to read.
                    hook = new Hook(HookMode.KB);
                    _HookListenEvent.Set();

                    IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    // The hook is released before saving, so no key event can change
                    // _layer_key_buf while it is copied into the table.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    LAYER_KEY_SAVE();
                    break;
                case KeyLayerPageCmd.CLOSE:
                    // Unlike SAVE, CLOSE writes nothing back, so edits held in _layer_key_buf are
                    // discarded.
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


        //==================================================
        private void DATA_UPDATE(int msg, int param)
        {
            // Runs on the listener thread; events are dropped while the entry is inactive or
            // IsHookStop is set.
            if (IsActiced && IsHookStop == false)//if activated
            {
                if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)//key down
                {
                    byte index_x, index_y;
                    // Only the low byte of param is used as the virtual-key code; each row of
                    // VK_TO_INDEX holds the board row and column for that code.
                    index_x = KeyList.VK_TO_INDEX[param & 0xff, 0];
                    index_y = KeyList.VK_TO_INDEX[param & 0xff, 1];
                    // EnterDetected can change both indices from the full param value, after the
                    // plain table lookup.
                    KeyList.EnterDetected(param, ref index_x, ref index_y);

                    // Keys with no place on the physical board are skipped, so only real keys can
                    // become the layer key.
                    if (KeyList.IsPhyKey(index_x, index_y))
                    {
                        // Stored with the row reduced by 1, the reverse of the +1 that OPEN uses
                        // when it reads the name.
                        _layer_key_buf.row = (byte)(index_x - 1);
                        _layer_key_buf.col = index_y;

                        DesContent = KeyList.keyStr[index_x, index_y].ToString();

                        // The board key objects are updated on the UI thread, and Invoke blocks
                        // the listener until that is done.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[index_x, index_y].IsKeyDown = true;
                        });
                    }
                }
                // A key-up only clears the highlight; the chosen key stays whatever the last
                // key-down set.
                if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)//key up
                {
                    byte index_x, index_y;
                    index_x = KeyList.VK_TO_INDEX[param & 0xff, 0];
                    index_y = KeyList.VK_TO_INDEX[param & 0xff, 1];
                    KeyList.EnterDetected(param, ref index_x, ref index_y);

                    // The same physical-key test as key-down applies, so highlights are only set
                    // and cleared for board keys.
                    if (KeyList.IsPhyKey(index_x, index_y))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[index_x, index_y].IsKeyDown = false;
                        });
                    }
                }
            }

        }
        private void MOUSE_DATA_UPDATE(byte state, byte row, byte col)
        {
            // Clicks on the on-screen board already carry board row and column, so no virtual-key
            // translation is needed; state 1 is a press, and any other value is a release.
            if (IsActiced && IsHookStop == false)//if activated
            {
                if (state == 1)//key down
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        // Stores the same row-minus-1 form as the keyboard path, so both input
                        // sources fill the buffer the same way.
                        _layer_key_buf.row = (byte)(row - 1);
                        _layer_key_buf.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                else//key up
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
        private void HOOK_LISTEN_INIT()
        {
            // The listener runs with below-normal priority.
            _HookListenEvent = new ManualResetEvent(false);
            _HookListenThread = new Thread(HOOK_LISTEN);
            _HookListenThread.Priority = ThreadPriority.BelowNormal;
            _HookListenThread.Start();
        }
        private void LAYER_KEY_SAVE()
        {
            // Saving needs a connected device object; otherwise neither the table nor the device
            // is changed.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                // Decremented once for each packet this method queues.
                MainWindowViewModel.Instance.EnabledLevel--;

                // When the edited entry is active, any other active entry on the same row and
                // column is turned off and zeroed, so no two active entries share a key; for
                // example, if entry 0 is active at row 2, column 5 and entry 1 is saved there,
                // entry 0 becomes inactive with row 0, column 0.
                if (_layer_key_buf.is_actived == 0x01)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index)
                        {
                            if ((NavigationViewModel.Instance.layer_key[i].is_actived == 1) && (NavigationViewModel.Instance.layer_key[i].row == _layer_key_buf.row) && (NavigationViewModel.Instance.layer_key[i].col == _layer_key_buf.col))
                            {
                                NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                NavigationViewModel.Instance.layer_key[i].row = 0;
                                NavigationViewModel.Instance.layer_key[i].col = 0;
                            }
                        }
                    }
                }

                //修改缓存，刷新页面
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = _layer_key_buf;
                // Notifies bindings on key_progs so the board redraws with the new layer key.
                FullKeyProgViewModel.Instance.OnPropertyChanged("key_progs");

                //发送配置

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (0x08);
                // After these two header bytes, the packet always carries all four entries, not
                // only the edited one.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (0x0C);

                // Entry i goes to bytes 2+4i, 3+4i and 4+4i as active flag, row and column; for
                // example, entry 3 uses bytes 14, 15 and 16, and byte 5+4i is left as it is.
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = (NavigationViewModel.Instance.layer_key[i].is_actived);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = (NavigationViewModel.Instance.layer_key[i].row);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = (NavigationViewModel.Instance.layer_key[i].col);
                }

                // Advancing writeAddr queues the packet, so every data byte has to be written
                // before this point.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The send ring has 512 slots; after slot 511 the address wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }
        private void HOOK_LISTEN()
        {
            while (true)
            {
                // Blocks only until the first OPEN sets the event, and does not block on later
                // passes.
                _HookListenEvent.WaitOne();
                // Takes a local copy because the UI thread can set the field to null during this
                // pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write addresses mean the queue is empty; each pass takes at
                    // most one entry from each queue.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's wParam is passed as the message and its hwnd field as
                            // the key code.
                            DATA_UPDATE(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }

                        // The read address wraps at MAX_PROG_STEP, so that value sets the hook
                        // queue size.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The second queue carries clicks on the on-screen board and is drained the
                    // same way.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {

                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            // The row and column from the queue go straight to MOUSE_DATA_UPDATE
                            // without translation.
                            MOUSE_DATA_UPDATE(
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                // The 1 ms sleep keeps the loop from running without a pause when both queues are
                // empty or no hook exists.
                Thread.Sleep(1);

            }
        }
    }
}

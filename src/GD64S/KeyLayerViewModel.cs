/*
 * Lets the user choose which physical key serves as the layer key for the currently selected layer
 * slot, then writes all four layer-key slots to the connected device. OPEN loads the slot from
 * NavigationViewModel.Instance.layer_key into Layer_tmp, tells the device to start hooking, starts
 * a polling thread on first use and creates a keyboard Hook. The thread drains the hook's two ring
 * buffers into KeyDownDetected and MouseDownDetected, which update Layer_tmp, the description text
 * and the on-screen key highlight. SAVE drops the hook and calls HookProgStep, which resolves
 * clashes with other slots, stores Layer_tmp back and queues one packet in the device send buffer.
 * Unloading removes the hook, ends device hooking and clears highlighted keys.
 */
using System;
using System.Threading;
using System.Windows;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.GD64S
{
    public class KeyLayerViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created shared instance; the public setter can replace it.
        /// </summary>
        private static KeyLayerViewModel instance = null;

        /// <summary>
        /// While true, the input handlers ignore every hook event; this class only reads it.
        /// </summary>
        private bool _IsHookStop = false;
        private string _DesContent;
        /// <summary>
        /// Read by the polling thread on each pass; while it is null no hook events are consumed.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Slot being edited, loaded on OPEN from layer_key[cur_layer_key_index] and written back
        /// there by HookProgStep.
        /// </summary>
        private layer_key_t Layer_tmp;
        /// <summary>
        /// Non-null once the polling thread has started, which stops later OPENs from starting
        /// another.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Created in Progthread_run and set on OPEN; it is never reset here, so after the first
        /// OPEN the thread runs on every pass.
        /// </summary>
        private ManualResetEvent _ProgAckEvent;
        public static KeyLayerViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new KeyLayerViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public KeyLayerViewModel()
        {
        }
        public bool IsHookStop
        {
            get { return this._IsHookStop; }
            set { this._IsHookStop = value; }
        }
        public string DesContent
        {
            get { return this._DesContent; }
            set
            {
                this._DesContent = value;
                this.NotifyPropertyChanged("DesContent");
            }
        }
        /// <summary>
        /// Exposes the byte flag as a bool: any nonzero is_actived reads as true, and the setter
        /// writes 1 or 0.
        /// </summary>
        public bool IsActiced
        {
            get { return Convert.ToBoolean(Layer_tmp.is_actived); }
            set
            {
                Layer_tmp.is_actived = Convert.ToByte(value);
                this.NotifyPropertyChanged("IsActiced");
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page goes straight through the OPEN branch of PageCmd_Execute.
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Removes the hook first so the polling thread stops seeing new events before device
            // hooking is ended.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // conn_index of -1 means no device is selected, so no end-hook command is sent.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing is case-insensitive; a string that names no KeyLayerPageCmd value throws, as
            // does a non-string parameter.
            KeyLayerPageCmd a = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);

            switch (a)
            {
                case KeyLayerPageCmd.OPEN:
                    
                    // The slot to edit is the one picked in FullKeyProgViewModel.
                    Layer_tmp = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    // Layer_tmp was replaced without going through the IsActiced setter, so the
                    // binding is refreshed by hand.
                    this.NotifyPropertyChanged("IsActiced");
                    // Stored rows are one less than keyStr rows (KeyDownDetected stores row - 1),
                    // so a stored row of 2 shows keyStr[3, col].
                    DesContent = KeyList.keyStr[Layer_tmp.row + 1, Layer_tmp.col].ToString();
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                    }
                    if (thread == null)
                    {
                        // Must run before the Set below, because Progthread_run is what creates
                        // _ProgAckEvent.
                        Progthread_run();
                    }
                    hook = new Hook(HookMode.KB);
                    // Releases the polling thread; the event stays set from then on.
                    _ProgAckEvent.Set();
                    IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    // Dropping the hook first stops new key events from changing Layer_tmp while
                    // HookProgStep writes it out.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    HookProgStep();
                    break;
                case KeyLayerPageCmd.CLOSE:
                    // Nothing is sent; the edited Layer_tmp is simply discarded, since the next
                    // OPEN reloads it.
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
        /// Runs on the polling thread; sender is the event code and e the key code. The low byte of
        /// e indexes VK_TO_INDEX for row and column, which EnterDetected may adjust. The first pair
        /// of codes selects a key and lights it; the second pair only clears the highlight.
        /// Highlight changes go through Dispatcher.Invoke because pkb is bound to the UI.
        /// </summary>
        private void KeyDownDetected(int sender, int e)
        {
            if (IsActiced == true && IsHookStop == false)
            {
                if (sender == 256 || sender == 260)
                {
                    byte row, col;
                    row = KeyList.VK_TO_INDEX[e & 0xff, 0];
                    col = KeyList.VK_TO_INDEX[e & 0xff, 1];
                    KeyList.EnterDetected(e, ref row, ref col);
                    if (KeyList.IsPhyKey(row, col) == true)
                    {
                        // Stores the row shifted down by one, the inverse of the +1 in OPEN: a key
                        // at row 3 is saved as row 2.
                        Layer_tmp.row = (byte)(row - 1);
                        Layer_tmp.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                else if (sender == 257 || sender == 261)
                {
                    byte row, col;
                    row = KeyList.VK_TO_INDEX[e & 0xff, 0];
                    col = KeyList.VK_TO_INDEX[e & 0xff, 1];
                    KeyList.EnterDetected(e, ref row, ref col);
                    if (KeyList.IsPhyKey(row, col) == true)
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
        /// Like KeyDownDetected, but row and col arrive directly from clickKeyboardFIFO with no
        /// lookup; state 1 selects a key and any other state clears its highlight.
        /// </summary>
        private void MouseDownDetected(byte state, byte key, byte key2)
        {
            byte row=key, col=key2;
            if (IsActiced == true && IsHookStop == false)
            {
                if (state == 1)
                {
                    if (KeyList.IsPhyKey(row, col) == true)
                    {
                        Layer_tmp.row = (byte)(row - 1);
                        Layer_tmp.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                else
                {
                    if (KeyList.IsPhyKey(row, col) == true)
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
        /// The thread only waits on _ProgAckEvent, so it starts idle until OPEN sets the event.
        /// </summary>
        private void Progthread_run()
        {
            _ProgAckEvent = new ManualResetEvent(false);
            thread = new Thread(mThread);
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Start();
        }
        /// <summary>
        /// Does nothing unless a device is selected and has a hidDev, so SAVE without a connection
        /// leaves layer_key unchanged.
        /// </summary>
        private void HookProgStep()
        {
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                int tmp_i;
                MainWindowViewModel WM = MainWindowViewModel.Instance;
                // Lowers MainWindowViewModel.EnabledLevel by one before the packet is queued.
                WM.EnabledLevel = WM.EnabledLevel - 1;

                // When the edited slot is active, any other active slot bound to the same row and
                // column is deactivated and zeroed, so a physical key ends up in at most one slot.
                // Example: editing slot 0 at row 2, col 5 while slot 3 is active at 2, 5 leaves
                // slot 3 as 0, 0, 0.
                if (Layer_tmp.is_actived == 1)
                {
                    for (tmp_i = 0; tmp_i < 4; tmp_i++)
                    {
                        if (tmp_i != FullKeyProgViewModel.Instance.cur_layer_key_index)
                        {
                            if (NavigationViewModel.Instance.layer_key[tmp_i].is_actived == 1)
                            {
                                if (NavigationViewModel.Instance.layer_key[tmp_i].row == Layer_tmp.row && NavigationViewModel.Instance.layer_key[tmp_i].col == Layer_tmp.col)
                                {
                                    NavigationViewModel.Instance.layer_key[tmp_i].is_actived = 0;
                                    NavigationViewModel.Instance.layer_key[tmp_i].row = 0;
                                    NavigationViewModel.Instance.layer_key[tmp_i].col = 0;
                                }
                            }
                        }
                    }
                }

                // Written back only after the clash pass, so the edited slot itself is never
                // cleared.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = Layer_tmp;




                FullKeyProgViewModel.Instance.NotifyPropertyChanged("layer_key");
                // Packet layout: bytes 0 and 1 are the command header, then slot i fills bytes
                // 2+4i, 3+4i and 4+4i with is_actived, row and col; slot 1, for example, uses
                // bytes 6, 7 and 8.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0C;
                for (tmp_i = 0; tmp_i < 4; tmp_i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + (tmp_i * 4)] = NavigationViewModel.Instance.layer_key[tmp_i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + (tmp_i * 4)] = NavigationViewModel.Instance.layer_key[tmp_i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + (tmp_i * 4)] = NavigationViewModel.Instance.layer_key[tmp_i].col;
                }

                // Advances the send ring's write index, wrapping to 0 after 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                
            }
        }
        /// <summary>
        /// Loop body of the polling thread. The hook is copied to a local so that SAVE, CLOSE or
        /// unload setting the field to null cannot null it mid-pass. Each pass takes at most one
        /// entry from each FIFO, treating equal read and write indexes as empty, then sleeps 1 ms.
        /// </summary>
        private void mThread()
        {
            while (true)
            {
                _ProgAckEvent.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // Key entries carry the event code in wParam and the key code in hwnd.
                            KeyDownDetected(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // Advances the read index, wrapping at MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            MouseDownDetected(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // Same wrap as the key FIFO, using the same MAX_PROG_STEP bound.
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    
                }
                Thread.Sleep(1);
            }
        }
    }
}

/*
 * Lets the user choose which physical key drives one entry of a four-entry layer-key table, then
 * writes the whole table to the connected keyboard. OPEN copies the selected entry from
 * NavigationViewModel.layer_key into keyInfoFromLayer, sends HOOK_OP_CMD to the device and creates
 * a keyboard Hook. A below-normal worker thread drains the Hook's two ring buffers and hands each
 * event to a handler. The handler records the pressed key and lights it on FullKeyProgViewModel's
 * key grid through the UI dispatcher. SAVE drops the hook and queues one packet in the device send
 * ring, while unloading also sends HOOK_ED_CMD and clears the highlights.
 */
using RenraDex.Helpers;
using System;
using System.Windows;
using System.Threading;

namespace RenraDex.Keyboard.M64F
{
    public class KeyLayerViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on the first Instance read; the setter can replace it, and later reads
        /// return whatever was assigned.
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

        public KeyLayerViewModel()
        {
        }

        /// <summary>
        /// When true, both hook handlers drop every event, so keys pressed meanwhile change neither
        /// the captured key nor the highlights. The setter raises no change notification.
        /// </summary>
        private Boolean isHookStop;
        public Boolean IsHookStop
        { 
            set { isHookStop = value; }
            get { return isHookStop; }
        }

        private String desContent;
        public String DesContent
        { 
            set { desContent = value; OnPropertyChanged("DesContent"); }
            get { return desContent; }
        }

        /// <summary>
        /// Reads and writes is_actived on the working copy. Convert.ToByte stores true as 1 and
        /// false as 0, and any nonzero byte reads back as true. While this is false the hook
        /// handlers ignore all input, so no key can be captured for an inactive entry.
        /// </summary>
        public Boolean IsActiced
        { 
            set { keyInfoFromLayer.is_actived = Convert.ToByte(value); OnPropertyChanged("IsActiced"); }
            get { return Convert.ToBoolean(keyInfoFromLayer.is_actived); }
        }

        /// <summary>
        /// Uses the same byte mapping for is_up_trig; the value only reaches the device when SAVE
        /// packs it into the packet.
        /// </summary>
        public Boolean IsKeyUpTrig
        { 
            set { keyInfoFromLayer.is_up_trig = Convert.ToByte(value); OnPropertyChanged("IsKeyUpTrig"); }
            get { return Convert.ToBoolean(keyInfoFromLayer.is_up_trig); }
        }

        /// <summary>
        /// Set on OPEN and cleared on SAVE, CLOSE and unload; the worker thread reads it on each
        /// pass and does nothing while it is null.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working copy of the edited layer entry; the hook handlers overwrite its row and col, and
        /// LayerKeySave stores it back into layer_key at cur_layer_key_index.
        /// </summary>
        layer_key_t keyInfoFromLayer;
        public override void LoadedCmd_Execute(object parameter)
        {
            // Every load reinitialises the page from the shared table through the same OPEN path
            // that PageCmd uses.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // A conn_index of -1 means no connection, so no end-of-hook command is sent; the
            // highlights are cleared either way.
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
            // Enum.Parse ignores case, so "open" matches OPEN; a string that names no member
            // throws ArgumentException.
            KeyLayerPageCmd pageCmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (String)parameter, true);
            switch(pageCmd)
            {
                case KeyLayerPageCmd.OPEN:
                {
                    keyInfoFromLayer = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    // Assigning the struct bypasses the flag setters, so the bindings must be told
                    // to re-read both properties.
                    OnPropertyChanged("IsActiced");
                    OnPropertyChanged("IsKeyUpTrig");
                    // Row is stored one below the keyStr row index, hence row + 1 here: a key
                    // captured at keyStr[3, 5] is saved as row 2 and shown again from keyStr[3,
                    // 5].
                    DesContent = KeyList.keyStr[keyInfoFromLayer.row + 1, keyInfoFromLayer.col].ToString();
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                    }
                    // The worker thread is started only on the first OPEN and is reused
                    // afterwards; later OPENs only create a fresh Hook and signal the event.
                    if (hook_thr == null)
                    {
                        StartMonitorThread();
                    }
                    hook = new Hook(HookMode.KB);
                    // The event is not reset anywhere in this class, so after the first OPEN the
                    // worker loop keeps running with its 1 ms sleep.
                    manualResetEvent_use_hook.Set();
                    this.IsEnabled = true;
                    break;
                }
                case KeyLayerPageCmd.SAVE:
                {
                    if (hook != null)
                    {
                        // The hook is released before saving, so no late key event can change
                        // keyInfoFromLayer while it is being packed.
                        hook.HookClear();
                        hook = null;
                    }
                    LayerKeySave();
                    break;
                }
                case KeyLayerPageCmd.CLOSE:
                {
                    // Unlike unloading, CLOSE sends no HOOK_ED_CMD to the device and leaves the
                    // key highlights in place.
                    this.IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    break;
                }
                default:
                break;
            }
        }

        /// <summary>
        /// Runs on the worker thread for each keyboard FIFO entry. The low byte of lParam indexes
        /// VK_TO_INDEX to get a row and column pair. EnterDetected may then adjust that pair from
        /// the full lParam, and only pairs that IsPhyKey accepts go on.
        /// </summary>
        private void KeyDownHookProcKeyboard(Int32 wParam, Int32 lParam)
        {
            if ((IsActiced == false) || (IsHookStop == true))
            {
                return;
            }
            if ((wParam == Hook.WM_KEYDOWN) || (wParam == Hook.WM_SYSKEYDOWN))
            {
                Byte index1;
                Byte index2;
                index1 = KeyList.VK_TO_INDEX[lParam & 0xFF, 0];
                index2 = KeyList.VK_TO_INDEX[lParam & 0xFF, 1];
                KeyList.EnterDetected(lParam, ref index1, ref index2);
                if (KeyList.IsPhyKey(index1, index2) == true)
                {
                    // A press captures the key, while a release below only clears its highlight,
                    // so the last pressed physical key stays selected.
                    keyInfoFromLayer.row = (Byte)(index1 - 1);
                    keyInfoFromLayer.col = index2;
                    DesContent = KeyList.keyStr[index1, index2].ToString();
                    // pkb is touched through Dispatcher.Invoke because this runs off the UI
                    // thread; Invoke blocks until the UI thread has applied the change.
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[index1, index2].IsKeyDown = true;
                    }));
                
                }
            }
            else if ((wParam == Hook.WM_KEYUP) || (wParam == Hook.WM_SYSKEYUP))
            {
                Byte index1;
                Byte index2;
                index1 = KeyList.VK_TO_INDEX[lParam & 0xFF, 0];
                index2 = KeyList.VK_TO_INDEX[lParam & 0xFF, 1];
                KeyList.EnterDetected(lParam, ref index1, ref index2);
                if (KeyList.IsPhyKey(index1, index2) == true)
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[index1, index2].IsKeyDown = false;
                    }));
                }
            }

        }

        /// <summary>
        /// Applies the same capture and highlight logic to the on-screen keyboard FIFO, where row
        /// and col arrive already resolved. A state of 1 is a press and any other value is a
        /// release.
        /// </summary>
        void ClickKeyboardHookProcKeyboard(Byte state, Byte row, Byte col)
        {
            if ((IsActiced == false) || (IsHookStop == true))
            {
                return;
            }
            if (state == 1)
            {
                if (KeyList.IsPhyKey(row,col) == true)
                {
                    keyInfoFromLayer.row = (Byte)(row - 1);
                    keyInfoFromLayer.col = col;
                    DesContent = KeyList.keyStr[row, col].ToString();
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }));
                }
            }
            else
            {
                if (KeyList.IsPhyKey(row,col) == true)
                {
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    }));
                }
            }
        }

        Thread hook_thr = null;
        ManualResetEvent manualResetEvent_use_hook = null;
        private void StartMonitorThread()
        {
            // Created unsignaled, so the new thread blocks in WaitOne until OPEN calls Set right
            // after this method returns.
            manualResetEvent_use_hook = new ManualResetEvent(false);
            hook_thr = new Thread(KeyLayerHookProc);
            hook_thr.Priority = ThreadPriority.BelowNormal;//设置线程优先级
            hook_thr.Start();
        }

        private void LayerKeySave()
        {
            // Nothing is saved or sent unless a connection is selected and its device exists.
            if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                //标志其余的层无效
                if (keyInfoFromLayer.is_actived == 1)
                {
                    // Example: saving entry 2 as active on row 1, col 3 while entry 0 is also
                    // active on row 1, col 3 makes entry 0 inactive with row and col 0. This way
                    // no two active entries share a physical key.
                    for (int i = 0; i < 4; i++)
                    {
                        if ((i != FullKeyProgViewModel.Instance.cur_layer_key_index) && (NavigationViewModel.Instance.layer_key[i].is_actived == 1) && (NavigationViewModel.Instance.layer_key[i].row == keyInfoFromLayer.row) && (NavigationViewModel.Instance.layer_key[i].col == keyInfoFromLayer.col))
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = keyInfoFromLayer;
                FullKeyProgViewModel.Instance.OnPropertyChanged("LayerKey");
                // Packet layout in the current send slot: bytes 0 and 1 are fixed values, then
                // four bytes per entry from offset 2, in the order is_actived, row, col,
                // is_up_trig. For example, entry 3 lands at offsets 14 to 17.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (Byte)(0x08);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + (i * 4)] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + (i * 4)] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + (i * 4)] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + (i * 4)] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }
                // Advancing writeAddr queues the slot, and the modulo wraps the index within 512
                // slots, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private void KeyLayerHookProc()
        {
            while (true)
            {
                manualResetEvent_use_hook.WaitOne();//在有Set方法调用之前，线程会阻塞在这里
                // Reading the field once into a local keeps one Hook object for the whole pass,
                // even if the UI thread clears or replaces this.hook meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write indexes mean the FIFO is empty. At most one entry per
                    // FIFO is handled per pass, so a burst of events drains one per loop.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (Int32)Hook.TYPE.KB_TYPE)
                        {
                            KeyDownHookProcKeyboard(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {
                                //error
                            }
                        }

                        // The read index wraps at MAX_PROG_STEP, the same bound the click FIFO
                        // below uses.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == (Int32)Hook.ClickType.KEYBOARD)
                        {
                            ClickKeyboardHookProcKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true)
                            {
                                //error
                            }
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

/*
 * Lets the user pick which physical key acts as one of four layer keys, capture it from live
 * keyboard input, and push all four to the connected device. OPEN loads the selected slot from
 * NavigationViewModel.Instance.layer_key and calls HOOK_OP_CMD on the connected device. It also
 * starts a background thread that drains two FIFOs owned by a Hook object. That thread turns key
 * presses into a new row and col on current_layer_key and into key highlights on
 * FullKeyProgViewModel, marshalled to the UI thread. SAVE and CLOSE drop the hook; SAVE also
 * writes the slot back and queues one record in the device send buffer, and unloading calls
 * HOOK_ED_CMD.
 */
using System;
using System.Windows.Input;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.LT64
{
    public class KeyLayerViewModel : Helpers.ViewModelBase
    {
        private static KeyLayerViewModel instance;
        /// <summary>
        /// Lazily created shared instance; the setter lets other code replace it, and a get after
        /// setting null builds a new one.
        /// </summary>
        public static KeyLayerViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new KeyLayerViewModel();

                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public KeyLayerViewModel()
        {
        }


        private bool _IsHookStop = false;
        /// <summary>
        /// Read by the hook thread for every event; while true, captured presses and releases are
        /// ignored. No change notification is raised.
        /// </summary>
        public bool IsHookStop
        {
            get { return this._IsHookStop; }
            set { this._IsHookStop = value; }
        }

        private string _DesContent;
        /// <summary>
        /// Label of the key currently assigned, taken from keyStr; set on OPEN and from the worker
        /// thread on each accepted press.
        /// </summary>
        public string DesContent
        {
            get { return this._DesContent; }
            set
            {
                this._DesContent = value;
                OnPropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Reads and writes the byte flag of current_layer_key directly (nonzero reads as true,
        /// true writes 1), so it only means something after OPEN has loaded a slot. While false,
        /// both input handlers ignore every key event.
        /// </summary>
        public bool IsActiced
        {
            get { return Convert.ToBoolean(current_layer_key.is_actived); }
            set
            {
                current_layer_key.is_actived = Convert.ToByte(value);
                OnPropertyChanged("IsActiced");
            }
        }
        public bool IsKeyUpTrig
        {
            get { return Convert.ToBoolean(current_layer_key.is_up_trig); }
            set
            {
                current_layer_key.is_up_trig = Convert.ToByte(value);
                OnPropertyChanged("IsKeyUpTrig");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("open");
        }

        /// <summary>
        /// Undoes OPEN: detaches the hook so the worker finds nothing to drain, calls HOOK_ED_CMD
        /// only when a connection is selected and has a HID device, and clears any key highlights
        /// left on.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            if(NavigationViewModel.Instance.conn_index!=-1&&NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev!=null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// Set by OPEN and cleared by SAVE, CLOSE and unload; the worker reads it each pass, so
        /// dropping it stops capture.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// The slot being edited; the bound properties and both input handlers work on it, and SAVE
        /// writes it back into layer_key.
        /// </summary>
        layer_key_t current_layer_key;
        /// <summary>
        /// parameter must be a string naming a KeyLayerPageCmd member; matching ignores case, so
        /// "open" selects OPEN, and an unknown name makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            KeyLayerPageCmd cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case KeyLayerPageCmd.OPEN:
                    // The slot is chosen by cur_layer_key_index; this has to come before the
                    // notifications below because both bound getters read current_layer_key.
                    current_layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];

                    OnPropertyChanged("IsActiced");
                    OnPropertyChanged("IsKeyUpTrig");
                    // Stored rows are one less than the rows keyStr uses, so a stored row 2 is
                    // shown from keyStr[3, col].
                    DesContent = KeyList.keyStr[current_layer_key.row + 1, current_layer_key.col].ToString(); ;
                    if(NavigationViewModel.Instance.conn_index!=-1&&NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev!=null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    // The worker thread is created once and reused by later OPENs; each OPEN still
                    // builds a fresh Hook, which the thread picks up from the field.
                    if (ThreadHook == null)
                        StartHookThread();
                    hook = new Hook(HookMode.KB);
                    // Releases the worker. It is a manual-reset event and nothing here resets it,
                    // so from the first OPEN on the loop keeps polling about every millisecond.
                    signal_hook.Set();
                    IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    // Capture stops first; the saved slot holds the key recorded last while the
                    // page was open.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SaveLayerKey();
                    break;
                case KeyLayerPageCmd.CLOSE:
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
        /// The event starts unsignalled so the loop blocks until OPEN sets it; the thread runs at
        /// below-normal priority.
        /// </summary>
        private void StartHookThread()
        {
            signal_hook = new ManualResetEvent(false);
            ThreadHook = new Thread(HookThreadLoop);
            ThreadHook.Priority = ThreadPriority.BelowNormal;
            ThreadHook.Start();
        }
        /// <summary>
        /// Does nothing unless a connection is selected and has a HID device. Otherwise it keeps
        /// any two active layer slots from sharing a key, stores the slot, refreshes the backlight
        /// list and queues one record in the device send ring.
        /// </summary>
        void SaveLayerKey()
        {
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // Only an active slot can claim a position: any other active slot among the four
                // with the same row and col is deactivated and reset to row 0, col 0. Example:
                // saving slot 1 as active at row 2, col 5 while slot 3 is active at 2, 5 leaves
                // slot 3 inactive at 0, 0.
                if (current_layer_key.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index && NavigationViewModel.Instance.layer_key[i].is_actived == 1 &&
                            NavigationViewModel.Instance.layer_key[i].row == current_layer_key.row && NavigationViewModel.Instance.layer_key[i].col == current_layer_key.col)
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }

                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = current_layer_key;
                FullKeyProgViewModel.Instance.OnPropertyChanged("FullKeyDownBackLightList");
                // Record layout: byte 0 = 8, byte 1 = 12, then four bytes per slot in the order
                // active, row, col, up-trigger. Slot i starts at 2 + i * 4, so slot 2 fills bytes
                // 10 to 13 and the last byte written is 17.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }
                // writeAddr moves on one record and wraps at 512, so the record after 511 is
                // written at 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// state_op carries the event code and vk the key code from the hook FIFO. Only the low
        /// byte of vk indexes VK_TO_INDEX, and EnterDetected may then adjust row and col. An event
        /// is dropped unless the slot is active, capture is not stopped and the position is a
        /// physical key.
        /// </summary>
        private void Deal_Op_Key(int state_op, int vk)
        {
            if (IsActiced)
            {
                if (!IsHookStop)
                {
                    // These two codes are handled as presses. The key becomes the slot's new
                    // position (stored as row - 1), its label is shown and it is highlighted. Each
                    // press replaces the one before, so the last key pressed is the one saved.
                    if ((state_op == 0x0100) || (state_op == 0x0104))
                    {
                        byte row = KeyList.VK_TO_INDEX[(vk & 0xff), 0];
                        byte col = KeyList.VK_TO_INDEX[vk & 0xff, 1];
                        KeyList.EnterDetected(vk, ref row, ref col);

                        if (KeyList.IsPhyKey(row, col))
                        {
                            current_layer_key.row = (byte)(row - 1);
                            current_layer_key.col = col;
                            DesContent = KeyList.keyStr[row, col].ToString();
                            // Dispatcher.Invoke blocks this worker until the UI thread has set the
                            // flag.
                            Application.Current.Dispatcher.Invoke(() => FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true);
                        }                    
                    }
                    else if ((state_op == 0x0101) || (state_op == 0x0105))
                    {
                        // The other two codes are releases; they only clear the highlight and
                        // leave the recorded key as it is.
                        byte row = KeyList.VK_TO_INDEX[(vk & 0xff), 0];
                        byte col = KeyList.VK_TO_INDEX[vk & 0xff, 1];
                        KeyList.EnterDetected(vk, ref row, ref col);
                        if (KeyList.IsPhyKey(row, col))
                        {
                            Application.Current.Dispatcher.Invoke(() => FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as Deal_Op_Key, for click FIFO entries that already carry a physical row and
        /// col: state 1 is a press, any other value is a release.
        /// </summary>
        void Deal_Click_Key( byte state,byte phy_row,byte phy_col)
        {
            if (IsActiced)
            {
                if (!IsHookStop)
                {
                    if (state == 1)
                    {
                        if (KeyList.IsPhyKey(phy_row, phy_col))
                        {
                            current_layer_key.row = (byte)(phy_row - 1);
                            current_layer_key.col = phy_col;
                            DesContent = KeyList.keyStr[phy_row,phy_col].ToString();
                            Application.Current.Dispatcher.Invoke(() => FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = true);
                        }                        
                    }
                    else
                    {
                        if (KeyList.IsPhyKey(phy_row, phy_col))
                        {
                            Application.Current.Dispatcher.Invoke(() => FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = false);
                        }
                    }
                }
            }
        }

        ManualResetEvent signal_hook;
        Thread ThreadHook;
         /// <summary>
         /// Worker body. It waits on signal_hook, then on each pass takes at most one entry from
         /// hookFIFO and one from clickKeyboardFIFO, handles each and advances that FIFO's read
         /// index, then sleeps one millisecond. A FIFO is empty when its read and write indices are
         /// equal.
         /// </summary>
         void HookThreadLoop()
        {
            while (true)
            {
                signal_hook.WaitOne();
                // hook can be set to null by the UI thread at any time, so it is read once and
                // checked on every pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are key events; their wParam and hwnd fields are passed
                        // on as the event code and key code.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            Deal_Op_Key(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // The read index wraps at hook.MAX_PROG_STEP, so for a size of N the entry
                        // after N - 1 is 0.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Only keyboard click entries reach Deal_Click_Key.
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == (byte)Hook.ClickType.KEYBOARD)
                        {                           
                            Deal_Click_Key(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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
    }
}

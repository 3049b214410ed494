/*
 * Lets the user pick which physical key acts as the layer key for the slot chosen in
 * FullKeyProgViewModel, either by pressing it on the keyboard or by clicking it, and then sends
 * all four layer-key slots to the connected device. Opening the page loads the slot into layerKey,
 * sends HOOK_OP_CMD to the device and creates a keyboard Hook. A worker thread, started once,
 * polls the hook's two FIFOs and passes each entry to the keyboard or click handler. Those
 * handlers run on the worker: they update layerKey and DesContent and mark the on-screen key
 * through the UI dispatcher. Saving or closing drops the hook, and unloading also sends
 * HOOK_ED_CMD and clears pressed keys.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using Helpers;

namespace RenraDex.Keyboard.Pro64
{    
    public class KeyLayerViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field of the shared instance; it stays null until Instance is first read or
        /// assigned.
        /// </summary>
        private static KeyLayerViewModel _instance = null;
        public static KeyLayerViewModel Instance
        {
            // The instance is created lazily on first read, and the setter lets another instance
            // replace it.
            get
            {
                if (_instance == null) { _instance = new KeyLayerViewModel(); }
                return _instance;
            }
            set { _instance = value; }
        }

        public KeyLayerViewModel() 
        {
           
        }

        /// <summary>
        /// When true, both input handlers return at once without touching layerKey or the key
        /// display; this class only reads the flag.
        /// </summary>
        private bool _isHookStop = false;
        public bool IsHookStop { get { return _isHookStop; } set { _isHookStop = value; } }

        /// <summary>
        /// Text of the chosen key from KeyList.keyStr, set on OPEN and on each accepted press.
        /// </summary>
        private string _desContent;
        public string DesContent { get { return _desContent; } set { _desContent = value; RaisePropertyChanged("DesContent"); } }

        /// <summary>
        /// Maps the slot's is_actived byte to a bool: any nonzero byte reads as true, and writing
        /// stores 1 or 0.
        /// </summary>
        public bool IsActiced
        {
            get { return Convert.ToBoolean(layerKey.is_actived); }
            set { layerKey.is_actived = Convert.ToByte(value); RaisePropertyChanged("IsActiced"); }
        }

        /// <summary>
        /// Created on OPEN and released with HookClear on SAVE, CLOSE and unload; the worker reads
        /// it through a local copy of the reference.
        /// </summary>
        public Hook hook;

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs the same path as an OPEN command.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Clearing the hook and dropping the reference makes the worker loop skip the FIFOs
            // from its next pass.
            if( hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // HOOK_ED_CMD is sent only when a device is connected (conn_index not -1) and its HID
            // device exists; it pairs with HOOK_OP_CMD sent in OPEN.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            FullKeyProgViewModel.Instance.KeyDownClear(); // 释放被按下的phykey
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a KeyLayerPageCmd, matched without regard to
            // case; any other text makes Enum.Parse throw.
            KeyLayerPageCmd cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case KeyLayerPageCmd.OPEN:
                    {
                        // The slot comes from FullKeyProgViewModel.cur_layer_key_index; IsActiced
                        // is raised next because it reads through layerKey, which has just been
                        // replaced.
                        layerKey = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                        RaisePropertyChanged("IsActiced");
                        // Stored rows are one less than the keyStr and pkb row index, so 1 is
                        // added back: a stored row of 2 shows keyStr[3, col].
                        DesContent = KeyList.keyStr[layerKey.row + 1, layerKey.col].ToString();
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        // The worker is created once per instance and reused by later OPEN
                        // commands.
                        if (thread == null)
                            ThreadInit();
                        hook = new Hook(HookMode.KB);
                        // Signalling lets the worker leave its first WaitOne; a manual-reset event
                        // stays signalled and this class never resets it, so after this the worker
                        // is paced only by Sleep(1).
                        threadEvent.Set();
                        IsEnabled = true;
                    }
                    break;
                case KeyLayerPageCmd.SAVE:
                    {
                        // The hook is released before saving, so hook entries stop feeding
                        // layerKey once saving starts.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                        KeyLayerSave();
                    }
                    break;
                case KeyLayerPageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles one keyboard hook entry: owner 256 or 260 counts as a press, 257 or 261 as a
        /// release, and any other value is ignored. Only the low byte of code indexes VK_TO_INDEX,
        /// so code 0x1A2 looks up entry 0xA2, and KeyList.EnterDetected may then adjust the row and
        /// column.
        /// </summary>
        void keyboard_EnterDetected(int owner, int code)
        {
            if (!IsActiced || IsHookStop)
                return; // 未开启层按键
            if (owner == 256 || owner == 260)
            {
                byte row = KeyList.VK_TO_INDEX[code & 0xff, 0];
                byte col = KeyList.VK_TO_INDEX[code & 0xff, 1];
                // 当出现ISO键特殊情况
                KeyList.EnterDetected(code, ref row, ref col);
                if (KeyList.IsPhyKey(row, col))// 从硬件获取键值判断是是否为实体键
                {
                    // A press both selects the key for the slot, with its row stored minus one,
                    // and marks it on screen; releases only clear the mark, so the last pressed
                    // key stays selected.
                    layerKey.row = (byte)(row - 1);
                    layerKey.col = col;
                    DesContent = KeyList.keyStr[row, col].ToString();
                    // This runs on the worker thread, so the pkb element is changed through the UI
                    // dispatcher; Invoke blocks until the UI thread has applied it.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    });
                }
            }
            else if(owner == 257 || owner == 261)
            {
                byte row = KeyList.VK_TO_INDEX[code & 0xff, 0];
                byte col = KeyList.VK_TO_INDEX[code & 0xff, 1];
                // 当出现ISO键特殊情况
                KeyList.EnterDetected(code, ref row, ref col);
                if (KeyList.IsPhyKey(row, col))// 从硬件获取键值判断是是否为实体键
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    });
                }
            }
        }

        /// <summary>
        /// Handles a click on the on-screen keyboard taken from the hook's click FIFO; state 1 is a
        /// press and any other value is a release. Row and column arrive ready to use, so there is
        /// no VK lookup, but the same row minus one storage applies.
        /// </summary>
        void hid_MouseClicked(byte state, byte row, byte col)
        {
            if (!IsActiced || IsHookStop)
                return; // 未开启层按键
            if (state == 1)
            {
                if (KeyList.IsPhyKey(row, col))// 从硬件获取键值判断是是否为实体键
                {
                    layerKey.row = (byte)(row - 1);
                    layerKey.col = col;
                    DesContent = KeyList.keyStr[row, col].ToString();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    });
                }
            }
            else
            {
                if (KeyList.IsPhyKey(row, col))// 从硬件获取键值判断是是否为实体键
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    });
                }
            }
        }

        /// <summary>
        /// Worker thread that drains the hook FIFOs, together with the event it waits on before
        /// each pass.
        /// </summary>
        private Thread thread;
        private ManualResetEvent threadEvent;

        private void ThreadInit()
        {
            // The event starts unsignalled, so the new thread blocks until OPEN signals it.
            this.threadEvent = new ManualResetEvent(false);
            
            thread = new Thread(threadFunc);
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Start();
        }
    
   
        /// <summary>
        /// The slot being edited: loaded in OPEN from NavigationViewModel.layer_key and written
        /// back in KeyLayerSave.
        /// </summary>
        private layer_key_t layerKey;

        private void KeyLayerSave()
        {
            // Nothing is stored or queued unless a device is connected and has a HID device.
            if(NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // An active slot takes its key away from every other active slot, which is
                // switched off with row and column set to 0. For example, saving slot 1 on key
                // (2,5) while slot 3 is active on (2,5) leaves slot 3 as 0,0,0.
                if (layerKey.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index)
                        {
                            if (NavigationViewModel.Instance.layer_key[i].is_actived == 1 &&
                                NavigationViewModel.Instance.layer_key[i].row == layerKey.row &&
                                 NavigationViewModel.Instance.layer_key[i].col == layerKey.col)
                            {
                                NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                NavigationViewModel.Instance.layer_key[i].row = 0;
                                NavigationViewModel.Instance.layer_key[i].col = 0;
                            }
                        }
                    }
                }
                // The edited slot goes back into the shared table, and FullKeyProgViewModel raises
                // the layer_key change.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = layerKey;
                FullKeyProgViewModel.Instance.RaisePropertyChanged("layer_key");
                // Fills one record of the send ring buffer: byte 0 is the report id, byte 1 the
                // command, followed by all four slots.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)DevRptID.OTHER_DATA1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)CMD.SET_LAYER_KEY;
                // Slot i fills bytes 2+4i to 4+4i with its active flag, row and column, and byte
                // 5+4i is not written; slot 3 uses bytes 14, 15 and 16.
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                }
                // writeAddr advances and wraps at 512 only after every byte of the record has been
                // written.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Worker loop. It takes its own reference to hook, so the UI thread clearing the field
        /// mid-pass leaves the pass on the same object. Each pass handles at most one entry from
        /// each FIFO and then sleeps for 1 ms.
        /// </summary>
        private void threadFunc()
        {
            while(true)
            {
                this.threadEvent.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A FIFO is empty when its read and write indexes are equal.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's wParam is passed as owner and its hwnd as code.
                            keyboard_EnterDetected(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                            while (true) ;
                        // The read index advances only after the entry is handled and wraps at
                        // hook.MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            // Click entries pass their state, row and column straight to
                            // hid_MouseClicked.
                            hid_MouseClicked(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                            while (true) ;
                        // Same advance and wrap as the keyboard FIFO, also bounded by
                        // MAX_PROG_STEP.
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }
    }
   
}

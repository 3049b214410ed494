/*
 * Lets the user pick which physical key serves as one of four layer keys, then queues the whole
 * four-slot layer table for the connected device. OPEN loads the selected slot from
 * NavigationViewModel.Instance.layer_key and tells the device to start hooking. It also starts one
 * worker thread, only the first time, and creates a keyboard Hook whose two FIFOs that thread
 * polls. Key presses from the hook or from clicks on the on-screen keyboard replace the slot's row
 * and column and update the description and key highlight. SAVE writes the slot back, deactivates
 * duplicates and appends one packet to the device's 512-entry send ring; unloading drops the hook
 * and tells the device hooking has ended.
 */
using System;
using System.Windows.Input;
using System.Threading;
using System.Windows;
using Helpers;


namespace RenraDex.Keyboard.SK87
{
    public class KeyLayerViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily on first read with no locking; the public setter lets the shared instance
        /// be replaced.
        /// </summary>
        public static KeyLayerViewModel Instance
        {
            get 
            {
                if (instance == null)
                    instance = new KeyLayerViewModel();
                return instance; 
            }
            set { instance = value; }
        }
        private static KeyLayerViewModel instance = null; 

        public KeyLayerViewModel() 
        {
        }
        #region 变量

        /// <summary>
        /// When true, both input handlers ignore every event, so the chosen key stays as it is.
        /// </summary>
        private bool is_hook_stop; public bool IsHookStop { get { return is_hook_stop; } set { is_hook_stop = value; } }

        private string des_content; public string DesContent { get { return des_content; } set { des_content = value; RaisePropertyChanged("DesContent"); } }

        /// <summary>
        /// Exposes the slot's byte flag as a bool: any nonzero byte reads as true, and setting
        /// writes 1 or 0.
        /// </summary>
        public bool IsActiced
        {
            get { return Convert.ToBoolean(cur_layer_key.is_actived); }
            set { cur_layer_key.is_actived = Convert.ToByte(value); RaisePropertyChanged("IsActiced"); }
        }

        /// <summary>
        /// Recreated on every OPEN and set to null by SAVE, CLOSE and unload; the worker thread
        /// reads it each pass and does nothing while it is null.
        /// </summary>
        public Hook hook = null; 

        /// <summary>
        /// Working state of the layer slot being edited; SAVE is the only place that puts it back
        /// into the shared table.
        /// </summary>
        private layer_key_t cur_layer_key;
        private Thread thread_main = null;
        /// <summary>
        /// Starts unsignaled and is set by the first OPEN; nothing resets it, so from then on the
        /// worker loop keeps polling about once a millisecond.
        /// </summary>
        private ManualResetEvent mre = null;

        #endregion
        #region 方法
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");        
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Dropping the hook first makes the worker thread see null and stop handling events
            // before the device is told hooking has ended.
            if (hook != null){ hook.HookClear(); hook = null; }      

            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                // Pairs with the HOOK_OP_CMD sent on OPEN.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            // Clears the key highlights that the press handlers set.
            FullKeyProgViewModel.Instance.KeyDownClear();
        } 
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a string that names no KeyLayerPageCmd member, or a non-string
            // parameter (which becomes null), makes Enum.Parse throw.
            KeyLayerPageCmd e = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), parameter as string, true);
            switch (e)
            {
                case KeyLayerPageCmd.OPEN:
                    // cur_layer_key_index selects one of the four slots in the shared layer table.
                    cur_layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    RaisePropertyChanged("IsActiced");
                    DesContent = KeyList.keyStr[cur_layer_key.row, cur_layer_key.col].ToString();

                    if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();               
                    }
                    // The worker thread is created once for the instance's lifetime, so later
                    // OPENs reuse it.
                    if (thread_main == null)
                    {
                        ThreadStart();
                    }
                    // The hook exists before the event is set, so the worker's first pass already
                    // finds it.
                    hook = new Hook(HookMode.KB);
                    mre.Set();
                    IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    if (hook != null)
                    {
                        hook.HookClear(); hook = null; 
                    }

                    // Without a connected device nothing is stored or queued, and the edit is dropped.
                    if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        MainWindowViewModel.Instance.EnabledLevel--;

                        // Keeps each physical key bound to at most one active slot: if slot 0 is
                        // active on row 3, col 5 and slot 2 is saved active on the same key, slot
                        // 0 becomes inactive with row and col 0. Saving an inactive slot leaves
                        // the others untouched.
                        if (cur_layer_key.is_actived == 1)
                        {
                            for (byte i = 0; i < 4; i++)
                            {
                                if (i != FullKeyProgViewModel.Instance.cur_layer_key_index)
                                {
                                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1 &&
                                            NavigationViewModel.Instance.layer_key[i].row == cur_layer_key.row &&
                                                NavigationViewModel.Instance.layer_key[i].col == cur_layer_key.col)
                                    {
                                        NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                        NavigationViewModel.Instance.layer_key[i].row = 0;
                                        NavigationViewModel.Instance.layer_key[i].col = 0;
                                    }
                                }
                            }
                        }                      
                        NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = cur_layer_key;

                        // Notifies the shared keyboard page that the layer table changed.
                        FullKeyProgViewModel.Instance.RaisePropertyChanged("CurLayerKey");

                        // Two fixed header bytes start the packet at the current write slot of the
                        // send ring.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;
                        // Slot i fills bytes 2+4i to 4+4i with active flag, row and col; slot 3
                        // fills bytes 14, 15 and 16, and bytes 5, 9, 13 and 17 are not written
                        // here.
                        for (int i = 0; i < 4; i++)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;					
                        }
                        // Advancing the write index publishes the packet; it wraps at 512, so a
                        // packet written at 511 is followed by one at 0.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }
                    break;
                // Unlike unload, closing drops the hook without sending any command to the device.
                case KeyLayerPageCmd.CLOSE:
                    IsEnabled = false;
                    if (hook != null) { hook.HookClear(); hook = null; }
                    break;
                default: break;
            }
        }       
        /// <summary>
        /// Runs on the worker thread; only presses change the chosen key, while releases just clear
        /// the highlight.
        /// </summary>
        private void KeyboardHook_Event(int nEvtType, int descriptor)
        {
            if (IsActiced && !IsHookStop)
            {	
                // Codes 0x100 and 0x104 are handled as presses and 0x101 and 0x105 as releases;
                // any other code is ignored.
                if (nEvtType == 0x100 || nEvtType == 0x104)
                {
                    // The low byte of descriptor indexes the lookup table, whose column 0 gives
                    // the row and column 1 the col.
                    byte row = KeyList.VK_TO_INDEX[descriptor & 0xFF, 0];
                    byte col = KeyList.VK_TO_INDEX[descriptor & 0xFF, 1];

                    KeyList.EnterDetected(descriptor, ref row, ref col);	//回车判断

                    // Positions that IsPhyKey rejects are dropped, so the slot only ever receives
                    // a physical key.
                    if (KeyList.IsPhyKey(row, col))
                    {
                        cur_layer_key.row = row;
                        cur_layer_key.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        // The highlight belongs to the UI, so it is set through the dispatcher
                        // while this thread waits for it to finish.
                        Application.Current.Dispatcher.Invoke(new Action(() => { FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true; }));
                    }
                }
                else if (nEvtType == 0x101 || nEvtType == 0x105)
                {
                    byte row = KeyList.VK_TO_INDEX[descriptor & 0xFF, 0];
                    byte col = KeyList.VK_TO_INDEX[descriptor & 0xFF, 1];

                    KeyList.EnterDetected(descriptor, ref row, ref col);	//回车判断

                    if (KeyList.IsPhyKey(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => { FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false; }));
                    }
                }
            }
        }
        /// <summary>
        /// Same logic as KeyboardHook_Event for clicks on the drawn keyboard, which arrive with row
        /// and col already known; eventType 1 is a press and any other value a release.
        /// </summary>
        private void ClickKeyboard_Click(byte eventType, byte row, byte col)
        {
            if (IsActiced && !IsHookStop)
            {
                if (eventType == 1)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        cur_layer_key.row = row;
                        cur_layer_key.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        Application.Current.Dispatcher.Invoke(new Action(() => { FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true; }));
                    }
                }
                else
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => { FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false; }));
                    }
                }
            }
        }
        /// <summary>
        /// Called once from OPEN; the event is created before the thread starts, so MethodFunc
        /// never waits on a null handle.
        /// </summary>
        private void ThreadStart()
        {
            mre = new ManualResetEvent(false);
            thread_main = new Thread(MethodFunc);
            thread_main.Priority = ThreadPriority.BelowNormal;
            thread_main.Start();
        }
        /// <summary>
        /// Endless polling loop; each pass handles at most one entry from each FIFO, then sleeps 1
        /// ms.
        /// </summary>
        private void MethodFunc()
        {
            while (true)
            {
                mre.WaitOne();
                // A local copy keeps one pass on one hook even if another thread nulls or replaces
                // the field meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write indices mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)//键盘钩子
                        {
                            // For entries of type 0, wParam carries the event code and hwnd the
                            // key descriptor.
                            KeyboardHook_Event(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        { 
                            while (true) { }
                        }

                        // The read index wraps to 0 on reaching MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Clicks on the on-screen keyboard arrive through a second FIFO with the same
                    // index rules.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)//键盘钩子
                        {
                            ClickKeyboard_Click(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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
        #endregion
    }   
}

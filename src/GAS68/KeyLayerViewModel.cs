/*
 * Lets the user choose which physical key serves as the layer key in the slot chosen by
 * FullKeyProgViewModel.cur_layer_key_index, either by pressing it on the real keyboard or by
 * clicking it on the on-screen layout. OPEN loads that slot from NavigationViewModel.layer_key
 * into cur_layer_key, calls HOOK_OP_CMD on the connected device, installs a keyboard Hook and, the
 * first time only, starts a background thread that polls the hook's two FIFOs. Each polled event
 * updates cur_layer_key and DesContent and lights the matching pkb key through the UI dispatcher.
 * SAVE removes the hook and queues all four layer-key slots into the device send buffer; CLOSE and
 * page unload also remove the hook.
 */
using System;
using System.Threading;
using System.Windows;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.GAS68
{
    public class KeyLayerViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance; the setter can swap in another object.
        /// </summary>
        private static KeyLayerViewModel _instance;
        public static KeyLayerViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new KeyLayerViewModel();
                }
                return KeyLayerViewModel._instance;
            }
            set
            {
                KeyLayerViewModel._instance = value;
            }
        }

        public KeyLayerViewModel()
        {
        }



        /// <summary>
        /// When true, both message handlers drop every event; it is only read in this class.
        /// </summary>
        private bool _isHookStop;
        public bool IsHookStop
        {
            get { return _isHookStop; }
            set { _isHookStop = value; }
        }


        private string des_content;
        /// <summary>
        /// Read by Hs_thread, which copies it into a local at the start of each pass, so the UI
        /// thread setting it to null mid-pass does not change the Hook that pass is reading.
        /// </summary>
        public Hook hook;
        public string DesContent
        {
            get { return des_content; }
            set
            { des_content = value; OnPropertyChanged("DesContent"); }
        }

        /// <summary>
        /// Slot being edited; it is written back to layer_key only on SAVE. Its row is stored one
        /// less than the keyStr/pkb row, e.g. pressing the key at pkb[3,5] stores row 2, col 5, and
        /// display uses row+1.
        /// </summary>
        private layer_key_t cur_layer_key;

        /// <summary>
        /// Any nonzero is_actived byte reads as true; setting writes 1 or 0.
        /// </summary>
        public bool IsActiced
        {
            get { return Convert.ToBoolean(cur_layer_key.is_actived); }
            set
            {
                cur_layer_key.is_actived = Convert.ToByte(value);
                OnPropertyChanged("IsActiced");
            }
        }

        #region 页面加载
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        #endregion

        #region 页面卸载
        /// <summary>
        /// Removing the hook makes the polling thread skip work, though the thread itself keeps
        /// looping every 1 ms.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if(hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // conn_index of -1 means no device; the check keeps fastConnList from being indexed
            // with -1.
            if (NavigationViewModel.Instance.conn_index != -1 && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        #endregion

        #region 命令按钮
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case; a string that matches no KeyLayerPageCmd name makes Enum.Parse
            // throw.
            KeyLayerPageCmd cmd_tmp = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (cmd_tmp)
            {
                case KeyLayerPageCmd.OPEN:
                    cur_layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    OnPropertyChanged("IsActiced");
                    // row+1 converts the stored row back to the keyStr row index.
                    DesContent = KeyList.keyStr[cur_layer_key.row+1, cur_layer_key.col].ToString();
                    if (NavigationViewModel.Instance.conn_index != -1 && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    // The thread is created once per instance; later OPENs reuse it. Init_Thread
                    // must run before waitSignal.Set below, since it is what creates waitSignal.
                    if (thread == null)
                    {
                        Init_Thread();
                    }
                    hook = new Hook(HookMode.KB);
                    // A ManualResetEvent stays signalled, so from here on the thread polls every 1
                    // ms instead of blocking.
                    waitSignal.Set();
                    IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    // Clearing the hook first keeps new key events from changing cur_layer_key
                    // while it is being stored.
                    if(hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    Set_Layer_Key();
                    break;
                case KeyLayerPageCmd.CLOSE:
                    // Edits are not written back; the next OPEN reloads the slot from layer_key.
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
        #endregion


        /// <summary>
        /// Handles one hook keyboard entry. vkCode is masked to its low byte before indexing
        /// VK_TO_INDEX. If the lookup gives row 3, col 5 and IsPhyKey accepts it, a key-down stores
        /// row 2, col 5 and lights pkb[3,5]; the matching key-up only clears that highlight and
        /// leaves the selection alone.
        /// </summary>
        private void KBSwapMessage(int wParam, int vkCode)
        {
            if (IsActiced && !IsHookStop)
            {
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)//keydown
                {
                    byte row, col;
                    row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                    //enter pad
                    KeyList.EnterDetected(vkCode, ref row, ref col);

                    if (KeyList.IsPhyKey(row, col))
                    {
                        cur_layer_key.row = (byte)(row - 1);
                        cur_layer_key.col = col;
                        DesContent = KeyList.keyStr[row,col].ToString();
                        // This runs on the polling thread, so pkb is changed through the UI
                        // dispatcher; Invoke blocks until the UI thread has run it.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;                           
                        }));
                    }
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)//keyup
                {
                    byte row, col;
                    row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                    //enter pad
                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    if (KeyList.IsPhyKey(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;                          
                        }));
                    }
                }
            }
        }        

        /// <summary>
        /// Same as KBSwapMessage for clicks on the on-screen layout, except row and col arrive
        /// already in keyStr coordinates and state 1 means down while any other value means up.
        /// </summary>
        private void MouseSwptMessage(byte click_keyboard_state, byte row, byte col)
        {
            if (IsActiced && !IsHookStop)
            {
                if (click_keyboard_state == 1)//keydown
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        cur_layer_key.row = (byte)(row - 1);
                        cur_layer_key.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;                            
                        }));
                    }
                }
                else
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            
                        }));
                    }
                }
            }
        }


        /// <summary>
        /// The event starts unsignalled, so the new thread blocks until OPEN sets it.
        /// </summary>
        private void Init_Thread()
        {
            waitSignal = new ManualResetEvent(false);
            thread = new Thread(Hs_thread);
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Start();
        }

        /// <summary>
        /// Runs only with a connected device. It lowers MainWindowViewModel.EnabledLevel, stores
        /// cur_layer_key into its slot, and queues one report holding all four slots.
        /// </summary>
        private void Set_Layer_Key()
        {
            if(NavigationViewModel.Instance.conn_index != -1 && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // When the edited slot is active, every other active slot on the same row and col
                // is reset. Example: slot 0 active at (2,5) and slot 1 saved at (2,5) sets slot 0
                // to inactive at (0,0), so no two slots share a key.
                if(cur_layer_key.is_actived == 1)
                {
                    for(int i=0;i<4;i++)
                    {
                        if((i != FullKeyProgViewModel.Instance.cur_layer_key_index )&& (NavigationViewModel.Instance.layer_key[i].is_actived == 1) && (NavigationViewModel.Instance.layer_key[i].row == cur_layer_key.row) && (NavigationViewModel.Instance.layer_key[i].col == cur_layer_key.col))
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }                  
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = cur_layer_key;
                FullKeyProgViewModel.Instance.OnPropertyChanged("LayerKeyVisibilityChange");
                // Bytes 0 and 1 get fixed values 8 and 12. Slot i then goes to offsets 2+4i, 3+4i
                // and 4+4i (active, row, col); the stride is four, so offsets 5, 9 and 13 are not
                // written and slot 3 ends at offset 16.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;
                for (int i=0;i<4;i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2+i*4] = (NavigationViewModel.Instance.layer_key[i].is_actived);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3+i*4] = (NavigationViewModel.Instance.layer_key[i].row);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4+i*4] = (NavigationViewModel.Instance.layer_key[i].col);
                }
                // sendBuf is a ring of 512 rows; the write index wraps from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        ManualResetEvent waitSignal;
        Thread thread;



        /// <summary>
        /// Each pass waits on waitSignal, takes at most one entry from hookFIFO and one from
        /// clickKeyboardFIFO, and then sleeps 1 ms. A FIFO is empty when readAddr equals writeAddr,
        /// and both indexes wrap at hook.MAX_PROG_STEP.
        /// </summary>
        void Hs_thread()
        {
            while (true)
            {
                waitSignal.WaitOne();
                Hook hook = this.hook;
                if(hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)//KB
                        {
                            // The entry's hwnd field is passed in as the vkCode argument.
                            KBSwapMessage(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else//MS
                        {
                            while(true)
                            {

                            }
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)//KB
                        {
                            // Click entries already carry layout row and col, so no virtual-key
                            // lookup is needed.
                            MouseSwptMessage(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else//MS
                        {
                            while (true)
                            {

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

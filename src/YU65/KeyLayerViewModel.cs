/*
 * Edits one layer-key slot of NavigationViewModel.layer_key, chosen by
 * FullKeyProgViewModel.cur_layer_key_index, by letting the user press or click the key it should
 * bind to. OPEN loads the slot into layerKey and sends HOOK_OP_CMD to the connected device. It
 * then starts the polling thread once and installs a keyboard Hook. That thread drains the Hook's
 * two FIFOs into Key_Detected and Key_Click_Detected, which rebind layerKey and highlight keys on
 * the UI thread. SAVE drops the hook and calls SendAllMod to write the slot back and queue all
 * four slots to the device; CLOSE and unload only drop the hook.
 */
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.YU65
{
    public class KeyLayerViewModel : Helpers.ViewModelBase
    {
        private static KeyLayerViewModel instance;
        public KeyLayerViewModel()
        {
            
        }

        private string desContent;
        /// <summary>
        /// When true, Key_Detected and Key_Click_Detected ignore all input even while the slot is
        /// active.
        /// </summary>
        private bool isHookStop;

        /// <summary>
        /// hookThread is created once by CreateHookState and never replaced; hookEvent starts
        /// unsignaled and is only ever Set, never Reset, so after the first OPEN the polling loop
        /// no longer blocks on it.
        /// </summary>
        private Thread hookThread;
        private ManualResetEvent hookEvent;
        /// <summary>
        /// Hook whose FIFOs the polling thread drains; it is null after SAVE, CLOSE or unload, and
        /// the loop then just sleeps.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working value for the edited slot; its row is one less than the row used to index
        /// KeyList.keyStr and pkb, and SendAllMod is what stores it back into
        /// NavigationViewModel.layer_key.
        /// </summary>
        private layer_key_t layerKey;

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

        public bool IsHookStop
        {
            get { return isHookStop; }
            set { isHookStop = value; }
        }

        public string DesContent
        {
            get { return desContent; }
            set
            {
                desContent = value;
                OnPropertyChanged("DesContent");
            }
        }
        /// <summary>
        /// Byte flag conversion: any nonzero is_actived reads as true, and writing stores 1 or 0.
        /// </summary>
        public bool IsActiced
        {
            get
            {
                byte temp = layerKey.is_actived;
                return System.Convert.ToBoolean(temp);
            }
            set
            {
                layerKey.is_actived = System.Convert.ToByte(value);
                OnPropertyChanged("IsActiced");
            }
        }
        /// <summary>
        /// Same conversion over is_up_trig, which SendAllMod sends as the fourth byte of each slot.
        /// </summary>
        public bool IsKeyUpTrig
        {
            get
            {
                byte temp = layerKey.is_up_trig;
                return System.Convert.ToBoolean(temp);
            }
            set
            {
                layerKey.is_up_trig = System.Convert.ToByte(value);
                OnPropertyChanged("IsKeyUpTrig");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Drops the hook before sending HOOK_ED_CMD, then clears every highlighted key; no
        /// write-back happens here.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // A conn_index of -1 means no connected device, so no command is sent.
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
            // Parses the command string case-insensitively; a string that is not a KeyLayerPageCmd
            // name makes Enum.Parse throw.
            KeyLayerPageCmd cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case KeyLayerPageCmd.OPEN:
                    // The stored row is one less than the keyStr row, so the lookup adds 1: a
                    // stored row of 2 shows keyStr[3, col].
                    layerKey = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    // Both checkboxes read through layerKey, so they are notified after it is
                    // replaced.
                    OnPropertyChanged("IsActiced");
                    OnPropertyChanged("IsKeyUpTrig");
                    DesContent = KeyList.keyStr[layerKey.row + 1, (int)layerKey.col].ToString();
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                    }
                    // Only the first OPEN creates the polling thread; later ones reuse it and just
                    // install a new Hook.
                    if (hookThread == null)
                    {
                        CreateHookState();
                    }
                    hook = new Hook(HookMode.KB);
                    hookEvent.Set();
                    IsEnabled = true;
                    break;
                // The hook is removed before SendAllMod so no key event changes layerKey while it
                // is being written back.
                case KeyLayerPageCmd.SAVE:
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SendAllMod();
                    break;
                case KeyLayerPageCmd.CLOSE:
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

        /// <summary>
        /// Runs on the polling thread for each type-0 hookFIFO entry. A press rebinds the slot to
        /// the pressed key and highlights it; a release only clears the highlight, so the last key
        /// pressed is the one kept.
        /// </summary>
        private void Key_Detected(int msg, int vkCode)
        {
            if ((IsActiced) && (!IsHookStop))
            {
                if ((msg == Hook.WM_KEYDOWN) || (msg == Hook.WM_SYSKEYDOWN))
                {
                    // The low byte of the key code indexes VK_TO_INDEX, keeping the index within
                    // 0..255; column 0 gives the row and column 1 the column, and EnterDetected
                    // may then replace both.
                    byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    // Codes that don't map to a physical key position are ignored.
                    if (KeyList.IsPhyKey(row, col))
                    {
                        // Subtracting 1 gives the stored form: a key at keyStr row 3 is stored as
                        // 2, which OPEN turns back into 3.
                        layerKey.row = (byte)(row - 1);
                        layerKey.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        // pkb backs the on-screen keyboard, so the change runs on the UI thread;
                        // Invoke blocks the polling thread until it finishes.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                else if ((msg == Hook.WM_KEYUP) || (msg == Hook.WM_SYSKEYUP))
                {
                    byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    if (KeyList.IsPhyKey(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Same handling as Key_Detected for clicks taken from clickKeyboardFIFO, where row and col
        /// already index keyStr and pkb directly; state 1 is a press and any other value a release.
        /// </summary>
        private void Key_Click_Detected(byte state, byte row, byte col)
        {
            if ((IsActiced) && (!IsHookStop))
            {
                if (state == 1)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        layerKey.row = (byte)(row - 1);
                        layerKey.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                else
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }
                }

            }
        }

        /// <summary>
        /// The event starts unsignaled, so the new thread waits in WaitOne until OPEN sets it; it
        /// runs at below-normal priority.
        /// </summary>
        private void CreateHookState()
        {
            hookEvent = new ManualResetEvent(false);
            hookThread = new Thread(Hook_Mng);
            hookThread.Priority = ThreadPriority.BelowNormal;
            hookThread.Start();
        }

        /// <summary>
        /// Only acts when a device is connected, and it lowers MainWindowViewModel.EnabledLevel
        /// before queuing the report.
        /// </summary>
        private void SendAllMod()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // When this slot is active, any other active slot bound to the same row and col is
                // deactivated and zeroed, so after saving no other active slot shares this key.
                if (layerKey.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index)
                        {
                            if ((NavigationViewModel.Instance.layer_key[i].is_actived == 1) && (NavigationViewModel.Instance.layer_key[i].row == layerKey.row) &&
                                (NavigationViewModel.Instance.layer_key[i].col == layerKey.col))
                            {
                                NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                NavigationViewModel.Instance.layer_key[i].row = 0;
                                NavigationViewModel.Instance.layer_key[i].col = 0;
                            }
                        }

                    }
                }

                // The edited slot is stored after the clearing loop and LayerKeyIndex is raised so
                // FullKeyProgViewModel's bindings refresh.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = layerKey;
                FullKeyProgViewModel.Instance.OnPropertyChanged("LayerKeyIndex");

                // The report row at writeAddr starts with 0x08 and 0x0C; all four slots follow,
                // not only the edited one. hidDev is used without the null check the page commands
                // make.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0C;

                // Slot i fills bytes 2+i*4 through 5+i*4 as is_actived, row, col and is_up_trig,
                // so slot 3 uses bytes 14 to 17.
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }

                // Advances the send ring's write position, wrapping after 512 rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Loops forever, taking at most one entry from each FIFO per pass and sleeping 1 ms
        /// between passes; entries whose type isn't 0x00 are consumed without action.
        /// </summary>
        private void Hook_Mng()
        {
            while (true)
            {
                hookEvent.WaitOne();
                // The field is read once so that the UI thread setting hook to null mid-pass
                // doesn't affect this pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0x00)
                        {
                            // The entry's wParam is passed as the message and its hwnd field as
                            // the key code.
                            Key_Detected(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        // readAddr wraps at MAX_PROG_STEP; the FIFO is empty when readAddr equals
                        // writeAddr.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0x00)
                        {
                            Key_Click_Detected(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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

/*
 * Lets the user choose which physical key acts as the current layer key, either by pressing a key
 * on the real keyboard or by clicking one on the on-screen keyboard, and then writes all four
 * layer-key entries into the connected device's send buffer. OPEN loads the selected entry from
 * NavigationViewModel.Instance.layer_key into curKeyLayer, asks the device to start hooking, and
 * starts one background thread the first time. That thread drains two ring buffers held by the
 * current Hook and routes each record to F_SendKeyDownMsg or F_clickKeyboardMsg. Those handlers
 * change curKeyLayer, which reaches layer_key and the device only when SAVE runs
 * KeyLayerSaveOption.
 */
using System;
using System.Windows;
using System.Threading;

namespace RenraDex.Keyboard.SK61
{
    public class KeyLayerViewModel : Helpers.ViewModelBase
    {
        //*********************************single instance begin*********************************//
        static KeyLayerViewModel _instance = null;
        /// <summary>
        /// Lazily creates one shared view model on the first get; the setter can replace it, and
        /// later gets return the replacement.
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
            set
            {
                _instance = value;
            }
        }

        //*********************************single instance end*********************************//

        public Hook hook;
        /// <summary>
        /// Layer-key entry being edited. Its row is stored one less than the row index used by
        /// KeyList.keyStr and pkb, so every read adds 1 and every write subtracts 1.
        /// </summary>
        layer_key_t curKeyLayer;
        /// <summary>
        /// Created once, by the first OPEN, and then reused by every later OPEN; the shown code
        /// never stops it.
        /// </summary>
        Thread hookThread;
        /// <summary>
        /// Created together with hookThread and set on OPEN. Nothing here resets it, so after the
        /// first OPEN the reader loop keeps running, paced only by its 1 ms sleep.
        /// </summary>
        ManualResetEvent hookevent;

        public KeyLayerViewModel()
        {
        }

        /// <summary>
        /// When true, both input handlers ignore every event, so keys can be watched without
        /// changing the selection.
        /// </summary>
        public bool IsHookStop { get; set; } = false;

        private string _desContent;
        public string DesContent
        {
            get { return _desContent; }
            set
            {
                _desContent = value;
                OnPropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Convert.ToBoolean treats any nonzero is_actived as true; the setter writes back exactly
        /// 1 or 0.
        /// </summary>
        public bool IsActiced
        {
            get
            {
                return Convert.ToBoolean(curKeyLayer.is_actived);
            }

            set
            {
                curKeyLayer.is_actived = Convert.ToByte(value);
                OnPropertyChanged("IsActiced");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Drops the hook so the reader thread finds null and idles, tells a connected device to
        /// stop hooking, and clears any on-screen key highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case, so "open" and "OPEN" both match; an unknown name throws
            // ArgumentException.
            KeyLayerPageCmd _para = (KeyLayerPageCmd)(Enum.Parse(typeof(KeyLayerPageCmd), ((string)parameter), true));
            switch (_para)
            {
                case KeyLayerPageCmd.OPEN:
                    {
                        // cur_layer_key_index chooses one of the layer-key entries;
                        // KeyLayerSaveOption assumes there are four.
                        curKeyLayer = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];

                        OnPropertyChanged("IsActiced");
                        // Adds 1 to the stored row to get the keyStr row. Example: an entry saved
                        // with row 2 and col 5 shows keyStr[3, 5].
                        DesContent = KeyList.keyStr[curKeyLayer.row + 1, curKeyLayer.col].ToString();

                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // This has to run before hookevent.Set below, because the thread start is
                        // also where hookevent is created; on the first OPEN the event does not
                        // exist before this call.
                        if (hookThread == null)
                        {
                            Read8BitClicked_Thread();
                        }

                        // A new Hook is made on every OPEN, and the reader thread picks it up
                        // through the hook field on its next pass.
                        hook = new Hook(HookMode.KB);
                        hookevent.Set();

                        IsEnabled = true;
                    }
                    break;
                case KeyLayerPageCmd.SAVE:
                    {
                        // Dropping the hook first stops queued key events from moving curKeyLayer
                        // while it is being saved.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                        KeyLayerSaveOption();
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
                default:
                    break;
            }
        }

        //hook实现
        void F_SendKeyDownMsg(int message, int vkcode)
        {
            // Runs on the reader thread. Input is taken only while the layer key is active and the
            // hook is not paused.
            if (IsActiced && !IsHookStop)
            {
                if (message == Hook.WM_KEYDOWN || message == Hook.WM_SYSKEYDOWN)
                {
                    // Only the low byte of the virtual-key code indexes VK_TO_INDEX; column 0
                    // gives the row and column 1 gives the column.
                    byte key_row = KeyList.VK_TO_INDEX[vkcode & 0xff, 0];
                    byte key_col = KeyList.VK_TO_INDEX[vkcode & 0xff, 1];
                    // The row and column are passed by ref, so EnterDetected can replace the
                    // lookup result before it is tested.
                    KeyList.EnterDetected(vkcode, ref key_row, ref key_col);
                    if (KeyList.IsPhyKey(key_row, key_col))
                    {
                        // A key-down moves the layer key to this key, converting the table row to
                        // the stored row (row minus 1).
                        curKeyLayer.row = (byte)(key_row - 1);
                        curKeyLayer.col = key_col;

                        DesContent = KeyList.keyStr[key_row, key_col].ToString();

                        // pkb is changed through the UI dispatcher. Invoke blocks the reader
                        // thread until the UI thread has applied the change.
                        Application.Current.Dispatcher.Invoke(
                        (Action)delegate ()
                        {
                            FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsKeyDown = true;
                        });
                    }
                }
                else if (message == Hook.WM_KEYUP || message == Hook.WM_SYSKEYUP)
                {
                    byte key_row = KeyList.VK_TO_INDEX[vkcode & 0xff, 0];
                    byte key_col = KeyList.VK_TO_INDEX[vkcode & 0xff, 1];
                    KeyList.EnterDetected(vkcode, ref key_row, ref key_col);
                    if (KeyList.IsPhyKey(key_row, key_col))
                    {
                        Application.Current.Dispatcher.Invoke(
                        (Action)delegate ()
                        {
                            FullKeyProgViewModel.Instance.pkb[key_row, key_col].IsKeyDown = false;
                        });
                    }
                }
            }
        }
        /// <summary>
        /// btnState 1 is a press and selects the key; any other value is handled as a release and
        /// only removes the highlight.
        /// </summary>
        void F_clickKeyboardMsg(byte btnState, byte row, byte col)
        {
            if (IsActiced && !IsHookStop)
            {
                if (btnState == 1)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        curKeyLayer.row = (byte)(row - 1);
                        curKeyLayer.col = col;

                        DesContent = KeyList.keyStr[row, col].ToString();

                        Application.Current.Dispatcher.Invoke(
                        (Action)delegate ()
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                else
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(
                        (Action)delegate ()
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        void Read8BitClicked_Thread()
        {
            hookevent = new ManualResetEvent(false);
            hookThread = new Thread(Read8BitClicked);
            // Below-normal priority keeps the polling loop behind UI work.
            hookThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            hookThread.Start();//开始线程
        }

        /// <summary>
        /// Does nothing unless a device index is selected and that entry has a HID device.
        /// </summary>
        void KeyLayerSaveOption()
        {
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;

                //随后发送键盘分层信息
                if (curKeyLayer.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index
                            && NavigationViewModel.Instance.layer_key[i].is_actived == 1
                            && NavigationViewModel.Instance.layer_key[i].row == curKeyLayer.row
                            && NavigationViewModel.Instance.layer_key[i].col == curKeyLayer.col)
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }
                // The edited entry replaces the stored one before the packing loop below, so the
                // loop sends the new values.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = curKeyLayer;
                FullKeyProgViewModel.Instance.OnPropertyChanged("layer_key");
                // Bytes 0 and 1 of the current send slot are set to the command bytes 0x08 and
                // 0x0c.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                    [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0c;
                // Each entry takes three bytes with a stride of four. Example: entry 2 goes to
                // bytes 10, 11 and 12, and entry 3 goes to bytes 14, 15 and 16.
                for(int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                        [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] =
                        (NavigationViewModel.Instance.layer_key[i].is_actived);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                        [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] =
                        (NavigationViewModel.Instance.layer_key[i].row);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data
                        [NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] =
                        (NavigationViewModel.Instance.layer_key[i].col);
                }
                // Moves to the next slot and wraps after 512, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Loops for the life of the process. It first blocks until OPEN sets the event, then on
        /// each pass handles at most one record from each FIFO and sleeps 1 ms.
        /// </summary>
        void Read8BitClicked()
        {
            while (true)
            {
                hookevent.WaitOne();

                // Reads the field into a local once, so the UI thread can set hook to null in the
                // middle of a pass without this pass seeing it.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write positions mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0x00)
                        {
                            // Type 0x00 records hold the window message in wParam and the
                            // virtual-key code in hwnd.
                            F_SendKeyDownMsg(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) { }
                        }

                        hook.hookFIFO.readAddr++;
                        // The read position wraps at MAX_PROG_STEP, the same size the FIFO uses
                        // for its data.
                        hook.hookFIFO.readAddr %= (hook.MAX_PROG_STEP);
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0x00)
                        {
                            // Click records carry the button state and the table row and column
                            // directly, so no virtual-key lookup is needed.
                            F_clickKeyboardMsg(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) { }
                        }

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= (hook.MAX_PROG_STEP);
                    }
                }

                Thread.Sleep(1);
            }
        }
    }
}

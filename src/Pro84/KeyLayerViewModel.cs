/*
 * Lets the user choose which physical key fills one of the four layer-key slots, from keyboard
 * hook events or from the hook's click queue, and sends the four-slot table to the connected
 * device. OPEN copies the selected slot out of NavigationViewModel.layer_key, calls HOOK_OP_CMD on
 * the device, creates a keyboard Hook and wakes a single background thread that drains the hook's
 * keyboard and click FIFOs. Each captured press updates the working slot's row and col, the
 * description text and the key highlight, which is set on the UI thread. SAVE drops the hook,
 * clears other slots that hold the same key and queues one packet in the device send ring.
 * Unloading drops the hook and calls HOOK_ED_CMD.
 */
using RenraDex.Helpers;
using System;
using System.Threading;

namespace RenraDex.Keyboard.Pro84
{
    public class KeyLayerViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazily created on the first read of Instance; the setter can replace it, and later reads
        /// return whatever was set.
        /// </summary>
        private static KeyLayerViewModel instance = null;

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
        /// Created on OPEN and set to null on SAVE, CLOSE and unload; the worker thread polls
        /// whichever Hook is stored here, so null means no captured events are consumed.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Slot being edited, loaded from NavigationViewModel.layer_key at OPEN; captured presses
        /// change its row and col, and PageSave stores it back at cur_layer_key_index.
        /// </summary>
        private layer_key_t layer_key;
        /// <summary>
        /// Created only while null, so it starts on the first OPEN and later OPENs reuse it.
        /// </summary>
        private Thread HookListeningThread;
        /// <summary>
        /// Created together with the thread and set on each OPEN; nothing here resets it, so after
        /// the first OPEN the worker no longer blocks and just polls with a 1 ms sleep.
        /// </summary>
        private ManualResetEvent hookEvent;

        public KeyLayerViewModel()
        {
        }

        #region Command


        #endregion

        #region Binding Variables
        bool isHookStop = false;
        /// <summary>
        /// Plain flag with no change notification; while it is true, both analysis methods ignore
        /// every event.
        /// </summary>
        public bool IsHookStop
        {
            get { return isHookStop; }
            set { isHookStop = value; }
        }
        string des_content;
        public string DesContent
        {
            get { return des_content; }
            set { des_content = value; OnPropertyChanged("DesContent"); }
        }
        /// <summary>
        /// Reading treats any nonzero is_actived byte as true; writing stores 1 or 0, so values set
        /// here match the == 1 checks in PageSave.
        /// </summary>
        public bool IsActiced
        {
            get { return Convert.ToBoolean(layer_key.is_actived); }
            set { layer_key.is_actived = Convert.ToByte(value); OnPropertyChanged("IsActiced"); }
        }

        #endregion

        #region UI Event
        /// <summary>
        /// Loading the page runs the same path as an OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Undoes OPEN: releases the hook and calls HOOK_ED_CMD to pair with the HOOK_OP_CMD sent
        /// at OPEN, which SAVE and CLOSE do not do. The device call is skipped when no connection
        /// is selected or it has no HID handle.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            // Exit Key Layer Page need to clear key_down
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        /// <summary>
        /// The parameter must be a string naming a KeyLayerPageCmd value, matched
        /// case-insensitively; a non-string throws InvalidCastException and an unknown name throws
        /// ArgumentException from Enum.Parse.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            KeyLayerPageCmd state = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (state)
            {
                case KeyLayerPageCmd.OPEN:
                    {
                        layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                        // layer_key is assigned directly, bypassing the IsActiced setter, so the
                        // change is raised by hand for the binding to refresh.
                        OnPropertyChanged("IsActiced");
                        DesContent = KeyList.keyStr[(int)layer_key.row, (int)layer_key.col].ToString();
                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The thread must be started before hookEvent.Set because
                        // HookListeningThreadStart is what creates hookEvent; on the first OPEN
                        // the event is still null at this point.
                        if (HookListeningThread == null)
                            HookListeningThreadStart();
                        // The worker sees this hook on its next pass; until it exists the worker
                        // finds null and only sleeps.
                        hook = new Hook(HookMode.KB);
                        hookEvent.Set();
                        IsEnabled = true;
                    }
                    break;
                case KeyLayerPageCmd.SAVE:
                    {
                        // The hook is dropped before PageSave so that, once the worker's current
                        // pass ends, no further captured presses change layer_key. IsEnabled is
                        // left unchanged by SAVE.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                        PageSave();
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
        /// Runs on the worker thread for one keyboard record. Down messages select the pressed key
        /// and highlight it; up messages only remove the highlight, so the chosen row and col stay
        /// at the last key pressed. Other message codes are ignored.
        /// </summary>
        private void KeyCommandAnalysis(int w_param, int l_param)
        {
            switch (w_param)
            {
                case Hook.WM_KEYDOWN:
                case Hook.WM_SYSKEYDOWN:
                    if (IsActiced && !IsHookStop)
                    {
                        byte row, col;
                        // Key Down
                        row = KeyList.VK_TO_INDEX[l_param & 0xFF, 0];
                        col = KeyList.VK_TO_INDEX[l_param & 0xFF, 1];

                        KeyList.EnterDetected(l_param, ref row, ref col);

                        // Codes that map to no physical key are dropped here, leaving layer_key
                        // and the text unchanged.
                        if (KeyList.IsPhyKey(row, col))
                        {
                            // Row and col are stored first, then the text, then the highlight; pkb
                            // is updated through Dispatcher.Invoke, which blocks the worker until
                            // the UI thread has run the delegate.
                            layer_key.row = row;
                            layer_key.col = col;

                            // Set String to UI
                            DesContent = KeyList.keyStr[row, col].ToString();

                            // Connect to UI Highlight
                            System.Windows.Application.Current.Dispatcher.Invoke((System.Action)delegate ()
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            });
                        }
                    }
                    break;
                case Hook.WM_KEYUP:
                case Hook.WM_SYSKEYUP:
                    if (IsActiced && !IsHookStop)
                    {
                        byte row, col;
                        // Key UP
                        row = KeyList.VK_TO_INDEX[l_param & 0xFF, 0];
                        col = KeyList.VK_TO_INDEX[l_param & 0xFF, 1];

                        KeyList.EnterDetected(l_param, ref row, ref col);

                        // Release uses the same lookup as key down so it clears the same
                        // highlight; layer_key keeps what key down chose.
                        if (KeyList.IsPhyKey(row, col))
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke((System.Action)delegate ()
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            });
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Handles one click-queue record: state 0x01 selects row and col and highlights the key,
        /// any other state only clears the highlight. Row and col arrive as matrix positions, so no
        /// virtual-key lookup is done, unlike KeyCommandAnalysis.
        /// </summary>
        private void MouseCommandAnalysis(byte state, byte row, byte col)
        {
            if (IsActiced && !IsHookStop)
            {
                if (state == 0x01)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        layer_key.row = row;
                        layer_key.col = col;

                        // Set String to UI
                        DesContent = KeyList.keyStr[row, col].ToString();

                        // Connect to UI Highlight
                        System.Windows.Application.Current.Dispatcher.Invoke((System.Action)delegate ()
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }

                }
                else
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        // Connect to UI Highlight
                        System.Windows.Application.Current.Dispatcher.Invoke((System.Action)delegate ()
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The event starts unsignalled, so the worker blocks in WaitOne until OPEN sets it.
        /// BelowNormal priority schedules the polling loop below normal-priority threads.
        /// </summary>
        private void HookListeningThreadStart()
        {
            hookEvent = new ManualResetEvent(false);
            HookListeningThread = new Thread(HookWorkProc);
            HookListeningThread.Priority = ThreadPriority.BelowNormal;
            HookListeningThread.Start();
        }

        /// <summary>
        /// Makes sure no two active slots keep the same key, stores the edited slot back and queues
        /// one packet holding all four slots in the device send ring.
        /// </summary>
        private void PageSave()
        {
            // With no device connected (conn_index -1 or no HID handle), nothing is saved locally either, because
            // the write-back to the shared table is also inside this block.
            if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                // EnabledLevel is decremented once per save that reaches this block.
                MainWindowViewModel.Instance.EnabledLevel--;
                // Example: saving slot 1 active at row 3, col 5 while slot 2 is also active at row
                // 3, col 5 clears slot 2 to 0/0/0; a slot 2 at row 3, col 6 is untouched. If the
                // edited slot is inactive, every iteration continues and nothing is cleared.
                for (byte i = 0; i < 4; i++)
                {
                    if (i == FullKeyProgViewModel.Instance.cur_layer_key_index)
                    {
                        continue;
                    }
                    // 單按無衝突
                    if (layer_key.is_actived != 1)
                    {
                        continue;
                    }
                    // 与其他冲突
                    if (NavigationViewModel.Instance.layer_key[i].is_actived == 1 &&
                        NavigationViewModel.Instance.layer_key[i].row == layer_key.row &&
                        NavigationViewModel.Instance.layer_key[i].col == layer_key.col)
                    {
                        NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                        NavigationViewModel.Instance.layer_key[i].row = 0;
                        NavigationViewModel.Instance.layer_key[i].col = 0;
                    }
                }

                // The edited slot is written back only after the conflict pass, which compares it
                // against the other three slots and skips its own index.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = layer_key;
                FullKeyProgViewModel.Instance.OnPropertyChanged("SelectedMatrix");
                // Layout of the current send-ring row: bytes 0 and 1 hold 0x08 and 0x0c, then slot
                // i's active flag, row and col go to bytes 2+4i, 3+4i and 4+4i, that is 2–4, 6–8,
                // 10–12 and 14–16; bytes 5, 9 and 13 are not written here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0c;
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                }
                // Moves to the next of 512 rows in the send ring, wrapping 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Once hookEvent is signalled, each pass takes at most one keyboard record and one click
        /// record and then sleeps 1 ms, so a burst of n records needs about n passes to drain. A
        /// FIFO is empty when its readAddr equals its writeAddr.
        /// </summary>
        private void HookWorkProc()
        {
            while (true)
            {
                hookEvent.WaitOne();
                Hook hook = this.hook;
                // hook is nulled from the UI thread on SAVE, CLOSE and unload, so each pass reads
                // it once and works on that copy.
                if (hook != null)
                {
                    // 處理鍵盤
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only records of type 0x00 are dispatched; the record's hwnd field is
                        // what KeyCommandAnalysis receives as l_param.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0x00)
                        {
                            KeyCommandAnalysis(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {
                                // 未知錯誤!
                            }
                        }
                        // readAddr advances only after the record is handled and wraps at
                        // MAX_PROG_STEP, so MAX_PROG_STEP - 1 becomes 0.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // 處理滑鼠
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Click records carry state, row and col instead of a message code, and
                        // follow the same advance and wrap rule.
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0x00)
                        {
                            MouseCommandAnalysis(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true)
                            {
                                // 未知錯誤!
                            }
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

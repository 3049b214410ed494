/*
 * Lets the user pick which physical key acts as one of four layer-key slots, then queues all four
 * slots for the connected keyboard. OPEN loads the chosen slot into layerKey and asks the device
 * to enter hook mode. On the first OPEN it also starts a worker thread that drains the Hook's two
 * FIFOs: one holds system key messages and the other holds row and column events from the
 * keyboard. While the slot is active and capture is not paused, each press records that key's row
 * and column and lights it on screen. SAVE writes the slot back into the shared array and fills
 * one row of the device send buffer.
 */
using RenraDex.Helpers;
using Microsoft.Win32;
using System;
using System.Management;
using System.Threading;
using System.Web;
using System.Windows;

namespace RenraDex.Keyboard.M75F
{
    public class KeyLayerViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on first read; the setter replaces the shared instance for every later reader.
        /// </summary>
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

        private static KeyLayerViewModel instance;

        public KeyLayerViewModel()
        {

        }

        /// <summary>
        /// While true, both input handlers ignore every key and HID event, so capture pauses
        /// without removing the hook. Changing it raises no notification.
        /// </summary>
        private bool isHookStop;
        public bool IsHookStop
        {
            get
            {
                return isHookStop;
            }

            set
            {
                isHookStop = value;
            }
        }


        /// <summary>
        /// Text shown for the chosen key, taken from KeyList.keyStr at its row and column. It is
        /// set on OPEN and on each accepted press.
        /// </summary>
        private string desContent;
        public string DesContent
        {
            get
            {
                return desContent;
            }

            set
            {
                desContent = value;
                OnPropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Reads the slot's is_actived byte, where any non-zero byte reads as true; setting it
        /// writes 1 or 0. Both input handlers capture keys only while this is true.
        /// </summary>
        public bool IsActiced
        {
            get
            {
                return Convert.ToBoolean(layerKey.is_actived);
            }

            set
            {
                layerKey.is_actived = Convert.ToByte(value);
                OnPropertyChanged("IsActiced");
            }
        }


        /// <summary>
        /// Backed by is_up_trig in the same way as IsActiced. Here it is only stored and sent in
        /// the packet; capture does not depend on it.
        /// </summary>
        public bool IsKeyUpTrig
        {
            get
            {
                return Convert.ToBoolean(layerKey.is_up_trig);
            }

            set
            {
                layerKey.is_up_trig = Convert.ToByte(value);
                OnPropertyChanged("IsKeyUpTrig");
            }
        }




        /// <summary>
        /// Current capture source, or null when capture is off. The worker thread reads it on every
        /// pass, so setting it to null is how SAVE, CLOSE and unload stop input handling.
        /// </summary>
        public Hook hook = null;

        /// <summary>
        /// Slot being edited. OPEN loads it from layer_key at cur_layer_key_index, and only
        /// AddStepDisplayToDriver writes it back.
        /// </summary>
        private layer_key_t layerKey;

        /// <summary>
        /// Assigned only in CreatekeyboardHook, which runs only while this is null. The event below
        /// is set on OPEN and never reset in this class, so after the first OPEN the thread keeps
        /// polling.
        /// </summary>
        private Thread hookProcessThread = null;
        private ManualResetEvent mre_hookProcess = null;

        public override void LoadedCmd_Execute(object parameter)
        {

            // Page load reuses the command path; "Open" matches OPEN because the parse ignores
            // case.
            PageCmd.Execute("Open");
        }

        /// <summary>
        /// Leaving the page drops the hook, tells a selected device with a hidDev to end hook mode,
        /// and clears every on-screen key-down mark.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // A conn_index of -1 means no entry is selected; the inner check skips an entry whose
            // hidDev is null.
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

            // Enum.Parse throws ArgumentException for a name that matches no KeyLayerPageCmd
            // member.
            KeyLayerPageCmd cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case KeyLayerPageCmd.OPEN:
                    // Both checkbox notifications are raised after loading because those
                    // properties read straight through layerKey.
                    layerKey = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    OnPropertyChanged("IsActiced");
                    OnPropertyChanged("IsKeyUpTrig");

                    DesContent = KeyList.keyStr[layerKey.row, layerKey.col].ToString();

                    // The device is asked to enter hook mode only when an entry is selected and
                    // has a hidDev.
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                    }

                    // The worker is built only on the first OPEN; later opens reuse it and just
                    // install a new Hook.
                    if (null == hookProcessThread)
                    {
                        CreatekeyboardHook();
                    }
                    hook = new Hook(HookMode.KB);
                    // Releases the worker from WaitOne; a manual-reset event stays signalled after
                    // this.
                    mre_hookProcess.Set();
                    IsEnabled = true;
                    break;

                case KeyLayerPageCmd.SAVE:
                    // The hook is dropped first, so later worker passes stop changing layerKey
                    // before the slots are sent.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    AddStepDisplayToDriver();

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
        /// Handles one entry from the system hook FIFO. The low byte of wParam selects a row and
        /// column in VK_TO_INDEX; for example 0x1A5 &amp; 255 gives 0xA5. EnterDetected may then
        /// rewrite the row and column through ref, and only positions that IsPhyKey accepts are
        /// used.
        /// </summary>
        private void GetKeyMessage(int msg, int wParam)
        {
            if (IsActiced && IsHookStop == false)
            {
                if ((msg == Hook.WM_KEYDOWN) || (msg == Hook.WM_SYSKEYDOWN))
                {
                    byte phy_row = KeyList.VK_TO_INDEX[wParam & 255, 0];
                    byte phy_col = KeyList.VK_TO_INDEX[wParam & 255, 1];
                    KeyList.EnterDetected(wParam, ref phy_row, ref phy_col);
                    if (KeyList.IsPhyKey(phy_row, phy_col))
                    {
                        // Each press replaces the slot's key, so the last physical key pressed
                        // before SAVE is the one saved.
                        layerKey.row = phy_row;
                        layerKey.col = phy_col;
                        DesContent = KeyList.keyStr[phy_row, phy_col].ToString();
                        // Dispatcher.Invoke runs the change on the UI thread and blocks this
                        // worker until it finishes.
                        Application.Current.Dispatcher.Invoke(delegate { FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = true; });

                    }
                }
                else if ((msg == Hook.WM_KEYUP) || (msg == Hook.WM_SYSKEYUP))
                {
                    // A release only clears the highlight and never changes the chosen key.
                    byte phy_row = KeyList.VK_TO_INDEX[wParam & 255, 0];
                    byte phy_col = KeyList.VK_TO_INDEX[wParam & 255, 1];
                    KeyList.EnterDetected(wParam, ref phy_row, ref phy_col);
                    if (KeyList.IsPhyKey(phy_row, phy_col))
                    {
                        Application.Current.Dispatcher.Invoke(delegate { FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = false; });
                    }
                }
            }
        }


        /// <summary>
        /// Same flow for events from the keyboard itself, which already carry row and column. State
        /// 1 counts as a press and any other value as a release.
        /// </summary>
        private void GetHidEvent(byte state, byte row, byte col)
        {

            if (IsActiced && IsHookStop == false)
            {
                if (state == 1)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        layerKey.row = row;
                        layerKey.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        Application.Current.Dispatcher.Invoke(delegate { FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true; });
                    }
                }
                else
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(delegate { FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false; });
                    }
                }
            }
        }


        /// <summary>
        /// Starts the worker at below-normal priority, blocked on an unsignalled event; OPEN
        /// signals it right after installing the hook.
        /// </summary>
        private void CreatekeyboardHook()
        {
            mre_hookProcess = new ManualResetEvent(false);
            hookProcessThread = new Thread(HookProcessThread);
            hookProcessThread.Priority = ThreadPriority.BelowNormal;
            hookProcessThread.Start();
        }
        /// <summary>
        /// Sends all four slots, not only the edited one. If no entry is selected or its hidDev is
        /// null, the edit is neither stored back nor sent.
        /// </summary>
        private void AddStepDisplayToDriver()
        {
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // When the edited slot is active, any other active slot on the same row and column
                // is switched off and zeroed. For example, editing slot 1 to (2,3) while slot 0 is
                // active at (2,3) leaves slot 0 inactive at (0,0).
                if (layerKey.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if ((i != FullKeyProgViewModel.Instance.cur_layer_key_index) && (NavigationViewModel.Instance.layer_key[i].is_actived == 1))
                        {
                            if ((NavigationViewModel.Instance.layer_key[i].row == layerKey.row) && (NavigationViewModel.Instance.layer_key[i].col == layerKey.col))
                            {
                                NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                NavigationViewModel.Instance.layer_key[i].row = 0;
                                NavigationViewModel.Instance.layer_key[i].col = 0;
                            }
                        }
                    }
                }

                // The slot goes back into the shared array before the packet is filled, so the
                // loop below reads the new values.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = layerKey;
                FullKeyProgViewModel.Instance.OnPropertyChanged("bmpProgImageSource");

                // The current send-buffer row gets 8 and 12 in bytes 0 and 1. Each slot i then
                // takes four bytes starting at 2 + i*4: is_actived, row, col and is_up_trig. Slot
                // 3, for example, fills bytes 14 to 17.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }
                // Moves to the next row of the 512-row ring; the modulo wraps 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

        }



        /// <summary>
        /// Worker loop: it waits on the event, takes at most one entry from each of the hook's two
        /// FIFOs per pass, then sleeps 1 ms.
        /// </summary>
        private void HookProcessThread()
        {
            while (true)
            {
                mre_hookProcess.WaitOne();

                // Copies the reference into a local so that SAVE, CLOSE or unload setting
                // this.hook to null cannot null it partway through a pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A FIFO is empty when its read and write indexes are equal.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // For type 0 entries, the wParam and hwnd fields are passed as
                            // GetKeyMessage's msg and wParam arguments.
                            GetKeyMessage(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            { }
                        }
                        // The read index cycles through 0 to MAX_PROG_STEP - 1.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }


                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            // Type 0 entries carry the state, row and column reported by the
                            // keyboard.
                            GetHidEvent(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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

    }
}

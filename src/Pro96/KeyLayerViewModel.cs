/*
 * Lets the user pick which physical key acts as one of four layer keys, either by pressing it on
 * the real keyboard or by clicking it, and then sends all four layer-key slots to the connected
 * device. OPEN loads the slot chosen by FullKeyProgViewModel.cur_layer_key_index, creates a
 * keyboard Hook, and starts one worker thread the first time. The worker polls the hook's two
 * FIFOs and passes each entry to KeyboardCallback or MouseCallback. Those callbacks update the
 * working layer_key and highlight keys on the UI thread. SAVE drops the hook and calls
 * SaveCurrent, which writes the slot back into NavigationViewModel.layer_key and queues one packet
 * in the device's send buffer.
 */
using RenraDex.Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.Pro96
{
    public class KeyLayerViewModel : ViewModelBase
    {
        private static KeyLayerViewModel _Instance;
        /// <summary>
        /// Created on the first read. The setter can replace it, and every later read returns the
        /// replacement.
        /// </summary>
        public static KeyLayerViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new KeyLayerViewModel();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Checked by both callbacks. While it is true, the worker still drains the FIFOs, but
        /// their events change nothing.
        /// </summary>
        bool _IsHookStop;

        public bool IsHookStop
        {
            get { return _IsHookStop; }
            set { _IsHookStop = value; }
        }

        string _DesContent;

        //绑定内容
        public string DesContent
        {
            get { return _DesContent; }
            set
            {
                _DesContent = value;
                OnPropertyChanged("DesContent");
            }
        }



        /// <summary>
        /// Wraps the working layer key's is_actived byte. Any nonzero value reads as true, and the
        /// setter stores 1 or 0, which is the value SaveCurrent's uniqueness check tests for.
        /// </summary>
        public bool IsActiced
        {
            get
            {
                return Convert.ToBoolean(layer_key.is_actived);
            }

            set
            {
                layer_key.is_actived = Convert.ToByte(value);
                OnPropertyChanged(nameof(IsActiced));
            }
        }

        public Hook hook;
        /// <summary>
        /// Working record for the slot being edited. It is loaded on OPEN, changed by the callbacks
        /// on the worker thread, and stored back into the shared array only by SaveCurrent.
        /// </summary>
        layer_key_t layer_key;

        public KeyLayerViewModel()
        {

        }

        /// <summary>
        /// Both are created on the first OPEN and then reused. The event is set on OPEN and never
        /// reset by this class, so after the first OPEN the worker polls every millisecond.
        /// </summary>
        Thread keyLayerProgThread;
        ManualResetEvent keyLayerProgThreadSync;

        private void KeyLayerProgInit()
        {
            keyLayerProgThreadSync = new ManualResetEvent(false);
            keyLayerProgThread = new Thread(fun_keyLayerProgThread);
            keyLayerProgThread.Priority = ThreadPriority.BelowNormal;
            keyLayerProgThread.Start();
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");            //基类

        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Removing the hook first means later worker passes find no hook and process no
            // further events.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // Sends HOOK_ED_CMD, the counterpart of the HOOK_OP_CMD sent on OPEN. This is skipped
            // when no connection is selected (conn_index is -1) or the selected entry has no
            // device.
            if (NavigationViewModel.Instance.conn_index != -1
                && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            FullKeyProgViewModel.Instance.KeyDownClear();
        }


        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" also matches. A string that names no KeyLayerPageCmd
            // member makes Enum.Parse throw.
            KeyLayerPageCmd command = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd),
             (String)parameter, true);
            switch (command)
            {
                case KeyLayerPageCmd.OPEN:
                    // Selects the slot picked on the full-key page. OnPropertyChanged is raised by
                    // hand because IsActiced reads straight from layer_key and has no notification
                    // of its own.
                    layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    OnPropertyChanged(nameof(IsActiced));
                    DesContent = KeyList.keyStr[layer_key.row, layer_key.col].ToString();

                    if (NavigationViewModel.Instance.conn_index != -1
                        && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }

                    // Only the first OPEN starts the worker. Later OPENs reuse it, because it
                    // reads this.hook again on every pass.
                    if (keyLayerProgThread == null)
                    {
                        KeyLayerProgInit();
                    }

                    // The new hook must exist before Set releases the worker's WaitOne. Otherwise
                    // the first pass would find no hook to read.
                    hook = new Hook(HookMode.KB);
                    keyLayerProgThreadSync.Set();

                    IsEnabled = true;

                    break;
                case KeyLayerPageCmd.SAVE:
                    // Dropping the hook before SaveCurrent means later worker passes stop feeding
                    // key events into layer_key.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    SaveCurrent();


                    break;
                case KeyLayerPageCmd.CLOSE:

                    // CLOSE only disables the page and drops the hook. The slot is not written
                    // back and no HOOK_ED_CMD is sent here.
                    IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    break;
            }
        }



        // 键盘动作
        private void KeyboardCallback(int wParam, int vkCode)
        {              
            if ((IsActiced) && (_IsHookStop == false)) //激活状态才记录
            {
                if ((wParam == 0x0100) || (wParam == 0x0104)) // WM_KEYDOWN / WM_SYSKEYDOWN
                {
                    // The virtual-key code is masked to its low byte before indexing. Column 0 of
                    // the table gives the matrix row and column 1 gives the matrix column, and
                    // EnterDetected may then adjust both through ref.
                    byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                    // 回车键特殊处理
                    KeyList.EnterDetected(vkCode, ref row, ref col);

                    // Codes that do not map to a physical key position are ignored.
                    if (KeyList.IsPhyKey(row, col))
                    {
                        // Only a key-down changes the chosen position. Pressing A and then B
                        // leaves B selected.
                        layer_key.row = row;
                        layer_key.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();

                        // The pkb entries are UI-bound. Invoke runs the change on the UI thread
                        // and blocks the worker until it has finished.
                        Application.Current.Dispatcher.Invoke(
                                    new Action(
                                        () =>
                                        {
                                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                                        }));


                    }
                }
                else if ((wParam == 0x0101) || (wParam == 0x0105)) // WM_KEYUP / WM_SYSKEYUP
                {
                    // A key-up only clears the highlight and never changes layer_key.
                    byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                    // 回车键特殊处理
                    KeyList.EnterDetected(vkCode, ref row, ref col);

                    if (KeyList.IsPhyKey(row, col))
                    {
                        Application.Current.Dispatcher.Invoke(
                                       new Action(
                                           () =>
                                           {
                                               FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                           }));
                    }
                }
            }
        }

        /// <summary>
        /// Handles entries from clickKeyboardFIFO. These already carry the row and column, so no
        /// virtual-key lookup or Enter adjustment is done. A state of 1 means press and any other
        /// value means release.
        /// </summary>
        private void MouseCallback(byte state, byte x, byte y)
        {
            if ((IsActiced) && (_IsHookStop == false)) //激活状态才记录
            {
                if (state == 1) // 按下
                {
                    if (KeyList.IsPhyKey(x, y))
                    {
                        layer_key.row = x;
                        layer_key.col = y;
                        DesContent = KeyList.keyStr[x, y].ToString();

                        Application.Current.Dispatcher.Invoke(
                                    new Action(
                                        () =>
                                        {
                                            FullKeyProgViewModel.Instance.pkb[x, y].IsKeyDown = true;
                                        }));


                    }
                }
                else
                {
                    if (KeyList.IsPhyKey(x, y))
                    {
                        Application.Current.Dispatcher.Invoke(
                                       new Action(
                                           () =>
                                           {
                                               FullKeyProgViewModel.Instance.pkb[x, y].IsKeyDown = false;
                                           }));
                    }
                }
            }
        }


        // 快速保存
        private void SaveCurrent()
        {
            // Without a selected connection that has a device, nothing is saved and EnabledLevel
            // stays unchanged.
            if (NavigationViewModel.Instance.conn_index != -1
                && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                //准备退出层键编程              
                MainWindowViewModel.Instance.EnabledLevel--;

                // 唯一性检查
                if (layer_key.is_actived == 1)
                {
                    // Keeps an active position unique across the four slots. For example, if slot
                    // 2 is being set active at row 3, column 5 and slot 0 is already active there,
                    // slot 0 is deactivated and reset to row 0, column 0.
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index
                            && NavigationViewModel.Instance.layer_key[i].is_actived == 1
                            && NavigationViewModel.Instance.layer_key[i].row == layer_key.row
                            && NavigationViewModel.Instance.layer_key[i].col == layer_key.col
                            )
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }


                // Writing back after the check means the edited slot itself is never cleared by
                // it.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = layer_key;

                //更新层键备份
                FullKeyProgViewModel.Instance.OnPropertyChanged(nameof(NavigationViewModel.Instance.layer_key));

                // Bytes 0 and 1 (8 and 12) head the row for this layer-key update.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;


                // Each slot uses a 4-byte stride starting at byte 2. Slot 0 fills bytes 2 to 4,
                // slot 1 fills 6 to 8, and slot 3 fills 14 to 16, so bytes 5, 9 and 13 keep
                // whatever the row already held.
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;

                }

                // Advancing writeAddr publishes the row. It wraps at 512, so index 511 moves to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;


            }
        }


        /// <summary>
        /// Runs for the life of the process. After the first OPEN it handles at most one entry from
        /// each FIFO on each pass.
        /// </summary>
        void fun_keyLayerProgThread()
        {
            while (true)
            {
                keyLayerProgThreadSync.WaitOne();
                // Reading the field once per pass keeps this pass on one Hook, even if the UI
                // thread replaces or clears this.hook meanwhile.
                Hook hook = this.hook;


                if (hook != null)
                {
                    // The FIFO is empty when readAddr equals writeAddr.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's hwnd field is passed as KeyboardCallback's vkCode
                            // argument.
                            KeyboardCallback(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }

                        // Wraps at hook.MAX_PROG_STEP, so that value is the FIFO's length.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;

                    }


                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            MouseCallback(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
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

                // Sleeps for about one millisecond between passes, so a burst of events drains at
                // roughly one entry per FIFO per millisecond.
                Thread.Sleep(1);
            }
        }
    }
}

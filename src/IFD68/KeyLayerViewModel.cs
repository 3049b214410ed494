/*
 * Lets the user pick which physical key a layer key entry is bound to, either by pressing the key
 * on the real keyboard or by clicking it on the on-screen keyboard, and then writes the result to
 * the connected device. OPEN loads the entry chosen by FullKeyProgViewModel.cur_layer_key_index
 * from NavigationViewModel.layer_key. It then tells the device to enter hook mode, starts a
 * background reader thread on the first open, and installs a keyboard Hook. The reader thread
 * drains the hook's two FIFOs and routes each event to a handler, which updates _layer_key,
 * DesContent and the key highlight. SAVE drops the hook, writes the entry back and queues one
 * record in the device's send ring buffer.
 */
using Helpers;
using System;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.IFD68
{
    public class KeyLayerViewModel : ViewModelBase
    {
        private static KeyLayerViewModel _instance;
        /// <summary>
        /// Created lazily on first read; the setter lets other code replace the shared instance.
        /// </summary>
        public static KeyLayerViewModel Instance
        {
            get { return KeyLayerViewModel._instance == null ? KeyLayerViewModel._instance = new KeyLayerViewModel() : KeyLayerViewModel._instance; }
            set => KeyLayerViewModel._instance = value;
        }

        public KeyLayerViewModel()
        {

        }


        #region Property Definitions

        /// <summary>
        /// Both hook handlers check this flag, and while it is true every key and click event is
        /// ignored. Its setter raises no change notification.
        /// </summary>
        private bool _IsHookStop = false;
        public bool IsHookStop
        {
            get { return _IsHookStop; }
            set { _IsHookStop = value; }
        }


        /// <summary>
        /// 驱动内容描述
        /// </summary>
        private string _DesContent;
        /// <summary>
        /// Text for the selected key, taken from KeyList.keyStr. keyStr is indexed by matrix row,
        /// which is one more than the row stored in _layer_key, so OPEN adds 1 and the handlers use
        /// the raw row.
        /// </summary>
        public string DesContent
        {
            get { return _DesContent; }
            set
            {
                _DesContent = value;
                this.NotifyPropertyChanged("DesContent");
            }
        }



        /// <summary>
        /// The layer key entry being edited. Its row is stored one below the KeyList matrix row, so
        /// a key found at matrix row 3, column 5 is kept as row 2, column 5. SaveProg stores it
        /// back at cur_layer_key_index.
        /// </summary>
        private layer_key_t _layer_key;
        /// <summary>
        /// Exposes the entry's is_actived byte as a bool. Any non-zero byte reads as true, and
        /// writing stores 1 or 0. While it is false, both hook handlers skip every event.
        /// </summary>
        public bool IsActiced
        {
            get { return Convert.ToBoolean(_layer_key.is_actived); }
            set
            {
                _layer_key.is_actived = Convert.ToByte(value);
                NotifyPropertyChanged("IsActiced");
            }
        }
        #endregion

        #region Command Definitions
        /// <summary>
        /// Runs the OPEN case of PageCmd_Execute when the page loads.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Tears down in this order: removes the keyboard hook, sends HOOK_ED_CMD to the connected
        /// device when there is one, then clears every key-down highlight left by the handlers.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (this.hook != null)
            {
                this.hook.HookClear();
                this.hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// 页面全局命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a KeyLayerPageCmd member, matched ignoring
            // case. Enum.Parse throws for any other name, and the cast throws for a non-string.
            KeyLayerPageCmd cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);

            switch (cmd)
            {
                /// <summary>
                /// 打开页面动作
                /// </summary>
                case KeyLayerPageCmd.OPEN:
                    {
                        // Reads the entry selected in FullKeyProgViewModel. IsActiced is notified
                        // by hand because this assignment bypasses its setter.
                        _layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                        NotifyPropertyChanged("IsActiced");
                        DesContent = KeyList.keyStr[_layer_key.row + 1, _layer_key.col].ToString();

                        // HOOK_OP_CMD goes to the device only when a connection is selected and
                        // that connection has a HID device; conn_index -1 means no connection is
                        // selected.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // The reader thread and its event are created once, on the first OPEN, and
                        // later opens reuse them. CreatThread must run before the Set below
                        // because it creates manualResetEvent.
                        if (this.T_GetKey == null)
                            CreatThread();

                        // A new keyboard Hook replaces the field, and the reader thread picks it
                        // up on its next pass. After Set the thread polls every millisecond, doing
                        // nothing while hook is null.
                        hook = new Hook(HookMode.KB);
                        manualResetEvent.Set();
                        this.IsEnabled = true;
                    }
                    break;

                case KeyLayerPageCmd.SAVE:
                    // Removing the hook first stops key events from changing _layer_key while
                    // SaveProg copies it out.
                    if (this.hook != null)
                    {
                        this.hook.HookClear();
                        this.hook = null;
                    }
                    SaveProg();
                    break;

                /// <summary>
                /// 关闭页面动作
                /// </summary>
                case KeyLayerPageCmd.CLOSE:
                    {
                        // Disables the page and removes the hook; the device command and the
                        // highlight clearing are left to UnloadedCmd_Execute.
                        this.IsEnabled = false;
                        if (this.hook != null)
                        {
                            this.hook.HookClear();
                            this.hook = null;
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Handles one keyboard event from the hook FIFO on the reader thread: aa is the window
        /// message and bb the key code. A key down picks that key as the new binding, while a key
        /// up only clears its highlight. Only the low 8 bits of bb index VK_TO_INDEX, so a code
        /// such as 0x1A0 looks up entry 0xA0; EnterDetected then receives the full code and may
        /// adjust row and col by reference.
        /// </summary>
        private void Hook_ProcessSetEvent(int aa, int bb)
        {
            if (IsActiced == true && !IsHookStop)
            {
                if (aa == Hook.WM_KEYDOWN || aa == Hook.WM_SYSKEYDOWN)
                {
                    byte row = KeyList.VK_TO_INDEX[bb & (byte.MaxValue), 0];
                    byte col = KeyList.VK_TO_INDEX[bb & (byte.MaxValue), 1];
                    KeyList.EnterDetected(bb, ref row, ref col);
                    // Codes that do not map to a physical key of the matrix are dropped.
                    if (KeyList.IsPhyKey(row, col) == true)
                    {
                        // Stores the matrix row minus one, the offset that OPEN undoes when it
                        // reads keyStr.
                        _layer_key.row = (byte)(row - 1);
                        _layer_key.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        // The highlight belongs to a UI-bound object, so it is set on the
                        // dispatcher thread. Invoke blocks the reader thread until the UI has
                        // applied the change.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                else if (aa == Hook.WM_KEYUP || aa == Hook.WM_SYSKEYUP)
                {
                    byte row = KeyList.VK_TO_INDEX[bb & (byte.MaxValue), 0];
                    byte col = KeyList.VK_TO_INDEX[bb & (byte.MaxValue), 1];
                    KeyList.EnterDetected(bb, ref row, ref col);
                    if (KeyList.IsPhyKey(row, col) == true)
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
        /// Applies the same rules as the keyboard handler to clicks on the on-screen keyboard,
        /// except that row and col already arrive as matrix coordinates. aa equal to 1 is a press,
        /// and any other value is a release.
        /// </summary>
        private void Hook_MouseSetEvent(byte aa, byte row, byte col)
        {
            if (IsActiced == true && !IsHookStop)
            {
                if (aa == 1)
                {
                    if (KeyList.IsPhyKey(row, col) == true)
                    {
                        _layer_key.row = (byte)(row - 1);
                        _layer_key.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                }
                else
                {
                    if (KeyList.IsPhyKey(row, col) == true)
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
        /// The event starts unsignalled, so the new thread blocks in WaitOne until OPEN calls Set.
        /// BelowNormal priority keeps the 1 ms polling loop behind other work.
        /// </summary>
        private void CreatThread()
        {
            manualResetEvent = new ManualResetEvent(false);
            T_GetKey = new Thread(this.En_HookFIFO);
            T_GetKey.Priority = ThreadPriority.BelowNormal;
            T_GetKey.Start();
        }



        /// <summary>
        /// 按键编程保存
        /// </summary>
        private void SaveProg()
        {
            // Saves only when there is a connected HID device; otherwise nothing is written.
            // EnabledLevel is lowered by one before the record is queued.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;

                // An active entry claims its physical key: any other active entry among the four
                // that has the same row and column is switched off and zeroed. For example, saving
                // entry 1 bound to row 2, column 5 clears entry 3 if entry 3 is also active on row
                // 2, column 5.
                if (_layer_key.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == FullKeyProgViewModel.Instance.cur_layer_key_index)
                            continue;

                        if (NavigationViewModel.Instance.layer_key[i].is_actived == 1 &&
                            NavigationViewModel.Instance.layer_key[i].row == _layer_key.row &&
                            NavigationViewModel.Instance.layer_key[i].col == _layer_key.col
                            )
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }

                // Written back after the loop, which skips this index, so the entry being saved is
                // never zeroed by its own check.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = _layer_key;

                // Raises fn_fold on FullKeyProgViewModel so bindings on that name refresh.
                FullKeyProgViewModel.Instance.NotifyPropertyChanged("fn_fold");

                // Builds one record in the send ring buffer at writeAddr: bytes 0 and 1 hold 8 and
                // 12, followed by three bytes per entry.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;

                // Each of the four entries uses a 4-byte stride starting at byte 2 and holds
                // is_actived, row and col. Entry 3, for example, lands at bytes 14, 15 and 16.
                for (int i = 0; i < 4; i++)
                {

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                       NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                     NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;


                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                     NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;


                }

                // The record is complete before writeAddr moves on, and the modulo keeps a
                // 512-slot ring, so slot 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }
        }

        /// <summary>
        /// hook 捕捉线程
        /// </summary>
        private void En_HookFIFO()
        {
            // Runs for the life of the thread. Each pass handles at most one entry from each FIFO
            // and then sleeps 1 ms, and after the first Set, WaitOne returns at once.
            while (true)
            {
                manualResetEvent.WaitOne();
                // Reads the hook field once per pass, so the checks and reads below all use the
                // same object even if the field is set to null in the meantime.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write positions mean the FIFO is empty. Only type 0 entries
                    // reach the handler, which receives wParam as the message and the hwnd field
                    // as the key code.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            Hook_ProcessSetEvent(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {

                            }
                        }

                        // The read position wraps at MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Handles clicks on the on-screen keyboard the same way, passing the entry's
                    // state, row and col.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            Hook_MouseSetEvent(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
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

        /// <summary>
        /// OPEN sets this field, and SAVE, CLOSE and unload clear it; the reader thread only reads
        /// it.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// CreatThread creates this event, and OPEN sets it to let the reader thread run.
        /// </summary>
        ManualResetEvent manualResetEvent = null;
        Thread T_GetKey = null; //监控按键线程

        #endregion
    }
}

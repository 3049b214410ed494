/*
 * Lets the user choose which physical key serves as the selected layer key, by pressing it through
 * a keyboard-mode Hook or through entries in the hook's click FIFO, and sends the layer-key table
 * to the connected device. OPEN loads the entry picked by FullKeyProgViewModel.cur_layer_key_index
 * into _layer_key, creates a Hook and releases a background thread. That thread drains the hook's
 * two FIFOs into Hook_KeyboardEvent and Hook_ClickKeyboardEvent. The handlers update _layer_key
 * and the key-down highlight in FullKeyProgViewModel.pkb. SAVE drops the hook, stores _layer_key
 * back into NavigationViewModel.layer_key and queues one packet in the device's send ring; CLOSE
 * and unloading drop the hook without saving.
 */
using System;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using System.Windows;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.GD64SE
{
    public class KeyLayerViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared instance; the Instance setter can replace
        /// it.
        /// </summary>
        private static KeyLayerViewModel _Instance;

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
        /// When true, both handlers ignore their events while the worker keeps advancing the FIFOs,
        /// so entries read during the stop are dropped rather than delayed.
        /// </summary>
        private bool _IsHookStop = false;

        private string _DesContent;

        public bool IsHookStop
        {
            get { return this._IsHookStop; }
            set { this._IsHookStop = value; }
        }


        /// <summary>
        /// Set by OPEN and nulled after HookClear by SAVE, CLOSE and unload; the worker reads it on
        /// each pass and does nothing while it is null.
        /// </summary>
        public Hook hook = null;
        public string DesContent
        {
            get
            {
                return _DesContent;
            }
            set
            {
                _DesContent = value;
                RaisePropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Working layer entry edited by the handlers; it reaches NavigationViewModel.layer_key
        /// only when SaveSetting assigns it back, so after CLOSE the next OPEN reloads the stored
        /// entry.
        /// </summary>
        private layer_key_t _layer_key;
        /// <summary>
        /// Any nonzero is_actived reads as true; the setter stores 1 or 0, which matches the == 1
        /// tests in SaveSetting.
        /// </summary>
        public bool IsActiced
        {
            get
            {
                return Convert.ToBoolean(_layer_key.is_actived);
            }
            set
            {
                _layer_key.is_actived = Convert.ToByte(value);
                RaisePropertyChanged("IsActiced");
            }
        }

        /// <summary>
        /// Created on the first OPEN and kept afterwards; the event starts unsignalled, so the
        /// thread blocks until OPEN sets it.
        /// </summary>
        Thread ProgThread = null;
        ManualResetEvent ProgThreadEvent = null;

        public KeyLayerViewModel()
        {

        }


        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Releases the hook, calls HOOK_ED_CMD on the selected device (mirroring the HOOK_OP_CMD
        /// call in OPEN) and clears the key-down highlights left by the handlers.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // A conn_index of -1 is treated as no selected connection, and hidDev may still be
            // null, so both are checked before the call.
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
            // Matches the parameter case-insensitively against KeyLayerPageCmd names; a string
            // that matches none makes Enum.Parse throw.
            KeyLayerPageCmd button = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (button)
            {
                case KeyLayerPageCmd.OPEN:
                    // The field is assigned directly rather than through IsActiced, so the
                    // property change is raised by hand to refresh its binding.
                    _layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    RaisePropertyChanged("IsActiced");

                    // Stored rows are one less than keyStr rows; for example, a stored row 2 is
                    // shown from keyStr[3, col].
                    DesContent = KeyList.keyStr[_layer_key.row + 1, _layer_key.col].ToString();
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                    }
                
                    // The worker thread is started only once; later OPENs reuse it and just set
                    // the event again.
                    if (ProgThread == null)
                    {
                        InitializeThread();
                    }

                    // Each OPEN creates a new Hook whose FIFOs ThreadWork drains; setting the
                    // event lets the worker start polling.
                    hook = new Hook(HookMode.KB);
                    ProgThreadEvent.Set();

                    this.IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    // The hook is dropped before saving, so the worker stops feeding key presses
                    // into _layer_key while it is written out.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SaveSetting();
                    break;
                case KeyLayerPageCmd.CLOSE:
                    // Leaves _layer_key unsaved; the stored table keeps its old entry.
                    this.IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    break;
            }


        }

        /// <summary>
        /// Runs on the worker thread. The low byte of code selects a VK_TO_INDEX row giving table
        /// row and column, EnterDetected may rewrite both, and only positions accepted by IsPhyKey
        /// are used. A key-down records the key and lights it in pkb; a key-up only clears the
        /// light, so the last key pressed stays selected.
        /// </summary>
        private void Hook_KeyboardEvent(int method, int code)
        {

            if (IsActiced && !IsHookStop)
            {
                if (method == Hook.WM_KEYDOWN || method == Hook.WM_SYSKEYDOWN)
                {
                    // Only the low byte of code is used, so for example 0x141 and 0x41 read the
                    // same table entry.
                    byte row = KeyList.VK_TO_INDEX[code & 0xFF, 0];
                    byte col = KeyList.VK_TO_INDEX[code & 0xFF, 1];

                    KeyList.EnterDetected(code, ref row, ref col);

                    if (KeyList.IsPhyKey(row, col))
                    {
                        // Converts the table row to its stored form: table row 3 is saved as row
                        // 2, and the row + 1 in OPEN reverses this.
                        _layer_key.row = (byte)(row - 1);
                        _layer_key.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        
                        // Dispatcher.Invoke is synchronous, so the worker waits for the UI thread
                        // to set the highlight before reading the next FIFO entry.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }));
                    }
                }
                else if (method == Hook.WM_KEYUP || method == Hook.WM_SYSKEYUP)
                {
                    byte row = KeyList.VK_TO_INDEX[code & 0xFF, 0];
                    byte col = KeyList.VK_TO_INDEX[code & 0xFF, 1];

                    KeyList.EnterDetected(code, ref row, ref col);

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
        /// Follows the same flow as Hook_KeyboardEvent, but row and col arrive already in table
        /// form with no VK lookup; state 1 is a press and any other value a release.
        /// </summary>
        private void Hook_ClickKeyboardEvent(byte state, byte row, byte col)
        {
            if (IsActiced && !IsHookStop)
            {
                if (state == 1)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        _layer_key.row = (byte)(row - 1);
                        _layer_key.col = col;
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
        /// The event must exist before the thread starts, because ThreadWork waits on it at once.
        /// </summary>
        private void InitializeThread()
        {
            ProgThreadEvent = new ManualResetEvent(false);
            ProgThread = new Thread(ThreadWork);
            ProgThread.Priority = ThreadPriority.BelowNormal;
            ProgThread.Start();
        }

        /// <summary>
        /// Runs only with a selected connection that has a hidDev; otherwise nothing is stored, not
        /// even in the local layer_key table.
        /// </summary>
        private void SaveSetting()
        {
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // An active entry switches off and zeroes any other active entry on the same key,
                // so no two active entries share a key. For example, if entry 0 is saved as row 2,
                // col 5 and entry 3 is active at row 2, col 5, entry 3 becomes 0/0/0.
                if (_layer_key.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index)
                        {
                            if (NavigationViewModel.Instance.layer_key[i].is_actived == 1 &&
                            NavigationViewModel.Instance.layer_key[i].row == _layer_key.row &&
                            NavigationViewModel.Instance.layer_key[i].col == _layer_key.col)
                            {
                                NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                NavigationViewModel.Instance.layer_key[i].row = 0;
                                NavigationViewModel.Instance.layer_key[i].col = 0;
                            }
                        }
                    }
                }

                // Stored only after the duplicate check; IsShowKeyFuncIndex is then raised on
                // FullKeyProgViewModel to refresh its view.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = _layer_key;
                FullKeyProgViewModel.Instance.RaisePropertyChanged("IsShowKeyFuncIndex");

                // Fills the send-ring slot at writeAddr; bytes 0 and 1 carry the fixed 0x08, 0x0C
                // header.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0C;

                // Each of the four entries takes a four-byte stride from byte 2, with is_actived,
                // row and col in its first three bytes; for example, entry 3 lands in bytes 14, 15
                // and 16.
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                }

                // writeAddr moves only after the whole slot is filled; the modulo wraps the
                // 512-slot ring, so 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Loops forever, handling at most one entry from each FIFO per pass and sleeping 1 ms
        /// between passes.
        /// </summary>
        private void ThreadWork()
        {
            while (true)
            {
                // The event is manual-reset and this class never resets it, so after the first
                // OPEN, WaitOne stops blocking and the loop keeps polling even while no hook
                // exists.
                ProgThreadEvent.WaitOne();

                // Reads the field once, so if SAVE, CLOSE or unload nulls this.hook mid-pass, this
                // pass keeps using the same object.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write indexes mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // Passes the entry's wParam as the message kind and its hwnd field as
                            // the key code.
                            Hook_KeyboardEvent(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {
                                ;
                            }
                        }
                        // Wraps readAddr at MAX_PROG_STEP, the ring size both FIFOs use here.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            Hook_ClickKeyboardEvent(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true)
                            {
                                ;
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

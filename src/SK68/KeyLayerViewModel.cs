/*
 * Lets the user choose which physical key triggers the selected layer entry, either by pressing it
 * on the keyboard or by clicking it on the on-screen keyboard, and then sends all four layer
 * entries to the connected device. Open copies the chosen entry from NavigationViewModel.layer_key
 * into curKeyLayer, calls HOOK_OP_CMD on the device, creates a keyboard Hook and wakes a worker
 * thread. That thread drains the hook's two ring buffers into dispacheHookKb and dispacheHookLMB.
 * Those record the key's row/col in curKeyLayer and highlight it through the UI dispatcher. Save
 * writes a report into the device's send ring, and unloading clears the hook and calls
 * HOOK_ED_CMD.
 */
using System;
using System.Windows;
using RenraDex.Keyboard.SK68;
using System.Threading;

namespace RenraDex.Keyboard.SK68
{
    public class KeyLayerViewModel : Helpers.ViewModelBase
    {
        private static KeyLayerViewModel _instance = null;
        /// <summary>
        /// Created on first read if nothing has been assigned; other view models reach this page's
        /// state through this property, and the setter can replace it.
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
            set { _instance = value; }
        }

        /// <summary>
        /// Replaced on every Open and set to null on Save, Close and unload; the worker thread
        /// reads it afresh on each pass.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working copy of the selected layer entry. Its row holds the table row minus one: the
        /// dispatch methods store it that way and Open adds one back. It reaches layer_key only in
        /// SaveData.
        /// </summary>
        private layer_key_t curKeyLayer;

        public KeyLayerViewModel()
        {

        }
        #region KeyLayerPageModel
        /// <summary>
        /// While true, the dispatch methods ignore every event, but the worker thread still
        /// advances both FIFOs, so those events are dropped rather than held.
        /// </summary>
        private bool isHookStop = false;
        public bool IsHookStop
        {
            get { return isHookStop; }
            set { isHookStop = value; }
        }
        private string _DesContent;
        public string DesContent
        {
            get { return _DesContent; }
            set
            {
                _DesContent = value;
                OnPropertyChanged(nameof(DesContent));
            }
        }
        /// <summary>
        /// Convert.ToBoolean on the stored byte is true for any non-zero value, and the setter
        /// writes 1 or 0. Key capture only happens while this is true.
        /// </summary>
        public bool IsActiced
        {
            get { return Convert.ToBoolean(curKeyLayer.is_actived); }
            set
            {
                curKeyLayer.is_actived = Convert.ToByte(value);
                OnPropertyChanged(nameof(IsActiced));
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page takes the same path as an explicit "Open" command.
            PageCmd.Execute("Open");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Teardown mirrors Open: the hook is cleared first, then the device is told to stop,
            // and conn_index -1 means no device is connected.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }
            // Removes any on-screen highlights left from keys pressed during capture.
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "Open" selects OPEN. A string naming no member makes
            // Enum.Parse throw, and a non-string parameter fails the cast.
            KeyLayerPageCmd cmdParam = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (cmdParam)
            {
                case KeyLayerPageCmd.OPEN:
                    // The entry is picked by the layer index that FullKeyProgViewModel currently
                    // has selected.
                    curKeyLayer = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    OnPropertyChanged(nameof(IsActiced));
                    // The +1 undoes the -1 applied when a key was captured; for example, a stored
                    // row of 2 shows keyStr[3, col].
                    DesContent = KeyList.keyStr[curKeyLayer.row + 1, curKeyLayer.col].ToString();
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                    }
                    // The worker thread is created only once and is reused by later Opens.
                    if (th == null)
                    {
                        InitThread();
                    }
                    hook = new Hook(HookMode.KB);

                    // The hook is assigned before the event is set. Nothing in this class resets
                    // the event, so after the first Open the thread polls about once per
                    // millisecond.
                    manul.Set();
                    IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    // Capture stops before the report is built, so no later key event can change
                    // curKeyLayer while it is being sent.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SaveData();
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
        /// a is the window message and b is the key code taken from the hook record. Only b's low
        /// byte indexes VK_TO_INDEX, which gives the table row (column 0) and column (column 1).
        /// </summary>
        void dispacheHookKb(int a, int b)
        {
            if (IsActiced && !IsHookStop)
            {
                if ((a == Hook.WM_KEYDOWN) || (a == Hook.WM_SYSKEYDOWN))
                {
                    byte row = KeyList.VK_TO_INDEX[b & 255, 0];
                    byte col = KeyList.VK_TO_INDEX[b & 255, 1];
                    // EnterDetected receives the full code and may change row and col through the
                    // ref parameters.
                    KeyList.EnterDetected(b, ref row, ref col);
                    // Codes that map to no physical key are ignored, so neither the selection nor
                    // the highlight changes.
                    if (KeyList.IsPhyKey(row, col))
                    {
                        // Stored one lower than the table row; for example, table row 3 is stored
                        // as 2, which Open and SaveData both rely on.
                        curKeyLayer.row = (byte)(row - 1);
                        curKeyLayer.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        // pkb is bound to the UI and this runs on the worker thread, so Invoke
                        // blocks until the UI thread has set the flag.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }));
                    }
                }
                else if ((a == Hook.WM_KEYUP) || (a == Hook.WM_SYSKEYUP))
                {
                    // Key-up only clears the highlight and leaves the captured key as it is.
                    byte row = KeyList.VK_TO_INDEX[b & 255, 0];
                    byte col = KeyList.VK_TO_INDEX[b & 255, 1];
                    KeyList.EnterDetected(b, ref row, ref col);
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
        /// Clicks arrive with row and col already in table coordinates, so no key-code lookup is
        /// needed. state 1 is a press and any other value is a release.
        /// </summary>
        void dispacheHookLMB(byte state, byte row, byte col)
        {
            if (IsActiced && !IsHookStop)
            {
                if (state == 1)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        // Same minus-one storage as in keyboard capture, so both sources give
                        // identical entries.
                        curKeyLayer.row = (byte)(row - 1); 
                        curKeyLayer.col = col;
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
        /// The manual-reset event starts unsignalled, so the thread blocks until Open sets it.
        /// BelowNormal priority keeps the polling loop behind the UI thread.
        /// </summary>
        void InitThread()
        {
            manul = new ManualResetEvent(false);
            th = new System.Threading.Thread(ThreadEntry);
            th.Priority = ThreadPriority.BelowNormal;
            th.Start();
        }
        void SaveData()
        {
            // With no connection nothing is stored or sent, so edits made on the page are
            // discarded.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Before the entry is stored, any other active entry bound to the same row/col is
                // switched off and zeroed. For example, if entry 2 is active at (1,5) and entry 0
                // is saved at (1,5), entry 2 becomes 0/0/0.
                if (curKeyLayer.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if ((i != FullKeyProgViewModel.Instance.cur_layer_key_index))
                        {
                            if ((NavigationViewModel.Instance.layer_key[i].is_actived == 1))
                            {
                                if ((NavigationViewModel.Instance.layer_key[i].row == curKeyLayer.row) &&
                                    (NavigationViewModel.Instance.layer_key[i].col == curKeyLayer.col))
                                {
                                    NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                    NavigationViewModel.Instance.layer_key[i].row = 0;
                                    NavigationViewModel.Instance.layer_key[i].col = 0;
                                }
                            }
                        }
                    }
                }
                // The edited copy replaces the stored entry only here; the change notification
                // then refreshes the layer key text on the full-key page.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = curKeyLayer;
                FullKeyProgViewModel.Instance.OnPropertyChanged(nameof(FullKeyProgViewModel.LayerKeyText));
                // The report fills the sendBuf row at writeAddr. Bytes 0 and 1 hold the fixed
                // values 0x08 and 0x0c. Each of the four entries then writes three bytes at 2+i*4,
                // 3+i*4 and 4+i*4 (active, row, col), so entry 1 fills bytes 6, 7 and 8, and byte
                // 5+i*4 is left untouched.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0c;
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                }
                // Advancing writeAddr makes the row available to the sender. The modulo wraps the
                // 512-row ring, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Wakes the worker thread; it is set only in Open.
        /// </summary>
        private ManualResetEvent manul = null;
        private System.Threading.Thread th = null;
        /// <summary>
        /// Polling loop that never returns. Each pass handles at most one entry from each FIFO and
        /// then sleeps, so bursts are drained one entry per millisecond.
        /// </summary>
        void ThreadEntry()
        {
            while (true)
            {
                manul.WaitOne();
                // A local copy is used so that a concurrent assignment of null from the UI thread
                // cannot change the hook partway through a pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write addresses mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 records are keyboard messages; the key code is read from the
                        // record's hwnd field.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            dispacheHookKb(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        // The read index wraps at MAX_PROG_STEP, the same size used for both
                        // FIFOs.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The second FIFO carries clicks on the on-screen keyboard, already expressed
                    // as row/col.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            dispacheHookLMB(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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
                // The short sleep keeps the loop from spinning once the event stays signalled.
                System.Threading.Thread.Sleep(1);
            }
        }
        #endregion
    }
}

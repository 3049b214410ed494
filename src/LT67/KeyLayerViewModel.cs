/*
 * Lets the user choose which physical key acts as the layer key for slot
 * FullKeyProgViewModel.Instance.cur_layer_key_index, then sends all four layer-key slots to the
 * connected device. OPEN loads that slot from NavigationViewModel.Instance.layer_key into
 * _FastLayer and creates a keyboard Hook. On the first OPEN it also starts a background thread
 * that drains the hook's two FIFOs. Hooked key presses go through DetectedKeys and on-screen
 * clicks through ClickKeyboard; both rewrite _FastLayer's row and col and light the pressed key on
 * the UI thread. SAVE clears the hook and commits through updateWithCache, while CLOSE only clears
 * the hook.
 */
using RenraDex.Common;
using RenraDex.Helpers;
using System;
using System.Windows.Input;
using System.Management;
using System.Windows;
using Microsoft.Win32;
using System.Threading;

namespace RenraDex.Keyboard.LT67
{
    public class KeyLayerViewModel : ViewModelBase
    {
        /// <summary>
        /// DataSource
        /// </summary>
        private static KeyLayerViewModel _instance;
        /// <summary>
        /// Creates the shared instance on the first read; the setter lets another instance replace
        /// it.
        /// </summary>
        public static KeyLayerViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new KeyLayerViewModel();
                return _instance;
            }
            set { _instance = value; }
        }


        /// <summary>
        /// When true, DetectedKeys and ClickKeyboard ignore every event; it changes only through
        /// IsHookStop.
        /// </summary>
        private bool _IsHookStop;
        private string _DesContent;
        /// <summary>
        /// Null when no capture is running; the background thread reads this field on every pass,
        /// so setting it to null stops event handling without stopping the thread.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Slot being edited, taken from NavigationViewModel.Instance.layer_key on OPEN and written
        /// back into that array only on SAVE.
        /// </summary>
        private layer_key_t _FastLayer;
        /// <summary>
        /// Created by the first OPEN and never stopped, so later OPENs reuse the same thread.
        /// </summary>
        private Thread _TreadSynSet;
        /// <summary>
        /// Gate the background thread waits on; OPEN sets it and nothing here resets it, so after
        /// the first OPEN the thread keeps polling.
        /// </summary>
        private ManualResetEvent HookTreadCTL;


        public KeyLayerViewModel()
        {
        }

        #region "Binding"
        public bool IsHookStop { get => _IsHookStop; set => _IsHookStop = value; }
        public string DesContent { get => _DesContent; set => this.SetProperty(ref _DesContent, value, () => this.DesContent); }
        /// <summary>
        /// Convert.ToBoolean reads any nonzero byte as true, and writing stores 1 or 0; while this
        /// is false, key detection is ignored.
        /// </summary>
        public bool IsActiced { get => Convert.ToBoolean(this._FastLayer.is_actived); set { this._FastLayer.is_actived = Convert.ToByte(value); this.SetProperty(() => this.IsActiced); } }
        /// <summary>
        /// Same byte-to-bool mapping as IsActiced, applied to is_up_trig.
        /// </summary>
        public bool IsKeyUpTrig { get => Convert.ToBoolean(this._FastLayer.is_up_trig); set { this._FastLayer.is_up_trig = Convert.ToByte(value); this.SetProperty(() => this.IsKeyUpTrig); } }
        #endregion

        #region "Public Func"
        public override void LoadedCmd_Execute(object parameter)
        {
            // PageCmd_Execute parses this value as a KeyLayerPageCmd name.
            base.PageCmd.Execute(LT_NotchPod.PG_KEY_LAYER_OPEN);
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Dropping the hook also makes the background thread skip its FIFO work, because it
            // reads the field fresh on each pass.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // A conn_index of -1 means no connection; HOOK_ED_CMD is sent only when a device
            // exists, pairing with the HOOK_OP_CMD sent on OPEN.
            if (NavigationViewModel.Instance.conn_index != -1 &&
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            // Removes key highlights left by DetectedKeys or ClickKeyboard.
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // parameter must be a string naming a KeyLayerPageCmd member, with case ignored;
            // Enum.Parse throws on any other name.
            KeyLayerPageCmd e_ActionCmd = (KeyLayerPageCmd)System.Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (e_ActionCmd)
            {
                case KeyLayerPageCmd.OPEN:
                    {
                        // IsActiced and IsKeyUpTrig read _FastLayer, so their change notices must
                        // come after this assignment.
                        this._FastLayer = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                        this.SetProperty(() => this.IsActiced);
                        this.SetProperty(() => this.IsKeyUpTrig);
                        // The stored row is one below the keyStr row index, so 1 is added back
                        // here; for example, a stored row 2 reads keyStr[3, col].
                        this.DesContent = KeyList.keyStr[this._FastLayer.row + 1, this._FastLayer.col].ToString();

                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The thread and its gate event are created only once; _initTread must run
                        // before HookTreadCTL.Set below.
                        if (_TreadSynSet == null)
                        {
                            _initTread();
                        }
                        // A new hook is made on each OPEN, and the background thread picks it up
                        // through the hook field.
                        hook = new Hook(HookMode.KB);
                        // The event is manual-reset, so once set it lets every later wait pass.
                        HookTreadCTL.Set();
                        this.IsEnabled = true;
                    }
                    break;
                case KeyLayerPageCmd.SAVE:
                    {
                        // Capture stops before the commit, so a late key press cannot change
                        // _FastLayer after it is written back.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;

                        }
                        updateWithCache();
                    }
                    break;
                case KeyLayerPageCmd.CLOSE:
                    {
                        // Edits are discarded: _FastLayer is not written back, and the next OPEN
                        // reloads the slot.
                        this.IsEnabled = false;
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                    }
                    break;
            }
        }
        #endregion

        #region "Private Funcs"

        /// <summary>
        /// Handles one hooked event, where msg is the window message and vkCode the virtual key.
        /// The low byte indexes VK_TO_INDEX, and EnterDetected may adjust the result using the full
        /// code. Only positions accepted by IsPhyKey are handled: a down event stores the key and
        /// lights it, and an up event only clears the light.
        /// </summary>
        private void DetectedKeys(int msg, int vkCode)
        {
            if (IsActiced == true)
            {
                if (IsHookStop == false)
                {
                    if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)// 键盘按下
                    {
                        byte row, col;
                        // Column 0 of the table gives the row and column 1 the col.
                        row = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
                        col = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
                        KeyList.EnterDetected(vkCode, ref row, ref col);
                        if (KeyList.IsPhyKey(row, col) == true)// 若按下热键合法
                        {
                            // The row is stored one lower than the keyStr and pkb index; for
                            // example, table row 4 is stored as 3.
                            _FastLayer.row = (byte)(row - 1);
                            _FastLayer.col = col;
                            DesContent = KeyList.keyStr[row, col].ToString();

                            // This runs on the background thread, so pkb is changed through the
                            // dispatcher; Invoke blocks until the UI thread has applied it.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            });
                        }
                    }
                    else if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
                    {
                        byte row, col;
                        row = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
                        col = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
                        KeyList.EnterDetected(vkCode, ref row, ref col);
                        if (KeyList.IsPhyKey(row, col) == true)// 若按下热键合法
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Counterpart of DetectedKeys for clicks taken from the hook's clickKeyboardFIFO, where
        /// row and col already use keyStr and pkb indexing. A state of 1 is a press, and any other
        /// value is handled as a release.
        /// </summary>
        private void ClickKeyboard(byte state, byte row, byte col)
        {
            // 有鼠标事件
            if (IsActiced == true)
            {
                if (IsHookStop == false)
                {
                    if (state == 1) // 键盘按下
                    {
                        if (KeyList.IsPhyKey(row, col) == true)// 若按下热键合法
                        {
                            // Same minus-one row storage as in DetectedKeys.
                            _FastLayer.row = (byte)(row - 1);
                            _FastLayer.col = col;
                            DesContent = KeyList.keyStr[row, col].ToString();

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            });
                        }
                    }
                    else // 键盘弹起
                    {
                        if (KeyList.IsPhyKey(row, col) == true)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            });
                        }
                    }
                }
            }
        }
        private void _initTread()
        {
            HookTreadCTL = new ManualResetEvent(false);
            _TreadSynSet = new Thread(_TreadSynSetFunc);
            // BelowNormal priority lets the endless polling loop yield to the UI thread.
            _TreadSynSet.Priority = ThreadPriority.BelowNormal;
            _TreadSynSet.Start();

        }
        /// <summary>
        /// Commits _FastLayer into its slot and queues one frame with all four slots. Without a
        /// connected device nothing happens, and the edit stays only in _FastLayer.
        /// </summary>
        private void updateWithCache()
        {
            if (NavigationViewModel.Instance.conn_index != -1 &&
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // 若要使能当前配置,此前所有使能位置的配置均要取消
                if (_FastLayer.is_actived == 1)
                {
                    // Other active slots bound to the same row and col are zeroed. Example: if
                    // slot 1 is saved as row 2, col 5 while slot 3 is active at row 2, col 5, slot
                    // 3 becomes 0, 0, 0.
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index &&
                            NavigationViewModel.Instance.layer_key[i].is_actived == 1 &&
                            NavigationViewModel.Instance.layer_key[i].row == _FastLayer.row &&
                            NavigationViewModel.Instance.layer_key[i].col == _FastLayer.col)
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }

                // Written back before the frame is built, so the loop below sends the new value.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = _FastLayer;
                FullKeyProgViewModel.Instance.PropertyChange(() => FullKeyProgViewModel.Instance.cur_layer_key_index);
                // A frame is one row of sendBuf.data at writeAddr; columns 0 and 1 hold fixed
                // header bytes, and the slots follow from column 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0C;


                // Slot i fills columns 2+4i to 5+4i with is_actived, row, col and is_up_trig, so
                // slot 3 ends at column 17.
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }
                // writeAddr wraps at 512, so sendBuf works as a ring of 512 rows; every column is
                // written before the index moves on.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Runs forever on the background thread. Each pass waits on the gate, takes at most one
        /// entry from each FIFO, and then sleeps 1 ms, which limits handling to about one event per
        /// millisecond per FIFO.
        /// </summary>
        private void _TreadSynSetFunc()
        {
            while (true)
            {
                HookTreadCTL.WaitOne();
                // The field is read once, so clearing it on the UI thread cannot change the hook
                // partway through a pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write indexes mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // For type 0 entries, wParam carries the window message and the hwnd
                            // field carries the virtual key, matching DetectedKeys' parameters.
                            DetectedKeys(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        // readAddr wraps at MAX_PROG_STEP, the ring length.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            ClickKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                          hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                          hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                          
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        // Uses the same wrap as hookFIFO.
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }

        }
        #endregion
    }
}

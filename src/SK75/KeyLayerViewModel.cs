/*
 * Lets the user pick which physical key the selected layer slot uses, whether it is enabled, and
 * whether it fires on key release. OPEN copies the slot from NavigationViewModel.layer_key, tells
 * the device to start hook mode, installs a keyboard Hook and wakes a worker thread. That thread
 * drains the hook's two FIFOs and routes each entry to KeyboardHook or MouseHook, which retarget
 * _layerKey and light the pressed key in FullKeyProgViewModel.pkb. SAVE removes the hook and
 * queues all four slots in the device's send ring, and unloading removes the hook and tells the
 * device to end hook mode.
 */
#region

using System;
using System.Threading;
using System.Windows;
using RenraDex.Helpers;

#endregion

namespace RenraDex.Keyboard.SK75
{
    public class KeyLayerViewModel : ViewModelBase
    {
        #region  单例模式

        private static KeyLayerViewModel _instance;

        /// <summary>
        /// Created on first read when unset; assigning replaces the shared instance that other view
        /// models reach through this property.
        /// </summary>
        public static KeyLayerViewModel Instance
        {
            get
            {
                if (_instance == null) _instance = new KeyLayerViewModel();
                return _instance;
            }
            set => _instance = value;
        }

        #endregion

        #region 构造函数

        public KeyLayerViewModel()
        {
        }

        #endregion

        #region 属性

        /// <summary>
        /// When true, both hook handlers ignore every event even though the hook and the worker
        /// thread keep running.
        /// </summary>
        public bool IsHookStop { get; set; }

        public string DesContent
        {
            get => _desContent;
            set
            {
                _desContent = value;
                OnPropertyChanged(nameof(DesContent));
            }
        }

        /// <summary>
        /// Reads and writes the byte flag of the slot being edited: any nonzero byte reads as true,
        /// and the setter stores 1 or 0. Changes stay in _layerKey until SAVE copies it back into
        /// layer_key.
        /// </summary>
        public bool IsActiced
        {
            get => Convert.ToBoolean(_layerKey.is_actived);
            set
            {
                _layerKey.is_actived = Convert.ToByte(value);
                OnPropertyChanged(nameof(IsActiced));
            }
        }

        /// <summary>
        /// Same byte-to-bool mapping as IsActiced, over the slot's is_up_trig flag, which SAVE
        /// sends as the fourth byte of that slot's group.
        /// </summary>
        public bool IsKeyUpTrig
        {
            get => Convert.ToBoolean(_layerKey.is_up_trig);
            set
            {
                _layerKey.is_up_trig = Convert.ToByte(value);
                OnPropertyChanged(nameof(IsKeyUpTrig));
            }
        }

        #endregion

        #region 绑定命令

        /// <summary>
        /// Every load runs the OPEN path, so the slot is reread and a new hook installed each time
        /// the page appears.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Dropping the hook stops dispatch, because the worker copies this field each pass and
            // skips both FIFOs when it is null.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // The device is told to end hook mode only when a connection is selected and has a HID
            // device, the same test OPEN uses before HOOK_OP_CMD.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// Parses the command text case-insensitively, so "open" and "OPEN" both work; text that
        /// names no KeyLayerPageCmd member makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((KeyLayerPageCmd) Enum.Parse(typeof(KeyLayerPageCmd), (string) parameter, true))
            {
                case KeyLayerPageCmd.OPEN:
                {
                    // Selects one of the four layer_key slots by cur_layer_key_index; from here on
                    // only _layerKey is edited, and SAVE writes it back.
                    _layerKey = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];

                    // Both flags read through _layerKey, which was replaced without going through
                    // their setters, so the bindings must be told to refresh.
                    OnPropertyChanged(nameof(IsActiced));
                    OnPropertyChanged(nameof(IsKeyUpTrig));

                    DesContent = KeyList.keyStr[_layerKey.row, _layerKey.col].ToString();

                    if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();

                    // The worker thread is created once per instance and reused by every later
                    // OPEN.
                    if (tKeyboard == null) CreateKeyboardThread();

                    // A new Hook is made on every OPEN; UnloadedCmd, SAVE and CLOSE each clear it
                    // and set the field to null.
                    hook = new Hook(HookMode.KB);

                    // Releases the worker from WaitOne. Nothing in this class resets the event, so
                    // after the first OPEN the thread polls every millisecond.
                    mrKeyboard.Set();
                    IsEnabled = true;
                    break;
                }
                case KeyLayerPageCmd.SAVE:
                {
                    // The hook is dropped before saving so no key event can move _layerKey.row or
                    // col while the slots are being written.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    SaveCmd();
                    break;
                }
                case KeyLayerPageCmd.CLOSE:
                {
                    // CLOSE drops the hook without saving; edits left in _layerKey are replaced
                    // when the next OPEN reloads the slot.
                    IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    break;
                }
            }
        }

        #endregion

        #region 变量

        private string _desContent;

        #region

        /// <summary>
        /// The worker thread reads this field once per pass; a null here makes it skip both FIFOs.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Working copy of the slot being edited, holding is_actived, row, col and is_up_trig.
        /// </summary>
        private layer_key_t _layerKey;

        private Thread tKeyboard;
        /// <summary>
        /// Gate for the worker thread: created unsignaled together with the thread and set on OPEN.
        /// </summary>
        private ManualResetEvent mrKeyboard;

        #endregion

        #endregion

        #region 方法

        /// <summary>
        /// Handles one hookFIFO entry: the entry's wParam field arrives as nCode and is compared to
        /// the key-down and key-up messages, and its hwnd field arrives as wParam and is used as
        /// the key code. Runs on the worker thread, so pkb is touched only through the Dispatcher.
        /// </summary>
        private void KeyboardHook(int nCode, int wParam)
        {
            if (IsActiced && !IsHookStop)
                if (nCode == Hook.WM_KEYDOWN || nCode == Hook.WM_SYSKEYDOWN)
                {
                    // Only the low byte of the key code indexes VK_TO_INDEX, whose two columns
                    // give the key's physical row and col.
                    var row = KeyList.VK_TO_INDEX[wParam & 0xFF, 0];
                    var col = KeyList.VK_TO_INDEX[wParam & 0xFF, 1];

                    // EnterDetected gets the full key code and may rewrite row and col before the
                    // physical-key check.
                    KeyList.EnterDetected(wParam, ref row, ref col);

                    // Positions that are not physical keys are ignored, so the layer key is only
                    // ever set to a real key.
                    if (KeyList.IsPhyKey(row, col))
                    {
                        _layerKey.row = row;
                        _layerKey.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        // Dispatcher.Invoke blocks the worker until the UI thread has set the
                        // highlight.
                        Application.Current.Dispatcher.Invoke(() => FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true);
                    }
                }
                else if (nCode == Hook.WM_KEYUP || nCode == Hook.WM_SYSKEYUP)
                {
                    var row = KeyList.VK_TO_INDEX[wParam & 0xFF, 0];
                    var col = KeyList.VK_TO_INDEX[wParam & 0xFF, 1];

                    KeyList.EnterDetected(wParam, ref row, ref col);

                    if (KeyList.IsPhyKey(row, col)) 
                        Application.Current.Dispatcher.Invoke(() => FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false);
                }
        }

        /// <summary>
        /// Handles one clickKeyboardFIFO entry, which already carries a physical row and col: state
        /// 1 selects that key as the layer key and highlights it, and any other state clears the
        /// highlight.
        /// </summary>
        private void MouseHook(byte type, byte _row, byte _col)
        {
            var row = _row;
            var col = _col;
            if (IsActiced && !IsHookStop)
                if (type == 1)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        _layerKey.row = row;
                        _layerKey.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        Application.Current.Dispatcher.Invoke(() => FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true);
                    }
                }
                else
                {
                    if (KeyList.IsPhyKey(row, col)) Application.Current.Dispatcher.Invoke(() => FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false);
                }
        }

        /// <summary>
        /// The gate is created closed before the thread starts, so KeyboardProcess blocks in
        /// WaitOne until OPEN sets it.
        /// </summary>
        private void CreateKeyboardThread()
        {
            mrKeyboard = new ManualResetEvent(false);
            tKeyboard = new Thread(KeyboardProcess);
            tKeyboard.Priority = ThreadPriority.BelowNormal;
            tKeyboard.Start();
        }


        /// <summary>
        /// Does nothing unless a connection is selected and has a HID device; otherwise it commits
        /// _layerKey to its slot and queues one packet carrying all four slots.
        /// </summary>
        private void SaveCmd()
        {
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Only when the edited slot is active, any other active slot on the same row and
                // col is cleared to 0,0,0, so no two active slots share a key. Example: saving
                // slot 1 at row 3, col 5 while slot 2 is active at 3,5 leaves slot 2 inactive at
                // 0,0.
                if (_layerKey.is_actived == 1)
                    for (var i = 0; i < 4; i++)
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index)
                        {
                            if (NavigationViewModel.Instance.layer_key[i].is_actived == 1 &&
                                NavigationViewModel.Instance.layer_key[i].row == _layerKey.row &&
                                NavigationViewModel.Instance.layer_key[i].col == _layerKey.col)
                            {
                                NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                                NavigationViewModel.Instance.layer_key[i].row = 0;
                                NavigationViewModel.Instance.layer_key[i].col = 0;
                            }
                        }
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = _layerKey;

                // Raises the "FullKey" change on FullKeyProgViewModel once the slot has been
                // written.
                FullKeyProgViewModel.Instance.OnPropertyChanged("FullKey");

                // 设置成组按键
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0C;

                // Each slot fills four bytes from 2 + i * 4 in the order active, row, col,
                // up-trigger; slot 2, for instance, fills bytes 10 to 13, so bytes 2 to 17 are
                // used after the two header bytes.
                for (var i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }

                //发送数据
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // Advancing writeAddr after the row is filled is what queues it; the modulo wraps
                // the 512-row ring, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Worker loop: it waits on the gate, then each pass takes at most one entry from each FIFO
        /// and sleeps 1 ms. A FIFO is empty when its readAddr equals its writeAddr.
        /// </summary>
        private void KeyboardProcess()
        {
            while (true)
            {
                mrKeyboard.WaitOne();
                // The field is copied once so a hook cleared on the UI thread during a pass cannot
                // turn null between the checks below.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            KeyboardHook(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        else
                            while (true)
                            {
                            }
                        // readAddr moves past the handled entry and wraps to 0 after MAX_PROG_STEP
                        // - 1.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                            MouseHook(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        else
                            while (true)
                            {
                            }
                        // The click FIFO wraps at the same MAX_PROG_STEP bound as hookFIFO.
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

/*
 * Lets the user choose which physical key triggers the layer slot at
 * FullKeyProgViewModel.cur_layer_key_index, then queues that choice to the connected device. OPEN
 * copies the slot into layerKey, sends HOOK_OP_CMD to the device, starts a single polling thread
 * the first time and installs a keyboard Hook. The thread drains the Hook's hookFIFO and
 * clickKeyboardFIFO into KeyBoardHook and MouseHook, which rewrite layerKey and set key-down flags
 * in pkb. SAVE drops the hook and calls StepSend, which writes layerKey back to the shared
 * layer_key table and queues a report. Unloading drops the hook and sends HOOK_ED_CMD, the
 * counterpart of HOOK_OP_CMD.
 */
using System;
using System.Threading;
using System.Windows;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.IFDNL68
{
    public class KeyLayerViewModel : ViewModelBase
    {
        private static KeyLayerViewModel _Instance = null;
        /// <summary>
        /// Built lazily on the first get; the setter replaces the shared instance outright.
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
            set { _Instance = value; }
        }

        public KeyLayerViewModel() : base() { }

        /// <summary>
        /// When true, KeyBoardHook and MouseHook ignore every event, but the polling thread still
        /// advances both FIFOs, so those events are dropped rather than deferred.
        /// </summary>
        private bool _IsHookStop = false;
        public bool IsHookStop
        {
            get { return _IsHookStop; }
            set { _IsHookStop = value; }
        }

        private string _DesContent;
        public string DesContent
        {
            get { return _DesContent; }
            set
            {
                _DesContent = value;
                Refresh(nameof(DesContent));
            }
        }
        /// <summary>
        /// Any nonzero is_actived reads as true, and setting it writes exactly 1 or 0. While it is
        /// false, both hook handlers ignore input, so layerKey keeps the row and col it was loaded
        /// with.
        /// </summary>
        public bool IsActiced//是否需要激活中间层
        {
            get { return Convert.ToBoolean(layerKey.is_actived); }
            set
            {
                layerKey.is_actived = Convert.ToByte(value);
                Refresh(nameof(IsActiced));
            }
        }

        public Hook hook;
        /// <summary>
        /// Working copy of the slot being edited: the hook handlers change its row and col, and
        /// StepSend writes it into layer_key on SAVE. Its row is one less than the matching index
        /// into keyStr and pkb.
        /// </summary>
        layer_key_t layerKey;

        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Tears down in this order: the hook, then the device command, then the on-screen key-down
        /// state. The device call is skipped when conn_index is -1 or the connection entry has no
        /// hidDev.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// parameter must be a string that names a KeyLayerPageCmd, matched case-insensitively; any
        /// other value makes the cast or Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            KeyLayerPageCmd cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);

            switch (cmd)
            {
                case KeyLayerPageCmd.OPEN: //打开这个层的视图
                    layerKey = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    Refresh(nameof(IsActiced));
                    // Row is stored one lower than keyStr's index, so it is raised by one here;
                    // for example, a stored row 2, col 5 shows keyStr[3, 5].
                    DesContent = KeyList.keyStr[layerKey.row + 1, layerKey.col].ToString();
                    //进入覆盖的按键页面，避免此时发出的VK值被当作键盘的值响应
                    if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();

                    // The thread is created once per instance and reused on every later opening;
                    // later OPENs only swap in a new Hook.
                    if (thread == null)//若没有创建则创建线程
                        EnterThread();

                    // The hook is created before the event is set, so the thread's first pass
                    // finds it. Nothing in this file resets threadSignal, so after the first OPEN
                    // the thread polls every millisecond even while hook is null.
                    hook = new Hook(HookMode.KB);
                    threadSignal.Set();//让线程继续执行

                    IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    // Dropping the hook first means the polling thread finds no hook on its next
                    // pass, so layerKey stops changing before StepSend copies it.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    StepSend(); //数据下发
                    break;
                case KeyLayerPageCmd.CLOSE:
                    IsEnabled = false;

                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on the polling thread. The low byte of hwnd indexes VK_TO_INDEX to get a row and a
        /// column, which EnterDetected can adjust through ref; only pairs that IsPhyKey accepts are
        /// used.
        /// </summary>
        private void KeyBoardHook(int wParam, int hwnd)
        {
            if (IsActiced && !IsHookStop)
            {
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    byte Row, Col;
                    Row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                    Col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                    KeyList.EnterDetected(hwnd, ref Row, ref Col);

                    if (KeyList.IsPhyKey(Row, Col))
                    {
                        // Row from the table is the keyStr/pkb index, and layerKey keeps it one
                        // lower; for example, Row 3 is saved as 2.
                        layerKey.row = (byte)(Row - 1);
                        layerKey.col = Col;
                        DesContent = KeyList.keyStr[Row, Col].ToString();
                        // The pkb flag is changed through the dispatcher so that it happens on the
                        // UI thread and not on this polling thread.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[Row, Col].IsKeyDown = true;
                        }));
                    }                               
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    byte Row, Col;
                    Row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                    Col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                    KeyList.EnterDetected(hwnd, ref Row, ref Col);

                    // Key-up only clears the highlight; the chosen layer key stays as the last
                    // key-down set it.
                    if (KeyList.IsPhyKey(Row, Col))
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                           FullKeyProgViewModel.Instance.pkb[Row, Col].IsKeyDown = false;
                        }));
                }
            }
        }

        /// <summary>
        /// Handles clickKeyboardFIFO entries. Type 1 selects and highlights the key the same way a
        /// key-down does, and any other type only clears the highlight. row and col are already
        /// keyStr/pkb indexes, so row is stored one lower.
        /// </summary>
        void MouseHook(byte type, byte row, byte col)
        {
            if (IsActiced && !IsHookStop)
            {
                if (type == 1)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        layerKey.row = (byte)(row - 1);
                        layerKey.col = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }));
                    }
                }
                else
                {
                    if (KeyList.IsPhyKey(row, col))
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        }));
                }
            }
        }

        /// <summary>
        /// EnterThread creates thread and threadSignal together; OPEN checks thread so that it
        /// creates them only once.
        /// </summary>
        Thread thread = null;
        ManualResetEvent threadSignal;
        /// <summary>
        /// The event starts unset, so EnterProcess blocks until OPEN sets it. The thread runs at
        /// BelowNormal priority.
        /// </summary>
        private void EnterThread()
        {
            threadSignal = new ManualResetEvent(false);
            thread = new Thread(EnterProcess);
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Start();
        }

        /// <summary>
        /// Does nothing when there is no connection (conn_index is -1) or it has no device.
        /// Otherwise it lowers EnabledLevel and queues one report.
        /// </summary>
        private void StepSend()
        {
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // This pass runs only when the edited slot is active. Any other active slot among
                // the four that holds the same row and col is cleared to inactive with row 0 and
                // col 0, so no two active slots share a key. For example, editing slot 0 to row 2,
                // col 5 clears slot 3 if slot 3 is active at row 2, col 5.
                if (layerKey.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                        if (i != FullKeyProgViewModel.Instance.cur_layer_key_index && NavigationViewModel.Instance.layer_key[i].is_actived == 1 && NavigationViewModel.Instance.layer_key[i].row == layerKey.row
                           && NavigationViewModel.Instance.layer_key[i].col == layerKey.col)
                        {
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                }

                // layerKey is written back only after the conflict pass. LayerKeyText is then
                // refreshed so that its bindings show the new assignment.
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = layerKey;
                FullKeyProgViewModel.Instance.Refresh(nameof(FullKeyProgViewModel.Instance.LayerKeyText));

                // Bytes 0 and 1 of the current sendBuf row get the fixed values 8 and 12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 12;

                // All four slots are sent, each as is_actived, row and col at offsets 2+4i, 3+4i
                // and 4+4i. For example, slot 1 fills bytes 6, 7 and 8, and slot 3 fills bytes 14,
                // 15 and 16. Bytes 5, 9 and 13 are not written here.
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                }
                // Moves on to the next sendBuf row; the modulo wraps the index at 512, so 511
                // becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Each pass waits on threadSignal, handles at most one entry from hookFIFO and one from
        /// clickKeyboardFIFO, then sleeps for 1 ms.
        /// </summary>
        private void EnterProcess()
        {
            while (true)
            {
                threadSignal.WaitOne();

                // A local copy is used so that if the UI thread sets hook to null during a pass,
                // the rest of that pass still works on the same object.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A FIFO is empty when readAddr equals writeAddr. Only type 0 entries are
                    // dispatched.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            KeyBoardHook(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        else
                            while (true) { };//出错死循环，让开发者查询错误
                        // readAddr wraps modulo MAX_PROG_STEP, so the value MAX_PROG_STEP - 1
                        // advances to 0.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr) //取数
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                            MouseHook(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        else
                            while (true) { };//出错死循环，让开发者查询错误
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }
    }
}

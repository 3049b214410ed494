/*
 * Lets the user choose which physical key a layer slot is bound to, either by pressing the key on
 * the keyboard or by clicking it on the on-screen layout, and then writes all four layer slots to
 * the connected device. OPEN copies the current slot from NavigationViewModel.layer_key into
 * temp_layer_key, switches the device into hook mode and starts a below-normal-priority worker
 * thread. That worker drains the Hook's two ring buffers into KeyboardToCode and ClickMouseToCode,
 * which update temp_layer_key and light keys on the UI thread. SAVE releases the hook and calls
 * EditedComplete, which queues one packet in the device's send ring. Unloaded releases the hook
 * and sends the hook-end command.
 */
using RenraDex.Keyboard.XKL68;
using System.Windows;
using System;
using System.Threading;

namespace RenraDex.Keyboard.XKL68
{
    public class KeyLayerViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for the shared instance, created on the first read of Instance; the setter
        /// can replace it.
        /// </summary>
        private static KeyLayerViewModel _instance;
        /// <summary>
        /// If this flag is set, or IsActiced is false, both input handlers ignore every event.
        /// </summary>
        private bool _isHookStop;                   //用于宏录制过程中,暂停宏录制
        private string _DesContent;
        /// <summary>
        /// Current keyboard hook. SAVE, CLOSE and Unloaded clear it and set it to null, and the
        /// worker stops reading FIFOs once it sees null on its next pass.
        /// </summary>
        public Hook hook = null;
        /// <summary>
        /// Working copy of the slot being edited. Its row is stored one lower than the row index
        /// used by the KeyList tables, so keyStr is read at row + 1.
        /// </summary>
        layer_key_t temp_layer_key;
        /// <summary>
        /// Created once per instance by thread_hook_init and never replaced afterwards.
        /// </summary>
        Thread thread_hook;
        /// <summary>
        /// The worker waits on this gate. Because it is a ManualResetEvent, once OPEN sets it every
        /// wait passes, and the worker loops about once per millisecond.
        /// </summary>
        ManualResetEvent write_flag;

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
        public KeyLayerViewModel()
        {
        }
        public bool IsHookStop
        {
            get
            {
                return _isHookStop;
            }
            set
            {
                _isHookStop = value;
            }
        }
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
        /// Exposes the slot's byte flag as a bool. Any nonzero byte reads as true, and writing
        /// stores 1 or 0, which matches EditedComplete's comparison against 1.
        /// </summary>
        public bool IsActiced
        {
            get 
            { 
                return Convert.ToBoolean(temp_layer_key.is_actived); 
            }
            set 
            {
                temp_layer_key.is_actived = Convert.ToByte(value);
                RaisePropertyChanged("IsActiced");
            }
        }
        /// <summary>
        /// Same byte-to-bool mapping as IsActiced, applied to the slot's key-up trigger flag.
        /// </summary>
        public bool IsKeyUpTrig
        {
            get
            {
                return Convert.ToBoolean(temp_layer_key.is_up_trig);
            }
            set
            {
                temp_layer_key.is_up_trig = Convert.ToByte(value);
                RaisePropertyChanged("IsKeyUpTrig");
            }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            // Page load runs the same path as the OPEN command.
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // The hook is released before the device is told to leave hook mode. Key-down
            // highlights are then cleared so that no key stays lit after leaving the page.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if ((NavigationViewModel.Instance.conn_index != -1) &&
                (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a KeyLayerPageCmd member, matched
            // case-insensitively. Any other name makes Enum.Parse throw, and a non-string makes
            // the cast throw.
            KeyLayerPageCmd cmd = (KeyLayerPageCmd)Enum.Parse(typeof(KeyLayerPageCmd), (string)parameter, true);
            switch (cmd)
            {
                case KeyLayerPageCmd.OPEN:
                    /*temp_layer_key作为本页基础结构体,页面一开始需要先用最新已生效内容刷新*/
                    temp_layer_key = NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index];
                    RaisePropertyChanged("IsActiced");
                    RaisePropertyChanged("IsKeyUpTrig");
                    // The stored row is one lower than the table row, hence row + 1. For example,
                    // a slot saved with row 2 shows keyStr[3, col].
                    DesContent = KeyList.keyStr[temp_layer_key.row + 1,temp_layer_key.col].ToString();
                    /* 同步开启HOOK模式 */
                    if ((NavigationViewModel.Instance.conn_index != -1) &&
                        (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    /* 开进程监控 */
                    if (thread_hook == null)
                    {
                        // Only the first OPEN creates the thread and its event, so write_flag
                        // always exists before the Set below.
                        thread_hook_init();
                    }
                    // A new KB-mode hook is made on each OPEN. The worker picks it up because it
                    // rereads this field on every pass.
                    hook = new Hook(HookMode.KB);
                    write_flag.Set();
                    IsEnabled = true;
                    break;
                case KeyLayerPageCmd.SAVE:
                    /* 释放HOOK */
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    // The hook is dropped first so that no further key events can change
                    // temp_layer_key while it is being written out.
                    EditedComplete();
                    break;
                case KeyLayerPageCmd.CLOSE:
                    // CLOSE writes nothing back, so the next OPEN reloads the saved slot and the
                    // edits are discarded.
                    IsEnabled = false;
                    /* 释放HOOK */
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
        /// Handles one keyboard hook entry, where param1 is the message code and param2 the key
        /// code. The press codes 0x100 and 0x104 rebind the slot to that key and light it; the
        /// release codes 0x101 and 0x105 only clear the highlight.
        /// </summary>
        private void KeyboardToCode(int param1,int param2)
        {
            /* 监测USB键盘发送过来的按键代码 */
            if (IsActiced && !IsHookStop)
            {
                if (param1 == 0x100 || param1 == 0x104)
                {
                    // Only the low byte of the key code indexes VK_TO_INDEX, giving a table row
                    // and column. EnterDetected may rewrite both through ref, and then IsPhyKey
                    // filters out keys the layout lacks.
                    byte row = KeyList.VK_TO_INDEX[param2 & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[param2 & 0xff, 1];
                    KeyList.EnterDetected(param2, ref row, ref col);
                    if (KeyList.IsPhyKey(row, col))
                    {
                        // Stored one lower than the table row; a key at table row 3 is saved as
                        // row 2.
                        temp_layer_key.row = (byte)(row - 1);
                        temp_layer_key.col = col;
                        DesContent = KeyList.keyStr[row,col].ToString();
                        // This runs on the worker thread, so the highlight is set through the
                        // dispatcher. Invoke blocks the worker until the UI thread has applied it.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }));
                    }
                }
                else if (param1 == 0x101 || param1 == 0x105)
                {
                    byte row = KeyList.VK_TO_INDEX[param2 & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[param2 & 0xff, 1];
                    KeyList.EnterDetected(param2, ref row, ref col);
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
        /// Works like KeyboardToCode but for clicks on the on-screen layout, where row and col
        /// already arrive in table form. State 1 is a press that rebinds and lights the key; any
        /// other state is a release.
        /// </summary>
        private void ClickMouseToCode(byte state,byte row,byte col)
        {
            /* 监测MouseClick发送过来的按键代码 */
            if (IsActiced && !IsHookStop)
            {
                if (state == 1)
                {
                    if (KeyList.IsPhyKey(row, col))
                    {
                        temp_layer_key.row = (byte)(row - 1);
                        temp_layer_key.col = col;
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
        private void thread_hook_init()
        {
            // The event starts unset, so the worker blocks until OPEN signals it.
            write_flag = new ManualResetEvent(false);
            thread_hook = new Thread(thread_hook_job);
            thread_hook.Priority = ThreadPriority.BelowNormal;    //比普通低一级优先级
            thread_hook.Start();
        }
        /// <summary>
        /// Commits temp_layer_key only while a device is connected. It then sends all four slots,
        /// not just the edited one, so the device receives the whole table in one packet.
        /// </summary>
        private void EditedComplete()
        {
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Keeps each key bound to at most one active layer. Any other active slot with the
                // same row and col is switched off and zeroed before this slot is stored.
                if (temp_layer_key.is_actived == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if ((i != FullKeyProgViewModel.Instance.cur_layer_key_index) &&
                            (NavigationViewModel.Instance.layer_key[i].is_actived == 1) &&
                            (NavigationViewModel.Instance.layer_key[i].row == temp_layer_key.row) &&
                            (NavigationViewModel.Instance.layer_key[i].col == temp_layer_key.col))
                        {
                            /* 如果别的层有重复的宏键,则要取消掉 */
                            NavigationViewModel.Instance.layer_key[i].is_actived = 0;
                            NavigationViewModel.Instance.layer_key[i].row = 0;
                            NavigationViewModel.Instance.layer_key[i].col = 0;
                        }
                    }
                }
                NavigationViewModel.Instance.layer_key[FullKeyProgViewModel.Instance.cur_layer_key_index] = temp_layer_key;
                FullKeyProgViewModel.Instance.RaisePropertyChanged("layer_key");
                // The packet is written into the row at writeAddr of the 512-row send ring; bytes
                // 0 and 1 form the command header.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0c;
                // Each slot takes four bytes starting at offset 2 + i*4, in the order active flag,
                // row, col, key-up flag. For example, slot 2 fills bytes 10 to 13.
                for (int i = 0; i < 4; i++)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_actived;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3 + i * 4] = NavigationViewModel.Instance.layer_key[i].row;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4 + i * 4] = NavigationViewModel.Instance.layer_key[i].col;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5 + i * 4] = NavigationViewModel.Instance.layer_key[i].is_up_trig;
                }
                // Advancing writeAddr publishes the packet, and the modulo wraps 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Worker loop: once write_flag is set, each pass takes at most one entry from each of the
        /// hook's two ring buffers and then sleeps 1 ms.
        /// </summary>
        private void thread_hook_job()
        {
            while (true)
            {
                write_flag.WaitOne();  //等待通知
                // A local copy is taken so that SAVE, CLOSE or Unloaded setting the field to null
                // mid-pass cannot change it between the checks and the reads below.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write positions mean the buffer is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // For keyboard entries, the wParam field carries the message code and
                            // the hwnd field carries the key code.
                            KeyboardToCode(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            { }
                        }
                        // The read position advances only after the entry has been handled, and it
                        // wraps at MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The click buffer is read in the same pass, so keyboard and click events are
                    // interleaved, one of each per pass.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            ClickMouseToCode(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true)
                            { }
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

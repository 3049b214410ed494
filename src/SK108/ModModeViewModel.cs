/*
 * Backs the page that reassigns what one physical key does: it can map it to another keyboard key,
 * to a mouse action, or to repeated "hot" output at an interval. OPEN clones the stored setting
 * for the selected key into curKeyModKey and shows its description. A background thread then polls
 * a keyboard Hook's two FIFOs, and each captured key press overwrites curKeyModKey. ModMouseCmd
 * replaces it with a mouse action instead. SAVE writes the edited setting back into the shared key
 * table and queues one 20-byte record in the connected device's send ring buffer.
 */
using System;
using Helpers;
using System.Windows;
using System.Threading;

namespace RenraDex.Keyboard.SK108
{
    /// <summary>
    /// 按键修改模式页面ViewModel
    /// </summary>
    public class ModModeViewModel : ViewModelBase
    {
        /// <summary>
        /// 单例化资源管理对象
        /// </summary>
        private static ModModeViewModel instance = null;
        /// <summary>
        /// Lazily creates the shared instance on first read; the setter lets other code replace it,
        /// and the next read then returns that object.
        /// </summary>
        public static ModModeViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new ModModeViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// When true, both hook parsers drop events, though the worker thread still advances the
        /// FIFO read index, so those events are consumed rather than deferred.
        /// </summary>
        private bool _IsHookStop;
        private string _DesContent;
        private bool _IsHot;
        private UInt16 _Interval;
        public Hook hook;
        private RelayCommand _ModMouseCmd;
        /// <summary>
        /// Working copy of the selected key's setting; edits land here and reach the stored table
        /// only in save_and_send.
        /// </summary>
        ModKey curKeyModKey;
        /// <summary>
        /// Created once per instance by hookHandleInit and reused on every later OPEN, because OPEN
        /// starts it only while this field is null.
        /// </summary>
        private Thread hookHandleThread;
        /// <summary>
        /// Set in OPEN and reset nowhere in this class, so after the first OPEN the worker's
        /// WaitOne returns at once and the loop polls about every millisecond.
        /// </summary>
        private ManualResetEvent hookHandleTriger;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ModModeViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// Plain field access with no change notification, so bindings do not see updates.
        /// </summary>
        public bool IsHookStop { get => _IsHookStop; set => _IsHookStop = value; }
        public string DesContent
        {
            get
            {
                return _DesContent;
            }

            set
            {
                _DesContent = value;
                OnPropertyChanged("DesContent");
            }
        }
        public bool IsHot
        {
            get
            {
                return _IsHot;
            }

            // Every assignment of true resets Interval to 24, which discards any earlier interval;
            // OPEN assigns the stored interval only after this.
            set
            {
                _IsHot = value;
                if (_IsHot == true)
                {
                    Interval = 24;

                }
                OnPropertyChanged("IsHot");
            }
        }
        public ushort Interval
        {
            get
            {
                return _Interval;
            }

            set
            {
                _Interval = value;
                OnPropertyChanged("Interval");
            }
        }

        /// <summary>
        /// 界面Loaded
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Routes through PageCmd so loading the page runs the same OPEN path as an explicit
            // "OPEN" command.
            PageCmd.Execute("OPEN");            // spead message to initialize page
        }

        /// <summary>
        /// 界面关闭时执行
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Drops the capture hook first so the worker thread finds null on its next pass and
            // stops reading events.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // A conn_index of -1 means no device is connected, so the HOOK_ED_CMD device call is
            // sent only for a live connection; it pairs with HOOK_OP_CMD in OPEN.
            if (NavigationViewModel.Instance.conn_index != (-1))
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            // Assigned only when set, because assigning true would also reset Interval; assigning
            // false just raises the notification.
            if (IsHot)
                IsHot = false;
            FullKeyProgViewModel.Instance.KeyDownClear();       // KeyDown clear

        }

        /// <summary>
        /// 页面打开
        /// </summary>
        /// <param name="parameter">
        /// OPEN        进入界面
        /// SAVE        保存设置
        /// CLOSE       关闭界面
        /// </param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" and "OPEN" both match; a string that is no member
            // of ModModePageCmd makes Enum.Parse throw.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))     // 枚举变量转换
            {
                case ModModePageCmd.OPEN:
                    {
                        // Clones the stored setting so that unsaved edits never touch the shared
                        // key table; CLOSE simply abandons the copy.
                        curKeyModKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                        if (curKeyModKey.type == 0)     // keyboard
                        {
                            DesContent = KeyList.keyStr[curKeyModKey.keyRow, curKeyModKey.keyCol].ToString();
                        }
                        else                            // mouse
                        {
                            // Mouse fields are checked in a fixed priority order: button, then
                            // wheel, then X, then Y. If all four are zero, DesContent keeps its
                            // previous text.
                            if (curKeyModKey.mouseButton != 0)
                            {
                                DesContent = KeyList.mouseStr[curKeyModKey.mouseButton];
                            }
                            else if (curKeyModKey.mouseWheel != 0)
                            {
                                // The wheel byte is read as signed, so 0x01 gives +1 and shows
                                // wheel up, while 0xFF gives -1 and shows wheel down, matching
                                // what ModMouseCmd_Execute stores.
                                if ((SByte)curKeyModKey.mouseWheel > 0)
                                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                                else
                                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                            else if (curKeyModKey.mouseX != 0)
                            {
                                // X is read as a signed 16-bit value: 0x0008 is +8 and shows
                                // right, while 0xFFF8 is -8 and shows left.
                                if ((short)curKeyModKey.mouseX > 0)
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                                else
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                            else if (curKeyModKey.mouseY != 0)
                            {
                                // Y uses the same signed reading, but positive means down: 0x0008
                                // shows down and 0xFFF8 (-8) shows up.
                                if ((short)curKeyModKey.mouseY > 0)
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                                else
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                        // Mode 2 is the hot mode. IsHot must be set before Interval, because its
                        // setter forces Interval to 24; the reverse order would overwrite the
                        // stored interval.
                        if (curKeyModKey.mode == 2)
                        {
                            IsHot = true;
                            Interval = curKeyModKey.interval;
                        }
                        else
                        {
                            IsHot = false;
                        }
                        // Indexes fastConnList with conn_index before any hook exists, and tells
                        // the device to enter its hook state.
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        // The worker must exist before the trigger is set, because hookHandleInit
                        // is what creates hookHandleTriger.
                        if (hookHandleThread == null)
                            hookHandleInit();
                        // A new hook with fresh FIFOs is created each time the page opens; the
                        // worker tolerates the short gap while this.hook is still null.
                        hook = new Hook(HookMode.KB);
                        hookHandleTriger.Set();
                        IsEnabled = true;

                        break;
                    }
                case ModModePageCmd.SAVE:
                    {
                       
                        // Clears the hook before saving so that key presses captured from now on
                        // cannot alter curKeyModKey through the worker.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                        save_and_send();
                        if (FullKeyProgViewModel.Instance.curKey != null)
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        break;
                    }
                case ModModePageCmd.CLOSE:
                    {
                        // Abandons the edit: curKeyModKey is left as it is and nothing is written
                        // to the key table or the device.
                        IsEnabled = false;
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                        if (FullKeyProgViewModel.Instance.curKey != null)
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        break;
                    }
            }

        }

        public RelayCommand ModMouseCmd
        {
            get
            {
                return _ModMouseCmd;
            }

            set
            {
                _ModMouseCmd = value;
            }
        }
        public void ModMouseCmd_Execute(object parameter)
        {
            // Resets every mouse field before setting one, so the stored setting holds exactly one
            // mouse action. keyRow and keyCol are kept, but type 1 marks them unused. An
            // unrecognised parameter leaves all mouse fields zero and DesContent unchanged.
            curKeyModKey.type = 1;
            curKeyModKey.mouseButton = 0;
            curKeyModKey.mouseWheel = 0;
            curKeyModKey.mouseY = 0;
            curKeyModKey.mouseX = 0;
            switch (parameter.ToString())
            {
                case "left_click":
                    {
                        // Button values are bit flags (0x01, 0x02, 0x04), and they also index
                        // mouseStr directly, while the wheel and move cases use named indices.
                        curKeyModKey.mouseButton = 0x01;
                        DesContent = KeyList.mouseStr[curKeyModKey.mouseButton];
                        break;
                    }
                case "right_click":
                    {
                        curKeyModKey.mouseButton = 0x02;
                        DesContent = KeyList.mouseStr[curKeyModKey.mouseButton];
                        break;
                    }
                case "middle_click":
                    {
                        curKeyModKey.mouseButton = 0x04;
                        DesContent = KeyList.mouseStr[curKeyModKey.mouseButton];
                        break;
                    }
                case "wheel_up":
                    {
                        curKeyModKey.mouseWheel = 0x01;
                        DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                        break;
                    }
                case "wheel_down":
                    {
                        // 0xFF is the wheel byte for -1; OPEN reads it back through a signed cast
                        // as wheel down.
                        curKeyModKey.mouseWheel = 0xFF;
                        DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        break;
                    }
                case "mouse_up":
                    {
                        // 0xFFF8 is -8 as a 16-bit two's-complement value, so each move action is
                        // a step of 8 units; save_and_send splits it low byte first into bytes 12
                        // and 13.
                        curKeyModKey.mouseY = 0xFFF8;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        break;
                    }
                case "mouse_down":
                    {
                        curKeyModKey.mouseY = 0x0008;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        break;
                    }
                case "mouse_left":
                    {
                        curKeyModKey.mouseX = 0xFFF8;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        break;
                    }
                case "mouse_right":
                    {
                        curKeyModKey.mouseX = 0x0008;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                        break;
                    }
            }
        }
        /// <summary>
        /// 解析KeyDown消息
        /// </summary>
        private void hook_parseKeyDown(int wParam, int lParam)
        {
            // Runs on the worker thread. DesContent is set from here directly, but the on-screen
            // key state is changed through Dispatcher.Invoke, which blocks this thread until the
            // UI thread has run the delegate.
            if (IsHookStop == false)
            {
                // Only key-down messages change curKeyModKey; the key-up branch below only clears
                // the on-screen highlight.
                if (wParam == 0x0100 || wParam == 0x0104)           // WM_KEYDOWN / WM_SYSKEYDOWN
                {
                    byte _row;
                    byte _col;
                    // The low byte of lParam is looked up in VK_TO_INDEX to get a row and a
                    // column; 255 in either marks a key with no position, and such events are
                    // ignored.
                    _row = KeyList.VK_TO_INDEX[lParam & 0x00FF, 0];
                    _col = KeyList.VK_TO_INDEX[lParam & 0x00FF, 1];
                    if (_row != 255 && _col != 255)
                    {
                        curKeyModKey.type = 0;
                        // EnterDetected may rewrite _row and _col from the full lParam, so it runs
                        // before they are stored or used as indices.
                        KeyList.EnterDetected(lParam, ref _row, ref _col);
                        curKeyModKey.keyRow = _row;
                        curKeyModKey.keyCol = _col;
                        DesContent = KeyList.keyStr[_row, _col].ToString();
                        Application.Current.Dispatcher.Invoke((System.Windows.Threading.DispatcherOperationCallback)delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = true;
                            return null;
                        }, null);
                    }
                }
                else if (wParam == 0x0101 || wParam == 0x0105)      // WM_KEYUP / WM_SYSKEYUP
                {
                    byte _row;
                    byte _col;
                    _row = KeyList.VK_TO_INDEX[lParam & 0x00FF, 0];
                    _col = KeyList.VK_TO_INDEX[lParam & 0x00FF, 1];
                    if (_row != 255 && _col != 255)
                    {
                        // The same adjustment as on key-down is applied here, so the key-up clears
                        // the same cell that the key-down highlighted.
                        KeyList.EnterDetected(lParam, ref _row, ref _col);
                        Application.Current.Dispatcher.Invoke((System.Windows.Threading.DispatcherOperationCallback)delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = false;
                            return null;
                        }, null);
                    }
                }
            }
        }
        /// <summary>
        /// 解析ClickKeyboard消息
        /// </summary>
        private void hook_parseClickKB(byte state, byte _row, byte _col)
        {
            // Handles clicks on the on-screen keyboard, which already arrive as row and column, so
            // no virtual-key lookup is needed. A state of 1 selects the key and highlights it; any
            // other state only clears the highlight.
            if (IsHookStop == false)
            {
                if (state == 1)
                {
                    curKeyModKey.type = 0;
                    curKeyModKey.keyRow = _row;
                    curKeyModKey.keyCol = _col;
                    DesContent = KeyList.keyStr[_row, _col].ToString();
                    Application.Current.Dispatcher.Invoke((System.Windows.Threading.DispatcherOperationCallback)delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = true;
                        return null;
                    }, null);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke((System.Windows.Threading.DispatcherOperationCallback)delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[_row, _col].IsKeyDown = false;
                        return null;
                    }, null);
                }
            }
        }
        /// <summary>
        /// The event starts unset, so the new thread blocks in WaitOne until OPEN calls Set.
        /// </summary>
        private void hookHandleInit()
        {
            hookHandleTriger = new ManualResetEvent(false);
            hookHandleThread = new Thread(new ThreadStart(hookHandle));
            hookHandleThread.Priority = ThreadPriority.BelowNormal;
            hookHandleThread.Start();
        }
        private void save_and_send()
        {

            // Does nothing when no device is connected, so the edit is neither stored nor sent.
            if (NavigationViewModel.Instance.conn_index != (-1))
            {
                // Lowers the main window's EnabledLevel before queuing the record; this method
                // does not raise it again.
                MainWindowViewModel.Instance.EnabledLevel--;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // Mode choice: hot gives 2 and carries the interval. Otherwise, a keyboard mapping
                // onto the key's own position gives 0 and anything else gives 1. Example: physical
                // key (2,3) mapped to keyboard key row 2, column 3 gives 0, while the same key
                // mapped to a mouse click gives 1.
                if (IsHot)
                {
                    curKeyModKey.mode = 2;
                    curKeyModKey.interval = Interval;
                }
                else
                {
                    if (curKeyModKey.keyCol == FullKeyProgViewModel.Instance.curPhyCol && curKeyModKey.keyRow == FullKeyProgViewModel.Instance.curPhyRow && curKeyModKey.type != 1)
                        curKeyModKey.mode = 0;            // 默认驱动模式
                    else
                        curKeyModKey.mode = 1;           // 自定义键功能模式
                }
                // The key's own mode is zeroed and its mod is replaced by curKeyModKey itself, so
                // the table now holds this working object.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = curKeyModKey;
                // Each record fills one row of the ring buffer at writeAddr. Bytes 0 and 1 are
                // fixed values, byte 2 is zero, bytes 3 and 4 are the physical row and column, and
                // bytes 18 and 19 hold the step count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                // Multi-byte values are written low byte first. For example, a step of 0x0123 puts
                // 0x23 in byte 18 and 0x01 in byte 19.
                UInt16 step = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(step >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] =
                FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] =
                FullKeyProgViewModel.Instance.curPhyRow;

                // The key's locked value is shifted into the high nibble of byte 5, and the low
                // nibble is zero.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] =
                    (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow,
                    FullKeyProgViewModel.Instance.curPhyCol].locked << 0x04) | 0x00);

                // Bytes 6 to 17 carry the new setting: type, target row and column, button, X and
                // Y as 16-bit pairs, wheel, mode, and a 16-bit interval.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curKeyModKey.type;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = curKeyModKey.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = curKeyModKey.keyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = curKeyModKey.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)curKeyModKey.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(curKeyModKey.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)curKeyModKey.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(curKeyModKey.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = curKeyModKey.mouseWheel;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = curKeyModKey.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)curKeyModKey.interval;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.
                data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(curKeyModKey.interval >> 8);
                // Advancing writeAddr publishes the record; the modulo wraps the 512-row ring, so
                // 511 goes to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Refreshes the on-screen key from the table that was just updated.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
        /// <summary>
        /// Worker loop: each pass takes at most one entry from each FIFO, then sleeps 1 ms, so a
        /// burst of events drains one per pass.
        /// </summary>
        private void hookHandle()
        {


            while (true)
            {
                hookHandleTriger.WaitOne();
                // Takes a local copy of the hook so that the UI thread can null or replace
                // this.hook mid-pass without this pass switching objects.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write indices mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's hwnd field is passed as the lParam argument;
                            // hook_parseKeyDown uses only its low byte for the lookup and hands
                            // the whole value to EnterDetected.
                            hook_parseKeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                           
                            while( true)
                            {

                            }
                        }
                        hook.hookFIFO.readAddr++;
                        // The read index wraps at MAX_PROG_STEP, the same bound the hook uses for
                        // its FIFO size.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            // State, row and column are passed straight from the click entry to
                            // hook_parseClickKB.
                            hook_parseClickKB(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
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
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The 1 ms sleep keeps the polling loop from spinning the thread, which also runs
                // at below-normal priority.
                Thread.Sleep(1);
            }
        }
    }
}

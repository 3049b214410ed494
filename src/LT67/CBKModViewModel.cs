/*
 * Drives the page that edits the modifier part of one combo-key entry and writes it to the
 * connected device. Opening the page clones the entry's ModKey into `mod`, shows its description,
 * asks the device to start key capture and installs a keyboard Hook. A single background thread
 * polls the hook's two FIFOs and feeds `Hook_KeyEvent` or `Hook_KeyDown`, which overwrite `mod`
 * with the pressed key and light the matching on-screen key through the UI dispatcher. Mouse
 * choices reach `mod` through `ModMouseCmd`. Saving copies `mod` and the trigger keys into
 * `cbkProg`, then queues three reports in the device's 512-slot send ring.
 */
using RenraDex.Keyboard.Class;
using System;
using RenraDex.Helpers;
using System.Threading;

namespace RenraDex.Keyboard.LT67
{
    /// <summary>
    /// 组合键（键盘修饰键自定义）模块
    /// </summary>
    public class CBKModViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for `Instance`; it is created on first read and can be replaced through
        /// the setter.
        /// </summary>
        private static CBKModViewModel _instance;

        //按键钩子
        public Hook hook;

        private RelayCommand _ModMouseCmd;

        //当前编辑的修饰键
        private ModKey mod;

        //按键获取线程
        private Thread myThread;

        //线程事件
        private ManualResetEvent mre;

        /// <summary>
        /// Hides the base class's `Instance`, so code that reaches this view model through a
        /// `ViewModelBase` reference gets the base member, not this one.
        /// </summary>
        public new static CBKModViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CBKModViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Only wires the mouse command. `mod`, the hook and the worker thread stay null until OPEN
        /// runs, so `ModMouseCmd` must not fire before the page has been opened.
        /// </summary>
        public CBKModViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        //按键是否使能
        private bool _IsHookStop;
        //按键是否使能
        public bool IsHookStop
        {
            // Read by both key handlers on the worker thread; while it is true, queued events are
            // still dequeued but are dropped without changing `mod` or the key highlights.
            get { return _IsHookStop; }
            set { _IsHookStop = value; }
        }

        //按键描述字符串
        private string _DesContent;
        //按键描述字符串
        public string DesContent
        {
            get { return _DesContent; }
            // Key handlers set this from the worker thread, so the change notification is raised
            // off the UI thread.
            set { _DesContent = value; OnPropertyChanged("DesContent"); }
        }

        // 循环(热键)-某个参数已修改
        private bool _IsHot;
        // 循环(热键)-某个参数已修改
        public bool IsHot
        {
            get { return _IsHot; }
            set
            {
                // Turning hot mode on always resets the interval, so any interval loaded from a
                // saved entry has to be assigned after IsHot.
                _IsHot = value;

                //设置为热键-强制时间间隔有值
                if (_IsHot)
                {
                    // For example, opening a mode-2 entry stored with interval 100 first sets
                    // Interval to 24 here, and OPEN's next line then restores 100.
                    Interval = 24;
                }
                OnPropertyChanged("IsHot");
            }
        }

        //组合键时间周期
        private ushort _Interval;
        //组合键时间周期
        public ushort Interval
        {
            get { return _Interval; }
            set { _Interval = value; OnPropertyChanged("Interval"); }
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page does nothing beyond the OPEN branch of PageCmd_Execute.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// 页面关闭
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            //修改按键释放
            if (hook != null)
            {
                // Releases the keyboard hook first; the worker thread copies `hook` into a local,
                // so once this is null it finds nothing more to poll.
                hook.HookClear();
                hook = null;
            }

            //停止设置
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Tells the device to end key capture, the counterpart of HOOK_OP_CMD sent in
                // OPEN, but only when a connection is selected and it has a HID device.
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }

            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
             // Clearing hot mode here does not touch Interval, because the setter only rewrites it
             // when the value becomes true.
             if (IsHot == true)
            {
                IsHot = false;
            }
            // Drops any key highlights left by key-down events whose key-up never arrived.
            ComboKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// 页面切换
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a ModModePageCmd member, compared
            // case-insensitively; any other value makes Enum.Parse throw, and a non-string makes
            // the cast throw.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                //打开编辑界面
                case ModModePageCmd.OPEN:
                    // Edits go to a clone, so the stored program entry changes only when SAVE runs
                    // UpdateCBKProg.
                    mod = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();

                    // Picks one description in a fixed order: keyboard key, then mouse button,
                    // wheel, X move and Y move. A mouse entry with all fields zero leaves
                    // DesContent at its previous text.
                    if (mod.type == 0)
                    {
                        DesContent = KeyList.keyStr[mod.keyRow,mod.keyCol].ToString();
                    }
                    else if (mod.mouseButton != 0)    //检索需要改变的值
                    {
                        DesContent = KeyList.mouseStr[mod.mouseButton];
                    }
                    else if (mod.mouseWheel != 0)
                    {
                        // The wheel is stored as an unsigned byte, so the sbyte cast gives the
                        // direction: 1 stays 1 for up, while 255 becomes -1 for down.
                        if ((sbyte)mod.mouseWheel > 0)
                        {
                            DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                        }
                        else
                        {
                            DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        }
                    }
                    else if (mod.mouseX != 0)
                    {
                        // Movement is stored as an unsigned 16-bit value; 65528 casts to -8 (left)
                        // and 8 stays positive (right).
                        if ((Int16)mod.mouseX > 0)
                        {
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                        }
                        else
                        {
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        }
                    }
                    else if (mod.mouseY != 0)
                    {
                        // Same signed reading as X: 65528 becomes -8 (up) and 8 (down).
                        if ((Int16)mod.mouseY > 0)
                        {
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        }
                        else
                        {
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        }
                    }

                    //热键
                    if (mod.mode == 2)
                    {
                        // This order matters: the IsHot setter forces Interval to 24, and the next
                        // line then replaces it with the saved interval.
                        IsHot = true;
                        Interval = mod.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }

                    //按键设置使能
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        // This branch indexes fastConnList with conn_index without first checking
                        // it against -1, unlike UnloadedCmd_Execute and SaveCBK.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }


                    // The worker thread and its event are created only on the first OPEN and are
                    // kept for every later open.
                    if (myThread == null)
                    {
                        StartThread();
                    }
                    // A fresh hook is made each time the page opens; SAVE, CLOSE and Unloaded null
                    // it again after HookClear.
                    hook = new Hook(HookMode.KB);

                    // Signals the worker thread. A ManualResetEvent stays signaled after Set, so
                    // every later WaitOne returns at once and the loop keeps polling every
                    // millisecond.
                    mre.Set();

                    IsEnabled = true;
                    break;
                case ModModePageCmd.SAVE:
                    // The hook is dropped before saving, so keystrokes that arrive during SaveCBK
                    // can no longer change `mod`.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    // Does nothing when no connection is selected, but the key is still deselected
                    // below.
                    SaveCBK();

                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }

                    break;
                case ModModePageCmd.CLOSE:
                    // Discards the edit: `mod` is left as it is, and the next OPEN reloads it from
                    // the program.
                    IsEnabled = false;

                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// 鼠标按键单击事件
        /// </summary>
        public RelayCommand ModMouseCmd
        {
            get { return _ModMouseCmd; }
            set { _ModMouseCmd = value; }
        }

        /// <summary>
        /// 鼠标按键单击事件
        /// </summary>
        /// <param name="parameter"></param>
        public void ModMouseCmd_Execute(object parameter)
        {
            //先清零
            mod.type = 1;
            // Every mouse field is zeroed first, so only the one chosen below is non-zero. OPEN
            // and SendModData depend on this, because they read the first non-zero field.
            mod.mouseButton = 0;
            mod.mouseWheel = 0;
            mod.mouseY = 0;
            mod.mouseX = 0;

            //解析命令
            switch (parameter.ToString())
            {
                case "MOUSE_LEFT":
                    // Button values 1, 2 and 4 also serve directly as indexes into mouseStr.
                    mod.mouseButton = 1;
                    DesContent = KeyList.mouseStr[mod.mouseButton];
                    break;

                case "MOUSE_MIDDLE":
                    mod.mouseButton = 2;
                    DesContent = KeyList.mouseStr[mod.mouseButton];
                    break;

                case "MOUSE_RIGHT":
                    mod.mouseButton = 4;
                    DesContent = KeyList.mouseStr[mod.mouseButton];
                    break;

                case "MOUSE_WHEEL_UP":
                    mod.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;

                case "MOUSE_WHEEL_DOWN":
                    // 255 is -1 in a signed byte, which OPEN reads as wheel down.
                    mod.mouseWheel = 255;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;

                case "MOUSE_UP":
                    // 65528 is 0xFFF8, or -8 as a signed 16-bit value; SendModData sends it as
                    // bytes 0xF8 and 0xFF.
                    mod.mouseY = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;

                case "MOUSE_DOWN":
                    mod.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;

                case "MOUSE_LEFT2":
                    mod.mouseX = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;

                case "MOUSE_RIGHT2":
                    mod.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }

        //按键事件
        private void Hook_KeyEvent(int msg, int vkCode)
        {
            // Called on the worker thread with the hook entry's wParam as `msg` and its hwnd field
            // as `vkCode`.
            if (IsHookStop == true)
            {
                return;
            }

            //键盘按下
            if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)
            {
                //索引转换
                byte Row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                byte Col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                // The VK_TO_INDEX table is indexed by the low byte of vkCode, and 0xFF in either
                // column marks a key with no position on the layout. Such keys are ignored for
                // both down and up events.
                if (Row != 0xFF && Col != 0xFF)
                {
                    mod.type = 0;
                    // Lets KeyList change Row and Col for this vkCode before they are stored,
                    // shown and used to index `pkb`.
                    KeyList.EnterDetected(vkCode, ref Row, ref Col);
                    mod.keyRow = Row;
                    mod.keyCol = Col;
                    DesContent = KeyList.keyStr[Row, Col].ToString();

                    // Invoke blocks the worker until the UI thread has updated the key, so
                    // highlight changes stay in the same order as the FIFO.
                    App.Current.Dispatcher.Invoke(delegate
                    {
                        ComboKeyProgViewModel.Instance.pkb[Row, Col].IsKeyDown = true;
                    });
                }
            }
            //keyboard up
            else if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
            {
                // A key-up only clears the highlight; `mod` keeps the key chosen by the last
                // key-down.
                byte Row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                byte Col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                if (Row != 0xFF && Col != 0xFF)
                {
                    //索引转换
                    KeyList.EnterDetected(vkCode, ref Row, ref Col);

                    App.Current.Dispatcher.Invoke(delegate
                    {
                        ComboKeyProgViewModel.Instance.pkb[Row, Col].IsKeyDown = false;
                    });
                }
            }
        }

        //按键事件
        private void Hook_KeyDown(byte event_type, byte Row, byte Col)
        {
            if (IsHookStop == true)
            {
                return;
            }

            // This handler receives the row and column directly from the click-keyboard FIFO, so
            // no virtual-key translation happens. A state of 1 means down, and any other value is
            // treated as up.
            if (event_type == 1)//down
            {
                mod.type = 0;
                mod.keyRow = Row;
                mod.keyCol = Col;
                DesContent = KeyList.keyStr[Row, Col].ToString();

                App.Current.Dispatcher.Invoke(delegate
                {
                    ComboKeyProgViewModel.Instance.pkb[Row, Col].IsKeyDown = true;
                });
            }
            else
            {
                App.Current.Dispatcher.Invoke(delegate
                {
                    ComboKeyProgViewModel.Instance.pkb[Row, Col].IsKeyDown = false;
                });
            }
        }

        /// <summary>
        /// 创建线程
        /// </summary>
        private void StartThread()
        {
            //创建事件
            mre = new ManualResetEvent(false);

            //创建按键获取线程
            myThread = new Thread(UpdateKeyEvent);
            // Below-normal priority keeps the polling loop from competing with the UI thread.
            myThread.Priority = ThreadPriority.BelowNormal;
            myThread.Start();
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        public void SendModData(ModKey _mod_key, Byte index, CBK_CMD cmd)
        {
            int i;
            // One counter value is taken per save and written into all three reports, so they
            // share the same number in bytes 3 and 4 (for example, 0x0203 is written as 0x03 then
            // 0x02).
            ushort idx = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Two reports carry the trigger keys, with byte 2 set to 1 for the first report and 2
            // for the second.
            for (i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(idx);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(idx >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                // Report 0 carries trig_key[0..2] at offsets 8, 12 and 16. Report 1 carries
                // trig_key[3] and [4] at offsets 8 and 12, and the `j < 5` check skips j = 5.
                for (int j = (i * 3); j < ((i * 3) + 3); j++)
                {
                    if (j < 5)
                    {
                        // Each trigger key is a 32-bit value written little-endian, lowest byte
                        // first, into four consecutive bytes.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + ((j - (i * 3)) * 4)] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + ((j - (i * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + ((j - (i * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + ((j - (i * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }

                // Moves to the next slot and wraps after 511, so the ring holds 512 reports.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // The third report carries the command and the modifier settings; every value is read
            // from the program entry filled by UpdateCBKProg.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(idx);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(idx >> 8);
            // Byte 5 holds the program's key count, and byte 7 holds the entry's active flag.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;


            // Byte 8 is the entry's key mode and byte 9 the modifier type, which decides how bytes
            // 10 to 15 are filled below.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].mod.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[index].mod.mode;

            // Type 0 sends the key's row and column. Type 1 sends the button, X and Y as
            // little-endian 16-bit values, and the wheel byte; for any other type these bytes are
            // left unwritten.
            if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol;
            }
            else if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel;
            }

            // The interval is sent little-endian whatever the mode; for example, 24 gives bytes 24
            // and 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval >> 8);

            // Advances past the final report, so a save always uses three consecutive slots.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

        }

        /// <summary>
        /// 写入组合键配置
        /// </summary>
        private void UpdateCBKProg()
        {
            // The trigger keys are cloned, so later edits in CBKTrigViewModel do not change the
            // stored entry.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;

            // Mode 2 (hot) stores the current Interval. Mode 1 leaves mod.interval at whatever
            // value the entry was opened with.
            if (IsHot == true)
            {
                mod.mode = 2;
                mod.interval = Interval;

            }
            else
            {
                mod.mode = 1;
            }

            // The stored copy is cloned again, so further edits to `mod` before the next OPEN do
            // not reach the program.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = mod.Clone();
        }

        /// <summary>
        /// 保存修改
        /// </summary>
        private void SaveCBK()
        {
            // Nothing is changed or sent unless a connection is selected.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // Both reset calls run for the same entry index before the new settings are
                // written into it.
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                // Must run before SendModData, because SendModData reads the program entry rather
                // than `mod`.
                UpdateCBKProg();

                SendModData(mod, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }

        /// <summary>
        /// 更新结果线程
        /// </summary>
        private void UpdateKeyEvent()
        {
            while (true)
            {
                //等待阻塞
                mre.WaitOne();
                // The UI thread can set `hook` to null at any time, so the loop works on a local
                // copy for the whole pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write positions mean the FIFO is empty; each pass takes at
                    // most one entry from each FIFO.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            Hook_KeyEvent(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {
                                //error
                            }
                        }

                        //update readAddr
                        hook.hookFIFO.readAddr += 1;
                        // The read position wraps at MAX_PROG_STEP, the FIFO's capacity.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;

                    }

                    // The second FIFO delivers events that already carry a row and column; they go
                    // to Hook_KeyDown.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            Hook_KeyDown(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true)
                            {
                                //error
                            }
                        }

                        //update readAddr
                        hook.clickKeyboardFIFO.readAddr += 1;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;

                    }
                }

                // The pause keeps the loop from spinning at full speed, because the event stays
                // signaled after the first OPEN.
                Thread.Sleep(1);
            }
        }
    }
}

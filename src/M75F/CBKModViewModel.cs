/*
 * Lets the user pick the output a combo key produces, either a keyboard key or a mouse action, and
 * sends it to the connected keyboard. Opening the page clones the stored entry at
 * ComboKeyProgViewModel.Instance.new_cbk_index into _mod_key, shows its description, and tells the
 * device to start hooking. It also starts a polling thread the first time. That thread drains the
 * hook's two FIFOs, so key presses from the operating system or from the keyboard itself overwrite
 * _mod_key and light the matching on-screen key, while ModMouseCmd sets mouse actions instead.
 * Saving writes _mod_key back into cbkProg and queues three packets in the device's send ring.
 */
using RenraDex.Helpers;
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace RenraDex.Keyboard.M75F
{
    /// <summary>
    /// Used through the Instance singleton. _mod_key and DesContent are written both by UI commands
    /// and by the hook thread; only the on-screen key changes go through the application
    /// dispatcher.
    /// </summary>
    public class CBKModViewModel : ViewModelBase
    {
        #region 实例化
        //构造函数
        public CBKModViewModel()
        {
            // The command parameter is a string naming one mouse action; see ModMouseCmd_Execute
            // for the accepted names.
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        //静态实例
        private static CBKModViewModel __instance = null;
        /// <summary>
        /// Built lazily on the first get. The setter can replace it, and a get after setting null
        /// builds a fresh instance.
        /// </summary>
        public static CBKModViewModel Instance
        {
            get
            {
                if (__instance == null) { __instance = new CBKModViewModel(); }
                return CBKModViewModel.__instance;
            }
            set
            {
                CBKModViewModel.__instance = value;
            }
        }
        #endregion

        #region 组合键-键鼠宏

        #region 属性相关
        private bool _is_hook_stop = false;
        /// <summary>
        /// When true, EnterDetected and InPutKeyDetected return at once, so hooked events are still
        /// drained from the FIFOs but no longer change _mod_key. Raises no change notification.
        /// </summary>
        public bool IsHookStop
        {
            get { return _is_hook_stop; }
            set { _is_hook_stop = value; }
        }
        private string _des_content;
        /// <summary>
        /// Text shown for the current output, taken from KeyList.keyStr for a key or
        /// KeyList.mouseStr for a mouse action.
        /// </summary>
        public string DesContent
        {
            get { return _des_content; }
            set
            {
                _des_content = value;
                OnPropertyChanged("DesContent");
            }
        }
        private bool _ishot = false;
        /// <summary>
        /// Picks HOT work mode at save time, otherwise ONLY. Turning it on resets Interval to 24,
        /// so an interval loaded from the stored entry must be assigned after IsHot, as OPEN does.
        /// </summary>
        public bool IsHot
        {
            get { return _ishot; }
            set
            {
                _ishot = value;
                //按下
                if (_ishot)
                {
                    // Applied on every assignment of true, even when IsHot was already true.
                    Interval = 24;
                }

                OnPropertyChanged("IsHot");
            }
        }
        private UInt16 _interval;
        /// <summary>
        /// Held as UInt16 so it fits bytes 17 and 18 of the final packet in SendModData. It is
        /// copied into _mod_key only when IsHot is true at save.
        /// </summary>
        public UInt16 Interval
        {
            get { return _interval; }
            set
            {
                _interval = value;
                OnPropertyChanged("Interval");
            }
        }
        #endregion

        #region 命令相关

        #region 页面命令
        /// <summary>
        /// Every page load goes through the OPEN branch, which reloads the entry and re-arms the
        /// hook.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Undoes what OPEN set up: drops the hook, tells the connected device to stop hooking,
        /// deselects the key being edited, turns IsHot off and clears key-down highlights. The
        /// polling thread keeps running and simply finds hook null.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            //卸载钩子
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            //关闭钩子
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

            //清除选中框
            if (ComboKeyProgViewModel.Instance.curKey != null)
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;

            // Assigns only when true, so an already false IsHot raises no extra PropertyChanged.
            if (IsHot == true) { IsHot = false; }

            ComboKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a ModModePageCmd, matched without regard to
            // case. Any other name makes Enum.Parse throw ArgumentException, and a non-string
            // parameter fails the cast.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    //查询已有键值显示出来
                    _mod_key = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();
                    // Works on a clone, so edits stay local until SAVE copies _mod_key back. Type
                    // 0 is described by key row and column; any other type is described as a mouse
                    // action.
                    if (_mod_key.type == 0)
                    {
                        DesContent = KeyList.keyStr[_mod_key.keyRow, _mod_key.keyCol].ToString();
                    }
                    else
                    {
                        // Mouse fields are checked in the order button, wheel, X, Y. The first
                        // non-zero one sets the text; if all are zero, DesContent keeps its
                        // previous value.
                        if (_mod_key.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[_mod_key.mouseButton];
                        }
                        else if (_mod_key.mouseWheel != 0)
                        {
                            // mouseWheel is stored as a byte, and reading it as SByte recovers the
                            // sign: 1 means up, and 255 (written as -1) means down.
                            if ((SByte)(_mod_key.mouseWheel) > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if (_mod_key.mouseX != 0)
                        {
                            // mouseX and mouseY are UInt16 fields holding signed values. 8 stays 8
                            // (right or down), while 65528 reads back as -8 (left or up), matching
                            // what ModMouseCmd_Execute writes.
                            if ((Int16)(_mod_key.mouseX) > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (_mod_key.mouseY != 0)
                        {
                            if ((Int16)(_mod_key.mouseY) > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                    }

                    // Order matters here. Setting IsHot to true forces Interval to 24, so the
                    // stored interval is assigned afterwards to override it.
                    if (_mod_key.mode == (byte)MOD_WORK_MODE.HOT)
                    {
                        IsHot = true;
                        Interval = _mod_key.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }

                    //开启钩子
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();

                    //初始化钩子
                    if (hookThread == null)
                    {
                        // The thread is created once. Later OPENs reuse it because hookThread
                        // stays set.
                        HookInit();
                    }

                    //加载钩子
                    hook = new Hook(HookMode.KB);

                    //启动事件
                    mre.Set();

                    IsEnabled = true;
                    break;

                // The hook is cleared first, so the polling thread finds hook null on its next
                // pass while the entry is saved and sent.
                case ModModePageCmd.SAVE:
                    //卸载钩子
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    // Does nothing when conn_index is -1. In that case the edit is dropped, and
                    // the edited key is only deselected.
                    CBK_ModSubmit();

                    //取消修改
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;

                // Discards the edit. _mod_key is never copied back, so the stored entry keeps what
                // OPEN loaded.
                case ModModePageCmd.CLOSE:
                    IsEnabled = false;

                    //卸载钩子
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    //取消修改
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
            }
        }
        #endregion

        #region 设置/更新 键值
        /// <summary>
        /// Working copy of the output being edited. OPEN fills it; ModMouseCmd_Execute changes it
        /// on the UI thread, and EnterDetected or InPutKeyDetected change it on the hook thread.
        /// </summary>
        private ModKey _mod_key;

        public RelayCommand ModMouseCmd { get; set; }
        /// <summary>
        /// Marks the output as mouse and clears every mouse field before applying one action.
        /// Afterwards only one of button, wheel, X or Y is non-zero, which OPEN's description chain
        /// relies on. keyRow and keyCol keep their old values. An unknown parameter leaves a mouse
        /// output with all fields zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            _mod_key.type = (byte)KEY_TYPE.MOUSE;
            _mod_key.mouseButton = (byte)MOUSE_BUTTON.NONE;
            _mod_key.mouseWheel = 0;
            _mod_key.mouseY = 0;
            _mod_key.mouseX = 0;

            switch (parameter.ToString())
            {
                case "LEFT_BUTTON":
                    _mod_key.mouseButton = (byte)MOUSE_BUTTON.LEFT;
                    DesContent = KeyList.mouseStr[_mod_key.mouseButton];
                    break;
                case "RIGHT_BUTTON":
                    _mod_key.mouseButton = (byte)MOUSE_BUTTON.RIGHT;
                    DesContent = KeyList.mouseStr[_mod_key.mouseButton];
                    break;
                case "MID_BUTTON":
                    _mod_key.mouseButton = (byte)MOUSE_BUTTON.MID;
                    DesContent = KeyList.mouseStr[_mod_key.mouseButton];
                    break;
                case "WHEEL_UP":
                    _mod_key.mouseWheel = (byte)1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "WHEEL_DOWN":
                    // unchecked is needed to convert the constant -1 to byte; it stores 255, which
                    // OPEN reads back as SByte -1.
                    _mod_key.mouseWheel = unchecked((byte)-1);
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "MOUSE_UP":
                    // Stores 65528, the 16-bit two's-complement form of -8. SendModData sends it
                    // as the bytes 0xF8 then 0xFF.
                    _mod_key.mouseY = unchecked((UInt16)(-8));
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "MOUSE_DOWN":
                    // Movement in every direction uses the same magnitude of 8; only the sign
                    // differs.
                    _mod_key.mouseY = (UInt16)8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "MOUSE_LEFT":
                    _mod_key.mouseX = unchecked((UInt16)(-8));
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "MOUSE_RIGHT":
                    _mod_key.mouseX = (UInt16)8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }

        /// <summary>
        /// Handles operating-system keyboard hook events taken from hookFIFO. state is the window
        /// message: 256 and 260 are WM_KEYDOWN and WM_SYSKEYDOWN, while 257 and 261 are WM_KEYUP
        /// and WM_SYSKEYUP. Only a key-down changes _mod_key; a key-up just clears the on-screen
        /// highlight. Any other state is ignored.
        /// </summary>
        private void EnterDetected(int state, int voidkey)
        {
            if (IsHookStop == true)
            {
                return;
            }

            if (state == 256 || state == 260)
            {
                // The low byte of voidkey indexes VK_TO_INDEX to get a row and column. A 255 in
                // either means the key has no place in the table, and the event is ignored.
                byte row = KeyList.VK_TO_INDEX[voidkey & 0xFF, 0];
                byte col = KeyList.VK_TO_INDEX[voidkey & 0xFF, 1];

                if (row != 255 && col != 255)
                {
                    _mod_key.type = (byte)KEY_TYPE.KEY;
                    // row and col are passed by ref to KeyList.EnterDetected, and the values it
                    // leaves are the ones stored and highlighted.
                    KeyList.EnterDetected(voidkey, ref row, ref col);

                    _mod_key.keyRow = row;
                    _mod_key.keyCol = col;

                    DesContent = KeyList.keyStr[_mod_key.keyRow, _mod_key.keyCol].ToString();
                    // This runs on the hook thread, so the pkb change is run on the application
                    // dispatcher. Invoke waits until that change has been applied.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true);
                }
            }
            else if (state == 257 || state == 261)
            {
                byte row = KeyList.VK_TO_INDEX[voidkey & 0xFF, 0];
                byte col = KeyList.VK_TO_INDEX[voidkey & 0xFF, 1];

                if (row != 255 && col != 255)
                {
                    // Goes through the same by-ref step as key-down, so the released key's
                    // highlight is cleared at the same row and column that was set.
                    KeyList.EnterDetected(voidkey, ref row, ref col);
                    System.Windows.Application.Current.Dispatcher.Invoke(() => ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false);
                }
            }
        }

        /// <summary>
        /// Handles key events read from clickKeyboardFIFO, which already carry a row and column, so
        /// no lookup is needed. type holds the entry's state: 1 selects and highlights the key, and
        /// any other value only clears the highlight.
        /// </summary>
        private void InPutKeyDetected(byte type, byte row, byte col)
        {
            if (IsHookStop == true)
            {
                return;
            }

            if (type == 1)
            {
                _mod_key.type = (byte)KEY_TYPE.KEY;
                _mod_key.keyRow = row;
                _mod_key.keyCol = col;

                DesContent = KeyList.keyStr[_mod_key.keyRow, _mod_key.keyCol].ToString();
                System.Windows.Application.Current.Dispatcher.Invoke(() => ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true);
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false);
            }
        }
        #endregion

        #region 钩子事件
        /// <summary>
        /// Shared with the polling thread, which copies it into a local before each pass. Setting
        /// it to null stops event handling without stopping the thread.
        /// </summary>
        public Hook hook = null;

        private Thread hookThread = null;
        /// <summary>
        /// Created unsignalled in HookInit. Once OPEN sets it, WaitOne returns at once on every
        /// later pass.
        /// </summary>
        private ManualResetEvent mre;

        /// <summary>
        /// Must run before OPEN calls mre.Set, because this is where mre is created. The polling
        /// loop runs at BelowNormal priority.
        /// </summary>
        private void HookInit()
        {
            mre = new ManualResetEvent(false);
            hookThread = new Thread(Hook_proc);
            hookThread.Priority = ThreadPriority.BelowNormal;
            hookThread.Start();
        }

        /// <summary>
        /// Queues three consecutive slots in the connected device's 512-slot sendBuf ring, reading
        /// everything from cbkProg.key[index]. SaveToModData must therefore store the entry first.
        /// Every slot starts with bytes 8 and 13 and carries index in byte 6. Slots one and two
        /// carry the six trigger keys; slot three carries cmd and the output settings.
        /// </summary>
        public void SendModData(ModKey _mod_key, Byte index, CBK_CMD cmd)
        {
            // One count value is shared by all three slots, split low byte first. For example,
            // 0x0102 becomes 0x02 in byte 3 and 0x01 in byte 4.
            var total = ComboKeyProgViewModel.Instance.UpdateCntStep();
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(total);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(total >> 8);

                // Byte 2 numbers the two trigger slots as 1 and 2.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // Slot i carries trig_key[3i] to trig_key[3i+2], each as four little-endian bytes
                // starting at offset 8. For i = 1, trig_key[4] lands in bytes 12 to 15. Since i is
                // at most 1, j stays below 6 and the check never skips.
                for (int j = i * 3; j < i * 3 + 3; j++)
                {
                    if (j < 6)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + ((j - i * 3) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + ((j - i * 3) * 4)] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]) >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + ((j - i * 3) * 4)] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]) >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + ((j - i * 3) * 4)] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]) >> 24);
                    }
                }


                // Advancing writeAddr modulo 512 wraps the ring, so 511 is followed by 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(total);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(total >> 8);

            // The final slot puts cmd in byte 2, where the trigger slots had 1 and 2, and key_cnt
            // in byte 5.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].mod.type;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[index].mod.mode;

            // Bytes 10 to 15 depend on the output type. A key sends row and column; a mouse action
            // sends the button, mouseX and mouseY as little-endian 16-bit values, and the wheel
            // byte. For any other type these bytes keep what the slot already held.
            if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == (byte)KEY_TYPE.KEY)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol;
            }
            else if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == (byte)KEY_TYPE.MOUSE)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel;
            }
            // The interval goes out in bytes 17 and 18 in both modes. In ONLY mode it is whatever
            // value the entry last held.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.interval;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].mod.interval) >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Copies the edit into cbkProg at new_cbk_index: the trigger keys from CBKTrigViewModel's
        /// current entry, the active flag and MOD mode, and a clone of _mod_key. trig_key is copied
        /// with Array.Clone, so later edits to the trigger view model's array do not reach the
        /// stored entry.
        /// </summary>
        private void SaveToModData()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (UInt32[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = (byte)ACTIVED.ON;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;
            // _mod_key.mode and interval are set here, not when IsHot changes, so they reflect
            // IsHot only as it stands at save.
            if (IsHot)
            {
                _mod_key.mode = (byte)MOD_WORK_MODE.HOT;
                _mod_key.interval = Interval;
            }
            else
            {
                _mod_key.mode = (byte)MOD_WORK_MODE.ONLY;
            }
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = _mod_key.Clone();
        }

        /// <summary>
        /// Runs only while a device is connected. It calls CBK_ModReset and CBK_MediaReset for the
        /// entry, stores the new output, queues it with CBK_SET, then refreshes the combo key list.
        /// Storing must come before sending, because SendModData reads from cbkProg.
        /// </summary>
        private void CBK_ModSubmit()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                //解绑组合键
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                //保存键值
                SaveToModData();
                SendModData(_mod_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);

                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
        #endregion

        #region 钩子队列
        /// <summary>
        /// Endless loop on the hook thread. It blocks on mre until OPEN first sets it, then on each
        /// pass takes at most one entry from each of hook's two FIFOs, so a burst of events drains
        /// one per pass. Each FIFO is a ring whose read address chases its write address modulo
        /// hook.MAX_PROG_STEP, and equal addresses mean it is empty.
        /// </summary>
        private void Hook_proc()
        {
            while (true)
            {
                mre.WaitOne();

                // A local copy, so the UI thread setting this.hook to null mid-pass cannot make
                // this pass dereference null.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only keyboard entries are acted on; other types are still consumed so
                        // the read address keeps moving.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)HookMode.KB)
                        {
                            // The entry's wParam is passed as the window message, and its hwnd
                            // field as voidkey.
                            EnterDetected(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            //HookMode.MOUSE
                        }

                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Entries of type 0 are passed on as key events; others are consumed
                        // without action.
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            InPutKeyDetected(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            //HookMode.MOUSE
                        }

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // A 1 ms sleep between passes stops the loop from spinning continuously while both
                // FIFOs are empty.
                Thread.Sleep(1);
            }
        }
        #endregion
        #endregion
        #endregion
    }
}

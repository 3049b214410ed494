/*
 * Edits what one selected keyboard key is remapped to, either another key or a mouse action. It
 * also shows a text description of that choice and sends the result to the connected device. OPEN
 * clones the key's stored mod record into mod_key and tells the device HOOK_OP_CMD. It then
 * creates a keyboard Hook and releases a long-lived worker thread, which drains the hook's two
 * FIFOs and writes each detected key press into mod_key. Mouse buttons bound to ModMouseCmd
 * overwrite mod_key with a mouse action instead. SAVE picks a mode, stores mod_key in fullKeyProg
 * and queues a packet in the device's send ring. CLOSE and unloading drop the hook without saving.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.YU65
{
    public class ModModeViewModel : Helpers.ViewModelBase
    {

        #region 静态变量及函数

        /// <summary>
        /// Backing field for the lazily created shared instance; the first read of Instance builds
        /// it, and the setter can replace it.
        /// </summary>
        private static ModModeViewModel _instance = null;
        public static ModModeViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ModModeViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        #region 变量

        /// <summary>
        /// Read by both KeyDown_Detected overloads; while true, hook events are still taken off the
        /// FIFOs but have no effect.
        /// </summary>
        private bool isHookStop = false;
        private string des_content;

        /// <summary>
        /// True means repeat mode; SaveKey turns it into mode 2 and stores Interval with it.
        /// </summary>
        private bool isHot = false;
        private UInt16 interval = 0;

        /// <summary>
        /// Replaced on every OPEN and set to null on SAVE, CLOSE and unload; the worker thread
        /// takes a local copy each pass, so a concurrent null assignment cannot break an iteration
        /// halfway.
        /// </summary>
        public Hook hook;


        Helpers.RelayCommand modMouseCmd;

        /// <summary>
        /// Working copy of the selected key's mod record, cloned on OPEN. The hook thread and
        /// ModMouseCmd_Execute edit it, and SaveKey stores this very object into fullKeyProg.
        /// </summary>
        private ModKey mod_key;
        /// <summary>
        /// Created once by Init_Hook_Thread on the first OPEN and reused by every later OPEN.
        /// </summary>
        private Thread hook_thread;
        /// <summary>
        /// Manual-reset event that gates the worker loop; it is Set on OPEN and never Reset here,
        /// so after the first OPEN the loop keeps polling about every millisecond.
        /// </summary>
        private ManualResetEvent _auto_event;
        #endregion

        #region 函数

        public ModModeViewModel()
        {
            modMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        #endregion
        #region 属性

        /// <summary>
        /// Plain flag with no change notification.
        /// </summary>
        public bool IsHookStop
        {
            get { return isHookStop; }
            set { isHookStop = value; }
        }
        public string DesContent
        {
            get { return des_content; }
            set { des_content = value; RaisePropertyChanged("DesContent"); }
        }
        /// <summary>
        /// Turning repeat on forces Interval to 24, so code restoring a saved interval must set
        /// IsHot before Interval, as OPEN does.
        /// </summary>
        public bool IsHot
        {
            get { return isHot; }
            set
            {
                isHot = value;
                if (isHot == true)
                {
                    Interval = 24;
                }
                RaisePropertyChanged("IsHot");
            }
        }
        public UInt16 Interval
        {
            get { return interval; }
            set { interval = value; RaisePropertyChanged("Interval"); }
        }
        /// <summary>
        /// Runs the inherited PageCmd with "OPEN" when the view loads, so loading always starts
        /// editing the current key.
        /// </summary>
        public override void LoadedCmd_Execute(Object parameter)
        {
            //初始化显示相关的
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Undoes what OPEN set up: it removes the hook, sends HOOK_ED_CMD if a device is
        /// connected, deselects the key, turns repeat off and clears every key-down highlight.
        /// Turning IsHot off leaves Interval as it was.
        /// </summary>
        public override void UnloadedCmd_Execute(Object parameter)
        {
            //如果接受键盘HOOK没有释放就释放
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
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            //注销执行的任何东西
            if (IsHot == true)
                IsHot = false;

            //释放掉当前被按下的键
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        public override void PageCmd_Execute(Object parameter)
        {

            // The string is parsed case-insensitively, so "open" also matches. A parameter that is
            // not a string, or a name outside ModModePageCmd, throws.
            switch ((YU65.ModModePageCmd)System.Enum.Parse(typeof(YU65.ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    // Cloning keeps edits away from the stored configuration until SAVE writes
                    // them back.
                    mod_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    // Type 0 is a key shown by its keyStr entry. Any other type is described by
                    // the first nonzero mouse field, checked in the order button, wheel, X, then
                    // Y.
                    if (mod_key.type == 0)
                    {
                        DesContent = KeyList.keyStr[mod_key.keyRow, mod_key.keyCol].ToString();
                    }
                    else//低于这个数就认作鼠标了
                    {
                        if (mod_key.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[mod_key.mouseButton]; //检测是左键、右键还是中键
                        }
                        else if (mod_key.mouseWheel != 0)
                        {
                            // The byte is read as signed, so 1 shows wheel up and 255, which is
                            // -1, shows wheel down, matching what ModMouseCmd_Execute stores.
                            if ((sbyte)mod_key.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if (mod_key.mouseX != 0)
                        {
                            // Read as signed 16-bit, 8 means right and 65528, which is 65536 - 8 =
                            // -8, means left; the same sign rule applies to mouseY below.
                            if ((Int16)mod_key.mouseX > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (mod_key.mouseY != 0)
                        {
                            if ((Int16)mod_key.mouseY > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                    }


                    // Mode 2 is repeat. IsHot is set first because its setter overwrites Interval
                    // with 24, and the next line then restores the saved interval.
                    if (mod_key.mode == 2)
                    {
                        IsHot = true;
                        Interval = mod_key.interval;//更新速度
                    }
                    else
                    {
                        IsHot = false;
                    }
                    // The device is told to enter hook mode before the local keyboard hook is
                    // created.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    if (hook_thread == null)
                    {
                        Init_Hook_Thread();
                    }
                    // Each OPEN makes a fresh hook; the worker reads this.hook on every pass, so
                    // it picks up the new one without being restarted.
                    hook = new Hook(HookMode.KB);
                    // Releases the worker thread; on later OPENs the event is already set, so this
                    // has no further effect.
                    _auto_event.Set();
                    IsEnabled = true;
                    break;
                // The hook is removed before saving so that no late key event can change mod_key
                // while SaveKey uses it. IsEnabled is left as it is here, unlike CLOSE.
                case ModModePageCmd.SAVE:
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SaveKey();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                // Drops the hook and leaves the stored configuration untouched, so the edits in
                // mod_key are lost.
                case ModModePageCmd.CLOSE:
                    IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }

        }
        public Helpers.RelayCommand ModMouseCmd
        {
            get { return modMouseCmd; }
            set { modMouseCmd = value; }
        }
        /// <summary>
        /// Every mouse field is zeroed first so that only one action is set. Buttons 1, 2 and 4
        /// index mouseStr directly. Moves use ±8, with -8 stored as 65528 in the unsigned field. An
        /// unknown parameter leaves type 1 with every field zero and DesContent unchanged. A null
        /// parameter throws on ToString.
        /// </summary>
        public void ModMouseCmd_Execute(Object parameter)
        {
            mod_key.type = 1;
            mod_key.mouseButton = 0;
            mod_key.mouseWheel = 0;
            mod_key.mouseY = 0;
            mod_key.mouseX = 0;
            switch (parameter.ToString())
            {
                case "LEFT":
                    mod_key.mouseButton = 1;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "RIGHT":
                    mod_key.mouseButton = 2;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "MIDDLE":
                    mod_key.mouseButton = 4;
                    DesContent = KeyList.mouseStr[mod_key.mouseButton];
                    break;
                case "WHEELUP":
                    mod_key.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "WHEELDOWN":
                    mod_key.mouseWheel = 255;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "MOUSEUP":
                    mod_key.mouseY = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "MOUSEDOWN":
                    mod_key.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "MOUSELEFT":
                    mod_key.mouseX = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "MOUSERIGHT":
                    mod_key.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }
        /// <summary>
        /// Handles entries from hook.hookFIFO on the worker thread. Only the low byte of hwnd is
        /// used as a virtual-key code, and VK_TO_INDEX maps it to a matrix row and column. A 0xFF
        /// in either means the key is not on the matrix and the event is ignored.
        /// </summary>
        void KeyDown_Detected(Int32 wparam, Int32 hwnd)
        {

            Byte row, col;
            if (IsHookStop == false)//如果没有关闭
            {
                if (wparam == Hook.WM_KEYDOWN || wparam == Hook.WM_SYSKEYDOWN)
                {
                    row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                    col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                    if (row != 0xFF && col != 0xFF)
                    {
                        mod_key.type = 0;
                        // EnterDetected may rewrite row and col through ref, which is why it runs
                        // before they are stored or used for highlighting.
                        KeyList.EnterDetected(hwnd, ref row, ref col);
                        mod_key.keyRow = row;
                        mod_key.keyCol = col;
                        DesContent = KeyList.keyStr[row, col].ToString();//查询按键信息
                        //方便可视化
                        Application.Current.Dispatcher.Invoke(new Action(delegate
                                      {
                                          FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                                      }));
                    }
                }
                else if (wparam == Hook.WM_KEYUP || wparam == Hook.WM_SYSKEYUP)
                {
                    // A key-up leaves mod_key alone and only clears the highlight, mapped the same
                    // way as the key-down so the same cell is cleared.
                    row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                    col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                    if (row != 0xFF && col != 0xFF)
                    {
                        KeyList.EnterDetected(hwnd, ref row, ref col);
                        Application.Current.Dispatcher.Invoke(new Action(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Handles hook.clickKeyboardFIFO entries, which already carry matrix coordinates. State 1
        /// is a press and records the key. Any other state only clears the highlight.
        /// </summary>
        private void KeyDown_Detected(Byte state, Byte row, Byte col)
        {
            if (IsHookStop == false)
            {
                if (state == 1)
                {
                    mod_key.type = 0;
                    mod_key.keyRow = row;
                    mod_key.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();//查询按键信息
                    //方便可视化
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                      {
                          FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                      }));
                }
            }
        }
        #endregion

        #region 多线程
        /*
         * 实现动态获取
         */

        void Init_Hook_Thread()
        {
            // The event starts unsignalled, so the worker blocks until OPEN calls Set.
            _auto_event = new ManualResetEvent(false);
            hook_thread = new Thread(Hook_Thread);
            hook_thread.Priority = ThreadPriority.BelowNormal;
            hook_thread.Start();
        }

        /// <summary>
        /// Each pass takes at most one entry from each FIFO, then sleeps 1 ms. Entries whose type
        /// is not 0 are skipped but still consumed. Read indices wrap modulo MAX_PROG_STEP, so an
        /// index of MAX_PROG_STEP - 1 goes back to 0. The loop never ends.
        /// </summary>
        void Hook_Thread()
        {
            while(true)
            {
                _auto_event.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                { 
                    #region Keyboard
                    // Equal read and write indices mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            KeyDown_Detected(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        hook.hookFIFO.readAddr += 1;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    #endregion
                    #region Mouse
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {//单独的钩子
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            KeyDown_Detected(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        hook.clickKeyboardFIFO.readAddr += 1;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    #endregion
                }
                Thread.Sleep(1);
            }
        }
        #endregion

        #region 协议
        /// <summary>
        /// Fills the send-ring slot at writeAddr with one single-key record and then advances the
        /// write index. The step total from UpdateAllStep goes into bytes 4–5, little-endian, and
        /// the physical row and column go into bytes 6–7. The lock flag is shifted into the high
        /// nibble of byte 8, and the type into byte 9. Key targets use bytes 10–11; mouse targets
        /// use bytes 10–15. Mode goes into byte 16 and interval into bytes 17–18.
        /// </summary>
        public void SendModData(ModKey _mod_key,Byte phy_row,Byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // UpdateAllStep runs before the record is finished; its 16-bit result is split low
            // byte first, so 300 becomes 44 and 1.
            UInt16 temp = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(temp);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)(temp >> 8);
            //All
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (Byte)prog_cmd;//宏模式修改
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;   //物理坐标
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;   //物理坐标
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (Byte)(NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4);//设置锁定状态状态
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (_mod_key.type);//类别
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = _mod_key.mode;//三种模式，0：单击，1：按下，2：连击
            // Mouse X and Y are split little-endian; for example, 65528 (0xFFF8) is written as
            // 0xF8 then 0xFF.
            if (_mod_key.type == 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.keyCol;
            }
            else if (_mod_key.type == 1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (Byte)_mod_key.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (Byte)(_mod_key.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (Byte)_mod_key.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (Byte)(_mod_key.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = _mod_key.mouseWheel;
            }
            // Interval is split little-endian; the default 24 becomes 24 and 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (Byte)_mod_key.interval;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (Byte)(_mod_key.interval >> 8);
            // The ring holds 512 records, so writeAddr 511 wraps to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;////指针接受值
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }


        /// <summary>
        /// Does nothing without a connection. Otherwise it clears any macro and media setting on
        /// the current key, works out the mode, stores mod_key and sends it with PROG_SINGE_SET
        /// before refreshing the key's display.
        /// </summary>
        private void SaveKey()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);//好了肯定会改为0的，不提供媒体宏
                if (IsHot == true)
                {
                    mod_key.mode = 2;
                    mod_key.interval = Interval;
                }
                else if (mod_key.keyCol != FullKeyProgViewModel.Instance.curPhyCol || mod_key.keyRow != FullKeyProgViewModel.Instance.curPhyRow + 1 || mod_key.type == 1)//如果不是原键位或者是鼠标
                {
                    mod_key.mode = 1;
                }
                else
                {
                    mod_key.mode = 0;//没改变
                }
                // The key's own mode is cleared before the mod record is attached to it.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0x00;//这样就中断了钩子程序的执行
                // The working object itself is stored rather than a copy; the next OPEN clones
                // again before any further editing.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = mod_key;//将mod_key传递给后端
                SendModData(mod_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow,FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
        #endregion
    }
}

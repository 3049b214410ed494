/*
 * Lets the user edit the combination binding of the currently selected physical key and send it to
 * the connected device. OPEN deep-copies the key's mod into tempMod, shows its description,
 * creates a keyboard Hook and wakes a worker thread that polls the hook's two FIFOs. Real
 * keystrokes (KeyHook) and clicks on the on-screen keyboard (MouseClickHook) retarget tempMod to a
 * key, while ModMouseCmd retargets it to a mouse action. SAVE stops the hook, writes a clone of
 * tempMod back into fullKeyProg and queues one record in the device send buffer; CLOSE hides the
 * page and drops the edits. tempMod and DesContent are written from both the UI thread and the
 * worker thread.
 */
using Helpers;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.IFDNL68
{
    public class ModModeViewModel : ViewModelBase
    {
        /// <summary>
        /// These must equal parameter.ToString() exactly, since the string switch is case
        /// sensitive; any other text hits default and leaves tempMod as a mouse action with no
        /// button, wheel or motion set.
        /// </summary>
        private const string MOUSE_LEFT = "MOUSE_LEFT";
        private const string MOUSE_MIDDLE = "MOUSE_MIDDLE";
        private const string MOUSE_RIGHT = "MOUSE_RIGHT";
        private const string WHEEL_UP = "WHEEL_UP";
        private const string WHEEL_DOWN = "WHEEL_DOWN";
        private const string MOUSE_UP = "MOUSE_UP";
        private const string MOUSE_DOWN = "MOUSE_DOWN";
        private const string MOUSE_MOVE_LEFT = "MOUSE_MOVE_LEFT";
        private const string MOUSE_MOVE_RIGHT = "MOUSE_MOVE_RIGHT";

        /// <summary>
        /// Lazily created shared instance; the getter has no locking, and the setter or the public
        /// constructor can put other instances in play, each with its own tempMod and worker
        /// thread.
        /// </summary>
        private static ModModeViewModel instance;

        public static ModModeViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ModModeViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public ModModeViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// When true, KeyHook and MouseClickHook ignore events, but the worker still advances the
        /// FIFO read indexes, so those events are dropped rather than deferred.
        /// </summary>
        public bool IsHookStop
        {
            get { return isHookStop; }
            set
            {
                isHookStop = value;
            }
        }

        private bool isHookStop = false;

        /// <summary>
        /// Text naming the current target; also set from the worker thread in the hook handlers, so
        /// change notification can come from off the UI thread.
        /// </summary>
        public string DesContent
        {
            get { return desContent; }
            set
            {
                desContent = value;
                NotifyPropertyChanged("DesContent");
            }
        }

        private string desContent;

        /// <summary>
        /// Repeat-press mode; switching it on resets Interval to 24, switching it off leaves
        /// Interval as it was.
        /// </summary>
        public bool IsHot
        {
            get { return isHot; }
            set
            {
                isHot = value;
                if (isHot)
                {
                    Interval = 24;
                }
                NotifyPropertyChanged("IsHot");
            }
        }

        private bool isHot;

        /// <summary>
        /// Repeat interval; SAVE stores it in tempMod and sends it little-endian in record bytes 16
        /// and 17.
        /// </summary>
        public ushort Interval
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
                NotifyPropertyChanged("Interval");
            }
        }

        private ushort interval;

        /// <summary>
        /// Created on each OPEN and set to null by SAVE, CLOSE and unload; the worker reads it
        /// through a local copy each pass.
        /// </summary>
        public Hook hook;

        private RelayCommand modMouseCmd;

        /// <summary>
        /// Working copy of the key's mod; cloned in on OPEN and out on SAVE, so the stored key only
        /// changes when SAVE runs.
        /// </summary>
        private ModKey tempMod;

        private System.Threading.Thread th;

        /// <summary>
        /// Manual-reset event: once OPEN sets it, nothing here resets it, so the worker keeps
        /// polling about every millisecond from then on.
        /// </summary>
        private System.Threading.ManualResetEvent signalEvent;

        /// <summary>
        /// Loading the page runs the same path as an OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(ModModePageCmd.OPEN.ToString());
        }
        /// <summary>
        /// Leaving the page stops the hook, tells the device hooking has ended (HOOK_ED_CMD, the
        /// counterpart of OPEN's HOOK_OP_CMD), deselects the key, turns repeat mode off and clears
        /// the key-down highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }
            /*窗口离开PageMod的响应*/
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            if (IsHot == true)
                IsHot = false;

            /*清空FullKeyProgViewModel中的按键响应*/
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // ignoreCase parse: "open" and "OPEN" both match; a non-string parameter throws
            // InvalidCastException and an unknown name throws ArgumentException.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    /*备份当前组合按键设定 mod.Clone()是深拷贝,引用类型不交叉*/
                    tempMod = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();

                    /*显示当前组合按键的描述信息*/
                    //按键
                    if (tempMod.type == 0)
                    {
                        // type 0 means a key target, shown by the name stored at its
                        // keyRow/keyCol.
                        DesContent = KeyList.keyStr[tempMod.keyRow, tempMod.keyCol].ToString();
                    }
                    else
                    {
                        //鼠标点击
                        if (tempMod.mouseButton != 0)
                        {
                            // mouseButton (1, 2 or 4 as set by ModMouseCmd) indexes mouseStr
                            // directly. Checks run button, wheel, X, then Y, and only the first
                            // nonzero field is described; if all are zero, DesContent keeps its
                            // previous text.
                            DesContent = KeyList.mouseStr[tempMod.mouseButton];
                        }
                        //鼠标滚轮
                        else if (tempMod.mouseWheel != 0)
                        {
                            // The wheel byte is read as signed: 1 stays 1 (up), 255 becomes -1
                            // (down).
                            if ((sbyte)tempMod.mouseWheel > 0)
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            else
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        }
                        //鼠标左右
                        else if (tempMod.mouseX != 0)
                        {
                            // The 16-bit X is read as signed: 8 means right, 0xFFF8 becomes -8 and
                            // means left.
                            if ((Int16)tempMod.mouseX > 0)
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            else
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        }
                        //鼠标上下
                        else if (tempMod.mouseY != 0)
                        {
                            // Positive Y is downward here: 8 shows MOUSE_DOWN, 0xFFF8 (-8) shows
                            // MOUSE_UP.
                            if ((Int16)tempMod.mouseY > 0)
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            else
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        }
                    }

                    //设置连按的选中框与显示当前按键的连按间隔
                    if (tempMod.mode == 2)
                    {
                        // Order matters: the IsHot setter first forces Interval to 24, then the
                        // stored interval overwrites it.
                        IsHot = true;
                        Interval = tempMod.interval;
                    }
                    else
                    {
                        // Interval keeps whatever value it last had; it is only used on SAVE if
                        // IsHot is turned on again, which resets it to 24.
                        IsHot = false;
                    }
                    /*开启线程循环检测是否有新的按键触发*/
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        // Unlike unload, this indexes fastConnList with conn_index unchecked, so
                        // OPEN expects an active connection.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }

                    // The worker thread and its event are created once; later OPENs reuse them.
                    if (th == null)
                        td_init();

                    // The worker starts reading the new hook's FIFOs on its next pass, since it
                    // reads the field each time.
                    hook = new Hook(HookMode.KB);

                    /*signalEvent信号量设成signaled状态*/
                    signalEvent.Set();

                    /*窗口显示到FullKeyProg上*/
                    IsEnabled = true;

                    break;
                // The hook is cleared first so no further keystrokes retarget tempMod while it is
                // being stored and sent; the page stays enabled.
                case ModModePageCmd.SAVE:

                    /*HOOK Stop*/
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    Key_ProgSmartSaveReload();

                    /*窗口离开PageMod的响应*/
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;

                    break;

                // Discards the edits: tempMod is never written back, so the stored key keeps its
                // pre-OPEN binding.
                case ModModePageCmd.CLOSE:              
                    /*窗口隐藏*/
                    IsEnabled = false;

                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    /*窗口离开PageMod的响应*/
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;

                    break;
            }
        }

        public RelayCommand ModMouseCmd
        {
            get { return modMouseCmd; }
            set { modMouseCmd = value; }
        }

        /***********************************************
         * 功能:组合键下Mouse的列表按下响应
         * 输入:parameter:Mouse Button类型
         * 输出:无
         ***********************************************/
        public void ModMouseCmd_Execute(object parameter)
        {
            // Switches to a mouse target and zeroes all four mouse fields so only the chosen
            // action is nonzero, which OPEN's description chain depends on; keyRow and keyCol are
            // left untouched.
            tempMod.type = 1;
            tempMod.mouseButton = 0;
            tempMod.mouseWheel = 0;
            tempMod.mouseY = 0;
            tempMod.mouseX = 0;

            switch (parameter.ToString())
            {
                case MOUSE_LEFT:
                    tempMod.mouseButton = 1;
                    DesContent = KeyList.mouseStr[tempMod.mouseButton];
                    break;
                case MOUSE_MIDDLE:
                    tempMod.mouseButton = 2;
                    DesContent = KeyList.mouseStr[tempMod.mouseButton];
                    break;
                case MOUSE_RIGHT:
                    // Button codes 1, 2 and 4 are also indexes into mouseStr, so that table needs
                    // at least five entries.
                    tempMod.mouseButton = 4;
                    DesContent = KeyList.mouseStr[tempMod.mouseButton];
                    break;
                case WHEEL_UP:
                    tempMod.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case WHEEL_DOWN:
                    // 255 is -1 in one byte; OPEN reads it back through sbyte as wheel down.
                    tempMod.mouseWheel = 255;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case MOUSE_UP:
                    // unchecked wraps -8 to 0xFFF8 (65528); SAVE sends it as 0xF8 then 0xFF.
                    tempMod.mouseY = unchecked((UInt16)(-8));
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case MOUSE_DOWN:
                    tempMod.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case MOUSE_MOVE_LEFT:
                    // Same -8 encoding as MOUSE_UP, on the X axis for leftward motion.
                    tempMod.mouseX = unchecked((UInt16)(-8));
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case MOUSE_MOVE_RIGHT:
                    tempMod.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
                default:
                    break;
            }
        }



        /*************************driver interface*************************/
        /*************************driver interface*************************/
        /*************************driver interface*************************/

        #region func
        //按键在此处理
        private void KeyHook(int wParam, int lParam)
        {
            // Runs on the worker thread for each keyboard FIFO entry.
            if (!IsHookStop)
            {
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    // The low byte of lParam indexes VK_TO_INDEX; 0xFF in either column marks an
                    // unmapped code and the event is ignored.
                    byte row = KeyList.VK_TO_INDEX[lParam &0xFF, 0];
                    byte col = KeyList.VK_TO_INDEX[lParam & 0xFF, 1];
                    if (row != 0xFF && col != 0xFF)
                    {
                        tempMod.type = 0;
                        // EnterDetected may change row and col by reference; tempMod, DesContent
                        // and the highlight all use the adjusted values.
                        KeyList.EnterDetected(lParam, ref row, ref col);
                        tempMod.keyRow = row;
                        tempMod.keyCol = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        // Dispatcher.Invoke runs the highlight on the UI thread and blocks the
                        // worker until it finishes.
                        App.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }));
                    }
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    // Key-up only clears the highlight; tempMod keeps the last pressed key as the
                    // target.
                    byte row = KeyList.VK_TO_INDEX[lParam & 0xFF, 0];
                    byte col = KeyList.VK_TO_INDEX[lParam & 0xFF, 1];
                    if (row != 0xFF && col != 0xFF)
                    {
                        KeyList.EnterDetected(lParam, ref row, ref col);
                        App.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        }));
                    }
                }
            }

        }

        //鼠标在此处理
        private void MouseClickHook(byte state, byte row, byte col)
        {


            // Copies row and col into an anonymous object that the UI-thread lambdas capture.
            var left_right_args = new
            {
                m_row = row,
                m_col = col,
            };
            if (!IsHookStop)
            {
                // State 1 is treated as a press and retargets tempMod to the clicked key; any
                // other state only clears the highlight. Row and col are used as given, with no
                // VK_TO_INDEX lookup.
                if (state == 1)
                {
                    tempMod.type = 0;
                    {
                        tempMod.keyRow = row;
                        tempMod.keyCol = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        App.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[left_right_args.m_row, left_right_args.m_col].IsKeyDown = true;
                        }));
                    }
                }
                else
                {
                    App.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[left_right_args.m_row, left_right_args.m_col].IsKeyDown = false;
                    }));

                }
            }
        }
        //Save和Reload合并function
        //MOD界面先更新取消KEY，再更新MOD
        //无论是复合键为普通下的编辑还是组合键编辑界面的编辑均需执行此操作，这与full界面不同
        //保存Key
        private void Key_ProgSmartSaveReload()
        {

            // With no connection (conn_index -1) nothing is stored, sent or reloaded.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                /*检测需要解除组合按键的加持*/
                MainWindowViewModel.Instance.EnabledLevel -= 1;
                // The key's other programming is reset before the new mod is stored.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                /*确认设置的mode模式*/
                /*特定设计连击功能,顶替使用mode=2*/
                if (IsHot == true)
                {
                    // Repeat mode always saves as mode 2 with the current Interval.
                    tempMod.mode = 2;
                    tempMod.interval = Interval;
                }
                else
                {
                    // Mode 0 when the target key is the key itself, compared with keyRow offset by
                    // one from the physical row: physical (2,5) targeting keyRow 3, keyCol 5 with
                    // type 0 gives mode 0; any other key or any mouse target gives mode 1.
                    if (tempMod.keyRow == FullKeyProgViewModel.Instance.curPhyRow + 1 && tempMod.keyCol == FullKeyProgViewModel.Instance.curPhyCol && tempMod.type != 1)
                    {
                        tempMod.mode = 0;
                    }
                    else
                    {
                        tempMod.mode = 1;
                    }
                }

                /*无论是复合键为普通下的编辑还是组合键编辑界面的编辑均需执行此操作，这与full界面不同*/
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0x0;
                // The slot gets a copy of tempMod, so later edits to tempMod before the next OPEN
                // leave the stored key as saved.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = tempMod.Clone();

                // Fills one 20-byte row at writeAddr: 0 and 1 are 0x8 and 0x3, 2 is 0, 3 and 4 are
                // physical row and col, 5 is locked shifted into the high nibble, 6 to 17 are the
                // mod fields, 18 and 19 the step count; 16-bit values go low byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x3;
                // Step count from UpdateAllStep, split low byte then high: 300 gives 0x2C and
                // 0x01.
                ushort step = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(step >> 8);

                /*目前只更新了对应键位的相关信息*/
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;

                /*单Key的操作依旧是locked参数按0处理*/
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 0x0);
                // Type decides which fields mean anything: key row/col for 0, the mouse fields for
                // 1; all are sent regardless.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = tempMod.type;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = tempMod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = tempMod.keyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = tempMod.mouseButton;
                // Signed X split into two bytes: 0xFFF8 sends 0xF8 in byte 10 and 0xFF in byte 11.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)tempMod.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(tempMod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)tempMod.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(tempMod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = tempMod.mouseWheel;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = tempMod.mode;
                // Interval is sent low byte first: 24 gives 0x18 and 0x00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)tempMod.interval;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(tempMod.interval >> 8);

                // The slot index advances only after the whole row is filled, wrapping modulo 512:
                // 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // Refreshes the saved key's state from the updated fullKeyProg entry.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }

        }
        #endregion

        #region thread
        /// <summary>
        /// The event starts unsignaled, so the new thread blocks until OPEN sets it.
        /// </summary>
        private void td_init()
        {

            signalEvent = new System.Threading.ManualResetEvent(false);
            th = new System.Threading.Thread(td_func);
            //优先级设成BelowNormal，否则会卡顿
            th.Priority = ThreadPriority.BelowNormal;
            th.Start();
        }

        /*waitone等待时任务切换至后台,释放CPU资源*/
        private void td_func()
        {
            // The loop has no exit; the thread runs for the rest of the process.
            while (true)
            {

                // Returns at once while the event stays set; the Sleep(1) at the end paces the
                // polling.
                signalEvent.WaitOne();
                // A local copy keeps one hook for the whole pass even if SAVE or CLOSE nulls the
                // field meanwhile.
                var hook = this.hook;
                if (hook != null)
                {
                    /*非阻塞式Hook处理*/
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        /*键盘响应*/
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            KeyHook(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        // The read index advances even for entries whose type is not 0, so those
                        // entries are skipped; both FIFOs wrap at MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Click events are handled after the key event in the same pass.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        /*键盘响应*/
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                            MouseClickHook(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                // A 1 ms pause each pass keeps the loop from spinning once the event stays set.
                Thread.Sleep(1);
            }
        }
        #endregion
    }
}

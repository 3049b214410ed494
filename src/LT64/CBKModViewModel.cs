/*
 * Lets the user pick the output action of one combo-key entry, either a keyboard position or a
 * mouse action, and sends it to the connected device. OPEN copies the entry's stored mod key into
 * a working copy, shows its description and turns on a keyboard Hook. A background thread polls
 * the hook's two FIFOs, so physical key presses and clicks on the on-screen keyboard both
 * overwrite the working copy and light the matching key. Mouse choices arrive through ModMouseCmd
 * instead. SAVE writes the working copy back into the shared program and queues three reports into
 * the device send ring buffer; CLOSE and page unload only tear the hook down.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace RenraDex.Keyboard.LT64
{
    /// <summary>
    /// View model shared through Instance with other view models, which reach it through that
    /// property rather than creating their own.
    /// </summary>
    public class CBKModViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; created lazily on first read.
        /// </summary>
        private static CBKModViewModel instance;
        /// <summary>
        /// When true, both hook handlers ignore their input, so key presses neither change the
        /// working mod key nor light keys; setting it raises no change notification.
        /// </summary>
        private bool isHookStop;
        /// <summary>
        /// Text shown for the currently chosen output, taken from KeyList.keyStr for keys or
        /// KeyList.mouseStr for mouse actions.
        /// </summary>
        private String desContent;
        /// <summary>
        /// Repeat (continuous press) flag; on save it becomes mod mode 2 instead of mode 1.
        /// </summary>
        private bool isHot;
        /// <summary>
        /// Repeat interval stored into the mod key only when IsHot is true at save time.
        /// </summary>
        private ushort interval;
        /// <summary>
        /// Current keyboard hook; replaced on every OPEN and cleared to null on SAVE, CLOSE and
        /// unload, and the listener thread skips polling while it is null.
        /// </summary>
        public Hook hook;
        private Helpers.RelayCommand modMouseCmd;
        /// <summary>
        /// Working copy of the entry's mod key; it is a clone, so edits here stay out of the shared
        /// program until TempProgUpdate stores a clone back.
        /// </summary>
        private ModKey modKey;
        /// <summary>
        /// Created once by HookListenInit and never stopped, so later OPENs reuse the same polling
        /// thread.
        /// </summary>
        private Thread hookListenThread;
        /// <summary>
        /// Gate for the listener thread; it starts unset, is set by OPEN and is never reset, so
        /// once the first OPEN has run the thread keeps polling.
        /// </summary>
        private ManualResetEvent hookReset;

        /// <summary>
        /// Lazily creates the shared instance on first read; the setter lets another object replace
        /// it.
        /// </summary>
        public static CBKModViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new CBKModViewModel();
                return instance;
            }
            set { instance = value; }
        }
        
        /// <summary>
        /// Wires the mouse-choice command; the page commands come from the base class.
        /// </summary>
        public CBKModViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// Plain property without notification, read by the background handlers on each hook event.
        /// </summary>
        public bool IsHookStop
        {
            get { return isHookStop; }
            set { isHookStop = value; }
        }
        public String DesContent
        {
            get { return desContent; }
            set { desContent = value; RaisePropertyChanged("DesContent"); }
        }
        /// <summary>
        /// Turning repeat on always resets Interval to 24 first, so any stored interval has to be
        /// assigned after IsHot, as OPEN does.
        /// </summary>
        public Boolean IsHot
        {
            get { return isHot; }
            set 
            { 
                isHot = value;
                if (isHot)
                    Interval = 24;
                RaisePropertyChanged("IsHot"); 
            }
        }
        public ushort Interval
        {
            get { return interval; }
            set { interval = value; RaisePropertyChanged("Interval"); }
        }

        /// <summary>
        /// Loading the page runs the same path as an explicit OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Undoes what OPEN started: removes the hook, tells the connected device to leave hook
        /// mode, deselects the current key, turns repeat off and clears the lit keys.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            // A conn_index of -1 means no device is connected, so the device command is skipped.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            if (ComboKeyProgViewModel.Instance.curKey != null)
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;

            //如果连击被打开，则关掉！
            if(IsHot)
                IsHot = false;

            ComboKeyProgViewModel.Instance.KeyDownClear();
        }
        /// <summary>
        /// The parameter must be a string naming a ModModePageCmd value; Enum.Parse ignores case,
        /// and a string that matches no value throws.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            ModModePageCmd modePageCmd = (ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);

            switch (modePageCmd)
            {
                case ModModePageCmd.OPEN:  //打开
                    // Works on a clone of the mod key of the entry at new_cbk_index, so cancelling
                    // with CLOSE leaves the program unchanged.
                    modKey = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();
                    // Type 0 is a keyboard position looked up by row and column; any other type is
                    // read as a mouse action and checked in the order button, wheel, X, Y, with
                    // the first nonzero field deciding the text.
                    if (modKey.type == 0)
                    {
                        DesContent = KeyList.keyStr[modKey.keyRow, modKey.keyCol].ToString();
                    }
                    else
                    {
                        if (modKey.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[modKey.mouseButton];
                        }
                        else if (modKey.mouseWheel != 0)
                        {
                            // The wheel byte is signed here, so the 255 that ModMouseCmd_Execute
                            // stores reads as -1 and shows wheel down, while 1 shows wheel up.
                            if ((sbyte)modKey.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if (modKey.mouseX != 0)
                        {
                            // Movement values are 16-bit two's complement: 65528 cast to Int16 is
                            // -8 and shows left, while 8 shows right; the Y branch below reads the
                            // same way, with negative meaning up.
                            if ((Int16)modKey.mouseX > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (modKey.mouseY != 0)
                        {
                            if ((Int16)modKey.mouseY > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                    }

                    //判断原来的modkey是否是连按模式！
                    if (modKey.mode == 2)
                    {
                        IsHot = true;
                        Interval = modKey.interval;
                    }
                    else
                        IsHot = false;


                    // Puts the connected device into hook mode; conn_index is used directly here,
                    // with no -1 check as in the unload path.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    // The listener thread and its gate are made only on the first OPEN.
                    if (hookListenThread == null)
                        HookListenInit();
                    // A new keyboard hook replaces any previous one; the set event lets the
                    // listener thread start draining its FIFOs.
                    hook = new Hook(HookMode.KB);
                    hookReset.Set();
                    IsEnabled = true;
                    break;
                // Removes the hook before saving so no further key events can change modKey while
                // it is written out.
                case ModModePageCmd.SAVE: //保存退出
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    // CBKSave does nothing without a connected device, but the key is deselected
                    // either way.
                    CBKSave();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                // Discards the working copy by dropping the hook and disabling the page, without
                // touching the program or the device.
                case ModModePageCmd.CLOSE:  //关闭
                    IsEnabled = false;
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                default:
                    break;
            }
        }
        public Helpers.RelayCommand ModMouseCmd
        {
            get { return modMouseCmd; }
            set { modMouseCmd = value; }
        }
        /// <summary>
        /// Turns the working mod key into a mouse action: type becomes 1 and all four mouse fields
        /// are zeroed first, so only the chosen field is nonzero and OPEN's first-nonzero check
        /// later reads it back correctly.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            modKey.type = 1;
            modKey.mouseButton = 0;
            modKey.mouseWheel = 0;
            modKey.mouseY = 0;
            modKey.mouseX = 0;
            // The parameter is the label of the clicked mouse choice; an unknown label leaves a
            // mouse type with every field zero and DesContent unchanged.
            switch (parameter.ToString())
            {
                case "鼠标左键":
                    // Buttons use the single-bit values 1, 2 and 4, which also index
                    // KeyList.mouseStr directly.
                    modKey.mouseButton = 1;
                    DesContent = KeyList.mouseStr[modKey.mouseButton];
                    break;
                case "鼠标右键":
                    modKey.mouseButton = 2;
                    DesContent = KeyList.mouseStr[modKey.mouseButton];
                    break;
                case "鼠标中键":
                    modKey.mouseButton = 4;
                    DesContent = KeyList.mouseStr[modKey.mouseButton];
                    break;
                case "滚轮上":
                    modKey.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "滚轮下":
                    // 255 is the byte form of -1, the downward wheel step.
                    modKey.mouseWheel = 255;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "鼠标上移":
                    // 65528 is the 16-bit form of -8; X and Y moves use a step of 8 in either
                    // direction.
                    modKey.mouseY = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "鼠标下移":
                    modKey.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "鼠标左移":
                    modKey.mouseX = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "鼠标右移":
                    modKey.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
                default:
                    break;
            }
        }

        #region Method

        
        /// <summary>
        /// Handles one raw hook message on the listener thread; the low byte of hwnd indexes
        /// VK_TO_INDEX, whose two columns give the row and column on the key matrix.
        /// </summary>
        private void KeyUpStateSet(int iMsg, int hwnd)
        {
            if (IsHookStop == false)
            {
                if ((iMsg == Hook.WM_KEYDOWN) || (iMsg == Hook.WM_SYSKEYDOWN))
                {
                    byte row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                    byte col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                    // 0xFF in either column means the code has no key position, so the event is
                    // dropped.
                    if (row == 0xFF || col == 0xFF)
                        return;
                    modKey.type = 0;
                    // EnterDetected may adjust the row and column in place using the full hwnd
                    // value, so the stored position can differ from the plain table entry.
                    KeyList.EnterDetected(hwnd, ref row, ref col);
                    modKey.keyRow = row;
                    modKey.keyCol = col;
                    // Only a key-down changes the chosen output; the last key pressed wins.
                    DesContent = KeyList.keyStr[row, col].ToString();

                    //B点亮
                    Application.Current.Dispatcher.Invoke(delegate { ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true; });
                }
                else if ((iMsg == Hook.WM_KEYUP) || (iMsg == Hook.WM_SYSKEYUP))
                {
                    byte row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                    byte col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                    if (row == 0xFF || col == 0xFF)
                        return;
                    KeyList.EnterDetected(hwnd, ref row, ref col);
                    //V灭
                    Application.Current.Dispatcher.Invoke(delegate { ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false; });
                }
            }
        }
        /// <summary>
        /// Handles a press on the on-screen keyboard, which already carries a row and column, so no
        /// code lookup is needed; state 1 selects and lights the key, and any other state only
        /// clears its highlight.
        /// </summary>
        private void HookJudge(byte state, byte row, byte col)
        {
            if (IsHookStop == false)
            {
                if (state == 1)
                {
                    modKey.type = 0;
                    modKey.keyRow = row;
                    modKey.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();

                    //B点亮
                    Application.Current.Dispatcher.Invoke(delegate { ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true; });

                }
                else
                {
                    Application.Current.Dispatcher.Invoke(delegate { ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false; });
                }
            }
        }
        /// <summary>
        /// Starts the polling thread at below-normal priority; it blocks on the unset event until
        /// OPEN sets it.
        /// </summary>
        private void HookListenInit()
        {
            hookReset = new ManualResetEvent(false);
            hookListenThread = new Thread(HookListenFunc);
            hookListenThread.Priority = ThreadPriority.BelowNormal;
            hookListenThread.Start();
        }
        /// <summary>
        /// 发送单个键位组合键数据！
        /// </summary>
        public void SendModData(ModKey _mod_key, byte index, CBK_CMD cmd)
        {
            // One counter value is taken and written, low byte first, into bytes 3 and 4 of all
            // three reports.
            UInt16 tmpCnt = ComboKeyProgViewModel.Instance.UpdateCntStep();

            //先发送trig_key数据
            for (int i = 0; i < 2; i++)
            {
                // Each trigger report holds 8 and 13 in bytes 0 and 1, the part number 1 or 2 in
                // byte 2, and the entry index in byte 6.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(tmpCnt);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(tmpCnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // Part i covers trigger keys i*3 to i*3+2, capped below 5: part 1 carries keys 0,
                // 1 and 2 and part 2 carries keys 3 and 4.
                for (int j = (i * 3); j < ((i * 3) + 3); j++)
                {
                    if (j < 5)
                    {
                        // Each 32-bit trigger key is stored low byte first in four bytes starting
                        // at 8 plus 4 times its place in the part, so key 4 in part 2 fills bytes
                        // 12 to 15.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + ((j - (i * 3)) * 4)] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + ((j - (i * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + ((j - (i * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + ((j - (i * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }
                // The write slot advances and wraps to 0 after 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            //再发送mod数据
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(tmpCnt);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(tmpCnt >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].mod.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[index].mod.mode;
            // Bytes 10 to 15 depend on the mod type: a key sends only row and column in 10 and 11,
            // while a mouse action sends the button, X and Y low byte first, and the wheel.
            if (NavigationViewModel.Instance.cbkProg.key[(int)index].mod.type == 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol;
            }
            else if (NavigationViewModel.Instance.cbkProg.key[(int)index].mod.type == 1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel;
            }
            // The repeat interval goes into bytes 17 and 18 low byte first for every type, even
            // when repeat is off.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.interval;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

        }

        /// <summary>
        /// Copies the edited state into the program entry at new_cbk_index: the trigger keys come
        /// from CBKTrigViewModel's current entry, the entry is marked active and set to mod mode,
        /// and modKey is stored as a clone so later edits here do not change the saved entry.
        /// </summary>
        private void TempProgUpdate()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (UInt32[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;
            // Mode 2 with the interval is repeat; otherwise mode 1 is stored and the old interval
            // value in modKey is kept.
            if (IsHot)
            {
                modKey.mode = 2;
                modKey.interval = Interval;
            }
            else
            {
                modKey.mode = 1;
            }
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = modKey.Clone();
        }
        /// <summary>
        /// Runs only with a connected device. It lowers EnabledLevel by one, resets the entry's mod
        /// and media state through ComboKeyProgViewModel, updates the program, queues the reports,
        /// then refreshes the list; the update has to precede SendModData, which reads the program.
        /// </summary>
        private void CBKSave()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)(ComboKeyProgViewModel.Instance.new_cbk_index));
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)(ComboKeyProgViewModel.Instance.new_cbk_index));
                TempProgUpdate();
                SendModData(modKey, (byte)(ComboKeyProgViewModel.Instance.new_cbk_index), CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }

        /// <summary>
        /// Polls forever after the gate opens, sleeping 1 ms per pass and taking at most one entry
        /// from each FIFO per pass.
        /// </summary>
        private void HookListenFunc()
        {
            while (true)
            {
                hookReset.WaitOne();
                // A local copy of the hook keeps the whole pass on one object even if the UI
                // thread replaces or nulls the field meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write positions mean the FIFO is empty; entries whose type is
                    // not 0 are still consumed but ignored.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            KeyUpStateSet(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        hook.hookFIFO.readAddr++;
                        // Both read positions wrap at the hook's MAX_PROG_STEP.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                            HookJudge(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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

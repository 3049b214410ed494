/*
 * Lets the user remap one selected physical key of the connected keyboard to another key or to a
 * mouse action, and queues the result for the device. Opening the page clones the key's stored
 * mapping into modKey, shows its description, sends the device a hook-open command, creates a
 * keyboard Hook and starts a background poller once. The poller drains the hook's two FIFOs, so
 * physical presses and on-screen clicks overwrite modKey with the pressed key, while ModMouseCmd
 * overwrites it with a mouse action. SAVE computes the mode, stores a clone back into the key
 * program and writes a 20-byte record into the device send ring; CLOSE and unload drop the hook
 * without saving.
 */
using RenraDex.Helpers;
using System;
using System.Windows;

using System.Windows.Input;

using System.Windows.Media.Animation;

using System.Windows.Threading;




using System.Xml.Serialization;

using System.Windows.Controls;





using System.Threading;

using System.Windows.Resources;




namespace RenraDex.Keyboard.Pro17
{
    public class ModModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance, created on first read of Instance; the setter can replace it.
        /// </summary>
        private static ModModeViewModel instance;
        /// <summary>
        /// Pause flag checked by both event handlers; while true, incoming key events change
        /// neither modKey nor the highlighted key caps.
        /// </summary>
        private bool inHookStop;
        private string desContent;
        private bool isHot;
        /// <summary>
        /// Repeat interval that is copied into modKey.interval at save only when IsHot is true.
        /// </summary>
        private UInt16 interval;
        /// <summary>
        /// Current keyboard hook, null while the page is closed. The poller copies this reference
        /// on each pass, so setting it to null stops event handling without stopping the thread.
        /// </summary>
        public Hook hook;
        private RelayCommand modMouseCmd;
        /// <summary>
        /// Working copy of the mapping being edited. OPEN fills it with a clone and SAVE stores a
        /// clone back, so edits never touch the stored key program until saved.
        /// </summary>
        private ModKey modKey;
        /// <summary>
        /// Poller thread, created on the first OPEN only and reused by later opens.
        /// </summary>
        private Thread hook_receive_thread;
        /// <summary>
        /// Gate the poller waits on; it is created together with the thread, set on OPEN, and not
        /// reset anywhere in this class, so after the first open the poller keeps looping.
        /// </summary>
        private ManualResetEvent event_hook_receive;

        public static ModModeViewModel Instance 
        {
            set
            {
                ModModeViewModel.instance = value;
            }
            get
            {
                // Lazily creates the instance on first access.
                if (ModModeViewModel.instance == null)
                {
                    ModModeViewModel.instance = new ModModeViewModel();
                }
                return ModModeViewModel.instance;
            }

        }
        public ModModeViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        #region Commond

        /// <summary>
        /// Raises no change notification, so bound views will not see changes to it.
        /// </summary>
        public bool IsHookStop 
        {
            get
            {
                return inHookStop;
            }
            set
            {
                inHookStop = value;
            }
        }

        public string DesContent
        {
            get
            { return desContent; }
            set
            {
                desContent = value;
                RaisePropertyChanged("DesContent");
            }
        }

        public bool IsHot
        {
            get
            {
                return isHot;
            }
            set
            {
                isHot = value;
                // Turning hot mode on first forces Interval to 24; OPEN then overwrites it with
                // the stored interval, while turning hot mode off leaves Interval as it was.
                if(isHot == true)
                {
                    Interval = 24;
                }
                RaisePropertyChanged("IsHot");
            }
        }

        public UInt16 Interval
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
                RaisePropertyChanged("Interval");
            }

        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Page setup lives in PageCmd OPEN, so loading just routes there.
            PageCmd.Execute("open");
        }


        /// <summary>
        /// Tears down like CLOSE and also sends the device a hook-end command (only when a
        /// connection index is set and its HID device exists), clears hot mode and clears all
        /// key-down highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            // The guard skips raising a change notification when hot mode is already off.
            if (IsHot == true)
            {
                IsHot = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// Runs on the poller thread for a raw hook message; hwnd carries the key code, whose low
        /// byte indexes VK_TO_INDEX to get the key's row and column. Only key-down records the key
        /// into modKey; key-up just clears the highlight.
        /// </summary>
        private void Hook_HookInvokeEvent(int wParam, int hwnd)
        {
            if (this.inHookStop == false)
            {
                if(wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    byte keyRow, keyCol;
                    // Only the low byte is used, e.g. a value of 0x141 looks up entry 0x41.
                    keyRow = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                    keyCol = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];

                    //将键帽置灰
                    if (keyRow != 0xff && keyCol != 0xff)
                    {
                        // Type 0 marks a key target. EnterDetected gets the full hwnd value and
                        // may change the row and column before they are stored.
                        modKey.type = 0;
                        KeyList.EnterDetected(hwnd, ref keyRow, ref keyCol);
                        modKey.keyRow = keyRow;
                        modKey.keyCol = keyCol;
                        DesContent = KeyList.keyStr[keyRow, keyCol].ToString();
                        // The key cap objects are bound to the UI, so the change is marshalled to
                        // the UI thread with a blocking Invoke.
                        Application.Current.Dispatcher.Invoke(() => { FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = true; });
                    }
                }
                else if(wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    byte keyRow, keyCol;
                    keyRow = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                    keyCol = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];
                    // A 0xff row or column in the table means the key has no position on this
                    // layout, and the event is ignored.
                    if (keyRow != 0xff && keyCol != 0xff)
                    {
                        KeyList.EnterDetected(hwnd, ref keyRow, ref keyCol);
                        Application.Current.Dispatcher.Invoke(() => { FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = false; });
                    }
                }
            }
        }

        /// <summary>
        /// Clicks on the on-screen keyboard arrive already as row and column, so no table lookup is
        /// needed; state 1 is a press and any other value a release.
        /// </summary>
        private void Hook_HookClickKeyboard(byte state, byte row, byte col)
        {
            byte keyRow = row, keyCol = col;
            if (this.inHookStop == false)
            {
                if (state == 1)
                {
                    modKey.type = 0;
                    modKey.keyRow = keyRow;
                    modKey.keyCol = keyCol;
                    DesContent = KeyList.keyStr[keyRow, keyCol].ToString();
                    Application.Current.Dispatcher.Invoke(() => { FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = true; });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => { FullKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = false; });
                }
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command string case-insensitively, so "open" selects OPEN; a string
            // matching no member makes Enum.Parse throw.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    {
                        this.modKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                        // For a mouse target the description follows the first nonzero field in
                        // the order button, wheel, X, Y; if all are zero DesContent keeps its
                        // previous text.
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
                                // The wheel is stored as a byte, so 0xff read as sbyte is -1 and
                                // shows wheel down, while 1 shows wheel up.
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
                                // mouseX is read as a signed 16-bit value: 0xfff8 becomes -8 and
                                // shows left, 0x0008 shows right.
                                if (((short)modKey.mouseX) > 0)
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
                                if (((short)modKey.mouseY) > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                                }
                            }
                        }
                        // IsHot must be set before Interval, because the IsHot setter resets
                        // Interval to 24.
                        if (modKey.mode == 2)
                        {
                            IsHot = true;
                            Interval = modKey.interval;
                        }
                        else
                        {
                            IsHot = false;
                        }

                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        
                        // Creating the thread also creates the event, so the event exists before
                        // Set is called below.
                        if (hook_receive_thread == null)
                        {
                            Do_Hook_Receive_Analyze_Thread_START();
                        }
                       
                        // A fresh hook for each open; the poller picks it up through the field.
                        hook = new Hook(HookMode.KB);
                        // Releases the poller so it starts draining the new hook's FIFOs.
                        event_hook_receive.Set();
                        IsEnabled = true;
                    }
                    break;
                case ModModePageCmd.SAVE:
                    {
                        //鼠标/键盘
                        if (hook != null)
                        {
                            // The hook goes first so no further key events can overwrite modKey
                            // while it is being encoded.
                            hook.HookClear();
                            hook = null;
                        }
                        GenViewModelClr();
                        if (FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                    }
                    break;
                // Discards edits: modKey is not written back to the key program.
                case ModModePageCmd.CLOSE:
                    {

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
                    }
                    break;
            }
        }
        //鼠标操作
        public RelayCommand ModMouseCmd
        {
            get { return modMouseCmd; }
            set { modMouseCmd = value; }
        }
            
        /// <summary>
        /// Clears every mouse field and sets type 1 so only the one chosen action is encoded;
        /// keyRow and keyCol are left unchanged. The parameter text is matched by its hash, so a
        /// string whose hash matches no case leaves all mouse fields zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            modKey.type = 1;
            modKey.mouseButton = 0;
            modKey.mouseWheel = 0;
            modKey.mouseY = 0;
            modKey.mouseX = 0;
            string argStr = parameter.ToString();
            switch (ComputeStringHash(argStr))
            {
                case 1552407497u://左键
                    {
                        modKey.mouseButton = 1;
                        DesContent = KeyList.mouseStr[modKey.mouseButton];
                    }
                    break;
                case 910218190u://右键
                    {
                        modKey.mouseButton = 2;
                        DesContent = KeyList.mouseStr[modKey.mouseButton];
                    }
                    break;
                case 4289286129u://中键
                    {
                        modKey.mouseButton = 4;
                        DesContent = KeyList.mouseStr[modKey.mouseButton];
                    }
                    break;
                case 1064202428u://上滚
                    {
                        modKey.mouseWheel = 1;
                        DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    }
                    break;
                case 2149037673u://下滚
                    {
                        // 0xff is -1 as a signed byte, which the OPEN branch reads back as wheel
                        // down.
                        modKey.mouseWheel = 0xff;
                        DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    }
                    break;
                case 1660128160u://鼠标Y上移
                    {
                        // 0xfff8 is -8 as a signed 16-bit value, i.e. a move of 8 units up; 0x0008
                        // below is 8 units down.
                        modKey.mouseY = 0xfff8;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    }
                    break;
                case 651557717u:// 鼠标Y下移
                    {
                        modKey.mouseY = 0x0008;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    }
                    break;
                case 272375920u://鼠标X左移
                    {
                        modKey.mouseX = 0xfff8;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    }
                    break;
                case 462935941u://鼠标X右移
                    {
                        modKey.mouseX = 0x0008;
                        DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    }
                    break;
            }
        }

        /// <summary>
        /// 32-bit FNV-1a: start from the offset basis, then XOR each UTF-16 char into the hash and
        /// multiply by the FNV prime, wrapping modulo 2^32. A null string yields the offset basis.
        /// Only the hash is compared, so two strings with equal hashes would select the same case.
        /// </summary>
        private static uint ComputeStringHash(string text)
        {
            uint hash = 2166136261u;
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    hash = (text[i] ^ hash) * 16777619u;
                }
            }
            return hash;
        }


        /// <summary>
        /// Runs only when a connection index is set. It resets the key's program and media
        /// settings, chooses the mode, stores the mapping and encodes one record into the device
        /// send ring.
        /// </summary>
        private void GenViewModelClr()
        {
            UInt16 key_progLen;
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                // Mode 2 stores the current Interval. Otherwise mode is 1 when the target is a
                // mouse action or another key, and 0 when the key maps to itself, e.g. key row 2
                // col 3 given key target row 2 col 3 gets mode 0.
                if(IsHot == true)
                {
                    modKey.mode = 2;
                    modKey.interval = Interval;
                }
                else
                {

                    if (modKey.keyCol != FullKeyProgViewModel.Instance.curPhyCol || modKey.keyRow != FullKeyProgViewModel.Instance.curPhyRow || modKey.type == 1)
                        modKey.mode = 1;
                    else
                        modKey.mode = 0;
                }
                  

                // The key's own mode field is cleared and a clone of modKey is stored, so later
                // edits to modKey don't alter the saved mapping.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = modKey.Clone();
                // Record layout: bytes 0 and 1 are 0x08 and 0x03, byte 2 is 0, bytes 3 and 4 the
                // edited key's row and column, byte 5 the locked value shifted into the high
                // nibble, then type, target row and column, button, mouseX and mouseY as
                // little-endian pairs, wheel, mode, interval little-endian, and the program length
                // at bytes 18 and 19.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                // Called after the new mapping is stored, so the returned length includes it.
                key_progLen = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)key_progLen;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(key_progLen >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 0x00);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = modKey.type;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = modKey.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = modKey.keyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = modKey.mouseButton;
                // Low byte first: mouseX 0xfff8 gives 0xf8 at byte 10 and 0xff at byte 11.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)modKey.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(modKey.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)modKey.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(modKey.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = modKey.mouseWheel;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = modKey.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)modKey.interval;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(modKey.interval >> 8);
                // Advances to the next slot of the 512-slot ring, wrapping 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Refreshes the displayed state of the edited key from the stored program.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
        #endregion
        #region hook解析
        private void Do_Hook_Receive_Analyze_Thread_START()
        {
            event_hook_receive = new ManualResetEvent(false);
            hook_receive_thread = new Thread(Do_Hook_Receive_Analyze_Thread_INF);
            // Below-normal priority so the poller does not compete with the UI thread.
            hook_receive_thread.Priority = ThreadPriority.BelowNormal;
            hook_receive_thread.Start();
        }

        /// <summary>
        /// Each pass handles at most one entry from each FIFO and then sleeps about 1 ms. The hook
        /// is copied to a local, so clearing the field during a pass cannot null the reference
        /// mid-use.
        /// </summary>
        private void Do_Hook_Receive_Analyze_Thread_INF()
        {
            while (true)
            {
                event_hook_receive.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write indexes mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            Hook_HookInvokeEvent(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) { }
                        }
                        // The read index moves only after the handler returns, and wraps at
                        // MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            Hook_HookClickKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) { }
                        }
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

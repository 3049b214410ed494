/*
 * Lets the user choose the output of one combo-key slot, either a keyboard key or a mouse action,
 * and then encodes that choice into packets for the connected HID device. The OPEN page command
 * loads the slot's stored mod into Mod_key and shows its text in DesContent. It also creates a
 * keyboard Hook and, the first time only, a background worker thread. The worker drains the hook's
 * two FIFOs into VKDown and MouseDown, which overwrite Mod_key and light keys in
 * ComboKeyProgViewModel.pkb through the UI dispatcher. SAVE stops the hook, writes Mod_key back
 * into NavigationViewModel.Instance.cbkProg and queues three packets through SendModData. Mod_key
 * and DesContent are written from both the UI thread and the worker thread.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.Mix96
{
    public class CBKModViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Standard Win32 keyboard message IDs. VKDown compares the FIFO entry's wParam against
        /// them to tell presses from releases.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        /// <summary>
        /// Byte 0 of every packet SendModData writes.
        /// </summary>
        private const int PROG_CMD = 8;
        /// <summary>
        /// Byte 1 of every packet SendModData writes.
        /// </summary>
        private const int CBK_ID = 13;
        /// <summary>
        /// Slot count of the device send ring. writeAddr is reduced modulo this value after each
        /// packet, so slot 511 is followed by slot 0.
        /// </summary>
        private const int MAX_WRITE_CNT = 512;

        /// <summary>
        /// Backing field for Instance. It is created lazily on the first get, and the setter can
        /// replace it.
        /// </summary>
        private static CBKModViewModel _instance;

        /// <summary>
        /// The active keyboard hook. It is null whenever the page is not capturing. The worker
        /// thread snapshots it each pass, so the UI thread may clear it at any time.
        /// </summary>
        public Hook hook;

        private Helpers.RelayCommand _ModMouseCmd;

        /// <summary>
        /// Working value being edited. OPEN fills it from the stored program and CBK_TrigUpdate
        /// writes it back on SAVE; CLOSE drops any edits.
        /// </summary>
        private ModKey Mod_key;

        /// <summary>
        /// Created on the first OPEN and kept afterward. The null check in OPEN keeps later OPENs
        /// from starting a second worker.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// Gate for the worker loop. It is created in StartThread, so it exists only after the
        /// first OPEN, and it is set on every OPEN.
        /// </summary>
        private ManualResetEvent resetEvent;

        public static CBKModViewModel Instance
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
        /// Only the mouse command is wired here. The page, loaded and unloaded commands come from
        /// ViewModelBase.
        /// </summary>
        public CBKModViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
           
        }

        /// <summary>
        /// When true, VKDown and MouseDown return at once, so captured input neither edits Mod_key
        /// nor lights keys. The setter raises no change notification.
        /// </summary>
        private bool _IsHookStop;

        public bool IsHookStop
        {
            get { return _IsHookStop; }
            set { _IsHookStop = value; }
        }

        private string _DesContent;

        public string DesContent
        {
            get { return _DesContent; }
            set { _DesContent = value; OnPropertyChanged("DesContent"); }
        }

        /// <summary>
        /// True when the mod uses mode 2, which CBK_TrigUpdate stores along with Interval. Turning
        /// it on resets Interval to 24, while turning it off leaves Interval as it was.
        /// </summary>
        private bool _IsHot;

        public bool IsHot
        {
            get { return _IsHot; }
            set { _IsHot = value; if (_IsHot)
                {
                    Interval = 24;
                }
                    OnPropertyChanged("IsHot");
            }
        }

        private UInt16 _Interval;

        public UInt16 Interval
        {
            get { return _Interval; }
            set { _Interval = value;OnPropertyChanged("Interval");}
        }

        /// <summary>
        /// Opens the page as soon as the view loads. Enum.Parse is case-insensitive, so "Open"
        /// matches ModModePageCmd.OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(Object parameter)
        {
            PageCmd.Execute("Open");
        }

        /// <summary>
        /// Tears down capture when the view leaves. It releases the hook, sends HOOK_ED_CMD to the
        /// connected device, deselects the current key, clears IsHot and clears the key-down
        /// highlights, so nothing stays lit for the next page.
        /// </summary>
        public override void UnloadedCmd_Execute(Object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // conn_index is -1 when no device is connected. In that case fastConnList is not
            // indexed.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }

            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
              ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            // The guard avoids raising a change notification when IsHot is already false.
            if(IsHot)
            {
                IsHot = false;
            }

            ComboKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // Enum.Parse throws ArgumentException for a string that matches no member.
            ModModePageCmd key_Type = (ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);
            switch (key_Type)
            {
                case ModModePageCmd.OPEN: //open
                    //初始化/赋值全局变量
                    Mod_key = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();
                    // Type 0 is a keyboard key addressed by row and column in KeyList.keyStr. Any
                    // other type is shown as a mouse action.
                    switch(Mod_key.type)
                    {
                        case 0x00:
                            DesContent = KeyList.keyStr[Mod_key.keyRow, Mod_key.keyCol].ToString();
                            break;
                        default:
                           // Only the first nonzero mouse field picks the text, checked in the
                           // order button, wheel, X, Y. ModMouseCmd_Execute sets only one of them.
                           if(Mod_key.mouseButton != 0)
                            {
                               DesContent = KeyList.mouseStr[Mod_key.mouseButton];
                            }
                            else if (Mod_key.mouseWheel != 0)
                            {
                                // Only the sign of the wheel value matters here. For example, 0xFF
                                // read as sbyte is -1, which picks the wheel-down text.
                                if ((sbyte)Mod_key.mouseWheel > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                                }
                            }
                            else if (Mod_key.mouseX != 0)
                            {
                                // For example, 0xFFF8 read as Int16 is -8, which picks the left
                                // text, and 0x0008 picks the right text.
                                if ((Int16)Mod_key.mouseX > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                                }
                            }
                            else if (Mod_key.mouseY != 0)
                            {
                                // Positive Y picks the down text and negative Y picks the up text,
                                // which matches the 0x0008 and 0xFFF8 values that
                                // ModMouseCmd_Execute writes.
                                if ((Int16)Mod_key.mouseY > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                                }
                            }
                            break;
                    }

                    // The order matters here. Setting IsHot to true first resets Interval to 24,
                    // and the next line then replaces that with the stored interval.
                    if(Mod_key.mode == 2)
                    {
                        IsHot = true;
                        Interval = Mod_key.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }
                    // Tells the connected device that capture is starting. UnloadedCmd_Execute
                    // sends HOOK_ED_CMD to end it.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }

                    // Start the work thread
                    if (thread == null)
                        StartThread();

                    // The hook must exist before resetEvent is set, or the worker's first pass
                    // finds nothing to read. resetEvent exists only after StartThread has run.
                    hook = new Hook(HookMode.KB);
                    // Set on a ManualResetEvent stays signaled. From here on, WaitOne in
                    // DoThreadWork returns at once and the worker polls every 1 ms.
                    resetEvent.Set();

                    IsEnabled = true;
                    break;
                // Stops capture first, so that input cannot change Mod_key while it is being
                // written back and encoded. Then it commits and sends the slot.
                case ModModePageCmd.SAVE: //save
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    PagePropertyFinish();

                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                   break;
                // Discards the edit. Mod_key is not written back and nothing is sent.
                case ModModePageCmd.CLOSE://close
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

        public Helpers.RelayCommand ModMouseCmd
        {
            get { return _ModMouseCmd; }
            set { _ModMouseCmd = value; }
        }

        /// <summary>
        /// Turns Mod_key into a mouse output. All mouse fields are zeroed first, so only the chosen
        /// action is nonzero. An unrecognized parameter leaves type 1 with every field zero and
        /// DesContent unchanged. A null parameter throws at ToString.
        /// </summary>
        public void ModMouseCmd_Execute(Object parameter)
        {
            Mod_key.type = 1;
            Mod_key.mouseButton = 0;
            Mod_key.mouseWheel = 0;
            Mod_key.mouseY = 0;
            Mod_key.mouseX = 0;
            switch (parameter.ToString())
            {
                case "LEFT":
                    Mod_key.mouseButton = 1;
                    DesContent = KeyList.mouseStr[Mod_key.mouseButton];
                    break;
                case "RIGHT":
                    Mod_key.mouseButton = 2;
                    DesContent = KeyList.mouseStr[Mod_key.mouseButton];
                    break;
                case "MIDDLE":
                    Mod_key.mouseButton = 4;
                    DesContent = KeyList.mouseStr[Mod_key.mouseButton];
                    break;
                case "WHEEL_UP":
                    // 0xFF is -1 when read as sbyte, so OPEN later shows this value as wheel down.
                    Mod_key.mouseWheel = 0x01;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "WHEEL_DOWN":
                    Mod_key.mouseWheel = 0xFF;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "UP":
                    // 0xFFF8 is -8 as Int16. SendModData sends it little-endian as 0xF8, 0xFF.
                    Mod_key.mouseY = 0xFFF8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "DOWN":
                    Mod_key.mouseY = 0x0008;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "LEFT_MOV":
                    Mod_key.mouseX = 0xFFF8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "RIGHT_MOV":
                    Mod_key.mouseX = 0x0008;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }

        /// <summary>
        /// Runs on the worker thread for each keyboard hook entry. The low byte of lParam indexes
        /// VK_TO_INDEX to give a row and column, and 0xFF in either one means there is no key
        /// position to map.
        /// </summary>
        private void VKDown(Int32 wParam, Int32 lParam)
        {
            if (IsHookStop)
            {
                return;
            }
            if (wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN)
            {
                byte r, c;
                r = KeyList.VK_TO_INDEX[lParam & 0xff, 0];
                c = KeyList.VK_TO_INDEX[lParam & 0xff, 1];
                // A press replaces Mod_key with that key. EnterDetected may change r and c through
                // ref before they are stored.
                if (r != 0xFF && c != 0xFF)
                {
                    Mod_key.type = 0;
                    KeyList.EnterDetected(lParam, ref r, ref c);

                    Mod_key.keyRow = r;
                    Mod_key.keyCol = c;
                    DesContent = KeyList.keyStr[r, c].ToString();
                    // pkb is bound to the UI, so the highlight is set through the dispatcher.
                    // Invoke blocks the worker until the UI thread has run it.
                    Application.Current.Dispatcher.Invoke(new Action(() => { ComboKeyProgViewModel.Instance.pkb[r, c].IsKeyDown = true; }));
                }
            }
            else if (wParam == WM_KEYUP || wParam == WM_SYSKEYUP)
            {
               
                 // A release only clears the highlight. Mod_key keeps the last pressed key.
                 byte r1,c1;
                     r1 = KeyList.VK_TO_INDEX[lParam & 0xff, 0];
                     c1 = KeyList.VK_TO_INDEX[lParam & 0xff, 1];
                     if (r1 != 0xFF && c1 != 0xFF)
                     {
                        KeyList.EnterDetected(lParam, ref r1, ref c1);
                        Application.Current.Dispatcher.Invoke(new Action(() => { ComboKeyProgViewModel.Instance.pkb[r1, c1].IsKeyDown = false; }));
                    }

            }
        }
        /// <summary>
        /// Runs on the worker for each click-keyboard FIFO entry, which already carries a row and
        /// column. State 0x01 selects that key and lights it, and any other state only clears its
        /// highlight.
        /// </summary>
        private void MouseDown(byte state, byte key_row, byte key_col)
        {
          if (IsHookStop)
          {
                return;
          }
          if (state == 0x01)
          {
                Mod_key.type = 0;
                Mod_key.keyRow = key_row;
                Mod_key.keyCol = key_col;
                DesContent = KeyList.keyStr[key_row, key_col].ToString();
                Application.Current.Dispatcher.Invoke(new Action(() => { ComboKeyProgViewModel.Instance.pkb[key_row, key_col].IsKeyDown = true; }));
          }
           else
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { ComboKeyProgViewModel.Instance.pkb[key_row, key_col].IsKeyDown = false; }));
            }
        }

         
        /// <summary>
        /// Creates the gate in the unsignaled state before the thread starts, so DoThreadWork's
        /// first WaitOne blocks until OPEN calls Set.
        /// </summary>
        private void StartThread()
        {
            resetEvent = new ManualResetEvent(false);

            thread = new Thread(DoThreadWork);
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Start();
        }

        /// <summary>
        /// Queues three consecutive packets in the device send ring. Two packets carry the six
        /// trigger keys, and the third carries the slot and its mod. Every field is read from
        /// cbkProg.key[index], so CBK_TrigUpdate must run first. All three packets share one Cnt,
        /// stored little-endian in bytes 3 and 4. For example, 0x1234 gives 0x34, 0x12.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte index, CBK_CMD cmd)
        {
            ushort Cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Byte 2 holds i + 1, so the trigger packets are numbered 1 and 2.
            for (int i = 0; i < 2; i++)
            {

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)PROG_CMD;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)CBK_ID;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(Cnt);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(Cnt >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                    // Packet 1 carries trig_key[0..2] and packet 2 carries trig_key[3..5]. Each
                    // 32-bit value takes four little-endian bytes starting at 8, 12 or 16. For
                    // example, 0x00010203 goes out as 03, 02, 01, 00.
                    for (int j = i * 3; j < i * 3 + 3; ++j)
                    {
                        if (j < 6)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (8 + (j - i * 3) * 4)] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (9 + (j - i * 3) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (10 + (j - i * 3) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (11 + (j - i * 3) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                        }
                    }
                
                    // Advance and wrap. Once writeAddr moves, the packet just written is in place
                    // for the device side to take.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= MAX_WRITE_CNT;
                

            }
            // The third packet: byte 2 is the command and byte 5 is the program's key count. Bytes
            // 7 to 9 hold is_actived, the slot mode and the mod type. Byte 16 holds the mod mode,
            // and bytes 17 and 18 hold the interval.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)PROG_CMD;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)CBK_ID;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(Cnt);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(Cnt >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].mod.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[index].mod.mode;
            // The payload at bytes 10 to 15 depends on the mod type. Type 0 uses row and column at
            // bytes 10 and 11. Type 1 uses the button, then X and Y as little-endian 16-bit
            // values, then the wheel byte at 15.
            if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 0x00)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol;
            }
            else if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 0x01)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel;
            }
            // The interval is split little-endian. For example, 300 (0x012C) becomes 0x2C in byte
            // 17 and 0x01 in byte 18.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.interval;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= MAX_WRITE_CNT;
        }

        /// <summary>
        /// Commits the page's state into the selected slot. It takes the trigger keys from
        /// CBKTrigViewModel.cur_cbk and marks the slot active with mode MOD. Mod_key.mode becomes
        /// 2, together with Interval, when IsHot is set, and 1 otherwise.
        /// </summary>
        private void CBK_TrigUpdate()
        {
            // Array Clone gives the slot its own UInt32 array, so later edits to cur_cbk do not
            // reach it.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (UInt32[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;
            if (IsHot)
            {
                Mod_key.mode = 2;
                Mod_key.interval = Interval;
            }
            else
            {
                Mod_key.mode = 1;
            }
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = Mod_key.Clone();

        }

        /// <summary>
        /// Runs only while a device is connected. The order matters: the slot's mod and media are
        /// reset before CBK_TrigUpdate fills them, and SendModData reads the updated slot. Only
        /// after sending is the visible list refreshed.
        /// </summary>
        private void PagePropertyFinish()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Every successful save lowers EnabledLevel on the main window by one.
                MainWindowViewModel.Instance.EnabledLevel--;
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                CBK_TrigUpdate();
                SendModData(Mod_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
       

        /// <summary>
        /// Worker loop. It runs for the life of the process once started. Each pass takes at most
        /// one entry from each hook FIFO and then sleeps 1 ms.
        /// </summary>
        private void DoThreadWork()
        {
            while (true)
            {
                resetEvent.WaitOne();

                // Local snapshot. The UI thread may set this.hook to null between the checks
                // below, and using the snapshot keeps this pass on one Hook.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // The FIFO is empty when readAddr equals writeAddr. The entry's hwnd field is
                    // passed to VKDown as its lParam.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].type == 0)
                        {
                            VKDown(hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[(int)hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) { }
                        }

                        // Advance the read index and wrap it at MAX_PROG_STEP, the same ring size
                        // the hook uses for these FIFOs.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Entries that come from the click keyboard already hold a row and column, so
                    // they skip the VK lookup that VKDown does.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            MouseDown(hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[(int)hook.clickKeyboardFIFO.readAddr].col);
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
    }
}

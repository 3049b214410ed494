/*
 * Edits the action that one combo-key entry performs, either a keyboard key or a mouse action, and
 * sends it to the connected device. PageCmd "OPEN" copies the selected entry's mod into _cur_mod,
 * tells the device to start hooking, creates a Hook and releases a background thread that polls
 * the Hook's two FIFOs. Keys captured there, or mouse choices made through ModMouseCmd, overwrite
 * _cur_mod and DesContent. "SAVE" stops the hook, writes _cur_mod and the trigger keys from
 * CBKTrigViewModel into NavigationViewModel.Instance.cbkProg, and queues three reports in the
 * device's 512-slot send ring. _cur_mod is assigned only in OPEN, so OPEN has to run before
 * ModMouseCmd or SAVE.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using System.Windows;

namespace RenraDex.Keyboard.U87
{
    public class CBKModViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Win32 keyboard message codes. Hook_HookInvoked treats a key-down and a system key-down
        /// (as with Alt held) the same way, and does the same for the two key-up codes.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Shared instance. The getter creates it on first use and the setter replaces it.
        /// </summary>
        private static CBKModViewModel instance;
        public static CBKModViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CBKModViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        #region ModViewModel
        /// <summary>
        /// Only wires ModMouseCmd. _cur_mod, hook and the polling thread stay unset until PageCmd
        /// runs with "OPEN".
        /// </summary>
        public CBKModViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// While true, both hook handlers return at once, so captured keys neither change _cur_mod
        /// nor light keys. Setting it raises no change notification.
        /// </summary>
        private bool _ishookstop;
        public bool IsHookStop
        {
            get
            {
                return _ishookstop;
            }
            set
            {
                _ishookstop = value;
            }
        }
        /// <summary>
        /// Text naming the current mod. It is taken from KeyList.keyStr for a key or from
        /// KeyList.mouseStr for a mouse action.
        /// </summary>
        private string _description;
        public string DesContent
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                RaisePropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Setting true also sets Interval to 24, which overwrites any interval already there.
        /// Setting false leaves Interval as it was.
        /// </summary>
        private bool _ishot;
        public bool IsHot
        {
            get
            {
                return _ishot;
            }
            set
            {
                _ishot = value;
                if(_ishot == true)
                {
                    Interval = 24;
                }
                RaisePropertyChanged("IsHot");
            }
        }

        /// <summary>
        /// Copied into _cur_mod.interval only when IsHot is true at save time. It is sent as two
        /// little-endian bytes.
        /// </summary>
        private ushort _interval;
        public ushort Interval
        {
            get
            {
                return _interval;
            }
            set
            {
                _interval = value;
                RaisePropertyChanged("Interval");
            }
        }

        /// <summary>
        /// Ignores its parameter and runs the OPEN branch of PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Tears down the page. Setting hook to null makes each pass of Do_TMod skip both FIFOs.
        /// The thread itself keeps looping and sleeping 1 ms. If a device is connected (conn_index
        /// is not -1), it receives HOOK_ED_CMD. The highlighted key is deselected, IsHot is turned
        /// off with Interval kept, and key-down highlights are cleared.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if(hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

            }
         
            if (ComboKeyProgViewModel.Instance.curKey != null)
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            if (IsHot == true)
                IsHot = false;
            ComboKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// The string parameter is parsed case-insensitively, so "open" matches OPEN. Enum.Parse
        /// throws on a name that is not in ModModePageCmd, and the cast throws if the parameter is
        /// not a string.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    // Edits a copy returned by Clone. The stored entry's mod is replaced only in
                    // Do_ModFinished, during SAVE.
                    _cur_mod = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();
                    if (_cur_mod.type == (byte)MOD_TYPE.KEY)
                    {
                        DesContent = KeyList.keyStr[_cur_mod.keyRow, _cur_mod.keyCol].ToString();
                    }
                    else
                    {
                        // The first non-zero mouse field sets the text, checked in this order:
                        // button, wheel, X, Y. ModMouseCmd_Execute zeroes all but one of them. If
                        // all four are zero, DesContent keeps its previous text.
                        if (_cur_mod.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[_cur_mod.mouseButton];
                        }
                        else if(_cur_mod.mouseWheel != 0)
                        {
                            // The wheel byte is read as signed. For example, 1 means wheel up, and
                            // 255 is -1, which means wheel down.
                            if((sbyte)_cur_mod.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if(_cur_mod.mouseX != 0)
                        {
                            // X is read as a signed 16-bit value. For example, 8 means right, and
                            // 65528 is -8, which means left.
                            if((short)_cur_mod.mouseX > 0)
                            { 
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if(_cur_mod.mouseY != 0)
                        {
                            // Y is read the same way, but positive means down. For example, 8 is
                            // down, and 65528 (-8) is up.
                            if ((short)_cur_mod.mouseY > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                    }
                    // IsHot is set before Interval because the IsHot setter forces Interval to 24.
                    // In the other order, the stored interval would be lost.
                    if(_cur_mod.mode == (byte)MOD_MODE.HOT)
                    {
                        IsHot = true;
                        Interval = _cur_mod.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }
                    // Tells the connected device, if there is one, to start hooking.
                    // UnloadedCmd_Execute sends the matching HOOK_ED_CMD.
                    if (NavigationViewModel.Instance.conn_index != -1)
                    {
                       if( NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                                 NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                      
                    }

                    // The thread is created only once and reused on later OPENs. Each OPEN makes a
                    // new keyboard Hook. Set releases the thread's WaitOne, and nothing in this
                    // class resets the event, so from then on the thread polls every millisecond.
                    if (tMod == null)
                        Creat_ModThread();
                    hook = new Hook(HookMode.KB);
                    mREvtMod.Set();
                    IsEnabled = true;
                    break;
                // The hook is cleared first so no captured key can change _cur_mod while it is
                // being stored. If no device is connected, Update_SendCmdFinish does nothing, so
                // nothing is stored.
                case ModModePageCmd.SAVE:
                    if(hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    
                    Update_SendCmdFinish();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                // Discards the edit. _cur_mod is never written back, so the stored entry keeps its
                // previous mod.
                case ModModePageCmd.CLOSE:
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

        private Helpers.RelayCommand _modmousecmd;
        public Helpers.RelayCommand ModMouseCmd
        {
            get
            {
                return _modmousecmd;
            }
            set
            {
                _modmousecmd = value;
            }
        }
        /// <summary>
        /// Turns _cur_mod into a mouse action and zeroes all four mouse fields, so only the chosen
        /// field is non-zero, as the OPEN decoding expects. Buttons are stored as 1, 2 and 4 and
        /// also used as indexes into mouseStr, so that table needs at least five entries. An
        /// unknown parameter leaves every mouse field zero and DesContent unchanged. A null
        /// parameter throws on ToString.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {

            _cur_mod.type = (byte)MOD_TYPE.MOUSE;
            _cur_mod.mouseButton = 0;
            _cur_mod.mouseWheel = 0;
            _cur_mod.mouseY = 0;
            _cur_mod.mouseX = 0;
            switch (parameter.ToString())
            {
                case "MB1":
                    _cur_mod.mouseButton = 1;
                    DesContent = KeyList.mouseStr[_cur_mod.mouseButton];
                    break;
                case "MB2":
                    _cur_mod.mouseButton = 2;
                    DesContent = KeyList.mouseStr[_cur_mod.mouseButton];
                    break;
                case "MB3":
                    _cur_mod.mouseButton = 4;
                    DesContent = KeyList.mouseStr[_cur_mod.mouseButton];
                    break;
                case "WHEEL_UP":
                    _cur_mod.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "WHEEL_DOWN":
                    // 255 is the byte form of -1, which OPEN reads back as wheel down.
                    _cur_mod.mouseWheel = 255;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "MOUSE_UP":
                    // 65528 is the 16-bit form of -8, meaning a step of 8 upward. MOUSE_DOWN uses
                    // +8.
                    _cur_mod.mouseY = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "MOUSE_DOWN":
                    _cur_mod.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "MOUSE_LEFT":
                    // The same -8 in 16 bits, here along X. When sent, it goes out as bytes 0xF8,
                    // 0xFF.
                    _cur_mod.mouseX = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "MOUSE_RIGHT":
                    _cur_mod.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Read by Do_TMod on another thread, which copies it to a local before use.
        /// </summary>
        public Hook hook;
        private ModKey _cur_mod;
        private System.Threading.Thread tMod;
        private System.Threading.ManualResetEvent mREvtMod;

        /// <summary>
        /// Runs on the polling thread. The key code is masked to its low byte before the
        /// KeyList.VK_TO_INDEX lookup. A 255 in either column marks a key with no row/column, and
        /// that key is ignored. On key-down, the key becomes the mod and its on-screen key is lit.
        /// Key-up only clears the light, so the last key pressed is the one kept.
        /// </summary>
        private void Hook_HookInvoked(int msg, int vkCode)
        {
            if (IsHookStop == true)
                return;

            switch (msg)
            {
                case WM_KEYDOWN:
                case WM_SYSKEYDOWN:

                    byte rI = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
                    byte lI = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
                    if (rI != 255 && lI != 255)
                    {
                        _cur_mod.type = (byte)MOD_TYPE.KEY;
                        // Row and column are passed by ref, so EnterDetected can replace them
                        // before they are used.
                        KeyList.EnterDetected(vkCode, ref rI, ref lI);
                        _cur_mod.keyRow = rI;
                        _cur_mod.keyCol = lI;
                        // This change notification is raised from the polling thread, not the UI
                        // thread.
                        DesContent = KeyList.keyStr[rI, lI].ToString();
                        // Invoke blocks the polling thread until the UI thread has set the
                        // highlight on the pkb grid.
                        App.Current.Dispatcher.Invoke(() =>
                        {
                            ComboKeyProgViewModel.Instance.pkb[rI, lI].IsKeyDown = true;
                        });
                    }

                    break;
                case WM_KEYUP:
                case WM_SYSKEYUP:

                    byte i = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
                    byte j = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
                    if (i != 255 && j != 255)
                    {
                        // The same EnterDetected adjustment is applied as on key-down, so the
                        // key-up clears the same cell that was lit.
                        KeyList.EnterDetected(vkCode, ref i, ref j);
                        App.Current.Dispatcher.Invoke(() =>
                        {
                            ComboKeyProgViewModel.Instance.pkb[i, j].IsKeyDown = false;
                        });
                        
                    }
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Handles presses on the on-screen keyboard, which arrive with row and column already
        /// resolved. A state of 1 means pressed and any other value means released. There is no 255
        /// check here, so row and col have to be valid indexes into keyStr and pkb.
        /// </summary>
        private void Hook_HookWithRowColInvoked(byte state, byte row, byte col)
        {
            
            if (IsHookStop == true)
                return;

            
            if (state == 1)
            {
                _cur_mod.type = (byte)MOD_TYPE.KEY;
                _cur_mod.keyRow = row;
                _cur_mod.keyCol = col;

                DesContent = KeyList.keyStr[row, col].ToString();
                App.Current.Dispatcher.Invoke(() =>
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                });
            }
            else
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                });
            }
            
        }
        /// <summary>
        /// The event starts unsignaled, so the new thread blocks until OPEN calls Set. IsBackground
        /// is not set, so by the .NET default this is a foreground thread.
        /// </summary>
        private void Creat_ModThread()
        {
            mREvtMod = new System.Threading.ManualResetEvent(false);
            tMod = new System.Threading.Thread(Do_TMod);
            tMod.Priority = ThreadPriority.BelowNormal;
            tMod.Start();
        }
        /// <summary>
        /// Queues three reports for entry index in the connected device's send ring. It uses
        /// conn_index without checking it, so the caller has to ensure it is not -1. The data is
        /// read from cbkProg.key[index], so Do_ModFinished must run first. Each report starts with
        /// bytes 8 and 13, carries check_sum little-endian in bytes 3–4 and index in byte 6, and
        /// moves writeAddr one slot on.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte index, CBK_CMD cmd)
        {
            // This one value is written into all three reports.
            ushort check_sum = ComboKeyProgViewModel.Instance.UpdateCntStep();
            //mod key
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)check_sum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(check_sum >> 8);
                // The two trigger reports are tagged 1 and 2 in byte 2. The third report carries
                // cmd in that byte.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // Each trigger report carries three of the six trig_key values, four little-endian
                // bytes each, starting at byte 8. For i=1, j runs 3 to 5 and lands at offsets 8,
                // 12 and 16. With trig_key[3]=0x00010203, bytes 8–11 are 03, 02, 01, 00.
                for (int j = i * 3; j < (i * 3 + 3); j++)
                {
                    if (j >= 6)
                        break;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]) >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]) >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]) >> 24);
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                // The ring wraps at 512, so from slot 511 the next write goes to slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            //key
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 13;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(check_sum);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(check_sum >> 8);
            // Byte 5 holds the program's key count, and bytes 7–9 hold the entry's active flag,
            // key mode and mod type.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].mod.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[index].mod.mode;
            // Bytes 10–15 depend on the mod type. A key fills bytes 10–11 with row and column. A
            // mouse action fills the button, X and Y as little-endian pairs, and the wheel.
            if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == (byte)MOD_TYPE.KEY)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol;
            }
            else if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == (byte)MOD_TYPE.MOUSE)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel;
            }
            // The interval is sent in bytes 17–18 whatever the mode is. In NORMAL mode it is
            // whatever value _cur_mod already held.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

       

        /// <summary>
        /// Writes the edit into the stored entry. It copies cur_cbk's trigger array into a new
        /// array, marks the entry active and in MOD mode, stamps HOT with Interval or NORMAL into
        /// _cur_mod, then stores a Clone of _cur_mod.
        /// </summary>
        private void Do_ModFinished()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = (byte)KEY_ACTIVED.ACTIVE;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;
            if (IsHot)
            {
                _cur_mod.mode = (byte)MOD_MODE.HOT;
                _cur_mod.interval = Interval;
            }
            else
            {
                _cur_mod.mode = (byte)MOD_MODE.NORMAL;
            }
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = _cur_mod.Clone();
        }
        /// <summary>
        /// Does work only when a device is connected. It decrements EnabledLevel and calls
        /// CBK_ModReset and CBK_MediaReset on the entry before rewriting it. Do_ModFinished must
        /// come before SendModData because SendModData reads the stored entry. UpdateCBKList then
        /// refreshes the list.
        /// </summary>
        private void Update_SendCmdFinish()
        {
            
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                Do_ModFinished();
                SendModData(_cur_mod, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }
        /// <summary>
        /// Polling loop that never returns. WaitOne blocks only until the first OPEN. Each pass
        /// takes at most one entry from each FIFO and then sleeps 1 ms. A FIFO is empty when
        /// readAddr equals writeAddr, and both FIFOs wrap at MAX_PROG_STEP.
        /// </summary>
        private void Do_TMod()
        {
            for (; ; )
            {
                mREvtMod.WaitOne();
                // A local copy keeps one Hook for the whole pass, even if the UI thread sets
                // this.hook to null partway through.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's wParam is passed as the message code and its hwnd field
                            // as the key code.
                            Hook_HookInvoked(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                             hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }

                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Clicks on the on-screen keyboard are handled in the same pass as hooked
                        // keys, with one entry from each per pass.
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                            Hook_HookWithRowColInvoked(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                                               hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                                               hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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

                System.Threading.Thread.Sleep(1);
            }
        }

    }
}

/*
 * Edits the action that a combo key program entry sends when it fires: one keyboard key or a mouse
 * button, wheel step or pointer move, optionally repeated at an interval. Opening the page
 * (PageCmd OPEN, also run on load) clones the entry's stored mod key into modKey, shows its text
 * in DesContent, sends HOOK_OP_CMD to the connected device, starts one polling thread and installs
 * a keyboard Hook. The thread drains the hook's keyboard and on-screen click FIFOs and writes each
 * pressed key into modKey, while ModMouseCmd writes mouse actions instead. SAVE stores modKey back
 * into the program and queues three packets in the device's send ring; CLOSE and unload remove the
 * hook.
 */
using System;
using RenraDex.Helpers;
using System.Windows;
using System.Management;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Input;

namespace RenraDex.Keyboard.M96F
{
    public class CBKModViewModel : ViewModelBase
    {

        private static CBKModViewModel cbkModViewModel;
        /// <summary>
        /// Created lazily on first read; the setter lets another instance replace it.
        /// </summary>
        public static CBKModViewModel Instance
        {
            get
            {
                if (cbkModViewModel == null)
                    cbkModViewModel = new CBKModViewModel();
                return cbkModViewModel;
            }

            set
            {
                cbkModViewModel = value;
            }
        }

        /// <summary>
        /// Current hook, or null when none is installed. The polling thread reads this field on
        /// each pass, so setting it to null stops event processing without stopping the thread.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working copy being edited. It is a clone, so the program entry is unchanged until
        /// StoreModKey writes a clone of it back.
        /// </summary>
        private ModKey modKey;

        public CBKModViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// When true, both message handlers return at once. HookCmdThr still dequeues the entries,
        /// so events arriving meanwhile are dropped rather than held for later.
        /// </summary>
        private bool isHookStop = false;
        public bool IsHookStop
        {
            get
            {
                return isHookStop;
            }
            set
            {
                isHookStop = value;
            }
        }

        private string desContent;
        public string DesContent
        {
            get
            {
                return desContent;
            }
            set
            {
                desContent = value;
                RaisePropertyChanged("DesContent");
            }
        }

        

        private bool isHot = false;
        /// <summary>
        /// Hot mode repeats the action. Switching it on resets Interval to 24, so a caller that
        /// wants a stored interval must assign Interval after IsHot, as OPEN does.
        /// </summary>
        public bool IsHot
        {
            get
            {
                return isHot;
            }
            set
            {
                isHot = value;
                if (isHot)
                {
                    Interval = 24;
                }
                RaisePropertyChanged("IsHot");
            }
        }


        private ushort interval;
        /// <summary>
        /// Repeat interval for hot mode. StoreModKey copies it into modKey only when IsHot is true,
        /// and SendModData sends it as two bytes, low byte first.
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
                RaisePropertyChanged("Interval");
            }
        }



        /// <summary>
        /// Page load reuses the OPEN path, so first load and reopening share one setup.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(ModModePageCmd.OPEN.ToString());
        }

        /// <summary>
        /// Undoes what OPEN set up: removes the hook, sends HOOK_ED_CMD to the connected device if
        /// there is one, deselects the current key, turns off hot mode and clears the on-screen
        /// key-down marks.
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
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsHot == true)
            {
                IsHot = false;
            }

            ComboKeyProgViewModel.Instance.KeyDownClear();
        }
        /// <summary>
        /// The parameter must be the name of a ModModePageCmd value, matched without regard to
        /// case; Enum.Parse throws for any other string, and a non-string parameter fails the cast.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    // Cloned so that edits made before SAVE, or thrown away by CLOSE, never touch
                    // the stored entry.
                    modKey = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();
                    // Type 0 is shown as a key. For any other type the first nonzero mouse field
                    // wins, in the order button, wheel, X, Y; if all four are zero, DesContent
                    // keeps its previous text.
                    if(modKey.type == 0)
                    {
                        DesContent = KeyList.keyStr[modKey.keyRow, modKey.keyCol].ToString();
                    }
                    else if(modKey.mouseButton != 0)
                    {
                        DesContent = KeyList.mouseStr[modKey.mouseButton];
                    }
                    else if (modKey.mouseWheel != 0)
                    {
                        // The wheel is stored as an unsigned byte. Casting to sbyte makes 0xff
                        // read as -1, which shows as wheel down, and 0x01 shows as wheel up.
                        if((sbyte)modKey.mouseWheel > 0)
                            DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                        else
                            DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    }
                    else if (modKey.mouseX != 0)
                    {
                        // Same signed reading for 16-bit moves: 0xfff8 becomes -8 and shows as
                        // left, and 0x0008 shows as right.
                        if((short)modKey.mouseX > 0)
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                        else
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    }
                    else if (modKey.mouseY != 0)
                    {
                        // On Y a positive value is down, matching ModMouseCmd_Execute, which
                        // stores 0x0008 for MouseDown.
                        if ((short)modKey.mouseY > 0)
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                        else
                            DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    }

                    // Mode 2 is treated as hot. IsHot must be set before Interval, because its
                    // setter overwrites Interval with 24.
                    if(modKey.mode == 2)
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
                    // The polling thread and its event are created once and reused by later OPENs;
                    // only the Hook is replaced each time.
                    if (hookHookThr == null)
                    {
                        Thr_Init();
                    }

                    hook = new Hook(HookMode.KB);
                    // Releases the waiting thread. The event is manual-reset and nothing here
                    // resets it, so after the first OPEN the thread keeps polling every
                    // millisecond and finds no work whenever hook is null.
                    manualResetEvent.Set();
                    IsEnabled = true;
                    break;
                case ModModePageCmd.SAVE:
                    // Removing the hook first stops new key events from changing modKey while it
                    // is stored and sent.
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SaveData();
                    if(ComboKeyProgViewModel.Instance.curKey != null)
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                case ModModePageCmd.CLOSE:
                    // CLOSE drops the modKey edits: nothing is stored or sent to the device.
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


        private RelayCommand modMouseCmd;
        public RelayCommand ModMouseCmd
        {
            get
            {
                return modMouseCmd;
            }
            set
            {
                modMouseCmd = value;
            }
        }

        /// <summary>
        /// Replaces any key or earlier mouse action. Type becomes mouse and all four mouse fields
        /// are zeroed before the chosen one is set, so for a known parameter exactly one field is
        /// nonzero, and that is the field OPEN later uses to describe it. An unknown parameter
        /// leaves all four at zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            modKey.type = (byte)(KEY_TYPE.MOUSE);
            modKey.mouseButton = 0; 
            modKey.mouseWheel = 0;
            modKey.mouseY = 0;
            modKey.mouseX = 0;
            switch (parameter.ToString())
            {
                case "LeftKey":
                    // Button values 1, 2 and 4 also serve directly as indexes into mouseStr.
                    modKey.mouseButton = 1;
                    DesContent = KeyList.mouseStr[modKey.mouseButton];
                    break;
                case "RightKey":
                    modKey.mouseButton = 2;
                    DesContent = KeyList.mouseStr[modKey.mouseButton];
                    break;
                case "MiddleKey":
                    modKey.mouseButton = 4;
                    DesContent = KeyList.mouseStr[modKey.mouseButton];
                    break;
                case "WheelUp":
                    modKey.mouseWheel = 0x01;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "WheelDown":
                    // 0xff is -1 as a signed byte, one step down; WheelUp stores +1.
                    modKey.mouseWheel = 0xff;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "MouseUP":
                    // 0xfff8 is -8 as a signed 16-bit value, a move of -8 on Y; MouseDown stores
                    // +8.
                    modKey.mouseY = 0xfff8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "MouseDown":
                    modKey.mouseY = 0x0008;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "MouseLeft":
                    modKey.mouseX = 0xfff8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "MouseRight":
                    modKey.mouseX = 0x0008;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }


        /// <summary>
        /// Handles one keyboard hook record on the polling thread. parm_nInputState carries the key
        /// code: its low byte indexes VK_TO_INDEX, whose two columns give row and column, and 0xff
        /// in either column means the key has no place on this layout and is ignored. Key down
        /// records the key into modKey; key up only clears the on-screen mark.
        /// </summary>
        private void MsgProc(int parm_nMessageValue, int parm_nInputState)
        {
            if (IsHookStop)
            {
                return;
            }
            if (parm_nMessageValue == Hook.WM_KEYDOWN || parm_nMessageValue == Hook.WM_SYSKEYDOWN)
            {
                byte keyRow, keyCol;
                keyRow = KeyList.VK_TO_INDEX[parm_nInputState & 0xff, 0];
                keyCol = KeyList.VK_TO_INDEX[parm_nInputState & 0xff, 1];
                if (keyRow != 0xff && keyCol != 0xff)
                {
                    modKey.type = (byte)(KEY_TYPE.KEY);
                    // Passed by ref so it can change row and column, using the full input state,
                    // before they are used.
                    KeyList.EnterDetected(parm_nInputState, ref keyRow, ref keyCol);
                    modKey.keyRow = keyRow;
                    modKey.keyCol = keyCol;
                    DesContent = KeyList.keyStr[keyRow, keyCol].ToString();
                    // Invoke runs the change on the UI thread and blocks this polling thread until
                    // it finishes.
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        ComboKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = true;
                    });
                }
                    
            }
            else if (parm_nMessageValue == Hook.WM_KEYUP || parm_nMessageValue == Hook.WM_SYSKEYUP)
            {
                byte keyRow, keyCol;
                keyRow = KeyList.VK_TO_INDEX[parm_nInputState & 0xff, 0];
                keyCol = KeyList.VK_TO_INDEX[parm_nInputState & 0xff, 1];
                if (keyRow != 0xff && keyCol != 0xff)
                {
                    KeyList.EnterDetected(parm_nInputState, ref keyRow, ref keyCol);
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        ComboKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = false;
                    });
                }
            }
        }






        /// <summary>
        /// Handles a key clicked on the on-screen keyboard, which already supplies row and column,
        /// so no key-code lookup is needed. State 0x01 is a press and sets modKey; any other state
        /// only releases the on-screen mark.
        /// </summary>
        private void ClickKeyboardMsgProc(byte state, byte row, byte col)
        {
            if (IsHookStop)
            {
                return;
            }
            if (state == 0x01)
            {
                modKey.type = (byte)(KEY_TYPE.KEY);
                modKey.keyRow = row;
                modKey.keyCol = col;
                DesContent = KeyList.keyStr[row, col].ToString();
                Application.Current.Dispatcher.Invoke((Action)delegate
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke((Action)delegate
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                });
            }
        }

        /// <summary>
        /// Created by Thr_Init on the first OPEN and never replaced; the null check in OPEN relies
        /// on that.
        /// </summary>
        private Thread hookHookThr;
        private ManualResetEvent manualResetEvent;

        /// <summary>
        /// The event starts unsignaled, so the thread blocks in WaitOne until OPEN calls Set.
        /// Below-normal priority keeps the polling from competing with the UI thread.
        /// </summary>
        private void Thr_Init()
        {
            manualResetEvent = new ManualResetEvent(false);
            hookHookThr = new Thread(new ThreadStart(HookCmdThr));
            hookHookThr.Priority = ThreadPriority.BelowNormal;
            hookHookThr.Start();
        }

        
        /// <summary>
        /// Queues a command for program entry index as three consecutive slots in the device's
        /// 512-slot send ring. Each slot starts with 0x08, 0x0d and carries the update counter in
        /// bytes 3-4, low byte first. Slots with byte 2 set to 1 and 2 carry trig_key 0-2 and 3-5;
        /// the last slot carries cmd and the action. All fields are read from cbkProg.key[index],
        /// so StoreModKey must run first.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte index, CBK_CMD cmd)
        {
            // One counter value is taken and written into all three slots.
            ushort upd_cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();
            for (int i = 0; i < 2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)upd_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(upd_cnt >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                // Each slot holds three 32-bit trig_key values, four bytes each from offset 8, low
                // byte first. For example, with i = 1 and j = 4, trig_key[4] = 0x00112233 goes to
                // offsets 12-15 as 0x33, 0x22, 0x11, 0x00.
                for (int j = i * 3; j < (i * 3 + 3); j++)
                { 
                    if (j < 6)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }
                // Advance and wrap, so after slot 511 writing resumes at slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)upd_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(upd_cnt >> 8);

            // Final slot: byte 2 is the command, 5 the program's key count, 6 the entry index, 7
            // its active flag, 8 the entry mode and 9 the action type.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(cmd);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mode);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].mod.type;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[index].mod.mode;
            // Bytes 10-15 depend on the type: row and column for a key; for a mouse action, the
            // button, then X and Y as 16-bit values low byte first, then the wheel byte. Byte 16
            // holds the repeat mode and bytes 17-18 the interval.
            if(NavigationViewModel.Instance.cbkProg.key[index].mod.type == (byte)(KEY_TYPE.KEY))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol;
            }
            else if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == (byte)(KEY_TYPE.MOUSE))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel;
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.interval;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval >> 8);


            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Writes the edited action into the program entry at new_cbk_index. Trigger keys are
        /// copied from the trigger page's current combo, and the entry is marked active and set to
        /// mod mode. Both the trig_key array and modKey are cloned, so later edits on either page
        /// do not alter the stored entry.
        /// </summary>
        private void StoreModKey()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;
            // The interval is copied only in hot mode; in single mode modKey keeps the interval it
            // was opened with.
            if (IsHot == true)
            {
                modKey.mode = (byte)(MOD_MODE.HOT_UP);
                modKey.interval = Interval;
            }
            else
            {
                modKey.mode = (byte)(MOD_MODE.SINGLE);
            }
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = modKey.Clone();
        }

        /// <summary>
        /// Runs only while a device is connected; otherwise nothing is stored. The order matters:
        /// the entry's existing mod and media data are reset, EnabledLevel is lowered by one, the
        /// new action is stored, and SendModData then reads that stored entry.
        /// </summary>
        private void SaveData()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;

                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                StoreModKey();
                SendModData(modKey, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);

                // Refreshes the program list after the packets are queued.
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }


        /// <summary>
        /// Polling loop on the worker thread. Each pass handles at most one record from each FIFO
        /// and then sleeps 1 ms, so a burst is drained one record per queue per pass. A record is
        /// waiting when the read and write indexes differ, and the read index wraps at
        /// MAX_PROG_STEP.
        /// </summary>
        private void HookCmdThr()
        {
            while (true)
            {
                manualResetEvent.WaitOne();
                // Local copy, because the UI thread sets hook to null on SAVE, CLOSE and unload;
                // reading the field again between the check and its use could return null.
                Hook hook = this.hook;
                if(hook != null)
                {

                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // For keyboard records, wParam carries the message and the record's hwnd
                        // field carries the key code that MsgProc expects.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            MsgProc(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // The read index advances only after the record has been handled.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }


                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Click records carry the press state together with the row and column of
                        // the clicked key.
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == (byte)Hook.ClickType.KEYBOARD)
                        {
                            ClickKeyboardMsgProc(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                // Sleeping 1 ms keeps this loop from spinning at full speed while the event stays
                // signaled.
                Thread.Sleep(1);
            }
        }
    }
}

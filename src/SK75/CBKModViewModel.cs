/*
 * Lets the user assign a keyboard key or a mouse action (a "mod") to the selected combo-key slot,
 * then writes it to the connected device. OPEN copies the slot's stored mod into a working copy,
 * shows its description, switches the device into hook mode and starts a polling thread once. That
 * thread drains the hook's two ring buffers and routes physical key presses and on-screen keyboard
 * clicks into the working copy, while the mouse command buttons edit the same copy. SAVE copies
 * the working mod back into the shared program held by NavigationViewModel and queues three HID
 * reports. OPEN must run before any command or hook event, because they all write into the working
 * copy.
 */
using System;
using RenraDex.Helpers;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.SK75
{
    public class CBKModViewModel : ViewModelBase
    {
        #region static
        /// <summary>
        /// Lazily created on the first read of Instance; the setter can replace it, and later reads
        /// then return the replacement.
        /// </summary>
        static CBKModViewModel _instance = null;
        /// <summary> 
        /// 实例化对象 
        /// </summary> 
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

        #endregion

        #region private member
        /// <summary>
        /// While true, both receive handlers return at once. ThreadProc still advances the read
        /// index, so events that arrive meanwhile are dropped, not deferred.
        /// </summary>
        private bool m_isHookStop = false;
        private string m_desContent;

        /// <summary>
        /// Mirrors a mod mode of 2; SAVE turns it into mode 2 with an interval, or mode 1 when
        /// false.
        /// </summary>
        private bool m_hot = false;

        /// <summary>
        /// Sent to the device as two little-endian bytes (17 and 18 of the SET report).
        /// </summary>
        private ushort m_interval = 0;
        /// <summary>
        /// Created on each OPEN, and cleared and nulled on SAVE, CLOSE and unload; ThreadProc
        /// copies it into a local on every pass.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Created once, on the first OPEN, and reused by every later OPEN.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Starts unsignaled, so the polling thread blocks until OPEN calls Set; nothing in this
        /// class resets it, so afterwards the thread polls continuously.
        /// </summary>
        private ManualResetEvent mre;
        #endregion

        #region public member

        //修改鼠标
        private RelayCommand m_modMouseCmd;


        /// <summary>
        /// Bound to the mouse action buttons; the parameter string picks the action in
        /// ModMouseCmd_Execute.
        /// </summary>
        public RelayCommand ModMouseCmd
        {
            get { return this.m_modMouseCmd; }
            set { this.m_modMouseCmd = value; }
        }

        /// <summary>
        /// Working copy, filled from the slot's stored mod on OPEN and edited by the command and
        /// hook handlers; it reaches cbkProg only through UpdateLocalCBKModData during SAVE.
        /// </summary>
        private ModKey new_mod_key;
        #endregion

        #region public property
        /// <summary> 
        /// 得到用来判断Hook消息分发的值。 
        /// </summary> 
        public bool IsHookStop
        {
            get { return m_isHookStop; }
            set { m_isHookStop = value; }
        }

        /// <summary> 
        /// 得到或设置TextBox中显示的内容。 
        /// </summary> 
        /// <value>The text box content.</value> 
        public string DesContent
        {
            get { return this.m_desContent; }
            set
            {
                this.m_desContent = value;
                OnPropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Turning it on forces Interval to 24 before notifying, so any stored interval must be
        /// assigned after IsHot, as OPEN does.
        /// </summary>
        public bool IsHot
        {
            get { return this.m_hot; }
            set
            {
                this.m_hot = value;
                if (m_hot == true)
                {
                    Interval = 24;
                }
                OnPropertyChanged("IsHot");
            }
        }

        public UInt16 Interval
        {
            get { return this.m_interval; }
            set
            {
                this.m_interval = value;
                OnPropertyChanged("Interval");
            }
        }
        #endregion

        /// <summary>
        /// Only the mouse command is wired here; the page commands come from the base view model.
        /// </summary>
        public CBKModViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }
        /// <summary>
        /// Issues OPEN when the view loads, so loading and reopening run the same setup.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Tears down what OPEN set up: the hook, the device's hook mode, the selected key, the hot
        /// flag and any key highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }
            //设备 监控 按键 读数据 模式
            if(NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            // Clearing IsHot leaves Interval at its last value; only setting it true changes
            // Interval.
            if (this.IsHot == true)
            {
                this.IsHot = false;
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();
        }

        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" and "OPEN" both map to OPEN; a name that is not a
            // ModModePageCmd member makes Enum.Parse throw ArgumentException.
            ModModePageCmd cmd = (ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);


            switch (cmd)
            {
                case ModModePageCmd.OPEN:
                    // Takes the mod of the slot chosen in ComboKeyProgViewModel (new_cbk_index) as
                    // the working copy.
                    this.new_mod_key = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();

                    // Type 0 names a key cell by row and column. Otherwise the first non-zero
                    // mouse field, in the order button, wheel, X, Y, picks the text; if all are
                    // zero, DesContent keeps its previous text.
                    if (this.new_mod_key.type == 0)
                    {
                        DesContent = KeyList.keyStr[this.new_mod_key.keyRow,this.new_mod_key.keyCol].ToString();
                    }
                    else
                    {
                        if (this.new_mod_key.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[this.new_mod_key.mouseButton];
                        }
                        else if (this.new_mod_key.mouseWheel != 0)
                        {
                            // The wheel byte is read as signed: 1 gives wheel up and 0xFF becomes
                            // -1, giving wheel down, which matches the values ModMouseCmd_Execute
                            // stores.
                            if ((sbyte)this.new_mod_key.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];

                            }
                        }
                        else if (this.new_mod_key.mouseX != 0)
                        {
                            // mouseX is read as a signed 16-bit value: 8 means right and 0xFFF8
                            // becomes -8, meaning left.
                            if ((short)this.new_mod_key.mouseX > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (this.new_mod_key.mouseY != 0)
                        {
                            // mouseY uses the same sign rule: 8 shows as down and 0xFFF8 (-8)
                            // shows as up.
                            if ((short)this.new_mod_key.mouseY > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                    }
                    // Mode 2 is the hot mode. IsHot = true first forces Interval to 24, then the
                    // stored interval replaces it; swapping these two lines would always show 24.
                    if (this.new_mod_key.mode == 2)
                    {
                        IsHot = true;
                        Interval = this.new_mod_key.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }

                    // Asks the device to enter hook mode; UnloadedCmd_Execute sends the matching
                    // HOOK_ED_CMD.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    // Starts the polling thread only on the first OPEN.
                    if (thread == null)
                    {
                        ThreadInit();
                    }
                    // A fresh hook per OPEN; the polling thread picks it up on its next pass
                    // through the this.hook snapshot.
                    hook = new Hook(HookMode.KB);
                    // Releases the polling thread; once set, the event stays signaled.
                    mre.Set();
                    IsEnabled = true;
                    break;

                // Drops the hook before saving so that the polling thread finds no hook on its
                // next pass and feeds no further events. Unlike CLOSE, SAVE does not clear
                // IsEnabled.
                case ModModePageCmd.SAVE:
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    SaveMod();
                    if (ComboKeyProgViewModel.Instance.curKey != null)
                    {
                        ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;

                // Discards the working copy: nothing is written to cbkProg or sent to the device.
                case ModModePageCmd.CLOSE:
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

                default:
                    break;
            }
        }

        /// <summary>
        /// Sets type 1 and zeroes every mouse field first, so exactly one field is non-zero
        /// afterwards; OPEN's first-non-zero decoding then reads back the same action. An unknown
        /// parameter leaves a type 1 mod with all fields zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            this.new_mod_key.type = 1;
            this.new_mod_key.mouseButton = 0;
            this.new_mod_key.mouseWheel = 0;
            this.new_mod_key.mouseY = 0;
            this.new_mod_key.mouseX = 0;

            switch (parameter.ToString())
            {
                case "L":
                    // Button codes 1, 2 and 4 also index mouseStr directly, so mouseStr must have
                    // an entry at index 4.
                    this.new_mod_key.mouseButton = 1;
                    this.DesContent = KeyList.mouseStr[this.new_mod_key.mouseButton];
                        break;

                case "R":
                    this.new_mod_key.mouseButton = 2;
                    this.DesContent = KeyList.mouseStr[this.new_mod_key.mouseButton];
                    break;

                case "M":
                    this.new_mod_key.mouseButton = 4;
                    this.DesContent = KeyList.mouseStr[this.new_mod_key.mouseButton];
                    break;

                case "WUP":
                    this.new_mod_key.mouseWheel = 1;
                    this.DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;

                case "WDOWN":
                    // 0xFF is -1 as a signed byte, which OPEN shows as wheel down.
                    this.new_mod_key.mouseWheel = 0xFF;
                    this.DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;

                case "MUP":
                    // 0xFFF8 is -8 as a signed 16-bit value, which OPEN decodes as up; MDOWN
                    // stores +8.
                    this.new_mod_key.mouseY = 0xFFF8;
                    this.DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "MDOWN":
                    this.new_mod_key.mouseY = 8;
                    this.DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;

                case "MLEFT":
                    this.new_mod_key.mouseX = 0xFFF8;
                    this.DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;

                case "MRIGHT":
                    this.new_mod_key.mouseX = 8;
                    this.DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on the polling thread for each keyboard hook entry. A key down becomes the new
        /// keyboard mod and highlights its on-screen cell; a key up only removes the highlight.
        /// </summary>
        private void ReceiveMessage(int msg, int vkCode)
        {
            if (IsHookStop)
            {
                return;
            }

            if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)
            {
                byte t_r;
                byte t_c;
                // Masking with 0xFF keeps the index within 0..255; for example 0x1A4 looks up row
                // 0xA4. A value of 255 in either column marks a key with no cell, and that key is
                // ignored.
                t_r = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
                t_c = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];

                if(t_r != 255 && t_c != 255)
                {
                    this.new_mod_key.type = 0;
                    // EnterDetected can rewrite t_r and t_c through ref before they are stored, so
                    // the cell shown and saved can differ from the raw table lookup.
                    KeyList.EnterDetected(vkCode, ref t_r, ref t_c);
                    this.new_mod_key.keyRow = t_r;
                    this.new_mod_key.keyCol = t_c;
                    DesContent = KeyList.keyStr[t_r, t_c].ToString();

                    //切换状态
                    Application.Current.Dispatcher.Invoke
                    (
                        delegate
                        {
                            ComboKeyProgViewModel.Instance.pkb[t_r,t_c].IsKeyDown = true;
                        }
                    );
                }
            }
            else if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
            {
                byte t_r;
                byte t_c;
                t_r = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
                t_c = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];

                if (t_r != 255 && t_c != 255)
                {
                    // The same remapping runs on key up, so the release clears the same cell that
                    // the press highlighted.
                    KeyList.EnterDetected(vkCode, ref t_r, ref t_c);

                    //切换状态
                    Application.Current.Dispatcher.Invoke
                    (
                        delegate
                        {
                            ComboKeyProgViewModel.Instance.pkb[t_r,t_c].IsKeyDown = false;
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Handles clicks on the on-screen keyboard. A state of 1 is a press and sets the mod to
        /// that cell; any other state counts as a release and only clears the highlight. Row and
        /// column are used as given.
        /// </summary>
        private void ReceiveClickMessage(byte type, byte row, byte col)
        {
            if (IsHookStop)
            {
                return;
            }

            if (type == 1)
            {
                //新的按键
                this.new_mod_key.type = 0;
                this.new_mod_key.keyRow = row;
                this.new_mod_key.keyCol = col;
                DesContent = KeyList.keyStr[row, col].ToString();
                //切换状态
                Application.Current.Dispatcher.Invoke
                (
                    delegate
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }
                );
            }
            else
            {
                //切换状态
                Application.Current.Dispatcher.Invoke
                (
                    delegate
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    }
                );
            }
        }

        /// <summary>
        /// Builds the event unsignaled before starting the thread, so ThreadProc's first WaitOne
        /// blocks until OPEN calls Set.
        /// </summary>
        private void ThreadInit()
        {
            this.mre = new ManualResetEvent(false);
            this.thread = new Thread(ThreadProc);
            this.thread.Priority = ThreadPriority.BelowNormal;
            this.thread.Start();
        }




        /// <summary>
        /// 发送修改Mod
        /// </summary>
        public void SendModData(ModKey _mod_key, byte index, CBK_CMD cmd)
        {
            ushort cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();

            // Two trigger reports, with sub-command 1 and then 2 in byte 2. Report j carries
            // trig_key[3j..3j+2] as little-endian 32-bit values at offsets 8, 12 and 16. For
            // example, j = 1 and i = 4 write at offset 8 + (4 - 3) * 4 = 12, and a value
            // 0x00112233 is stored as 33 22 11 00.
            for (int j = 0; j < 2; j++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(0x08);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)(0x0D);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(0x01 + j);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                for (int i = (j * 3); i < ((j * 3) + 3); i++)
                {
                    if (i < 6)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + ((i - (j * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[i]);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + ((i - (j * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[i] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + ((i - (j * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[i] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + ((i - (j * 3)) * 4)] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[i] >> 24);
                    }
                }

                // Advances the ring write index, wrapping at 512 so it stays within 0..511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // The final report carries the command and the mod itself: byte 5 holds the program's
            // key count, 6 the slot, 7 the active flag, 8 the slot mode, 9 the mod type, 16 the
            // mod mode, and 17–18 the interval.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)(0x08);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)(0x0D);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(cnt);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[(int)index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].mode);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mode;

            // Type 0 sends row and column in bytes 10–11. Type 1 sends the button in byte 10, X in
            // bytes 11–12 and Y in bytes 13–14 (low byte first), and the wheel in byte 15. For
            // example, mouseX 0xFFF8 is sent as F8 FF.
            if (NavigationViewModel.Instance.cbkProg.key[(int)index].mod.type == 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.keyCol;
            }
            else if (NavigationViewModel.Instance.cbkProg.key[(int)index].mod.type == 1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseX);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseY);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[(int)index].mod.mouseWheel;
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].mod.interval);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].mod.interval >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Commits the page state to the selected slot: trigger keys copied from CBKTrigViewModel's
        /// current combo, active flag 1, slot mode MOD, then the working mod with mode 2 plus the
        /// interval when hot, or mode 1 otherwise.
        /// </summary>
        private void UpdateLocalCBKModData()
        {
            // Array.Clone gives the slot its own array, so later edits to cur_cbk.trig_key do not
            // reach it.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;
            if (this.IsHot == true)
            {
                this.new_mod_key.mode = 0x02;
                this.new_mod_key.interval = this.Interval;
            }
            else
            {
                // In mode 1 the mod keeps whatever interval it already held; only hot mode copies
                // Interval in.
                this.new_mod_key.mode = 0x01;
            }
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = this.new_mod_key.Clone();
        }

        /// <summary>
        /// 保存修改MOD
        /// </summary>
        private void SaveMod()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                UpdateLocalCBKModData();
                SendModData(this.new_mod_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                 ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }

        /// <summary>
        /// Runs forever on its own thread. Each pass takes at most one entry from each hook FIFO
        /// and then sleeps about 1 ms, so each queue drains at roughly one entry per millisecond.
        /// </summary>
        private void ThreadProc()
        {
            while (true)
            {
                mre.WaitOne();
                // The local snapshot keeps one hook for the whole pass, even if the UI thread sets
                // this.hook to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A FIFO is empty when its read and write indexes are equal; the read index
                    // wraps at MAX_PROG_STEP.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // Type 0 entries are keyboard hook events; their wParam and hwnd
                            // fields are passed as the message and the key code.
                            ReceiveMessage(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while ((true)) { };
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            // The state field is passed as the press/release flag that
                            // ReceiveClickMessage tests against 1.
                            ReceiveClickMessage(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while ((true)) { };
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

/*
 * Edits the "mod" action of one combo-key slot and queues it for the connected keyboard. OPEN
 * copies the slot's mod from NavigationViewModel.Instance.cbkProg into cur_mod, shows its
 * description, tells the device to enter hook mode, creates a keyboard Hook and releases a polling
 * thread. That thread drains the hook's two FIFOs into KeyDown and ClickKeyboard, which overwrite
 * cur_mod, while ModMouseCmd sets a mouse action instead. SAVE resets the slot, rebuilds it from
 * cur_mod and the trigger keys, and writes three packets into the device's send ring buffer. CLOSE
 * and unload drop the hook, so the thread stops finding input.
 */
using System;

using System.Threading;

using System.IO.Ports;

using System.Windows;
using System.Windows.Controls;




using RenraDex.Helpers;



namespace RenraDex.Keyboard.MOON65
{
    /// <summary>
    /// View model shared through the lazily created Instance; the rest of the program reaches it
    /// through the singletons NavigationViewModel, ComboKeyProgViewModel and CBKTrigViewModel.
    /// </summary>
    public class CBKModViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; the constructor is public, so the setter lets another object
        /// replace the shared instance.
        /// </summary>
        private static CBKModViewModel _Instance;

        /// <summary>
        /// While true, KeyDown and ClickKeyboard ignore all input; nothing in this class sets it.
        /// </summary>
        private bool _isHookStop;

        private string _desContent;

        /// <summary>
        /// True when the mod repeats (mode 2) at Interval; false for mode 1.
        /// </summary>
        private bool _isHot;

        /// <summary>
        /// Repeat interval written little endian into bytes 17 and 18 of the third packet.
        /// </summary>
        private UInt16 _interval;


        /// <summary>
        /// Created on OPEN and set back to null on save, close and unload; the polling thread reads
        /// a snapshot of this field each pass.
        /// </summary>
        public Hook hook;

        public static CBKModViewModel Instance
        {
            get
            {
                if (_Instance == null) { _Instance = new CBKModViewModel(); }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }


        /// <summary>
        /// Only ModMouseCmd is wired here; the page commands come from the base class.
        /// </summary>
        public CBKModViewModel(): base()
        {

            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }


        public bool IsHookStop
        {
            get
            {
                return _isHookStop;
            }
            set
            {
                _isHookStop = value;
            }
        }



        public string DesContent
        {
            get
            {
                return _desContent;
            }
            set
            {
                _desContent = value;
                RaisePropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(25676));
            }
        }


        public bool IsHot
        {
            get
            {
                return _isHot;
            }
            set
            {
                _isHot = value;
                // Turning hot mode on always resets Interval to 24, so any caller that wants
                // another value must assign Interval after IsHot, as mod_key_OpenCmd_Execute does.
                if(_isHot == true)
                {
                    Interval = 24;
                }
                RaisePropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(25700));
            }
        }


        public UInt16 Interval
        {
            get
            {
                return _interval;
            }
            set
            {
                _interval = value;
                RaisePropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20198));
            }
        }




        /// <summary>
        /// When the view loads, sends a fixed page-command string through PageCmd, so loading goes
        /// through the same switch as the buttons.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));




        }



        /// <summary>
        /// Unload undoes what OPEN set up: removes the hook, tells the connected device to leave
        /// hook mode, deselects the current key, turns hot mode off and clears all key highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if(hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // conn_index is -1 when there is no connection; the check keeps fastConnList from
            // being indexed with -1.
            if(NavigationViewModel.Instance.conn_index != -1)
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


            // Only clears the flag; Interval keeps its last value until the next OPEN or hot
            // switch.
            if (IsHot == true)
            {
                IsHot = false;

            }

            ComboKeyProgViewModel.Instance.KeyDownClear();
        }



        /// <summary>
        /// The parameter must be a string naming a mod_key_page_cmd member, matched
        /// case-insensitively; an unknown name makes Enum.Parse throw, and any member other than
        /// OPEN, SAVE and CLOSE does nothing.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((mod_key_page_cmd)Enum.Parse(typeof(mod_key_page_cmd), (string)parameter, true))
            {
                case mod_key_page_cmd.OPEN:
                    mod_key_OpenCmd_Execute();
                    break;

                case mod_key_page_cmd.SAVE:
                    mod_key_SaveCmd_Execute();
                    break;

                case mod_key_page_cmd.CLOSE:
                    mod_key_CloseCmd_Execute();
                    break;
            }
        }








        /// <summary>
        /// Working copy of the slot's mod that input edits; the program only sees it when SAVE
        /// stores its clone.
        /// </summary>
        private mod_key cur_mod;







        private Helpers.RelayCommand _modMouseCmd;

        public Helpers.RelayCommand ModMouseCmd
        {
            get
            {
                return _modMouseCmd;
            }
            set
            {
                _modMouseCmd = value;
            }
        }


        /// <summary>
        /// Sets a mouse action. type becomes 1 and every mouse field is zeroed first, so exactly
        /// one button, wheel step or move is stored. Buttons are the bitmasks 1, 2 and 4; the wheel
        /// uses 0x01 for +1 and 0xff, which is -1 as a signed byte. Moves are 8 units, where 0xfff8
        /// read as Int16 is -8. A name that matches no branch leaves type 1 with all fields zero
        /// and DesContent unchanged. key_row and key_col are not touched.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            cur_mod.type = 1;

            cur_mod.ms_button = 0;
            cur_mod.ms_wheel = 0;
            cur_mod.ms_y = 0;
            cur_mod.ms_x = 0;


            string name = parameter.ToString();

            if (name == ObfuscatorRuntime.HiddenStrings.Get(25714))
            {
                cur_mod.ms_button = 1;
                DesContent = KeyList.MOUSE_CHAR_LIST[cur_mod.ms_button];
            }
            else if (name == ObfuscatorRuntime.HiddenStrings.Get(25740))
            {
                cur_mod.ms_button = 2;
                DesContent = KeyList.MOUSE_CHAR_LIST[cur_mod.ms_button];
            }
            else if (name == ObfuscatorRuntime.HiddenStrings.Get(25768))
            {
                cur_mod.ms_button = 4;
                DesContent = KeyList.MOUSE_CHAR_LIST[cur_mod.ms_button];
            }
            else if (name == ObfuscatorRuntime.HiddenStrings.Get(25798))
            {
                cur_mod.ms_wheel = 0x01;
                DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.WHEEL_UP_INDEX];
            }
            else if (name == ObfuscatorRuntime.HiddenStrings.Get(25818))
            {
                cur_mod.ms_wheel = 0xff;
                DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.WHEEL_DOWN_INDEX];
            }
            else if (name == ObfuscatorRuntime.HiddenStrings.Get(25842))
            {
                // As Int16, 0xfff8 is -8, which mod_key_OpenCmd_Execute later decodes back to
                // MOUSE_UP_INDEX.
                cur_mod.ms_y = 0xfff8;
                DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_UP_INDEX];
            }
            else if (name == ObfuscatorRuntime.HiddenStrings.Get(25850))
            {
                cur_mod.ms_y = 0x0008;
                DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_DOWN_INDEX];
            }
            else if (name == ObfuscatorRuntime.HiddenStrings.Get(25862))
            {
                cur_mod.ms_x = 0xfff8;
                DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_LEFT_INDEX];
            }
            else if (name == ObfuscatorRuntime.HiddenStrings.Get(25874))
            {
                cur_mod.ms_x = 0x0008;
                DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_RIGHT_INDEX];
            }
        }





        /// <summary>
        /// Runs on the polling thread. The hwnd argument carries the key code; its low byte indexes
        /// VK_TO_INDEX, and a row or column of 0xff means the key is not on the layout and is
        /// ignored. Only a press changes cur_mod; a release only removes the highlight.
        /// </summary>
        private void KeyDown(int wParam, int hwnd)
        {
            if(IsHookStop == false)
            {
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN) //键盘按下
                {
                    byte row = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];

                    if (row != 0xff && col != 0xff)
                    {
                        cur_mod.type = 0;

                        
                        // Called before row and column are stored, so any change it makes through
                        // the ref arguments is what gets recorded and highlighted; releases go
                        // through it too so they clear the same cell.
                        KeyList.pad_enter_detect(hwnd, ref row, ref col);

                        cur_mod.key_row = row;
                        cur_mod.key_col = col;

                        DesContent = KeyList.KEY_CHAR_LIST[row, col].ToString();

                        // pkb belongs to the UI, so the change is marshalled with
                        // Dispatcher.Invoke, which blocks this thread until the UI has applied it.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }));
                    }
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    byte row = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];

                    if (row != 0xff && col != 0xff)
                    {
                        KeyList.pad_enter_detect(hwnd, ref row, ref col);

                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        }));
                    }
                }
            }
        }







        /// <summary>
        /// Same as KeyDown for clicks on the on-screen keyboard, which already supply row and
        /// column: state 1 selects the key, and any other state only clears its highlight.
        /// </summary>
        private void ClickKeyboard(byte state, byte row , byte col)
        {
            if(IsHookStop == false)
            {
                if(state == 1)
                {
                    cur_mod.type = 0;

                    cur_mod.key_row = row;
                    cur_mod.key_col = col;

                    DesContent = KeyList.KEY_CHAR_LIST[row, col].ToString();

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    }));
                }
            }
        }







        /// <summary>
        /// Polling thread, created on the first OPEN and never stopped by this class.
        /// </summary>
        private Thread LogHandleThread;

        /// <summary>
        /// Manual-reset gate for the polling thread; OPEN sets it and nothing here resets it, so
        /// afterwards the loop keeps running with a 1 ms sleep.
        /// </summary>
        private ManualResetEvent RecDataStatusEvent;


        private void ThreadStart_Init()
        {
            RecDataStatusEvent = new ManualResetEvent(false);

            LogHandleThread = new Thread(LogHandleThreadProgram);

            LogHandleThread.Priority = ThreadPriority.BelowNormal;

            LogHandleThread.Start();
        }







        /// <summary>
        /// Queues three rows in the current device's send ring buffer, each starting 0x08, 0x0d, a
        /// sub-command byte and packIndex little endian in bytes 3 and 4, with the slot index in
        /// byte 6. Rows 1 and 2 carry the trigger keys with sub-commands 1 and 2, and row 3 carries
        /// cmd and the mod. All values are read from cbkProg.key[index], so the slot must be filled
        /// before this call.
        /// </summary>
        public void SendModData(

            mod_key _mod_key,
            byte index,
            CBK_CMD cmd
            )
        {

            // One counter value shared by all three rows so they carry the same number.
            UInt16 packIndex = ComboKeyProgViewModel.Instance.UpdateCntStep();

            for (int a = 0; a < 2; a++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(packIndex);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(packIndex >> 8);


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(a + 1);


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;





                // Each row holds up to three 32-bit trigger keys, little endian at offsets 8, 12
                // and 16. Row 1 takes i = 0 to 2. Row 2 covers i = 3 to 5, but i < 5 skips 5, so
                // five keys go out in all. Example: i = 4, a = 1 gives offsets 8 + (4 - 3) * 4 =
                // 12 to 15.
                for (int i = a * 3; i < (a * 3 + 3); i++)
                {

                    if (i < 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (i - a * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[i];

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (i - a * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 8);

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (i - a * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 16);

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (i - a * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 24);
                    }
                }

                // Moves to the next row of the ring, wrapping after 0x200 (512) rows.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;
            }








            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;


            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(packIndex);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(packIndex >> 8);

            // Byte 5 holds the program's key count.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mode);





            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].mod.type;

            // Byte 16 holds the mod mode, 1 or 2 as chosen in CreateModKeyData.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[index].mod.mode;

            // A keyboard mod (type 0) uses bytes 10 and 11 for row and column. A mouse mod (type
            // 1) uses byte 10 for the button, 11 and 12 for x, 13 and 14 for y, and 15 for the
            // wheel. For example, ms_x 0xfff8 becomes 0xf8 then 0xff. Other types leave bytes 10
            // to 15 as that ring row already held them.
            if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.key_row;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[index].mod.key_col;
            }
            else if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.ms_button;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.ms_x;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.ms_x >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.ms_y;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.ms_y >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[index].mod.ms_wheel;

            }











            // The interval is sent whatever the mode; it only matters when byte 16 is 2.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mod.interval;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval >> 8);





            // Advances past the third row with the same 512-row wrap.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 0x200;



        }






        /// <summary>
        /// Works on the clone of the slot at new_cbk_index, so edits stay out of cbkProg until
        /// SAVE. The description is chosen by priority: button, then wheel, then x, then y. Casting
        /// to sbyte or Int16 recovers the sign, so a wheel of 0xff becomes -1 and shows
        /// WHEEL_DOWN_INDEX. A mouse mod with every field zero leaves DesContent unchanged.
        /// </summary>
        private void mod_key_OpenCmd_Execute()
        {
            cur_mod = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.clone();


            if(cur_mod.type == 0)
            {
                DesContent = KeyList.KEY_CHAR_LIST[cur_mod.key_row, cur_mod.key_col].ToString();
            }
            else
            {
                if(cur_mod.ms_button != 0)
                {
                    DesContent = KeyList.MOUSE_CHAR_LIST[cur_mod.ms_button];
                }
                else if(cur_mod.ms_wheel != 0)
                {
                    if ((sbyte)cur_mod.ms_wheel > 0)
                    {
                        DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.WHEEL_UP_INDEX];
                    }
                    else
                    {
                        DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.WHEEL_DOWN_INDEX];
                    }
                }
                else if (cur_mod.ms_x != 0)
                {
                    if ((Int16)cur_mod.ms_x > 0)
                    {
                        DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_RIGHT_INDEX];
                    }
                    else
                    {
                        DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_LEFT_INDEX];
                    }
                }
                else if (cur_mod.ms_y != 0)
                {
                    if ((Int16)cur_mod.ms_y > 0)
                    {
                        DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_DOWN_INDEX];
                    }
                    else
                    {
                        DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_UP_INDEX];
                    }
                }
            }





            // IsHot is set before Interval because the IsHot setter forces Interval to 24; the
            // stored interval then overwrites that default.
            if (cur_mod.mode == 2)
            {
                IsHot = true;

                Interval = cur_mod.interval;
            }
            else
            {
                IsHot = false;
            }




            // Puts the device in hook mode only when a HID device is attached to the current
            // connection.
            if((NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
            }


            // Starts the polling thread only once; later opens reuse it.
            if (LogHandleThread == null)
            {
                ThreadStart_Init();
            }



            // Each OPEN creates a new hook; the polling thread picks it up on its next pass.
            hook = new Hook(HookMode.KB);

            // Releases the polling thread, which was created blocked on this event.
            RecDataStatusEvent.Set();

            IsEnabled = true;
        }










        /// <summary>
        /// Rebuilds the slot at new_cbk_index: the trigger keys are copied from CBKTrigViewModel's
        /// cur_cbk with Array.Clone, the slot is marked active and given mode MOD, and the hot
        /// setting is folded into cur_mod (mode 2 plus Interval, otherwise mode 1) before its clone
        /// is stored.
        /// </summary>
        private void CreateModKeyData()
        {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (UInt32[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();

            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;

            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = key_mode_t.MOD;


            if (IsHot == true)
            {
                cur_mod.mode = 2;

                cur_mod.interval = Interval;
            }
            else
            {
                cur_mod.mode = 1;
            }


            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = cur_mod.clone();
        }








        /// <summary>
        /// The hook is removed first so no key arriving during the save can change cur_mod. Without
        /// a connection, nothing is written and only the key is deselected.
        /// </summary>
        private void mod_key_SaveCmd_Execute()
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            if(NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // The slot's mod and media are reset before CreateModKeyData fills it, and the
                // slot is filled before SendModData, which reads it from cbkProg.
                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                CreateModKeyData();

                SendModData(cur_mod, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);

                // Refreshes the list only after the slot and packets are written, so it shows the
                // new contents.
                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }






            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
        }




        /// <summary>
        /// Leaves cur_mod and cbkProg as they are, so edits made since OPEN are not stored.
        /// </summary>
        private void mod_key_CloseCmd_Execute()
        {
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

        }






        /// <summary>
        /// Endless loop: it waits on the gate, then handles at most one entry from each FIFO per
        /// pass and sleeps 1 ms. Each FIFO is a ring of MAX_PROG_STEP entries and is empty when
        /// readAddr equals writeAddr.
        /// </summary>
        private void LogHandleThreadProgram()
        {

            while (true)
            {
                RecDataStatusEvent.WaitOne();



                // Reads the field once so that the UI thread setting it to null mid-pass does not
                // affect this pass.
                Hook hook = this.hook;
                if (hook != null)
                {

                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if(hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            KeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) { }
                        }

                        // The read index advances only after the entry has been handled, and wraps
                        // at MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            ClickKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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

/*
 * Edits the "mod" assignment of one physical key, which is either another keyboard key captured
 * from live presses or a mouse action, and writes it to the connected device. OPEN loads the
 * selected key's stored mod into _mod_key, shows its label in DesContent, sends the device
 * HOOK_OP_CMD and installs a keyboard Hook whose queues a background thread drains. Captured
 * presses, on-screen key clicks and ModMouseCmd all overwrite _mod_key. SAVE stores a clone in the
 * shared key table and queues a packet in the device send buffer. CLOSE and unload remove the
 * hook, and OPEN needs FullKeyProgViewModel's current physical row and column set first.
 */
using System;
using System.Threading;
using System.Windows.Threading;


namespace RenraDex.Keyboard.MOON65
{
    public class ModModeViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for the lazily created shared instance. The Instance setter can replace
        /// it.
        /// </summary>
        private static ModModeViewModel instance = null;

        /// <summary>
        /// The first read creates the instance when none exists or the setter has stored null.
        /// Later reads return that same object.
        /// </summary>
        public static ModModeViewModel Instance
        {
            get
            {
                if (instance == null)
                instance = new ModModeViewModel();
                return instance;
            }

            set
            {
                instance = value;

            }
        }
        /// <summary>
        /// Wires the mouse-action command. The hook thread is not started here but on the first
        /// OPEN.
        /// </summary>
        public ModModeViewModel()
        {
             ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// Recreated on every OPEN and cleared on SAVE, CLOSE and unload. The hook thread reads it
        /// through a local copy.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working copy of the mod being edited. OPEN sets it and SAVE stores a clone of it, so
        /// edits between the two do not touch the stored table.
        /// </summary>
        mod_key _mod_key;
        /// <summary>
        /// Created once per instance by hookStart; OPEN uses its null state to start the drain
        /// thread only the first time.
        /// </summary>
        Thread hookThd;
        /// <summary>
        /// Gate the drain thread waits on. OPEN sets it, nothing here resets it, and so after the
        /// first OPEN the thread polls every millisecond.
        /// </summary>
        ManualResetEvent hookEvent;

        /// <summary>
        /// While true, both hook handlers return at once. The drain loop still advances the read
        /// pointers, so events arriving then are dropped, not deferred.
        /// </summary>
        bool _isHookStop=false;
        public bool IsHookStop
        {
            get { return _isHookStop; }
            set { _isHookStop = value; }
        }
        string _desContent="";
        public string DesContent
        {
            set
            {
                _desContent = value ;
                OnPropertyChanged(nameof(DesContent));


            }
            get
            {
                return _desContent;
            }
        }

        bool _isHot=false;
        /// <summary>
        /// Setting true forces Interval to 24. Code that wants a different interval must assign
        /// Interval after IsHot, as OPEN does.
        /// </summary>
        public bool IsHot
        {
            set
            {
                _isHot = value;
                if (_isHot)
                    Interval = 24;
                OnPropertyChanged(nameof(IsHot));

            }
            get
            {
                return _isHot;
            }
        }

        ushort _interval=0;
        public ushort Interval
        {
            set
            {
                _interval = value;

                OnPropertyChanged(nameof(Interval));
                
            }
            get
            {
                return _interval;
            }
        }

        /// <summary>
        /// Page load goes straight to the same path as an "OPEN" page command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {


            PageCmd.Execute("OPEN");

        }

        /// <summary>
        /// Undoes OPEN: it removes the hook and sends HOOK_ED_CMD when a device is connected
        /// (conn_index not -1 and hidDev present). It then deselects the key, turns IsHot off and
        /// clears on-screen key-down marks.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if(hook!=null)
            {
                hook.HookClear();
                hook = null;
            }

           if(NavigationViewModel.Instance.conn_index!=-1)
            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

            if(FullKeyProgViewModel.Instance.curKey!=null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;

            if (IsHot)
                IsHot = false;

            FullKeyProgViewModel.Instance.KeyDownClear();

        }

        public override void PageCmd_Execute(object parameter)
        {
          

            // Enum.Parse ignores case here, so "open" and "OPEN" both match. A string that is no
            // member of mod_key_page_cmd throws.
            switch ((mod_key_page_cmd)Enum.Parse(typeof(mod_key_page_cmd), (string)parameter, true))
            {
                case mod_key_page_cmd.OPEN:
                    {
                        // Reads the mod of the key at FullKeyProgViewModel's current physical row
                        // and column; all later edits work on this _mod_key.
                        _mod_key = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.clone();

                        // Type 0 is a keyboard key shown from KEY_CHAR_LIST. Any other type is
                        // read as a mouse action and labelled from the first non-zero field in the
                        // order button, wheel, x, y. If all four are zero, DesContent keeps its
                        // previous text.
                        if (_mod_key.type == 0)
                            DesContent = KeyList.KEY_CHAR_LIST[_mod_key.key_row, _mod_key.key_col].ToString();
                        else
                        {
                            if (_mod_key.ms_button != 0)
                                DesContent = KeyList.MOUSE_CHAR_LIST[_mod_key.ms_button];

                            else if (_mod_key.ms_wheel != 0)
                            {
                                // The wheel is stored as a byte, so the sign comes from reading it
                                // as SByte: 0xFF becomes -1, which is below zero and selects
                                // WHEEL_DOWN.
                                if ((SByte)_mod_key.ms_wheel > 0)
                                    DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.WHEEL_UP_INDEX];
                                else
                                    DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.WHEEL_DOWN_INDEX];
                            }
                            else if(_mod_key.ms_x != 0)
                            {
                                // Movement is stored as ushort and read back as Int16: 0xFFF8
                                // becomes -8, giving MOUSE_LEFT, while 8 gives MOUSE_RIGHT.
                                if ((Int16)_mod_key.ms_x > 0)
                                    DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_RIGHT_INDEX];
                                else
                                    DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_LEFT_INDEX];
                            }
                            else if(_mod_key.ms_y != 0)
                            {
                                if ((Int16)_mod_key.ms_y > 0)
                                    DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_DOWN_INDEX];
                                else
                                    DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_UP_INDEX];
                            }

                        }


                        // Mode 2 restores IsHot and the stored interval. Interval is set after
                        // IsHot so the 24 that IsHot's setter writes is overwritten.
                        if (_mod_key.mode == 2)
                        {

                            IsHot = true;
                            Interval = _mod_key.interval;


                        }
                        else
                        {
                            IsHot = false;
                        }

                        // Indexes fastConnList with conn_index directly and sends HOOK_OP_CMD when
                        // the entry has a device. Unload later sends the matching HOOK_ED_CMD.
                        if(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev!= null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();



                        // The drain thread and its event live for the whole instance. Later OPENs
                        // only replace the hook and set the event again.
                        if (hookThd == null)
                        {
                            
                            
                        
                            hookStart();
                        }

                        // A new keyboard hook per OPEN. The drain thread picks it up on its next
                        // pass through the field.
                        hook = new Hook(HookMode.KB);

                            hookEvent.Set();

                        IsEnabled = true;
                        
                        return;
                    }
                // Removes the hook before saving, so no further presses change _mod_key after the
                // data has been sent.
                case mod_key_page_cmd.SAVE:
                    {

                        if(hook!=null)
                        {
                            hook.HookClear();
                            hook = null;
                        }

                        saveModKeyData();
                        
                        if (FullKeyProgViewModel.Instance.curKey != null)
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;

                        return;

                    }
                // Unlike SAVE, CLOSE discards _mod_key edits and writes nothing to the stored
                // table or the device.
                case mod_key_page_cmd.CLOSE:
                    {
                        IsEnabled = false;

                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }

                        if (FullKeyProgViewModel.Instance.curKey != null)
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;

                        return;
                    }
            }

        }



        Helpers.RelayCommand _modMouseCmd;
        public Helpers.RelayCommand ModMouseCmd
        {
            get { return _modMouseCmd; }
            set { _modMouseCmd = value; }
        }

        /// <summary>
        /// Clears type-1 fields first so only the chosen action is non-zero, matching the
        /// first-non-zero order OPEN uses to label it. An unrecognised parameter leaves type 1 with
        /// all fields zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            _mod_key.type = 1;
            _mod_key.ms_button = 0;
            _mod_key.ms_wheel = 0;
            _mod_key.ms_y = 0;
            _mod_key.ms_x = 0;

             switch (parameter.ToString())
            {
                case "LEFT_CLICK":
                    {
                        // Button values 1, 2 and 4 are stored and also used directly as the
                        // MOUSE_CHAR_LIST index.
                        _mod_key.ms_button = 1;
                        DesContent = KeyList.MOUSE_CHAR_LIST[_mod_key.ms_button];
                        break;
                    }
                case "RIGHT_CLICK":
                    {
                        _mod_key.ms_button = 2;
                        DesContent = KeyList.MOUSE_CHAR_LIST[_mod_key.ms_button];
                        break;
                    }
                case "CENTER_CLICK":
                    {
                        _mod_key.ms_button = 4;
                        DesContent = KeyList.MOUSE_CHAR_LIST[_mod_key.ms_button];
                        break;
                    }
                case "WHEEL_UP":
                    {
                        _mod_key.ms_wheel = 1;
                        DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.WHEEL_UP_INDEX];
                        break;
                    }
                case "WHEEL_DOWN":
                    {
                        // Stores -1 as the byte 0xFF; OPEN reads it back as SByte -1, a negative
                        // wheel.
                        _mod_key.ms_wheel = unchecked((byte)(((SByte)(-1))));
                        DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.WHEEL_DOWN_INDEX];
                        break;
                    }
                case "MOUSE_UP":
                    {
                        // Stores -8 as the ushort 0xFFF8; up is negative y and down is +8, the
                        // reverse sign of MOUSE_UP_INDEX in OPEN's check.
                        _mod_key.ms_y = unchecked((ushort)((Int16)(-8)));
                        DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_UP_INDEX];
                        break;
                    }
                case "MOUSE_DOWN":
                    {
                        _mod_key.ms_y = 8;
                        DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_DOWN_INDEX];
                        break;
                    }
                case "MOUSE_LEFT":
                    {
                        _mod_key.ms_x = unchecked((ushort)((Int16)(-8)));
                        DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_LEFT_INDEX];
                        break;
                    }
                case "MOUSE_RIGHT":
                    {
                        _mod_key.ms_x = 8;
                        DesContent = KeyList.MOUSE_CHAR_LIST[KeyList.MOUSE_RIGHT_INDEX];
                        break;
                    }


            }

        }

        /// <summary>
        /// Handles one queued hook event. The low byte of lparam indexes VK_TO_INDEX, giving row
        /// and column, and 0xFF in either means the key has no mapping and is ignored. On key-down
        /// the key becomes the mod target; on key-up only the on-screen mark is cleared.
        /// </summary>
        private void HookKeyboard(Int32 wParam, int lparam)
        {
            if (_isHookStop == true)
                return;


   

            if (wParam == Hook.WM_KEYDOWN||wParam==Hook.WM_SYSKEYDOWN)//down
            {

                byte row = KeyList.VK_TO_INDEX[lparam & 0xFF, 0];
                byte col = KeyList.VK_TO_INDEX[lparam & 0xFF, 1];

                if (row != 0xff && col != 0xff)
                {
                    _mod_key.type = 0;
                    // pad_enter_detect receives the full lparam and may change row and col by ref,
                    // so the adjusted pair is what gets stored and highlighted.
                    KeyList.pad_enter_detect(lparam,ref row, ref col);
                    _mod_key.key_row = row;
                    _mod_key.key_col = col;
                    DesContent = KeyList.KEY_CHAR_LIST[row,col].ToString();


                    // This runs on the drain thread, so the on-screen key is updated through the
                    // UI dispatcher. Invoke blocks until the UI thread has applied it.
                    App.Current.Dispatcher.Invoke((Action)(() =>

                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;

                    }));

                }

            }
            else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)//up
            {


                // Uses the same lookup and adjustment as key-down, so the release clears the same
                // on-screen key the press marked.
                byte row = KeyList.VK_TO_INDEX[lparam & 0xFF, 0];
                byte col = KeyList.VK_TO_INDEX[lparam & 0xFF, 1];

                if (row != 0xff && col != 0xff)
                {
                    KeyList.pad_enter_detect(lparam,ref row, ref col);

                    App.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    }));
                }

            }

        }

        /// <summary>
        /// Handles a key picked by clicking the on-screen keyboard. Row and column arrive already
        /// resolved, so no VK lookup or pad_enter_detect step is needed. State 1 selects the key
        /// and marks it down; any other state only clears the mark.
        /// </summary>
        void HookMouseKeyboard(byte state,byte row,byte col)
        {

            if (_isHookStop == true)
                return;

            if (state == 1)
            {
                _mod_key.type = 0;
                _mod_key.key_row = row;
                _mod_key.key_col = col;
                DesContent = KeyList.KEY_CHAR_LIST[row, col].ToString();

                App.Current.Dispatcher.Invoke((Action)(() =>
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;

                }));

            }
            else
            {
                App.Current.Dispatcher.Invoke((Action)(() =>
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;

                }));
            }

        }


        /// <summary>
        /// Runs once per instance. The event starts unsignalled so the thread blocks until OPEN
        /// sets it, and it runs below normal priority.
        /// </summary>
        private void hookStart()
        {
            hookEvent = new ManualResetEvent(false);

            hookThd = new Thread(hookThreadFunc);
            hookThd.Priority = ThreadPriority.BelowNormal;
            hookThd.Start();
        }

        /// <summary>
        /// Writes one packet into the current slot of the device's send ring and advances
        /// writeAddr. Multi-byte values go low byte first: step 0x0102 gives byte 4 = 0x02 and byte
        /// 5 = 0x01, and ms_x 0xFFF8 gives byte 11 = 0xF8 and byte 12 = 0xFF. Byte 10 and onward
        /// hold key row and column for type 0 or the mouse fields for type 1.
        /// </summary>
        public void SendModData(RenraDex.Keyboard.MOON65.mod_key _mod_key, byte phy_row, byte phy_col, RenraDex.Keyboard.MOON65.PROG_CMD prog_cmd)
        {


            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;

            // UpdateAllStep is called while the packet is being built and its 16-bit result fills
            // bytes 4 and 5.
            UInt16 step = FullKeyProgViewModel.Instance.UpdateAllStep();

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(step >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(prog_cmd);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // The key's locked value is shifted into the upper nibble with the lower nibble zero,
            // so locked 1 gives 0x10.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | (0));
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _mod_key.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = _mod_key.mode;
            if (_mod_key.type == 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.key_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.key_col;
            }
            else if (_mod_key.type == 1)
            {
                //鼠标
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.ms_button;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(_mod_key.ms_x);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(_mod_key.ms_x >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(_mod_key.ms_y);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(_mod_key.ms_y >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (_mod_key.ms_wheel);
            }



            // The interval is always sent, whatever the mode: 24 gives byte 17 = 24 and byte 18 =
            // 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(_mod_key.interval);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(_mod_key.interval >> 8);


            // Moves to the next of 512 slots, wrapping 511 back to 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }
     

       /// <summary>
       /// Does nothing without a connection (conn_index -1). Otherwise it resets the key's prog and
       /// media settings, picks the mod mode, stores a clone, sends it to the device as
       /// PROG_SINGE_SET and reloads the on-screen key.
       /// </summary>
       private void saveModKeyData()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
                return;

            MainWindowViewModel.Instance.EnabledLevel--;

            FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);




            // Mode is chosen in order: hot gives 2 with the current Interval. A keyboard target
            // exactly one row below the key being edited, in the same column, gives 0. For
            // example, key (2,5) mapped to keyboard key (3,5) gives mode 0. Anything else gives 1.
            if (IsHot)
            {
                _mod_key.mode = 2;
                _mod_key.interval = Interval;
            }
            else if (_mod_key.key_col == FullKeyProgViewModel.Instance.curPhyCol && _mod_key.key_row == (FullKeyProgViewModel.Instance.curPhyRow + 1) && _mod_key.type != 1)
            {
                _mod_key.mode = 0;
            }
            else
            {
                _mod_key.mode = 1;
            }

          


            // The key's own mode is set to 0 alongside the new mod, before the same data is sent
            // to the device.
            NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
            NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = _mod_key.clone();

            SendModData(_mod_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);

            FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
        }

        /// <summary>
        /// Drain loop for the hook's two queues: hookFIFO holds raw key events and
        /// clickKeyboardFIFO holds on-screen clicks. A queue has pending data when readAddr differs
        /// from writeAddr. Each pass handles at most one entry per queue and then sleeps 1 ms.
        /// </summary>
        private void hookThreadFunc()
        {
            while (true)
            {
                hookEvent.WaitOne();



                // Takes a local copy because the UI thread can set the field to null between the
                // check and the reads below.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {

                        // The entry's field named hwnd is what HookKeyboard receives as its lparam
                        // key code.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            HookKeyboard(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);

                        else
                        {
                            while (true) ;
                        }

                        // Advances the read pointer and wraps it at the hook's MAX_PROG_STEP, the
                        // same size both queues use here.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }



                    // Checked in the same pass as hookFIFO, so a backlog in one queue does not
                    // stop the other from moving.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                            HookMouseKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, 
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        else
                        {
                            while (true) ;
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

/*
 * Edits the target action of one combo-key slot. The target is either a keyboard key, picked by
 * pressing it or by clicking the on-screen keyboard, or a mouse action picked through ModMouseCmd,
 * with an optional repeat interval. OPEN clones the slot's stored ModKey into cur_mod_key, shows
 * its description and sends HOOK_OP_CMD to the device. It then starts the polling thread on first
 * use and creates a Hook whose two FIFOs the thread drains into cur_mod_key and the on-screen key
 * highlighting. SAVE commits the working copy and the trigger keys from CBKTrigViewModel into the
 * program and writes three records into the connected device's 512-slot send ring buffer. CLOSE
 * and page unload drop the hook without committing.
 */
using System;
using RenraDex.Helpers;
using System.Windows;
using System.Threading;

namespace RenraDex.Keyboard.YU65
{
    /// <summary>
    /// View model for the mod-target page. Most of its state is read and written both on the UI
    /// thread and on the hook polling thread.
    /// </summary>
    public class CBKModViewModel : ViewModelBase
    {

        /* singleton */
        static CBKModViewModel _instance = null;
        /// <summary>
        /// The getter creates the instance on its first read. The setter can swap in another
        /// instance, and callers that read Instance afterwards get the replacement.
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

        /// <summary>
        /// Null means no capture is active. OPEN, SAVE, CLOSE and unload replace or clear this
        /// field on the UI thread, while the polling thread reads it once per pass.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Working copy that the mouse command and both key handlers edit. It reaches the program
        /// only through the Clone in SetTrig, so anything that closes without SAVE discards the
        /// edits.
        /// </summary>
        ModKey cur_mod_key;

        /// <summary>
        /// Created once by LoadThread and reused by every later OPEN of this instance.
        /// </summary>
        Thread hook_thread;
        /// <summary>
        /// Starts unsignaled, so the thread blocks until the first OPEN calls Set. Nothing in this
        /// class resets it, so after that the thread polls every millisecond and skips work
        /// whenever hook is null.
        /// </summary>
        ManualResetEvent mre;

        public CBKModViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        bool isHookStop = false;
        /// <summary>
        /// When true, both key handlers ignore events. HookThread still advances the read pointers,
        /// so those events are consumed and lost rather than queued.
        /// </summary>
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

        string des_content;
        public string DesContent
        {
            get
            {
                return des_content;
            }
            set
            {
                des_content = value;
                RaisePropertyChanged("DesContent");
            }
        }

        bool is_hot = false;
        /// <summary>
        /// Turning this on also forces Interval to 24, so any caller that wants another interval
        /// must set Interval after IsHot.
        /// </summary>
        public bool IsHot
        {
            get
            {
                return is_hot;
            }
            set
            {
                is_hot = value;

                if(is_hot == true)
                    Interval = 24;

                // Setting IsHot to false leaves Interval as it was. SetTrig only reads Interval
                // while IsHot is true.
                RaisePropertyChanged("IsHot");
            }
        }

        UInt16 interval;
        /// <summary>
        /// Sent to the device as two bytes, low byte first, at record offsets 17 and 18. For
        /// example, 24 gives 0x18 then 0x00.
        /// </summary>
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
        /// <summary>
        /// Opening the page reuses the OPEN branch of PageCmd_Execute.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Tears down capture when the page unloads: it clears the hook, tells the connected device
        /// to leave hook mode, deselects the current key, turns IsHot off and clears the on-screen
        /// key-down state.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if(hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // conn_index is -1 when nothing is connected. The && short-circuits, so fastConnList
            // is never indexed with -1.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            if (ComboKeyProgViewModel.Instance.curKey != null)
            {
                ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            if(IsHot == true)
            {
                IsHot = false;
            }
            ComboKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// The string parameter is parsed case-insensitively, so "open" and "OPEN" both select
        /// OPEN. A string that is not an enum name throws from Enum.Parse.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            ModModePageCmd val = (ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);
            switch (val)
            {
                case ModModePageCmd.OPEN:

                    // Works on a clone so that edits stay out of the stored program until SAVE.
                    cur_mod_key = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod.Clone();

                    // Type 0 is a keyboard key, shown by its row and column. For a mouse target
                    // the first non-zero field wins, in the order button, wheel, X, Y. If all four
                    // are zero, DesContent keeps its previous text.
                    if (cur_mod_key.type == 0)
                    {
                        DesContent = KeyList.keyStr[cur_mod_key.keyRow, cur_mod_key.keyCol].ToString();
                    }
                    else
                    {
                        if (cur_mod_key.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[cur_mod_key.mouseButton];
                        }
                        else if (cur_mod_key.mouseWheel != 0)
                        {
                            // The wheel byte is read as signed, so 1 means up and 0xFF (-1) means
                            // down. These are the two values ModMouseCmd_Execute stores.
                            if ((sbyte)cur_mod_key.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if (cur_mod_key.mouseX != 0)
                        {
                            // The 16-bit field is read as signed. 0xFFF8 becomes -8 and picks
                            // left, while 8 picks right. The Y check below works the same way,
                            // with negative meaning up.
                            if ((Int16)cur_mod_key.mouseX > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (cur_mod_key.mouseY != 0)
                        {
                            if ((Int16)cur_mod_key.mouseY > 0)
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                            }
                        }
                    }

                    // Mode 2 marks a target with a repeat interval. IsHot must be set before
                    // Interval, because the IsHot setter overwrites Interval with 24.
                    if(cur_mod_key.mode == 2)
                    {
                        IsHot = true;
                        Interval = cur_mod_key.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }


                    // Indexes fastConnList without checking for -1, so OPEN expects conn_index to
                    // point at a live connection.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }

                    // The polling thread is started only on the first OPEN. Later OPENs reuse it
                    // and the existing event.
                    if (hook_thread == null)
                        LoadThread();

                    // A fresh Hook gives the thread empty FIFOs. The thread picks it up on its
                    // next pass once mre is signaled.
                    hook = new Hook(HookMode.KB);
                    mre.Set();  //启动线程

                    IsEnabled = true;
                    break;

                // Capture is stopped before SetCmd copies cur_mod_key into the program. IsEnabled
                // is left unchanged here.
                case ModModePageCmd.SAVE:

                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    SetCmd();

                    //清除keydown
                    if (ComboKeyProgViewModel.Instance.curKey != null) ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;

                // Discards the working copy: nothing is written to the program or the device.
                case ModModePageCmd.CLOSE:

                    IsEnabled = false;
                    if(hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    //清除keydown
                    if (ComboKeyProgViewModel.Instance.curKey != null) ComboKeyProgViewModel.Instance.curKey.IsSelected = false;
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
        /// Clears every mouse field first, so the target holds exactly one mouse action and
        /// switches to type 1. An unrecognised string leaves all four fields zero and DesContent
        /// unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            cur_mod_key.type = 1;   //鼠标
            cur_mod_key.mouseButton = 0;
            cur_mod_key.mouseWheel = 0;
            cur_mod_key.mouseY = 0;
            cur_mod_key.mouseX = 0;

            String value = parameter.ToString();

            switch (value)
            {
                // Button values are single bits (1, 2, 4) and double as indices into mouseStr.
                case "MOUSE_LEFT_BUTTON":    // MOUSE_LEFT_BUTTON = 1
                    cur_mod_key.mouseButton = 1;
                    DesContent = KeyList.mouseStr[cur_mod_key.mouseButton];
                    break;

                case "MOUSE_RIGHT_BUTTON":   // MOUSE_RIGHT_BUTTON = 2
                    cur_mod_key.mouseButton = (1 << 1);
                    DesContent = KeyList.mouseStr[cur_mod_key.mouseButton];
                    break;

                case "MOUSE_MID_BUTTON":     // MOUSE_MID_BUTTON = 4
                    cur_mod_key.mouseButton = (1 << 2);
                    DesContent = KeyList.mouseStr[cur_mod_key.mouseButton];
                    break;

                // The wheel and movement values must keep the signs that OPEN tests when it
                // rebuilds the description: 1 and 8 are positive, while 0xFF and 0xFFF8 read as -1
                // and -8.
                case "WHEEL_UP":             // WHEEL_UP = 1
                    cur_mod_key.mouseWheel = (byte)1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;

                case "WHEEL_DOWN":           // WHEEL_DOWN = 0xFF
                    cur_mod_key.mouseWheel = 0xFF;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;

                // 0xFFF8 is -8 in 16-bit two's complement. On the wire it goes out as 0xF8 then
                // 0xFF.
                case "MOUSE_UP":             // MOUSE_UP     0xFFF8
                    cur_mod_key.mouseY = 0xFFF8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;

                case "MOUSE_DOWN":          // MOUSE_DOWN    8
                    cur_mod_key.mouseY = (1 << 3);
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;

                case "MOUSE_LEFT":          // MOUSE_LEFT   0xFFF8
                    cur_mod_key.mouseX = 0xFFF8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;

                case "MOUSE_RIGHT":         // MOUSE_RIGHT    8
                    cur_mod_key.mouseX = (1 << 3);
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }

        /* 按键侦测 */
        void GlobalKeyFetch_KeyboardProc(int wParam, int lParam)
        {
            // Runs on the polling thread. lParam carries the hwnd field of a hookFIFO entry, and
            // only its low byte is used as the lookup key into VK_TO_INDEX.
            if(IsHookStop == false)
            {
                //按下
                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    byte MaxRow_Ind, MaxCol_Ind;    //大键盘下标
                    byte keyRow, keyCol;            //编程软件下标

                    // Masking keeps the index within 0–255. A value of 0xFF in either column marks
                    // a key with no position, and such keys are ignored.
                    MaxRow_Ind = KeyList.VK_TO_INDEX[lParam & 0xFF, 0];
                    MaxCol_Ind = KeyList.VK_TO_INDEX[lParam & 0xFF, 1];

                    if (MaxRow_Ind != 0xFF && MaxCol_Ind != 0xFF)
                    {
                        keyRow = MaxRow_Ind; keyCol = MaxCol_Ind;
                        // EnterDetected can rewrite the row and column through ref, so the program
                        // position may differ from the table position.
                        KeyList.EnterDetected(lParam, ref keyRow, ref keyCol); //转化为enter逻辑

                        // A press both selects the target and lights the on-screen key. The last
                        // key pressed before SAVE is the one saved.
                        cur_mod_key.type = 0;  //普通
                        cur_mod_key.keyRow = keyRow;
                        cur_mod_key.keyCol = keyCol;
                        DesContent = KeyList.keyStr[keyRow, keyCol].ToString();

                        // Dispatcher.Invoke blocks this thread until the UI thread has updated the
                        // on-screen key.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            ComboKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = true;
                        });
                    }
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    byte MaxRow_Ind, MaxCol_Ind;    //大键盘下标
                    byte keyRow, keyCol;            //编程软件下标

                    MaxRow_Ind = KeyList.VK_TO_INDEX[lParam & 0xFF, 0];
                    MaxCol_Ind = KeyList.VK_TO_INDEX[lParam & 0xFF, 1];

                    if (MaxRow_Ind != 0xFF && MaxCol_Ind != 0xFF)
                    {
                        keyRow = MaxRow_Ind; keyCol = MaxCol_Ind;
                        KeyList.EnterDetected(lParam, ref keyRow, ref keyCol); //转化为enter逻辑


                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            ComboKeyProgViewModel.Instance.pkb[keyRow, keyCol].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Handles clicks on the on-screen keyboard, queued in clickKeyboardFIFO. Row and column
        /// are already program positions, so no table lookup or Enter mapping is done. State 1 is a
        /// press, and any other value is treated as a release.
        /// </summary>
        void GlobalKeyFetch_KeyboardClickProc(byte state, byte row, byte col)
        {

            if (IsHookStop == false)
            {
                //按下
                if (state == 1)
                {
                    cur_mod_key.type = 0;  //普通
                    cur_mod_key.keyRow = row;
                    cur_mod_key.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();


                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    });
                }
            }
        }

        //线程处理HOOK键盘返回的值
        void LoadThread()
        {
            // The event is created unsignaled before the thread starts, so the thread's first
            // WaitOne blocks until OPEN calls Set.
            mre = new ManualResetEvent(false);
            hook_thread = new Thread(HookThread);
            hook_thread.Priority = ThreadPriority.BelowNormal;
            hook_thread.Start();
        }


        //发送快捷组合键数据
        public void SendModData(ModKey _mod_key, byte index, CBK_CMD cmd)
        {
            // Writes three consecutive records into the device send ring: two trigger records
            // (byte 2 set to 1, then 2) and one target record (byte 2 set to cmd). All three carry
            // the UpdateCntStep counter in bytes 3–4, low byte first. It reads from
            // cbkProg.key[index], so SetTrig must already have filled that slot, as SetCmd does.
            UInt16 ProgCntCle = ComboKeyProgViewModel.Instance.UpdateCntStep();

            /*读写地址向量加一*/
            for(int i = 0;i < 2;i++)
            {
                // Each record starts at the current writeAddr. Bytes 0 and 1 are fixed header
                // values and byte 6 is the slot index.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;

                //第二个快捷组合键
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(ProgCntCle & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ProgCntCle >> 8) & 0xFF);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                // Splits trig_key across the two records. The first record carries entries 0–2 and
                // the second carries entries 3 and 4, because j<5 drops 5. Each UInt32 is written
                // low byte first at offset 8+4*(j-3i). For example, j=4 with i=1 writes offsets
                // 12–15.
                for (int j = i * 3; j < i * 3 + 3; j++) //实际发送数据
                {
                    if (j < 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] & 0xFF);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8) & 0xFF);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16) & 0xFF);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24) & 0xFF);
                    }
                }

                // Advances and wraps the ring pointer, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // The target record also carries the total key count in byte 5, the active flag in
            // byte 7, the slot's key mode in byte 8, the target type in byte 9, the target mode in
            // byte 16 and the interval in bytes 17–18.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(ProgCntCle & 0xFF);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((ProgCntCle >> 8) & 0xFF);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;   //更新按键总数
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

            /*实际发送数据*/
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.cbkProg.key[index].mod.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = NavigationViewModel.Instance.cbkProg.key[index].mod.mode;
            // For a key target, bytes 10–11 hold the row and column. For a mouse target, byte 10
            // holds the button, bytes 11–14 hold X then Y (each low byte first) and byte 15 holds
            // the wheel. For example, MOUSE_UP puts 0xF8, 0xFF in bytes 13–14. Other types write
            // nothing to bytes 10–15.
            if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.cbkProg.key[index].mod.keyCol;
            }
            else if (NavigationViewModel.Instance.cbkProg.key[index].mod.type == 1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].mod.mouseX >> 8) & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].mod.mouseY >> 8) & 0xFF);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = NavigationViewModel.Instance.cbkProg.key[index].mod.mouseWheel;
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].mod.interval & 0xFF);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)((NavigationViewModel.Instance.cbkProg.key[index].mod.interval >> 8) & 0xFF);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512; //防止地址越界

        }

        /// <summary>
        /// Fills the slot being edited. It takes a cloned copy of the trigger keys from
        /// CBKTrigViewModel, marks the slot active and sets its type to MOD. It then picks the
        /// target mode from IsHot and stores a clone of cur_mod_key. When IsHot is false the
        /// interval is not touched, so the slot keeps whatever interval the working copy came with.
        /// </summary>
        void SetTrig()
        {
            //trig_key赋值
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (UInt32[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();

            //激活
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;

            //类型为快捷组合键
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.MOD;


            if (IsHot == true)
            {
                cur_mod_key.mode = 2;
                cur_mod_key.interval = Interval;
            }
            else
            {
                cur_mod_key.mode = 1;
            }

            //快捷组合键
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mod = cur_mod_key.Clone();
        }

        /// <summary>
        /// Does nothing without a connection, so SAVE while disconnected neither changes the
        /// program nor sends anything. The steps run in a fixed order: the mod and media reset
        /// calls for the slot, then SetTrig to fill it, then SendModData to queue it, then
        /// UpdateCBKList to refresh the list.
        /// </summary>
        void SetCmd()
        {

            if (NavigationViewModel.Instance.conn_index != -1)
            {
                --MainWindowViewModel.Instance.EnabledLevel;

                ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                SetTrig();
                SendModData(cur_mod_key, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);

                ComboKeyProgViewModel.Instance.UpdateCBKList();
            }
        }

        /// <summary>
        /// Polling loop of the hook thread. Each pass handles at most one entry from each FIFO and
        /// then sleeps 1 ms. A FIFO is empty when its read and write pointers are equal.
        /// </summary>
        void HookThread()
        {
            while (true)
            {
                mre.WaitOne();

                // The UI thread can set hook to null at any time, so the pass works on its own copy.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Only the read pointer is advanced here, wrapping at MAX_PROG_STEP. With one
                    // entry per pass, a burst of N key events takes at least N passes.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's hwnd field is passed as lParam, and its low byte is used
                            // as the key lookup.
                            GlobalKeyFetch_KeyboardProc(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) { }
                        }

                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Clicks on the on-screen keyboard are drained in the same pass as hook events
                    // but from their own FIFO, so a click and a key event can both be handled in
                    // one pass.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            GlobalKeyFetch_KeyboardClickProc(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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

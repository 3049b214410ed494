/*
 * Edits the MOD mapping of the key currently selected in FullKeyProgViewModel. The key can be made
 * to act as another key (type 0, a key-table row and column) or as a mouse action (type 1), with
 * an optional mode 2 that carries an interval. OPEN loads the key's stored mapping into
 * Mod_key_save, shows its description, sends HOOK_OP_CMD to the connected device and starts a
 * keyboard Hook. One worker thread then drains the hook's FIFOs and writes each pressed key into
 * Mod_key_save, while ModMouseCmd sets mouse targets from the UI. SAVE stores the mapping in
 * fullKeyProg and queues one row in the device send ring through SendModData; CLOSE and unload
 * drop the hook without saving.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Threading;

namespace RenraDex.Keyboard.MixSe64
{
    public class ModModeViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Created lazily on first read of Instance. The setter lets callers replace the shared
        /// instance, and the public constructor still allows other instances, each with its own
        /// worker thread.
        /// </summary>
        private static ModModeViewModel _Instance;
        public static ModModeViewModel Instance
        {
            get
            {
                _Instance = _Instance ?? new ModModeViewModel();
                return _Instance;
            }
            set { _Instance = value; }
        }

        public ModModeViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }


        /// <summary>
        /// Checked by both hook handlers: while true, key presses and on-screen key clicks are
        /// ignored. The setter raises no change notification, so bindings do not see updates.
        /// </summary>
        private bool _IsHookStop;
        public bool IsHookStop
        {
            get { return _IsHookStop; }

            set
            {
                _IsHookStop = value;
            }
        }

        private string _DesContent;
        public string DesContent
        {
            get { return _DesContent; }

            set
            {
                _DesContent = value;
                Notify("DesContent");
            }
        }

        /// <summary>
        /// Turning IsHot on forces Interval to 24 as a default; turning it off leaves Interval
        /// unchanged. Key_ModMode_Save saves mode 2 with Interval only while this is true.
        /// </summary>
        private bool _IsHot;
        public bool IsHot
        {
            get { return _IsHot; }

            set
            {
                _IsHot = value;
                if (_IsHot)
                    Interval = 24;
                Notify("IsHot");
            }
        }

        /// <summary>
        /// Sent to the device as two little-endian bytes (17 and 18 in SendModData), so the full
        /// UInt16 range fits; for example, 300 goes out as 0x2C then 0x01.
        /// </summary>
        private UInt16 _Interval;
        public UInt16 Interval
        {
            get { return _Interval; }

            set
            {
                _Interval = value;
                Notify("Interval");
            }
        }

        /// <summary>
        /// Loading the view starts an editing session by executing the OPEN page command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Undoes what OPEN set up. It drops the hook, sends HOOK_ED_CMD when a device is connected
        /// (conn_index -1 means none), deselects the key, turns IsHot off and calls KeyDownClear.
        /// Mod_key_save is not stored, so unsaved edits are lost.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Once hook is null, the worker skips the FIFOs on its next pass.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }


            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                {
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                }
            }
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsHot == true)
            {
                IsHot = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// The parameter is parsed case-insensitively, so "open" also matches. A string that names
        /// no ModModePageCmd makes Enum.Parse throw ArgumentException.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ModModePageCmd)System.Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:

                    // Each OPEN reloads Mod_key_save from the selected key's stored mod,
                    // discarding whatever an earlier unsaved session left in it.
                    Mod_key_save = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    // Type 0 targets another key. Any other type is described from its mouse
                    // fields in the order button, wheel, X, Y, and the first non-zero field wins.
                    // A mouse mapping with all four fields zero leaves DesContent unchanged.
                    if (Mod_key_save.type == 0)
                    {
                        DesContent = KeyList.keyStr[Mod_key_save.keyRow, Mod_key_save.keyCol].ToString();
                    }
                    else
                    {
                        if (Mod_key_save.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[Mod_key_save.mouseButton];
                        }
                        else if (Mod_key_save.mouseWheel != 0)
                        {
                            // The wheel is stored as a byte, and the cast to sbyte restores its
                            // sign. 0xFF, as written by MOUSE_WHEEL_DOWN, reads as -1 and shows
                            // wheel down.
                            if ((sbyte)Mod_key_save.mouseWheel > 0)
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            else
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        }
                        else if (Mod_key_save.mouseX != 0)
                        {
                            // mouseX holds a signed 16-bit step in a UInt16. 65528 casts to -8 and
                            // shows left; 8 shows right.
                            if ((Int16)Mod_key_save.mouseX > 0)
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            else
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        }
                        else if (Mod_key_save.mouseY != 0)
                        {
                            // Works like mouseX, with positive meaning down. 8 shows down, and
                            // 65528 (-8) shows up.
                            if ((Int16)Mod_key_save.mouseY > 0)
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            else
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        }
                    }
                    // IsHot must be set before Interval. Setting IsHot to true resets Interval to
                    // 24, so the reverse order would lose the saved interval.
                    if (Mod_key_save.mode == 2)
                    {
                        IsHot = true;
                        Interval = Mod_key_save.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }

                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    }
                    // The worker thread is created once per instance and lives on across later
                    // OPENs; each OPEN only replaces the Hook it polls.
                    if (hookThread == null)
                    {
                        HOOK_INITIAL();
                    }
                    hook = new Hook(HookMode.KB);
                    // HookEvent is a ManualResetEvent that this class never resets. After the
                    // first OPEN the worker passes WaitOne at once and polls every millisecond.
                    HookEvent.Set();
                    IsEnabled = true;
                    break;
                // The hook is dropped before saving, so the worker stops feeding new key presses
                // into Mod_key_save once its current pass ends.
                case ModModePageCmd.SAVE:
                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    Key_ModMode_Save();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                // Leaves without saving; the next OPEN overwrites Mod_key_save from the stored
                // key.
                case ModModePageCmd.CLOSE:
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
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Runs on the worker thread. Only key-down events change the mapping, so the last key
        /// pressed before SAVE becomes the target. Key-up only clears the on-screen highlight.
        /// </summary>
        private void Hook_Keyboard_Process_Event(int msg, int vkCode)
        {

            if (!IsHookStop)
            {
             
                    if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)
                    {
                        byte row;
                        byte col;
                        // vkCode & 0xff keeps the index within 0..255. A 255 in either column of
                        // VK_TO_INDEX marks a virtual key with no place in the key table, and such
                        // keys are ignored.
                        row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                        col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                        if (row != 255 && col != 255)
                        {
                            Mod_key_save.type = 0;
                            // EnterDetected takes row and col by ref and also sees the full
                            // vkCode, so it may rewrite them. The stored target and the
                            // highlighted cell both use its result.
                            KeyList.EnterDetected(vkCode, ref row, ref col);
                            Mod_key_save.keyRow = row;
                            Mod_key_save.keyCol = col;
                            DesContent = KeyList.keyStr[row, col].ToString();


                            // pkb cells are changed through the dispatcher because this code runs
                            // on the worker thread, not the UI thread. Invoke blocks until the UI
                            // thread has applied the change.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            });
                        }
                    }
                    else if (msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
                    {
                        byte row;
                        byte col;
                        row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                        col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];


                        if (row != 255 && col != 255)
                        {
                            // Applies the same EnterDetected step as key-down, so the release
                            // clears the same cell that the press lit.
                            KeyList.EnterDetected(vkCode, ref row, ref col);

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            });
                        }
                    }
                }

        }

        /// <summary>
        /// Handles clickKeyboardFIFO entries, whose row and col are already key-table indices, so
        /// no virtual-key lookup is done. DOWN sets the target like a physical key press, and every
        /// other state is treated as a release.
        /// </summary>
        private void Hook_Mouse_Process_Event(byte state, byte row, byte col)
        {
           
                if (!IsHookStop)
                {
                    if (state == (byte)KEY_DEV_ACT.DOWN)
                    {
                        Mod_key_save.type = 0;
                        Mod_key_save.keyRow = row;
                        Mod_key_save.keyCol = col;
                        DesContent = KeyList.keyStr[row, col].ToString();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        });
                    }

                }
           

        }

        /// <summary>
        /// Called from OPEN only while hookThread is null. HookEvent starts unsignaled, so the new
        /// thread waits in WaitOne until OPEN sets it just after creating the Hook.
        /// </summary>
        private void HOOK_INITIAL()
        {

            HookEvent = new ManualResetEvent(false);
            hookThread = new Thread(new ThreadStart(Hook_Event));
            hookThread.Priority = ThreadPriority.BelowNormal;
            hookThread.Start();
        }

        /// <summary>
        /// Needs conn_index to be a valid index whose hidDev is not null. Fills the send-ring row
        /// at writeAddr: bytes 0 and 1 are fixed, 2 holds the command, 4-5 the step count, 6-7 the
        /// physical row and column, 8 locked and mode, 9 the type, 10-15 the target, 16 the mode
        /// and 17-18 the interval. Byte 3 is not written, so it keeps whatever that row held
        /// before.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8; ;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x3;
            // The value from UpdateAllStep is split little-endian: a step of 0x0123 puts 0x23 in
            // byte 4 and 0x01 in byte 5.
            UInt16 step = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step & 0xff);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(step >> 8 & 0xff);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;

            // Byte 8 puts the key's locked value in the high nibble and KEY_MODE.MOD in the low
            // nibble. A locked value above 15 would lose bits when cast to byte.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4
                | (byte)KEY_MODE.MOD);
            // What goes in bytes 10-15 depends on the type. For type 0 only bytes 10 and 11 are
            // written, so 12-15 keep their earlier contents.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _mod_key.type;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = _mod_key.mode;
            // A type other than 0 or 1 writes no target bytes at all.
            if (_mod_key.type == 0)//0键值 1鼠标
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.keyCol;
            }
            else if (_mod_key.type == 1)
            {
                // Type 1 layout: the button goes in byte 10, mouseX little-endian in 11-12, mouseY
                // in 13-14 and the wheel in 15. For example, mouseX 65528 (0xFFF8) gives 0xF8 then
                // 0xFF.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.mouseButton;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(_mod_key.mouseX & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(_mod_key.mouseX >> 8 & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(_mod_key.mouseY & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(_mod_key.mouseY >> 8 & 0xff);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (_mod_key.mouseWheel);
            }


            // The interval is written for every mode, not only mode 2. For example, 24 gives 0x18
            // in byte 17 and 0 in byte 18.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(_mod_key.interval);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(_mod_key.interval >> 8 & 0xff);
            // writeAddr runs from 0 to 511; after slot 511 the next row goes to slot 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

        }

        public Helpers.RelayCommand ModMouseCmd { get; set; }
        /// <summary>
        /// Resets all four mouse fields first, so only the chosen one is non-zero and OPEN's
        /// description order (button, wheel, X, Y) finds it. keyRow and keyCol are left as they
        /// were but are not sent while type is 1. An unknown parameter leaves a type 1 mapping with
        /// every mouse field zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {

            Mod_key_save.type = 1;
            Mod_key_save.mouseButton = 0;
            Mod_key_save.mouseWheel = 0;
            Mod_key_save.mouseY = 0;
            Mod_key_save.mouseX = 0;
            switch (parameter.ToString())
            {
                case "MOUSE_LEFT":
                    // The button values 1, 2 and 4 are distinct bits and also serve as indexes
                    // into mouseStr, which OPEN uses to describe them again.
                    Mod_key_save.mouseButton = 1;
                    DesContent = KeyList.mouseStr[Mod_key_save.mouseButton];
                    break;
                case "MOUSE_MID":
                    Mod_key_save.mouseButton = 2;
                    DesContent = KeyList.mouseStr[Mod_key_save.mouseButton];
                    break;
                case "MOUSE_RIGHT":
                    Mod_key_save.mouseButton = 4;
                    DesContent = KeyList.mouseStr[Mod_key_save.mouseButton];
                    break;
                case "MOUSE_WHEEL_UP":
                    Mod_key_save.mouseWheel = (byte)1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "MOUSE_WHEEL_DOWN":
                    Mod_key_save.mouseWheel = (byte)(0xff);//-1
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "MOUSE_UP":
                    // (-8) & 0xffff is 65528, the same two's-complement value that MOUSE_LEFT_
                    // writes to mouseX; OPEN casts it back to Int16 -8.
                    Mod_key_save.mouseY = (UInt16)((-8) & 0xffff);//(UInt16)(-8)
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "MOUSE_DOWN":
                    Mod_key_save.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                // The trailing underscore separates cursor moves from the MOUSE_LEFT and
                // MOUSE_RIGHT button cases.
                case "MOUSE_LEFT_":
                    Mod_key_save.mouseX = 65528;//(UInt16)(-8)
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "MOUSE_RIGHT_":
                    Mod_key_save.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Working mapping for the selected key. OPEN fills it, the hook handlers and ModMouseCmd
        /// change it, and Key_ModMode_Save stores and sends it. The worker thread and the UI thread
        /// both write it.
        /// </summary>
        private ModKey Mod_key_save;

        /// <summary>
        /// Does nothing when no device is connected (conn_index -1), and the edit is dropped.
        /// Otherwise it lowers MainWindowViewModel.EnabledLevel by one and clears the key's
        /// programmed and media settings. It then picks a mode, stores the mapping as the key's MOD
        /// entry, queues it with PROG_SINGE_SET and reloads the key.
        /// </summary>
        private void Key_ModMode_Save()
        {
            int res;
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                res = MainWindowViewModel.Instance.EnabledLevel;
                res = res - 1;
                MainWindowViewModel.Instance.EnabledLevel = res;
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow,
                                            FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow,
                                            FullKeyProgViewModel.Instance.curPhyCol);
                // Mode 2 takes priority for any target, key or mouse. Otherwise mode 1 is used
                // unless the target is the key itself, whose key-table row is its physical row
                // plus one. For example, physical row 2, column 5 mapped to keyRow 3, keyCol 5
                // gives mode 0.
                if (IsHot == true)
                {
                    Mod_key_save.mode = 2;
                    Mod_key_save.interval = Interval;
                }
                else if ((Mod_key_save.keyCol != FullKeyProgViewModel.Instance.curPhyCol) ||
                        (Mod_key_save.keyRow != (FullKeyProgViewModel.Instance.curPhyRow +  1))
                        || Mod_key_save.type == 1)
                {
                    Mod_key_save.mode = 1;
                }
                else
                {
                    Mod_key_save.mode = 0;
                }

                // The key in fullKeyProg is updated before SendModData, which reads that key's
                // locked value for byte 8.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)(KEY_MODE.MOD);
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = Mod_key_save;
                SendModData(Mod_key_save, FullKeyProgViewModel.Instance.curPhyRow,
                                                FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow,
                                        FullKeyProgViewModel.Instance.curPhyCol);


            }
        }



        /// <summary>
        /// The current keyboard hook, or null when none is active. The worker reads it on each
        /// pass, so setting it to null stops FIFO processing.
        /// </summary>
        public Hook hook;


        /// <summary>
        /// Each pass of the worker loop takes at most one entry from hookFIFO and one from
        /// clickKeyboardFIFO. Each read index then advances modulo MAX_PROG_STEP. A FIFO is empty
        /// when readAddr equals writeAddr.
        /// </summary>
        void Hook_Event()
        {

            while (true)
            {
                HookEvent.WaitOne();
                // The local copy keeps one Hook for the whole pass, even if the UI thread sets the
                // field to null in the meantime.
                Hook hook = this.hook;
                if (hook != null)
                {

                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            // The entry's wParam field carries the window message, and its hwnd
                            // field carries the virtual-key code.
                            Hook_Keyboard_Process_Event(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }

                        else
                        {
                            System.Diagnostics.Debug.WriteLine("hookFIFO.data[hook.hookFIFO.readAddr].type error :   " + hook.hookFIFO.data[hook.hookFIFO.readAddr].type.ToString());
                            while (true) ;
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;

                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == (byte)Hook.ClickType.KEYBOARD)
                        {
                            Hook_Mouse_Process_Event(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }

                        else
                        {
                            System.Diagnostics.Debug.WriteLine("clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type error :   " + hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type.ToString());
                            while (true) ;
                        }

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;

                    }
                }
                Thread.Sleep(1);
            }

        }
        /// <summary>
        /// Gates the worker loop. It starts unsignaled in HOOK_INITIAL and is set by every OPEN.
        /// </summary>
        private ManualResetEvent HookEvent;
        private Thread hookThread;

    }
}

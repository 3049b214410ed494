/*
 * Edits the remap target of the key currently selected in FullKeyProgViewModel: the user presses a
 * key or picks a mouse action, and the result is written to the connected device. OPEN clones the
 * stored mapping into modKey, shows its label in DesContent, sends HOOK_OP_CMD, creates a keyboard
 * Hook and, the first time only, starts a worker thread. That thread drains two ring buffers of
 * the Hook and calls HookKeyboard or HookMouse, which overwrite modKey and mark the pressed
 * on-screen key through the dispatcher. SAVE copies modKey into the stored key table and queues a
 * packet in the HID send ring; CLOSE and unload drop the Hook.
 */
using Helpers;
using System;
using System.Windows;

namespace RenraDex.Keyboard.Mix96
{
    /// <summary>
    /// View model for the remap page, reached through the lazily created Instance. The public
    /// constructor also allows other instances, and each of these would start its own worker thread
    /// on its first OPEN.
    /// </summary>
    public class ModModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for Instance; the getter creates it on first read and the setter can
        /// replace it.
        /// </summary>
        private static ModModeViewModel instance;

        /// <summary>
        /// Current keyboard hook, or null while the page is closed. The worker thread reads this
        /// field on every pass, so clearing it with HookClear and then setting it to null stops
        /// event delivery.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Working copy of the selected key's mapping. OPEN loads it, the hook handlers and
        /// ModMouseCmd_Execute change it, and SaveUI writes it back. It stays null until the first
        /// OPEN.
        /// </summary>
        private ModKey modKey;
        /// <summary>
        /// Worker thread running RecvProc. It is created once and checked against null, so
        /// reopening the page reuses it.
        /// </summary>
        private System.Threading.Thread headThread;
        /// <summary>
        /// Gate for RecvProc. It is set on OPEN and stays signalled, because it is a manual-reset
        /// event and nothing here resets it.
        /// </summary>
        private System.Threading.ManualResetEvent evtStart;

        public static ModModeViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ModModeViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public ModModeViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// While IsHookStop is true, both hook handlers ignore events. RecvProc still advances its
        /// read pointers, so these events are discarded, not held until later. The property raises
        /// no change notification.
        /// </summary>
        private bool _isHookStop;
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

        private string _desContent;
        /// <summary>
        /// Text label of the current target, taken from KeyList.keyStr or KeyList.mouseStr. The
        /// hook handlers also set it from the worker thread.
        /// </summary>
        public string DesContent
        {
            get
            {
                return _desContent;
            }
            set
            {
                _desContent = value;
                OnPropertyChanged("DesContent");
            }
        }

        private bool _isHot;
        /// <summary>
        /// Setting this to true forces Interval to 24. OPEN therefore sets IsHot before Interval,
        /// so the stored interval replaces that default and is not overwritten by it.
        /// </summary>
        public bool IsHot
        {
            get
            {
                return _isHot;
            }
            set
            {
                _isHot = value;
                if (_isHot)
                {
                    Interval = 24;
                }
                OnPropertyChanged("IsHot");
            }
        }

        private UInt16 _interval;
        /// <summary>
        /// Repeat interval saved with mode 2. SendModData sends it as two little-endian bytes, so
        /// 300 becomes 0x2C at offset 17 and 0x01 at offset 18.
        /// </summary>
        public UInt16 Interval
        {
            get
            {
                return _interval;
            }
            set
            {
                _interval = value;
                OnPropertyChanged("Interval");
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page runs the same path as an explicit OPEN command.
            PageCmd.Execute("OPEN");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Drop the hook first, so that RecvProc stops reading from it before the rest of the
            // page state is cleared.
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // A conn_index of -1 means there is no connected device, and the check avoids indexing
            // fastConnList with it. HOOK_ED_CMD pairs with the HOOK_OP_CMD sent on OPEN.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsHot)
            {
                IsHot = false;
            }
            // Clears the pressed marks that the hook handlers set on the on-screen keyboard.
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        //mod key command
        public override void PageCmd_Execute(object parameter)
        {
            // The parse ignores case, so "open" also selects OPEN. A string that matches no member
            // makes Enum.Parse throw ArgumentException.
            ModModePageCmd para = (ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);
            switch (para)
            {
                case ModModePageCmd.OPEN:
                    {
                        // Reads the stored mapping at the currently selected physical row and
                        // column. The page edits the clone, and SaveUI later stores a further
                        // clone.
                        modKey = NavigationViewModel.Instance.fullKeyProg.key[ FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                        // The label is chosen in priority order: a key mapping first, then mouse
                        // button, wheel, horizontal move and vertical move. If every mouse field
                        // is zero, DesContent keeps its previous text.
                        if (modKey.type == 0)
                        {
                            DesContent = KeyList.keyStr[ modKey.keyRow, modKey.keyCol].ToString();
                        }
                        else if (modKey.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[ modKey.mouseButton];
                        }
                        else if (modKey.mouseWheel != 0)
                        {
                            // The byte is read as signed. WHEEL_DOWN stores 255, which is -1 as
                            // sbyte, so it shows the wheel-down label.
                            if ((sbyte)modKey.mouseWheel > 0)
                            {
                                DesContent = KeyList.mouseStr[ KeyList.WHEEL_UP_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[ KeyList.WHEEL_DOWN_INDEX];
                            }
                        }
                        else if (modKey.mouseX != 0)
                        {
                            // The value is read as a signed 16-bit number. 0xFFF8 is -8, so it
                            // shows the left label, and 8 shows the right label. mouseY at the
                            // next branch is read the same way.
                            if ((Int16)modKey.mouseX > 0)
                            {
                                DesContent = KeyList.mouseStr[ KeyList.MOUSE_RIGHT_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[ KeyList.MOUSE_LEFT_INDEX];
                            }
                        }
                        else if (modKey.mouseY != 0)
                        {
                            if ((Int16)modKey.mouseY > 0)
                            {
                                DesContent = KeyList.mouseStr[ KeyList.MOUSE_DOWN_INDEX];
                            }
                            else
                            {
                                DesContent = KeyList.mouseStr[ KeyList.MOUSE_UP_INDEX];
                            }
                        }
                        
                        // Only mode 2 carries a meaningful interval. Any other mode clears IsHot
                        // and leaves Interval at its last value.
                        if (modKey.mode == 2)
                        {
                            IsHot = true;
                            Interval = modKey.interval;
                        }
                        else
                        {
                            IsHot = false;
                        }

                        if (NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // The worker thread must exist before evtStart is set, because
                        // CreatRecvProc is what creates the event.
                        if (headThread == null)
                        {
                            CreatRecvProc();
                        }
                        // A new hook is created on every OPEN. Setting the event afterwards lets
                        // RecvProc begin polling, and after the first OPEN the event is already
                        // signalled.
                        hook = new Hook(HookMode.KB);
                        evtStart.Set();
                        IsEnabled = true;
                    }
                    break;
                case ModModePageCmd.SAVE:
                    {
                        // The hook is cleared before SaveUI, so no key press arriving during the
                        // save can change modKey.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }
                        SaveUI();
                        if (FullKeyProgViewModel.Instance.curKey != null)
                        {
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                        }
                    }
                    break;
                case ModModePageCmd.CLOSE:
                    {
                        // Closing discards the edits in modKey: nothing is written back or sent.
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

                default:
                    break;
            }
        }

        public RelayCommand ModMouseCmd
        {
            get;
            set;
        }

        /// <summary>
        /// Turns modKey into a mouse target (type 1). OPEN must have run first so that modKey is
        /// not null. All movement, button and wheel fields are zeroed first so that only one action
        /// is kept. An unrecognised parameter leaves type 1 with every field zero and does not
        /// change DesContent.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            modKey.type = 1;
            modKey.mouseButton = 0;
            modKey.mouseWheel = 0;
            modKey.mouseY = 0;
            modKey.mouseX = 0;
            switch (parameter.ToString())
            {
                case "LEFT":
                    {
                        modKey.mouseButton = 1;
                        DesContent = KeyList.mouseStr[ modKey.mouseButton];
                    }
                    break;

                case "RIGHT":
                    {
                        modKey.mouseButton = 2;
                        DesContent = KeyList.mouseStr[ modKey.mouseButton];
                    }
                    break;

                case "MIDDLE":
                    {
                        // The middle button is stored as 4, after 1 for left and 2 for right. The
                        // same value is also the index into KeyList.mouseStr.
                        modKey.mouseButton = 4;
                        DesContent = KeyList.mouseStr[ modKey.mouseButton];
                    }
                    break;

                case "WHEEL_UP":
                    {
                        modKey.mouseWheel = 1;
                        DesContent = KeyList.mouseStr[ KeyList.WHEEL_UP_INDEX];
                    }
                    break;

                case "WHEEL_DOWN":
                    {
                        // 255 is stored so that the signed-byte reading in OPEN gives -1, which
                        // means wheel down.
                        modKey.mouseWheel = 255;
                        DesContent = KeyList.mouseStr[ KeyList.WHEEL_DOWN_INDEX];
                    }
                    break;

                case "MOUSE_UP":
                    {
                        // 0xFFF8 is -8 in 16 bits. SendModData writes it as 0xF8 then 0xFF, and
                        // OPEN reads it back as a negative move.
                        modKey.mouseY = 0xFFF8;
                        DesContent = KeyList.mouseStr[ KeyList.MOUSE_UP_INDEX];
                    }
                    break;

                case "MOUSE_DOWN":
                    {
                        modKey.mouseY = 8;
                        DesContent = KeyList.mouseStr[ KeyList.MOUSE_DOWN_INDEX];
                    }
                    break;

                case "MOUSE_LEFT":
                    {
                        modKey.mouseX = 0xFFF8;
                        DesContent = KeyList.mouseStr[ KeyList.MOUSE_LEFT_INDEX];
                    }
                    break;

                case "MOUSE_RIGHT":
                    {
                        modKey.mouseX = 8;
                        DesContent = KeyList.mouseStr[ KeyList.MOUSE_RIGHT_INDEX];
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on the worker thread for each entry in the keyboard FIFO. wParamInt is the Windows
        /// message code: 0x0100 or 0x0104 for key down, and 0x0101 or 0x0105 for key up.
        /// </summary>
        private void HookKeyboard(int wParamInt, int lParamInt)
        {
            if (!IsHookStop)
            {
                if (wParamInt == 0x0100 || wParamInt == 0x0104)             //key down
                {
                    // The low byte of lParamInt, which is the virtual-key code, indexes
                    // VK_TO_INDEX to get a row and column. 0xFF in either slot marks a key that
                    // has no position, and such keys are ignored.
                    byte key_row = KeyList.VK_TO_INDEX[lParamInt & 0x00FF, 0];
                    byte key_col = KeyList.VK_TO_INDEX[lParamInt & 0x00FF, 1];

                    if (key_row != 0xFF && key_col != 0xFF)
                    {
                        modKey.type = 0;

                        // EnterDetected may change row and col in place. It runs after the 0xFF
                        // check, so the row and column it adjusts are always ones the table
                        // already maps.
                        KeyList.EnterDetected(lParamInt, ref key_row, ref key_col);

                        modKey.keyRow = key_row;
                        modKey.keyCol = key_col;
                        DesContent = KeyList.keyStr[ key_row, key_col].ToString();
                        
                        // The on-screen key is updated with Dispatcher.Invoke, so the change
                        // happens on the UI thread, and this thread waits until it completes.
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[ key_row, key_col].IsKeyDown = true;
                        });
                    }
                }
                else if(wParamInt == 0x0101 || wParamInt == 0x0105)
                {
                    byte key_row = KeyList.VK_TO_INDEX[lParamInt & 0x00FF, 0];
                    byte key_col = KeyList.VK_TO_INDEX[lParamInt & 0x00FF, 1];

                    if (key_row != 0xFF && key_col != 0xFF)
                    {
                        // The key-up path does the same lookup and adjustment as key down, so the
                        // release clears the same on-screen key that the press marked, without
                        // changing modKey.
                        KeyList.EnterDetected(lParamInt, ref key_row, ref key_col);

                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            FullKeyProgViewModel.Instance.pkb[ key_row, key_col].IsKeyDown = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Handles entries from the click FIFO, which already carry a row and column, so no
        /// virtual-key lookup is needed. A state of 1 sets modKey and marks the key as pressed; any
        /// other state only clears the mark.
        /// </summary>
        private void HookMouse(byte state, byte row, byte col)
        {
            byte rt_row = row;
            byte rt_col = col;

            if (!IsHookStop)
            {
                if (state == 1)             //key down
                {
                    modKey.type = 0;
                    modKey.keyRow = rt_row;
                    modKey.keyCol = rt_col;
                    DesContent = KeyList.keyStr[ rt_row, rt_col].ToString();
                    
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[ rt_row, rt_col].IsKeyDown = true;
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        FullKeyProgViewModel.Instance.pkb[ rt_row, rt_col].IsKeyDown = false;
                    });
                }
            }
        }

        /// <summary>
        /// The event starts unsignalled, so the new thread waits until OPEN calls Set.
        /// </summary>
        private void CreatRecvProc()
        {
            evtStart = new System.Threading.ManualResetEvent(false);

            headThread = new System.Threading.Thread(RecvProc);
            headThread.Priority = System.Threading.ThreadPriority.BelowNormal;
            headThread.Start();
        }

        /// <summary>
        /// Fills one slot of the connection's HID send ring at writeAddr and then advances
        /// writeAddr. The sending itself is done elsewhere. This code requires conn_index to point
        /// to a connection with a non-null hidDev.
        /// </summary>
        public void SendModData(ModKey _mod_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // Offsets 4 and 5 take the value returned by UpdateAllStep in little-endian order, so
            // 0x1234 becomes 0x34 then 0x12.
            UInt16 check_num = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(check_num);
            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(check_num >> 8);

            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;

            // The column is written to offset 7 and the row to offset 6, so the row comes first in
            // the packet even though it is written second.
            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;

            // Only the locked flag is packed, shifted into the upper nibble; a locked value of 1
            // gives 0x10. The lower nibble is always 0.
            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((
                ((NavigationViewModel.Instance.fullKeyProg.key[ phy_row, phy_col].locked) << 4) |
                ((0))
                ));

            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = _mod_key.type;
            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = _mod_key.mode;
            // Offsets 10 to 15 depend on the target type. Type 0 uses only 10 and 11 for the key
            // position. Type 1 uses the button, then X and Y as little-endian 16-bit values, then
            // the wheel byte. For any other type these offsets are not written.
            if (_mod_key.type == 0)
            {
                NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.keyRow;
                NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = _mod_key.keyCol;
            }
            else if (_mod_key.type == 1)
            {
                NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = _mod_key.mouseButton;
                NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(_mod_key.mouseX);
                NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(_mod_key.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(_mod_key.mouseY);
                NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(_mod_key.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = _mod_key.mouseWheel;
            }

            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)_mod_key.interval;
            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[ NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(_mod_key.interval >> 8);

            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            // The ring has 512 slots, so writeAddr 511 wraps to 0.
            NavigationViewModel.Instance.fastConnList[ NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
        }

        /// <summary>
        /// Runs only while a device is connected. It resets any program or media assignment on the
        /// selected key, chooses the mode, stores the mapping, queues it for the device and
        /// refreshes the key's display.
        /// </summary>
        private void SaveUI()
        {
            if(NavigationViewModel.Instance.conn_index!=-1 )
            {
                // EnabledLevel is decremented only when connected. When there is no connection,
                // the whole save is skipped.
                MainWindowViewModel.Instance.EnabledLevel--;

                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                // Mode 2 is the repeat mode with an interval. Mode 1 is used for a mouse target or
                // a key other than the selected one. Mode 0 is used when the target equals the
                // selected position, with the row compared after adding one. For example, with
                // curPhyRow 2 and curPhyCol 5, a key target at row 3, column 5 gives mode 0.
                if (IsHot)
                {
                    modKey.mode = 2;
                    modKey.interval = Interval;
                }
                else if (modKey.keyCol != FullKeyProgViewModel.Instance.curPhyCol || modKey.keyRow != FullKeyProgViewModel.Instance.curPhyRow + 1 || modKey.type == 1)
                {
                    modKey.mode = 1;
                }
                else
                {
                    modKey.mode = 0;
                }
                
                // The key's own mode is set to 0, and the choice made above is stored only inside
                // its mod.
                NavigationViewModel.Instance.fullKeyProg.key[ FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[ FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = modKey.Clone();

                // The packet is built from the same modKey state that was just stored, so the
                // device and the in-memory table receive the same value.
                SendModData(modKey, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);

                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }
        
        /// <summary>
        /// Worker loop. On each pass it takes at most one entry from each FIFO and then sleeps 1
        /// ms. Once evtStart is signalled, WaitOne returns at once, so the loop becomes a steady
        /// poll.
        /// </summary>
        private void RecvProc()
        {
            while(true)
            {
                evtStart.WaitOne();
                // The field is copied to a local so that the UI thread clearing it to null partway
                // through a pass cannot cause a null access here.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[ hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's hwnd value is passed to HookKeyboard as lParamInt, and
                            // the handler reads the virtual-key code from its low byte.
                            HookKeyboard(hook.hookFIFO.data[ hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[ hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while(true);
                        }
                        hook.hookFIFO.readAddr++;
                        // Both FIFOs wrap at hook.MAX_PROG_STEP. The read pointer follows
                        // writeAddr, and equal pointers mean the FIFO is empty.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if(hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if(hook.clickKeyboardFIFO.data[ hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            HookMouse(hook.clickKeyboardFIFO.data[ hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[ hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[ hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The 1 ms sleep keeps the polling loop from spinning at full speed when both
                // FIFOs are empty.
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}

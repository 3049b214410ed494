/*
 * Edits the remapping of the key selected at FullKeyProgViewModel's curPhyRow and curPhyCol, and
 * on save writes it into the stored key table and queues it for the connected HID device. OPEN
 * clones the stored ModKey into curMod, sends HOOK_OP_CMD to the device, starts a worker thread if
 * none exists yet, and creates a keyboard Hook. The worker drains the hook's two FIFOs, writes
 * each pressed key into curMod and DesContent, and marks or clears its key in pkb on the UI
 * thread. Mouse actions come instead through ModMouseCmd. SAVE drops the hook and runs
 * ThreadStepProg, which stores a copy of curMod and fills one 20-byte slot of the device's send
 * ring. curMod is null until OPEN has run, so key events and ModMouseCmd depend on it.
 */
using System;
using System.Windows;
using System.IO.Ports;
using System.Threading;
using RenraDex;
using RenraDex.Helpers;

using System.Windows;

namespace RenraDex.Keyboard.Pro64
{
    public class ModModeViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for the shared instance; it stays null until Instance is first read or
        /// assigned.
        /// </summary>
        private static ModModeViewModel instance;
        /// <summary>
        /// The getter creates the instance on first read. The setter can replace it, and later
        /// reads return whatever was assigned.
        /// </summary>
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

        /// <summary>
        /// Only the mouse command is created here. PageCmd is run through the base class, as
        /// LoadedCmd_Execute shows.
        /// </summary>
        public ModModeViewModel()
        {
            ModMouseCmd = new RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// Read by both hook handlers on the worker thread. While it is true, key events are still
        /// taken from the FIFOs but are dropped without touching curMod or pkb. Setting it raises
        /// no change notification.
        /// </summary>
        private bool _IsHookStop;

        public bool IsHookStop
        {
            get { return _IsHookStop; }
            set { _IsHookStop = value; }
        }

        private string _DesContent;
        /// <summary>
        /// Text shown for the mapping being edited. OPEN, ModMouseCmd_Execute and both hook
        /// handlers set it, and the handlers do so on the worker thread.
        /// </summary>
        public string DesContent
        {
            get { return _DesContent; }
            set
            {
                _DesContent = value;
                base.OnPropertyChanged("DesContent");
            }
        }

        private bool _Hot;
        /// <summary>
        /// Setting true also forces Interval to 24, so a caller that wants another interval must
        /// set Interval after IsHot, as OPEN does. Setting false leaves Interval unchanged.
        /// </summary>
        public bool IsHot
        {
            get { return _Hot; }
            set
            {
                _Hot = value;

                if(_Hot == true)
                {
                    Interval = 24;
                }

                base.OnPropertyChanged("IsHot");
            }
        }
        private ushort _Interval;
        /// <summary>
        /// Only used when IsHot is true: ThreadStepProg then copies it into curMod.interval, which
        /// goes out as bytes 16 and 17 of the device packet.
        /// </summary>
        public ushort Interval
        {
            get { return _Interval; }
            set
            {
                _Interval = value;

                base.OnPropertyChanged("Interval");
            }
        }

        /// <summary>
        /// Opening the page always runs the OPEN branch, which loads the selected key's mapping and
        /// starts key capture.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("open");
        }
        /// <summary>
        /// Reverses OPEN. It drops the hook so the worker finds nothing to read, then sends
        /// HOOK_ED_CMD where OPEN sent HOOK_OP_CMD. It also deselects the key, turns IsHot off and
        /// clears key-down highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if(hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            // Both the connection index and the device handle are checked before indexing
            // fastConnList and calling into the device.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsHot)
            {
                IsHot = false;
            }
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// Read by the worker thread once per pass. Setting it to null stops all processing of hook
        /// input without stopping the thread.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// The parameter must be a string naming a ModModePageCmd value, in any letter case, so
        /// "open" selects OPEN. A name that does not parse makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            ModModePageCmd cmd = (ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);

            switch (cmd)
            {
                case ModModePageCmd.OPEN:
                    {
                        // The stored mapping is cloned so edits stay on curMod. The stored key
                        // changes only when SAVE runs ThreadStepProg.
                        curMod = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    
                        // Type 0 is a key mapping described by its key name. Any other type is a
                        // mouse action, checked in the order button, wheel, X, then Y. If all four
                        // fields are zero, DesContent keeps its previous text.
                        if(curMod.type == 0)
                        {
                            DesContent = KeyList.keyStr[curMod.keyRow, curMod.keyCol].ToString();
                        }
                        else
                        {
                            if (curMod.mouseButton != 0)
                            {
                                DesContent = KeyList.mouseStr[curMod.mouseButton];
                            }
                            else if (curMod.mouseWheel != 0)
                            {
                                // The wheel byte is read as signed. For example, 255, which
                                // ModMouseCmd stores for wheel down, casts to -1 and picks
                                // WHEEL_DOWN_INDEX.
                                if ((sbyte)curMod.mouseWheel > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                                }
                            }
                            else if (curMod.mouseX != 0)
                            {
                                // The X field is read as a 16-bit signed value. The 0xFFF8 stored
                                // for a left move casts to -8, so it picks MOUSE_LEFT_INDEX, and
                                // the 8 stored for a right move picks MOUSE_RIGHT_INDEX.
                                if ((Int16)curMod.mouseX > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                                }
                            }
                            else if (curMod.mouseY != 0)
                            {
                                // Same signed reading as X. A negative value such as -8 is an
                                // upward move, and a positive value is a downward move.
                                if ((Int16)curMod.mouseY > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                                }
                            }
                        }


                        // Mode 2 turns IsHot on before Interval is loaded. Reversing these two
                        // lines would leave Interval at the 24 that the IsHot setter forces.
                        if (curMod.mode == 2)
                        {
                            IsHot = true;
                            Interval = curMod.interval;
                        }
                        else
                        {
                            IsHot = false;
                        }

                        if(NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                           
                            // Tells the device that key capture for this page has started.
                            // UnloadedCmd_Execute later sends HOOK_ED_CMD.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // The worker thread and its event are built only once for this instance.
                        // Later OPENs reuse them.
                        if (thread == null)
                        {
                            ThreadBuild();
                        }

                        // A new hook replaces any earlier one, and the worker starts reading it on
                        // its next pass. Set leaves the ManualResetEvent signaled, so WaitOne
                        // stops blocking and the worker polls about every millisecond from then
                        // on.
                        hook = new Hook(HookMode.KB);
                        threadEvent_hid.Set();
                    }
                    IsEnabled = true;
                    break;
                // The hook is removed first, so no key event from the worker can change curMod
                // while ThreadStepProg is copying it.
                case ModModePageCmd.SAVE:
                    if(hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    ThreadStepProg();

                    if(FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                case ModModePageCmd.CLOSE:
                    // Closing discards curMod's edits. Nothing is stored or sent, and the hook is
                    // dropped as in SAVE.
                    IsEnabled = false;

                    if(hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    if(FullKeyProgViewModel.Instance.curKey != null)
                    {
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Working copy of the mapping being edited. Both the UI thread and the worker thread write
        /// it.
        /// </summary>
        private ModKey curMod;

        #region CMD

        private RelayCommand _ModMouseCmd;
        public RelayCommand ModMouseCmd
        {
            get { return _ModMouseCmd; }
            set
            {
                _ModMouseCmd = value;
            }
        }

        /// <summary>
        /// Turns the edit into a mouse mapping. All four mouse fields are cleared first, so only
        /// the one chosen below is non-zero. keyRow and keyCol are left as they were. A parameter
        /// that matches no case leaves every mouse field zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            curMod.type = 1;

            curMod.mouseButton = 0;
            curMod.mouseWheel = 0;
            curMod.mouseY = 0;
            curMod.mouseX = 0;

            switch (parameter.ToString())
            {
                case "左键":
                    // Button values 1, 2 and 4 act both as the stored mouseButton and as the index
                    // into mouseStr.
                    curMod.mouseButton = 1;
                    DesContent = KeyList.mouseStr[curMod.mouseButton];
                    break;
                case "右键":
                    curMod.mouseButton = 2;
                    DesContent = KeyList.mouseStr[curMod.mouseButton];
                    break;
                case "中键":
                    curMod.mouseButton = 4;
                    DesContent = KeyList.mouseStr[curMod.mouseButton];
                    break;
                case "滚轮上":
                    curMod.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "滚轮下":
                    // -1 masked to one byte gives 255, which OPEN reads back through an sbyte cast
                    // as -1.
                    curMod.mouseWheel = (System.Byte)(-1 & 0xff);
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "鼠标上移":
                    // -8 masked to 16 bits gives 0xFFF8, which is the two's-complement form of -8.
                    // OPEN's Int16 cast reads it back as -8.
                    curMod.mouseY = (-8 & 0xfff8);
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "鼠标下移":
                    curMod.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "鼠标左移":
                    curMod.mouseX = (-8 & 0xfff8);
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "鼠标右移":
                    curMod.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }

        #endregion

        #region 线程

        /// <summary>
        /// Handles one raw keyboard hook entry on the worker thread. Key-down turns the edit into a
        /// key mapping and highlights that key. Key-up only clears the highlight and leaves curMod
        /// unchanged.
        /// </summary>
        private void ModifierHookKeyBoardCmd(int event_id,int hookDataWp)
        {
                if (!IsHookStop)
                {
                    if (event_id == 256 || event_id == 260) //wm_keydown  wm_syskeydown
                    {  //down

                        // Only the low byte of the value indexes VK_TO_INDEX, so 0x141 and 0x41
                        // give the same row and column.
                        byte row = KeyList.VK_TO_INDEX[hookDataWp & 0xff, 0];
                        byte col = KeyList.VK_TO_INDEX[hookDataWp & 0xff, 1];
                        // A row or column of 255 in the table marks a code with no key, and such
                        // events are ignored.
                        if (row != 255 && col != 255)
                        {
                            curMod.type = 0;

                            // EnterDetected may change row and col, so it runs before they are stored
                            // or used to index pkb.
                            KeyList.EnterDetected(hookDataWp, ref row, ref col);

                            curMod.keyRow = row;
                            curMod.keyCol = col;

                            DesContent = KeyList.keyStr[row, col].ToString();

                            // Invoke blocks the worker until the UI thread has updated pkb. The
                            // row and col captured here are the values after EnterDetected.
                            Application.Current.Dispatcher.Invoke(new Action(
                            delegate ()
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                            }
                            ));
                        }
                    }
                    else if (event_id == 257 || event_id == 261) //wm_keyup  wm_syskeyup
                    {  //up

                        byte row = KeyList.VK_TO_INDEX[hookDataWp & 0xff, 0];
                        byte col = KeyList.VK_TO_INDEX[hookDataWp & 0xff, 1];

                        if (row != 255 && col != 255)
                        {
                            // EnterDetected is applied to key-up as well, so release clears the
                            // same pkb cell that key-down set.
                            KeyList.EnterDetected(hookDataWp, ref row, ref col);

                            Application.Current.Dispatcher.Invoke(new Action(
                            delegate ()
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                            }
                            ));
                        }
                    }
                }
            
        }

        /// <summary>
        /// Handles a click-FIFO entry that already carries a row and column, so no code lookup is
        /// needed. State 1 is treated as a press, which sets curMod and highlights the key. Any
        /// other state clears the highlight.
        /// </summary>
        private void ModifierHookMouseCmd(byte type, byte r, byte c)
        {
                if (!IsHookStop)
                {
                    if (type == 1)
                    {
                        curMod.type = 0;
                        curMod.keyRow = r;
                        curMod.keyCol = c;
                        DesContent = KeyList.keyStr[r, c].ToString();

                        Application.Current.Dispatcher.Invoke(new Action(
                        delegate ()
                        {
                            FullKeyProgViewModel.Instance.pkb[r, c].IsKeyDown = true;
                        }
                        ));
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(new Action(
                        delegate ()
                        {
                            FullKeyProgViewModel.Instance.pkb[r, c].IsKeyDown = false;
                        }
                        ));
                    }
                }
            
        }

        /// <summary>
        /// Worker thread and its start signal. Both stay null until the first OPEN and are then
        /// kept for the life of this instance.
        /// </summary>
        Thread thread;
        ManualResetEvent threadEvent_hid;
        private void ThreadBuild()
        {
            // The event is created before the thread starts, so ThreadCbk's first WaitOne never
            // sees a null field.
            threadEvent_hid = new ManualResetEvent(false);

            thread = new Thread(ThreadCbk);

            thread.Priority = ThreadPriority.BelowNormal;

            thread.Start();
        }

        /// <summary>
        /// Commits curMod for the selected key and queues one command for the device in the send
        /// ring's current write slot.
        /// </summary>
        private void ThreadStepProg()
        {
            // When no device is connected (conn_index is -1 or its device handle is null), nothing
            // is stored or sent.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // The key's other programming and media settings are reset before the new mapping
                // is stored.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                // The mode is chosen here. Repeat mode gives 2. A mouse action, or a key other
                // than the one at the same column and at the next row, gives 1. Otherwise it gives
                // 0. For example, the selected key at row 2, column 5 mapped to key row 3, column
                // 5 with type 0 gives mode 0, and mapping it to row 2, column 5 gives mode 1.
                if (IsHot)
                {
                    curMod.mode = 2;
                    curMod.interval = Interval;
                }
                else if (curMod.keyCol != FullKeyProgViewModel.Instance.curPhyCol ||
                    curMod.keyRow != FullKeyProgViewModel.Instance.curPhyRow + 1 || curMod.type == 1)
                {
                    curMod.mode = 1;
                }
                else
                {
                    curMod.mode = 0;
                }

                // The stored key's mode is cleared and its mod is replaced by a copy of the edited
                // mapping, so later edits on the open page leave the stored key as saved.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;

                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = curMod.Clone();



                // Slot layout: byte 0 is the command, byte 1 the length, byte 2 LED, bytes 3 and 4
                // row and column, byte 5 lock, bytes 6 to 17 the mapping, and bytes 18 and 19 the
                // step value. 16-bit fields are written low byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;  //cmd
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;  //len

                // The step value is split low byte first. For example, 0x1234 gives 0x34 in byte
                // 18 and 0x12 in byte 19.
                ushort value = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(value);  //step0
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(value >> 8);  //step1

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;                                                                                                                                                         //led
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;                                                                                                                                                   //col
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;                                                                                                                                                   //row
                // The lock flag goes in the high nibble and the low nibble is zero, so locked = 1
                // gives 0x10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 0x00);                                                //lock+prog
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curMod.type ;                                                                                                                                                                  //mod.type
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = curMod.keyRow;                                                                                                                                                                 //mod.keyrow
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = curMod.keyCol;                                                                                                                                                 //mod.keycol
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = curMod.mouseButton;                                                                                                                                                 //mod.mousebutton
                // For example, a left move of 0xFFF8 gives 0xF8 in byte 10 and 0xFF in byte 11.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(curMod.mouseX);                                                                                                                                                //mod.mousex
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(curMod.mouseX >> 8);                                                                                                                                            //mod.mousex
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)(curMod.mouseY);                                                                                                                                                //mod.mousey
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(curMod.mouseY >> 8);                                                                                                                                            //mod.mousey
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = curMod.mouseWheel;                                                                                                                                               //mod.wheel
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = curMod.mode;                                                                                                                                                               //mod.mode
                // An interval of 24 gives 24 in byte 16 and 0 in byte 17.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(curMod.interval);                                                                                                                                         //mod.interval
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(curMod.interval >> 8);                                                                                                                                          //mod.interval

                // The write index wraps at 512 slots, so slot 511 is followed by slot 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                // The selected key is reloaded from the table just updated, so the display shows
                // the saved mapping.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

        /// <summary>
        /// Worker loop. Once the event is signaled, each pass handles at most one entry from each
        /// of the hook's two FIFOs and then sleeps for about a millisecond. The loop has no exit.
        /// </summary>
        private void ThreadCbk()
        {
            while (true)
            {
                threadEvent_hid.WaitOne();
                // The field is read once so the whole pass works on a single hook object.
                Hook hook = this.hook;

                // The hook can be set to null from the UI thread at any point, so the pass works
                // on the copy read above.
                if(hook != null)
                {
                    // Equal read and write indices mean the FIFO is empty. Only the reader
                    // advances readAddr.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // The entry's wParam is passed as the event id and its hwnd field as
                            // the key value.
                            ModifierHookKeyBoardCmd(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }

                        // The read index wraps at MAX_PROG_STEP, which must match the size the
                        // hook uses when writing.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }


                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Entries here carry state, row and column, and are handled as key presses
                        // and releases by ModifierHookMouseCmd.
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            ModifierHookMouseCmd(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                // The one-millisecond sleep keeps the polling loop from spinning at full speed
                // while both FIFOs are empty.
                Thread.Sleep(1);
            }
        }

        #endregion
    }
}

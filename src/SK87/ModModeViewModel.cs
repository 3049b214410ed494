/*
 * Lets the user pick what one physical key of the keyboard should send, either another key or a
 * mouse action, and saves that choice to the device. OPEN takes the current key's stored mapping
 * into curModKey, installs a keyboard hook and wakes a background thread. That thread drains the
 * hook's two queues and feeds HookMessage or ClickKeyboardHandle, which overwrite curModKey and
 * light the pressed key on screen. Mouse buttons in the view go through ModMouseCmd instead. SAVE
 * writes curModKey back into the stored program and queues a 20-byte packet for the device, while
 * CLOSE and unloading drop the hook without saving.
 */
using System;
using System.Windows;
using System.Threading;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.SK87
{
    #region ModModeViewModel
    public class ModModeViewModel : RenraDex.Helpers.ViewModelBase
    {
        #region Instance
        private static ModModeViewModel instance;
        /// <summary>
        /// Lazily created on the first get; the setter can swap in another instance, and later gets
        /// return that one.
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
        #endregion

        /// <summary>
        /// Set in OPEN and cleared in SAVE, CLOSE and unload; the background thread reads it on
        /// each pass, so null means no queue is drained.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// The mapping being edited. OPEN loads it, the hook handlers and ModMouseCmd change it,
        /// and BackKeyMod saves it.
        /// </summary>
        private ModKey curModKey;
        /// <summary>
        /// Stays null until the first OPEN; after that it is kept, so one worker thread serves
        /// every later opening of the page.
        /// </summary>
        private Thread bkModThread;
        /// <summary>
        /// Created together with the worker thread. It must exist before OPEN calls Set, which is
        /// why OPEN starts the thread first.
        /// </summary>
        private ManualResetEvent evt;

        public ModModeViewModel()
        {
            ModMouseCmd = new RenraDex.Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        #region Properties

        #region hookStop
        private bool hookStop = false;
        /// <summary>
        /// When true, both hook handlers ignore their events, but the worker still advances the
        /// read indexes, so those events are consumed and lost.
        /// </summary>
        public bool IsHookStop
        {
            get
            {
                return this.hookStop;
            }
            set
            {
                this.hookStop = value;
            }
        }
        #endregion

        #region desContent

        private string desContent;


        /// <summary>
        /// Text naming the current target, either a key name from KeyList.keyStr or a mouse action
        /// name from KeyList.mouseStr; it raises PropertyChanged on every set.
        /// </summary>
        public string DesContent
        {
            get
            {
                return this.desContent;
            }
            set
            {
                this.desContent = value;
                OnPropertyChanged("DesContent");
            }
        }
        #endregion

        #region isHot

        private bool isHot = false;
        /// <summary>
        /// Turning this on resets Interval to 24. Any stored interval must therefore be assigned
        /// after IsHot, as OPEN does.
        /// </summary>
        public bool IsHot
        {
            get
            {
                return this.isHot;
            }
            set
            {
                this.isHot = value;
                if (isHot)
                    Interval = 24;
                OnPropertyChanged("IsHot");
            }
        }
        #endregion

        #region interval

        private ushort interval;
       

        /// <summary>
        /// Repeat interval saved as the mapping's interval when IsHot is on; it goes to the device
        /// as two little-endian bytes.
        /// </summary>
        public ushort Interval
        {
            get
            {
                return this.interval;
            }
            set
            {
                this.interval = value;
                OnPropertyChanged("Interval");
            }
        }
        #endregion

        #endregion

        #region LoadedCmd
        /// <summary>
        /// Loading the page runs the same path as the OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.PageCmd.Execute("OPEN");
        }
        #endregion

        #region UnloadedCmd
        /// <summary>
        /// Unloading releases the hook, tells the connected device the hook has ended, clears the
        /// selection and key highlights, and turns IsHot off. curModKey is not saved.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (this.hook != null)
            {
                this.hook.HookClear();
                this.hook = null;
            }
            
            // The device command is sent only when a connection is selected and that entry has a
            // HID device.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                 NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
           
            // The assignment goes through the setter so that the view gets the IsHot change.
            if (this.IsHot)
                this.IsHot = false;

            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        #endregion

        #region PageCmd
        /// <summary>
        /// Runs the page commands OPEN, SAVE and CLOSE.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // The name is matched without regard to case. A string that names no ModModePageCmd
            // value makes Enum.Parse throw, and a non-string parameter fails the cast.
            ModModePageCmd cmd = (ModModePageCmd)System.Enum.Parse(typeof(ModModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case ModModePageCmd.OPEN:
                    // Edits go into the result of mod.Clone() for the selected physical key. The
                    // stored program gets curModKey only when SAVE runs BackKeyMod.
                    this.curModKey=NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    // A type of 0 means the target is a key cell (keyRow, keyCol). Any other type
                    // is described by its first non-zero mouse field, in the order button, wheel,
                    // X, Y. If all of them are zero, DesContent keeps its old text.
                    if(this.curModKey.type==0)
                    {
                        DesContent = (KeyList.keyStr[this.curModKey.keyRow, this.curModKey.keyCol]).ToString();
                    }
                    else
                    {
                        if (this.curModKey.mouseButton != 0)
                        {
                            DesContent = KeyList.mouseStr[this.curModKey.mouseButton];
                        }
                        else if(this.curModKey.mouseWheel!=0)
                        {
                            // The wheel byte is read as signed, so 0x01 gives wheel up and 0xff
                            // (-1) gives wheel down.
                            if ((sbyte)this.curModKey.mouseWheel > 0)
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            else
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        }
                        else if(this.curModKey.mouseX!=0)
                        {
                            // X and Y are 16-bit two's complement. For example 0xFFF8 as Int16 is
                            // -8, which picks left for X, and on the next branch picks up for Y.
                            // 0x08 picks right or down.
                            if ((System.Int16)this.curModKey.mouseX > 0)
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            else
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        }
                        else if(this.curModKey.mouseY!=0)
                        {
                            if ((System.Int16)this.curModKey.mouseY > 0)
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            else
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        }
                    }
                    // Mode 2 is the repeating mode. IsHot is set first because its setter writes a
                    // default of 24, and the stored interval then overwrites that.
                    if(this.curModKey.mode==2)
                    {
                        this.IsHot = true;
                        this.Interval = this.curModKey.interval;
                    }
                    else
                    {
                        this.IsHot = false;
                    }
                    
                    // Tells the connected device that hooking has started, when it has a HID
                    // device.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    // The worker thread and evt are created only once; a second OPEN reuses them.
                    if (this.bkModThread == null)
                        this.Hook_HandleCreat();
                    this.hook = new Hook(HookMode.KB);
                    // Once set, the event stays signaled because nothing here resets it, so the
                    // worker then polls both queues about every millisecond.
                    this.evt.Set();

                    this.IsEnabled = true;
                    break;
                // The hook is removed before saving, so no further key press can change curModKey
                // while BackKeyMod encodes it.
                case ModModePageCmd.SAVE:
                    if (this.hook != null)
                    {
                        this.hook.HookClear();
                        this.hook = null;
                    }

                   
                    // Writes to the device and the program only when a connection is selected; if
                    // not, nothing is saved, but the key is still deselected.
                    this.BackKeyMod();
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                // Closing drops the hook and the selection without calling BackKeyMod, so the
                // edits in curModKey are discarded.
                case ModModePageCmd.CLOSE:
                    this.IsEnabled = false;
                    if (this.hook != null)
                    {
                        this.hook.HookClear();
                        this.hook = null;
                    }
                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region ModMouseCmd
        private RelayCommand modMouseCmd;


        public RelayCommand ModMouseCmd
        {
            get
            {
                return this.modMouseCmd;
            }
            set
            {
                this.modMouseCmd = value;
            }
        }

        /// <summary>
        /// Turns the mapping into a mouse action. type is set to 1 and all four mouse fields are
        /// zeroed first, so only the chosen action is non-zero. An unknown parameter leaves a
        /// type-1 mapping with no action and keeps the old DesContent.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            curModKey.type = 1;
            curModKey.mouseButton = 0;
            curModKey.mouseWheel = 0;
            curModKey.mouseY = 0;
            curModKey.mouseX = 0;
            // Buttons use the values 1, 2 and 4, and the same value indexes KeyList.mouseStr.
            // Wheel and movement use the named KeyList indexes.
            switch (parameter.ToString())
            {
                case "LeftClk":
                    curModKey.mouseButton = 1;
                    DesContent = KeyList.mouseStr[curModKey.mouseButton];
                    break;
                case "RightClk":
                    curModKey.mouseButton = 2;
                    DesContent = KeyList.mouseStr[curModKey.mouseButton];
                    break;
                case "MidClk":
                    curModKey.mouseButton = 4;
                    DesContent = KeyList.mouseStr[curModKey.mouseButton];
                    break;
                case "WheelUp":
                    curModKey.mouseWheel = 0x01;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "WheelDown":
                    // 0xff is -1 as a signed byte, so it means one wheel step down, matching the
                    // sign test in OPEN.
                    curModKey.mouseWheel = 0xff;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "MouseUp":
                    // 0xFFF8 is -8 in 16-bit two's complement: 8 units up on Y, or 8 units left
                    // for X below, while 0x08 moves 8 the other way.
                    curModKey.mouseY = 0xFFF8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "MouseDown":
                    curModKey.mouseY = 0x08;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "MouseLeft":
                    curModKey.mouseX = 0xFFF8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "MouseRight":
                    curModKey.mouseX = 0x08;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// Handles one queued event from the system hook on the worker thread. The low byte of hwnd
        /// is looked up in KeyList.VK_TO_INDEX to get a key cell.
        /// </summary>
        private void HookMessage(int wParam, int hwnd)
        {
            if (!this.IsHookStop)
            {
                // The first pair of codes is handled as a press and the second pair as a release;
                // any other code is ignored.
                if (wParam == 0x0100 || wParam == 0x0104)
                {
                    byte row = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];
                    // 0xff in either column of the table marks a key with no cell, and such a key
                    // is skipped.
                    if (row != 0xff && col != 0xff)
                    {
                        this.curModKey.type = 0;
                        // row and col are passed by reference, so KeyList.EnterDetected may change
                        // the cell based on the full hwnd value before it is stored or
                        // highlighted.
                        KeyList.EnterDetected(hwnd, ref row, ref col);
                        this.curModKey.keyRow = row;
                        this.curModKey.keyCol = col;

                        DesContent = (KeyList.keyStr[row, col]).ToString();
                        // The highlight is set through the UI dispatcher because this runs on the
                        // worker thread. Invoke blocks until the UI thread has applied it.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;

                        });
                    }
                }
                else if (wParam == 0x0101 || wParam == 0x0105)
                {
                    byte row = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                    byte col = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];
                    if (row != 0xff && col != 0xff)
                    {
                        KeyList.EnterDetected(hwnd, ref row, ref col);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;

                        });
                    }
                }
            }
        }

        /// <summary>
        /// Handles one event from the second queue, which already carries a key cell, so no table
        /// lookup is needed. state 0x01 is a press that also sets the mapping; any other value only
        /// clears the highlight.
        /// </summary>
        private void ClickKeyboardHandle(byte state, byte row, byte col)
        {
            if (!this.IsHookStop)
            {
                if (state == 0x01)
                {
                    this.curModKey.type = 0;
                    this.curModKey.keyRow = row;
                    this.curModKey.keyCol = col;
                    DesContent = (KeyList.keyStr[row, col]).ToString();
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

        #endregion

        #region Hook处理线程

        /// <summary>
        /// Starts the worker at below-normal priority. It waits on evt, which starts unsignaled,
        /// until OPEN sets it.
        /// </summary>
        private void Hook_HandleCreat()
        {
            evt = new ManualResetEvent(false);
            Thread bkThread = new Thread(this.bkModThread_Execute);
            this.bkModThread = bkThread;
            bkThread.Priority = ThreadPriority.BelowNormal;
            bkThread.Start();
        }
        #endregion
        /// <summary>
        /// Saves curModKey for the selected physical key: it chooses the mode, writes the mapping
        /// into the stored program, queues one packet in the device send buffer, and reloads the
        /// key.
        /// </summary>
        private void BackKeyMod()
        {

            if (NavigationViewModel.Instance.conn_index != -1)
            {
               
                // Lowers MainWindowViewModel's EnabledLevel by one for each save that reaches this
                // point.
                MainWindowViewModel.Instance.EnabledLevel--;
               
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                
                if (this.IsHot)
                {
                    curModKey.mode = 2;
                    curModKey.interval = Interval;
                }
                else
                {
                    // Without repeat, mode 1 marks a real remap: a mouse action or a different
                    // key. Mode 0 is kept when the target is the key itself, for example row 2,
                    // col 3 mapped to row 2, col 3.
                    if(curModKey.keyCol!=FullKeyProgViewModel.Instance.curPhyCol||curModKey.keyRow !=FullKeyProgViewModel.Instance.curPhyRow||curModKey.type==1)
                        curModKey.mode = 1;
                    else
                        curModKey.mode = 0;
                }
                //更新方案数据
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode =0;
                // Both the key's mode and its mod are replaced in the stored program. The key's
                // mode is set to 0, and the chosen mode lives only in curModKey.mode.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = curModKey;

                //发送数据到键盘
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                // Packet layout at slot writeAddr: bytes 0-1 are the command (0x08, 0x03), 2 is
                // zero, 3-4 are the physical row and col, 5 is the lock flag, 6-14 are the target,
                // 15-17 are mode and interval, and 18-19 are the step count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
                // Multi-byte values are stored low byte first. For example, step 0x0123 gives byte
                // 18 = 0x23 and byte 19 = 0x01. mouseX, mouseY and interval are split the same
                // way.
                ushort step = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // The lock flag goes in the high nibble and the low nibble is zero, so locked = 1
                // gives 0x10.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4 | 0x00);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = curModKey.type;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = curModKey.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = curModKey.keyCol;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = curModKey.mouseButton;

                // For example, mouseX 0xFFF8 is stored as byte 10 = 0xF8 and byte 11 = 0xFF.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)curModKey.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(curModKey.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)curModKey.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(curModKey.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = curModKey.mouseWheel;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = curModKey.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)curModKey.interval;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(curModKey.interval >> 8);
               
                // writeAddr moves only after all 20 bytes are written, and it wraps from 511 back
                // to 0, so the buffer has 512 slots.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;


                // Refreshes the key's display from the program that was just updated.
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

            }

        }

        #region 按键处理指令队列
        /// <summary>
        /// Worker loop that never returns. On each pass it takes at most one entry from each of the
        /// hook's two ring queues, then sleeps for 1 ms.
        /// </summary>
        private void bkModThread_Execute()
        {
            while (true)
            {
                evt.WaitOne();
                // Reads the shared field once. If the UI thread nulls this.hook during the pass,
                // this pass keeps using the same Hook object.
                Hook hook = this.hook;
                if (hook != null)
                {
                    #region 无线键盘处理
                    // Equal read and write indexes mean the queue is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            this.HookMessage(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.hookFIFO.readAddr++;
                        // The read index wraps at hook.MAX_PROG_STEP, so the queue holds entries
                        // from 0 to MAX_PROG_STEP - 1.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    #endregion  

                    #region 有线键盘处理
                    // The second queue is drained in the same way, one entry per pass, after the
                    // first queue.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            this.ClickKeyboardHandle(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                                                   hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                                                   hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    #endregion
                }
                // Keeps the polling from spinning when evt stays signaled and both queues are
                // empty.
                Thread.Sleep(1);
            }
        }
        #endregion
    }
    #endregion
}

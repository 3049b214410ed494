/*
 * Edits what one physical key of the keyboard sends. OPEN takes a clone of the selected key's
 * stored ModKey into `mod` and describes it in `DesContent`. It then puts the device into hook
 * mode and starts a polling thread that drains the Hook's two FIFOs. PC keystrokes and on-screen
 * key clicks rewrite `mod` as a key target, and `ModMouseCmd` rewrites it as a mouse action. SAVE
 * writes `mod` back to the program model and packs it into one 20-byte record in the HID device's
 * send ring. CLOSE and unload drop the hook without saving. The thread, the UI and the commands
 * all share `mod`, `hook` and `manEve`.
 */
using System;

using System.Runtime.InteropServices;//使用 DLL 包函数 
using System.IO;//文件方法
using System.Windows;

using System.Windows.Interop;
using System.Windows.Input;
using Helpers;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Threading;

namespace RenraDex.Keyboard.GD64SE
{
    /// <summary>
    /// //鼠标修改
    /// </summary>
    public class ModModeViewModel : ViewModelBase
    {
        #region 静态属性
        /// <summary>
        /// Lazily created shared instance; the setter lets callers replace it, and the next get
        /// returns whatever was assigned.
        /// </summary>
        public static ModModeViewModel instance = null;
        public static ModModeViewModel Instance
        {
            get
            {
                if (ModModeViewModel.instance == null)
                    ModModeViewModel.instance = new ModModeViewModel();
                return ModModeViewModel.instance;
            }
            set { ModModeViewModel.instance = value; }
        }
        #endregion

        /// <summary>
        /// Only the mouse command is wired here; the page commands come from ViewModelBase and are
        /// overridden below.
        /// </summary>
        public ModModeViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        /// <summary>
        /// When true, both hook handlers return at once. The polling thread still advances the FIFO
        /// read positions, so events that arrive while stopped are discarded rather than queued.
        /// </summary>
        bool isHookStop;
        public bool IsHookStop
        {
            get { return isHookStop; }
            set { isHookStop = value; }
        }
        #region Model

        #region End Model
        string desContent;
        public string DesContent
        {
            set
            {
                desContent = value;
                OnPropertyChanged("DesContent");
            }
            get
            {
                return desContent;
            }
        }
        /// <summary>
        /// Switching repeat mode on resets Interval to 24. Switching it off leaves Interval
        /// unchanged, and nUFArrangeAndUpload then ignores it.
        /// </summary>
        bool isHot;
        public bool IsHot
        {
            set
            {
                isHot = value;
                if (isHot == true)
                {
                    Interval = 24;
                }
                OnPropertyChanged("IsHot");
            }
            get
            {
                return isHot;
            }
        }
        /// <summary>
        /// Repeat interval for MOD_MODE_FREQUENCY. It is sent to the device as two bytes, low byte
        /// first.
        /// </summary>
        ushort interval;
        public ushort Interval
        {
            set
            {
                interval = value;
                OnPropertyChanged("Interval");
            }
            get
            {
                return interval;
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// The keyboard hook whose FIFOs the polling thread reads. Setting it to null, after
        /// HookClear, is how SAVE, CLOSE and unload stop event processing.
        /// </summary>
        public Hook hook;
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page always runs OPEN, so a current physical key must already be chosen
            // in FullKeyProgViewModel.
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Cleans up without saving: drops the hook, ends hook mode on the device if one is
        /// connected, clears the key selection, repeat mode and pressed-key display. The polling
        /// thread keeps running but finds no hook.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (null != hook)
            {
                hook.HookClear();
                hook = null;
            }
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }
            if (null != FullKeyProgViewModel.Instance.curKey)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            if (IsHot == true)
                IsHot = false;
            FullKeyProgViewModel.Instance.KeyDownClear();
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Parses the command string case-insensitively, so "open" matches OPEN. A name that is
            // not in ModModePageCmd makes Enum.Parse throw.
            switch ((ModModePageCmd)System.Enum.Parse(typeof(ModModePageCmd), (string)parameter, true))
            {
                case ModModePageCmd.OPEN:
                    // Works on a clone so that edits only reach the stored program when SAVE
                    // copies `mod` back.
                    this.mod = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                    // A key target is described from the key-name table by row and column. A mouse
                    // target is described by the first non-zero field, checked in the order
                    // button, wheel, X, Y.
                    if (mod.type == (byte)KEY_TYPE.KEY_TYPE_KEY)
                    {
                        DesContent = KeyList.keyStr[mod.keyRow, mod.keyCol].ToString();
                    }
                    else
                    {
                        if(mod.mouseButton!=0)
                        {
                            DesContent = KeyList.mouseStr[mod.mouseButton];
                        }
                        else if(mod.mouseWheel!=0)
                        {
                            // The wheel is stored as an unsigned byte. Casting to sbyte makes 255
                            // read as -1, which means wheel down.
                            if((sbyte)mod.mouseWheel>0)
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                            else
                                DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                        }
                        else if (mod.mouseX != 0)
                        {
                            // X and Y are stored as unsigned 16-bit values. Casting to short makes
                            // 65528 read as -8, so a negative value means left or up.
                            if ((short)mod.mouseX>0)
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                            else
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                        }
                        else if (mod.mouseY != 0)
                        {
                            if ((short)mod.mouseY > 0)
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                            else
                                DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                        }
                    }
                    // Setting IsHot to true first forces Interval to 24. The next line then
                    // replaces it with the stored interval, for example 100 stays 100.
                    if (mod.mode == (byte)MOD_MODE.MOD_MODE_FREQUENCY)
                    {
                        IsHot = true;
                        Interval = mod.interval;
                    }
                    else
                    {
                        IsHot = false;
                    }
                    // Tells the connected device to enter hook mode before keystrokes are
                    // captured. UnloadedCmd_Execute sends the matching HOOK_ED_CMD.
                    if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev!=null)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                    // The polling thread is created once and reused on every later OPEN.
                    if (hookThread == null)
                        StartHookThread();
                    // A fresh hook is assigned before `manEve` is set, so the thread's first pass
                    // finds it.
                    hook = new Hook(HookMode.KB);
                    // Once set, the event is not reset in this class, so WaitOne returns at once
                    // and the thread polls about every millisecond.
                    manEve.Set();
                    IsEnabled = true;
                    break;
                case ModModePageCmd.SAVE:
                    // The hook is dropped first, so the polling thread stops feeding keystrokes
                    // into `mod` while it is being packed.
                    if (null != hook)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    nUFArrangeAndUpload();
                    if (null != FullKeyProgViewModel.Instance.curKey)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                case ModModePageCmd.CLOSE:
                    // Closing discards the working copy: `mod` is not written back and the stored
                    // key is left unchanged.
                    IsEnabled = false;
                    if (null != hook)
                    {
                        hook.HookClear();
                        hook = null;
                    }
                    if (null != FullKeyProgViewModel.Instance.curKey)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    break;
                default:
                    break;
            }
        }

        Helpers.RelayCommand modMouseCmd;
        /// <summary>
        /// Working copy of the selected key's binding. The UI thread (mouse command, OPEN, SAVE)
        /// and the polling thread (key handlers) both write it.
        /// </summary>
        private ModKey mod;
        public Helpers.RelayCommand ModMouseCmd
        {
            get { return modMouseCmd; }
            set { modMouseCmd = value; }
        }

        /// <summary>
        /// Turns the binding into a single mouse action: all four mouse fields are cleared first so
        /// only the chosen one is non-zero. keyRow and keyCol are kept. An unrecognised parameter
        /// leaves a mouse type with every field zero and DesContent unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            mod.type = (byte)KEY_TYPE.KEY_TYPE_MOUSE;
            mod.mouseButton = 0;
            mod.mouseWheel = 0;
            mod.mouseY = 0;
            mod.mouseX = 0;
            switch (parameter.ToString())
            {
                case "MOUSE_LEFT":
                    // Buttons are bit values: left 1, right 2, middle 4. The same number indexes
                    // the mouse name table.
                    mod.mouseButton = 1;
                    DesContent = KeyList.mouseStr[mod.mouseButton];
                    break;
                case "MOUSE_RIGHT":
                    mod.mouseButton = 2;
                    DesContent = KeyList.mouseStr[mod.mouseButton];
                    break;
                case "MOUSE_MIDDLE":
                    mod.mouseButton = 4;
                    DesContent = KeyList.mouseStr[mod.mouseButton];
                    break;
                case "WHEEL_UP":
                    mod.mouseWheel = 1;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "WHEEL_DOWN":
                    // 255 is -1 as a signed byte, so a wheel step down.
                    mod.mouseWheel = 255;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "MOUSE_UP":
                    // 65528 is -8 in 16-bit two's complement (0xFFF8), so a step of 8 upward.
                    // MOUSE_DOWN uses +8.
                    mod.mouseY = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "MOUSE_DOWN":
                    mod.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "MOUSE_LEFT1":
                    mod.mouseX = 65528;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "MOUSE_RIGHT1":
                    mod.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region  private void KeyBoardHook_KeyDown(ref KeyboardHook.KBDLLHOOKSTRUCT
        /// <summary>
        /// Runs on the polling thread. The low byte of `hwnd` indexes VK_TO_INDEX, which gives a
        /// matrix row and column; 255 in either marks a key with no position, and the event is
        /// ignored.
        /// </summary>
        private void KeyBoardHook_KeyDown(int wParam, int hwnd)
        {
            if (IsHookStop == true)
                return;
            if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
            {
                byte RowNum = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                byte ColNum = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                if (RowNum != 255 && ColNum != 255)
                {
                    mod.type = (byte)KEY_TYPE.KEY_TYPE_KEY;
                    // Row and column are passed by reference, so EnterDetected can change them
                    // using the full `hwnd` value before they are stored.
                    KeyList.EnterDetected(hwnd, ref RowNum, ref ColNum);
                    mod.keyRow = RowNum;
                    mod.keyCol = ColNum;
                    DesContent = KeyList.keyStr[RowNum, ColNum].ToString();
                    // The on-screen key highlight is bound to the UI, so it is changed through the
                    // dispatcher. Invoke blocks this thread until the UI has applied it.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[RowNum, ColNum].IsKeyDown = true;
                    }
                    );
                }
            }
            else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
            {
                byte RowNum = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                byte ColNum = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                if (RowNum != 255 && ColNum != 255)
                {
                    KeyList.EnterDetected(hwnd, ref RowNum, ref ColNum);
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        FullKeyProgViewModel.Instance.pkb[RowNum, ColNum].IsKeyDown = false;
                    }
                    );
                }
            }
        }
        #endregion

        #region private void KeyClickHook_Handler(KeyClickHook.KeyClickInfo keyClickInfo)
        /// <summary>
        /// Handles clicks on the on-screen keyboard. Row and column are already matrix positions,
        /// so no lookup is needed. Any state other than KEYDOWN is treated as a release.
        /// </summary>
        private void KeyClickHook_Handler(byte state, byte row, byte col)
        {
            if (IsHookStop == true)
                return;
            if (state == (byte)KeyClickPage.KEYDOWN)
            {
                mod.type = (byte)KEY_TYPE.KEY_TYPE_KEY;
                mod.keyRow = row;
                mod.keyCol = col;
                DesContent = KeyList.keyStr[row, col].ToString();
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                }
                );
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                }
                );
            }
        }
        #endregion
        #endregion

        #region Logic

        #region Arrange & Upload to Driver
        /// <summary>
        /// Does nothing when no device is connected (conn_index is -1). Otherwise it lowers
        /// MainWindowViewModel.EnabledLevel by one, which this method does not restore. It also
        /// resets the key's program and media settings before writing the new binding.
        /// </summary>
        void nUFArrangeAndUpload()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            MainWindowViewModel.Instance.EnabledLevel -= 1;
            FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            // Mode choice: repeat mode wins. Otherwise a key target that sits directly one row
            // below the edited key in the same column gets MOD_MODE_KEY. For example, editing row
            // 2, col 5 with target row 3, col 5 gives MOD_MODE_KEY; any other target, or any mouse
            // target, gets MOD_MODE_KEYBOARD.
            if (IsHot == true)
            {
                mod.mode = (byte)MOD_MODE.MOD_MODE_FREQUENCY;
                mod.interval = Interval;
            }
            else
            {
                if (mod.keyCol == FullKeyProgViewModel.Instance.curPhyCol && mod.keyRow == FullKeyProgViewModel.Instance.curPhyRow + 1 && mod.type != (byte)KEY_TYPE.KEY_TYPE_MOUSE)
                {
                    mod.mode = (byte)MOD_MODE.MOD_MODE_KEY;
                }
                else
                {
                    mod.mode = (byte)MOD_MODE.MOD_MODE_KEYBOARD;
                }
            }
            // The key's own mode is marked invalid and the binding stored as a clone, so later
            // edits to `mod` do not change the saved program.
            NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = (byte)KEY_MODE.KEY_MODE_INVALID;
            NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = mod.Clone();
            // Record layout in the current send slot: 0 header, 1 command, 2 status, 3 row, 4 col,
            // 5 locked flag in the high nibble with the key mode, 6 to 17 the binding, 18 and 19
            // the step sum.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.KEY;
            // The 16-bit sum from UpdateAllStep is split low byte first, for example 300 gives 44
            // then 1.
            ushort sum = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)sum;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(sum>>8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PROG_REQ_STATUS.PROG_REQ_CONTINUE;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
            // The locked value is shifted into bits 4 to 7 and combined with KEY_MODE_INVALID in
            // bits 0 to 3.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | (byte)KEY_MODE.KEY_MODE_INVALID);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = mod.type;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = mod.keyRow;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = mod.keyCol;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = mod.mouseButton;
            // 16-bit values go low byte first, for example mouseX 65528 (0xFFF8) gives 0xF8 then
            // 0xFF. Interval 24 gives 24 then 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)mod.mouseX;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(mod.mouseX>>8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)mod.mouseY;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(mod.mouseY>>8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = mod.mouseWheel;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = mod.mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)mod.interval;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(mod.interval >>8);
            // Advances to the next of 512 ring slots, wrapping from 511 back to 0. The slot is
            // filled completely before the write position moves.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            // Refreshes the edited key's display from the updated program.
            FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
        }
        #endregion
        #region Thread

        #region hookThread
        /// <summary>
        /// Starts unsignalled, so the polling thread blocks until OPEN sets it.
        /// </summary>
        ManualResetEvent manEve;
        Thread hookThread;
        /// <summary>
        /// 构建Keyboard线程
        /// </summary>
        void StartHookThread()
        {
            manEve = new ManualResetEvent(false);
            hookThread = new Thread(HookThreadProc);
            // Below-normal priority keeps the 1 ms polling loop from competing with the UI thread.
            hookThread.Priority = ThreadPriority.BelowNormal;
            hookThread.Start();
        }

        /// <summary>
        /// Endless loop. Each pass takes at most one entry from each FIFO, then sleeps 1 ms, so a
        /// burst of N events takes at least about N ms. The hook is copied to a local so that SAVE
        /// or CLOSE setting the field to null does not affect a pass already in progress.
        /// </summary>
        void HookThreadProc()
        {
            while (true)
            {
                manEve.WaitOne();
                Hook hook = this.hook;
                if (null != hook)
                {
                    // Unequal read and write positions mean the FIFO holds at least one unread
                    // entry. The read position wraps at MAX_PROG_STEP.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)HookMode.KB)
                            KeyBoardHook_KeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);//下钩子
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Entries from on-screen clicks are drained the same way as keystrokes, one
                    // per pass.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == (byte)HookMode.KB)
                            KeyClickHook_Handler(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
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
        #endregion
        #endregion

        #endregion

    }
}

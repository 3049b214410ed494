/*
 * Edits how one physical key on the connected keyboard is remapped, either to another key or to a
 * mouse button, wheel step or pointer move, and queues the result for the device. OPEN copies the
 * key's stored mod into tmpMod, shows its description, switches the device into its hook mode and
 * starts a Hook. A single worker thread polls that Hook's two queues, and each press it finds
 * overwrites tmpMod. ModMouseCmd sets a mouse action instead. SAVE stops the hook, and ProgramKey
 * stores a copy of tmpMod and writes a 20-byte command into the device's send ring. Unloading
 * stops the hook, restores the device mode and clears the key highlights.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.GAS68
{
    public class ModModeViewModel : Helpers.ViewModelBase
    {
        private static ModModeViewModel instance;
        /// <summary>
        /// Created on first read if nothing is stored, and the setter can replace it, so every
        /// other view model that reads Instance shares this one object.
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
        /// Binds the mouse command to ModMouseCmd_Execute, and it can fire only after OPEN has
        /// filled tmpMod.
        /// </summary>
        public ModModeViewModel()
        {
            ModMouseCmd = new Helpers.RelayCommand(ModMouseCmd_Execute);
        }

        private bool isHookStop;
        /// <summary>
        /// Both queue handlers return at once while this is true, so pending input is consumed and
        /// dropped. It raises no change notification.
        /// </summary>
        public bool IsHookStop
        {
            get { return isHookStop; }
            set
            {
                isHookStop = value;
            }
        }

        private string desContent;
        public string DesContent
        {
            get { return desContent; }
            set
            {
                desContent = value;
                OnPropertyChanged("DesContent");
            }
        }

        /// <summary>
        /// Setting this to true forces Interval to 24. Any other interval must be written after
        /// IsHot, as OPEN does.
        /// </summary>
        private bool isHot;
        public bool IsHot
        {
            get { return isHot; }
            set
            {
                isHot = value;
                if (isHot)
                    Interval = 24;
                OnPropertyChanged("IsHot");
            }
        }



        private ushort interval;
        public ushort Interval
        {
            get { return interval; }
            set
            {
                interval = value;
                OnPropertyChanged("Interval");
            }
        }

        /// <summary>
        /// Loading the page goes through the same OPEN path as an explicit command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Tears down in the reverse order of OPEN: hook first, then the device mode, then the
        /// selection, the hold flag and all key-down highlights.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                hook.HookClear();
                hook = null;
            }

            //退出丰富键位界面，恢复原先硬件模式
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Entries in the connection list can lack a HID device, so the restore call is
                // skipped for them.
                if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
            }

            // curKey can be null when no key is selected, so it is only deselected when present.
            if (FullKeyProgViewModel.Instance.curKey != null)
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;

            // The guard keeps the setter from running when IsHot is already false, and the stored
            // Interval stays as it is.
            if (IsHot)
                IsHot = false;

            // Clears the key-down highlights, which the worker thread would otherwise leave set
            // for keys still held when the page closed.
            FullKeyProgViewModel.Instance.KeyDownClear();
        }

        /// <summary>
        /// The parameter must be a string naming a ModModePageCmd value in any letter case.
        /// Enum.Parse throws for any other text.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // Only OPEN enables the page. SAVE writes the key but leaves IsEnabled alone, and
            // CLOSE disables the page without writing anything.
            switch ((ModModePageCmd)Enum.Parse(typeof(ModModePageCmd), (string)parameter, ignoreCase: true))
            {
                case ModModePageCmd.OPEN:
                    {
                        // Works on a clone, so edits made before SAVE leave the key's stored mod
                        // as it was.
                        tmpMod = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod.Clone();
                        // Type 0 is a key target given by row and column. Any other type is read
                        // as a mouse action.
                        if(tmpMod.type == 0)
                        {
                            DesContent = KeyList.keyStr[tmpMod.keyRow, tmpMod.keyCol].ToString();
                        }
                        else
                        {
                            // Only the first non-zero field in the order button, wheel, X, Y sets
                            // the text. If all four are zero, DesContent keeps its previous value.
                            if (tmpMod.mouseButton != 0)
                            {
                                DesContent = KeyList.mouseStr[tmpMod.mouseButton];
                            }
                            else if (tmpMod.mouseWheel != 0)
                            {
                                // The wheel byte is signed, so 0x01 reads as up and 0xFF reads as
                                // -1, which is down.
                                if ((sbyte)tmpMod.mouseWheel > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                                }
                            }
                            else if (tmpMod.mouseX != 0)
                            {
                                // The 16-bit fields hold two's-complement values: 0xFFF8 cast to
                                // Int16 gives -8, which is left here and up for Y below.
                                if ((Int16)tmpMod.mouseX > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                                }

                            }
                            else if (tmpMod.mouseY != 0)
                            {
                                if ((Int16)tmpMod.mouseY > 0)
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                                }
                                else
                                {
                                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                                }
                            }
                        }

                        // Hold mode 2 turns IsHot on and then loads the stored interval,
                        // overriding the 24 that the setter forces.
                        if (tmpMod.mode == 2) //长按
                        {
                            IsHot = true;
                            Interval = tmpMod.interval;
                        }
                        else
                            IsHot = false;

                        //更改硬件模式为CDC HID混合模式，以获取108键所有键的按下状态
                        if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();

                        // The worker thread is created once per instance. Later OPENs reuse it and
                        // only replace the Hook it polls.
                        if (hookThread == null)
                            CreateHookThread();

                        // The new Hook is published through the public field that the worker
                        // thread re-reads on every pass.
                        hook = new Hook(HookMode.KB);
                        // The event is never reset in this class, so after the first OPEN the
                        // worker keeps polling about once a millisecond, even while hook is null.
                        queueWorkEvent.Set();
                        IsEnabled = true;
                    }
                    break;
                // The hook is dropped before programming so that no late key press can change
                // tmpMod while it is written out.
                case ModModePageCmd.SAVE:
                    {
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                        }

                        // Does nothing when no device is connected, although the key is still
                        // deselected below.
                        ProgramKey();

                        if (FullKeyProgViewModel.Instance.curKey != null)
                            FullKeyProgViewModel.Instance.curKey.IsSelected = false;
                    }
                    break;
                // Discards the edit. tmpMod is overwritten from the stored key on the next OPEN.
                case ModModePageCmd.CLOSE:
                    IsEnabled = false;

                    if (hook != null)
                    {
                        hook.HookClear();
                        hook = null;
                    }

                    if (FullKeyProgViewModel.Instance.curKey != null)
                        FullKeyProgViewModel.Instance.curKey.IsSelected = false;

                    break;
            }
        }

        private Helpers.RelayCommand modMouseCmd;
        public Helpers.RelayCommand ModMouseCmd
        {
            get { return modMouseCmd; }
            set { modMouseCmd = value; }
        }

        /// <summary>
        /// Each call replaces the whole mouse action. The type is set to 1 and all four fields are
        /// zeroed first, so only one action is stored. An unknown parameter leaves a type-1 mod
        /// with nothing set and the text unchanged.
        /// </summary>
        public void ModMouseCmd_Execute(object parameter)
        {
            tmpMod.type = 1;
            tmpMod.mouseButton = 0;
            tmpMod.mouseWheel = 0;
            tmpMod.mouseY = 0;
            tmpMod.mouseX = 0;

            // Button values 0x01, 0x02 and 0x04 are used directly as indexes into mouseStr, as
            // OPEN also does when it rebuilds the text.
            switch (parameter.ToString())
            {
                case "Left":
                    tmpMod.mouseButton = 0x01;
                    DesContent = KeyList.mouseStr[tmpMod.mouseButton];
                    break;
                case "Right":
                    tmpMod.mouseButton = 0x02;
                    DesContent = KeyList.mouseStr[tmpMod.mouseButton];
                    break;
                case "Middle":
                    tmpMod.mouseButton = 0x04;
                    DesContent = KeyList.mouseStr[tmpMod.mouseButton];
                    break;
                case "Wheel_Up":
                    tmpMod.mouseWheel = 0x01;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_UP_INDEX];
                    break;
                case "Wheel_Down":
                    // 0xFF is -1 as a signed byte, which OPEN reads back as wheel down.
                    tmpMod.mouseWheel = 0xFF;
                    DesContent = KeyList.mouseStr[KeyList.WHEEL_DOWN_INDEX];
                    break;
                case "Mouse_Up":
                    // unchecked wraps -8 to 0xFFF8. ProgramKey sends it low byte first as F8 FF.
                    tmpMod.mouseY = unchecked((UInt16)(-8));
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_UP_INDEX];
                    break;
                case "Mouse_Down":
                    tmpMod.mouseY = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_DOWN_INDEX];
                    break;
                case "Mouse_Left":
                    tmpMod.mouseX = unchecked((UInt16)(-8));
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_LEFT_INDEX];
                    break;
                case "Mouse_Right":
                    tmpMod.mouseX = 8;
                    DesContent = KeyList.mouseStr[KeyList.MOUSE_RIGHT_INDEX];
                    break;
            }
        }

        /// <summary>
        /// Public and replaced or nulled on the UI thread, while the worker thread reads it.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Started once and runs an endless loop with no exit path.
        /// </summary>
        private Thread hookThread;
        /// <summary>
        /// Gates the worker's first pass. Once set, it stays signalled.
        /// </summary>
        private ManualResetEvent queueWorkEvent;

        /// <summary>
        /// Runs on the worker thread. The low byte of hwnd indexes a 256-row table that gives row
        /// and column, and 255 in either marks a key with no position, which is ignored.
        /// </summary>
        private void hook_KeyDown(int wParam, int hwnd)
        {
            if (IsHookStop)
                return;

            // Only a press changes the target; a release just clears the highlight. The last key
            // pressed before SAVE therefore wins.
            if ((wParam == Hook.WM_KEYDOWN) || (wParam == Hook.WM_SYSKEYDOWN))
            {
                byte row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                byte col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];

                if ((row != 255) && (col != 255))
                {
                    tmpMod.type = 0;

                    // May change row and col based on the full hwnd value. The release path
                    // applies the same step, so it clears the same cell the press set.
                    KeyList.EnterDetected(hwnd, ref row, ref col);

                    tmpMod.keyRow = row;
                    tmpMod.keyCol = col;
                    DesContent = KeyList.keyStr[row, col].ToString();

                    // Invoke blocks the worker thread until the UI thread has updated the
                    // on-screen key.
                    Application.Current.Dispatcher.Invoke(delegate ()
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    });
                }
            }
            else if ((wParam == Hook.WM_KEYUP) || (wParam == Hook.WM_SYSKEYUP))
            {
                // Uses the same lookup as the press path, so an unmapped key is ignored on release
                // too.
                byte row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                byte col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];

                if ((row != 255) && (col != 255))
                {
                    KeyList.EnterDetected(hwnd, ref row, ref col);

                    Application.Current.Dispatcher.Invoke(delegate ()
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                    });
                }
            }
        }

        /// <summary>
        /// Gets row and column directly from the queue with no table lookup. State 1 is a press;
        /// every other state is a release.
        /// </summary>
        private void hook_ClickKeyboard(byte state ,byte row, byte col)
        {
            if (IsHookStop)
                return;

            if(state == 1)
            {
                tmpMod.type = 0;

                tmpMod.keyRow = row;
                tmpMod.keyCol = col;
                DesContent = KeyList.keyStr[row, col].ToString();

                Application.Current.Dispatcher.Invoke(delegate ()
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(delegate ()
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                });
            }
        }

        //创建钩子检测线程
        private void CreateHookThread()
        {
            // Starts unsignalled, so the thread waits until OPEN sets the event.
            queueWorkEvent = new ManualResetEvent(false);
            hookThread = new Thread(HookThread);
            // Runs below normal priority so that polling yields to the UI thread.
            hookThread.Priority = ThreadPriority.BelowNormal;
            hookThread.Start();
        }

        /// <summary>
        /// The mod being edited, filled by OPEN and changed by the queue handlers on the worker
        /// thread and by the mouse command on the UI thread.
        /// </summary>
        private ModKey tmpMod;

        //丰富键位编程
        private void ProgramKey()
        {
            // A conn_index of -1 means no device is connected, and nothing is stored or sent.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                // Both reset calls run on the current physical key before the new mod is stored on
                // it.
                FullKeyProgViewModel.Instance.Key_ProgReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                // Mode 2 holds with the chosen interval. Mode 1 is used for a mouse action, or for
                // a key other than this one, where the key row carries an offset of one against
                // the physical row. Mode 0 is used when the key maps onto itself.
                if (IsHot)
                {
                    tmpMod.mode = 2;
                    tmpMod.interval = Interval;
                }
                else if ((tmpMod.keyCol != FullKeyProgViewModel.Instance.curPhyCol) || (tmpMod.keyRow != (FullKeyProgViewModel.Instance.curPhyRow + 1)) || (tmpMod.type == 1))
                    tmpMod.mode = 1;
                else
                    tmpMod.mode = 0;

                // The key's own mode is cleared to 0 and a copy of the edited mod is stored, so
                // further edits on the open page do not change this stored object until the next
                // SAVE.
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mod = tmpMod.Clone();

                // Fills one 20-byte slot at writeAddr: bytes 0 and 1 hold 8 and 3, then the
                // physical row and column, lock flags in the high nibble of byte 5, then type,
                // target row and column, button, X, Y, wheel, mode and interval, with the step
                // count in bytes 18 and 19.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                // Called after the mod is stored on the key so that the count includes this
                // change. It is sent low byte first.
                UInt16 stepIndex = FullKeyProgViewModel.Instance.UpdateAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)stepIndex;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(stepIndex >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0; //固定长度
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                // The lock value is shifted into the high nibble and the low nibble is left zero.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = tmpMod.type;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = tmpMod.keyRow;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = tmpMod.keyCol;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = tmpMod.mouseButton;
                // Each 16-bit field is split low byte first; for example a right move of 8 gives
                // 08 00.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)tmpMod.mouseX;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(tmpMod.mouseX >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = (byte)tmpMod.mouseY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(tmpMod.mouseY >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = tmpMod.mouseWheel;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = tmpMod.mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)tmpMod.interval;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(tmpMod.interval >> 8);
                // The send ring has 512 slots, and the index wraps from 511 to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                //当前按键已经配置，更新按键描述
                FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
            }
        }

        //钩子检测线程
        private void HookThread()
        {
            // Handles at most one entry from each queue per pass and then sleeps for 1 ms, so a
            // burst drains at about one entry per queue per millisecond.
            while (true)
            {
                // Blocks only until the first OPEN. After that the event stays set and this
                // returns at once.
                queueWorkEvent.WaitOne();

                // hook can be set to null on the UI thread at any time, so each pass works on its
                // own copy of the reference.
                Hook hook = this.hook;
                // Works on a local copy because the UI thread can null the field at any moment
                // between checks.
                if (hook != null)
                {
                    // The queue is empty when the read and write indexes are equal.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            hook_KeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // The read index wraps at MAX_PROG_STEP, so it must match the size of the
                        // write side of the ring.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // The click queue is checked on the same pass, so input from either source is
                    // consumed even while the other is idle.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].type == 0)
                        {
                            hook_ClickKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        }
                        else
                        {
                            while (true) ;
                        }
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                // The sleep keeps the loop from spinning a core once the event stays signalled.
                Thread.Sleep(1);
            }
        }
    }
}

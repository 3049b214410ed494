/*
 * Records or edits the custom program of the key selected in MixEnterViewModel: up to 800 press
 * and release steps, each with a row, column and time, plus a repeat ("roll") setting, and sends
 * it to the device. PageCmd OPEN loads the key's stored program into progReady and ProgList, and
 * starts a background thread the first time. While IsRecording is true, that thread drains the
 * Hook's queues and passes each event to the UI thread, which appends steps timed from the start
 * of recording. Stopping turns those times into gaps for display. Save turns the edited intervals
 * back into running totals, stores the program on the key and queues it through SendProgData.
 */
using RenraDex.Keyboard.U87;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.U87
{
    
    public class ME_CustomViewModel: Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it is created on the first get, and the public setter can
        /// replace it.
        /// </summary>
        private static ME_CustomViewModel instance;
        public static ME_CustomViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ME_CustomViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Number of program steps packed into each data packet in SendProgData; with 1, every step
        /// gets its own packet.
        /// </summary>
        private const int PROG_ONE_NODE = 1;
        /// <summary>
        /// Bytes each step takes inside a data packet: a 4-byte delay, then column, row and status
        /// at offsets 5, 6 and 7 of that slot.
        /// </summary>
        private const int STEP_SIZE = 8;

        private ObservableCollection<ME_CustomStep> progList;
        private byte isRoll;
        /// <summary>
        /// Extra time in the roll setting beyond the last step's time; Save adds the last step's
        /// delay to it before storing.
        /// </summary>
        private uint rollDelay=200;
        private bool isRightOpen;
        private string totalDelay="";
        private bool isTipShow;
        private bool progFullTipShow;
        private bool isRecording;
        private Helpers.RelayCommand rightMenuopen;
        public Hook hook;
        /// <summary>
        /// Program loaded from the selected key on OPEN; it is the fallback when a recording is
        /// dropped and the program saved when nothing new was recorded.
        /// </summary>
        private ME_Custom progReady;
        /// <summary>
        /// Program being recorded, created with room for 800 steps when recording starts and set to
        /// null on OPEN; Save prefers it when it has steps.
        /// </summary>
        private ME_Custom progCustom;
        /// <summary>
        /// Set by CLOSE so that stopping the recording afterwards skips loading the result into the
        /// list, and then cleared by that stop.
        /// </summary>
        private bool isMouseHookStop;

        /// <summary>
        /// Polling thread that runs CurrProgTimer; it is created once by InitHookThread and never
        /// replaced.
        /// </summary>
        private Thread currProgThread;
        /// <summary>
        /// Gate for CurrProgTimer: Set while recording and Reset on stop, so the thread blocks when
        /// no hook exists.
        /// </summary>
        private ManualResetEvent currProgEvent;

        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
        }
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return progList; }
            set { progList = value; RaisePropertyChanged("ProgList"); }
        }

        public byte IsRoll
        {
            get { return isRoll; }
            // Turning roll on while RollDelay is 0 gives it a default of 30, so a repeat never has
            // a zero gap.
            set { isRoll = value; if(isRoll==1&&RollDelay==0) { RollDelay = 30; }
                RaisePropertyChanged("IsRoll"); }
        }

        public uint RollDelay
        {
            get { return rollDelay; }
            // Convert.ToUInt16 limits the stored value to 0..65535; a larger value throws
            // OverflowException before anything is stored.
            set { rollDelay = Convert.ToUInt16(value); RaisePropertyChanged("RollDelay"); }
        }

        public bool IsRightOpen
        {
            get { return isRightOpen; }
            set { isRightOpen = value; RaisePropertyChanged("IsRightOpen"); }
        }

        public string TotalDelay
        {
            get { return totalDelay; }
            set { totalDelay = value; RaisePropertyChanged("TotalDelay"); }
        }

        public bool IsTipShow
        {
            get { return isTipShow; }
            set { isTipShow = value; RaisePropertyChanged("IsTipShow"); }
        }

        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set { progFullTipShow = value; RaisePropertyChanged("ProgFullTipShow"); }
        }

        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                // Acts only on a real change, so setting the same value twice neither reinstalls
                // the hook nor reloads the list.
                if (isRecording != value)
                {
                    isRecording = value;
                    if (isRecording == true)        //开始录制
                    {
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // Capacity 800 matches the step limit checked in RecordKeyInfo and
                        // RecordKeyboardInfo.
                        progCustom = new ME_Custom(800);
                        isMouseHookStop = false;

                        //设置硬件模式
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            // Switches the connected device into its recording mode; HOOK_ED_CMD
                            // switches it back when recording stops.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        hook = new Hook(HookMode.KB);
                        // currProgEvent exists only after InitHookThread, which PageCmd OPEN
                        // calls, so recording can start only after the page has opened.
                        currProgEvent.Set();
                    }
                    else                 //停止录制
                    {
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            // Resetting after the hook is cleared makes CurrProgTimer block at
                            // WaitOne instead of spinning with a null hook.
                            currProgEvent.Reset();
                        }
                        //还原硬件模式
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        if (!isMouseHookStop)
                        {
                            // Keeps the recording only if every counted press has a release.
                            // Example: press A, release A gives 1 and 1 and is kept; A still held
                            // at stop gives 1 and 0, so progReady is shown again.
                            if (progCustom.step > 0 && progCustom.downCnt <= progCustom.upCnt)
                            {
                                MakeCustom();
                                LoadProgData(progCustom);
                                MixEnterViewModel.Instance.ProgFlagInit(progCustom);
                            }
                            else
                            {
                                // The list was cleared when recording began, so if progReady has
                                // no steps either, the list stays empty.
                                if (progReady.step > 0)
                                {
                                    LoadProgData(progReady);
                                    MixEnterViewModel.Instance.ProgFlagInit(progReady);
                                }
                                // Clears the pressed state left by the dropped recording so the
                                // next recording starts with no key counted as down.
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                            
                        }
                        else
                        {
                            // Consumes the flag set by CLOSE, so the next stop loads its result
                            // again.
                            isMouseHookStop = false;
                        }
                        // The full-program tip applies only to the recording that just ended.
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChanged("IsRecording");
                }
            }
        }

        /// <summary>
        /// Loading the page runs the same path as the OPEN command.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        public Helpers.RelayCommand RightMenuOpen
        {
            get { return rightMenuopen; }
            set { rightMenuopen = value; }
        }

        /// <summary>
        /// The delay menu opens only outside recording and only when there are steps to apply a
        /// delay to; TotalDelay is emptied so the box starts blank.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "";
                IsRightOpen = true;
            }
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stopping the recording first restores the device mode and removes the hook before
            // the page state is cleared.
            IsRecording = false;
            if ((MixEnterViewModel.Instance.curKey != null))
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if (IsRightOpen) { IsRightOpen = false; }
            // Clearing the list and roll flag here means the next OPEN fills the page from the
            // key's stored program alone.
            if (ProgList.Count > 0) { ProgList.Clear(); }
            if(IsRoll==1) { IsRoll = 0; }
        }

        public bool IsMouseHookStop
        {
            get { return isMouseHookStop; }
            set { isMouseHookStop = value; }
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case here; a string that matches no ME_CustomPageCMD name throws
            // ArgumentException.
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:
                    {
                        isMouseHookStop = false;
                        // The selected key's column and row index the stored key array in that
                        // order; progReady gets the Clone() result of that key's program.
                        progReady = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                        progCustom = null;

                        //准备界面
                        if (progReady.step > 0)
                        {
                            for (int i = 0; i < progReady.step; i++)
                            {
                                ProgList.Add(new ME_CustomStep(progReady, i, true));
                            }
                            MixEnterViewModel.Instance.ProgFlagInit(progReady);
                            IsRoll = progReady.isRoll;
                            if (IsRoll == 1)
                            {
                                // Reverses Save: the stored rollDelay includes the last step's
                                // time. Example: stored 650 with a last delay of 450 shows 200.
                                RollDelay = progReady.rollDelay - Convert.ToUInt32(progReady.delay[progReady.step - 1]);
                            }
                        }
                        else
                        {
                            IsRoll = 0;
                            RollDelay = 200;
                        }

                        // The polling thread is created only once per view model, however often
                        // OPEN runs.
                        if (currProgThread == null) { InitHookThread(); }

                        IsEnabled = true;
                    }
                    break;
                case ME_CustomPageCMD.SAVE: { Save();}break;
                case ME_CustomPageCMD.CLOSE:
                    {
                        IsEnabled = false;
                        // Marks the page as closed so that the IsRecording stop that follows does
                        // not load the recording.
                        isMouseHookStop = true;
                    }
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    {
                        if (ProgList.Count > 0)
                        {
                            // The first interval is forced to 0 and every later step gets the
                            // typed TotalDelay text; that text is only parsed on Save, where
                            // invalid text makes TryUpdateProgCustomDelay fail.
                            ProgList[0].Interval = "0";
                            for (int i = 1; i < ProgList.Count; i++)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }
                        IsRightOpen = false;
                    }
                    break;
                case ME_CustomPageCMD.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Fills ProgList from a program whose delays are gaps; callers check step &gt; 0 first,
        /// because an empty program throws.
        /// </summary>
        private void LoadProgData(ME_Custom a)
        {
            if (a.step > 0)
            {
                // After MakeCustom, delay[0] still holds the time from the start of recording to
                // the first press; zeroing it drops that lead-in.
                a.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                for (int i = 0; i < a.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(a, i, false));
                }
            }
            else
            {
                throw new Exception("Load ProgData Fail!");
            }
        }

        //构造自定义Prog---消除压键时间差
        private void MakeCustom()
        {
            // Recorded delays are absolute times since recording began, so this turns each into
            // the gap from the previous event. Example: absolute 0, 120, 300, 450 become 0, 120,
            // 180, 150. The loop stops above index 0, so delay[0] keeps its absolute value; it is
            // walked backwards so each subtraction still reads the untouched absolute value of the
            // earlier step.
            for (int i = progCustom.step - 1; i > 0; i--)
            {
                progCustom.delay[i] = progCustom.delay[i] - progCustom.delay[i - 1];
            }
        }

        /// <summary>
        /// Turns one queued key event into a program step. The low byte of hwnd is a virtual key
        /// index into VK_TO_INDEX, and indexes beyond the table are ignored.
        /// </summary>
        private void RecordKeyInfo(uint passTime, int wParam, int hwnd, bool isMouse)
        {
            if ((hwnd & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte SW_keyrow = KeyList.VK_TO_INDEX[(hwnd & 0xff), 0], SW_keycol = KeyList.VK_TO_INDEX[(hwnd & 0xff), 1];
                // EnterDetected receives the full hwnd and may change the looked-up row and column
                // through its ref parameters.
                KeyList.EnterDetected(hwnd, ref SW_keyrow, ref SW_keycol);
                //只记录物理按键或者按下的鼠标按键
                if (KeyList.IsPhyKey(SW_keyrow, SW_keycol))
                {
                    // Invoke runs the update on the UI thread and waits for it, so progCustom, the
                    // meb flags and ProgList are touched from one thread only.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                        {
                            // A press becomes a step only if the key is not already held through
                            // either source, so repeated key-down messages while held add nothing.
                            if (!MixEnterViewModel.Instance.meb[SW_keycol, SW_keyrow].IsKeyDown && !MixEnterViewModel.Instance.meb[SW_keycol, SW_keyrow].IsMouseDown)
                            {
                                // downCnt rises even when the program is full, so the balance
                                // check on stop still sees presses past 800.
                                progCustom.downCnt++;
                                if (progCustom.step < 800)
                                {
                                    progCustom.delay[progCustom.step] = passTime;
                                    progCustom.row[progCustom.step] = SW_keyrow;
                                    progCustom.col[progCustom.step] = SW_keycol;
                                    progCustom.status[progCustom.step] = 1;
                                    progCustom.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // Each source keeps its own flag, so a key held by both is released
                            // only when both let go.
                            if (isMouse)
                            {
                                MixEnterViewModel.Instance.meb[SW_keycol, SW_keyrow].IsMouseDown = true;
                            }
                            else
                            {
                                MixEnterViewModel.Instance.meb[SW_keycol, SW_keyrow].IsKeyDown = true;
                            }
                        }
                        else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                        {
                            if (isMouse)
                            {
                                MixEnterViewModel.Instance.meb[SW_keycol, SW_keyrow].IsMouseDown = false;
                                if (MixEnterViewModel.Instance.meb[SW_keycol, SW_keyrow].IsKeyDown)
                                {
                                    // The keyboard flag still holds the key, so this release is
                                    // not recorded and upCnt is unchanged.
                                    return;
                                }
                            }
                            else
                            {
                                MixEnterViewModel.Instance.meb[SW_keycol, SW_keyrow].IsKeyDown = false;
                                if (MixEnterViewModel.Instance.meb[SW_keycol, SW_keyrow].IsMouseDown)
                                {
                                    return;
                                }
                            }
                            // Release steps get status 0, against 1 for presses; that status goes
                            // out as the last byte of each step slot in SendProgData.
                            progCustom.upCnt++;
                            if (progCustom.step < 800)
                            {
                                progCustom.delay[progCustom.step] = passTime;
                                progCustom.row[progCustom.step] = SW_keyrow;
                                progCustom.col[progCustom.step] = SW_keycol;
                                progCustom.status[progCustom.step] = 0;
                                progCustom.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Records one event from the hook's click queue, which arrives already as row and column.
        /// A state of 1 is a press; any other value is a release.
        /// </summary>
        private void RecordKeyboardInfo(uint passTime,byte state,byte row,byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    // Same rule as RecordKeyInfo: a press counts only when the key is held by
                    // neither source.
                    if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                    {
                        progCustom.downCnt++;
                        if (progCustom.step < 800)
                        {
                            progCustom.delay[progCustom.step] = passTime;
                            progCustom.row[progCustom.step] = row;
                            progCustom.col[progCustom.step] = col;
                            progCustom.status[progCustom.step] = 1;
                            progCustom.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // This source uses the same IsMouseDown flag that RecordKeyInfo sets when
                    // isMouse is true.
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                }
                else
                {
                    // If the key is still held on the keyboard, this release is not recorded.
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                    {
                        return;
                    }
                    progCustom.upCnt++;
                    if (progCustom.step < 800)
                    {
                        progCustom.delay[progCustom.step] = passTime;
                        progCustom.row[progCustom.step] = row;
                        progCustom.col[progCustom.step] = col;
                        progCustom.status[progCustom.step] = 0;
                        progCustom.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Queues one header packet and then one data packet per PROG_ONE_NODE steps into the HID
        /// send ring. The header takes lock, mode and colour from the stored key, so that key must
        /// be updated first, as Save does.
        /// </summary>
        public void SendProgData(ME_Custom prog_key,byte phy_row,byte phy_col, PROG_CMD prog_cmd)
        {
            // Device address for this program, sent little-endian in bytes 3 and 4 of the header.
            ushort write_addr = MixEnterViewModel.Instance.GetAllStep();
            //写入当前按键信息
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)write_addr;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(write_addr >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].isCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].b;
            // The step count is sent as two bytes; the 800-step limit fits in them.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)prog_key.step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(prog_key.step >> 8);
            // Byte 13 is the roll flag, and bytes 14 to 17 carry rollDelay low byte first.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = prog_key.isRoll;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)prog_key.rollDelay;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(prog_key.rollDelay >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(prog_key.rollDelay >> 16);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(prog_key.rollDelay >> 24);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            // The send buffer is a ring of 512 packet slots. Each packet written moves writeAddr
            // one slot ahead and wraps it, once WaitSendBufRoom has waited for a free slot.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            //写入进度条信息
            //按键一包数量
            int queue_num, single_num;
            // Splits the steps into packets. Example with PROG_ONE_NODE 1 and 5 steps: 5 % 1 is 0,
            // so 5 packets of 1. With 4 per packet and 10 steps there would be 3 packets, the last
            // holding 2.
            if (prog_key.step % PROG_ONE_NODE == 0)
            {
                queue_num = prog_key.step / PROG_ONE_NODE;
                single_num = PROG_ONE_NODE;
            }
            else
            {
                queue_num = prog_key.step / PROG_ONE_NODE + 1;
                single_num = prog_key.step % PROG_ONE_NODE;
            }

            for (int i = 0; i < queue_num; i++)
            {
                // Data packet layout: 8 and 10 as the kind, the command, packet count, this
                // packet's index, steps in it, column, row and total steps, then step slots from
                // byte 12.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 10;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)queue_num;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(queue_num >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)single_num;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                int tmp_single_num;
                // Only the last packet can hold fewer than PROG_ONE_NODE steps.
                if (i == queue_num - 1)
                {
                    tmp_single_num = single_num;
                }
                else
                {
                    tmp_single_num = PROG_ONE_NODE;
                }

                //写入进度条
                for (int j = 0; j < tmp_single_num; j++)
                {
                    // tmp_num is the step's index in the whole program; index is where its slot
                    // starts, counted from byte 12.
                    int tmp_num = i * PROG_ONE_NODE + j;
                    int index = j * STEP_SIZE;
                    // The delay goes out as four bytes, low byte first; Save has already turned it
                    // into a running total.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + index] = (byte)prog_key.delay[tmp_num];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + index] = (byte)(prog_key.delay[tmp_num] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + index] = (byte)(prog_key.delay[tmp_num] >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + index] = (byte)(prog_key.delay[tmp_num] >> 24);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + index] = prog_key.col[tmp_num];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + index] = prog_key.row[tmp_num];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + index] = prog_key.status[tmp_num];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Saves the recorded program if one has steps, otherwise the loaded one, then writes it to
        /// the selected key and queues it for the device. Nothing happens when no device is
        /// connected.
        /// </summary>
        private void Save()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // The level is lowered here. The early returns and the nothing-to-apply branch
                // restore it only when it has gone below zero, and the success path leaves it
                // lowered.
                MainWindowViewModel.Instance.EnabledLevel--;
                ME_Custom tmp_prog = null;
                if ((progCustom != null && progCustom.step > 0))  //如果录制了
                {
                    if (!TryUpdateProgCustomDelay(progCustom))
                    {
                        // Invalid interval text cancels the save; at that point the key and device
                        // are untouched.
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) { MainWindowViewModel.Instance.EnabledLevel++; }
                        return;
                    }
                    // A recorded program always takes the roll fields, whether or not roll is on.
                    progCustom.isRoll=IsRoll;
                    // RollDelay is raised to at least 1 before it is stored.
                    if(RollDelay<1) { RollDelay = 1; }
                    // rollDelay is stored as RollDelay plus the last step's time. Example:
                    // RollDelay 200 and a last delay of 450 give 650.
                    progCustom.rollDelay = RollDelay + Convert.ToUInt32(progCustom.delay[progCustom.step - 1]);
                    tmp_prog = progCustom;
                }
                else   //没有录制
                {
                    // With nothing recorded, the loaded program is saved with its edited
                    // intervals, provided the key already had steps.
                    if ((progReady != null && progReady.step > 0)) //如果当前已经是自定义按键
                    {
                        if (!TryUpdateProgCustomDelay(progReady))
                        {
                            if (MainWindowViewModel.Instance.EnabledLevel < 0) { MainWindowViewModel.Instance.EnabledLevel++; }
                            return;
                        }
                        progReady.isRoll = IsRoll;
                        if (IsRoll == 1)
                        {
                            // For a loaded program, rollDelay changes only while roll is on;
                            // otherwise it keeps the value it was loaded with.
                            if (RollDelay < 1) { RollDelay = 1; }
                            progReady.rollDelay = RollDelay + Convert.ToUInt32(progReady.delay[progReady.step - 1]);
                        }
                        tmp_prog = progReady;
                    }
                }
                if (tmp_prog != null && tmp_prog.step > 0)                          //应用按键
                {
                    // The key gets locked 0, mode 5 and this program, with isMulti 1 and the
                    // colour from MixEnterViewModel; SendProgData then reads these settings back.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = tmp_prog;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll=IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay= tmp_prog.rollDelay;
                    // The selected key's row goes before its column here, matching the parameter
                    // order of SendProgData.
                    SendProgData(tmp_prog, MixEnterViewModel.Instance.curKeyRowNum, MixEnterViewModel.Instance.curKeyColNum,PROG_CMD.PROG_SINGE_SET);
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else
                {
                    if(MainWindowViewModel.Instance.EnabledLevel<0) { MainWindowViewModel.Instance.EnabledLevel++; }
                }
            }
        }

        /// <summary>
        /// Rebuilds a.delay as running totals of the Interval texts in ProgList, undoing
        /// MakeCustom. Example: "0", "120", "180", "150" give 0, 120, 300, 450. ProgList must hold
        /// exactly the steps of a.
        /// </summary>
        private void UpdateProgCustomDelay(ME_Custom a)
        {
            for(int i = 0; i < ProgList.Count; i++)
            {
                a.delay[i] = 0;
                if (i > 0)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        // Each entry adds up every interval from step 0 through step i, so step
                        // i's total includes all the earlier gaps.
                        a.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    a.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }

        /// <summary>
        /// Only bad or out-of-range interval text (FormatException or OverflowException) makes this
        /// return false; any other exception still propagates. On failure, entries before the
        /// failing one have already been rewritten.
        /// </summary>
        private bool TryUpdateProgCustomDelay(ME_Custom a)
        {
            try
            {
                UpdateProgCustomDelay(a);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        /// <summary>
        /// Called once from OPEN. The gate starts unsignaled, so the new thread waits until
        /// recording begins.
        /// </summary>
        private void InitHookThread()
        {
            currProgEvent = new ManualResetEvent(false);
            currProgThread = new Thread(CurrProgTimer);
            // Highest priority keeps the queues drained promptly while the user types.
            currProgThread.Priority = ThreadPriority.Highest;
            currProgThread.Start();
        }

        /// <summary>
        /// Loops forever, handling at most one entry from each of the hook's two queues per pass
        /// and then sleeping 1 ms.
        /// </summary>
        private void CurrProgTimer()
        {
            while (true)
            {
                currProgEvent.WaitOne();
                // A local copy of the hook field means a stop that sets the field to null mid-pass
                // does not affect this pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A queue is empty when its read and write positions are equal.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are key and mouse messages, passed on as keyboard events
                        // with isMouse false.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)//键鼠MSG
                        {
                            RecordKeyInfo(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                            hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                            hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while(true)
                            {

                            }
                        }
                        // Advances the read position and wraps it at MAX_PROG_STEP, the hook's
                        // queue size.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The click queue is drained in the same pass and handled by
                    // RecordKeyboardInfo.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        RecordKeyboardInfo(
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The 1 ms sleep stops an empty queue from keeping a core busy while recording.
                Thread.Sleep(1);
            }
        }
    }
}

/*
 * Records a key macro and sends it to the connected keyboard. OPEN loads a clone of the selected
 * key's stored macro into orgTemp and fills ProgList, then starts a polling thread once. Setting
 * IsRecording to true clears the list, allocates a fresh temp buffer, creates a Hook and signals
 * the thread. The thread drains the hook FIFOs into Keyboard_Hook and Mouse_Enter, which append
 * press and release steps with absolute delays on the UI dispatcher. Stopping the recording
 * converts those delays to gaps for display, and SAVE turns the edited gaps back into running
 * totals, stores the macro on the key and packs it into the device's 512-row send ring.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using RenraDex.Helpers;
using RenraDex.Properties;

namespace RenraDex.Keyboard.ID68
{
    public class ME_CustomViewModel : ViewModelBase
    {
        /// <summary>
        /// Cap on recorded steps. Events past it set ProgFullTipShow and are dropped, but downCnt
        /// and upCnt still count them, so the release check at stop stays balanced.
        /// </summary>
        private const ushort MAX_PROG_STEP = 800;
        /// <summary>
        /// Floor applied to RollDelay at save time, so a stored loop gap is never below one.
        /// </summary>
        private const uint MIN_ROLLDELAY = 1;
        /// <summary>
        /// Number of steps packed into each sequence row sent by SendProgData. At 1, each row
        /// carries one 8-byte step starting at offset 12.
        /// </summary>
        private const int ME_CustomSendLinePackNum = 1;

        static private ME_CustomViewModel _Instance = null;
        static public ME_CustomViewModel Instance
        {
            // Created on first read and replaceable through the setter. Every page and thread in
            // this class goes through this one instance.
            get { if (_Instance == null) { _Instance = new ME_CustomViewModel(); } return _Instance; }
            set { _Instance = value; }
        }

        /// <summary>
        /// Created when recording starts and cleared when it stops. MthreadCapture copies it to a
        /// local each pass, so nulling it mid-pass does not break that pass.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Clone of the selected key's stored macro, taken at OPEN. It is shown again when a
        /// recording is discarded and saved when no complete new recording exists.
        /// </summary>
        private ME_Custom orgTemp;
        /// <summary>
        /// Buffer for the current recording. It is null after OPEN until recording starts, holds
        /// absolute delays while capturing, and holds per-step gaps after TranTemp.
        /// </summary>
        private ME_Custom temp;
        /// <summary>
        /// Set by CLOSE so that the next stop of recording skips converting and showing the
        /// capture. The stop path clears it again.
        /// </summary>
        private bool _spcmd;
        private bool _IsMouseHookStop;
        private Thread mthProgCapture;
        /// <summary>
        /// Manual-reset gate for the capture thread: Set lets its loop run every pass, and Reset
        /// parks it at WaitOne.
        /// </summary>
        private ManualResetEvent mreProgCapture;

        public ME_CustomViewModel()
        {
            // Created here because the IsRecording setter, TempToList and UnloadedCmd_Execute read
            // Count without a null check.
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }

        protected ObservableCollection<ME_CustomStep> _ProgList;

        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return _ProgList; }
            set
            {
                _ProgList = value;
                RaisePropertyChanged(nameof(ProgList));
            }
        }

        private byte _IsRoll;

        public byte IsRoll
        {
            get { return _IsRoll; }
            set
            {
                // A value of 1 turns looping on. Turning it on while RollDelay is 0 supplies a 30
                // default; the change event is raised even if the value did not change.
                _IsRoll = value;
                if (_IsRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                RaisePropertyChanged(nameof(IsRoll));
            }
        }

        /// <summary>
        /// Gap before the macro repeats, edited separately from the step intervals. Save adds the
        /// last step's cumulative delay to it.
        /// </summary>
        private UInt32 _RollDelay = 200;

        public UInt32 RollDelay
        {
            get { return _RollDelay; }
            set
            {
                // Convert.ToUInt16 throws OverflowException above 65535, so the stored value stays
                // within 0..65535 even though the property is a uint.
                _RollDelay = Convert.ToUInt16(value);
                RaisePropertyChanged(nameof(RollDelay));
            }
        }

        private bool _IsRightOpen;

        public bool IsRightOpen
        {
            get { return _IsRightOpen; }
            set
            {
                _IsRightOpen = value;
                RaisePropertyChanged(nameof(IsRightOpen));
            }
        }
		
		/// <summary>
		/// Text of the bulk interval that APPLY_DELAY copies into every step after the first. It is
		/// reset from resources each time the right menu opens.
		/// </summary>
		private string _TotalDelay = Properties.Resources.ME_CustomViewModel_TipMessage07;

        public string TotalDelay
        {
            get { return _TotalDelay; }
            set
            {
                _TotalDelay = value;
                RaisePropertyChanged(nameof(TotalDelay));
            }
        }

        private bool _IsTipShow;

        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set
            {
                _IsTipShow = value;
                RaisePropertyChanged(nameof(IsTipShow));
            }
        }

        /// <summary>
        /// Raised when a capture hits MAX_PROG_STEP and lowered when recording stops.
        /// </summary>
        private bool _ProgFullTipShow;

        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set
            {
                _ProgFullTipShow = value;
                RaisePropertyChanged(nameof(ProgFullTipShow));
            }
        }

        private bool _IsRecording;

        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                // Repeated assignments of the same value do nothing, so the extra false
                // assignments from OPEN and UnloadedCmd_Execute are harmless.
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording)   //开始录制就清空过往的录制记录
                    {
                        if(ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        // Starting a recording discards the list and flags first, then builds a
                        // fresh temp. Only after that is the event Set, so the capture thread
                        // never writes into a stale or null buffer. mreProgCapture exists only
                        // after OPEN has run InitMthread.
                        MixEnterViewModel.Instance.ProgFlagClear();
                        this.temp = new ME_Custom(MAX_PROG_STEP);
                        _spcmd = false;
                        // The device command is sent only when a connection is selected and its
                        // HID device exists; the same guard protects HOOK_ED_CMD on stop.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        hook = new Hook(HookMode.KB);
                        mreProgCapture.Set();

                    }
                    else
                    {
                        // The hook is cleared and the capture thread parked before the device is
                        // told recording ended. Events still queued in the FIFOs are left unread.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            mreProgCapture.Reset();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        if (!_spcmd)
                        {
                            // A capture is kept only if it has steps and every counted press has a
                            // release, e.g. 3 downs and 3 ups. Otherwise the previous macro is
                            // shown again and the key-down flags are cleared.
                            if (temp.step > 0 && temp.downCnt <= temp.upCnt)
                            {
                                //需要将每一步的delay转换成和前一步delay的差值
                                TranTemp();
                                TempToList(temp);
                                MixEnterViewModel.Instance.ProgFlagInit(temp);
                            }
                            else
                            {
                                //仍旧显示之前的录制
                                if (orgTemp.step > 0)
                                {
                                    TempToList(orgTemp);
                                    MixEnterViewModel.Instance.ProgFlagInit(orgTemp);
                                }
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            // CLOSE asked to skip this stop, so the capture is ignored and the
                            // flag is consumed.
                            _spcmd = false;

                        }

                        ProgFullTipShow = false;
                    }

                    RaisePropertyChanged(nameof(IsRecording));
                }
            }
        }

        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            // Each page load runs the OPEN branch of PageCmd_Execute.
            PageCmd.Execute("OPEN");
        }

        #region 右键菜单

        protected RelayCommand _RightMenuOpen;

        public RelayCommand RightMenuOpen
        {
            get { return _RightMenuOpen; }
            set
            {
                _RightMenuOpen = value;
            }
        }

        public void RightMenuOpen_Execute(object parameter)
        {
            // The bulk-delay menu opens only outside recording and with at least one step.
            // TotalDelay is reset to the resource text each time it opens.
            if (IsRecording == false && ProgList.Count > 0)   //没有在记录中才能编辑延时
            {
                TotalDelay = Properties.Resources.ME_CustomViewModel_TipMessage07;
                IsRightOpen = true;
            }
        }
        #endregion

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stopping the recording first may still move a capture into ProgList. The list is
            // cleared afterwards, along with the key selection, menu and loop flag, so the next
            // OPEN starts from an empty list.
            IsRecording = false;
            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if(IsRightOpen)
            {
                IsRightOpen = false;
            }
            if(ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            if(IsRoll == 1)
            {
                IsRoll = 0;
            }
        }

        //鼠标消息录制开关
        public bool IsMouseHookStop
        {
            get { return _IsMouseHookStop; }
            set
            {
                _IsMouseHookStop = value;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The string is parsed case-insensitively into ME_CustomPageCMD. A non-string
            // parameter throws InvalidCastException, and an unknown name makes Enum.Parse throw.
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:
                    IsRecording = false;
                    _spcmd = false;
                    // The clone is taken from the key at curKeyColNum and curKeyRowNum. Rows are
                    // appended without clearing, so ProgList must already be empty, as
                    // UnloadedCmd_Execute leaves it.
                    orgTemp = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    temp = null;
                    if (orgTemp.step > 0)
                    {
                        for (int i = 0; i < orgTemp.step; i++)
                        {
                            ProgList.Add(new ME_CustomStep(orgTemp, i, true));
                        }

                        MixEnterViewModel.Instance.ProgFlagInit(orgTemp);
                        this.IsRoll = orgTemp.isRoll;
                        if (this.IsRoll == 1)
                        {
                            // The stored rollDelay includes the last step's cumulative delay, so
                            // subtracting it recovers the user's gap. For example, a stored 1700
                            // with a last delay of 1500 gives RollDelay 200.
                            RollDelay = orgTemp.rollDelay - Convert.ToUInt32(orgTemp.delay[orgTemp.step - 1]);
                        }
                    }
                    else
                    {
                        this.IsRoll = 0;
                        this.RollDelay = 200;
                    }
                    
                    // The capture thread is created once per instance and reused by later OPENs.
                    if (mthProgCapture == null)
                    {
                        InitMthread();
                    }

                    this.IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    Keybord_Prog_Save();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    this.IsEnabled = false;
                    // The page is disabled and any recording stopped later is discarded.
                    _spcmd = true;

                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step keeps 0 and each later step gets TotalDelay. With "50"
                        // and 3 steps the intervals become 0, 50, 50, which ListToTemp saves as 0,
                        // 50, 100.
                        ProgList[0].Interval = "0";
                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;
                case ME_CustomPageCMD.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
                default:
                    break;
            }
        }

        //将录制数据转换为界面数据
        private void TempToList(ME_Custom src)
        {
            // Zeroes the first step's delay so the macro starts without a wait, then rebuilds
            // ProgList from the buffer. Callers check step > 0 first; an empty buffer throws with
            // the resource message.
            if(src.step > 0)
            {
                src.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < src.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(src, i, false));
                }
            }
            else
            {
                throw new Exception(Properties.Resources.ME_CustomViewModel_warnning01);
            }
        }

        //转换录制数据的时延，从绝对时延变成与上一条记录的时延差值
        private void TranTemp()
        {
            // Walks backward so each subtraction uses the still-absolute previous value. Absolute
            // 100, 250, 400 becomes 100, 150, 150, and TempToList later zeroes the first. A
            // forward walk would subtract values already turned into gaps.
            for (int i = temp.step - 1; i > 0; i--)
            {
                temp.delay[i] -= temp.delay[i - 1];
            }
        }

        //虚拟按键消息处理函数
        private void Keyboard_Hook(uint delay, int wParam, int hwnd, bool isMouse)
	    {
            // The low byte of hwnd indexes VK_TO_INDEX, giving row then column. Codes beyond the
            // table's first dimension are ignored.
            if ((hwnd & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte curLEDRow = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                byte curLEDCol = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                // EnterDetected can adjust row and col by reference before the physical-key check.
                KeyList.EnterDetected(hwnd, ref curLEDRow, ref curLEDCol);
                if (KeyList.IsPhyKey(curLEDRow, curLEDCol))
                {
                    // The row is reduced by one before it indexes meb and before it is stored in
                    // the step. Mouse_Enter uses its row as given.
                    curLEDRow--;
                    // Invoke runs synchronously on the UI thread. The capture thread waits here,
                    // so temp, meb flags and ProgFullTipShow change only on the UI thread and one
                    // event at a time.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if ((wParam == Hook.WM_KEYDOWN) || (wParam == Hook.WM_SYSKEYDOWN))
                        {
                            // A press is recorded only if the key is not already held by keyboard
                            // or mouse, so auto-repeat downs add no steps. The source's held flag
                            // is set even when the buffer is full.
                            if (!(MixEnterViewModel.Instance.meb[curLEDCol, curLEDRow].IsKeyDown ||
                            MixEnterViewModel.Instance.meb[curLEDCol, curLEDRow].IsMouseDown))
                            {
                                this.temp.downCnt++;
                                if (this.temp.step < MAX_PROG_STEP)
                                {
                                    this.temp.delay[this.temp.step] = delay;
                                    this.temp.row[this.temp.step] = curLEDRow;
                                    this.temp.col[this.temp.step] = curLEDCol;
                                    this.temp.status[this.temp.step] = 1;
                                    this.temp.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            if (isMouse)
                            {
                                MixEnterViewModel.Instance.meb[curLEDCol, curLEDRow].IsMouseDown = true;
                            }
                            else
                            {
                                MixEnterViewModel.Instance.meb[curLEDCol, curLEDRow].IsKeyDown = true;
                            }
                        }
                        else if ((wParam == Hook.WM_KEYUP) || (wParam == Hook.WM_SYSKEYUP))
                        {
                            // A release clears only its own source's flag. If the other source
                            // still holds the key, nothing is recorded, so a key held by both
                            // yields one down and one up.
                            if (isMouse)
                            {
                                MixEnterViewModel.Instance.meb[curLEDCol, curLEDRow].IsMouseDown = false;
                                if (MixEnterViewModel.Instance.meb[curLEDCol, curLEDRow].IsKeyDown == true)
                                    return;
                            }
                            else
                            {
                                MixEnterViewModel.Instance.meb[curLEDCol, curLEDRow].IsKeyDown = false;
                                if (MixEnterViewModel.Instance.meb[curLEDCol, curLEDRow].IsMouseDown == true)
                                    return;
                            }
                            // upCnt counts every accepted release, including ones dropped for lack
                            // of room, so the balance check when recording stops still matches.
                            this.temp.upCnt++;
                            if (this.temp.step < MAX_PROG_STEP)
                            {
                                this.temp.delay[this.temp.step] = delay;
                                this.temp.row[this.temp.step] = curLEDRow;
                                this.temp.col[this.temp.step] = curLEDCol;
                                this.temp.status[this.temp.step] = 0;
                                this.temp.step++;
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
        //在页面内的鼠标操作不会触发Hook事件，所以手动添加到step内
        private void Mouse_Enter(UInt32 delay, byte state, byte row, byte col)
        {           
            // Same press/release bookkeeping as Keyboard_Hook, for clicks on the on-page keyboard.
            // State 1 is a press and any other value a release; row and col are used unchanged.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {               
                if (state == 1)
                {
                    if (!(MixEnterViewModel.Instance.meb[col, row].IsKeyDown ||
                     MixEnterViewModel.Instance.meb[col, row].IsMouseDown))
                    {
                        this.temp.downCnt++;
                        if (this.temp.step < MAX_PROG_STEP)
                        {
                            this.temp.delay[this.temp.step] = delay;
                            this.temp.row[this.temp.step] = row;
                            this.temp.col[this.temp.step] = col;
                            this.temp.status[this.temp.step] = 1;
                            this.temp.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                }
                else
                {
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == true)
                        return;
                    this.temp.upCnt++;
                    if (this.temp.step < MAX_PROG_STEP)
                    {
                        this.temp.delay[this.temp.step] = delay;
                        this.temp.row[this.temp.step] = row;
                        this.temp.col[this.temp.step] = col;
                        this.temp.status[this.temp.step] = 0;
                        this.temp.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        //对键盘所有键位适用的宏编程数据下发
        public void SendProgData(ME_Custom prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Fills one header row then loopNum sequence rows in the connected device's send ring.
            // conn_index must point at a live connection; the caller checks only that it is not
            // -1.
            ushort runLen = MixEnterViewModel.Instance.GetAllStep();
            // Header layout by byte offset: 0 head, 1 ME, 2 prog_cmd, 3-4 runLen, 5 col, 6 row, 7
            // locked, 8 mode, 9 isCustomRGB, 10-12 r g b, 13 isRoll, 14-17 rollDelay, 18-19 step.
            // Multi-byte values are low byte first.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b000] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b001] = (byte)MASTER_CMD.ME;
            // runLen is the total step count from GetAllStep, not this key's step count, which
            // goes at offsets 18-19.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b011] = (byte)runLen;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b100] = (byte)(runLen >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b010] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b101] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b110] = phy_row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b111] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1000] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1001] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].isCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1010] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1011] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1100] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].b;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b10010] = (byte)prog_key.step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b10011] = (byte)(prog_key.step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1101] = prog_key.isRoll;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1110] = (byte)prog_key.rollDelay;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1111] = (byte)(prog_key.rollDelay >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b10000] = (byte)(prog_key.rollDelay >> 16);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b10001] = (byte)(prog_key.rollDelay >> 24);

            // writeAddr advances only after WaitSendBufRoom returns and wraps at 512. Filling the
            // row and then advancing keeps a half-written row at the current slot.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int loopNum, mod;
            // Ceiling division of steps into rows, with mod as the count in the last row. With 1
            // per row, 5 steps give 5 rows and mod 1; at 4 per row they would give 2 rows and mod
            // 1.
            if ((prog_key.step % ME_CustomSendLinePackNum) == 0)
            {
                loopNum = prog_key.step / ME_CustomSendLinePackNum;
                mod = ME_CustomSendLinePackNum;
            }
            else
            {
                loopNum = prog_key.step / ME_CustomSendLinePackNum + 1;
                mod = prog_key.step % ME_CustomSendLinePackNum;
            }
                
            for (int i = 0; i < loopNum; i++)
            {
                // Sequence row layout: 0 head, 1 ME_SEQ, 2 prog_cmd, 3-4 row count, 5-6 row index,
                // 7 mod, 8 col, 9 row, 10-11 step, then 8 bytes per packed step.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b000] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b001] = (byte)MASTER_CMD.ME_SEQ;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b010] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b011] = (byte)loopNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b100] = (byte)(loopNum >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b101] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b110] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b111] = (byte)mod;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1000] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1001] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1010] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1011] = (byte)(prog_key.step >> 8);

                int linemod;
                // Only the last row is cut short, to mod steps; every earlier row is full.
                if (i != loopNum-1)  //不是最后一行，数据全载
                {
                    linemod = ME_CustomSendLinePackNum;
                }
                else                    //如果是最后一行，发剩余的数据
                {
                    linemod = mod;
                }
                for (int j = 0; j < linemod; j++)
                {
                    int cnt = i * ME_CustomSendLinePackNum + j;     //总共的下标索引
                    // Each packed step starts at 12 + 8*j: delay in four bytes low first, then
                    // col, row and status. Offsets 16 and 20+ are left as they were.
                    int ato = j * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1100 + ato] = (byte)prog_key.delay[cnt];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1101 + ato] = (byte)(prog_key.delay[cnt] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1110 + ato] = (byte)(prog_key.delay[cnt] >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b1111 + ato] = (byte)(prog_key.delay[cnt] >> 24);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b10001 + ato] = prog_key.col[cnt];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b10010 + ato] = prog_key.row[cnt];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0b10011 + ato] = prog_key.status[cnt];
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        //保存到当前键
        private void Keybord_Prog_Save()
        {
            // Nothing happens without a selected connection. Every interval must parse as a whole
            // uint before anything changes, because ListToTemp converts them with
            // Convert.ToUInt32.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // A delay that is not a whole number stops the save before anything is changed.
                foreach (ME_CustomStep item in ProgList)
                {
                    uint parsed;
                    if (!uint.TryParse(item.Interval, out parsed))
                    {
                        return;
                    }
                }
                // EnabledLevel is lowered before sending. This method restores it only when there
                // is nothing to send.
                MainWindowViewModel.Instance.EnabledLevel--;
                ME_Custom prog = null;
                // A complete new recording wins over the opened macro. Its rollDelay is set even
                // when looping is off, while the orgTemp branch below updates it only when IsRoll
                // is 1.
                if(temp != null && temp.step > 0 && temp.downCnt <= temp.upCnt)
                {
                    //将界面数据转换为录制数据
                    ListToTemp(temp);
                    temp.isRoll = this.IsRoll;
                    if(this.RollDelay < MIN_ROLLDELAY)
                    {
                        this.RollDelay = MIN_ROLLDELAY;
                    }
                    // Stores the loop gap plus the last cumulative delay. Intervals 0, 100, 50
                    // give cumulative 0, 100, 150, and RollDelay 200 then stores 350; OPEN
                    // subtracts it back out.
                    temp.rollDelay = this.RollDelay + Convert.ToUInt32(temp.delay[temp.step - 1]);
                    prog = temp;
                }
                else if(orgTemp != null && orgTemp.step > 0)
                {
                    ListToTemp(orgTemp);
                    orgTemp.isRoll = this.IsRoll;
                    if (this.IsRoll == 1)
                    {
                        if (this.RollDelay < MIN_ROLLDELAY)
                        {
                            this.RollDelay = MIN_ROLLDELAY;
                        }
                        orgTemp.rollDelay = this.RollDelay + Convert.ToUInt32(orgTemp.delay[orgTemp.step - 1]);
                    }
                    prog = orgTemp;
                }

                if(prog != null && prog.step > 0)
                {
                    // Marks the selected key as a macro key with locked 0, mode 5 and isMulti 1,
                    // and takes the color settings from MixEnterViewModel. It then sends the key
                    // with its row before its column and reloads the key view.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = prog;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;

                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = this.IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = prog.rollDelay;

                    SendProgData(prog, MixEnterViewModel.Instance.curKeyRowNum, MixEnterViewModel.Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET);
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else
                {
                    if(MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }

        //将界面的显示数据转换为录制结构，每一项的延时为到该项为止的累计延时
        private void ListToTemp(ME_Custom temp)
        {
            // Rebuilds running totals from the displayed gaps: delay[i] is the sum of
            // Interval[0..i]. Intervals 0, 100, 50 give 0, 100, 150. It writes ProgList.Count
            // entries and leaves step unchanged.
            for (int i = 0; i < ProgList.Count; i++)
            {
                temp.delay[i] = 0;
                if (i > 0)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        temp.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    temp.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }
        
        private void InitMthread()
        {
            //实例化线程等待事件
            mreProgCapture = new ManualResetEvent(false);
            //实例化线程
            mthProgCapture = new Thread(MthreadCapture);
            // The event starts unsignaled, so the new thread blocks at WaitOne until a recording
            // begins. Highest priority keeps polling latency low while the 1 ms sleep paces the
            // loop.
            mthProgCapture.Priority = ThreadPriority.Highest;
            //启动线程
            mthProgCapture.Start();
        }

        private void MthreadCapture()
        {
            while (true)
            {
                // Each pass waits for the gate, then consumes at most one entry from each FIFO. A
                // FIFO is empty when readAddr equals writeAddr.
                mreProgCapture.WaitOne();   //等待收到开启信号

                Hook h = hook;
                if (h != null)
                {
                    if (h.hookFIFO.readAddr != h.hookFIFO.writeAddr)
                    {
                        if(h.hookFIFO.data[h.hookFIFO.readAddr].type == (int)HookMode.KB)
                        {
                            Keyboard_Hook(h.hookFIFO.data[h.hookFIFO.readAddr].delay, h.hookFIFO.data[h.hookFIFO.readAddr].wParam, h.hookFIFO.data[h.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while(true)
                            {
                            }
                        }
                        // The read index advances only after the handler's synchronous Invoke
                        // returns and wraps at the hook's MAX_PROG_STEP.
                        h.hookFIFO.readAddr++; h.hookFIFO.readAddr %= h.MAX_PROG_STEP;
                    }

                    if (h.clickKeyboardFIFO.readAddr != h.clickKeyboardFIFO.writeAddr)
                    {
                        // On-page clicks arrive through a second FIFO and go to Mouse_Enter, one
                        // per pass, interleaved with hook events.
                        Mouse_Enter(h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.readAddr].delay, h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.readAddr].state, h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.readAddr].row, h.clickKeyboardFIFO.data[h.clickKeyboardFIFO.readAddr].col);
                        h.clickKeyboardFIFO.readAddr++; h.clickKeyboardFIFO.readAddr %= h.MAX_PROG_STEP;
                    }
                }

                Thread.Sleep(1);
            }
        }
    }
}

/*
 * Records a keyboard and mouse macro for the selected key and sends it to the connected device.
 * Setting IsRecording to true creates a Hook and sets a ManualResetEvent. A worker thread, started
 * on the first OPEN, then drains the hook's three ring buffers and appends timestamped down and up
 * steps to tmpKey, doing most of that work on the UI dispatcher. Setting it to false resets the
 * event, turns the absolute times into intervals and shows the steps in ProgList. SAVE puts the
 * chosen macro into the shared fullKeyProg table, checks the 360-step total across keys, and
 * queues one header frame and the data frames on the device's send buffer.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using RenraDex.Helpers;
using RenraDex.UserControl;
using System.Windows.Input;

namespace RenraDex.Keyboard.MixSe64
{
    /// <summary>
    /// Keeps its recording state in instance fields that persist between page opens. It reads and
    /// writes shared state on NavigationViewModel.Instance and FullKeyProgViewModel.Instance.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        static ProgModeViewModel instance;
        /// <summary>
        /// Creates an instance on first read if none has been assigned; the setter can replace it
        /// with another.
        /// </summary>
        public static ProgModeViewModel Instance
        {
            get
            {
            if (instance == null)
                {
                    instance = new ProgModeViewModel();
                }
                return instance;
            }

            set
            {
                ProgModeViewModel.instance = value;
            }
        }

        //	初始化
        public ProgModeViewModel()
        {
            // ProgList must exist before any command runs, since RightMenuOpen_Execute and the
            // IsRecording setter read ProgList.Count without a null check.
            ProgList = new ObservableCollection<ProgStep>();
            
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        //	属性成员
        ObservableCollection<ProgStep> progList;
        /// <summary>
        /// Rows shown for the current macro, one ProgStep per step. ProgListInit rebuilds it, and
        /// it is emptied when recording starts or the page unloads.
        /// </summary>
        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return progList;
            }
            set
            {
                progList = value;
                OnPropertyChanged("ProgList");
            }
        }

        bool isMouseHookStop = false;
        public bool IsMouseHookStop
        {
            get
            {
                return isMouseHookStop;
            }
            set
            {
                isMouseHookStop = value;
            }
        }

        /// <summary>
        /// A value of 1 is treated as on by this setter and by UnloadedCmd_Execute. SaveProg copies
        /// the value into the macro's isRoll, and SendProgData sends it in byte 11 of the header
        /// frame.
        /// </summary>
        byte isRoll = 0;
        public byte IsRoll
        {
            get
            {
                return isRoll;
            }
            set
            {
                isRoll = value;
                // Turning IsRoll on with a zero delay restores the default: setting IsRoll to 1
                // while RollDelay is 0 makes RollDelay 30.
                if (isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }

        /// <summary>
        /// Stored with the macro as rollDelay. SaveProg raises values below 1 to 1, and
        /// SendProgData sends the value as two little-endian bytes, so 300 goes out as 0x2C then
        /// 0x01.
        /// </summary>
        ushort rollDelay = 30;  //  毫秒
        public ushort RollDelay
        {
            get
            {
                return rollDelay;
            }
            set
            {
                rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        /// <summary>
        /// RightMenuOpen_Execute opens the delay menu. APPLY_DELAY, CANCEL_DELAY and unload close
        /// it.
        /// </summary>
        bool isRightOpen = false;
        public bool IsRightOpen
        {
            get
            {
                return isRightOpen;
            }
            set
            {
                isRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// APPLY_DELAY writes this text into every row except the first. It is reset to "30" each
        /// time the menu opens.
        /// </summary>
        string totalDelay = "30";
        public string TotalDelay
        {
            get
            {
                return totalDelay;
            }
            set
            {
                totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        bool isTipShow = false;
        public bool IsTipShow
        {
            get
            {
                return isTipShow;
            }
            set
            {
                isTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }

        /// <summary>
        /// Set when a step is dropped because the recording already holds 360 steps. Cleared when
        /// recording stops.
        /// </summary>
        bool progFullTipShow = false;
        public bool ProgFullTipShow
        {
            get
            {
                return progFullTipShow;
            }
            set
            {
                progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }

        /// <summary>
        /// CLOSE sets this so that the IsRecording=false which follows on unload skips rebuilding
        /// the list. That setter clears it, and the next OPEN clears it too in case no recording
        /// was running at close.
        /// </summary>
        bool isThisPageClose = false;
        /// <summary>
        /// On-screen mouse buttons, indexed by their AppCol and filled on load. MouseProgListAdd
        /// lights them by button code shifted right one bit.
        /// </summary>
        ProgKeyboardButton[] btnSet;
        /// <summary>
        /// Exists only while recording. The worker thread reads its FIFOs, and ProgMouseCmd_Execute
        /// writes into its mouse FIFO.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// The macro already stored for the selected key, taken on OPEN. It is shown again when a
        /// new recording is discarded, and saved when no new recording exists.
        /// </summary>
        ProgKey oldKey;
        /// <summary>
        /// Buffer for the recording in progress. It is created with 360 when recording starts and
        /// is null after OPEN until then.
        /// </summary>
        ProgKey tmpKey;
        /// <summary>
        /// Started once, on the first OPEN. The event is set while recording and reset when
        /// recording stops, so between recordings the thread blocks in WaitOne.
        /// </summary>
        Thread hookThread;
        ManualResetEvent hookWEvent;

        bool isRecording = false;
        public bool IsRecording
        {
            get
            {
                return isRecording;
            }
            set
            {
                // Only a real change does anything, so OPEN and unload can both assign false
                // without stopping the hook or notifying the device twice.
                if (isRecording != value)
                {
                    isRecording = value;
                    if (isRecording)
                    {
                        // The buffer is created before the hook, and the event is set last. The
                        // worker thread therefore starts draining only once tmpKey and hook are
                        // both in place.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        tmpKey = new ProgKey((ushort)360);
                        // The device is told only when a connection is selected and has a HID
                        // device. HOOK_OP_CMD and HOOK_ED_CMD bracket the recording.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        hook = new Hook(HookMode.KB);
                        hookWEvent.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Resetting the event before HookClear makes the worker block at its
                            // next WaitOne. The worker copies the field into a local at the start
                            // of each pass, so setting it to null here does not affect a pass
                            // already under way.
                            hookWEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        if (!isThisPageClose)
                        {
                            // A recording is kept only if it has steps and no key is still held,
                            // that is downCnt <= upCnt. With 3 presses and 3 releases the new
                            // macro is kept; with 3 presses and 2 releases the view falls back to
                            // oldKey. CalcTimeInterval runs before ProgListInit so the rows show
                            // gaps rather than absolute times.
                            if (tmpKey.step > 0 && tmpKey.downCnt <= tmpKey.upCnt)
                            {
                                CalcTimeInterval();
                                ProgListInit(tmpKey);
                                FullKeyProgViewModel.Instance.ProgFlagInit(tmpKey);
                            }
                            else if (oldKey.step > 0)
                            {
                                ProgListInit(oldKey);
                                FullKeyProgViewModel.Instance.ProgFlagInit(oldKey);
                            }
                        }
                        else
                        {
                            isThisPageClose = false;
                        }
                        // Whichever path was taken, key-down highlights are cleared and the
                        // full-buffer tip is hidden.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }
        //  右键项菜单
        RelayCommand rightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get
            {
                return rightMenuOpen;
            }
            set
            {
                rightMenuOpen = value;
            }
        }
        /// <summary>
        /// Opens the delay menu only when a recording exists and none is in progress. TotalDelay is
        /// reset to "30" each time.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "30";
                IsRightOpen = true;
            }
        }

        //  记录鼠标键值
        RelayCommand progMouseCmd = null;
        public RelayCommand ProgMouseCmd
        {
            get
            {
                return progMouseCmd;
            }
            set
            {
                progMouseCmd = value;
            }
        }
        /// <summary>
        /// Expects a parameter of the form "state,row", for example "1,4" for a press of button
        /// code 4; non-numeric parts make Convert.ToByte throw. It queues a type-1 entry,
        /// timestamped by progTim.GetDelay(), into the hook's mouse FIFO. The worker thread later
        /// hands row to MouseProgListAdd as the button code. Without a hook, that is when not
        /// recording, the click is ignored.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] tmp = parameter.ToString().Split(',');
                byte state = Convert.ToByte(tmp[0]);
                byte row = Convert.ToByte(tmp[1]);
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                // The write index wraps to 0 at MAX_PROG_STEP, making the FIFO a ring that the
                // worker reads up to writeAddr.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        //  Load Event
        public override void LoadedCmd_Execute(object parameter)
        {
            // The array is made once. Every Grid child must be a ProgKeyboardButton with AppCol
            // from 0 to 2; otherwise the foreach cast or the index throws.
            if (btnSet == null)
            {
                btnSet = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton button in ((Grid)parameter).Children)
            {
                btnSet[(int)button.AppCol] = button;
            }
            IsTipShow = false;
            //  页面初始化
            PageCmd.Execute("OPEN");
        }
        //  Unload Event
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stops an active recording, or does nothing if none is running. When CLOSE has set
            // isThisPageClose, the setter skips reloading the rows.
            IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }
            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
        }
        //	按钮响应
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "open" selects OPEN. A string that matches no member
            // throws.
            switch ((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true))
            {
                case ProgModePageCmd.OPEN:
                    // Stops any recording left running before the key's stored macro is loaded.
                    IsRecording = false;
                    isThisPageClose = false;
                    // Takes the stored macro of the key at curPhyRow, curPhyCol through Clone.
                    // SaveProg edits oldKey's roll fields before putting it back into the table.
                    oldKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow,  FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    // With tmpKey null, a SAVE made without a new recording falls back to oldKey.
                    tmpKey = null;
                    if (oldKey.step > 0)
                    {
                        ProgListInit(oldKey);
                        IsRoll = oldKey.isRoll;
                        RollDelay = oldKey.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(oldKey);
                    }
                    // The worker thread is created on the first OPEN and kept for later opens.
                    if (hookThread == null)
                    {
                        HookThreadStart();
                    }
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    SaveProg();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    isThisPageClose = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    // Row 0 gets the text from EncDec._XorB80(EncDec.ByteArray5), and every later
                    // row gets TotalDelay. With 4 rows and TotalDelay "50", rows 1 to 3 show "50".
                    if (ProgList.Count > 0)
                    {
                       ProgList[0].Interval = EncDec._XorB80(EncDec.ByteArray5);
                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;
                case ProgModePageCmd.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
            }
        }
        /// <summary>
        /// Handles one hook keyboard event on the UI dispatcher. Invoke blocks the worker thread
        /// until this returns. time is stored as recorded, and CalcTimeInterval turns it into a gap
        /// when recording stops.
        /// </summary>
        void KeyboardProgListAdd(UInt32 time, Int32 wParam, Int32 vkCode, bool isMouse)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only the low 8 bits select the table entry, so 0x141 uses entry 0x41. Codes
                // beyond the table are ignored, and so is a value of 255 in either column.
                if ((vkCode & 0xff) >= KeyList.VK_TO_INDEX.GetLength(0))
                    return;
                byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                if (row == 255 || col == 255)
                    return;

                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                {
                    // EnterDetected receives row and col by ref. The flags and the recorded
                    // position below use whatever it leaves in them.
                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    // A press is recorded only if the key is not already held by either source, so
                    // repeated down messages from a held key add no step. Holding A yields down,
                    // down, down, and only the first adds a status-1 step. Once 360 steps exist,
                    // downCnt still counts the press but no step is added and the tip shows.
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        tmpKey.downCnt++;
                        if (tmpKey.step < 360)
                        {
                            tmpKey.interval[tmpKey.step] = time;
                            tmpKey.type[tmpKey.step] = 0;
                            tmpKey.keyRow[tmpKey.step] = row;
                            tmpKey.keyCol[tmpKey.step] = col;
                            tmpKey.status[tmpKey.step] = 1;
                            tmpKey.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // The flag for this source is set even for repeats, so the later release can
                    // tell whether the other source still holds the key.
                    if (isMouse)
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                    }
                    else
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                    }
                }
                else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                {
                    KeyList.EnterDetected(vkCode, ref row, ref col);
                    // A release clears this source's flag and is recorded only when the other
                    // source no longer holds the key. A key held by both keyboard and mouse
                    // therefore yields one down and one up. upCnt is counted even when the buffer
                    // is full, which keeps downCnt and upCnt comparable.
                    if (isMouse)
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                            return;
                    }
                    else
                    {
                        FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            return;
                    }
                    tmpKey.upCnt++;
                    if (tmpKey.step < 360)
                    {
                        tmpKey.interval[tmpKey.step] = time;
                        tmpKey.type[tmpKey.step] = 0;
                        tmpKey.keyRow[tmpKey.step] = row;
                        tmpKey.keyCol[tmpKey.step] = col;
                        tmpKey.status[tmpKey.step] = 0;
                        tmpKey.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Applies the same press and release rules to entries from clickKeyboardFIFO, where row
        /// and col arrive directly. state 1 is a press and any other value is a release. These
        /// events share the per-key flags with physical keys through IsMouseDown.
        /// </summary>
        void KeyboardClickListAdd(UInt32 time, Byte state, Byte row, Byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        tmpKey.downCnt++;
                        if (tmpKey.step < 360)
                        {
                            tmpKey.interval[tmpKey.step] = time;
                            tmpKey.keyRow[tmpKey.step] = row;
                            tmpKey.keyCol[tmpKey.step] = col;
                            tmpKey.status[tmpKey.step] = 1;
                            tmpKey.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                        return;
                    tmpKey.upCnt++;
                    if (tmpKey.step < 360)
                    {
                        tmpKey.interval[tmpKey.step] = time;
                        tmpKey.keyRow[tmpKey.step] = row;
                        tmpKey.keyCol[tmpKey.step] = col;
                        tmpKey.status[tmpKey.step] = 0;
                        tmpKey.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }
        /// <summary>
        /// The step is written on the worker thread before the dispatcher call; only the button
        /// highlight runs on the UI thread. key &gt;&gt; 1 picks the button: codes 0 and 1 light
        /// btnSet[0], 2 and 3 btnSet[1], 4 and 5 btnSet[2]. Mouse steps are not counted in downCnt
        /// or upCnt.
        /// </summary>
        void MouseProgListAdd(uint time, int state, int key)
        {
            if (tmpKey.step < 360)
            {
                tmpKey.interval[tmpKey.step] = time;
                tmpKey.type[tmpKey.step] = 1;
                tmpKey.mouseButton[tmpKey.step] = (byte)key;
                tmpKey.status[tmpKey.step] = (byte)state;
                tmpKey.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((byte)state == 1)
                {
                    btnSet[(byte)key >> 1].IsMouseDown = true;
                }
                else
                {
                    btnSet[(byte)key >> 1].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// Rebuilds ProgList with one ProgStep per step of prog, in order. Callers check step &gt;
        /// 0 first; a macro with zero steps throws with a message from EncDec.
        /// </summary>
        void ProgListInit(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ProgStep(prog, i));
                }

            }
            else
            {
                throw new Exception(EncDec._XorB80(EncDec.ByteArray8));
            }
        }

        /// <summary>
        /// Turns the absolute times in interval[] into gaps in place. It runs only when recording
        /// stops with a recording that is kept.
        /// </summary>
        void CalcTimeInterval()
        {
            //  计算键时间间隔
            for (int i = tmpKey.step - 1; i > 0; i--)
            {
                // Walk backwards so each subtraction still sees the earlier absolute time. Index
                // 0 is left as recorded. Example: times [10, 40, 100, 180] become [10, 30,
                // 60, 80].
                tmpKey.interval[i] -= tmpKey.interval[i - 1];
            }
        }

        //  发送宏数据
        /// <summary>
        ///  发送宏数据函数
        /// </summary>
        /// <param name="prog_key"></param>
        /// <param name="phy_row">物理行</param>
        /// <param name="phy_col">物理列</param>
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            //  单个设置
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            // Byte 1 = 0x03, after the 0x08 just above, marks the header frame. Its other bytes
            // are: 4-5 the total steps of all keys, 2 the frame count 1, 6 the physical row and 7
            // the column, 8 the lock attribute, 9-10 this macro's steps, 11 the roll flag, and
            // 13-14 the roll delay, all little-endian. conn_index must not be -1; SaveProg checks
            // this before calling.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03;
            // SaveProg has already stored this macro in fullKeyProg, so the total includes it. 300
            // total steps give byte 4 = 0x2C and byte 5 = 0x01.
            ushort total_step = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)total_step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(total_step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;  //  frame_total
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // power and attr
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | 1);
            // Step count and roll fields are written only for a non-empty macro. SaveProg calls
            // this only with step > 0.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }
            // Each frame takes one row of the 512-row send buffer, and the index wraps to 0 after
            // row 511.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            int frame_total, frame_last;
            // Dividing by 1 gives one step per frame: frame_total equals step and frame_last is 1.
            // A 5-step macro goes out as frames 0 to 4, each holding one step.
            if (prog_key.step % 1 == 0)
            {
                frame_total = prog_key.step / 1;
                frame_last = 1;
            }
            else
            {
                frame_total = prog_key.step / 1 + 1;
                frame_last = prog_key.step % 1;
            }
            //  宏数据传输
            for (int j = 0; j < frame_total; j++)
            {
                // Data frame layout: bytes 0-1 are 0x08 0x04, 2 the command, 3-4 the frame count,
                // 5-6 this frame's index, 7 the steps in the last frame, 8-9 column then row (the
                // reverse of the header's order), and 10-11 the macro's step count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x04;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)frame_total;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(frame_total >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)j;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(j >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)frame_last;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                int setpp;
                // Every frame but the last carries a full frame of steps, and the last carries
                // frame_last. With one step per frame, both are 1.
                if (j != frame_total - 1)
                {
                    setpp = 1;
                }
                else
                {
                    setpp = frame_last;
                }
                for (int i = 0; i < setpp; i++)
                {
                    // Each step takes 8 bytes from offset 12: interval at 12-13, type at 16, key
                    // column or mouse button at 17, key row at 18 for key steps, and status at 19.
                    // index = j + i picks the step, which with one step per frame is step j. Only
                    // the low 16 bits of the interval are sent.
                    int index = j + i;
                    int offset = i * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = (byte)prog_key.interval[index];                      //  间隔时间
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = (byte)(prog_key.interval[index] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + offset] = prog_key.type[index];                         //  类型
                    if (prog_key.type[index] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = prog_key.keyCol[index];          //  虚拟列
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = prog_key.keyRow[index];          //  虚拟行
                    }
                    else if (prog_key.type[index] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = prog_key.mouseButton[index];          //  鼠标按键
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = prog_key.status[index];                   //  键值状态
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        //  保存宏
        void SaveProg()
        {
            // Nothing is saved without a selected connection.
            if (NavigationViewModel.Instance.conn_index == -1)
                return;
            // EnabledLevel is lowered on entry. It is raised back only when nothing was sent and
            // it is below 0; after a successful send it stays lowered.
            MainWindowViewModel.Instance.EnabledLevel--;
            ProgKey prog_key = null;
            // A new, balanced recording takes priority over the stored macro. Its roll delay is
            // always raised to at least 1 and stored, so RollDelay 0 becomes 1. For the stored
            // macro, the delay is updated only when roll is on.
            if (tmpKey != null && tmpKey.step > 0 && tmpKey.downCnt <= tmpKey.upCnt)
            {
                tmpKey.isRoll = IsRoll;
                if (RollDelay < 1)
                {
                    RollDelay = 1;
                }
                tmpKey.rollDelay = RollDelay;
                prog_key = tmpKey;
            }
            else if (oldKey != null && oldKey.step > 0)
            {
                oldKey.isRoll = IsRoll;
                if (IsRoll == 1)
                {
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    oldKey.rollDelay = RollDelay;
                }
                prog_key = oldKey;
            }
            bool isBack = false;
            if(prog_key != null && prog_key.step > 0)
            {
                // Saves the key's current mode and macro, then puts the new macro in with mode 1.
                // UpdateAllStep can then count the new macro, and the revert below can restore the
                // saved values.
                byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog_key;
                // The total steps of all keys, including this one, may not exceed 360. If it does,
                // this key gets its previous mode and macro back and a message is shown instead of
                // sending.
                if (FullKeyProgViewModel.Instance.UpdateAllStep() > 360)
                {
                    isBack = true;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                    FullKeyProgViewModel.Instance.UpdateAllStep();
                    MessageBox.Show(EncDec._XorB80(EncDec.ByteArray9), EncDec._XorB80(EncDec.ByteArray10));
                }
                else
                {
                   // Key_ModReset and Key_MediaReset run on this key before the data is queued,
                   // and ReloadKey runs after it. PROG_SINGE_SET goes into byte 2 of each data
                   // frame.
                   FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    SendProgData(prog_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                    FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                }
            }
            else
            {
                // With no macro to save, this path counts as going back, so EnabledLevel can be
                // restored below.
                isBack = true;
            }
            //  按键宏编辑返回更改按键类型
            if(isBack && MainWindowViewModel.Instance.EnabledLevel < 0)
            {
                MainWindowViewModel.Instance.EnabledLevel++;
            }
        }

        /// <summary>
        /// The event starts reset, so the thread waits until recording starts. The thread runs at
        /// highest priority.
        /// </summary>
        void HookThreadStart()
        {
            hookWEvent = new ManualResetEvent(false);
            hookThread = new Thread(HookHander);
            hookThread.Priority = ThreadPriority.Highest;
            hookThread.Start();
        }

        /// <summary>
        /// Blocks on hookWEvent while not recording. Each pass takes at most one entry from each of
        /// the three FIFOs, so keyboard, on-screen key and mouse events are handled in alternation.
        /// It sleeps 1 ms only when all three FIFOs are empty.
        /// </summary>
        void HookHander()
        {
            while (true)
            {
                hookWEvent.WaitOne();
                // The local copy keeps this pass on one Hook even if IsRecording sets the field to
                // null in the meantime.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type-0 entries are keyboard events: delay is passed as the time and hwnd
                        // as the key code.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            KeyboardProgListAdd(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        // The read index advances only after the handler returns. Since
                        // KeyboardProgListAdd uses Dispatcher.Invoke, its UI work is finished by
                        // then.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        KeyboardClickListAdd(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The entry's row field is passed as the mouse button code, matching what
                        // ProgMouseCmd_Execute wrote.
                        MouseProgListAdd(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Sleeping only when all three FIFOs are empty lets a burst of events drain
                    // without pauses.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

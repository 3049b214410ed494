/*
 * Records a keyboard-and-mouse macro for the selected key and sends it to the connected device
 * over HID. The OPEN command loads the key's stored macro into oriProg and shows it. Setting
 * IsRecording to true creates a Hook and releases a highest-priority worker thread. That thread
 * drains the hook's three ring buffers and appends timed down/up steps to curProg, mostly through
 * the UI dispatcher. Setting IsRecording to false stops the hook, turns recorded delays into gaps,
 * and shows either the new steps or the stored macro. Saving picks curProg or oriProg, checks the
 * all-keys step total, then writes a header packet and chunked step packets into the device send
 * buffer.
 */
using RenraDex.Keyboard.Class;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Threading;
using RenraDex.Common;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.LT67
{
    public class ProgModeViewModel : ViewModelBase
    {
        #region 操作关键字
        static ProgModeViewModel _Instance = null;
        public static ProgModeViewModel Instance
        {
            get
            {
                // The instance is built on first read. Assigning null through the setter makes the
                // next read build a fresh one, with its own worker thread once OPEN runs.
                if (_Instance == null)
                {
                    _Instance = new ProgModeViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }
        #endregion

        /// <summary>
        /// Non-null only while recording: it is created when IsRecording turns true and cleared
        /// when it turns false. The worker thread and ProgMouseCmd_Execute both test it for null
        /// before touching its FIFOs.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Holds the Clone() of the selected key's stored macro, taken by OPEN. It is shown again
        /// when a recording yields nothing usable, and ProgSave falls back to it.
        /// </summary>
        ProgKey oriProg;
        /// <summary>
        /// The macro being recorded. A new ProgKey sized by MCU.MAX_PROG_STEP replaces it each time
        /// recording starts, and OPEN sets it to null, which is why ProgSave tests it for null.
        /// </summary>
        ProgKey curProg;
        /// <summary>
        /// Set by CLOSE so that the next stop of recording skips rebuilding the list and key flags.
        /// The stop branch clears it again.
        /// </summary>
        bool IsThisClose = false;

        public ProgModeViewModel()
        {
            // The commands are bound here, so RightMenuOpen and ProgMouseCmd are usable as soon as
            // the instance exists.
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        #region 绑定的属性
        private ObservableCollection<ProgStep> _ProgList;

        public ObservableCollection<ProgStep> ProgList
        {
            get { return _ProgList; }
            set
            {
                _ProgList = value;
                RaisePropertyChanged("ProgList");
            }
        }

        bool _IsMouseHookStop = false;

        public bool IsMouseHookStop
        {
            get { return _IsMouseHookStop; }
            set { _IsMouseHookStop = value; }
        }


        byte _IsRoll = 0;

        public byte IsRoll
        {
            get { return _IsRoll; }
            set
            {
                _IsRoll = value;
                // Turning roll mode on while the delay is zero restores the default of 30, so roll
                // mode does not start with a zero delay.
                if (_IsRoll == MCU.IS_ROLL_MODE_TICK && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                RaisePropertyChanged("IsRoll");
            }
        }

        byte _IsComboMode = MCU.PROG_SEPERATE_MODE;
        public byte IsComboMode
        {
            get
            {
                return _IsComboMode;
            }
            set
            {
                _IsComboMode = value;
                RaisePropertyChanged("IsComboMode");
            }
        }

        ushort _RollDelay = 30;
        public ushort RollDelay
        {
            get { return _RollDelay; }
            set
            {
                // There is no range check here. ProgSave clamps the value to
                // MCU.PROG_ROLL_MIN..PROG_ROLL_MAX before storing it in a macro.
                _RollDelay = Convert.ToUInt16(value);
                RaisePropertyChanged("RollDelay");
            }
        }
        #endregion


        #region 非绑定的属性
        private bool _IsRightOpen = false;
        public bool IsRightOpen
        {
            get { return _IsRightOpen; }
            set
            {
                _IsRightOpen = value;
                RaisePropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Holds the text typed in the right-click menu. APPLY_DELAY copies it into every step
        /// except the first.
        /// </summary>
        string _TotalDelay = "";
        public string TotalDelay
        {
            get { return _TotalDelay; }
            set
            {
                _TotalDelay = value;
                RaisePropertyChanged("TotalDelay");
            }
        }

        private bool _IsTipShow = false; //【XX键宏录制】的文字
        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set
            {
                _IsTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }

        private bool _ProgFullTipShow = false;
        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set
            {
                _ProgFullTipShow = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
        }

        private bool _IsRecording = false;
        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                // Only a real change does any work, so repeated false assignments (from OPEN and
                // Unloaded) do not stop the hook or message the device twice.
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording == true)
                    {
                        // Starting a recording discards the listed steps and the key highlight
                        // flags, so the new macro begins empty.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();

                        curProg = new ProgKey((ushort)MCU.MAX_PROG_STEP);

                        // The device is told about the hook only when a connection index is valid
                        // and its HID device exists.
                        if (NavigationViewModel.Instance.conn_index != InfoParse.INVALID_CONN_INDEX &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // The hook is assigned before the event is set, so the released worker
                        // sees a non-null hook. The event is created by GUITask_Init during OPEN,
                        // so OPEN must run before recording starts.
                        hook = new Hook(HookMode.KB);
                        MouseHookModeChange.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The event is reset first, which parks the worker before the hook is
                            // cleared. The worker also reads this.hook into a local, so a pass
                            // already in progress keeps its reference.
                            MouseHookModeChange.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        if (NavigationViewModel.Instance.conn_index != InfoParse.INVALID_CONN_INDEX &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        if (IsThisClose == false)
                        {
                            // The recording is accepted only if it has steps and every recorded
                            // press has a release. For example, A down then A up gives downCnt 1
                            // and upCnt 1, so it is accepted. Stopping while B is still held gives
                            // 2 and 1, so the stored macro is shown instead.
                            if (curProg.step > 0 && curProg.downCnt <= curProg.upCnt)
                            {
                                // ProcessCurProg must run before display and before ProgSave uses
                                // curProg, so both see gaps rather than raw delays.
                                ProcessCurProg();
                                RefreshViewFromKeyProg(curProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(curProg);
                            }
                            else if (oriProg.step > 0)
                            {
                                RefreshViewFromKeyProg(oriProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(oriProg);
                            }
                        }
                        else
                        {
                            IsThisClose = false;
                        }

                        // Key-down highlights and the "macro full" tip are cleared whichever
                        // branch ran above.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }


                    RaisePropertyChanged("IsRecording");
                }
            }
        }
        #endregion

        #region 右键菜单逻辑
        private RelayCommand _RightMenuOpen;

        public RelayCommand RightMenuOpen
        {
            get { return _RightMenuOpen; }
            set { _RightMenuOpen = value; }
        }
        public void RightMenuOpen_Execute(object parameter)
        {
            // The delay menu opens only when there are steps to edit and nothing is being
            // recorded. TotalDelay starts empty each time.
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "";
                IsRightOpen = true;
            }
        }
        #endregion

        #region 鼠标事件结构
        private RelayCommand _ProgMouseCmd;

        public RelayCommand ProgMouseCmd
        {
            get { return _ProgMouseCmd; }
            set { _ProgMouseCmd = value; }
        }
        public void ProgMouseCmd_Execute(object parameter)
        {
            // With no hook (not recording), the click is ignored.
            if (hook!=null)
            {
                // The parameter is a "state,row" string, for example "1,2" gives state 1 and row
                // 2. A missing part or a non-numeric part throws from the indexing or from
                // Convert.ToByte.
                string[] tempStr = parameter.ToString().Split(',');
                byte state = Convert.ToByte(tempStr[0]);
                byte row = Convert.ToByte(tempStr[1]);
                // The entry is written at writeAddr, and writeAddr then wraps at
                // hook.MAX_PROG_STEP. GUITask_Entry later reads it and passes state and row to
                // MouseMove as d and e.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = MCU.T_CLICK_MOUSE;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr = (hook.clickMouseFIFO.writeAddr + 1) % hook.MAX_PROG_STEP;
            }
        }
        #endregion

        #region 键盘绘制相关
        /// <summary>
        /// Holds three on-screen buttons indexed by their AppCol. MouseMove picks one with the
        /// index e &gt;&gt; 1.
        /// </summary>
        RenraDex.UserControl.ProgKeyboardButton[] progKeyboard;

        public override void LoadedCmd_Execute(object parameter)
        {
            if (progKeyboard == null)
            {
                // Every child of the grid must be a ProgKeyboardButton, or the foreach cast
                // throws. AppCol must be 0 to 2, or the array store throws.
                progKeyboard = new UserControl.ProgKeyboardButton[3];
            }

            Grid pnl = parameter as Grid;
            foreach (RenraDex.UserControl.ProgKeyboardButton button in pnl.Children)
            {
                progKeyboard[button.AppCol] = button;
            }
            IsTipShow = false; //文字会在点开的瞬间，错误的闪一下，这可以修复此问题

            // "Open" is matched case-insensitively to ProgModePageCmd.OPEN by PageCmd_Execute.
            PageCmd.Execute("Open"); //进入时打开数据
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Recording is stopped first so the hook is removed and HOOK_ED_CMD is sent before the
            // view state below is reset.
            IsRecording = false;
            //防止用户进行宏录制后，直接关闭，造成再点开时弹出宏保存对话框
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
            // Roll and combo settings go back to their field defaults. If the next opened key has
            // no macro, these values are what it shows.
            if (IsRoll == MCU.IS_ROLL_MODE_TICK)
            {
                IsRoll = MCU.IS_ROLL_MODE_NOT_USED;
            }
            if (IsComboMode == MCU.PROG_TOGHETHER_MODE)
            {
                IsComboMode = MCU.PROG_SEPERATE_MODE;
            }
        }
        #endregion
        #region 宏录制逻辑
        /// <summary>
        /// 各种按钮的命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case. A string that names no ProgModePageCmd throws
            // ArgumentException, and a non-string parameter throws on the cast.
            ProgModePageCmd pageCmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
            switch (pageCmd)
            {
                case ProgModePageCmd.OPEN:
                    {
                        IsRecording = false;
                        IsThisClose = false;
                        // The macro is taken from the key at curPhyRow/curPhyCol in
                        // NavigationViewModel.Instance.fullKeyProg.
                        oriProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                        curProg = null;
                        // Only a macro with steps is listed and restores roll delay and combo
                        // settings. RefreshViewFromKeyProg would throw on an empty one.
                        if (oriProg.step > 0)
                        {
                            RefreshViewFromKeyProg(oriProg);
                            IsRoll = oriProg.isRoll;
                            RollDelay = oriProg.rollDelay;
                            IsComboMode = oriProg.isComboMode;
                            FullKeyProgViewModel.Instance.ProgFlagInit(oriProg);
                        }

                        // The null check keeps a single worker thread per instance, started on the
                        // first OPEN.
                        if (WorkThread == null)
                        {
                            GUITask_Init();
                        }
                        IsEnabled = true;
                        break;
                    }
                case ProgModePageCmd.SAVE:
                    {
                        ProgSave();
                        break;
                    }

                case ProgModePageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        // This flag makes the next stop of recording skip restoring the list and
                        // flags.
                        IsThisClose = true;
                        break;
                    }
                case ProgModePageCmd.APPLY_DELAY:
                    {
                        if (ProgList.Count > 0)
                        {
                            // The first step gets the fixed text "1" and each later step gets
                            // TotalDelay. For example, three steps with TotalDelay "20" become
                            // "1", "20", "20".
                            ProgList[0].Interval = "1";
                            for (int i = 1; i < ProgList.Count; ++i)
                                ProgList[i].Interval = TotalDelay;
                        }
                        IsRightOpen = false;
                        break;
                    }

                case ProgModePageCmd.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// 组合工作线程
        /// </summary>
        ManualResetEvent MouseHookModeChange;
        /// <summary>
        /// Set once by GUITask_Init. OPEN checks it for null so the thread is started only once.
        /// </summary>
        Thread WorkThread = null;
        
        /// <summary>
        /// Runs on the worker thread. The low byte of hwnd indexes KeyList.VK_TO_INDEX to find a
        /// row and column, and codes beyond the table or mapped to INVALID_VALUE are dropped.
        /// Dispatcher.Invoke blocks until the UI thread has applied the change to curProg and the
        /// key flags.
        /// </summary>
        void EnterDetected(uint delay, int wParam, int hwnd, bool IsMouse)
        {
            if ((hwnd & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = KeyList.VK_TO_INDEX[(hwnd & 0xFF), 0], col = KeyList.VK_TO_INDEX[(hwnd & 0xFF), 1];
                if (((row != KeyList.INVALID_VALUE) && (col != KeyList.INVALID_VALUE)))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                        {
                            // KeyList.EnterDetected may change row and col through its ref
                            // parameters before they are used.
                            KeyList.EnterDetected(hwnd, ref row, ref col);
                            // A step is added only if neither the keyboard nor an on-screen click
                            // already holds the key, so repeated down messages for a held key add
                            // nothing.
                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                            {
                                curProg.downCnt++;
                                // When the table is full, downCnt still counts the press but no
                                // step is stored, and the tip is shown.
                                if (curProg.step < MCU.MAX_PROG_STEP)
                                {
                                    curProg.interval[curProg.step] = delay;
                                    curProg.type[curProg.step] = MCU.T_CLICK_KEY;
                                    curProg.keyRow[curProg.step] = row;
                                    curProg.keyCol[curProg.step] = col;
                                    curProg.status[curProg.step] = MCU.PROG_DOWN;
                                    curProg.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // Records which source holds the key, so the release logic below can
                            // wait for both.
                            if (IsMouse)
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
                            KeyList.EnterDetected(hwnd, ref row, ref col);
                            // The releasing source clears its own flag. If the other source still
                            // holds the key, the method returns without recording an up. For
                            // example, if a key is held by both the keyboard and an on-screen
                            // click, the first release is swallowed and the second records
                            // PROG_UP.
                            if (IsMouse)
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                {
                                    return;
                                }
                            }

                            // upCnt is counted even when the table is full, so the downCnt <=
                            // upCnt check still sees the release.
                            curProg.upCnt++;
                            if (curProg.step < MCU.MAX_PROG_STEP)
                            {
                                curProg.interval[curProg.step] = delay;
                                curProg.type[curProg.step] = MCU.T_CLICK_KEY;
                                curProg.keyRow[curProg.step] = row;
                                curProg.keyCol[curProg.step] = col;
                                curProg.status[curProg.step] = MCU.PROG_UP;
                                curProg.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    }));
                }
            }
        }
        /// <summary>
        /// Handles clickKeyboardFIFO entries, which carry physical row and column directly, so no
        /// VK_TO_INDEX lookup is needed. A state of 0x01 follows the press path and any other value
        /// follows the release path, with the same two-source hold rule as EnterDetected.
        /// </summary>
        void mouseHookHandler(uint delay, byte state, byte phy_row, byte phy_col)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (state == 0x01)
                {
                    if (FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown == false && FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown == false)
                    {
                        curProg.downCnt++;
                        if (curProg.step < MCU.MAX_PROG_STEP)
                        {
                            curProg.interval[curProg.step] = delay;
                            curProg.keyRow[curProg.step] = phy_row;
                            curProg.keyCol[curProg.step] = phy_col;
                            curProg.status[curProg.step] = MCU.PROG_DOWN;
                            curProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown = true;
                }
                else
                {
                    // Clears the click flag. If the keyboard still holds the key, the release is
                    // not recorded yet.
                    FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown = false;
                    if (FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown)
                    {
                        return;
                    }
                    curProg.upCnt++;
                    if (curProg.step < MCU.MAX_PROG_STEP)
                    {
                        curProg.interval[curProg.step] = delay;
                        curProg.keyRow[curProg.step] = phy_row;
                        curProg.keyCol[curProg.step] = phy_col;
                        curProg.status[curProg.step] = MCU.PROG_UP;
                        curProg.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            }));
        }
        /// <summary>
        /// Unlike the key handlers, the step is written to curProg on the calling worker thread,
        /// and only the button highlight goes through the dispatcher. d is stored as the status and
        /// e as the mouse button.
        /// </summary>
        private void MouseMove(uint c, int d, int e)
        {
            if (curProg.step < MCU.MAX_PROG_STEP)
            {
                curProg.interval[curProg.step] = c;
                curProg.type[curProg.step] = MCU.T_CLICK_MOUSE;
                curProg.mouseButton[curProg.step] = (byte)e;
                curProg.status[curProg.step] = (byte)d;
                curProg.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if ((byte)d == 1)
                {
                    // The button index is e >> 1. For example, e of 0 or 1 selects button 0, 2 or
                    // 3 selects button 1, and 4 or 5 selects button 2. Larger values fall outside
                    // the three-element array.
                    progKeyboard[(byte)e >> 1].IsMouseDown = true;
                }
                else
                {
                    progKeyboard[(byte)e >> 1].IsMouseDown = false;
                }
                
            }));
        }
        /// <summary>
        /// Rebuilds ProgList with one ProgStep per step. Callers check step &gt; 0 first because an
        /// empty macro throws here.
        /// </summary>
        void RefreshViewFromKeyProg(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < prog.step; ++i)
                {
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
            {
                throw new Exception("Macro has no steps");
            }
        }
        void ProcessCurProg()
        {
            // Turns recorded delays into gaps between neighbouring steps. It walks from the end so
            // each subtraction still sees its predecessor's unchanged value. The loop stops at i
            // == 1, so entry 0 keeps its value. Example: 5, 40, 90, 150 becomes 5, 35,
            // 50, 60.
            for (int i = curProg.step - 1; i > 0; --i)
            {
                curProg.interval[i] -= curProg.interval[i - 1];
            }
        }
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Needs a valid conn_index and a non-null hidDev. The header packet goes into the
            // send-buffer slot at writeAddr: byte 0 is the length and byte 1 the command.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = MCU.PROG_DATA_LEN; //填充长度 8
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = MCU.CMD_PROG_MODE; //设置宏 3

            // ProgSave stores the new macro on the key before calling here, so this total already
            // includes it.
            ushort total_step = FullKeyProgViewModel.Instance.UpdateAllStep(); //所有键的总宏步数

            // The 16-bit total is split low byte first into bytes 4 and 5. For example, 300 gives
            // 44 and 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(total_step); //总步数，低8位
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(total_step >> 8); //总步数，高8位

            // Byte 2 is always PROG_SINGE_SET in the header, whatever prog_cmd is, and byte 6 and
            // byte 7 hold row and column.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)PROG_CMD.PROG_SINGE_SET; //不管任何情况，都有发此包数据
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // The key's locked value is shifted into the upper nibble and OR-ed with the macro
            // mode. For example, locked 1 gives 0x10 | FULL_KEY_PROG_MODE_MACRO.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | MCU.FULL_KEY_PROG_MODE_MACRO);

            if (prog_key.step > 0)
            {
                // The step count, roll flag, combo mode and roll delay fill bytes 9 to 14, with
                // each 16-bit value stored low byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)(prog_key.step); //步数，低8位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8); //步数，高8位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll; //滚动说明
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode; //组合方式
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(prog_key.rollDelay); //滚动延时，低8位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8); //滚动延时，高8位
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            // The slot is filled before writeAddr moves past it, and the index wraps at
            // USBLib.UsbDevice.HID_BUF_LENGTH.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr + 1) % USBLib.UsbDevice.HID_BUF_LENGTH;

            int loopCount;
            int lastCount;
            // Steps are split into packets of MCU.PROG_ONE_TRANS. If that were 8, 20 steps would
            // give loopCount 3 and lastCount 4, and 16 steps would give 2 and 8. Zero steps give
            // loopCount 0, so no step packets are sent.
            if (prog_key.step % MCU.PROG_ONE_TRANS == 0)
            {
                loopCount = prog_key.step / MCU.PROG_ONE_TRANS;
                lastCount = MCU.PROG_ONE_TRANS;
            }
            else
            {
                loopCount = prog_key.step / MCU.PROG_ONE_TRANS + 1;
                lastCount = prog_key.step % MCU.PROG_ONE_TRANS;
            }

            // Each step packet carries: byte 1 set to 4, byte 2 the prog_cmd, bytes 3-4 the packet
            // count, bytes 5-6 this packet's index, byte 7 the last packet's step count, bytes 8
            // and 9 column then row, and bytes 10-11 the key's step total. Steps start at byte 12.
            for (int i = 0; i < loopCount; i++) //发送包数, 步数除以MCU.PROG_ONE_TRANS
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = MCU.PROG_DATA_LEN; //填充长度 8
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4; //设置宏 4

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)loopCount;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(loopCount >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)lastCount;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step; //低8位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8); //高8位

                int realCnt;
                // Only the final packet carries lastCount steps; all others carry a full
                // PROG_ONE_TRANS.
                if (i == (loopCount - 1))
                {
                    realCnt = lastCount;
                }
                else
                {
                    realCnt = MCU.PROG_ONE_TRANS;
                }

                for (int j = 0; j < realCnt; ++j)
                {
                    // yu is the step's index within the whole macro, and pos is its offset inside
                    // this packet at MCU.ONE_STEP_BACKUP bytes per step. Only the low 16 bits of
                    // interval are sent, in bytes 12-13 of each step.
                    int yu = i * MCU.PROG_ONE_TRANS + j;
                    int pos = j * MCU.ONE_STEP_BACKUP;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + pos] = (byte)prog_key.interval[yu];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + pos] = (byte)(prog_key.interval[yu] >> 8);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + pos] = prog_key.type[yu];
                    // Key steps put column and row at offsets 17 and 18. Mouse steps put only the
                    // button at 17. Status always goes to offset 19.
                    if (prog_key.type[yu] == MCU.T_CLICK_KEY)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + pos] = prog_key.keyCol[yu];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + pos] = prog_key.keyRow[yu];
                    }
                    else if (prog_key.type[yu] == MCU.T_CLICK_MOUSE)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + pos] = prog_key.mouseButton[yu];
                        //鼠标每行只占4个字节，第5个字节无实际用处，相反会影响接收机的判断
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + pos] = prog_key.status[yu];
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr = (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr + 1) % USBLib.UsbDevice.HID_BUF_LENGTH;
            }
        }

        void ProgSave()
        {
            // Saving does nothing without a valid connection index.
            if (NavigationViewModel.Instance.conn_index != InfoParse.INVALID_CONN_INDEX)
            {
                // EnabledLevel is lowered before the save. Below, it is raised back only when the
                // save fails and the level is negative, so a successful send leaves it lowered.
                MainWindowViewModel.Instance.EnabledLevel--;
                {
                    ProgKey prog = null;
                    // The new recording is used when it has balanced presses. Otherwise the stored
                    // macro is used with the current roll and combo settings. Roll delay is
                    // clamped and stored for the recording in every case, but for the stored macro
                    // only in tick roll mode.
                    if (curProg != null && curProg.step > 0 && curProg.downCnt <= curProg.upCnt)
                    {
                        curProg.isRoll = IsRoll;
                        curProg.isComboMode = IsComboMode;
                        if (RollDelay < MCU.PROG_ROLL_MIN)
                        {
                            RollDelay = MCU.PROG_ROLL_MIN;
                        }
                        if (RollDelay > MCU.PROG_ROLL_MAX)
                        {
                            RollDelay = MCU.PROG_ROLL_MAX;
                        }
                        curProg.rollDelay = RollDelay;
                        prog = curProg;
                    }
                    else if (oriProg != null && oriProg.step > 0)
                    {
                        oriProg.isRoll = IsRoll;
                        oriProg.isComboMode = IsComboMode;
                        if (IsRoll == MCU.IS_ROLL_MODE_TICK)
                        {
                            if (RollDelay < MCU.PROG_ROLL_MIN)
                            {
                                RollDelay = MCU.PROG_ROLL_MIN;
                            }
                            if (RollDelay > MCU.PROG_ROLL_MAX)
                            {
                                RollDelay = MCU.PROG_ROLL_MAX;
                            }
                            oriProg.rollDelay = RollDelay;
                        }
                        prog = oriProg;
                    }

                    bool bErrStep = false;
                    if (prog != null && prog.step > 0)
                    {
                        // The key's previous mode and macro are kept so they can be put back if
                        // the total step check fails.
                        byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                        ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = MCU.FULL_KEY_PROG_MODE_MACRO; /* 选中 */
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog;
                        // The limit applies to the sum of all keys' steps. If it is exceeded, the
                        // key gets its previous mode and macro back instead of being sent, so the
                        // device never receives an over-long table.
                        if (FullKeyProgViewModel.Instance.UpdateAllStep() > MCU.MAX_PROG_STEP)
                        {
                            bErrStep = true;
                            NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                            NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                            FullKeyProgViewModel.Instance.UpdateAllStep();
                            System.Windows.MessageBox.Show("宏步数过长！请减少步数重新设置宏。", "宏操作失败");
                        }
                        else
                        {
                            // On success the key's modifier and media settings are reset before
                            // the macro is sent, and the key view is reloaded afterwards.
                            FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                            FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                            SendProgData(prog, FullKeyProgViewModel.Instance.curPhyRow, 
                                FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                            FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        }
                    }
                    else
                    {
                        // Having nothing to save counts as a failure for the EnabledLevel restore
                        // below.
                        bErrStep = true;
                    }

                    if (bErrStep && MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }

        void GUITask_Init()
        {
            // The event starts unsignalled, so the new thread blocks until a recording sets it.
            MouseHookModeChange = new ManualResetEvent(false);
            WorkThread = new Thread(GUITask_Entry);
            WorkThread.Priority = ThreadPriority.Highest;
            WorkThread.Start();
        }

        /// <summary>
        /// Loops for the life of the thread. Each pass waits on the event, which blocks whenever
        /// recording is off, then takes at most one entry from each of the three FIFOs, so they are
        /// handled in turn. A FIFO is empty when readAddr equals writeAddr.
        /// </summary>
        void GUITask_Entry()
        {
            while (true)
            {
                MouseHookModeChange.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Keyboard entries go to EnterDetected with IsMouse false.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == MCU.T_CLICK_KEY)
                        {
                            EnterDetected(
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                                false);
                        }
                        else
                        {
                            while (true)
                            {
                                //Debug模式抓异常，便于调试
                            }
                        }
                        // Read pointers wrap at hook.MAX_PROG_STEP, the same modulus the writers
                        // use.
                        hook.hookFIFO.readAddr = (hook.hookFIFO.readAddr + 1) % hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // On-screen key clicks from clickKeyboardFIFO go to mouseHookHandler with
                        // their physical row and column.
                        mouseHookHandler(
                               hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                               hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                               hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                               hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col
                           );
                        hook.clickKeyboardFIFO.readAddr = (hook.clickKeyboardFIFO.readAddr + 1) % hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // These entries come from ProgMouseCmd_Execute. Their state and row become
                        // MouseMove's d and e.
                        MouseMove(
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row
                        ); 
                        hook.clickMouseFIFO.readAddr = (hook.clickMouseFIFO.readAddr + 1) % hook.MAX_PROG_STEP;
                    }
                    // The thread sleeps 1 ms only when all three FIFOs are empty. While any entry
                    // is waiting, it loops without pausing.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr)
                    {
                        if (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr)
                        {
                            if (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                            {
                                Thread.Sleep(1);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}

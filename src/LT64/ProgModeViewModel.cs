/*
 * Records keyboard and mouse input into a macro for the currently selected key, shows it as a list
 * of steps, and sends it to the connected keyboard over HID. Turning IsRecording on opens a Hook
 * and signals a worker thread, PckThread. That thread drains three ring buffers filled by the hook
 * and the on-screen buttons, and appends steps to m_TempProgKey through the ChangeMacroProg
 * overloads and ChangeMacroProgMouseBtn. Turning IsRecording off converts the recorded absolute
 * times to relative ones and fills ProgList. SAVE writes the chosen macro into
 * NavigationViewModel.fullKeyProg, checks the 600-step total across all keys, and frames the data
 * into the device send buffer through SendProgData. PageCmd "OPEN" must run before recording
 * starts, because it creates the event and thread that recording relies on.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using RenraDex.Helpers;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.LT64
{
    public class ProgModeViewModel : ViewModelBase
    {
        // Singleton
        private static ProgModeViewModel m_Instance;
        /// <summary>
        /// Lazily created on the first get. The setter can replace the instance, and the public
        /// constructor can still make others, so Instance is only the shared copy that other view
        /// models reach.
        /// </summary>
        public static ProgModeViewModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ProgModeViewModel();
                }
                return m_Instance;
            }
            set { m_Instance = value; }
        }

        /// <summary>
        /// On-screen mouse buttons, indexed by their AppCol (0 to 2) in LoadedCmd_Execute.
        /// ChangeMacroProgMouseBtn lights one of them while a recorded mouse button is down.
        /// </summary>
        private ProgKeyboardButton[] btnList;
        /// <summary>
        /// The macro of the selected key as it was when the page opened, taken from fullKeyProg
        /// through Clone(). It is shown, and saved, whenever there is no usable fresh recording.
        /// </summary>
        private ProgKey CurProgKey;
        /// <summary>
        /// The macro being recorded, with room for 600 steps. It is created each time recording
        /// starts and is null after OPEN, so the save path checks it for null before use.
        /// </summary>
        private ProgKey m_TempProgKey;
        /// <summary>
        /// Set by CLOSE. The next time IsRecording goes false, the recording is thrown away instead
        /// of loaded into ProgList, and the flag is cleared again.
        /// </summary>
        private bool m_CancelRecording = false;
        /// <summary>
        /// The worker that drains the hook FIFOs. It is created once by the first OPEN and is never
        /// replaced.
        /// </summary>
        private Thread m_PckThread;
        /// <summary>
        /// Manual-reset gate for PckThread. Once Set, it stays signalled, so the thread loops
        /// freely for the whole recording. Reset makes the thread block at its next WaitOne.
        /// </summary>
        private ManualResetEvent MacroProgAutoResetEvent;

        public ProgModeViewModel()
        {
            // ProgList must exist before any setter or command runs, because IsRecording,
            // UnloadedCmd_Execute and RightMenuOpen_Execute read ProgList.Count without a null
            // check.
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        private ObservableCollection<ProgStep> m_ProgList;
        /// <summary>
        /// 所有key的一次按下 一次弹起 的动作序列
        /// </summary>
        public ObservableCollection<ProgStep> ProgList
        {
            get { return m_ProgList; }
            set { m_ProgList = value; OnPropertyChanged("ProgList"); }
        }

        private bool m_IsMouseHookStop = false;
        public bool IsMouseHookStop
        {
            get { return m_IsMouseHookStop; }
            set { m_IsMouseHookStop = value; }
        }

        private byte m_IsRoll = 0x00;
        public byte IsRoll
        {
            get { return m_IsRoll; }
            set
            {
                m_IsRoll = value;
                // Turning rolling on with a zero delay falls back to 30, the field's starting
                // value. A value of 0x01 with RollDelay 0 therefore ends up as RollDelay 30, while
                // other values leave RollDelay untouched.
                if (m_IsRoll == 0x01)
                {
                    if (RollDelay == 0)
                    {
                        RollDelay = 30;
                    }
                }
                OnPropertyChanged("IsRoll");
            }
        }

        private byte m_IsComboMode = 0x01;
        public byte IsComboMode
        {
            get { return m_IsComboMode; }
            set { m_IsComboMode = value; OnPropertyChanged("IsComboMode"); }
        }

        private ushort m_RollDelay = 30;
        public ushort RollDelay
        {
            get { return m_RollDelay; }
            set { m_RollDelay = Convert.ToUInt16(value); OnPropertyChanged("RollDelay"); }
        }

        private bool m_IsRightOpen = false;
        public bool IsRightOpen
        {
            get { return m_IsRightOpen; }
            set
            {
                m_IsRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Text bound to the delay box of the right-hand menu. APPLY_DELAY copies it as is into
        /// every step but the first, and RightMenuOpen_Execute resets it to "0" each time the menu
        /// opens.
        /// </summary>
        private string m_TotalDelay = "0";
        public string TotalDelay
        {
            get { return m_TotalDelay; }
            set { m_TotalDelay = value; OnPropertyChanged("TotalDelay"); }
        }

        private bool m_IsTipShow = false;
        public bool IsTipShow
        {
            get { return m_IsTipShow; }
            set { m_IsTipShow = value; OnPropertyChanged("IsTipShow"); }
        }

        private bool m_ProgFullTipShow = false;
        /// <summary>
        /// 录制的步骤值达到600 结束录制的提醒框
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return m_ProgFullTipShow; }
            set { m_ProgFullTipShow = value; OnPropertyChanged("ProgFullTipShow"); }
        }

        private bool m_IsRecording = false;
        public bool IsRecording
        {
            get { return m_IsRecording; }
            set
            {
                // Acts only on a real change, so setting false while already stopped does nothing.
                // This is why OPEN and UnloadedCmd_Execute can set false freely without loading or
                // clearing anything twice.
                if (m_IsRecording != value)
                {
                    m_IsRecording = value;
                    if (m_IsRecording)
                    {
                        // 清空ProgList
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        // A fresh macro with 600 slots. The ChangeMacroProg overloads and
                        // ChangeMacroProgMouseBtn stop writing at step 600 and show
                        // ProgFullTipShow instead.
                        m_TempProgKey = new ProgKey(600);

                        // The device is told about the hook only when a connection is selected and
                        // its HID device exists. With conn_index at -1, recording still runs
                        // locally.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // 进入录制
                        hook = new Hook(HookMode.KB);
                        // Opens the gate so PckThread starts draining the new hook's FIFOs.
                        // MacroProgAutoResetEvent is created in PckThreadStart, so an OPEN must
                        // already have run at this point.
                        MacroProgAutoResetEvent.Set();
                    }
                    else
                    {
                        // 结束录制
                        if (hook != null)
                        {
                            // The gate is closed before the hook is cleared and dropped, so the
                            // worker pauses at its next WaitOne. The worker holds its own local
                            // copy of hook, so a pass already under way does not meet a null
                            // reference.
                            MacroProgAutoResetEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // A recording counts as usable only when it has steps and every press has
                        // a matching release (downCnt no greater than upCnt). Three downs with two
                        // ups, for example, fall back to CurProgKey.
                        if (!m_CancelRecording)
                        {
                            // 没有取消录制的话 录制窗口关闭隐藏时 把录制的值读到ProgList 并清空ProgFullKey里的IsChecked
                            if (m_TempProgKey.step > 0 && m_TempProgKey.downCnt <= m_TempProgKey.upCnt)
                            {
                                // 如果既存在比较原始的m_TempProgKey(刚开始录制的动作) 又存在相对原始的动作(打开录制之前保存的动作)
                                // 那么就转换temp当前的录制的绝对时间为相对时间 (已按下的时间 - 上一次按下的时间)
                                TransformTime();
                                FillToProgList(m_TempProgKey);
                                FullKeyProgViewModel.Instance.ProgFlagInit(m_TempProgKey);
                            }
                            else
                            {
                                // Falls back to the macro loaded at OPEN, so an empty or
                                // unbalanced recording still leaves the list showing the key's
                                // previous macro if it had one.
                                if (CurProgKey.step > 0)
                                {
                                    FillToProgList(CurProgKey);
                                    FullKeyProgViewModel.Instance.ProgFlagInit(CurProgKey);
                                }
                            }
                        }
                        else
                        {
                            // A cancelled recording is neither shown nor marked on the full
                            // keyboard. Only the flag is consumed, so the next stop behaves
                            // normally.
                            m_CancelRecording = false;
                        }
                        // Runs on every stop, cancelled or not, so no key stays drawn as pressed
                        // and the full-buffer warning is hidden.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        private RelayCommand m_RightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get { return m_RightMenuOpen; }
            set { m_RightMenuOpen = value; }
        }
        /// <summary>
        /// Opens the delay menu only when not recording and when there are steps to change. The
        /// delay text starts at "0" each time.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording)
            {
                if (ProgList.Count > 0)
                {
                    TotalDelay = "0";
                    IsRightOpen = true;
                }
            }
        }

        private RelayCommand m_ProgMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get { return m_ProgMouseCmd; }
            set { m_ProgMouseCmd = value; }
        }
        /// <summary>
        /// Takes "state,button" as two decimal bytes, for example "1,2". It queues one mouse entry
        /// (type 1) with the current delay from the hook timer into clickMouseFIFO, which PckThread
        /// hands to ChangeMacroProgMouseBtn. It does nothing unless recording, which is when hook
        /// is non-null.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] str = parameter.ToString().Split(new char[] { ',' });
                byte state = Convert.ToByte(str[0]);
                byte button = Convert.ToByte(str[1]);
                // The entry is written at writeAddr before the index moves, and the index wraps at
                // MAX_PROG_STEP. The reader sees the entry only after writeAddr passes it.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = button;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        /// <summary>
        /// Expects a Grid whose children are all ProgKeyboardButton with AppCol from 0 to 2. Any
        /// other child type fails the foreach cast. The array is kept across loads, and each load
        /// overwrites its slots.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (btnList == null)
            {
                btnList = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton btn in (parameter as Grid).Children)
            {
                btnList[btn.AppCol] = btn;
            }
            IsTipShow = false;
            // Loading the page always runs the OPEN path, which loads the selected key's macro and
            // starts the worker thread the first time.
            PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Leaving the page stops recording first, so the hook is released and the device gets its
        /// end command. Then the menu, list, roll and combo settings go back to their starting
        /// values (roll 0x00, combo 0x01).
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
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
            if (IsRoll == 0x01)
            {
                IsRoll = 0x00;
            }
            if (IsComboMode == 0x00)
            {
                IsComboMode = 0x01;
            }
        }
        /// <summary>
        /// The string parameter is parsed case-insensitively into ProgModePageCmd. A string
        /// matching no member makes Enum.Parse throw, and a known member without a case falls into
        /// default and does nothing.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            ProgModePageCmd cmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
            switch (cmd)
            {
                case ProgModePageCmd.OPEN:
                    IsRecording = false;
                    m_CancelRecording = false;
                    // Reads the macro of the key chosen on the full keyboard (curPhyRow,
                    // curPhyCol) through Clone(). Roll, delay and combo settings are copied into
                    // the bound properties only when that macro has steps, so an empty key keeps
                    // whatever values they already hold.
                    CurProgKey = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    m_TempProgKey = null;
                    if (CurProgKey.step > 0)
                    {
                        FillToProgList(CurProgKey);
                        IsRoll = CurProgKey.isRoll;
                        RollDelay = CurProgKey.rollDelay;
                        IsComboMode = CurProgKey.isComboMode;
                        FullKeyProgViewModel.Instance.ProgFlagInit(CurProgKey);
                    }
                    // The worker thread is started only once for the life of this instance. Later
                    // OPENs reuse it, and it keeps waiting on the same event.
                    if(m_PckThread == null)
                    {
                        PckThreadStart();
                    }
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    ProgModeSaveToKeyBoard();
                    break;
                case ProgModePageCmd.CLOSE:
                    // Does not stop recording itself. It only marks the recording as cancelled, so
                    // that the next switch of IsRecording to false discards it.
                    IsEnabled = false;
                    m_CancelRecording = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step always gets "4800" and every later step gets TotalDelay.
                        // With TotalDelay "50" and three steps, the intervals become "4800", "50",
                        // "50". The change stays in the ProgStep objects.
                        ProgList[0].Interval = "4800";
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Non-null only while recording. PckThread and ProgMouseCmd_Execute check it before use,
        /// and the IsRecording setter creates and drops it.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// 点原屏幕键盘使得改变按键宏时
        /// </summary>
        private void ChangeMacroProg(uint interval, int wParam, int hwnd, bool is_change)
        {
            // The low byte of hwnd indexes VK_TO_INDEX, which yields a row and a column. An index
            // past the table or a row or column of 0xff means no mapped key, and nothing is
            // recorded.
            if ((hwnd & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row_index = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                byte col_index = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];
                if (row_index != 0xff && col_index != 0xff)
                {
                    // Runs synchronously on the UI thread, so PckThread waits until the step is
                    // stored and the key state is updated. The pkb flags and m_TempProgKey are
                    // thus only changed from one thread here.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                        {
                            KeyList.EnterDetected(hwnd, ref row_index, ref col_index);
                            // A press is stored only if the key was fully up on both sources,
                            // physical (IsKeyDown) and on-screen (IsMouseDown). Held-key repeats
                            // and a second source pressing the same key add no step.
                            if (!FullKeyProgViewModel.Instance.pkb[row_index, col_index].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row_index, col_index].IsMouseDown) // 如果之前按键处于弹起状态
                            {
                                // downCnt grows even once the 600 slots are full, so the balance
                                // check on stop still sees presses that were not stored.
                                m_TempProgKey.downCnt++;
                                if (m_TempProgKey.step < 600)
                                {
                                    m_TempProgKey.interval[m_TempProgKey.step] = interval;
                                    m_TempProgKey.type[m_TempProgKey.step] = 0; // type为0 表示当前interval下面表示的是按键 ； type不为0 表示interval下面表示的是鼠标按键
                                    m_TempProgKey.keyRow[m_TempProgKey.step] = row_index;
                                    m_TempProgKey.keyCol[m_TempProgKey.step] = col_index;
                                    m_TempProgKey.status[m_TempProgKey.step] = 0x01; // 1 按下
                                    m_TempProgKey.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            // is_change chooses which source flag to set. The hook FIFO passes
                            // false and so sets IsKeyDown.
                            if (is_change)
                            {
                                FullKeyProgViewModel.Instance.pkb[row_index, col_index].IsMouseDown = true;
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[row_index, col_index].IsKeyDown = true;
                            }
                        }
                        else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                        {
                            KeyList.EnterDetected(hwnd, ref row_index, ref col_index);
                            // The release clears only this source's flag. If the other source
                            // still holds the key, it returns without a step, so a key pressed by
                            // both sources is recorded as one press and one release.
                            if (is_change)
                            {
                                FullKeyProgViewModel.Instance.pkb[row_index, col_index].IsMouseDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[row_index, col_index].IsKeyDown) return;
                            }
                            else
                            {
                                FullKeyProgViewModel.Instance.pkb[row_index, col_index].IsKeyDown = false;
                                if (FullKeyProgViewModel.Instance.pkb[row_index, col_index].IsMouseDown) return;
                            }
                            m_TempProgKey.upCnt++;
                            if (m_TempProgKey.step < 600)
                            {
                                m_TempProgKey.interval[m_TempProgKey.step] = interval;
                                m_TempProgKey.type[m_TempProgKey.step] = 0;
                                m_TempProgKey.keyRow[m_TempProgKey.step] = row_index;
                                m_TempProgKey.keyCol[m_TempProgKey.step] = col_index;
                                m_TempProgKey.status[m_TempProgKey.step] = 0x00; // 0 弹起
                                m_TempProgKey.step++;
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
        /// The on-screen keyboard version. It gets row and column directly and follows the same
        /// rules as the hook version: a press is stored only from the fully-up state, and a release
        /// is stored only when the physical key is also up. It sets only IsMouseDown.
        /// </summary>
        private void ChangeMacroProg(uint interval, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (state == 1)
                {
                    // State 1 is a press. Any other value is treated as a release.
                    if (!FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown) // 如果之前按键处于弹起状态
                    {
                        m_TempProgKey.downCnt++;
                        if (m_TempProgKey.step < 600)
                        {
                            m_TempProgKey.interval[m_TempProgKey.step] = interval;
                            m_TempProgKey.keyRow[m_TempProgKey.step] = row;
                            m_TempProgKey.keyCol[m_TempProgKey.step] = col;
                            m_TempProgKey.status[m_TempProgKey.step] = 0x01; // 1 按下
                            m_TempProgKey.step++;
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
                    // The physical key still holds the key down, so the release is left to the
                    // hook path and no step or upCnt is added.
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) return;
                    m_TempProgKey.upCnt++;
                    if (m_TempProgKey.step < 600)
                    {
                        m_TempProgKey.interval[m_TempProgKey.step] = interval;
                        m_TempProgKey.keyRow[m_TempProgKey.step] = row;
                        m_TempProgKey.keyCol[m_TempProgKey.step] = col;
                        m_TempProgKey.status[m_TempProgKey.step] = 0x00; // 0 弹起
                        m_TempProgKey.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            }));
        }

        /// <summary>
        /// Stores a mouse step directly on the worker thread, with type 1 and the button number,
        /// before switching to the UI thread for the visual. Mouse steps do not touch downCnt or
        /// upCnt, so they never affect the balance check that decides whether a recording is used.
        /// </summary>
        private void ChangeMacroProgMouseBtn(uint interval, int state, int button)
        {
            if (m_TempProgKey.step < 600)
            {
                m_TempProgKey.interval[m_TempProgKey.step] = interval;
                m_TempProgKey.type[m_TempProgKey.step] = 1;
                m_TempProgKey.mouseButton[m_TempProgKey.step] = (byte)button;
                m_TempProgKey.status[m_TempProgKey.step] = (byte)state;
                m_TempProgKey.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                byte iState = (byte)state;
                byte iButton = (byte)button;
                if (iState == 0x01)
                {
                    // The button number is halved to pick the on-screen button: 2 or 3 light
                    // btnList[1], and 4 or 5 light btnList[2]. A value of 6 or more would index
                    // past the three slots.
                    btnList[iButton >> 1].IsMouseDown = true; // 按下
                }
                else
                {
                    btnList[iButton >> 1].IsMouseDown = false; // 弹起
                }
            }));
        }

        /// <summary>
        /// Rebuilds ProgList with one ProgStep per recorded step, from 0 to step - 1. An empty
        /// macro throws, so callers check step &gt; 0 first.
        /// </summary>
        private void FillToProgList(ProgKey key)
        {
            if (key.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < key.step; i++)
                {
                    ProgList.Add(new ProgStep(key, i));
                }
            }
            else
            {
                throw new Exception("mac_prog.prog.step <= 0");
            }
        }
        /// <summary>
        /// 更改绝对时间(距离最开始的时间)为相对时间(距离上一个的时间)
        /// </summary>
        private void TransformTime()
        {
            // Walks from the last entry down to index 1 so each subtraction still sees its
            // predecessor's absolute time. For intervals 0,100,250,400 the result is
            // 0,100,150,150; entry 0 is left as recorded.
            for (int i = m_TempProgKey.step - 1; i > 0; i--)
            {
                m_TempProgKey.interval[i] = m_TempProgKey.interval[i] - m_TempProgKey.interval[i - 1];
            }
        }
        /// <summary>
        /// Queues one header frame and then one data frame per step into the connected device's
        /// 512-row send ring. It reads conn_index without a check, so it needs a selected
        /// connection, which ProgModeSaveToKeyBoard checks before calling. Multi-byte values are
        /// written low byte first.
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x03; // 第cmd对
            // The total over all keys goes in bytes 4 and 5. A total of 300, for example, is
            // written as 0x2C then 0x01.
            ushort total_step = FullKeyProgViewModel.Instance.UpdateAllStep();// 更新所有键的总步骤数   // 暂时在这里做 会影响性能
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(total_step & 0xff);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((total_step >> 8) & 0xff);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x01; // cmd第一帧的标志 // key = 0x01
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Byte 8 packs the key's locked value into the high nibble with 1 in the low nibble. A
            // locked value of 1 gives 0x11.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | 0x01);
            // The step count, roll, combo and roll delay fields (bytes 9 to 14) are filled only
            // for a macro with steps. Otherwise those bytes of the row are not written.
            if(prog_key.step > 0)
            {
                // 第一帧 key帧 mode key 卡带校验用
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(prog_key.rollDelay >> 0);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }
            // Waits for the device to have room before moving writeAddr past the frame. Advancing
            // first could let the ring run over frames not yet sent.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int times; // cmd数据包的数量
            int remain_step; // cmd数据包的余数
            // With a divisor of 1 the first branch is taken. For 5 steps, times is 5 and
            // remain_step is 1, so each of the 5 data frames carries exactly one step.
            if ((prog_key.step % 1) == 0) // 能够整除 不存在余数
            {
                times = prog_key.step / 1;
                remain_step = 1; // 余数的值（需要发送的）
            }
            else
            {
                times = (prog_key.step / 1) + 1; // cmd数据包的数量
                remain_step = prog_key.step % 1; // cmd数据包的余数
            }
            // Each data frame repeats the command, frame count, frame index, key position and
            // total step count before the step payload, each two-byte field low byte first.
            for (int i = 0; i < times; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x04; // 第cmd对
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)times; // cmd数据包的数量
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(times >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i; // cmd数据包的索引
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)remain_step; // cmd数据包的余数
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step; // 总步骤
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                // Every frame but the last carries 1 step and the last carries remain_step. With
                // the values above, both are 1.
                int count = ((i != times - 1) ? 1 : remain_step);
                for (int j = 0; j < count; j++)
                {
                    int index = i + j;
                    // Each step fills an 8-byte slot starting at byte 12: interval in bytes 12 and
                    // 13, type in byte 16, key column and row or the mouse button in bytes 17 and
                    // 18, and status in byte 19. Only the low 16 bits of the interval are sent, so
                    // 300 becomes 0x2C, 0x01.
                    int offset = j * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = (byte)prog_key.interval[index];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = (byte)(prog_key.interval[index] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + offset] = prog_key.type[index];
                    // Type 0 sends column and row. Type 1 sends the mouse button in byte 17 only.
                    // Any other type sends just interval, type and status.
                    if (prog_key.type[index] == 0) // 键盘
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = prog_key.keyCol[index];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = prog_key.keyRow[index];
                    }
                    else if (prog_key.type[index] == 1) // 鼠标
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = prog_key.mouseButton[index];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = prog_key.status[index];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Saves into the selected key and sends it to the device, but only with a connection. The
        /// fresh recording is used when it exists, has steps and is balanced. Otherwise the macro
        /// loaded at OPEN is used, and with neither, nothing is saved.
        /// </summary>
        private void ProgModeSaveToKeyBoard()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered before any work. Only the paths that save nothing (over
                // the limit, or no macro) raise it back here, and only while it is below 0.
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey prog_key = null;
                if (m_TempProgKey != null && m_TempProgKey.step > 0 && m_TempProgKey.downCnt <= m_TempProgKey.upCnt)
                {
                    m_TempProgKey.isRoll = IsRoll;
                    m_TempProgKey.isComboMode = IsComboMode;
                    // RollDelay is kept within 1 to 6000 for a fresh recording, whether or not
                    // rolling is on. Going through the property also updates the bound view, so 0
                    // becomes 1 and 7000 becomes 6000.
                    if (RollDelay < 1) RollDelay = 1;
                    if (RollDelay > 6000) RollDelay = 6000;
                    m_TempProgKey.rollDelay = RollDelay;
                    prog_key = m_TempProgKey;
                }
                else if (CurProgKey != null && CurProgKey.step > 0)
                {
                    CurProgKey.isRoll = IsRoll;
                    CurProgKey.isComboMode = IsComboMode;
                    // For the macro loaded at OPEN, the roll delay is clamped and stored only when
                    // rolling is on. Otherwise it keeps its previous value.
                    if (IsRoll == 0x01)
                    {
                        if (RollDelay < 1) RollDelay = 1;
                        if (RollDelay > 6000) RollDelay = 6000;
                        CurProgKey.rollDelay = RollDelay;
                    }
                    prog_key = CurProgKey;
                }

                bool isRestore = false;
                if (prog_key != null && prog_key.step > 0)
                {
                    // The old mode and macro are kept so the key can be put back if the new macro
                    // pushes the total over the limit.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 0x01; // 将按键模式设置为宏编辑 之后在界面结束后传入给每个按键
                    // The key is switched to macro mode and given the new macro before
                    // UpdateAllStep, so the total it returns includes this key's new step count.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog_key;
                    ushort totalStep = FullKeyProgViewModel.Instance.UpdateAllStep(); // 保存至本地数据的时候也需要更新下总步骤
                    // The total step count across all keys may not exceed 600. If it does, this
                    // key gets its previous mode and macro back, a message is shown, and nothing
                    // is sent.
                    if (totalStep > 600)
                    {
                        isRestore = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldProg;
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show("编程总步数过多，自动还原按键设置 !", "确认");
                    }
                    else
                    {
                        // Only an accepted macro resets the key's modifier and media settings, is
                        // sent to the keyboard, and is reloaded on the full keyboard view.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        SendProgData(prog_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);// 把按键设置发给键盘
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    isRestore = true;
                }

                // The level is raised back only if it went below zero, so one failed save can
                // lower it at most once.
                if (isRestore && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        /// <summary>
        /// Creates the gate closed, so the new thread blocks at once until recording starts. The
        /// thread runs at the highest priority to keep up with incoming input.
        /// </summary>
        private void PckThreadStart()
        {
            MacroProgAutoResetEvent = new ManualResetEvent(false);
            m_PckThread = new Thread(PckThread);
            m_PckThread.Priority = ThreadPriority.Highest;
            m_PckThread.Start();
        }
        /// <summary>
        /// Endless loop: wait for the gate, then move at most one entry from each FIFO per pass, in
        /// a fixed order of hook, on-screen keyboard, then mouse. It sleeps 1 ms only when all
        /// three are empty, so a backlog is drained without pauses.
        /// </summary>
        private void PckThread()
        {
            while (true)
            {
                MacroProgAutoResetEvent.WaitOne();
                // A local copy of the field, so that the IsRecording setter can set hook to null
                // without breaking a pass already in progress.
                Hook hook = this.hook;
                if(hook != null)
                {
                    if(hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only hook entries of type 0x00 become steps. Other types are skipped,
                        // but the read index still moves past them.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0x00)
                        {
                            ChangeMacroProg(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Entries from the on-screen keyboard carry row and column directly and use
                    // the overload that takes them.
                    if(hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ChangeMacroProg(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Mouse entries store the button in their row field, which is passed on as the
                    // button number.
                    if(hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        ChangeMacroProgMouseBtn(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Sleeps only when every FIFO is empty, checked after the reads of this pass,
                    // so a single waiting entry in any FIFO keeps the loop busy.
                    if(hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && 
                       hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && 
                       hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

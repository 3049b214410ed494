/*
 * Records a sequence of key and mouse steps for one combo key entry, shows it as a list, and sends
 * the result to the connected device. Turning IsRecording on creates a Hook and signals a
 * background thread, HookRecord. That thread drains three ring buffers and passes each entry to
 * CallBK_KeyBoard, CBK_ClickKeyBoard or CBK_ClickMouse, which append steps to CBKProg_TMP. Turning
 * recording off converts the step timestamps to gaps and fills ProgList. SAVE picks the new or the
 * loaded sequence, checks the 600-step budget, updates the shared cbkProg entry at new_cbk_index
 * and writes packets through SendProgData. The per-key held flags in ComboKeyProgViewModel.pkb are
 * shared with that view model, and they decide which presses count as steps.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

namespace RenraDex.Keyboard.U98
{
    public class CBKProgViewModel : ViewModelBase
    {
        static CBKProgViewModel instance;
        /// <summary>
        /// Lazily created shared instance. The setter lets other code replace it, and the public
        /// constructor means separate instances can also exist, each starting its own recording
        /// thread on its first OPEN.
        /// </summary>
        public static CBKProgViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new CBKProgViewModel();
                return instance;
            }

            set
            {
                instance = value;
            }
        }

        public CBKProgViewModel()
        {
            // The list must exist before any setter runs, because IsRecording, ShowProgKey and the
            // page commands all read ProgList.Count.
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        /// <summary>
        /// Bound to the step list. ShowProgKey rebuilds it whole, and APPLY_DELAY edits the
        /// Interval of its items in place.
        /// </summary>
        ObservableCollection<ProgStep> progList;
        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return progList;
            }

            set
            {
                progList = value;

                RaisePropertyChanged("ProgList");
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
                // Switching roll on (value 1) while RollDelay is 0 restores the default of 30. Any
                // other value, or switching roll off, leaves RollDelay unchanged.
                if (isRoll == 1 && RollDelay == 0)
                    RollDelay = 30;
                RaisePropertyChanged("IsRoll");
            }
        }

        /// <summary>
        /// Combo mode starts at 1, and UnloadedCmd_Execute sets it back to 1 whenever it is 0 on
        /// leaving the page.
        /// </summary>
        byte isComboMode = 0x01;
        public byte IsComboMode
        {
            get
            {
                return isComboMode;
            }

            set
            {
                isComboMode = value;

                RaisePropertyChanged("IsComboMode");
            }
        }

        /// <summary>
        /// Default 30. SaveProgram raises any value below 1 to 1 before it stores the delay in a
        /// program.
        /// </summary>
        UInt16 rollDelay = 30;
        public UInt16 RollDelay
        {
            get
            {
                return rollDelay;
            }

            set
            {
                rollDelay = Convert.ToUInt16(value);

                RaisePropertyChanged("RollDelay");
            }
        }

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

                RaisePropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Text typed into the right-click delay menu. APPLY_DELAY copies it unchanged into the
        /// Interval of every step except the first; the text is not checked as a number here.
        /// </summary>
        string totalDelay = "";
        public string TotalDelay
        {
            get
            {
                return totalDelay;
            }

            set
            {
                totalDelay = value;

                RaisePropertyChanged("TotalDelay");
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

                RaisePropertyChanged("IsTipShow");
            }
        }

        /// <summary>
        /// Raised when a recording callback tries to add a step beyond the 600-slot limit, and
        /// cleared when recording stops.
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

                RaisePropertyChanged("ProgFullTipShow");
            }
        }

        bool isRecording = false;
        public bool IsRecording
        {
            get
            {
                return isRecording;
            }

            set
            {
                // The guard makes a repeated assignment of the same value a no-op, so the start or
                // stop work below runs once per actual change.
                if (isRecording != value)
                {
                    isRecording = value;

                    if (isRecording)
                    {
                        //准备开始录制的时候，情况之前录制的记录
                        if (ProgList.Count > 0)
                            ProgList.Clear();

                        // Fresh buffer with 600 slots. The callbacks check step < 600 before each
                        // write and raise ProgFullTipShow instead of writing once it is full.
                        CBKProg_TMP = new ProgKey(600);


                        //通知 USB 要开始录制序列
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            // The start command is sent only when a device is selected and its HID
                            // handle exists. Recording itself goes ahead without a device.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        //开启录制线程

                        hook = new Hook(HookMode.KB);

                        // Setting the event releases HookRecord from WaitOne. recordEvent must
                        // already exist, so the first start has to come after HookThreadRun; the
                        // OPEN command arranges this order.
                        recordEvent.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The event is reset first, so HookRecord blocks after its current
                            // pass. That pass works on its own local copy of hook, so clearing the
                            // field here does not null it under the loop.
                            recordEvent.Reset();                            
                            hook.HookClear();
                            hook = null;
                        }

                        //发送停止录制命令
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            // The stop command is sent under the same connection check as the
                            // start command.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        //是否是主动停止录制
                        if (!thePageisSelected_Close_Open)
                        {
                            // A new recording replaces the list only if it has steps and every
                            // recorded press has a matching release (downCnt <= upCnt). Otherwise
                            // the loaded sequence is shown again. Example: A down, B down, A up
                            // gives 2 downs and 1 up, so the old sequence stays on screen. Both
                            // counters keep rising after the 600-step table is full.
                            if (CBKProg_TMP.step > 0 && CBKProg_TMP.downCnt <= CBKProg_TMP.upCnt)
                            {
                                // ReverseInterval runs only here. CBKProg_TMP therefore holds
                                // absolute timestamps while recording and gaps once this branch
                                // has run. SaveProgram later sends whatever the array holds at
                                // that point.
                                ReverseInterval();
                                ShowProgKey(CBKProg_TMP);
                            }
                            else if (CBKProg.step > 0)
                            {
                                ShowProgKey(CBKProg);
                            }
                        }
                        else
                            thePageisSelected_Close_Open = false;

                        // Runs on every stop, including a stop caused by leaving the page.
                        ComboKeyProgViewModel.Instance.KeyDownClear();

                        ProgFullTipShow = false;
                    }

                    RaisePropertyChanged("IsRecording");

                }
            }
        }

        private RelayCommand rightMenuOpen;

        public RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set { rightMenuOpen = value; }
        }

        public void RightMenuOpen_Execute(object parameter)
        {
            // The menu opens only for a finished, non-empty sequence. TotalDelay is blanked so the
            // delay box starts empty each time the menu opens.
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "";
                IsRightOpen = true;
            }
        }

        private RelayCommand progMouseCmd;

        public RelayCommand ProgMouseCmd
        {
            get { return progMouseCmd; }
            set { progMouseCmd = value; }
        }

        public void ProgMouseCmd_Execute(object parameter)
        {
            // hook is non-null only between start and stop of a recording, so on-screen mouse
            // clicks are queued only while recording.
            if(hook != null)
            {
                // parameter is a "state,row" string from the view; for example "1,2" gives state 1
                // and row 2. A missing field throws IndexOutOfRangeException, and a number above
                // 255 makes Convert.ToByte throw.
                string[] param = parameter.ToString().Split(',');
                byte state = Convert.ToByte(param[0]);
                byte row = Convert.ToByte(param[1]);
                // Fills one slot of the hook's mouse ring buffer, stamped with the hook timer's
                // current delay, then advances writeAddr, wrapping at MAX_PROG_STEP. HookRecord
                // later reads this slot and calls CBK_ClickMouse with it.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        
        public override void LoadedCmd_Execute(object parameter)
        {
            // Three slots, filled by AppCol from the grid's buttons. CBK_ClickMouse addresses them
            // as row >> 1.
            if (progKeyMouseBts == null)
                progKeyMouseBts = new ProgKeyboardButton[3];

            Grid grid = parameter as Grid;
            // The foreach casts each child, so a child that is not a ProgKeyboardButton throws
            // InvalidCastException. An AppCol of 3 or more is out of range for the array.
            foreach (ProgKeyboardButton child in grid.Children)
            {
                progKeyMouseBts[(int)child.AppCol] = child;
            }

            //初始化提示状态
            IsTipShow = false;
            // Every load hides the tip and then passes OPEN to PageCmd, so the program is reloaded
            // each time the page appears.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Leaving the page stops recording first. That stop sends the stop command and, because
        /// CLOSE set thePageisSelected_Close_Open, it skips refreshing the list and clears the
        /// flag. The view is then reset to empty list, roll off and combo mode 1.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            //如果在录制，停止
            IsRecording = false;
            //如果右键菜单打开，关闭
            if (IsRightOpen == true)
                IsRightOpen = false;


            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }

            if(IsRoll == 1)
            {
                IsRoll = 0;
            }

            if(IsComboMode == 0)
            {
                IsComboMode = 1;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command name is parsed case-insensitively, so "open" and "OPEN" both match. An
            // unknown name throws from Enum.Parse.
            switch (((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true)))
            {
                case ProgModePageCmd.OPEN:
                    {
                        // This stop can happen while a CLOSE flag is still set, in which case it
                        // does not redisplay the old recording. The flag is then cleared so that
                        // later stops during this visit refresh the list.
                        IsRecording = false;
                        thePageisSelected_Close_Open = false;

                        //自动开始录制
                        if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG && NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                            CBKProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                        else
                            CBKProg = new ProgKey();

                        // CBKProg is a clone of the stored program when the selected entry is
                        // already in PROG mode with steps, and an empty ProgKey otherwise, so
                        // edits here leave cbkProg alone until SAVE. Dropping the temp buffer
                        // makes SAVE fall back to CBKProg until a new recording exists.
                        CBKProg_TMP = null;
                        if (CBKProg != null && CBKProg.step > 0)
                        {
                            //显示
                            ShowProgKey(CBKProg);
                            // Roll and combo settings are taken from the stored program only when
                            // it has steps; otherwise the current property values stay.
                            IsRoll = CBKProg.isRoll;
                            RollDelay = CBKProg.rollDelay;
                            IsComboMode = CBKProg.isComboMode;
                        }

                        //如果录制线程没有开始运行，立刻运行
                        if (recordThread == null)
                            HookThreadRun();


                        // HookThreadRun runs only on the first OPEN of this instance, and the
                        // thread is reused on later visits. Recording starts on its own only when
                        // nothing was displayed, that is, when the entry had no stored program.
                        IsEnabled = true;
                        if (ProgList.Count == 0)
                            IsRecording = true;
                    }
                    break;
                case ProgModePageCmd.SAVE:
                    {
                        SaveProgram();
                    }
                    break;
                case ProgModePageCmd.CLOSE:
                    {
                        // CLOSE disables the page and marks the next stop as caused by leaving it,
                        // so that stop neither replaces nor redisplays the list.
                        IsEnabled = false;
                        thePageisSelected_Close_Open = true;
                    }
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    {
                        if (ProgList.Count > 0)
                        {
                            // Example: with four steps and TotalDelay "50", the intervals become
                            // "0", "50", "50", "50". An empty list leaves nothing to change, and
                            // the menu still closes.
                            ProgList[0].Interval = "0";
                            for (int i = 1; i < ProgList.Count; i++)
                                ProgList[i].Interval = TotalDelay;
                        }

                        IsRightOpen = false;
                    }
                    break;
                case ProgModePageCmd.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles one keyboard hook entry. The low byte of lParam indexes VK_TO_INDEX, which
        /// yields a row and a column; codes past the table, and entries holding byte.MaxValue in
        /// either field, are ignored. HookRecord passes the entry's hwnd field as lParam, with
        /// isCombKey false.
        /// </summary>
        void CallBK_KeyBoard(UInt32 delay, Int32 wParam, Int32 lParam, bool isCombKey)
        {
            if ((lParam & 0xff) >= KeyList.VK_TO_INDEX.GetLength(0))
                return;

            byte rowActual = KeyList.VK_TO_INDEX[lParam & 0xff, 0],
                    colActual = KeyList.VK_TO_INDEX[lParam & 0xff, 1];
            if (rowActual == byte.MaxValue || colActual == byte.MaxValue)
            { return; }

            switch ((Hook.WParam)wParam)
            {
                case Hook.WParam.WM_KEYDOWN:
                case Hook.WParam.WM_SYSKEYDOWN:
                {
                    // Invoke blocks the recording thread until the UI thread finishes. Steps are
                    // therefore appended one at a time, in buffer order.
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        // A press is recorded only if the key is not already held by either the
                        // keyboard or the on-screen button. Auto-repeat and double sources
                        // therefore add one down step, not many.
                        //从按键列表中查询出其row和col信息
                        KeyList.EnterDetected(lParam, ref rowActual, ref colActual);
                        if (!ComboKeyProgViewModel.Instance.pkb[rowActual, colActual].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[rowActual, colActual].IsMouseDown)
                        {
                            // downCnt rises for each accepted press even when the table is full;
                            // only step and the arrays stop at 600.
                            CBKProg_TMP.downCnt++;
                            if (CBKProg_TMP.step < 600)
                            {
                                CBKProg_TMP.interval[CBKProg_TMP.step] = delay;
                                CBKProg_TMP.type[CBKProg_TMP.step] = 0;
                                CBKProg_TMP.keyRow[CBKProg_TMP.step] = rowActual;
                                CBKProg_TMP.keyCol[CBKProg_TMP.step] = colActual;
                                CBKProg_TMP.status[CBKProg_TMP.step] = 1;
                                CBKProg_TMP.step++;
                            }
                            else
                                ProgFullTipShow = true;
                        }

                        // The flag for the source that pressed is set even when the press was not
                        // recorded. As a result, a key held through both sources yields one down
                        // step, and its up step comes only when the last source lets go.
                        if (isCombKey == true)
                        {
                            ComboKeyProgViewModel.Instance.pkb[rowActual, colActual].IsMouseDown = true;
                        }
                        else
                        {
                            ComboKeyProgViewModel.Instance.pkb[rowActual, colActual].IsKeyDown = true;
                        }

                    });
                }
                break;
                case Hook.WParam.WM_KEYUP:
                case Hook.WParam.WM_SYSKEYUP:
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        //从按键列表中查询出其row和col信息
                        KeyList.EnterDetected(lParam, ref rowActual, ref colActual);

                        // Example: keyboard down (recorded), on-screen down (ignored), keyboard up
                        // (skipped because the button is still held), on-screen up (recorded as
                        // the release).
                        if (isCombKey == true)
                        {
                            ComboKeyProgViewModel.Instance.pkb[rowActual, colActual].IsMouseDown = false;

                            //同时鼠标键的抬起，需要在键盘按键其没有被按下的情况下
                            if (ComboKeyProgViewModel.Instance.pkb[rowActual, colActual].IsKeyDown)
                                return;
                        }
                        else
                        {
                            ComboKeyProgViewModel.Instance.pkb[rowActual, colActual].IsKeyDown = false;
                            //同时鼠标键的抬起，需要在键盘按键其没有被按下的情况下
                            if (ComboKeyProgViewModel.Instance.pkb[rowActual, colActual].IsMouseDown)
                                return;
                        }

                        // upCnt counts only releases that pass the filter above. This keeps it
                        // comparable with downCnt for the balance check when recording stops.
                        CBKProg_TMP.upCnt++;
                        if (CBKProg_TMP.step < 600)
                        {
                            CBKProg_TMP.interval[CBKProg_TMP.step] = delay;
                            CBKProg_TMP.type[CBKProg_TMP.step] = 0;
                            CBKProg_TMP.keyRow[CBKProg_TMP.step] = rowActual;
                            CBKProg_TMP.keyCol[CBKProg_TMP.step] = colActual;
                            CBKProg_TMP.status[CBKProg_TMP.step] = 0;
                            CBKProg_TMP.step++;
                        }
                        else
                            ProgFullTipShow = true;
                    });
                }
                break;
            }
        }

        /// <summary>
        /// Handles a click on an on-screen key, read from clickKeyboardFIFO. It follows the same
        /// held-flag rules as the keyboard path, but row and col come straight from the entry, and
        /// the flag it sets for this source is IsMouseDown.
        /// </summary>
        void CBK_ClickKeyBoard(UInt32 delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                if(state == 1)
                {
                    if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                    {
                        CBKProg_TMP.downCnt++;
                        if (CBKProg_TMP.step < 600)
                        {
                            CBKProg_TMP.interval[CBKProg_TMP.step] = delay;
                            CBKProg_TMP.keyRow[CBKProg_TMP.step] = row;
                            CBKProg_TMP.keyCol[CBKProg_TMP.step] = col;
                            CBKProg_TMP.status[CBKProg_TMP.step] = 1;
                            CBKProg_TMP.step++;
                        }
                        else
                            ProgFullTipShow = true;
                    }

                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;

                    //同时键盘键的抬起，需要在鼠标键其没有被按下的情况下
                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                        return;
                   
                    CBKProg_TMP.upCnt++;
                    if (CBKProg_TMP.step < 600)
                    {
                        CBKProg_TMP.interval[CBKProg_TMP.step] = delay;
                        CBKProg_TMP.keyRow[CBKProg_TMP.step] = row;
                        CBKProg_TMP.keyCol[CBKProg_TMP.step] = col;
                        CBKProg_TMP.status[CBKProg_TMP.step] = 0;
                        CBKProg_TMP.step++;
                    }
                    else
                        ProgFullTipShow = true;
                }
            });
        }

        /// <summary>
        /// Handles a mouse button entry. The step is written on the recording thread before the
        /// dispatcher call, and there is no held-flag filter, so every press and release is
        /// recorded. Mouse steps leave downCnt and upCnt unchanged, so they never affect the
        /// balance check.
        /// </summary>
        void CBK_ClickMouse(UInt32 delay, int state, int row)
        {
            if (CBKProg_TMP.step < 600)
            {
                CBKProg_TMP.interval[CBKProg_TMP.step] = delay;
                CBKProg_TMP.type[CBKProg_TMP.step] = 1;
                CBKProg_TMP.mouseButton[CBKProg_TMP.step] = (byte)row;
                CBKProg_TMP.status[CBKProg_TMP.step] = (byte)state;
                CBKProg_TMP.step++;
            }
            else
                ProgFullTipShow = true;

            Application.Current.Dispatcher.Invoke(delegate
            {
                if ((byte)state == 0x01)
                {
                    // The button index is row >> 1: rows 0 and 1 map to 0, rows 2 and 3 to 1, rows
                    // 4 and 5 to 2. A row above 5 falls outside the three-element array.
                    progKeyMouseBts[(byte)row >> 1].IsMouseDown = true;
                }
                else
                {
                    progKeyMouseBts[(byte)row >> 1].IsMouseDown = false;
                }
            });
        }


        /// <summary>
        /// Turns absolute timestamps into gaps, working from the end so each subtraction still
        /// reads the original earlier value. Entry 0 keeps its recorded value. For
        /// example, 0,120,300,450 becomes 0,120,180,150.
        /// </summary>
        void ReverseInterval()
        {
            for (int i = CBKProg_TMP.step - 1; i > 0; i--)
            {
                CBKProg_TMP.interval[i] = (CBKProg_TMP.interval[i] - CBKProg_TMP.interval[i - 1]);
            }
        }

        /// <summary>
        /// Rebuilds ProgList with one ProgStep for each step from 0 to step - 1. An empty program
        /// throws, so every caller checks step &gt; 0 first.
        /// </summary>
        void ShowProgKey(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                    ProgList.Clear();

                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
                throw new Exception("程序错误： ShowProgKeyList: ProgKey 录制失败，无法显示");
        }
        

        /// <summary>
        /// Writes the entry at index into the device send ring (512 rows, wrapping) as a series of
        /// packets. Two packets carry the six trigger-key values, one carries the entry state and
        /// program settings, and then one packet follows per program step. It assumes conn_index
        /// refers to a connected device with a HID handle.
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            int i, j;
            //录制宏序列的总长度
            UInt16 cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();
            //触发键碼组
            //当开始触发序列的时候，过长的序列组需要分割，保证每一个接受缓冲中的一个数据包为可用的，每个数据包中只含3个键
            for (i = 0; i < 2; i++)
            {
                // Packet i (1 or 2 in byte 2) carries trig_key[i*3] to trig_key[i*3+2], each
                // UInt32 split low byte first into four bytes starting at 8, 12 and 16. Example:
                // for i = 1, trig_key[3] goes to bytes 8-11 and trig_key[5] to bytes 16-19. Bytes
                // 3-4 hold cnt from UpdateCntStep.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(i + 0x01);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;

                for (j = i * 3; j < i * 3 + 3; j++)
                {
                    // j runs from 0 to 5 across both packets, so this check always passes.
                    if (j < 6)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (j - i * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[j];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (j - i * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[j] >> 24);
                    }
                }

                // WaitSendBufRoom is called before writeAddr moves on to the next row. The write
                // index wraps from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            //发送宏是否激活的命令
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            // Status packet, marked 3 in byte 2: key count at byte 5, entry index at 6, active
            // flag at 7 and mode at 8. The step count, roll flag, combo mode and roll delay go
            // into bytes 9-14 only when the program has steps.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0D;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog_key.rollDelay >> 8);
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            //每个数据包发送一个宏序列的键值
            int total, mod;
            // Any integer modulo 1 is 0, so this branch always runs: total equals step and mod is
            // 1, and each packet below carries exactly one step. Example: step 5 gives five
            // packets, i = 0 to 4.
            if (prog_key.step % 1 == 0)
            {
                total = (prog_key.step / 1);
                mod = 1;
            }
            else
            {
                total = (prog_key.step / 1) + 1;
                mod = prog_key.step % 1;
            }

            for (i = 0; i < total; i++)
            {
                // Each step packet repeats a header: cbk_cmd at byte 2, total at 3-4, packet
                // number i at 5-6, mod at 7, entry index at 8 and step count at 10-11, with
                // multi-byte values low byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0E;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)total;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(total >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(i);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)mod;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                //逐一找到每一个宏序列的键值，并发送
                for (j = 0; j < ((i == total - 1) ? mod : 1); j++)
                {
                    // With one step per packet, j is always 0, so p equals i and offset is 0.
                    int p = i + j;
                    int offset = j * 8;

                    // Only the low 16 bits of the UInt32 interval are sent. For example, 70000
                    // (0x11170) goes out as 0x70 then 0x11.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = (byte)prog_key.interval[p];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = (byte)(prog_key.interval[p] >> 8);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + offset] = prog_key.type[p];

                    // Key steps send the column, then the row, at bytes 17-18. Mouse steps send
                    // the button at byte 17. Status goes to byte 19, where recording stores 1 for
                    // a press and 0 for a release.
                    if (prog_key.type[p] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = prog_key.keyCol[p];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = prog_key.keyRow[p];
                    }
                    else if (prog_key.type[p] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = prog_key.mouseButton[p];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = prog_key.status[p];
                }

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Copies the trigger setup from CBKTrigViewModel.cur_cbk into the shared entry at
        /// new_cbk_index and marks the entry active. The array is cloned so later edits to cur_cbk
        /// do not reach the stored entry. Mode comes from cur_cbk and replaces the PROG mode that
        /// SaveProgram set just before. A new recording replaces the stored prog with a copy of
        /// CBKProg_TMP.
        /// </summary>
        void SetTrigData2Driver()
        {
            //因为不知道录制的时候有没有按下Enter键(用来确定录制结果)，所以录制结果先计算出来保存给到临时的变量；当Enter键按下后，相应的值保存。
            //录制完成在发送保存命令的时候，保存到EEPROM
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (UInt32[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = (byte)0x01;//激活使能状态
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            if (CBKProg_TMP != null && CBKProg_TMP.step > 0)
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = CBKProg_TMP.Clone();

        }   

        /// <summary>
        /// Saves only while a device is selected. It lowers MainWindowViewModel.EnabledLevel on
        /// entry and raises it again only when nothing was sent and the level is below zero.
        /// </summary>
        void SaveProgram()
        {
            //连接真成继续下面的事情
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey prog = null;
                // A new recording takes priority over the loaded program, and its roll delay is
                // always clamped to at least 1. The loaded program's delay is clamped and updated
                // only when roll is on; with roll off it keeps its stored delay.
                if (CBKProg_TMP != null && CBKProg_TMP.step > 0)
                {
                    CBKProg_TMP.isRoll = IsRoll;
                    CBKProg_TMP.isComboMode = IsComboMode;
                    if (RollDelay < 1)
                        RollDelay = 1;
                    CBKProg_TMP.rollDelay = RollDelay;
                    prog = CBKProg_TMP;
                }
                else if (CBKProg != null && CBKProg.step > 0)
                {
                    CBKProg.isRoll = IsRoll;
                    CBKProg.isComboMode = IsComboMode;
                    if (IsRoll == 0x01)
                    {
                        if (RollDelay < 1)
                            RollDelay = 1;
                        CBKProg.rollDelay = RollDelay;
                    }
                    prog = CBKProg;
                }

                bool unsaved = false;
                if (prog != null && prog.step > 0)
                {
                    // The entry is updated before UpdateCntStep is called. When the returned count
                    // exceeds 600, the entry is removed instead of kept, the user is warned, and
                    // nothing is sent to the device.
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = prog;

                    UInt16 cnt = ComboKeyProgViewModel.Instance.UpdateCntStep();
                    if (cnt > 600)
                    {
                        unsaved = true;
                        ComboKeyProgViewModel.Instance.CBK_Remove((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        MessageBox.Show("宏序列步长越界，不能大于600(300 mouse button down/up + 300 keyboard button down/up)，请缩短序列后再录制", "Warning");
                    }
                    else
                    {
                        // Within the limit, the entry's other settings are reset through
                        // CBK_ModReset and CBK_MediaReset and the trigger data is copied. The
                        // packets are then sent with CBK_SET, and the combo list is refreshed
                        // last.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);

                        SetTrigData2Driver();

                        //保存到驱动
                        SendProgData(prog, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);

                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }
                }
                else
                {
                    unsaved = true;
                }

                // Only a rejected or empty save gives back the EnabledLevel taken above; after a
                // send the level stays lowered here.
                if (unsaved && MainWindowViewModel.Instance.EnabledLevel < 0)
                    MainWindowViewModel.Instance.EnabledLevel++;
            }
        }

        /// <summary>
        /// Creates the event unsignaled, so the thread blocks in WaitOne until the first recording
        /// starts. The thread loops forever at highest priority.
        /// </summary>
        void HookThreadRun()
        {
            recordEvent = new ManualResetEvent(false);
            //录制线程开启
            recordThread = new Thread(HookRecord);
            recordThread.Priority = ThreadPriority.Highest;

            recordThread.Start();
        }

        /// <summary>
        /// Each pass takes at most one entry from each of the three ring buffers (keyboard hook,
        /// on-screen key clicks, mouse clicks) and advances that buffer's readAddr modulo
        /// MAX_PROG_STEP. It sleeps 1 ms only when all three are empty, so a busy buffer is drained
        /// without pauses.
        /// </summary>
        void HookRecord()
        {
            while (true)
            {
                recordEvent.WaitOne();
                // The field is copied once per pass, so setting this.hook to null on stop cannot
                // null it in the middle of a pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // hookFIFO entries of any other type are skipped but still consumed when
                        // readAddr advances.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            CallBK_KeyBoard(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }

                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        CBK_ClickKeyBoard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        CBK_ClickMouse(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);

                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }        
        }

        /// <summary>
        /// Non-null only while recording. ProgMouseCmd_Execute uses it to decide whether a click is
        /// queued.
        /// </summary>
        public Hook hook;      

        ProgKeyboardButton[] progKeyMouseBts;

        /// <summary>
        /// CBKProg is the working copy of the stored program, loaded on OPEN. CBKProg_TMP is the
        /// buffer being recorded, and it is null from OPEN until the first recording of that visit.
        /// </summary>
        private ProgKey CBKProg,
                                    CBKProg_TMP;

        //是否是在进入页面的情况下，主动结束录制，或者意外结束录制
        bool thePageisSelected_Close_Open;

        /// <summary>
        /// Created once by HookThreadRun and never replaced. recordEvent gates the thread between
        /// recordings.
        /// </summary>
        Thread recordThread;
        ManualResetEvent recordEvent;
    }
}

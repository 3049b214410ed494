/*
 * Records, edits and uploads a timed sequence of key presses and releases for the currently
 * selected key. While IsRecording is true, a Hook fills two FIFOs that a background thread polls,
 * and each entry goes to Hook_Input or Hook_MouseInput, which append timestamped press and release
 * steps to newPRG on the UI thread. Stopping turns those timestamps into gaps and shows them in
 * ProgList; if the recording is dropped, the program cloned from the key (orgPRG) is shown
 * instead. SAVE rebuilds cumulative delays from the ProgList intervals, stores the program in the
 * shared key table and queues reports into the connected device's 512-slot send ring. OPEN must
 * run before recording starts, because it clones orgPRG and creates the polling thread and its
 * event.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace RenraDex.Keyboard.Pro96
{
    public class ME_CustomViewModel : ViewModelBase
    {
        /// <summary>
        /// Standard Windows keyboard message codes that Hook_Input compares with wParam; the SYS
        /// variants are handled exactly like the plain press and release.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Created lazily on the first read of Instance; the setter can replace it, and every later
        /// read returns whatever was stored last.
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
            set { instance = value; }
        }

        private ObservableCollection<ME_CustomStep> progList;

        /// <summary>
        /// 1 means the program repeats; the IsRoll setter and ProcessProgSend only test for the
        /// value 1.
        /// </summary>
        private byte isRoll = 0;
        /// <summary>
        /// Gap after the last step before a repeat, in the same units as the step delays; 200 is
        /// also what OPEN sets for an empty program.
        /// </summary>
        private uint rollDelay = (uint)200;
        private bool rightOpen = false;
        /// <summary>
        /// Raw text from the right-click menu; APPLY_DELAY copies it unchecked into the intervals,
        /// and it is only parsed when SAVE runs ProcessDelay.
        /// </summary>
        private string totalDelay = "";
        private bool tipShow = false;
        private bool progFullTipShow = false;
        private bool recording = false;

        /// <summary>
        /// orgPRG is the clone of the selected key's program made by OPEN; newPRG is the buffer
        /// being recorded, or null when there is none. SAVE writes newPRG if it has steps and
        /// orgPRG otherwise.
        /// </summary>
        private ME_Custom orgPRG;
        private ME_Custom newPRG;
        /// <summary>
        /// Set by CLOSE so that the next stop of recording leaves ProgList and the program flags as
        /// they are; the stop path then clears it again.
        /// </summary>
        private bool fromToWindow = false;

        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute); //构建右键菜单命令
        }

        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return progList; }
            set
            {
                progList = value;
                OnPropertyChanged(Strings.ProgList);
            }
        }

        /// <summary>
        /// 循环设置
        /// </summary>
        public byte IsRoll
        {
            get { return isRoll; }
            set
            {
                isRoll = value;
                // A repeating program needs a non-zero gap, so switching repeat on while the gap
                // is 0 substitutes 30; any other gap is kept.
                if (isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged(Strings.IsRoll);
            }
        }

        public uint RollDelay
        {
            get { return rollDelay; }
            set
            {
                // Convert.ToUInt16 throws OverflowException for values above 65535, so the stored
                // gap never exceeds 16 bits even though the property is uint.
                rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged(Strings.RollDelay);
            }
        }

        /// <summary>
        /// 右键菜单开关点击事件
        /// </summary>
        public bool IsRightOpen
        {
            get { return rightOpen; }
            set
            {
                rightOpen = value;
                OnPropertyChanged(Strings.IsRightOpen);
            }
        }

        /// <summary>
        /// Total Delay:右键菜单参数
        /// </summary>
        public string TotalDelay
        {
            get { return totalDelay; }
            set
            {
                totalDelay = value;
                OnPropertyChanged(Strings.TotalDelay);
            }
        }

        /// <summary>
        /// 提示开关
        /// </summary>
        public bool IsTipShow
        {
            get { return tipShow; }
            set
            {
                tipShow = value;
                OnPropertyChanged(Strings.IsTipShow);
            }
        }

        /// <summary>
        /// 满提示
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set
            {
                progFullTipShow = value;
                OnPropertyChanged(Strings.ProgFullTipShow);
            }
        }

        /// <summary>
        /// Rec开关
        /// </summary>
        public bool IsRecording
        {
            get { return recording; }
            set
            {
                // The guard makes a repeated assignment of the same value a no-op, so the start
                // and stop side effects run once per transition.
                if (recording != value)
                {
                    recording = value;
                    // Starting clears the old rows and program flags and makes a fresh 800-step
                    // buffer; 800 matches the capacity checks in both hook handlers.
                    if (recording)
                    {
                        if (ProgList.Count > 0)//清除进度条显示
                        {
                            ProgList.Clear();
                        }
                        /*清除标记*/
                        MixEnterViewModel.Instance.ProgFlagClear();

                        newPRG = new ME_Custom(800);
                        fromToWindow = false;
                        // The device is told to enter hook mode only when a connection is selected
                        // and it has a HID device; recording proceeds either way.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // A new Hook is made for each recording. inputEvt.Set releases the WaitOne
                        // in GetInput, which relies on OPEN having already created the event and
                        // the thread.
                        hook = new Hook(HookMode.KB);
                        inputEvt.Set();//l.WaitOne仅时开启挂钩事件
                    }
                    else
                    {
                        // The hook is cleared and the event reset. GetInput copies the hook field
                        // into a local first, so a pass already running keeps using the old
                        // object.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            inputEvt.Reset();//l.WaitOne关闭挂钩事件
                        }
                        // The device leaves hook mode under the same connection test that was used
                        // when recording started.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        // After a CLOSE nothing is rebuilt. Otherwise a recording is kept only if
                        // it has steps and every press has a matching release: press A, press B,
                        // release A gives downCnt 2 and upCnt 1, so that recording is dropped and
                        // orgPRG is shown again.
                        if (fromToWindow == false)
                        {
                            if (newPRG.step > 0 && newPRG.downCnt <= newPRG.upCnt)//停止录制，恢复自定义
                            {
                                // Order matters here: timestamps must become gaps before
                                // UpdateProgList builds the rows from them and before the program
                                // is handed to ProgFlagInit.
                                ProcessResetRGB(newPRG);
                                UpdateProgList(newPRG);
                                MixEnterViewModel.Instance.ProgFlagInit(newPRG);
                            }
                            else
                            {
                                // This reads orgPRG, which only OPEN assigns.
                                if (orgPRG.step > 0)//执行自定义
                                {
                                    UpdateProgList(orgPRG);
                                    MixEnterViewModel.Instance.ProgFlagInit(orgPRG);
                                }
                                MixEnterViewModel.Instance.KeyDownClear();//去除标记
                                // With newPRG null, later hook callbacks return early and SAVE
                                // falls back to orgPRG.
                                newPRG = null;
                            }
                        }
                        else
                        {
                            fromToWindow = false;
                        }
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged(Strings.IsRecording);
                }
            }
        }

        /// <summary>
        /// 加载页面命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;          //不显示提示
            // Loading runs OPEN through PageCmd, so it takes the same path as the command itself.
            PageCmd.Execute("OPEN");  //前往打开页面
        }

        /// <summary>
        /// 关闭页面命令
        /// </summary>
        /// <param name="parameter"></param>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Recording is stopped first, so the hook is released and the device leaves hook mode
            // before the rest of the page state is reset.
            IsRecording = false;
            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }

            //卸载页面
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }

            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }

            // IsRoll is reset through the property so the change is notified; like the other
            // checks here, it skips the assignment when nothing would change.
            if (isRoll == 1)
            {
                IsRoll = 0;
            }
        }

        private RelayCommand rightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set
            {
                rightMenuOpen = value;
            }
        }

        /// <summary>
        /// 右键菜单命令
        /// </summary>
        /// <param name="parameter">参数</param>
        public void RightMenuOpen_Execute(object parameter)
        {
            // The delay menu opens only when recording is stopped and there are rows to change,
            // and TotalDelay is emptied each time it opens.
            if (!IsRecording && ProgList.Count > 0)//录制停止状态
            {
                TotalDelay = "";//重置打开菜单参数
                IsRightOpen = true;
            }
        }

        /// <summary>
        /// 页面状态 运行/关闭/保存/右键菜单开/右键菜单关
        /// </summary>
        /// <param name="parameter"></param>
        public Hook hook;
        public bool IsMouseHookStop { get; set; } = false;
        /// <summary>
        /// The parameter must be a string naming a ME_CustomPageCMD member, matched without regard
        /// to case; Enum.Parse throws for any other text.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true))
            {
                /*执行自定义*/
                case ME_CustomPageCMD.OPEN:
                    // Any running recording is stopped before fromToWindow is cleared, so that
                    // stop still sees the flag a CLOSE left, and OPEN itself then starts from
                    // false.
                    IsRecording = false;
                    fromToWindow = false;
                    {
                        // The key's program is cloned, so editing rows or a failed save leaves the
                        // key table untouched until SAVE assigns a program to it.
                        orgPRG = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone(); ;
                        newPRG = null;
                        if (orgPRG.step > 0)//执行自定义
                        {
                            for (int i = 0; i < orgPRG.step; i++)
                            {
                                ProgList.Add(new ME_CustomStep(orgPRG, i, true));
                            }
                            MixEnterViewModel.Instance.ProgFlagInit(orgPRG);

                            // The IsRoll setter may set RollDelay to 30, but for a repeating
                            // program the next lines replace it with the loaded gap; with repeat
                            // off, the previous gap stays.
                            IsRoll = orgPRG.isRoll;

                            if (IsRoll == 1)
                            {
                                // The stored repeat value is the gap plus the last step's
                                // cumulative time, so this subtracts it back out: with steps at 0,
                                // 120 and 300 and a stored 500, the gap shown is 200.
                                RollDelay = orgPRG.rollDelay - Convert.ToUInt32(orgPRG.delay[orgPRG.step - 1]);
                            }
                        }
                        else
                        {
                            // An empty program starts with repeat off and the default gap of 200.
                            IsRoll = 0;
                            RollDelay = 200;
                        }

                        // The polling thread and its event are made once, on the first OPEN; the
                        // thread's loop has no exit.
                        if (IOThread == null)//自定义按键线程
                        {
                            InitGetInput();
                        }

                        /*激活内容*/
                        IsEnabled = true;
                    }
                    break;

                /*保存自定义*/
                case ME_CustomPageCMD.SAVE:
                    ProcessProgSend();
                    break;

                /*关闭自定义*/
                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;//禁用内容
                    // Disabling the page and setting fromToWindow makes the next stop of recording
                    // keep the current rows instead of rebuilding them.
                    fromToWindow = true;
                    break;

                /*延迟时间应用命令*/
                case ME_CustomPageCMD.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first row gets 0, matching UpdateProgList, which sets the first
                        // delay to 0, and every other row gets the menu text as its gap. With
                        // TotalDelay "50" and four rows, the saved cumulative delays become 0, 50,
                        // 100 and 150.
                        ProgList[0].Interval = "0";
                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;

                /*延迟时间取消命令*/
                case ME_CustomPageCMD.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds ProgList from a program after forcing its first delay to 0. The exception
        /// guards the callers, which pass only programs that have steps.
        /// </summary>
        private void UpdateProgList(ME_Custom a)
        {
            if (a.step > 0)
            {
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
                throw new Exception("***程序保护***添加列表时出现步数为0错误！");
            }
        }

        /// <summary>
        /// Must run exactly once per recording, on the stop path and before UpdateProgList; a
        /// second pass would subtract gaps from gaps.
        /// </summary>
        private void ProcessResetRGB(ME_Custom a)//a为录制的自定义
        {
            // Recorded delays are absolute timestamps; walking from the last step backwards turns
            // each into the gap since the step before, and going backwards keeps every subtraction
            // reading an earlier value that is still unchanged. The loop stops at i > 0, so step 0
            // is left alone. With times 0, 120, 300, 450 the result is 0, 120, 180, 150.
            for (int i = a.step - 1; i > 0; i--)//将录制的时间点换算为与上一步的间隔
            {
                a.delay[i] = a.delay[i] - a.delay[i - 1];
            }
        }

        /// <summary>
        /// Runs on the polling thread for each keyboard FIFO entry. The key code's low byte indexes
        /// VK_TO_INDEX for a row and column, EnterDetected may adjust both, and only codes that map
        /// to a physical key are recorded.
        /// </summary>
        private void Hook_Input(uint _delay, int wParam, int vkCode, bool isMouse)
        {
            uint delay = _delay;
            var mode = wParam;
            var vKeyCode = vkCode;
            var rowNum = KeyList.VK_TO_INDEX[vKeyCode & 255, 0];
            var colNum = KeyList.VK_TO_INDEX[vKeyCode & 255, 1];
            KeyList.EnterDetected(vKeyCode, ref rowNum, ref colNum);

            if (KeyList.IsPhyKey(rowNum, colNum))
            {
                // Invoke blocks until the UI thread has applied the step, so newPRG and the meb
                // flags change only on the UI thread, and the null check inside also catches a
                // stop made after the entry was queued.
                App.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (newPRG == null)
                    {
                        return;
                    }
                    // A press adds a step only if the key is not already held by keyboard or
                    // mouse, so auto-repeated key-down messages add nothing. downCnt still rises
                    // when the 800-step buffer is full, and then only the tip is shown.
                    if (mode == WM_KEYDOWN || mode == WM_SYSKEYDOWN)
                    {
                        if (MixEnterViewModel.Instance.meb[colNum, rowNum].IsKeyDown == false && MixEnterViewModel.Instance.meb[colNum, rowNum].IsMouseDown == false)
                        {
                            newPRG.downCnt++;
                            if (newPRG.step < 800)
                            {
                                newPRG.delay[newPRG.step] = delay;
                                newPRG.row[newPRG.step] = rowNum;
                                newPRG.col[newPRG.step] = colNum;
                                newPRG.status[newPRG.step] = (byte)1;
                                newPRG.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        if (isMouse)
                        {
                            MixEnterViewModel.Instance.meb[colNum, rowNum].IsMouseDown = true;
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[colNum, rowNum].IsKeyDown = true;
                        }
                    }
                    else if (mode == WM_KEYUP || mode == WM_SYSKEYUP)
                    {
                        if (isMouse)
                        {
                            MixEnterViewModel.Instance.meb[colNum, rowNum].IsMouseDown = false;
                            if (MixEnterViewModel.Instance.meb[colNum, rowNum].IsKeyDown)
                            {
                                return;
                            }
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[colNum, rowNum].IsKeyDown = false;
                            if (MixEnterViewModel.Instance.meb[colNum, rowNum].IsMouseDown)
                            {
                                return;
                            }
                        }
                        newPRG.upCnt++;
                        if (newPRG.step < 800)
                        {
                            newPRG.delay[newPRG.step] = delay;
                            newPRG.row[newPRG.step] = rowNum;
                            newPRG.col[newPRG.step] = colNum;
                            newPRG.status[newPRG.step] = (byte)0;
                            newPRG.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Applies the same recording rules as Hook_Input to click FIFO entries, with the row and
        /// column given directly. A state of 1 is a press and any other value is a release, and the
        /// key counts as up only once neither mouse nor keyboard holds it.
        /// </summary>
        private void Hook_MouseInput(uint _delay, byte state, byte row, byte col)
        {
            uint delay = _delay;
            var colNum = col;
            var rowNum = row;

            App.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (newPRG == null)
                {
                    return;
                }
                if (state == 1)
                {
                    if (MixEnterViewModel.Instance.meb[colNum, rowNum].IsKeyDown == false && MixEnterViewModel.Instance.meb[colNum, rowNum].IsMouseDown == false)
                    {
                        newPRG.downCnt++;
                        if (newPRG.step < 800)
                        {
                            newPRG.delay[newPRG.step] = delay;
                            newPRG.row[newPRG.step] = rowNum;
                            newPRG.col[newPRG.step] = colNum;
                            newPRG.status[newPRG.step] = (byte)1;
                            newPRG.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }

                    MixEnterViewModel.Instance.meb[colNum, rowNum].IsMouseDown = true;
                }
                else
                {
                    MixEnterViewModel.Instance.meb[colNum, rowNum].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[colNum, rowNum].IsKeyDown)
                    {
                        return;
                    }
                    newPRG.upCnt++;
                    if (newPRG.step < 800)
                    {
                        newPRG.delay[newPRG.step] = delay;
                        newPRG.row[newPRG.step] = rowNum;
                        newPRG.col[newPRG.step] = colNum;
                        newPRG.status[newPRG.step] = (byte)0;
                        newPRG.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            }));
        }

        /// <summary>
        /// Does nothing without a selected connection. Otherwise it lowers EnabledLevel, picks the
        /// recorded program if it has steps and the cloned one if not, rebuilds its delays from
        /// ProgList, and writes the result to the key table and the device queue.
        /// </summary>
        private void ProcessProgSend()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Each early exit below raises EnabledLevel again only while it is negative; the
                // successful send returns without raising it.
                MainWindowViewModel.Instance.EnabledLevel--;
                ME_Custom progToWrite = null;

                if (newPRG != null && newPRG.step > 0)
                {
                    // An interval that does not parse or does not fit in a uint aborts the save,
                    // and delays of earlier steps may already have been rewritten in place.
                    if (!TryProcessDelay(newPRG))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        return;
                    }
                    newPRG.isRoll = IsRoll;
                    // For a recording, the gap is kept at 1 or more whether or not repeat is on,
                    // and the stored value adds the last cumulative delay: a gap of 200 after
                    // steps ending at 300 stores 500.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    newPRG.rollDelay = RollDelay + Convert.ToUInt32(newPRG.delay[newPRG.step - 1]);
                    progToWrite = newPRG;
                }
                else if (orgPRG != null && orgPRG.step > 0)
                {
                    if (!TryProcessDelay(orgPRG))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        return;
                    }
                    orgPRG.isRoll = IsRoll;
                    // For the cloned program, rollDelay is recomputed only when repeat is on; with
                    // repeat off it keeps the value it was loaded with.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        orgPRG.rollDelay = RollDelay + Convert.ToUInt32(orgPRG.delay[orgPRG.step - 1]);
                    }
                    progToWrite = orgPRG;
                }

                // Nothing is written when neither program has steps, and the final branch then
                // restores EnabledLevel.
                if (progToWrite != null && progToWrite.step > 0)//有写入数据，设置成自定义按键
                {
                    //更新数据块
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = (byte)MixEnter_KeyMode.Custom;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = progToWrite;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = (byte)0x01;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = progToWrite.rollDelay;

                    //保存到数据结构
                    ushort allStep = MixEnterViewModel.Instance.GetAllStep();

                    //保存全局属性
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;

                    //保存按键基本属性
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;

                    //保存自定义内容
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)progToWrite.step;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(progToWrite.step >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = progToWrite.isRoll;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)progToWrite.rollDelay;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(progToWrite.rollDelay >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(progToWrite.rollDelay >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(progToWrite.rollDelay >> 24);
                    // The slot at writeAddr is filled completely before the index moves, and the
                    // index wraps at 512, so sendBuf is used as a ring of 512 report slots.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                    //具体步骤
                    int writeCycle;
                    int writeRemaing;

                    // step % 1 is always 0, so writeCycle equals the step count and writeRemaing
                    // is 1: one report per step, with a always 1 and curAllCyc equal to wCyc. With
                    // 3 steps, reports 0, 1 and 2 each carry one step at offset 0.
                    if (progToWrite.step % 1 == 0)
                    {
                        writeCycle = progToWrite.step / 1;
                        writeRemaing = 1;
                    }
                    else
                    {
                        writeCycle = progToWrite.step / 1 + 1;
                        writeRemaing = progToWrite.step % 1;
                    }

                    for (int wCyc = 0; wCyc < writeCycle; wCyc++)
                    {
                        // Step report, header 0x08 0x0A: bytes 3-4 hold the report count, 5-6 this
                        // report's index, 7 writeRemaing, 8-9 the column and row, 10-11 the step
                        // count, and per step 12-15 the cumulative delay, 17 the column, 18 the
                        // row and 19 the status, 1 for a press and 0 for a release.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0A;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)writeCycle;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(writeCycle >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)wCyc;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(wCyc >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)writeRemaing;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)progToWrite.step;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(progToWrite.step >> 8);
                        int a = (wCyc == (writeCycle - 1)) ? writeRemaing : 1;
                        for (int wHalfCyc = 0; wHalfCyc < a; wHalfCyc++)
                        {
                            int curAllCyc = wCyc + wHalfCyc;
                            int offset = wHalfCyc * 8;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = (byte)progToWrite.delay[curAllCyc];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = (byte)(progToWrite.delay[curAllCyc] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + offset] = (byte)(progToWrite.delay[curAllCyc] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + offset] = (byte)(progToWrite.delay[curAllCyc] >> 24);

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = progToWrite.col[curAllCyc];

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = progToWrite.row[curAllCyc];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = progToWrite.status[curAllCyc];
                        }
                        // Each step report follows the same order as the first one: fill the slot,
                        // wait, then advance and wrap the index.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }

                    //MixEnter确定开关
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    return;
                }
                else if (MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        /// <summary>
        /// Overwrites a.delay from ProgList, turning the editable gaps back into times from the
        /// start, where each delay is the sum of the intervals of rows 0 to i. Intervals 0, 120 and
        /// 180 become delays 0, 120 and 300. Steps past ProgList.Count keep their old values.
        /// </summary>
        private void ProcessDelay(ME_Custom a)//for fill struct with interval
        {
            for (uint i = 0; i < ProgList.Count; i++)
            {
                a.delay[i] = 0;
                if (i > 0)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        a.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    a.delay[i] = Convert.ToUInt32(ProgList[(int)i].Interval);
                }
            }
        }

        /// <summary>
        /// Catches only the two exceptions Convert.ToUInt32 raises for bad text or out-of-range
        /// numbers and returns false for them; anything else still propagates.
        /// </summary>
        private bool TryProcessDelay(ME_Custom a)
        {
            try
            {
                ProcessDelay(a);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        /// <summary>
        /// 用thread运行的vk处理程序，ManualResetEvent需要在view加载的时候设置为运行状态
        /// </summary>
#pragma warning disable
        private ManualResetEvent inputEvt;
        private Thread IOThread;

        /// <summary>
        /// The event starts unsignalled, so the thread blocks in WaitOne until recording sets it;
        /// the thread runs at highest priority.
        /// </summary>
        private void InitGetInput()//初始化线程内容
        {
            inputEvt = new ManualResetEvent(false);
            IOThread = new Thread(new ThreadStart(GetInput));
            IOThread.Priority = ThreadPriority.Highest;
            IOThread.Start();
        }

        /// <summary>
        /// WaitOne blocks while inputEvt is reset and passes straight through while it is set. Each
        /// pass handles at most one entry from each FIFO, where an entry is waiting when readAddr
        /// differs from writeAddr, and the read index wraps at MAX_PROG_STEP. The 1 ms sleep keeps
        /// the loop from spinning at full speed.
        /// </summary>
        private void GetInput()
        {
            while (true)
            {
                inputEvt.WaitOne();
                // Copying the field keeps this pass on one Hook even if recording stops and sets
                // the field to null in the meantime.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // Type 0 entries are keyboard messages, and the entry's hwnd field is
                            // passed on as the key code.
                            Hook_Input(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        // readAddr moves only after the handler returns, and because the handler
                        // uses Invoke, an entry counts as consumed only once the UI thread has
                        // recorded it.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        Hook_MouseInput(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }
#pragma warning restore
    }
}

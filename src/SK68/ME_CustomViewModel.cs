/*
 * Records and edits a timed sequence of key down and up steps for the key selected in
 * MixEnterViewModel, then writes it to the connected device. OPEN clones the key's stored program
 * into EditME_Custom and lists its steps in ProgList. Turning IsRecording on starts an empty
 * 800-step tempME_Custom, a Hook, and a poll thread that drains the Hook's keyboard and mouse
 * FIFOs and records each step on the UI thread through Dispatcher.Invoke. Turning it off turns
 * absolute times into gaps and redraws the list, or falls back to the edited program. Save prefers
 * a balanced recording, stores it in the key table and queues one header packet plus one packet
 * per step.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using static RenraDex.Keyboard.SK68.KeyList;

namespace RenraDex.Keyboard.SK68
{
    /// <summary>
    /// One object holds the recording state, the list shown on the page and the poll thread.
    /// Several members are reached through Instance from elsewhere, so state set here is visible to
    /// other view models.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        private static ME_CustomViewModel _instance = null;
        /// <summary>
        /// Created on the first read of Instance. The setter can swap in another object, and the
        /// public constructor lets separate instances exist besides the one Instance returns.
        /// </summary>
        public static ME_CustomViewModel Instance { get { if (_instance == null) { _instance = new ME_CustomViewModel(); } return _instance; } set { _instance = value; } }

        /// <summary>
        /// Only the list and the right-menu command are set up here. mre and the poll thread are
        /// created later by UpdateStep during OPEN, so recording must not start before the page has
        /// been opened.
        /// </summary>
        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();

            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }

        private ObservableCollection<ME_CustomStep> _ProgList;
        /// <summary>
        /// The rest of the class clears and refills this same collection rather than replacing it,
        /// so bindings see item changes through the collection itself.
        /// </summary>
        public ObservableCollection<ME_CustomStep> ProgList { get => _ProgList; set { _ProgList = value; NotifyPropertyChanged("ProgList"); } }

        private byte _IsRoll = 0;
        /// <summary>
        /// Turning the repeat flag on while RollDelay is 0 gives RollDelay a value of 30, so the
        /// repeat never starts with a zero gap. Any other value leaves RollDelay unchanged.
        /// </summary>
        public byte IsRoll { get => _IsRoll; set { _IsRoll = value; if (_IsRoll == 1) { if (RollDelay == 0) { RollDelay = 30; } } NotifyPropertyChanged("IsRoll"); } }

        private uint _RollDelay = 200;
        public uint RollDelay
        {
            get => _RollDelay;
            set
            {
                // The uint passes through Convert.ToUInt16, so a value above 65535 throws
                // OverflowException and the field keeps its old value. For example, 70000 is
                // rejected and 200 is stored as 200.
                _RollDelay = Convert.ToUInt16(value);
                NotifyPropertyChanged("RollDelay");
            }
        }

        private bool _IsRightOpen = false;
        public bool IsRightOpen { get => _IsRightOpen; set { _IsRightOpen = value; NotifyPropertyChanged("IsRightOpen"); } }

        /// <summary>
        /// Text from the delay dialog. RightMenuOpen_Execute resets it to "200", and APPLY_DELAY
        /// copies it into every step's Interval except the first.
        /// </summary>
        private string _TotalDelay = "200";
        public string TotalDelay { get => _TotalDelay; set { _TotalDelay = value; NotifyPropertyChanged("TotalDelay"); } }

        #region 状态
        /// <summary>
        /// Cleared each time the page loads.
        /// </summary>
        private bool _IsTipShow = false;
        //录制提示
        public bool IsTipShow { get => _IsTipShow; set { _IsTipShow = value; NotifyPropertyChanged("IsTipShow"); } }

        /// <summary>
        /// Set when a step arrives after the 800-slot buffer is full. It is cleared only when
        /// recording stops.
        /// </summary>
        private bool _ProgFullTipShow = false;
        //宏程序已满
        public bool ProgFullTipShow { get => _ProgFullTipShow; set { _ProgFullTipShow = value; NotifyPropertyChanged("ProgFullTipShow"); } }

        private bool _IsRecording;
        /// <summary>
        /// The setter does nothing, and sends no notification, when the new value equals the
        /// current one. Starting a recording needs mre from UpdateStep, because mre.Set on a null
        /// mre throws. Stopping reads tempME_Custom and EditME_Custom, so OPEN must have run before
        /// this setter does its work.
        /// </summary>
        public bool IsRecording
        {
            get => _IsRecording;
            set
            {
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording)
                    {
                        #region 开始录制
                        //1.新建程序
                        if (ProgList.Count > 0)
                            ProgList.Clear();

                        // The flags are cleared here while recording. ProgFlagInit rebuilds them
                        // once the recording or the edited program has been drawn again.
                        MixEnterViewModel.Instance.ProgFlagClear();

                        // The capacity of 800 matches the step < 800 checks in both hook handlers.
                        // Steps past it are dropped, and ProgFullTipShow is raised instead.
                        tempME_Custom = new ME_Custom(800);//新建宏程序

                        // With the flag false, stopping will process this recording. CLOSE sets it
                        // to true so that a later stop skips the rebuild.
                        isRecordSave = false;//允许保存

                        //2.SilentModel
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            // The device command is sent only when a connection is selected and
                            // that connection has a hidDev. Otherwise recording goes on without
                            // it.
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }

                        //3.Hook监听
                        hook = new Hook(HookMode.KB);

                        // This releases the poll thread from WaitOne. From here on, each pass
                        // reads the hook field set just above.
                        mre.Set();
                        #endregion

                    }
                    else
                    {
                        #region 结束录制
                        //1.Hook清理
                        if (null != hook)
                        {
                            // The poll thread copies hook into a local at the start of each pass,
                            // so setting the field to null here does not break a pass that is
                            // already running.
                            hook.HookClear();
                            hook = null;

                            // The poll thread parks at WaitOne again. This happens only when a
                            // hook existed, so mre stays set if hook was already null.
                            mre.Reset();
                        }

                        //2.NormalModel
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                // This mirrors HOOK_OP_CMD at the start and uses the same
                                // connection checks.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }

                        // When CLOSE ran first, the recorded steps are thrown away and the list is
                        // left as it is.
                        if (isRecordSave == false)
                        {
                            // A recording is accepted only if it has at least one step and no more
                            // downs than ups. For example, pressing A, pressing B and then
                            // releasing A gives downCnt 2 and upCnt 1, which is rejected. The
                            // counts also go up for events dropped after 800 steps, so the check
                            // compares events, not stored steps.
                            if ((tempME_Custom.step > 0) && (tempME_Custom.downCnt <= tempME_Custom.upCnt))//是否有录制按键
                            {
                                //修补时间
                                TimePatch();

                                //重构绘制
                                Draw(tempME_Custom);

                                // The flags are rebuilt from the recording only after TimePatch
                                // and Draw have run. Draw throws when step is 0, which the step >
                                // 0 check above prevents.
                                MixEnterViewModel.Instance.ProgFlagInit(tempME_Custom);
                            }
                            else
                            {
                                // A rejected or empty recording brings back the program loaded at
                                // OPEN. If that program had no steps, ProgList stays empty from
                                // the Clear at the start.
                                if (EditME_Custom.step > 0)//修改前有宏程序
                                {
                                    Draw(EditME_Custom);
                                    MixEnterViewModel.Instance.ProgFlagInit(EditME_Custom);
                                }
                                // This runs whether or not the edited program was redrawn.
                                MixEnterViewModel.Instance.KeyDownClear();
                            }

                        }
                        else
                        {
                            // The skip flag is consumed here, so the next stop processes its
                            // recording normally.
                            isRecordSave = false;
                        }

                        // The full-buffer tip is cleared on every stop, including the path that
                        // skips the rebuild.
                        ProgFullTipShow = false;
                        #endregion

                    }
                    NotifyPropertyChanged("IsRecording");
                }
            }
        }

        /// <summary>
        /// The tip is reset, and "OPEN" is passed to PageCmd. The OPEN case below is what fills
        /// ProgList from the selected key.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;

            PageCmd.Execute("OPEN");
        }
        #endregion

        #region 右键菜单编辑命令
        private RelayCommand _RightMenuOpen;
        public RelayCommand RightMenuOpen { get => _RightMenuOpen; set { _RightMenuOpen = value; } }

        /// <summary>
        /// 右键菜单点击 执行方法
        /// </summary>
        /// <param name="parameter"></param>
        public void RightMenuOpen_Execute(object parameter)
        {
            // The menu opens only while not recording and only when there are steps. Each opening
            // resets the dialog text to "200", so a value from a cancelled dialog is not kept.
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "200";
                IsRightOpen = true;
            }
        }
        #endregion

        #region 窗体卸载命令
        /// <summary>
        /// Recording is stopped first so the hook and the device mode are torn down before the list
        /// is cleared. The selected key is unselected and redrawn. ProgList must be empty at this
        /// point because OPEN appends to it without clearing. RollDelay is not reset here; OPEN
        /// sets it again.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;

            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;

                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum); //恢复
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
        #endregion

        
        #region 私有变量

        /// <summary>
        /// Set and cleared only by the IsRecording setter. The poll thread reads it once per pass.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Holds the result of Clone() on the key's stored program, taken at OPEN. Save uses it
        /// when there is no usable recording, and stopping falls back to it.
        /// </summary>
        private ME_Custom EditME_Custom;

        /// <summary>
        /// The recording buffer. It is null after OPEN until recording starts, and Save checks for
        /// null before using it.
        /// </summary>
        private ME_Custom tempME_Custom;

        /// <summary>
        /// Set to true by CLOSE so the next stop skips rebuilding the list. The stop path and OPEN
        /// set it back to false.
        /// </summary>
        private bool isRecordSave = false;

        private bool _IsMouseHookStop = false;
        public bool IsMouseHookStop { get => _IsMouseHookStop; set => _IsMouseHookStop = value; }

        #endregion

        #region 公共方法

        /// <summary>
        /// Page命令 执行方法
        /// </summary>
        /// <param name="parameter"></param>
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming an ME_CustomPageCMD member, matched
            // case-insensitively. Another type fails the cast, and an unknown name makes
            // Enum.Parse throw ArgumentException.
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:
                    #region 窗体显示
                    isRecordSave = false;

                    // The editor works on the result of Clone() rather than the custom object in
                    // the key table. The table entry changes only when Save assigns a program back
                    // to it.
                    EditME_Custom = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    // A null here makes Save skip the recording branch unless a recording is made
                    // after this OPEN.
                    tempME_Custom = null;

                    //从ME键值加载
                    if (EditME_Custom.step > 0)
                    {
                        // Steps are appended without clearing, so the list relies on
                        // UnloadedCmd_Execute, or a previous Draw, having emptied it.
                        for (int i = 0; i < EditME_Custom.step; i++)
                        {
                            ProgList.Add(new ME_CustomStep(EditME_Custom, i, true));
                        }

                        MixEnterViewModel.Instance.ProgFlagInit(EditME_Custom);

                        IsRoll = EditME_Custom.isRoll;

                        if (IsRoll == 1)
                        {
                            // Save stores rollDelay as the repeat gap plus the last step's
                            // absolute delay, so this subtraction recovers the gap. For example, a
                            // rollDelay of 1700 with a last delay of 1500 gives a RollDelay of
                            // 200.
                            RollDelay = EditME_Custom.rollDelay - Convert.ToUInt32(EditME_Custom.delay[EditME_Custom.step - 1]);
                        }

                    }
                    else
                    {
                        // Without a stored program, the repeat is off and RollDelay goes back to
                        // its default of 200.
                        IsRoll = 0;
                        RollDelay = 200;
                    }

                    // The poll thread is created on the first OPEN only. Later OPENs reuse it and
                    // its mre.
                    if (updateThread == null)
                    {
                        UpdateStep();//连续录制
                    }

                    IsEnabled = true;
                    #endregion
                    break;
                case ME_CustomPageCMD.SAVE:
                    Save();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    // Setting isRecordSave makes a stop after closing leave the list untouched
                    // instead of drawing the recording.
                    IsEnabled = false;
                    isRecordSave = true;
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    #region 应用延迟
                    if (ProgList.Count > 0)
                    {
                        // The intervals are gaps, and WriteProgList sums them into absolute times.
                        // For example, with TotalDelay "50" and four steps, Save writes 0, 50, 100
                        // and 150.
                        ProgList[0].Interval = "0";
                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    #endregion
                    break;
                case ME_CustomPageCMD.CANCEL_DELAY:
                    // Closes the dialog without touching any Interval.
                    IsRightOpen = false;
                    break;
            }
        }
        #endregion

        #region 私有方法


        /// <summary>
        /// 程序会中的键值更新
        /// </summary>
        /// <param name="a"></param>
        private void Draw(ME_Custom a)
        {
            // The list is rebuilt from program a. Callers check step > 0 first, because a step of
            // 0 throws here.
            if (a.step > 0)
            {
                // This writes into the program object itself, not only the display, so the first
                // step's delay is 0 in what Save later sends.
                a.delay[0] = 0;

                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                for (int i = 0; i < a.step; i++)
                {
                    // The false flag here differs from the true used at OPEN for steps loaded from
                    // the key.
                    ProgList.Add(new ME_CustomStep(a, i, false));
                }
            }
            else
            {
                throw new Exception("Custom.step 为 0");
            }
        }

        /// <summary>
        /// 录制时间补齐
        /// </summary>
        private void TimePatch()
        {
            // Recorded delays are absolute times, so this turns them into gaps from the previous
            // step. It walks from the end downward so that each subtraction still reads the
            // absolute value of the step before it. The loop stops at i > 0, so step 0 keeps
            // its recorded value; Draw then sets step 0 to 0. Example: absolutes 0, 120, 300,
            // 450 become 0, 120, 180, 150.
            for (int i = tempME_Custom.step - 1; i > 0; i--)
            {
                tempME_Custom.delay[i] -= tempME_Custom.delay[i - 1];
            }
        }

        #region 键盘HOOK方法
        /// <summary>
        /// Runs on the poll thread. The low byte of vkCode picks a row and column from VK_TO_INDEX,
        /// and EnterDetected may change both through ref. Only keys that IsPhyKey accepts are
        /// recorded. The body runs through Dispatcher.Invoke, which waits for the UI thread, so the
        /// caller advances the FIFO only after the step is stored.
        /// </summary>
        private void KeyboardHookExecute(uint delay, int wParam, int vkCode, bool isMouse = false)
        {
            // Masking to 0xff keeps the index within the table's first dimension. For example, a
            // vkCode of 0x141 reads the entry at 0x41.
            byte row = VK_TO_INDEX[vkCode & 0xff, 0];//行
            byte col = VK_TO_INDEX[vkCode & 0xff, 1];//列

            EnterDetected(vkCode, ref row, ref col);

            if (IsPhyKey(row, col) == true)
            {
                // IsPhyKey sees the row from the table. The meb lookup and the stored step both
                // use that row minus one.
                row--;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    if ((wParam == Hook.WM_KEYDOWN) || (wParam == Hook.WM_SYSKEYDOWN))
                    {
                        // A down adds a step only if neither the keyboard flag nor the mouse flag
                        // already has the key down. Windows keeps sending WM_KEYDOWN while a key
                        // is held, so holding A for a second still adds a single step.
                        if ((MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false) && (MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false))
                        {
                            // The counter goes up even when the buffer is full, which keeps the
                            // down/up balance check in the stop path correct.
                            tempME_Custom.downCnt++;

                            if (tempME_Custom.step < 800)
                            {
                                tempME_Custom.delay[tempME_Custom.step] = delay;
                                tempME_Custom.row[tempME_Custom.step] = row;
                                tempME_Custom.col[tempME_Custom.step] = col;
                                tempME_Custom.status[tempME_Custom.step] = 1;
                                tempME_Custom.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }

                        // The down flag for the source is set even when no step was added. That is
                        // what suppresses the repeated downs.
                        if (isMouse)
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsKeyDown = true;
                        }
                    }
                    else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                    {
                        if (isMouse)
                        {
                            // An up from one source is dropped while the other source still holds
                            // the key. So a key held by both the keyboard and the mouse records
                            // one down, and one up when the last of them releases.
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;

                            if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                            {
                                return;
                            }
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsKeyDown = false;

                            if (MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                            {
                                return;
                            }
                        }

                        // The up is counted even when the buffer is full, like downCnt above.
                        tempME_Custom.upCnt++;

                        if (tempME_Custom.step < 800)
                        {
                            tempME_Custom.delay[tempME_Custom.step] = delay;
                            tempME_Custom.row[tempME_Custom.step] = row;
                            tempME_Custom.col[tempME_Custom.step] = col;
                            tempME_Custom.status[tempME_Custom.step] = 0;
                            tempME_Custom.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                });


            }
        }
        #endregion

        #region 鼠标HOOK方法
        /// <summary>
        /// The same down/up rules as KeyboardHookExecute, but row and col come straight from the
        /// click FIFO. There is no table lookup, no IsPhyKey check and no row adjustment. A state
        /// of 0x01 is a down, and any other value is an up.
        /// </summary>
        private void MouseHookExecute(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 0x01)//按下
                {
                    if ((MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false) && (MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false))
                    {
                        tempME_Custom.downCnt++;

                        if (tempME_Custom.step < 800)
                        {
                            tempME_Custom.delay[tempME_Custom.step] = delay;
                            tempME_Custom.row[tempME_Custom.step] = row;
                            tempME_Custom.col[tempME_Custom.step] = col;
                            tempME_Custom.status[tempME_Custom.step] = 1;
                            tempME_Custom.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }

                    // The mouse flag is set even when no step was added, so repeated mouse downs
                    // on a held key add nothing.
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                }
                else//弹起
                {
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;

                    // If the keyboard still holds the key, the mouse release records no step.
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                    {
                        return;
                    }

                    tempME_Custom.upCnt++;

                    if (tempME_Custom.step < 800)
                    {
                        tempME_Custom.delay[tempME_Custom.step] = delay;
                        tempME_Custom.row[tempME_Custom.step] = row;
                        tempME_Custom.col[tempME_Custom.step] = col;
                        tempME_Custom.status[tempME_Custom.step] = 0;
                        tempME_Custom.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }

                }
            });
        }
        #endregion

        /// <summary>
        /// Nothing happens unless a connection is selected. The device at conn_index must have a
        /// hidDev, because its send ring is written without a null check.
        /// </summary>
        private void Save()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lowered on every save attempt. It is raised again only in the branch with no
                // program, and only when it has gone below 0.
                MainWindowViewModel.Instance.EnabledLevel -= 1;//解除所有按键高亮标志
                
                ME_Custom a = null;

                // A balanced recording wins over the edited program. Either way, WriteProgList
                // first turns the list's Interval texts back into absolute delays, so edits made
                // in the list after recording take effect.
                if ((tempME_Custom != null) && (tempME_Custom.step > 0) && (tempME_Custom.downCnt <= tempME_Custom.upCnt))
                {
                    //录制
                    WriteProgList(tempME_Custom);

                    tempME_Custom.isRoll = IsRoll;

                    // The gap is at least 1, so the stored rollDelay is always past the last
                    // step's time.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }

                    // For example, with absolute delays 0, 100 and 250 and a RollDelay of 200,
                    // rollDelay is 450. In this branch it is set whether or not the repeat is on.
                    tempME_Custom.rollDelay = RollDelay + Convert.ToUInt32(tempME_Custom.delay[tempME_Custom.step - 1]);

                    a = tempME_Custom;

                }
                else if ((EditME_Custom != null) && (EditME_Custom.step > 0))
                {
                    //编辑
                    WriteProgList(EditME_Custom);

                    EditME_Custom.isRoll = IsRoll;

                    // For an edited program, rollDelay is recomputed only while the repeat is on.
                    // Otherwise the value loaded at OPEN is kept.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }

                        EditME_Custom.rollDelay = RollDelay + Convert.ToUInt32(EditME_Custom.delay[EditME_Custom.step - 1]);
                    }

                    a = EditME_Custom;

                }

                // The chosen program and the colour from MixEnterViewModel are stored into the key
                // table entry. The header below reads these fields back from the table.
                if ((a != null) && (a.step > 0))
                {
                    //保存
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = a;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;

                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = a.rollDelay;

                    //Head(Modify A1 Info)/////////////////////////////////////
                    ushort MAX_IDX = MixEnterViewModel.Instance.GetAllStep();

                    // The header packet fills the slot at writeAddr. Bytes 0 to 2 hold the command
                    // and type. Bytes 3 to 4 hold the GetAllStep total. Bytes 5 to 6 hold the
                    // key's column and row. Bytes 7 to 12 hold locked, mode, isCustomRGB, r, g and
                    // b. Byte 13 holds isRoll. Bytes 14 to 17 hold rollDelay. Bytes 18 to 19 hold
                    // the step count. Multi-byte values go low byte first.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//HID CMD(BIG 8 BYTES)
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;//CMD:Set Config

                    // Low byte first. For example, a total of 300 (0x012C) is written as 0x2C and
                    // then 0x01.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)((MAX_IDX) & 0xff);//WR ADDR_LOW
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((MAX_IDX >> 8) & 0xff);//WR ADDR_HIGH

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(0);//TYPE(CMD DETAILS);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;

                    // The step count is written low byte first. For example, 260 steps become 0x04
                    // and then 0x01.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(System.Convert.ToInt16(a.step));
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(System.Convert.ToInt16(a.step) >> 8);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = a.isRoll;
                    // The four bytes of rollDelay go low byte first. For example, 450 (0x1C2)
                    // becomes 0xC2, 0x01, 0x00 and 0x00.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)a.rollDelay;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(a.rollDelay >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(a.rollDelay >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(a.rollDelay >> 24);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    // sendBuf is a ring of 512 packets. writeAddr moves on and wraps after each
                    // packet, so each packet first waits for a free slot rather than overwrite
                    // unread ones.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;


                    int PakCnt;
                    int TailByteCnt;

                    // With a divisor of 1 the first branch is taken, so PakCnt equals the step
                    // count and TailByteCnt is 1. For example, 3 steps give 3 detail packets of
                    // one step each.
                    if (a.step % 1 == 0)
                    {
                        PakCnt = (a.step / 1);
                        TailByteCnt = 1;
                    }
                    else
                    {
                        PakCnt = (a.step / 1) + 1;
                        TailByteCnt = a.step % 1;
                    }

                    //Detail//////////////////////////////////////////////
                    for (int i = 0; i < PakCnt; i++)
                    {
                        // Each detail packet repeats the command and type, then PakCnt at bytes 3
                        // to 4, the packet index at 5 to 6, TailByteCnt at 7, the key at 8 to 9
                        // and the step count at 10 to 11. Step entries start at byte 12.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//HID CMD(BIG 8 BYTES)
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0a;//CMD:Set Config

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(0);//TYPE(CMD DETAILS);

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)((PakCnt) & 0xff);//WR ADDR_LOW
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((PakCnt >> 8) & 0xff);//WR ADDR_HIGH

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((i) & 0xff);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)((i >> 8) & 0xff);

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)TailByteCnt;


                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (MixEnterViewModel.Instance.curKeyColNum);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (MixEnterViewModel.Instance.curKeyRowNum);



                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(a.step);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(a.step >> 8);

                        int max;

                        // The last packet carries TailByteCnt entries and the others carry one.
                        // With the values above, both are 1.
                        if (i == (PakCnt - 1))
                        {
                            max = TailByteCnt;
                        }
                        else
                        {
                            max = 1;
                        }

                        for (int j = 0; j < max; j++)
                        {
                            // Each entry takes 8 bytes from byte 12: the delay at 12 to 15 (low
                            // byte first), then col at 17, row at 18 and status at 19. With max at
                            // 1, j is 0, so m equals i and packet i carries step i.
                            int offset = j * 8;
                            int m = (i * 1) + j;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = (byte)(a.delay[m]);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = (byte)(a.delay[m] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + offset] = (byte)(a.delay[m] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + offset] = (byte)(a.delay[m] >> 24);

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = (a.col[m]);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = (a.row[m]);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = (a.status[m]);

                        }

                        // Each detail packet also waits for room in the send ring before writeAddr
                        // moves to the next slot.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }

                    // The key on the page is redrawn only after all the packets are queued.
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum); //更新录制后显示
                }
                else
                {
                    // The decrement at the top is undone only here, when no program was chosen,
                    // and only if the level is below 0.
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel += 1;//解除所有按键高亮标志
                    }
                }

            }
        }

        /// <summary>
        /// 写入程序步骤
        /// </summary>
        /// <param name="a"></param>
        private void WriteProgList(ME_Custom a)
        {
            //计算延时delay
            for (int i = 0; i < ProgList.Count; i++)
            {
                // Turns the list's gap texts into absolute times: delay[i] is the sum of
                // Interval[0] through Interval[i]. For example, "0", "120", "180" and "150" become
                // 0, 120, 300 and 450, the reverse of TimePatch. Text that is not a number throws
                // FormatException, and a negative number throws OverflowException.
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
                    a.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }
        #endregion



        #region Thread相关


        /// <summary>
        /// Created once, by the first OPEN, through UpdateStep. It is checked for null there so
        /// that a second thread is never started.
        /// </summary>
        private Thread updateThread = null;

        /// <summary>
        /// The gate that lets the poll thread run. It is set when recording starts and reset when
        /// the hook is cleared.
        /// </summary>
        private ManualResetEvent mre = null;

        /// <summary>
        /// 更新步骤
        /// </summary>
        private void UpdateStep()
        {
            // The event starts unsignalled, so the new thread parks at WaitOne until recording
            // begins. It runs at Highest priority.
            mre = new ManualResetEvent(false);

            updateThread = new Thread(UpdateThreadM);
            updateThread.Priority = ThreadPriority.Highest;
            updateThread.Start();
        }

        /// <summary>
        /// 处理HOOK事件线程：
        /// </summary>
        private void UpdateThreadM()
        {
            // While mre is set, each pass handles at most one keyboard event and one mouse event,
            // then sleeps for 1 ms. A burst of events is therefore worked off one per pass for
            // each FIFO.
            while (true)
            {
                //等待置位
                mre.WaitOne();

                // A local copy, so that the IsRecording setter clearing the field in the middle of
                // a pass cannot cause a null dereference.
                Hook hook = this.hook;
                if (null != hook)
                {
                    // The FIFO is empty when readAddr equals writeAddr.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (byte)Hook.TYPE.KB_TYPE)
                        {
                            // The hwnd field of the keyboard entry is passed in as the vkCode.
                            KeyboardHookExecute(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd);//获取vkcode     
                        }
                        else
                        {
                            while (true) ;
                        }

                        // The read index moves on only after the handler has returned. The handler
                        // waits on the UI thread, so the step is already stored. The index wraps
                        // at MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Mouse entries already carry a row and column, so they go straight to
                        // MouseHookExecute. They are handled in the same pass as a keyboard entry.
                        MouseHookExecute(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                // The 1 ms pause per pass also applies while a FIFO still has entries waiting.
                Thread.Sleep(1);
            }
        }


        #endregion
    }
}

/*
 * Backs the editor page for one key's macro. Opening the page clones the selected key's stored
 * macro into TempArr and lists its steps in ProgList. Turning IsRecording on installs a Hook and
 * releases a worker thread; that thread drains the hook's two ring buffers and, on the UI
 * dispatcher, appends press and release steps to tempMkiArr. Turning recording off converts the
 * recorded times into gaps between steps and shows them, or falls back to the cloned macro. Saving
 * turns the list's intervals back into cumulative times, stores the chosen macro on the key, and
 * queues a header packet and then one packet per step into the device's send ring. The selected
 * key, the per-key press flags and the active connection all come from the MixEnterViewModel and
 * NavigationViewModel singletons.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;
using RenraDex.Helpers;
using Microsoft.Win32;

namespace RenraDex.Keyboard.Pro17
{
    /// <summary>
    /// Shared through Instance, which creates the view model lazily on first read; the constructor
    /// stays public and the setter can replace the shared object.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        /// <summary>
        /// Capacity of a recording buffer. Both recorders stop appending steps once step reaches
        /// this value and raise ProgFullTipShow instead.
        /// </summary>
        private const ushort MAX_PROG_STEP = 800;
        /// <summary>
        /// Number of steps packed into each macro data packet in SaveCommand. At 1, the packet
        /// count equals the step count and each packet carries exactly one step.
        /// </summary>
        private const int SendKeyBootNum = 1;
        /// <summary>
        /// Byte stride of one step inside a macro data packet: the fields of step slot i start at
        /// offset 12 + i * 8.
        /// </summary>
        private const int KeyValueNumConvert = 8;

        /// <summary>
        /// Backing field for Instance. If it is set to null, the next read of Instance creates a
        /// fresh view model.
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
        /// Both the list and the command exist before any page command runs, so OPEN, Update and
        /// the recording setter can add rows to the list or clear it without null checks.
        /// </summary>
        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }

        /// <summary>
        /// The active recorder while a recording runs, and null otherwise. TaskRun reads this field
        /// on every pass to find the ring buffers to drain.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Clone of the key's stored macro, taken on OPEN. Edits and recordings leave the key table
        /// untouched until SaveCommand copies the chosen macro into it.
        /// </summary>
        private ME_Custom TempArr;
        /// <summary>
        /// Buffer filled by a recording, created with MAX_PROG_STEP slots. It is null from OPEN
        /// until the next recording starts, and SaveCommand checks for that before preferring it
        /// over TempArr.
        /// </summary>
        private ME_Custom tempMkiArr;
        /// <summary>
        /// Set by CLOSE so that the next stop of recording skips reloading the list. The stop path
        /// clears it again.
        /// </summary>
        private bool isClosePage = false;
        /// <summary>
        /// Worker thread created once by TaskInit. The event gates it: the event is signalled while
        /// recording and reset when recording stops, so TaskRun blocks in WaitOne.
        /// </summary>
        private Thread t;
        private ManualResetEvent myReset;

        //列表
        private ObservableCollection<ME_CustomStep> progList;
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return progList; }
            set { progList = value; OnPropertyChanged("ProgList"); }
        }

        /// <summary>
        /// A value of 1 means the macro replays in a loop. Switching looping on while RollDelay is
        /// 0 substitutes 30, so a loop is never set up with no gap.
        /// </summary>
        private byte isRoll = 0;
        public byte IsRoll
        {
            get { return isRoll; }
            set
            {
                isRoll = value;
                if (isRoll == 1)
                {
                    if (this.RollDelay == 0)
                    {
                        RollDelay = 30;
                    }
                }
                OnPropertyChanged("IsRoll");
            }
        }

        /// <summary>
        /// Stored in 16 bits. The setter's Convert.ToUInt16 throws OverflowException for values
        /// above 65535 instead of truncating them; the getter widens the value to uint.
        /// </summary>
        private UInt16 rollDelay = 200;
        public uint RollDelay
        {
            get { return ((uint)rollDelay); }
            set { rollDelay = Convert.ToUInt16(value); OnPropertyChanged("RollDelay"); }
        }
        //RightMenu
        private bool isRightOpen = false;
        public bool IsRightOpen
        {
            get { return isRightOpen; }
            set { isRightOpen = value; OnPropertyChanged("IsRightOpen"); }
        }
        /// <summary>
        /// Interval text that APPLY_DELAY writes into every row except the first. It is reset to
        /// "1000" each time the right menu opens.
        /// </summary>
        private string totalDelay = "1000";
        public string TotalDelay
        {
            get { return totalDelay; }
            set { totalDelay = value; OnPropertyChanged("TotalDelay"); }
        }

        private bool isTipShow = false;
        public bool IsTipShow
        {
            get { return isTipShow; }
            set { isTipShow = value; OnPropertyChanged("IsTipShow"); }
        }

        /// <summary>
        /// Shown when a recorder drops a step because tempMkiArr already holds MAX_PROG_STEP
        /// entries, and cleared when recording stops.
        /// </summary>
        private bool progFullTipShow = false;
        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set { progFullTipShow = value; OnPropertyChanged("ProgFullTipShow"); }
        }

        /// <summary>
        /// Assigning this property is what starts and stops a recording. The setter does nothing
        /// when the value is unchanged, so the repeated false assignments from OPEN and unload only
        /// act when a recording is live.
        /// </summary>
        private bool isRecording = false;
        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                if (isRecording != value)
                {
                    isRecording = value;
                    if (isRecording)
                    {
                        // The list and the shared press flags are cleared first, so a new
                        // recording never mixes with the previous macro's rows or with stale
                        // key-down state.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // Every recording starts from an empty buffer with step, downCnt and upCnt
                        // as a new ME_Custom sets them.
                        tempMkiArr = new ME_Custom(MAX_PROG_STEP);
                        isClosePage = false;

                        // 开始宏录制操作码
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                           NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            // The device is told that recording starts only when a connection is
                            // selected and that entry has a device.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        //开线程，挂钩
                        hook = new Hook(HookMode.KB);
                        // The hook is created before the event is set, so the worker's first pass
                        // after waking already finds it.
                        myReset.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // Stop path. The hook is removed and nulled before the event is reset;
                            // because TaskRun copies the field into a local, a pass already in
                            // progress finishes with the old instance.
                            hook.HookClear();
                            hook = null;
                            //关线程，卸钩
                            myReset.Reset();
                        }

                        // 结束宏录制操作码
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                           NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            // The device is told that recording has ended, under the same
                            // connection check as the start command.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // A page that is closing skips loading any results into the list and only
                        // consumes the close flag.
                        if (!isClosePage)
                        {
                            // The recording is used only if it captured at least one step and the
                            // press count does not exceed the release count. For example, three
                            // counted presses with two releases make the page fall back to the
                            // cloned macro.
                            if (tempMkiArr.step > 0 && tempMkiArr.downCnt <= tempMkiArr.upCnt)
                            {
                                // The hook supplies times measured from a common origin.
                                // ConvertMKICustomSecond turns them into gaps before Update
                                // rebuilds the rows, and ProgFlagInit then marks the recorded
                                // keys.
                                ConvertMKICustomSecond();
                                Update(tempMkiArr);
                                MixEnterViewModel.Instance.ProgFlagInit(tempMkiArr);
                            }
                            //未触发hook，临时字段存放空，反馈原始tempArr
                            else
                            {
                                // The fallback shows the cloned macro again when it has steps.
                                // KeyDownClear runs whenever this branch is taken, so press flags
                                // left by an unbalanced recording are dropped.
                                if (TempArr.step > 0)
                                {
                                    Update(TempArr);
                                    MixEnterViewModel.Instance.ProgFlagInit(TempArr);
                                }
                                //KeyValueClear
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            // Consuming the close flag here makes the next stop of recording after
                            // a reopen behave normally.
                            isClosePage = false;
                        }
                        ProgFullTipShow = false;
                    }

                    OnPropertyChanged("IsRecording");
                }
            }
        }
        public override void LoadedCmd_Execute(object parameter) //重写
        {
            // Every page load hides the tip and re-runs OPEN, which reloads the selected key's
            // macro from the key table.
            this.IsTipShow = false;
            this.PageCmd.Execute("OPEN");
        }
        public RelayCommand RightMenuOpen
        {
            get;
            set;
        }
        public void RightMenuOpen_Execute(object parameter)
        {
            // The menu opens only when there are rows and no recording is running, because
            // APPLY_DELAY rewrites every row's interval.
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "1000";
                IsRightOpen = true;
            }
        }
        public override void UnloadedCmd_Execute(object parameter) //重写
        {
            // If a recording is live, this assignment runs the full stop path, including the
            // device's stop command. The selected key is then deselected and redrawn, and the
            // editor state is reset for the next OPEN.
            IsRecording = false;

            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }
            if (ProgList.Count > 0)
            {
                // OPEN only appends rows, so this clearing is what keeps a reopened page from
                // listing the previous rows again.
                ProgList.Clear();
            }
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
        }

        private bool isMouseHookStop = false;

        public bool IsMouseHookStop
        {
            get { return isMouseHookStop; }
            set { isMouseHookStop = value; }
        }

        //界面事件监听
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string that names a ME_CustomPageCMD member, matched without
            // regard to case. Enum.Parse throws ArgumentException for any other name.
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:
                    // OPEN forces recording off first, so the hook is gone before the list is
                    // refilled from the stored macro.
                    IsRecording = false;
                    //打开该界面即为编辑，状态首先置为false
                    isClosePage = false;
                    //每次打开编辑器时，以主框框的宏作为编辑目标

                    TempArr = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum,
                        MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    // Dropping the previous recording makes SaveCommand use TempArr until a new
                    // balanced recording exists.
                    tempMkiArr = null;

                    //step 为 0 表示没宏
                    if (TempArr.step > 0)
                    {
                        for (int i = 0; i < TempArr.step; i++)
                        {
                            // Rows built from the stored macro pass true as the last argument;
                            // Update passes false for rows built from a recording.
                            ProgList.Add(new ME_CustomStep(TempArr, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(TempArr);

                        IsRoll = TempArr.isRoll;
                        if (IsRoll == 1)
                        {
                            // The stored rollDelay has the last step's cumulative delay added to
                            // it by SaveCommand, so subtracting that delay recovers the gap the
                            // user set. For example, a stored value of 1200 with a last delay of
                            // 1000 shows 200.
                            RollDelay = TempArr.rollDelay - Convert.ToUInt32(TempArr.delay[TempArr.step - 1]);
                        }
                    }
                    else
                    {
                        // A key without a macro starts with looping off and a default gap of 200.
                        IsRoll = 0;
                        RollDelay = 200;
                    }
                    //多线程
                    if (t == null)
                    {
                        // The worker thread and its event are created once per view model and
                        // reused on later opens.
                        TaskInit();
                    }
                    IsEnabled = true;
                    break;

                case ME_CustomPageCMD.SAVE:
                    SaveCommand();
                    break;

                case ME_CustomPageCMD.CLOSE:
                    // CLOSE disables the page and marks it as closing, so a stop of recording that
                    // follows does not reload the list.
                    IsEnabled = false;
                    isClosePage = true;
                    break;

                case ME_CustomPageCMD.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first row is forced to 0 and every later row gets the same
                        // TotalDelay text. For example, four rows with "1000" become 0, 1000,
                        // 1000, 1000, which UpdateData later saves as cumulative 0, 1000, 2000,
                        // 3000.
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
            }
        } //end PageCmd_Execute

        private void Update(ME_Custom arr)
        {
            // Rebuilds the list from arr after zeroing its first delay, so the first row starts at
            // once. It throws when arr has no steps; both callers check that step is above 0
            // first.
            if (arr.step > 0)
            {
                //abandon the delay data problem
                arr.delay[0] = 0;

                //清空旧来的观察 mki数据
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                //加载新的mki数据
                for (int i = 0; i < arr.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(arr, i, false));
                }
            }
            else
            {
                throw new Exception("step <= 0 report: override settings");
            }
        }

        //针对Mki的修正
        private void ConvertMKICustomSecond()
        {
            // The loop runs from the last step down to 1, so each subtraction still reads the
            // previous entry's original time. For example, times 0, 120, 300 become 0, 120, 180.
            // Step 0 keeps its time here, and Update then sets it to 0.
            for (int i = (tempMkiArr.step - 1); i > 0; i--)
            {
                tempMkiArr.delay[i] = tempMkiArr.delay[i] - tempMkiArr.delay[i - 1];
            }
        }

        /// <summary>
        /// Turns one hooked keyboard event into a macro step. The low byte of d indexes VK_TO_INDEX
        /// for two indices, EnterDetected may adjust them, and only events on physical keys are
        /// recorded, after AppToPhyIndex remaps them. The body runs synchronously on the UI
        /// dispatcher, so the meb flags, tempMkiArr and ProgFullTipShow are only touched on that
        /// thread.
        /// </summary>
        private void QMKEY_DOWNUP(UInt32 delay, int T, int d, bool isMouse)
        {
            int eT = T;
            byte vKey = KeyList.VK_TO_INDEX[d & 0xff, 0];
            byte mapKey = KeyList.VK_TO_INDEX[d & 0xff, 1];
            KeyList.EnterDetected(d, ref vKey, ref mapKey);

            if (KeyList.IsPhyKey(vKey, mapKey))
            {
                KeyList.AppToPhyIndex(ref vKey, ref mapKey);
                App.Current.Dispatcher.Invoke(new Action(delegate
                {
                    // The first two codes are recorded as presses (status 1) and the next two as
                    // releases (status 0). Any other code leaves the buffer and the flags
                    // unchanged.
                    if (eT == 0x0100 || eT == 0x0104)
                    {
                        // A press is recorded only when neither the keyboard path nor the click
                        // path already holds this key, so repeated press events while the key is
                        // held add no steps.
                        if (MixEnterViewModel.Instance.meb[mapKey, vKey].IsKeyDown == false &&
                            MixEnterViewModel.Instance.meb[mapKey, vKey].IsMouseDown == false)
                        {
                            // downCnt rises even when the step is dropped for lack of room, so the
                            // balance check on stop still counts every press.
                            tempMkiArr.downCnt++;
                            if (tempMkiArr.step < MAX_PROG_STEP)
                            {
                                tempMkiArr.delay[tempMkiArr.step] = delay;
                                tempMkiArr.row[tempMkiArr.step] = vKey;
                                tempMkiArr.col[tempMkiArr.step] = mapKey;
                                tempMkiArr.status[tempMkiArr.step] = 1;
                                tempMkiArr.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        // The flag for this source is set even when the press was not recorded, so
                        // the matching release can still be paired with it.
                        if (isMouse == true)
                        {
                            MixEnterViewModel.Instance.meb[mapKey, vKey].IsMouseDown = true;
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[mapKey, vKey].IsKeyDown = true;
                        }
                    }
                    else if (eT == 0x0101 || eT == 0x0105)
                    {
                        // A release clears only this source's flag. If the other source still
                        // holds the key, no release is recorded, so a key held through both paths
                        // yields one press and one release.
                        if (isMouse == true)
                        {
                            MixEnterViewModel.Instance.meb[mapKey, vKey].IsMouseDown = false;
                            if (MixEnterViewModel.Instance.meb[mapKey, vKey].IsKeyDown == true)
                            {
                                return;
                            }
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[mapKey, vKey].IsKeyDown = false;
                            if (MixEnterViewModel.Instance.meb[mapKey, vKey].IsMouseDown == true)
                            {
                                return;
                            }
                        }
                        // The same capacity rule applies to releases: upCnt always rises, but the
                        // step is stored only while there is room.
                        tempMkiArr.upCnt++;
                        if (tempMkiArr.step < MAX_PROG_STEP)
                        {
                            tempMkiArr.delay[tempMkiArr.step] = delay;
                            tempMkiArr.row[tempMkiArr.step] = vKey;
                            tempMkiArr.col[tempMkiArr.step] = mapKey;
                            tempMkiArr.status[tempMkiArr.step] = 0;
                            tempMkiArr.step++;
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
        /// Applies the same press and release rules as QMKEY_DOWNUP to entries from the hook's
        /// click FIFO, which already carry row and col. It always uses the mouse flag. Note that
        /// meb is indexed as [col, row] here, matching [mapKey, vKey] above.
        /// </summary>
        private void WheelClickKeyClickEvent(uint delay, byte state, byte row, byte col)
        {
            App.Current.Dispatcher.Invoke(new Action(delegate
            {
                // A state of 1 is a press; any other value is treated as a release.
                if (state == 1)
                {
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false &&
                        MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false)
                    {
                        tempMkiArr.downCnt++;
                        if (tempMkiArr.step < MAX_PROG_STEP)
                        {
                            tempMkiArr.delay[tempMkiArr.step] = delay;
                            tempMkiArr.row[tempMkiArr.step] = row;
                            tempMkiArr.col[tempMkiArr.step] = col;
                            tempMkiArr.status[tempMkiArr.step] = 1;
                            tempMkiArr.step++;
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
                    {
                        return;
                    }
                    tempMkiArr.upCnt++;
                    if (tempMkiArr.step < MAX_PROG_STEP)
                    {
                        tempMkiArr.delay[tempMkiArr.step] = delay;
                        tempMkiArr.row[tempMkiArr.step] = row;
                        tempMkiArr.col[tempMkiArr.step] = col;
                        tempMkiArr.status[tempMkiArr.step] = 0;
                        tempMkiArr.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }

            }));
        }

        private void SaveCommand()
        {
            // Saving needs a selected connection and does nothing without one. EnabledLevel is
            // lowered first; in this method it is raised again only when nothing is saved, and
            // only while it is negative.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ME_Custom sss = null;
                //MkiArr 的判定要在更上层，防止MKI转换出错修改Data
                if (tempMkiArr != null && tempMkiArr.step > 0 && tempMkiArr.downCnt <= tempMkiArr.upCnt)
                {
                    // UpdateData overwrites the delays with cumulative sums of the list's Interval
                    // texts, so edits made in the list reach the saved macro.
                    UpdateData(tempMkiArr);
                    tempMkiArr.isRoll = IsRoll;

                    // roll delay
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    tempMkiArr.rollDelay = RollDelay
                                        + Convert.ToUInt32(tempMkiArr.delay[tempMkiArr.step - 1]);
                    sss = tempMkiArr;
                }
                else if (TempArr != null && TempArr.step > 0)
                {
                    UpdateData(TempArr);
                    TempArr.isRoll = IsRoll;

                    //roll
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        TempArr.rollDelay = RollDelay
                                            + Convert.ToUInt32(TempArr.delay[TempArr.step - 1]);
                    }
                    sss = TempArr;
                }

                // The chosen macro becomes the key's custom macro. The key is unlocked, set to
                // CUSTOM mode and given the colour settings from MixEnterViewModel before the
                // device packets are built.
                if (sss != null && sss.step > 0)
                {
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum,
                        MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum,
                        MixEnterViewModel.Instance.curKeyRowNum].mode = (byte)(ME_MODE_CMD.CUSTOM);
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum,
                        MixEnterViewModel.Instance.curKeyRowNum].custom = sss;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum,
                        MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    //setRGB status
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = sss.rollDelay;

                    //获取全局数据混动的Step
                    UInt16 allStep = MixEnterViewModel.Instance.GetAllStep();
                    //press_map_status
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 2] = 0x00;   //succ

                    // 16-bit values go low byte first; for example, an allStep of 300 is written
                    // as 44 then 1.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);  //step

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.
                        mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.
                        mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.
                        mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.
                        mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.
                        mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.
                        mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;

                    // This macro's own step count, low byte first, separate from the total in
                    // bytes 3–4.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 18] = (byte)sss.step;  //step
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 19] = (byte)(sss.step >> 8);  //step

                    //macro rgb is_roll
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 13] = sss.isRoll;

                    // rollDelay is split into four bytes, low byte first; for example, 1700 is
                    // written as 164, 6, 0, 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 14] = (byte)sss.rollDelay;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 15] = (byte)(sss.rollDelay >> 8);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 16] = (byte)(sss.rollDelay >> 16);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.data[NavigationViewModel.Instance.
                        fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr, 17] = (byte)(sss.rollDelay >> 24);

                    // The packet is filled in the slot at writeAddr first. WaitSendBufRoom is then
                    // called before writeAddr advances, wrapping at 512.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                        hidDev.sendBuf.writeAddr %= 512;

                    //macro_data
                    int byteNum;    //byte_cnt
                    int byteSurpluse;

                    // byteNum is the step count divided by SendKeyBootNum, rounded up, and
                    // byteSurpluse is the number of steps in the last packet. With the value 1, 5
                    // steps give byteNum 5 and byteSurpluse 1; with 4, 10 steps would give 3
                    // packets and 2 steps in the last.
                    if (sss.step % SendKeyBootNum == 0)
                    {
                        byteNum = sss.step / SendKeyBootNum;
                        byteSurpluse = SendKeyBootNum;
                    }
                    else
                    {
                        byteNum = sss.step / SendKeyBootNum + 1;
                        byteSurpluse = sss.step % SendKeyBootNum;
                    }
                    for (int loop = 0; loop < byteNum; ++loop)
                    {
                        //head
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[NavigationViewModel.Instance.
                            fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr, 0] = 0x08;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[NavigationViewModel.Instance.
                            fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME_SEQ;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[NavigationViewModel.Instance.
                            fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr, 2] = 0x00;   //succ

                        // Each data packet repeats a header: the ME_SEQ command in byte 1, the
                        // packet total in bytes 3–4, this packet's index in bytes 5–6, its step
                        // count in byte 7, column and row in bytes 8–9, and the macro's step count
                        // in bytes 10–11.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[NavigationViewModel.Instance.
                            fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr, 3] = (byte)byteNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[NavigationViewModel.Instance.
                            fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr, 4] = (byte)(byteNum >> 8);  //byte_num

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[NavigationViewModel.Instance.
                            fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr, 5] = (byte)loop;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[NavigationViewModel.Instance.
                            fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr, 6] = (byte)(loop >> 8);  //byte_addr

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[NavigationViewModel.Instance.
                            fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr, 7] = (byte)byteSurpluse;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[NavigationViewModel.Instance.
                            fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[NavigationViewModel.Instance.
                            fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum; //col1 row1

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[NavigationViewModel.Instance.
                            fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr, 10] = (byte)sss.step;  //step
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.data[NavigationViewModel.Instance.
                            fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr, 11] = (byte)(sss.step >> 8);  //step

                        int bytePos;
                        // Only the last packet carries byteSurpluse steps; every earlier one
                        // carries SendKeyBootNum.
                        if (loop == (byteNum - 1))
                        {
                            bytePos = byteSurpluse;
                        }
                        else
                        {
                            bytePos = SendKeyBootNum;
                        }
                        for (int i = 0; i < bytePos; i++)
                        {
                            // With SendKeyBootNum at 1, i is only 0, so temp_1 is the step index
                            // loop and temp_2 is 0.
                            int temp_1 = loop + i;
                            int temp_2 = i * KeyValueNumConvert;
                            // Step slot layout: the cumulative delay in bytes 12–15 (low byte
                            // first), column in byte 17, row in byte 18 and press or release
                            // status in byte 19. This code does not write byte 16.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[NavigationViewModel.Instance.
                                fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 12 + temp_2] = (byte)(sss.delay[temp_1]);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[NavigationViewModel.Instance.
                                fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 13 + temp_2] = (byte)(sss.delay[temp_1] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[NavigationViewModel.Instance.
                                fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 14 + temp_2] = (byte)(sss.delay[temp_1] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[NavigationViewModel.Instance.
                                fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 15 + temp_2] = (byte)(sss.delay[temp_1] >> 24);

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[NavigationViewModel.Instance.
                                fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 17 + temp_2] = (sss.col[temp_1]);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[NavigationViewModel.Instance.
                                fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 18 + temp_2] = (sss.row[temp_1]);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.data[NavigationViewModel.Instance.
                                fastConnList[NavigationViewModel.Instance.conn_index].
                                hidDev.sendBuf.writeAddr, 19 + temp_2] = sss.status[temp_1];
                        }
                        // Each data packet takes one slot in the ring, handled the same way as the
                        // header.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].
                            hidDev.sendBuf.writeAddr %= 512;
                    }

                    // The selected key is redrawn from its newly stored record.
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else
                {
                    // Nothing was saved, so the earlier decrement of EnabledLevel is undone, but
                    // only while the value is below zero.
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }//end SaveCommand

        /// <summary>
        /// Rebuilds arr's delays as running totals of the row intervals; for example, intervals
        /// "0", "250", "100" become 0, 250, 350. It writes ProgList.Count entries and leaves
        /// arr.step unchanged. Convert.ToUInt32 throws FormatException for non-numeric text and
        /// OverflowException for negative numbers.
        /// </summary>
        private void UpdateData(ME_Custom arr)
        {
            for (int i = 0; i < ProgList.Count; i++)
            {
                arr.delay[i] = 0;
                if (i > 0)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        arr.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    arr.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }

        private void TaskInit()
        {
            // The event starts unsignalled, so the new thread blocks until a recording sets it.
            // The thread runs at the highest priority.
            myReset = new ManualResetEvent(false);
            t = new Thread(new ThreadStart(TaskRun));
            t.Priority = ThreadPriority.Highest;
            t.Start();
        }

        /// <summary>
        /// Loops forever. While the event is set, each pass consumes at most one entry from each of
        /// the hook's FIFOs, in order, and then sleeps for 1 ms.
        /// </summary>
        private void TaskRun()
        {
            while (true)
            {
                myReset.WaitOne();
                // Copying the field gives a pass one consistent Hook even if the stop path nulls
                // the field meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Entries of type 0 go to the keyboard recorder, with wParam as the event
                        // code, hwnd as the key code and isMouse false.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            QMKEY_DOWNUP(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        // The read index advances after the entry is handled and wraps at the
                        // hook's MAX_PROG_STEP, matching the ring size on the hook side.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Click FIFO entries carry their own state, row and col and go to
                        // WheelClickKeyClickEvent, which records them through the mouse flag.
                        WheelClickKeyClickEvent(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }
    }

}

/*
 * Records and edits a timed sequence of key press and release steps for the key currently selected
 * in MixEnterViewModel, then writes that sequence to the key table and queues it for the connected
 * device. When IsRecording becomes true, the setter installs a keyboard Hook and signals a
 * background thread. That thread drains the hook's FIFOs and marshals each event onto the UI
 * dispatcher, where it is appended to recordTemp. When IsRecording becomes false, the hook is
 * removed, timestamps are turned into intervals and the steps are shown in ProgList. OPEN loads
 * the key's stored sequence into recordViewTemp and starts the thread, so it must run before
 * recording begins. SAVE turns the ProgList intervals back into running totals and fills packets
 * in the device's 512-row send ring.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Threading;

namespace RenraDex.Keyboard.Mon65
{
    /// <summary>
    /// Used as a process-wide instance through Instance, but it has a public constructor, so other
    /// instances can also be created. Per-key state is shared with MixEnterViewModel through
    /// curKeyColNum and curKeyRowNum and through its meb grid of key-down flags.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {

        /// <summary>
        /// Is non-null only while a recording session runs. The record thread copies this reference
        /// at the start of each loop pass, so setting it to null stops further reads on the next
        /// pass.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// recordTemp is a fresh buffer with capacity 800, created each time recording starts, and
        /// is set to null on OPEN. recordViewTemp is the clone of the key's stored sequence loaded
        /// on OPEN. SAVE uses recordTemp when it has steps and otherwise falls back to
        /// recordViewTemp.
        /// </summary>
        private ME_Custom recordTemp, recordViewTemp = null;

        /// <summary>
        /// Set by the CLOSE page command. When recording stops while this is true, the recorded
        /// steps are neither kept nor shown, and the flag is cleared again.
        /// </summary>
        bool escIsClick;

        //存储单例实例化的实体
        private static ME_CustomViewModel instance;
        /// <summary>
        /// Creates the instance lazily on the first read of the getter.
        /// </summary>
        public static ME_CustomViewModel Instance
        {
            get
            {
                //如果单例的私有成员为null，说明程序刚刚开始运行
                if (instance == null)
                {
                    //那么为该私有成员实例化一次对象
                    instance = new ME_CustomViewModel();
                }
                //这样就保证了instance的唯一性
                return instance;
            }
            set
            {
                // Lets the shared instance be replaced; later reads of Instance return the new
                // value.
                instance = value;
            }
        }

        //构造方法
        public ME_CustomViewModel()
        {
            // Only builds the collection and the command. The record thread and its
            // ManualResetEvent are created later, by the first OPEN page command.
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);

        }

        ObservableCollection<ME_CustomStep> progList;

        /// <summary>
        /// Holds one row per step, built from a ME_Custom and a step index. Add and Clear raise
        /// their own collection notifications; this setter notifies only when the whole collection
        /// is replaced.
        /// </summary>
        public ObservableCollection<ME_CustomStep> ProgList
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

        byte isRoll;
        /// <summary>
        /// A value of 1 turns repeat on. SAVE copies it into the sequence's isRoll byte and the
        /// header packet.
        /// </summary>
        public byte IsRoll
        {
            get
            {
                return isRoll;
            }

            set
            {
                isRoll = value;
                // Gives a zero delay a default when repeat is switched on. Example: RollDelay 0
                // and IsRoll set to 1 gives RollDelay 30. Any nonzero RollDelay is left unchanged.
                if(isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }

        uint rollDelay = 200;
        public uint RollDelay
        {
            get
            {
                return rollDelay;
            }

            set
            {
                // The value is stored as a uint but passed through Convert.ToUInt16, so any value
                // above 65535 throws OverflowException. The usable range is 0 to 65535; for
                // example, 70000 throws, while 65535 is stored.
                rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        bool isRightOpen;
        /// <summary>
        /// Controls the right-click delay menu. RightMenuOpen_Execute opens it, and the APPLY_DELAY
        /// and CANCEL_DELAY page commands close it.
        /// </summary>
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


        string totalDelay = "0";
        /// <summary>
        /// Holds the interval text that APPLY_DELAY copies into every row except the first. It is
        /// not checked here; text that is not a number makes SAVE fail later in
        /// TryUItoObjectProgList.
        /// </summary>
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



        bool isTipShow;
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

        bool progFullTipShow;
        /// <summary>
        /// Becomes true when an event arrives after the buffer already holds 800 steps, so that
        /// event is dropped. It is reset to false each time recording stops.
        /// </summary>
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

        bool isRecording = false;
        public bool IsRecording
        {
            get
            {
                return isRecording;
            }

            set
            {
                // Acts only on a real change. Repeated assignments of false, such as those from
                // OPEN and UnloadedCmd_Execute, do not run the stop logic a second time.
                if(isRecording != value)
                {
                    isRecording = value;
                    if(isRecording)
                    {
                        // Starting a session clears the visible list and the MixEnterViewModel
                        // flags, and replaces recordTemp with an empty buffer that holds at most
                        // 800 steps.
                        if(ProgList.Count>0)
                        {
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        recordTemp = new ME_Custom(800);
                        escIsClick = false;
                        // The device command is sent only when a connection is selected and has a
                        // device object. HOOK_ED_CMD is sent under the same condition when
                        // recording stops.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev!=null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook is assigned before manualReset.Set, so the released thread
                        // finds a non-null hook on its first pass. manualReset must already exist,
                        // which means OPEN has to have run first.
                        hook = new Hook(HookMode.KB);

                        manualReset.Set();
                    }
                    else
                    {
                        // Removes the hook, clears the reference and then resets the event, so the
                        // record thread blocks in WaitOne at the start of its next pass.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            manualReset.Reset();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        if (!escIsClick)
                        {
                            // Keeps the recording only if it has steps and every recorded press
                            // has a matching release. Example: press A, press B, release A gives
                            // downCnt 2 and upCnt 1, so the recording is dropped and the stored
                            // sequence in recordViewTemp is shown again.
                            if (recordTemp.step > 0 && recordTemp.downCnt<= recordTemp.upCnt)
                            {
                                // Turns the recorded timestamps into intervals before the rows are
                                // built. AddProgToProgList then sets the first delay to 0.
                                oldRecordTimeCarry();
                                AddProgToProgList(recordTemp);
                                MixEnterViewModel.Instance.ProgFlagInit(recordTemp);
                            }
                            else
                            {
                                // Setting step to 0 makes SAVE skip recordTemp and use
                                // recordViewTemp instead.
                                recordTemp.step = 0;
                                if (recordViewTemp.step > 0)
                                {
                                    AddProgToProgList(recordViewTemp);
                                    MixEnterViewModel.Instance.ProgFlagInit(recordViewTemp);

                                }
                                // Clears MixEnterViewModel's key-down state after a recording is
                                // dropped.
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            escIsClick = false;
                        }
                        ProgFullTipShow = false;
                    }

                    OnPropertyChanged("IsRecording");
                }

            }
        }



        /// <summary>
        /// Loading the view always runs the OPEN page command, which reloads the selected key's
        /// stored sequence.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("open");
        }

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

        //右键菜单打开命令的绑定函数
        public void RightMenuOpen_Execute(object parameter)
        {
            // The delay menu opens only when no recording is running and there are rows to edit.
            // TotalDelay is reset to "0" each time it opens.
            if (!IsRecording)
            {
                if (ProgList.Count > 0)
                {
                    TotalDelay = "0";
                    IsRightOpen = true;
                }
            }

        }


        /// <summary>
        /// Setting IsRecording to false first runs the full stop logic if a session is active,
        /// including the device command and the keep-or-drop decision. The record thread is not
        /// stopped here; it stays blocked until the next recording.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;



            // Deselects the current key and redraws it at its column and row.
            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }


            if (IsRightOpen)
            {
                IsRightOpen = false;
            }

            // Clears the rows and turns repeat off, so the next OPEN rebuilds everything from the
            // stored key.
            if(ProgList.Count>0)
            {
                ProgList.Clear();
            }
            //鼠标连发
            if (IsRoll == 1)
            {
                IsRoll = 0;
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

        public override void PageCmd_Execute(object parameter)
        {

            // Parses the string parameter case-insensitively into the enum. An unknown name makes
            // Enum.Parse throw ArgumentException, and a null parameter throws
            // ArgumentNullException.
            ME_CustomPageCMD id = (ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true);
            switch (id)
            {

                case ME_CustomPageCMD.OPEN:
                    // Ends any running session, clears the CLOSE flag and works on a clone of the
                    // stored sequence. recordTemp is set to null, so SAVE uses recordViewTemp
                    // until a new recording is kept.
                    IsRecording = false;
                    escIsClick = false;
                    recordViewTemp = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    recordTemp = null;
                    if (recordViewTemp.step > 0)
                    {
                        for (int i = 0; i < recordViewTemp.step; i++)
                        {
                            ProgList.Add(new ME_CustomStep(recordViewTemp, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(recordViewTemp);
                        IsRoll = recordViewTemp.isRoll;
                        if(IsRoll == 1)     //如果当前连发开启则读取时间
                        {
                            // The stored rollDelay includes the last step's running total (see
                            // SAVE), so that total is subtracted to get back the user's value.
                            // Example: intervals 0, 40, 50, 60 are stored as running totals 0, 40,
                            // 90, 150; with RollDelay 200 the stored value is 350, and 350 - 150
                            // gives 200 again.
                            RollDelay = recordViewTemp.rollDelay- System.Convert.ToUInt32(recordViewTemp.delay[recordViewTemp.step-1]);
                        }
                    }
                    else
                    {
                        // A key with no steps starts with repeat off and the default delay of 200.
                        IsRoll = 0;
                        RollDelay = 200;
                    }
                    // The record thread is created once per instance. Later OPENs reuse it because
                    // recordThread stays non-null.
                    if (recordThread == null)
                    {
                        RecordThreadStart();
                    }
                    IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    PageSaveCmd_Execute();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    // Disables the view and sets escIsClick, so a recording that stops afterwards
                    // is dropped rather than shown.
                    IsEnabled = false;
                    escIsClick = true;
                    break;

                case ME_CustomPageCMD.APPLY_DELAY:
                    // The first row always gets interval 0 and every other row gets TotalDelay.
                    // Example: TotalDelay "25" with 4 rows gives 0, 25, 25, 25.
                    if (ProgList.Count > 0)
                    {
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


  

        /// <summary>
        /// Requires at least one step and throws otherwise. It zeroes delay[0] in the passed object
        /// itself, so the first step has no lead time, and then rebuilds every row from that
        /// object.
        /// </summary>
        private void AddProgToProgList(ME_Custom progInfo)
        {
            if (progInfo.step > 0)
            {
                progInfo.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < progInfo.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(progInfo, i, false));
                }
            }
            else
            {
                throw new Exception("无效的自定义键");
            }
        }

        /// <summary>
        /// Called at one place in the shown code: when a recording that passed the press/release
        /// check is kept.
        /// </summary>
        private void oldRecordTimeCarry()
        {
            // Works from the last index down so that each subtraction still reads the unchanged
            // timestamp before it. Index 0 is left as it is, and is zeroed
            // afterwards in AddProgToProgList. Example: 0,40,90,150 becomes 0,40,50,60.
            for (int i = recordTemp.step - 1; i > 0; i--)
            {
                recordTemp.delay[i] -= recordTemp.delay[i - 1];
            }
        }


        /// <summary>
        /// Runs on the record thread. It maps the low byte of the virtual-key code through
        /// VK_TO_INDEX to a key index and a row, and lets EnterDetected adjust both. Keys that
        /// IsPhyKey rejects are ignored. The rest of the work is done synchronously through
        /// Dispatcher.Invoke on the UI thread.
        /// </summary>
        private void HookAddr_OnKeyDown(uint delay, int wParam, int vkCode, bool isMouseKey)
        {
            // Masking with 255 keeps the first table index in the range 0 to 255.
            byte KeyIndex = KeyList.VK_TO_INDEX[vkCode & 255, 0];
            byte rowSwap;
            rowSwap = KeyList.VK_TO_INDEX[vkCode & 255, 1];
            KeyList.EnterDetected(vkCode, ref KeyIndex, ref rowSwap);
            if (KeyList.IsPhyKey(KeyIndex, rowSwap))
            {
                // The index is lowered by one only after the IsPhyKey check, and the lowered value
                // is used for meb and for the stored step.
                KeyIndex--;
                Application.Current.Dispatcher.Invoke(() =>
                {
                     switch (wParam)
                     {
                         case Hook.WM_KEYDOWN:
                         case Hook.WM_SYSKEYDOWN:
                             // A press is recorded only when neither the keyboard flag nor the
                             // mouse flag is set for this key. Repeated keydown messages while a
                             // key is held therefore add no steps. downCnt grows even when the
                             // buffer is full.
                             if (!MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsKeyDown&& !MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsMouseDown)
                             {
                                 recordTemp.downCnt++;
                                 if (recordTemp.step < 800)
                                 {
                                     recordTemp.delay[recordTemp.step] = delay;
                                     recordTemp.row[recordTemp.step] = KeyIndex;
                                     recordTemp.col[recordTemp.step] = rowSwap;
                                     recordTemp.status[recordTemp.step] = 1;
                                     recordTemp.step++;
                                 }
                                 else
                                 {
                                     ProgFullTipShow = true;
                                 }
                             }

                             // Records which source is holding the key, so the matching release
                             // can tell whether the other source still holds it.
                             if (isMouseKey)
                             {
                                 MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsMouseDown = true;
                             }
                             else
                             {
                                 MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsKeyDown = true;
                             }

                        break;
                         case Hook.WM_KEYUP:
                         case Hook.WM_SYSKEYUP:

                             // Clears this source's flag. If the other source still holds the key,
                             // the release is not recorded, so the key's release step appears only
                             // after both sources have let go.
                             if (isMouseKey)
                             {
                                 MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsMouseDown = false;
                                 if (MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsKeyDown)
                                 {
                                     return;
                                 }
                             }
                             else
                             {
                                 MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsKeyDown = false;
                                 if (MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsMouseDown)
                                 {
                                     return;
                                 }
                             }
                             // Appends the release step with status 0. upCnt grows even if the
                             // step is dropped because 800 steps are already stored.
                             recordTemp.upCnt++;
                             if (recordTemp.step < 800)
                             {
                                 recordTemp.delay[recordTemp.step] = delay;
                                 recordTemp.row[recordTemp.step] = KeyIndex;
                                 recordTemp.col[recordTemp.step] = rowSwap;
                                 recordTemp.status[recordTemp.step] = 0;
                                 recordTemp.step++;
                             }
                             else
                             {
                                 ProgFullTipShow = true;
                             }

                             break;


                         default:
                             break;
                     }

                });
            }



        }

        //鼠标键盘同时录制时进入
        private void ClickKeyboardDetect(uint delay, byte state, byte KeyIndex, byte rowSwap)
        {

            // Follows the same rules as the keyboard path, but every event sets or clears only
            // IsMouseDown. A state of 1 is a press and any other value is a release. The caller
            // passes the FIFO's row as KeyIndex and its col as rowSwap.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    if (!MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsKeyDown && !MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsMouseDown)
                    {
                        recordTemp.downCnt++;
                        if (recordTemp.step < 800)
                        {
                            recordTemp.delay[recordTemp.step] = delay;
                            recordTemp.row[recordTemp.step] = KeyIndex;
                            recordTemp.col[recordTemp.step] = rowSwap;
                            recordTemp.status[recordTemp.step] = 1;
                            recordTemp.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsMouseDown = true;
                }
                else
                {
                    MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[rowSwap, KeyIndex].IsKeyDown)
                    {
                        return;
                    }
                    recordTemp.upCnt++;
                    if (recordTemp.step < 800)
                    {
                        recordTemp.delay[recordTemp.step] = delay;
                        recordTemp.row[recordTemp.step] = KeyIndex;
                        recordTemp.col[recordTemp.step] = rowSwap;
                        recordTemp.status[recordTemp.step] = 0;
                        recordTemp.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }




        //PageSaveCmd的绑定函数
        private void PageSaveCmd_Execute()
        {
            // Without a selected connection, SAVE does nothing.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                ME_Custom customTemp = null;
                // Lowered on entry. Each failure path raises it again only while it is below zero,
                // and the success path leaves it lowered.
                MainWindowViewModel.Instance.EnabledLevel--;
                //录制键有效，则使用录制键数据
                if (recordTemp != null && recordTemp.step > 0)
                {
                    // Rewrites recordTemp's delays as running totals of the row intervals. Text
                    // that fails to parse aborts SAVE before anything is written.
                    if (!TryUItoObjectProgList(recordTemp))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) MainWindowViewModel.Instance.EnabledLevel++;
                        return;
                    }
                    recordTemp.isRoll = IsRoll;
                    // The delay is clamped to at least 1 and then extended by the last running
                    // total. Example: running totals ending at 150 with RollDelay 200 give
                    // rollDelay 350. On this path rollDelay is set whether repeat is on or off.
                    if(RollDelay<1) RollDelay = 1;
                    recordTemp.rollDelay = RollDelay + System.Convert.ToUInt32(recordTemp.delay[recordTemp.step - 1]);       //加上最后一个的时间（抬起的时间）
                    customTemp = recordTemp;
                }
                else if (recordViewTemp != null && recordViewTemp.step > 0)
                {
                    if (!TryUItoObjectProgList(recordViewTemp))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) MainWindowViewModel.Instance.EnabledLevel++;
                        return;
                    }
                    recordViewTemp.isRoll = IsRoll;
                    // On this path rollDelay is recomputed only when repeat is on; otherwise the
                    // value loaded with the key stays as it is.
                    if (IsRoll == 1)        //如果鼠标连发开启则记录时间
                    {
                        if (RollDelay < 1) RollDelay = 1;
                        recordViewTemp.rollDelay = RollDelay + System.Convert.ToUInt32(recordViewTemp.delay[recordViewTemp.step - 1]);
                    }
                    customTemp = recordViewTemp;
                }
                if (customTemp != null && customTemp.step > 0)
                {
                    // Writes into the key table entry for the current key: locked 0, mode 5, the
                    // chosen sequence with isMulti 1, the colour settings from MixEnterViewModel
                    // and the repeat settings.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = customTemp;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = customTemp.rollDelay;
                    // The total step count comes from MixEnterViewModel and goes into the header
                    // as two little-endian bytes. Example: 300 gives byte 3 = 44 and byte 4 = 1.
                    ushort allStep = MixEnterViewModel.Instance.GetAllStep();

                    //参数同步
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                    // Header row layout: 0 MASTER_PROC, 1 ME, 2 zero, 3-4 allStep, 5-6 key column
                    // and row, 7 locked, 8 mode, 9 isCustomRGB, 10-12 R, G, B, 13 isRoll, 14-17
                    // rollDelay, 18-19 step. All multi-byte fields are little-endian.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)customTemp.step;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(customTemp.step >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = customTemp.isRoll;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)customTemp.rollDelay;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(customTemp.rollDelay >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(customTemp.rollDelay >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(customTemp.rollDelay >> 24);
                    // The row at writeAddr is filled completely before writeAddr moves past it.
                    // WaitSendBufRoom is called before the advance, and the index wraps at 512.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    int packageNum, lastIndex;
                    // Each package carries one step. step % 1 is 0 for any value, so packageNum
                    // equals step and lastIndex is 1; for example, 4 steps give 4 packages with
                    // one step each.
                    if (customTemp.step % 1 == 0)       //整除[0-1step]
                    {
                        packageNum = customTemp.step / 1;
                        lastIndex = 1;
                    }
                    else
                    {
                        packageNum = customTemp.step / 1 + 1;
                        lastIndex = customTemp.step % 1;
                    }
                    for (int i = 0; i < packageNum; i++)
                    {
                        // Package row layout: 0 MASTER_PROC, 1 ME_SEQ, 2 zero, 3-4 packageNum, 5-6
                        // package index i, 7 lastIndex, 8-9 key column and row, 10-11 step. The
                        // step record follows from byte 12.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.ME_SEQ;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)packageNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(packageNum >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)lastIndex;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)customTemp.step;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(customTemp.step >> 8);
                        int nextLen;
                        // Every package except the last carries one step; the last carries
                        // lastIndex steps.
                        if (i != packageNum - 1)
                        {
                            nextLen = 1;
                        }
                        else
                        {
                            nextLen = lastIndex;
                        }
                        for (int j = 0; j < nextLen; j++)
                        {
                            // Each step takes an 8-byte slot starting at byte 12. With one step
                            // per package, j is 0 and the slot always starts at 12, while
                            // delayIndex equals i.
                            int delayIndex = i * 1 + j;
                            int row_col_statusIndex = j * 8;
                            // Bytes 12-15 hold the step's running-total delay, little-endian.
                            // Example: 150 becomes 150, 0, 0, 0.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + row_col_statusIndex] = (byte)customTemp.delay[delayIndex];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + row_col_statusIndex] = (byte)(customTemp.delay[delayIndex] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + row_col_statusIndex] = (byte)(customTemp.delay[delayIndex] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + row_col_statusIndex] = (byte)(customTemp.delay[delayIndex] >> 24);

                            // Bytes 17, 18 and 19 hold col, row and status; byte 16 is not written
                            // here. For recorded steps, col holds the table's row value and row
                            // holds the lowered key index.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + row_col_statusIndex] = customTemp.col[delayIndex];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + row_col_statusIndex] = customTemp.row[delayIndex];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + row_col_statusIndex] = customTemp.status[delayIndex];



                        }
                        // Each package row is committed the same way as the header: wait for room,
                        // advance writeAddr, then wrap it at 512.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }




                    // Redraws the current key after its table entry has changed.
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);

                }
                else
                {
                    // Neither buffer had steps, so only the EnabledLevel change is undone.
                    if (MainWindowViewModel.Instance.EnabledLevel < 0) MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        /// <summary>
        /// Returns false when an interval's text is not a number (FormatException) or does not fit
        /// a uint, for example "-5" (OverflowException). Other exceptions propagate. On failure,
        /// entries before the failing row may already have been rewritten.
        /// </summary>
        private bool TryUItoObjectProgList(ME_Custom temp)
        {
            try
            {
                UItoObjectProgList(temp);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        /// <summary>
        /// Rewrites the first ProgList.Count delays as running totals of the row intervals, summing
        /// from row 0 each time. Example: intervals "0", "40", "50", "60" give 0, 40, 90, 150. step
        /// is not changed here.
        /// </summary>
        private void UItoObjectProgList(ME_Custom temp)
        {
            for (int i = 0; i < ProgList.Count; i++)
            {
                temp.delay[i] = 0;
                if (i > 0)
                {
                    // For row i, adds the intervals of rows 0 through i, so the result is the
                    // absolute time of that step from the start.
                    for (int j = 0; j <= i; j++)
                    {
                        temp.delay[i] += System.Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    temp.delay[i] = System.Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }



        /// <summary>
        /// Gates the record thread: it is set while a session runs and reset when the session
        /// stops. It is null until RecordThreadStart runs.
        /// </summary>
        ManualResetEvent manualReset;
        Thread recordThread;
        /// <summary>
        /// Creates the gate in the unsignalled state and starts a loop that has no exit condition.
        /// Each pass waits on the gate, takes a local copy of hook, handles at most one entry from
        /// each FIFO and then sleeps 1 ms.
        /// </summary>
        private void RecordThreadStart()
        {
            manualReset = new ManualResetEvent(false);
            recordThread = new Thread(() =>
            {
                while (true)
                {
                    manualReset.WaitOne();
                    // The local copy keeps the rest of the pass working on one Hook object even if
                    // the UI thread sets the field to null meanwhile.
                    Hook hook = this.hook;
                    if (hook != null)
                    {
                        
                        #region 读取键盘FIFO
                        // Equal read and write positions mean the FIFO is empty.
                        if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                        {
                            if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (uint)Hook.TYPE.KB_TYPE)
                            {
                                // For keyboard entries, the hwnd field is passed as the
                                // virtual-key code, and the entry is treated as a keyboard event
                                // rather than a mouse one.
                                HookAddr_OnKeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                        hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                        hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                                        false);
                            }
                            else//mouse  detect
                            {
                                while (true)
                                { }

                            }
                            // The slot is consumed only after the handler returns, which is after
                            // its synchronous Invoke has finished; the index wraps at
                            // MAX_PROG_STEP.
                            hook.hookFIFO.readAddr++;
                            hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }
                        #endregion

                        #region 读取addition FIFO
                        // Entries in this FIFO carry a state, a row and a column, and go to
                        // ClickKeyboardDetect, which updates only the mouse-down flags.
                        if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                        {
                            ClickKeyboardDetect(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col
                                );
                            // Advances and wraps this FIFO's read position in the same way, at
                            // MAX_PROG_STEP.
                            hook.clickKeyboardFIFO.readAddr++;
                            hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }

                        #endregion

                    }
                    Thread.Sleep(1);
                }
            });
            // Runs at the highest thread priority and is started once. Between recordings it stays
            // blocked in WaitOne.
            recordThread.Priority = ThreadPriority.Highest;
            recordThread.Start();
        }



    }
}

/*
 * Records a sequence of key presses as a macro for the key selected in MixEnterViewModel, shows
 * its steps in the editable ProgList, and writes the result to the connected keyboard. Setting
 * IsRecording to true clears the list, creates an 800-step ME_Custom buffer and a keyboard Hook,
 * and releases the worker thread that the OPEN command starts. That thread drains the hook's two
 * FIFOs into UpdateProg and UpdateEntireProg, which append down and up steps on the UI thread.
 * Setting IsRecording to false removes the hook and turns the recorded times into intervals for
 * the list, or shows the macro loaded at OPEN again. SAVE turns the edited intervals back into
 * cumulative delays and queues one header report and one report per step in the device's 512-slot
 * send ring.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using RenraDex.Helpers;

namespace RenraDex.Keyboard.Pro64
{
    /// <summary>
    /// Shared state is kept in fields: _temp holds the current recording, _custom holds the macro
    /// loaded at OPEN, and hook and mEvent connect the UI to the worker thread. The pressed state
    /// of each key lives in MixEnterViewModel.Instance.meb and is also shared.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        #region 单例使用的字段和属性
        /// <summary>
        /// Created on the first read of Instance. The setter can replace it, and because the
        /// constructor is public, other instances can also exist.
        /// </summary>
        private static ME_CustomViewModel _instance = null;
        public static new ME_CustomViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_CustomViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Only the list and the command are created here. The worker thread and mEvent are created
        /// on the first OPEN, through TimerFunction.
        /// </summary>
        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
        }
        #endregion

        #region ViewModel使用的字段和属性
        private ObservableCollection<ME_CustomStep> _ProgList;
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return _ProgList; }
            set 
            {
                _ProgList = value;
                RaisePropertyChanged("ProgList");
            }
        }

        /// <summary>
        /// Opens the delay panel only when recording is off and there is at least one step. Each
        /// time it opens, TotalDelay is set back to "200".
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "200";
                IsRightOpen = true;
            }
        }

        private RelayCommand _RightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get
            {
                return _RightMenuOpen;
            }
            set
            {
                _RightMenuOpen = value;
            }
        }

        /// <summary>
        /// Turning roll on while RollDelay is 0 sets RollDelay to 30, so roll mode never starts
        /// with a zero gap. Setting 0 leaves RollDelay unchanged.
        /// </summary>
        private byte _IsRoll;
        public byte IsRoll
        {
            get { return _IsRoll; }
            set 
            {
                _IsRoll = value;
                if((IsRoll == 1) && (RollDelay == 0))
                {
                    RollDelay = 30;
                }
                RaisePropertyChanged("IsRoll");
            }
        }

        /// <summary>
        /// The setter passes the value through Convert.ToUInt16, so any value above 65535 throws
        /// OverflowException even though the field is a uint.
        /// </summary>
        private uint _RollDelay = 200;
        public uint RollDelay
        {
            get { return _RollDelay; }
            set 
            {
                _RollDelay = Convert.ToUInt16(value);
                RaisePropertyChanged("RollDelay");
            }
        }

        private bool _IsRightOpen;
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
        /// Kept as text because step intervals are text. APPLY_DELAY copies it into every step
        /// after the first, and PopulateMacroStepList parses it later. Non-numeric text makes SAVE
        /// stop without sending.
        /// </summary>
        private string _TotalDelay = "200";
        public string TotalDelay
        {
            get { return _TotalDelay; }
            set 
            {
                _TotalDelay = value;
                RaisePropertyChanged("TotalDelay");
            }
        }

        private bool _IsTipShow;
        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set 
            {
                _IsTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }

        private bool _ProgFullTipShow;
        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set
            {
                _ProgFullTipShow = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
        }

        /// <summary>
        /// The setter does nothing when the value is unchanged. Because of this, the repeated false
        /// assignments in OPEN and UnloadedCmd_Execute do not run the stop path a second time.
        /// </summary>
        private bool _IsRecording = false;
        public bool IsRecording
        {
            get
            {
                return _IsRecording;
            }
            set
            {
                //如果IsRecording发生了变化，则启动/关闭录制的过程
                if (_IsRecording != value)
                {
                    _IsRecording = value;

                    //如果是打开录制，则需要安装键盘鼠标的hook
                    if (_IsRecording)
                    {
                        //创建链表
                        if (ProgList.Count > 0)
                        {
                            // Starting a recording removes the steps shown from the previously
                            // loaded macro.
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // The capacity of 800 matches the step < 800 checks in UpdateProg and
                        // UpdateEntireProg. Events past that limit only raise ProgFullTipShow.
                        _temp = new ME_Custom(800);

                        //q启动录制的装载模块
                        _isLoadingMode = false;

                        //关闭LED驱动中的录制代码
                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            // HOOK_OP_CMD is sent only when a connection is selected and its HID
                            // device exists. HOOK_ED_CMD on stop is guarded the same way.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // The hook must exist before mEvent.Set, so the released worker finds it.
                        // mEvent is created in TimerFunction, so OPEN must have run at least once
                        // before recording starts.
                        hook = new Hook(HookMode.KB);


                        mEvent.Set();
                    }
                    else
                    {
                        // The hook is cleared and nulled before the event is reset. The worker
                        // copies this.hook into a local, so an iteration already in progress keeps
                        // using its own reference.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            mEvent.Reset();
                        }

                        //启动LED驱动中的录制代码
                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

		                // CLOSE sets _isLoadingMode, so stopping after a page close skips
		                // rebuilding the list and only clears the flag. The recording is used only
		                // when it has steps and every key-down was matched by a key-up (downCnt <=
		                // upCnt). For example, stopping while A is still held gives downCnt 1 and
		                // upCnt 0, so the macro loaded at OPEN is shown again.
		                if(_isLoadingMode == false)
			            {
			                //如果录制结束时候仍然有按键没有抬起，则依据抬起的KEY进行软件复位
		                    if((_temp.step > 0) && (_temp.downCnt <= _temp.upCnt))
                            {
                                //生成normal宏
                                ConvertToDelay(_temp);
                                // ConvertToDelay must run first. Trans2Custom then sets delay[0]
                                // to 0 and lists the intervals produced by that conversion.
                                Trans2Custom(_temp);
                                MixEnterViewModel.Instance.ProgFlagInit(_temp);
                            }
                            else
                            {
                                //生成custom宏
			                    if(_custom.step > 0)
				                {
                                    // The step check is needed because Trans2Custom throws when
                                    // there are no steps. KeyDownClear runs on this branch whether
                                    // or not _custom has steps.
                                    Trans2Custom(_custom);
                                    MixEnterViewModel.Instance.ProgFlagInit(_custom);
				                }
                                MixEnterViewModel.Instance.KeyDownClear();
                            }                            
                            
				        }
			            else
				        {
		                    _isLoadingMode = false;
				        }
                        ProgFullTipShow = false;
                    }
                    RaisePropertyChanged("IsRecording");
                }
            }
        }
        #endregion

        #region ViewModel使用的命令
        /// <summary>
        /// Running OPEN through PageCmd loads the selected key's macro and starts the worker thread
        /// if it is not running yet.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Stops any active recording through the IsRecording setter, deselects and redraws the
        /// current key, closes the panel, empties the list and turns roll off. RollDelay is left as
        /// it is.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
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
            if(ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
        }

        private bool _IsMouseHookStop;
        public bool IsMouseHookStop
        {
            get
            {
                return _IsMouseHookStop;
            }
            set
            {
                _IsMouseHookStop = value;
            }
        }

        /// <summary>
        /// Enum.Parse ignores case. An unknown command string throws ArgumentException, and a null
        /// parameter throws ArgumentNullException.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            //由于启动页面的moveintocontrol的事件比快捷键初始化更早，所以装载一个拷贝出来
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:
                    // Stops a recording that is still running before its state is replaced. _temp
                    // is set to null so that SAVE uses _custom until a new recording exists.
                    IsRecording = false;
                    _isLoadingMode = false;
                    // Works on the result of Clone() on the custom macro stored for the selected
                    // key. The stored entry is replaced only in UpdateMacroStepList.
                    _custom = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    _temp = null;
                    //把宏从硬件中装载出来并解析
                    if (_custom.step > 0)
                    {
                        //装载
                        for (int i = 0; i < _custom.step; i++)
                        {
                            // Steps are appended without clearing ProgList, so the list must be
                            // empty on entry, as UnloadedCmd_Execute leaves it.
                            ProgList.Add(new ME_CustomStep(_custom, i, true));
                        }

                        //显示键帽上的标志
                        MixEnterViewModel.Instance.ProgFlagInit(_custom);
                        IsRoll = _custom.isRoll;
                        if(IsRoll == 1)
                        {
                            // The stored rollDelay is the gap plus the last cumulative delay, so
                            // subtracting gives back the gap. For example, rollDelay 250 with a
                            // last delay of 200 gives RollDelay 50, and SAVE adds the 200 back.
                            RollDelay = _custom.rollDelay - Convert.ToUInt32(_custom.delay[_custom.step - 1]);
                        }
                    }
                    else
                    {
                        IsRoll = 0;
                        RollDelay = 200;
                    }

                    //打开软件中录制快捷键的线程
                    if (T1 == null)
                    {
                        // T1 is never reset to null, so each instance starts the worker thread
                        // only once.
                        TimerFunction();
                    }
                    IsEnabled = true;
   
                    break;

                case ME_CustomPageCMD.SAVE:
                    UpdateMacroStepList();
                    break;

                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    // Disables the page and marks the next stop of recording as a close, so that
                    // stop does not rebuild ProgList.
                    _isLoadingMode = true;
                    break;

                case ME_CustomPageCMD.APPLY_DELAY:
                    // The first step always gets interval 0, and every later step gets TotalDelay.
                    // For example, 3 steps with "50" become 0, 50, 50, which SAVE turns into
                    // cumulative delays 0, 50, 100.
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
            }

        }
        #endregion

        #region ViewModel使用的私有函数
        /// <summary>
        /// Overwrites delay[0] with 0 so the first step starts immediately, then rebuilds the list
        /// with one ME_CustomStep per recorded step. It throws when step is 0, so callers check
        /// step first.
        /// </summary>
        private void Trans2Custom(ME_Custom a)
        {
            //装载录制的temp
            if (a.step > 0)
            {
                a.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < a.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(a, i, true));
                }
            }
            else
            {
                throw new Exception("录制得到的结果按键数量为：" + a.step);
            }
        }

        /// <summary>
        /// Runs from the end backwards, so each subtraction still reads the unchanged absolute time
        /// of the step before. For example, times 1000, 1120, 1300 become 1000, 120, 180, and
        /// Trans2Custom then sets the first value to 0.
        /// </summary>
        private void ConvertToDelay(ME_Custom a)
        {
            //更新命令中的delay值
            for (int i = a.step - 1; i > 0; i--)
            {
                a.delay[i] = a.delay[i] - a.delay[i - 1];
            }
        }



        /// <summary>
        /// Called on the worker thread. The low byte of vkCode selects the row and column in
        /// VK_TO_INDEX, and EnterDetected may change both through ref. Only physical keys are
        /// recorded. The row is reduced by 1 before it is used as the meb index and stored. The
        /// update is run through Dispatcher.Invoke, which blocks the worker until the UI thread
        /// finishes, so _temp and meb are changed on the UI thread.
        /// </summary>
        private void UpdateProg(uint delay, int nCode, int vkCode, bool IsMouse)
        {
            byte row = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
            byte col = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];
            KeyList.EnterDetected(vkCode, ref row, ref col);

            if (KeyList.IsPhyKey(row, col))
            {
                row = (byte)(row - 1);
                if (nCode == Hook.WM_KEYDOWN || nCode == Hook.WM_SYSKEYDOWN)
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        // A down event adds a step only when neither the keyboard nor the mouse
                        // already holds the key, so repeated downs while the key is held add no
                        // steps. downCnt still increases when the buffer is full.
                        if ((MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false) && (MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false))
                        {
                            _temp.downCnt++;
                            if (_temp.step < 800)
                            {
                                _temp.delay[_temp.step] = delay;
                                _temp.row[_temp.step] = row;
                                _temp.col[_temp.step] = col;
                                _temp.status[_temp.step] = 1;
                                _temp.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        // The pressed flag is set even when no step was added, so later repeats of
                        // the same key are skipped.
                        if (IsMouse)
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsKeyDown = true;
                        }
                    });
                }
                else if (nCode == Hook.WM_KEYUP || nCode == Hook.WM_SYSKEYUP)
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        //如果当前有鼠标记录
                        if (IsMouse)
                        {
                            // An up event clears only the flag of its own source. If the other
                            // source still holds the key, no up step is added. For example, with a
                            // mouse click and the key both on A, releasing the key while the mouse
                            // is held records nothing, and the later mouse release adds the one up
                            // step.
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
                                
                        _temp.upCnt++;
                        if (_temp.step < 800)
                        {
                            _temp.delay[_temp.step] = delay;
                            _temp.row[_temp.step] = row;
                            _temp.col[_temp.step] = col;
                            _temp.status[_temp.step] = 0;
                            _temp.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Handles entries from clickKeyboardFIFO, which already carry a row and column and are
        /// used without the row adjustment done in UpdateProg. A state of 1 is a press. Any other
        /// value is a release, and both track only the mouse flag, plus the keyboard flag for
        /// release. The same 800-step limit and counting rules apply as in UpdateProg.
        /// </summary>
        private void UpdateEntireProg(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (state == 1)
                {
                    if ((MixEnterViewModel.Instance.meb[col,row].IsKeyDown == false) && (MixEnterViewModel.Instance.meb[col,row].IsMouseDown == false))
                    {
                        _temp.downCnt++;
                        if (_temp.step < 800)
                        {
                            _temp.delay[_temp.step] = delay;
                            _temp.row[_temp.step] = row;
                            _temp.col[_temp.step] = col;
                            _temp.status[_temp.step] = 1;
                            _temp.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    MixEnterViewModel.Instance.meb[col,row].IsMouseDown = true;
                }
                else
                {
                    MixEnterViewModel.Instance.meb[col,row].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[col,row].IsKeyDown)
                    {
                        return;
                    }
                    _temp.upCnt++;
                    if (_temp.step < 800)
                    {
                        _temp.delay[_temp.step] = delay;
                        _temp.row[_temp.step] = row;
                        _temp.col[_temp.step] = col;
                        _temp.status[_temp.step] = 0;
                        _temp.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }
            

        /// <summary>
        /// Does nothing without a connection. EnabledLevel is decremented at the start. On the
        /// paths that send nothing it is incremented back only if it is below zero. On the sending
        /// path it is not incremented back here.
        /// </summary>
        private void UpdateMacroStepList()
        {
            //LED装载该宏
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ME_Custom temp = null;
                //**************************从软件中装载到硬件中装载模块**************************
                if(_temp != null && _temp.step > 0 && _temp.downCnt <= _temp.upCnt)
                {
                    // A complete new recording takes priority over the macro loaded at OPEN. If
                    // any interval text is not a valid uint, TryPopulateMacroStepList returns
                    // false and nothing is sent.
                    if (!TryPopulateMacroStepList(_temp))
                    {
                        if(MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        return;
                    }
                    // On this path rollDelay is set even when IsRoll is 0, while the _custom path
                    // sets it only when roll is on.
                    _temp.isRoll = IsRoll;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    // RollDelay is kept at 1 or more. The gap is stored plus the last cumulative
                    // delay. For example, intervals 0, 100, 100 give a last delay of 200, so
                    // RollDelay 50 stores 250.
                    _temp.rollDelay = RollDelay + Convert.ToUInt32(_temp.delay[_temp.step - 1]);
                    temp = _temp;
                }
                else if (_custom != null && _custom.step > 0)
                {
                    if (!TryPopulateMacroStepList(_custom))
                    {
                        if(MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        return;
                    }
                    _custom.isRoll = IsRoll;
                    if(IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        _custom.rollDelay = RollDelay + Convert.ToUInt32(_custom.delay[_custom.step - 1]);
                    }
                    temp = _custom;
                }
                
                if (temp != null && temp.step > 0)
                {
                    //*************************把相应的数据存储到NavigationViewModel中的mixEnter********************
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    // The chosen macro is stored in the selected key's entry together with the
                    // colour from MixEnterViewModel. The entry holds a reference to temp, so later
                    // changes to _temp or _custom reach the stored entry.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = temp;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = temp.rollDelay;
                    
                    //计算要写多少个步骤
                    //************************开始发送核心的命令模块***************************
                    //发送第1个数据
                    ushort _totalStep = MixEnterViewModel.Instance.GetAllStep();
                    // Header report, written into slot writeAddr of the send ring. Bytes 0 to 1
                    // hold the command, byte 2 is zero, and bytes 3 to 4 hold the total from
                    // GetAllStep in low-byte-first order. Bytes 5 to 6 hold the key column and
                    // row, and bytes 7 to 12 hold the key attributes. Byte 13 is isRoll, bytes 14
                    // to 17 are rollDelay, and bytes 18 to 19 are this macro's step count, each
                    // low byte first.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)_totalStep;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(_totalStep >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;

                    //发送行列字段
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                    
                    //发送mixenter结构体的业务数据
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)temp.step;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(temp.step >> 8);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = temp.isRoll;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(temp.rollDelay);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(temp.rollDelay >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(temp.rollDelay >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(temp.rollDelay >> 24);

                    // WaitSendBufRoom is called before writeAddr moves on, and writeAddr wraps at
                    // 512. For example, slot 511 is followed by slot 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                    //后续的报文装载的是步骤的数据
                    int _cnt;
                    int _curLeft;
                    // Every integer is divisible by 1, so each report carries exactly one step.
                    // For example, 3 steps give _cnt 3 and _curLeft 1, sent as reports 0, 1 and 2.
                    if (temp.step % 1 == 0)
                    {
                        _cnt = temp.step / 1;
                        _curLeft = 1;
                    }
                    else
                    {
                        _cnt = temp.step / 1 + 1;
                        _curLeft = temp.step % 1;
                    }
                    for (int i = 0; i < _cnt; i++)
                    {
                        // Step report layout. Bytes 0 to 1 hold the command and byte 2 is zero.
                        // Bytes 3 to 4 hold the report count, bytes 5 to 6 the report index, and
                        // byte 7 the number of steps in the last report. Bytes 8 to 9 hold the
                        // key, and bytes 10 to 11 hold the step count. Multi-byte values are
                        // written low byte first.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 10;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)_cnt;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(_cnt >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)_curLeft;
 
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum;
                        
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)temp.step;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(temp.step >> 8);

                        int _index;
                        if (i == _cnt - 1)
                        {
                            _index = _curLeft;
                        }
                        else
                        {
                            _index = 1;
                        }

                        // With one step per report, j is only 0, so _index2 is 0. Bytes 12 to 15
                        // hold the delay, 17 to 19 hold the column, row and down or up status, and
                        // byte 16 is not written.
                        for (int j = 0; j < _index; j++)
                        {
                            int _step = (i * 1) + j;
                            int _index2 = j * 8;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + _index2] = (byte)(temp.delay[_step]);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + _index2] = (byte)(temp.delay[_step] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + _index2] = (byte)(temp.delay[_step] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + _index2] = (byte)(temp.delay[_step] >> 24);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + _index2] = temp.col[_step];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + _index2] = temp.row[_step];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + _index2] = temp.status[_step];
                        }

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }
                    //显示标志位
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

        /// <summary>
        /// Turns the edited interval text into cumulative delays, so that delay[i] is the sum of
        /// the intervals from 0 to i. For example, "0", "120", "180" become 0, 120, 300. The loop
        /// runs over ProgList.Count, so a must have at least that many delay entries, as it does
        /// when the list was built from a.
        /// </summary>
        private void PopulateMacroStepList(ME_Custom a)
        {
            for(int i = 0; i < ProgList.Count; i++)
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
                    a.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }

        /// <summary>
        /// Catches only the two parse exceptions from Convert.ToUInt32. If one is thrown partway
        /// through, the delays before the failing step are already overwritten.
        /// </summary>
        private bool TryPopulateMacroStepList(ME_Custom a)
        {
            try
            {
                PopulateMacroStepList(a);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }
        #endregion

        #region Hook 线程间app内使用通信数据区 相关
        /// <summary>
        /// The event starts unsignalled, so the highest-priority thread blocks until a recording
        /// calls mEvent.Set.
        /// </summary>
        private void TimerFunction()
        {
            mEvent = new ManualResetEvent(false);
            T1 = new Thread(new ThreadStart(Update));
            T1.Priority = ThreadPriority.Highest;
            T1.Start();
        }

        /// <summary>
        /// 多线程通信处理程序阻塞队列
        /// </summary>
        private void Update()
        {
            while (true)
            {
                // While the event is set, WaitOne returns at once and the loop polls every
                // millisecond. After Reset it blocks until the next recording starts.
                mEvent.WaitOne();
                // The local copy keeps one hook for the whole iteration even if the UI thread sets
                // the field to null.
                Hook hook = this.hook;
                if (hook != null)
                {
                    //第1类kb事件，执行远程下载宏
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Each pass takes at most one entry from each FIFO. For type 0, wParam is
                        // passed as the message and the hwnd field as the virtual key code.
                        // Entries of any other type are consumed with no action.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {//键盘事件
                            UpdateProg(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {//鼠标事件 暂且不考虑
                        }
                        hook.hookFIFO.readAddr++;
                        // The read index wraps at MAX_PROG_STEP, which is the size shared by both
                        // hook FIFOs.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    //第2类鼠标，置位背景颜色
                    if(hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Entries from the click FIFO are handled by UpdateEntireProg, which uses
                        // the mouse flag.
                        UpdateEntireProg(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }
        #endregion

        /// <summary>
        /// Set while recording and null otherwise. The worker thread reads it on each iteration.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// The macro loaded by OPEN. It is shown again and sent on SAVE when there is no complete
        /// recording.
        /// </summary>
        private ME_Custom _custom;
        //在录制文件后把数据放到这里进行操作。
        private ME_Custom _temp;
        /// <summary>
        /// Set by CLOSE so that the next stop of recording skips rebuilding the list. It is cleared
        /// on OPEN, on start and after that stop.
        /// </summary>
        private bool _isLoadingMode = false;


        //使用的信令模块
        private System.Threading.Thread T1;
        /// <summary>
        /// Created once in TimerFunction. Set when recording starts and reset when the hook is
        /// removed.
        /// </summary>
        private System.Threading.ManualResetEvent mEvent;
    }
}

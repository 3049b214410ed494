/*
 * A single shared view model records a macro of key and mouse presses for the selected key, shows
 * its steps in an editable list and writes the result into the connected device's send buffer.
 * Opening the page copies the key's stored program into softProg, fills ProgList from it, and
 * starts a polling thread the first time. Turning IsRecording on clears the list, creates a fresh
 * 800-step program and a Hook, and opens a gate so the thread drains the hook's two ring buffers
 * onto the UI dispatcher, where each press or release becomes a step. Turning it off closes the
 * gate and either shows the new recording, if presses and releases balance, or falls back to
 * softProg. Saving rebuilds cumulative delays from the list and queues one header packet plus step
 * packets for the device.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenraDex.Keyboard.Pro84
{
    /// <summary>
    /// One object serves every view through Instance, so its fields persist between one opening of
    /// the page and the next; ProgList and the loop settings are reset in UnloadedCmd_Execute
    /// rather than on open.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase    //Me进入的调用
    {
        private static ME_CustomViewModel _instance; //实例化自己
        /// <summary>
        /// Created on first read; if the setter replaces the object, later reads return the
        /// replacement, and the running hook thread still belongs to whichever object created it.
        /// </summary>
        public static ME_CustomViewModel Instance     //用于视图命令的绑定
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_CustomViewModel();      //VM 构造 执行
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Rows shown to the user, one per step of either softProg or mixEnterProg; their Interval
        /// strings are what Save turns back into delays.
        /// </summary>
        private ObservableCollection<ME_CustomStep> _ProgList;
        /// <summary>
        /// Compared against 1 throughout; 0 means the program does not loop.
        /// </summary>
        private Byte _IsRoll = 0;
        /// <summary>
        /// Pause between loop repetitions as shown to the user; 200 is also restored when the
        /// opened key has no steps.
        /// </summary>
        private UInt32 _RollDelay = 200;
        private Boolean _IsRightOpen = false;
        private Boolean _IsTipShow = false;
        private Boolean _ProgFullTipShow = false;
        /// <summary>
        /// Non-null only while recording; the polling thread copies this reference once per pass
        /// and does nothing while it is null.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Interval applied by APPLY_DELAY to every row except the first; reset to "0" each time
        /// the right menu opens.
        /// </summary>
        private string _TotalDelay = "0";
        private Boolean _IsRecording = false;
        /// <summary>
        /// Program read from the selected key on Open; it is what gets shown again and saved when a
        /// recording is discarded.
        /// </summary>
        private ME_Custom softProg = null;
        /// <summary>
        /// Program being filled by the hook handlers; the handlers ignore events while it is null,
        /// and Save prefers it over softProg when it has steps.
        /// </summary>
        private ME_Custom mixEnterProg = null;
        /// <summary>
        /// Set by CLOSE so that the next stop of recording skips loading any result; that stop
        /// resets it.
        /// </summary>
        private Boolean _IsMouseHookStop = false;
        /// <summary>
        /// Created once by CreateThread and never replaced, because OPEN only calls CreateThread
        /// while this is null.
        /// </summary>
        private Thread hookThread;
        /// <summary>
        /// Gate for the polling thread: set when recording starts, reset when the hook is removed,
        /// so the thread blocks while idle.
        /// </summary>
        private ManualResetEvent hookReceEvent = null;
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get
            {
                return _ProgList;
            }

            set
            {
                _ProgList = value;

                this.RaisePropertyChanged("ProgList");

            }
        }
        /// <summary>
        /// Turning looping on with a zero pause replaces the pause with 30, so a saved loop never
        /// starts with RollDelay 0 from this path.
        /// </summary>
        public Byte IsRoll
        {
            get
            {
                return _IsRoll;
            }

            set
            {
                _IsRoll = value;
                if (_IsRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                this.RaisePropertyChanged("IsRoll");
            }
        }

        public UInt32 RollDelay
        {
            get { return _RollDelay; }
            set
            {
                // Values are limited to the UInt16 range even though the property is UInt32;
                // Convert.ToUInt16 throws OverflowException above 65535, e.g. 70000, and the old
                // value is kept.
                _RollDelay = Convert.ToUInt16(value);
                this.RaisePropertyChanged("RollDelay");
            }
        }

        public Boolean IsRightOpen
        {
            get
            {
                return _IsRightOpen;
            }

            set
            {
                _IsRightOpen = value;

                this.RaisePropertyChanged("IsRightOpen");
            }
        }

        public string TotalDelay
        {
            get
            {
                return _TotalDelay;
            }

            set
            {
                _TotalDelay = value;

                this.RaisePropertyChanged("TotalDelay");
            }
        }
        public Boolean IsTipShow
        {
            get { return _IsTipShow; }
            set
            {
                _IsTipShow = value;
                this.RaisePropertyChanged("IsTipShow");
            }
        }
        /// <summary>
        /// Raised by the hook handlers when a recording hits 800 steps and cleared each time
        /// recording stops.
        /// </summary>
        public Boolean ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set
            {
                _ProgFullTipShow = value;
                this.RaisePropertyChanged("ProgFullTipShow");
            }
        }
        public Boolean IsRecording
        {
            get
            {
                return _IsRecording;
            }

            set
            {
                // Assigning the current value does nothing, so the repeated IsRecording = false in
                // OPEN and UnloadedCmd_Execute tears down only when recording was on.
                if (_IsRecording != value)
                {
                    _IsRecording = value;

                    if (_IsRecording)
                    {
                        //如果_curprog中有步骤
                        if (ProgList.Count > 0)
                        {
                            // Starting a recording drops the rows that showed the previous
                            // program; softProg itself is untouched and remains the fallback.
                            ProgList.Clear();
                        }
                        //清楚Me1进入的自定义录制标志
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // Capacity 800 matches the step limit checked in both hook handlers.
                        mixEnterProg = new ME_Custom((UInt16)800);    //创建自定义结构体
                        // Cleared here so a CLOSE from an earlier session cannot make this
                        // recording's stop skip loading.
                        _IsMouseHookStop = false;
                        // The device is told only when a connection is selected and its device
                        // object exists; recording still proceeds without one.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        // The hook must exist before the gate opens, because the thread reads
                        // this.hook as soon as WaitOne returns.
                        hook = new Hook(HookMode.KB);
                        hookReceEvent.Set();    //后台线程启动接收处理HOOK步骤
                    }
                    else
                    {
                        // Teardown runs only if a hook was created, so turning recording off twice
                        // cannot clear the gate twice.
                        if (hook != null)
                        {
                            hook.HookClear();   //硬件卸载
                            hook = null;
                            hookReceEvent.Reset();
                        }

                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

                        // A stop that follows CLOSE skips this block entirely, leaving the list
                        // and mixEnterProg as they were.
                        if (_IsMouseHookStop == false)
                        {
                            // A recording is kept only if it has steps and every press was matched
                            // by a release; for example 3 downs and 2 ups fail here and the list
                            // reverts to softProg.
                            if (mixEnterProg.step > 0 &&(mixEnterProg.downCnt <= mixEnterProg.upCnt))
                            {
                                // Recalculation runs first so mixEnterProg holds gaps between
                                // steps, not raw timestamps, when LoadSoftProg builds the rows
                                // from it.
                                Recalculation(mixEnterProg);
                                LoadSoftProg(mixEnterProg);
                                MixEnterViewModel.Instance.ProgFlagInit(mixEnterProg);    //初始化Me1进入的自定义录制标志
                            }
                            else
                            {
                                // Restores the rows of the program captured on Open, if it had
                                // any; an empty softProg leaves the list empty.
                                if (softProg.step > 0)
                                {
                                    LoadSoftProg(softProg);
                                    MixEnterViewModel.Instance.ProgFlagInit(softProg);    //初始化Me1进入的自定义录制标志
                                }
                                // Clearing mixEnterProg makes Save fall back to softProg and makes
                                // late hook events be ignored.
                                MixEnterViewModel.Instance.KeyDownClear();
                                mixEnterProg = null;
                            }
                        }
                        else
                        {
                            // Consumes the CLOSE flag so the next recording stops normally.
                            _IsMouseHookStop = false;
                        }
                        // The tip clears after every stop, whether the recording was kept or not.
                        ProgFullTipShow = false;
                    }

                    this.RaisePropertyChanged("IsRecording");
                }

            }
        }

        /// <summary>
        /// Only the list and the right-menu command are set up here; the hook thread waits for the
        /// first OPEN.
        /// </summary>
        public ME_CustomViewModel()     //View构造 执行
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }

        /// <summary>
        /// Each time the view loads, the key's program is reloaded through the page command with
        /// "Open".
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            //初始化TIP
            IsTipShow = false;
            PageCmd.Execute("Open");
        }

        private RelayCommand _RightMenuOpen = null;
        /// <summary>
        /// The setter raises no change notification; the command is assigned once in the
        /// constructor.
        /// </summary>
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
        /// 显示右侧菜单
        /// </summary>
        /// <param name="parameter"></param>
        public void RightMenuOpen_Execute(object parameter)
        {
            // The delay menu opens only outside recording and only when there are rows for it to
            // edit.
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }

        /// <summary>
        /// Recording is stopped first so the hook is removed before the list is emptied; clearing
        /// ProgList here matters because OPEN appends rows without clearing.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            //初始界面的x清除编辑小色块
            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            //右侧菜单关闭
            if (IsRightOpen == true)
            {
                IsRightOpen = false;
            }
            if (ProgList.Count > 0)
                ProgList.Clear();
            if (IsRoll == 1)
                IsRoll = 0;
        }

        /// <summary>
        /// The setter writes the flag without a change notification, so nothing bound to it is
        /// refreshed.
        /// </summary>
        public Boolean IsMouseHookStop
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
        public override void PageCmd_Execute(object parameter)
        {
            // Parsing ignores case, so "Open" matches OPEN; a string that names no member makes
            // Enum.Parse throw ArgumentException.
            ME_CustomPageCMD sw = (ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), parameter as string, true);
            switch (sw)
            {
                case ME_CustomPageCMD.OPEN:
                    {
                        IsRecording = false;
                        // Stopping any recording and clearing the CLOSE flag puts the page in a
                        // known state before the key's program is read.
                        _IsMouseHookStop = false;
                        //ME进入的自定义
                        softProg = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();

                        mixEnterProg = null;
                        //绑定程序步骤集合
                        if (softProg.step > 0)
                        {
                            // Rows are appended, so the list is expected to be empty on entry,
                            // which UnloadedCmd_Execute ensures.
                            for (int i = 0; i < softProg.step; i++)
                            {
                                ProgList.Add(new ME_CustomStep(softProg, i,true));
                            }
                            MixEnterViewModel.Instance.ProgFlagInit(softProg);
                            //绑定循环参数
                            IsRoll = softProg.isRoll;
                            
                            // The stored rollDelay includes the last step's delay, as UpdateMEProg
                            // adds it, so subtracting it recovers the user's pause; for example a
                            // stored 1200 with a last delay of 1000 shows 200.
                            if(IsRoll == 1)
                            {
                                //循环下降0步：时间为0；1的时间为录制的相对时间；2的时间为录制的相对时间
                                RollDelay = softProg.rollDelay - Convert.ToUInt32(softProg.delay[softProg.step - 1]);
                            }
                        }
                        else
                        {
                            // A key with no program opens with looping off and the default 200
                            // pause.
                            IsRoll = 0;
                            RollDelay = 200;
                        }
                        //第一次打开开启线程，后面不执行
                        if (hookThread == null)
                            CreateThread();
                        // IsEnabled is raised on OPEN and lowered on CLOSE.
                        IsEnabled = true;
                        break;
                    }
                case ME_CustomPageCMD.SAVE:
                    {
                        // Saving uses the rows as they are now, including any delays the user
                        // edited.
                        UpdateMEProg();
                        break;
                    }
                case ME_CustomPageCMD.CLOSE:
                    {
                        IsEnabled = false;
                       
                        // Marks the page as closed so that a recording stopped after this point is
                        // discarded instead of loaded.
                        _IsMouseHookStop = true;
                        break;
                    }
                case ME_CustomPageCMD.APPLY_DELAY:
                    {
                        // First row is forced to "0" and the rest take TotalDelay; with "50" and
                        // three rows the intervals become 0, 50, 50, which Save turns into delays
                        // 0, 50, 100.
                        if (ProgList.Count > 0)
                        {
                            ProgList[0].Interval = "0";     //第一次必须为0
                            for (int i = 1; i < ProgList.Count; i++)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }
                        IsRightOpen = false;
                        break; ;
                    }
                case ME_CustomPageCMD.CANCEL_DELAY:
                    {
                        // Cancel only closes the menu; TotalDelay keeps what was typed until the
                        // menu opens again.
                        IsRightOpen = false;
                        break; ;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Forces the first step's delay to 0 and rebuilds the rows from the program; both callers
        /// check step &gt; 0 first, so the exception is not reached from them.
        /// </summary>
        private void LoadSoftProg(ME_Custom soft_prog)
        {
            if (soft_prog.step > 0)
            {
                soft_prog.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                for (int i = 0; i < soft_prog.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(soft_prog, i,false));
                }
                
            }
            else
            {
                throw new Exception("文件中没有可载入的软件宏");
            }
        }

        /// <summary>
        /// Rewrites the delays in place; with one step the loop body never runs, and with none it
        /// does nothing.
        /// </summary>
        private void Recalculation(ME_Custom _prog)
        {
            int npp;
            //录制步骤0步的时间为0；1的时间为录制的相对时间；2的时间为录制的相对时间
            for (npp = _prog.step - 1; npp > 0; npp--)
            {
                // Converts absolute timestamps into gaps between steps. It runs backwards so each
                // subtraction still reads the unmodified previous timestamp. Example: delays 0,
                // 100, 250, 400 become 0, 100, 150, 150. The loop stops above index 0, and
                // LoadSoftProg later forces index 0 to 0.
                _prog.delay[npp] = _prog.delay[npp] - _prog.delay[npp - 1];
            }

        }


        /// <summary>
        /// Runs on the polling thread; the low byte of hwnd indexes VK_TO_INDEX for row and column,
        /// EnterDetected may adjust them, and only physical keys are passed to the UI thread.
        /// </summary>
        private void DataReceived(uint delay, int wParam, int hwnd, bool isMouse)
        {
            byte row = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
            byte col = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];
            //解决随心换(hardware_index) 匹配问题
            KeyList.EnterDetected(hwnd, ref row, ref col);
            if (KeyList.IsPhyKey(row, col))
            {
                // Invoke blocks the polling thread until the UI thread finishes, so events are
                // handled one at a time in ring order and mixEnterProg is only touched on the UI
                // thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Recording may have stopped between reading the ring and reaching the UI
                    // thread.
                    if (mixEnterProg == null)
                    {
                        return;
                    }
                    if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                    {
                        // A down is recorded only when neither the keyboard nor the mouse flag
                        // already holds the key, so repeated downs while a key is held add no
                        // steps.
                        if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false && MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false)
                        {
                            // The counters advance even once the program is full, so the balance
                            // check at stop still compares every press with every release.
                            mixEnterProg.downCnt++;

                            // At 800 steps new presses are dropped and the tip is shown; step
                            // stays at 800.
                            if (mixEnterProg.step < 800)
                            {
                                mixEnterProg.delay[mixEnterProg.step] = delay;
                                mixEnterProg.row[mixEnterProg.step] = row;
                                mixEnterProg.col[mixEnterProg.step] = col;
                                mixEnterProg.status[mixEnterProg.step] = 1;
                                mixEnterProg.step++;                                
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }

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
                        // An up is recorded only when the last of the two sources lets go; for
                        // example a keyboard down, a mouse down and a keyboard up add no step
                        // until the mouse up arrives.
                        if (isMouse)
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                            if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == true)
                                return;
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsKeyDown = false;
                            if (MixEnterViewModel.Instance.meb[col, row].IsMouseDown == true)
                                return;
                        }
                        // The up step is recorded with the same 800 limit as downs.
                        mixEnterProg.upCnt++;

                        if (mixEnterProg.step < 800)
                        {
                            mixEnterProg.delay[mixEnterProg.step] = delay;
                            mixEnterProg.row[mixEnterProg.step] = row;
                            mixEnterProg.col[mixEnterProg.step] = col;
                            mixEnterProg.status[mixEnterProg.step] = 0;
                            mixEnterProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Same press and release rules as DataReceived, but row and column arrive ready to use and
        /// no physical-key check is made; state 1 is a press and anything else a release.
        /// </summary>
        private void DataReceived_Mouse(uint delay, byte state, byte row, byte col)
        {
            

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (mixEnterProg == null)
                {
                    return;
                }
                if (state == 1)
                {
                    //本身按键没按下，只有一次按下时间

                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false && MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false)
                    {
                        mixEnterProg.downCnt++;

                        if (mixEnterProg.step < 800)
                        {
                            mixEnterProg.delay[mixEnterProg.step] = delay;
                            mixEnterProg.row[mixEnterProg.step] = row;
                            mixEnterProg.col[mixEnterProg.step] = col;
                            mixEnterProg.status[mixEnterProg.step] = 1;
                            mixEnterProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // The mouse flag is set even when the press was not recorded, so the later
                    // release is matched against it.
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;

                }
                else
                {
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == true)
                        return;

                    mixEnterProg.upCnt++;

                    if (mixEnterProg.step < 800)
                    {
                        mixEnterProg.delay[mixEnterProg.step] = delay;
                        mixEnterProg.row[mixEnterProg.step] = row;
                        mixEnterProg.col[mixEnterProg.step] = col;
                        mixEnterProg.status[mixEnterProg.step] = 0;
                        mixEnterProg.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }


        /// <summary>
        /// Works only with a selected connection; it lowers EnabledLevel, and the failure paths
        /// raise it back only when it has gone below zero, while the write path leaves it lowered.
        /// </summary>
        private void UpdateMEProg()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                // A fresh recording with steps takes priority over the program read on Open.
                ME_Custom prog = null;
                //打开时保存的文件
                if (mixEnterProg != null &&mixEnterProg.step > 0 )
                {
                    //赋值界面delay到prog中，和界面显示一致
                    if (!TryGetProgDelay(mixEnterProg))
                    {
                        // Invalid interval text in the list aborts the save before anything is
                        // changed on the key or sent.
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            MainWindowViewModel.Instance.EnabledLevel++;
                        return;
                    }

                    mixEnterProg.isRoll = IsRoll;
                    if (RollDelay < 1)          //最小1ms，为了定时精确
                    {
                        RollDelay = 1;
                    }
                    // The stored rollDelay counts from the start of playback: pause plus the last
                    // cumulative delay; for example a pause of 200 after a last delay of 1000
                    // stores 1200, which OPEN later reverses.
                    mixEnterProg.rollDelay = RollDelay + Convert.ToUInt32(mixEnterProg.delay[mixEnterProg.step - 1]);

                    prog = mixEnterProg;
                }
                else if (softProg != null && softProg.step > 0)
                {
                    if (!TryGetProgDelay(softProg))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                            MainWindowViewModel.Instance.EnabledLevel++;
                        return;
                    }

                    softProg.isRoll = IsRoll;
                    // Unlike a fresh recording, softProg keeps its earlier rollDelay when looping
                    // is off.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)          //最小1ms，为了定时精确
                        {
                            RollDelay = 1;
                        }
                        softProg.rollDelay = RollDelay + Convert.ToUInt32(softProg.delay[softProg.step - 1]);
                    }

                    prog = softProg;
                }

                //写入硬件
                if (prog != null && prog.step > 0)
                {
                    // The key model is updated first because the header packet reads locked, mode,
                    // colour and loop values back from it.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;    //非锁定
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = prog;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;     //自定义短按支持无延迟执行
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;        //循环
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = prog.rollDelay;

                    // total_step goes into bytes 3 and 4 of the header, low byte first.
                    UInt16 total_step = MixEnterViewModel.Instance.GetAllStep();

                    // Header layout: bytes 0 to 2 fixed, 3 and 4 total_step, 5 and 6 the key's
                    // column and row, 7 to 12 key settings and colour, 13 loop flag, 14 to 17
                    // rollDelay low byte first, 18 and 19 step count; the write order does not
                    // matter because all go into the same slot.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)total_step;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(total_step >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)prog.step;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(prog.step >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = prog.isRoll;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog.rollDelay);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(prog.rollDelay >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(prog.rollDelay >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(prog.rollDelay >> 24);
                    // The slot is filled first and writeAddr advances only after WaitSendBufRoom
                    // returns; the index wraps at 512.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                    // nn is steps per packet; with nn = 1 the remainder is always 0, so prog_part
                    // equals step and prog_step is 1, e.g. 5 steps give 5 packets of one step
                    // each.
                    UInt16 prog_part, prog_step, npp, nn = 1;

                    if (prog.step % nn == 0)
                    {
                        prog_part = (UInt16)(prog.step / nn);
                        prog_step = nn;
                    }
                    else
                    {
                        prog_part = (UInt16)(prog.step / nn + 1);
                        prog_step = (UInt16)(prog.step % nn);
                    }

                    // Each step packet carries bytes 0 to 2 fixed, 3 and 4 the packet count, 5 and
                    // 6 this packet's index, 7 steps in it, 8 and 9 column and row, 10 and 11
                    // total steps, then 8 bytes per step from byte 12.
                    for (npp = 0; npp < prog_part; npp++)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 10;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)(prog_part);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(prog_part >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (Byte)npp;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (Byte)(npp >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (Byte)(prog_step);      //幅度
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (Byte)(prog.step);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (Byte)(prog.step >> 8);

                        // Only the last packet uses prog_step; earlier packets carry nn steps.
                        int nnn = (npp == prog_part - 1) ? prog_step : nn;
                        for (int j = 0; j < nnn; j++)
                        {
                            // Per step: delay at 12 to 15 low byte first, column at 17, row at 18,
                            // status at 19; offset 16 is not written here. With nn = 1, j is
                            // always 0 and n equals npp.
                            int n = (int)npp + j;
                            int offset = j * 8;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = (Byte)(prog.delay[n]);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = (Byte)(prog.delay[n] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + offset] = (Byte)(prog.delay[n] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + offset] = (Byte)(prog.delay[n] >> 24);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = prog.col[n];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = prog.row[n];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = prog.status[n];
                        }
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }

                    // Redraws the edited key so its new mode and colour show on the main layout.
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else
                {
                    // Nothing to write, such as no recording and an empty softProg, undoes the
                    // earlier decrement only if it went below zero.
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        /// <summary>
        /// Turns the rows' intervals into cumulative delays, delay[i] being the sum of intervals 0
        /// to i; intervals 0, 100, 150 give 0, 100, 250, the reverse of Recalculation.
        /// </summary>
        private void GetProgDelay(ME_Custom _prog)
        {
            for (UInt16 npp = 0; npp < ProgList.Count; npp++)
            {
                _prog.delay[npp] = 0;
                if (npp > 0)
                {
                    for (UInt16 nik = 0; nik <= npp; nik++)
                    {
                        // Convert.ToUInt32 throws on text that is not a number or is outside the
                        // UInt32 range; entries written before the failing row keep their new
                        // values.
                        _prog.delay[npp] += Convert.ToUInt32(ProgList[nik].Interval);
                    }
                }
                else
                {
                    _prog.delay[npp] = Convert.ToUInt32(ProgList[npp].Interval);
                }
            }
        }

        /// <summary>
        /// Only format and overflow errors become false; any other exception reaches the caller.
        /// </summary>
        private bool TryGetProgDelay(ME_Custom _prog)
        {
            try
            {
                GetProgDelay(_prog);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        /// <summary>
        /// The gate starts closed, so the new thread blocks until recording first opens it.
        /// </summary>
        private void CreateThread()
        {
            hookReceEvent = new System.Threading.ManualResetEvent(false);
            hookThread = new Thread(DataReceived_Thread_Event);
            hookThread.Priority = ThreadPriority.Highest;           //设置线程最高优先级
            hookThread.Start();
        }
        /// <summary>
        /// Each pass waits on the gate, takes one entry from each ring if present, then sleeps 1
        /// ms; both rings wrap at MAX_PROG_STEP.
        /// </summary>
        private void DataReceived_Thread_Event()
        {
            while (true)
            {
                hookReceEvent.WaitOne();
                // A local copy keeps this pass on one hook even if recording stops and the field
                // is set to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    //键盘
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        //KBMODE.KB.INDEX
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // Keyboard entries carry the message code in wParam and the key code
                            // in hwnd.
                            DataReceived(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                            hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                            hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                            false);     //消息不是否为鼠标消息
                        }
                        else
                        {
                            while (true) ;          //用于测试 其产生的原因，HOOK里面处理时发生异常
                        }
                        // The read index advances only after the handler returns, which Invoke
                        // makes wait for the UI thread.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    //鼠标
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Mouse entries already carry the press state and the key's row and
                        // column.
                        DataReceived_Mouse(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        // The mouse ring is read in the same pass as the keyboard ring, one entry
                        // each per pass.
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The 1 ms pause keeps the loop from spinning at full speed while the gate stays
                // open.
                Thread.Sleep(1);
            }
        }
    }
}

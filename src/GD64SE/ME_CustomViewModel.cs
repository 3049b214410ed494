/*
 * Records a key sequence into a custom program for the selected key, lets the user edit the delay
 * of each step, and sends the result to a connected keyboard. Setting IsRecording to true creates
 * a fresh 800-step program, tells the device to enter hook mode, and releases a high-priority
 * worker thread. That thread drains two ring buffers filled by Hook, one for hooked key events and
 * one for on-screen clicks, and turns each event into a press or release step on the UI thread.
 * Stopping a recording converts the recorded timestamps into gaps and fills ProgList, or falls
 * back to the program read on OPEN. SAVE turns the ProgList intervals back into cumulative delays,
 * stores the program in the shared key table, and queues one settings packet plus one packet per
 * step in the device's 512-slot send ring.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Threading;

namespace RenraDex.Keyboard.GD64SE
{
    /// <summary>
    /// Page view model whose state is spread across MixEnterViewModel (selected key, per-key flags
    /// in meb, colour) and NavigationViewModel (connection list and the stored per-key table); OPEN
    /// must run before any recording starts, because it creates the worker thread and the event
    /// that recording sets.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared instance, created on the first read if nothing has been assigned; the setter can
        /// replace it, and later reads then return the replacement.
        /// </summary>
        public static ME_CustomViewModel Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ME_CustomViewModel();
                }
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }
        private static ME_CustomViewModel _Instance = null;

        //---------------------------------------------------------
        // Filed
        //---------------------------------------------------------
        private uint _RollDelay = 200;
        /// <summary>
        /// Delay text that APPLY_DELAY copies into every step after the first;
        /// RightMenuOpen_Execute resets it to "200" each time the panel opens.
        /// </summary>
        private string _TotalDelay = "200";

        /// <summary>
        /// One row per step of the program on screen; ProgToUI rebuilds it, and UIToProg and the
        /// SAVE path read it back.
        /// </summary>
        private ObservableCollection<ME_CustomStep> _ProgList;
        /// <summary>
        /// 1 while the program repeats, 0 otherwise; it is copied into the chosen program's isRoll
        /// on save.
        /// </summary>
        private byte _IsRoll;
        private bool _IsRightOpen;
        private bool _IsTipShow;
        /// <summary>
        /// Set by CLOSE so that the next stop of recording discards the recording instead of
        /// showing it; the stop path clears it again.
        /// </summary>
        private bool IsForceQuit;
        /// <summary>
        /// Becomes true when a recording hits the 800-step limit; every stop of recording clears
        /// it.
        /// </summary>
        private bool _ProgFullTipShow;
        private bool _IsRecording;
        /// <summary>
        /// Active hook while recording, null otherwise; the worker thread reads this field on every
        /// pass, so it is set to null when recording stops.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Clone() of the selected key's stored program, taken on OPEN; it is the fallback whenever
        /// the new recording has no steps or has unbalanced presses and releases.
        /// </summary>
        private ME_Custom _MeOld;
        /// <summary>
        /// Program being recorded, with room for 800 steps; its delays hold hook timestamps until
        /// MeNewToMeOld turns them into gaps. It is null between OPEN and the first recording.
        /// </summary>
        private ME_Custom _MeNew;
        /// <summary>
        /// Only read and written through IsMouseHookStop in the code here.
        /// </summary>
        private bool _IsMouseHookStop = false;
        /// <summary>
        /// Created once by ProgRecognizeThreadInit; the null check in OPEN stops later OPENs from
        /// starting a second thread.
        /// </summary>
        private Thread _ProgRecognizeThread = null;
        /// <summary>
        /// Gate for the worker thread: set while recording so the FIFOs are drained, and reset when
        /// the hook is cleared so that WaitOne blocks the thread.
        /// </summary>
        private ManualResetEvent _ProgRecognizeEvent;

        /// <summary>
        /// Only the list and the right-click command are set up here; the recognition thread and
        /// its event wait for the first OPEN.
        /// </summary>
        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
        }
        //---------------------------------------------------------
        // Property
        //---------------------------------------------------------
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get
            {
                return _ProgList;
            }
            set
            {
                _ProgList = value;
                OnPropertyChanged("ProgList");
            }
        }
        public byte IsRoll
        {
            get
            {
                return _IsRoll;
            }
            set
            {
                _IsRoll = value;
                // Turning roll on while RollDelay is 0 raises it to 30; a nonzero delay, or
                // turning roll off, leaves RollDelay as it is.
                if ((_IsRoll == 1) && (RollDelay == 0))
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }
        public uint RollDelay
        {
            get
            {
                return _RollDelay;
            }
            set
            {
                // Convert.ToUInt16 throws OverflowException above 65535, so the stored value stays
                // within 0..65535 even though the property type is uint.
                _RollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }
        public bool IsRightOpen
        {
            get
            {
                return _IsRightOpen;
            }
            set
            {
                _IsRightOpen = value;
                OnPropertyChanged("IsRightOpen");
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
                OnPropertyChanged("TotalDelay");
            }
        }
        public bool IsTipShow
        {
            get
            {
                return _IsTipShow;
            }
            set
            {
                _IsTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }
        public bool ProgFullTipShow
        {
            get
            {
                return _ProgFullTipShow;
            }
            set
            {
                _ProgFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }
        public bool IsRecording
        {
            get
            {
                return _IsRecording;
            }
            set
            {
                // Only a real change runs the start or stop path, so repeated false assignments
                // from OPEN and UnloadedCmd_Execute do the stop work at most once.
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording)
                    {
                        // 清空一切
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // Fresh program with room for 800 steps, the same limit both recording
                        // methods check before writing a step.
                        _MeNew = new ME_Custom(800);
                        // A CLOSE left over from earlier must not cancel this new recording.
                        IsForceQuit = false;

                        // 禁用 进入按键驱动功能
                        if ((NavigationViewModel.Instance.conn_index != -1) &&
                            (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            var js = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev;
                            js.HOOK_OP_CMD();
                        }

                        // The hook is assigned before Set so that the released worker finds a
                        // non-null hook. The event is created by OPEN, so recording before the
                        // first OPEN would reach a null event here.
                        hook = new Hook(HookMode.KB);
                        _ProgRecognizeEvent.Set();
                    }
                    else
                    {
                        // Once the field is null, the worker skips both FIFOs, so entries still
                        // left in them are not read; Reset then blocks the worker on its next
                        // WaitOne.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            _ProgRecognizeEvent.Reset();
                        }

                        if ((NavigationViewModel.Instance.conn_index != -1) &&
                            (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            var js = NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev;
                            js.HOOK_ED_CMD();
                        }

                        // A recording is kept only if it has steps and every press has a release
                        // (downCnt <= upCnt). Example: press A, press B, release A, stop: downCnt
                        // is 2 and upCnt is 1, so _MeOld is shown instead if it has steps.
                        if (IsForceQuit == false)
                        {
                            if ((_MeNew.step > 0) && (_MeNew.downCnt <= _MeNew.upCnt))
                            {
                                // MeNewToMeOld turns the timestamps into gaps before ProgToUI
                                // builds rows from _MeNew and ProgFlagInit reads it.
                                MeNewToMeOld();
                                ProgToUI(_MeNew);
                                MixEnterViewModel.Instance.ProgFlagInit(_MeNew);
                            }
                            else if (_MeOld.step > 0)
                            {
                                ProgToUI(_MeOld);
                                MixEnterViewModel.Instance.ProgFlagInit(_MeOld);
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                            else
                            {
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            // CLOSE path: the recording is dropped and the flag is consumed, so
                            // the next stop behaves normally.
                            IsForceQuit = false;
                        }
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        /// <summary>
        /// Every load hides the tip and runs OPEN, which loads the selected key's program and makes
        /// sure the worker thread and its event exist.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        #region 右键打开编程栏的命令响应
        public RelayCommand RightMenuOpen
        {
            get { return _RightMenuClick; }
            set
            {
                _RightMenuClick = value;
            }
        }
        private RelayCommand _RightMenuClick;
        public void RightMenuOpen_Execute(object parameter)
        {
            // The delay panel opens only for an existing program and only while not recording; its
            // delay text starts at 200 each time.
            if ((IsRecording == false) && (ProgList.Count > 0))
            {
                TotalDelay = "200";
                IsRightOpen = true;
            }
        }
        #endregion

        public override void UnloadedCmd_Execute(object parameter)
        {
            // A recording still running is stopped first, which removes the hook and sends
            // HOOK_ED_CMD before the page state is cleared.
            IsRecording = false;
            // 退出时需要做的事情
            if (MixEnterViewModel.Instance.curKey != null)
            {
                // The selected key is deselected and redrawn from the stored table, which SAVE may
                // have changed.
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(
                    MixEnterViewModel.Instance.curKeyColNum,
                    MixEnterViewModel.Instance.curKeyRowNum);
            }
            if (IsRightOpen == true)
            {
                IsRightOpen = false;
            }
            // Emptied here because OPEN appends to ProgList without clearing it.
            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
        }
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
        #region 页面操作的命令响应
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse ignores case here and throws ArgumentException for a name that is not an
            // ME_CustomPageCMD member; the cast needs the parameter to be a string.
            ME_CustomPageCMD pageCmd = (ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true);

            switch (pageCmd)
            {
                case ME_CustomPageCMD.OPEN:
                    // Ends any running recording before the page is reloaded; IsForceQuit is
                    // cleared just after, so a pending CLOSE does not affect later recordings.
                    IsRecording = false;
                    IsForceQuit = false;
                    // The program of the key at curKeyColNum and curKeyRowNum is taken through
                    // Clone(); the key table itself changes only on SAVE.
                    _MeOld = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    // Null until a recording starts, so a SAVE before any recording falls back to
                    // _MeOld.
                    _MeNew = null;
                    if (_MeOld.step > 0)
                    {
                        for (int i = 0; i < _MeOld.step; i++)
                        {
                            // Rows are added after any rows already in ProgList;
                            // UnloadedCmd_Execute is what empties the list.
                            ProgList.Add(new ME_CustomStep(_MeOld, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(_MeOld);

                        IsRoll = _MeOld.isRoll;
                        if (IsRoll == 1)
                        {
                            // The stored rollDelay counts from the start of the program, so the
                            // last step's delay is subtracted to show only the pause before
                            // repeating. Example: rollDelay 600 with a last delay of 400 shows
                            // RollDelay 200, and SAVE adds the 400 back.
                            RollDelay = _MeOld.rollDelay - Convert.ToUInt32(_MeOld.delay[_MeOld.step - 1]);
                        }
                    }
                    else
                    {
                        IsRoll = 0;
                        RollDelay = 200;                         // 默认就是无滚动，无滚动下这个值没用
                    }

                    // The worker thread and its event are created on the first OPEN only and
                    // reused by every later OPEN.
                    if (_ProgRecognizeThread == null)
                    {
                        ProgRecognizeThreadInit();
                    }
                    IsEnabled = true;
                    break;

                case ME_CustomPageCMD.SAVE:
                    // Saves whatever ProgList shows: the new recording if it is complete,
                    // otherwise the program loaded on OPEN.
                    ProgToMixEnter();
                    break;

                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    // Marks the next stop of recording as a cancel; the stop path in IsRecording
                    // reads this flag and clears it.
                    IsForceQuit = true;
                    break;

                case ME_CustomPageCMD.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step always gets 0 and every later step gets the same
                        // TotalDelay. Example: TotalDelay "50" over 3 steps gives intervals 0, 50,
                        // 50, which become cumulative delays 0, 50, 100 on save.
                        ProgList[0].Interval = "0";
                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }
                    IsRightOpen = false;
                    break;

                case ME_CustomPageCMD.CANCEL_DELAY:
                    // Closes the panel without changing any Interval.
                    IsRightOpen = false;
                    break;
            }
        }

        //-----------------------------------------------------------------------------
        // ME_Custom的delay内容变成ProgList的Interval
        //-----------------------------------------------------------------------------
        private void ProgToUI(ME_Custom me)
        {
            // A program with no steps throws, so callers check step > 0 first, as both calls in
            // IsRecording do.
            if (me.step > 0)
            {
                // The first step's delay is zeroed in the program object itself, not only in the
                // displayed rows.
                me.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    // Replaces the rows, unlike OPEN, which appends.
                    ProgList.Clear();
                }
                for (int i = 0; i < me.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(me, i, false));
                }
            }
            else
            {
                throw new Exception("程序出错");
            }
        }
        //-----------------------------------------------------------------------------
        // ME_Custom的delay带着时间戳，变成间隔时间
        //-----------------------------------------------------------------------------
        private void MeNewToMeOld()
        {
            // Converts absolute timestamps into gaps between steps, working from the end backwards
            // so each subtraction still reads the absolute value of the step before it. Index 0
            // is left as it is, and ProgToUI then forces it to zero. Example:
            // 0,100,250,400 becomes 0,100,150,150.
            for (int i = _MeNew.step - 1; i > 0; i--)
            {
                _MeNew.delay[i] = _MeNew.delay[i] - _MeNew.delay[i - 1];
            }
        }
        //-----------------------------------------------------------------------------
        // 钩子过来的结果变成ProgList列表信息
        //-----------------------------------------------------------------------------
        private void HookToKeyboardList(uint delay, int wParam, int vkCode, bool isMouse)
        {
            // The low byte of vkCode selects a row and a column from VK_TO_INDEX; EnterDetected
            // can then change them, and IsPhyKey drops codes that have no key at that position.
            byte row = KeyList.VK_TO_INDEX[vkCode & 255, 0];
            byte col = KeyList.VK_TO_INDEX[vkCode & 255, 1];
            KeyList.EnterDetected(vkCode, ref row, ref col);
            if (KeyList.IsPhyKey(row, col))
            {
                // meb and the program use a row index one lower than the table gives.
                row = (byte)(row - 1);
                // Dispatcher.Invoke blocks the worker until the UI thread has run this block, so
                // _MeNew and meb are changed only on the UI thread and FIFO entries are applied in
                // order.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if ((wParam == Hook.WM_KEYDOWN) || (wParam == Hook.WM_SYSKEYDOWN))
                    {
                        // A press is recorded only when neither the key flag nor the mouse flag is
                        // set, so repeats of a held key, or a key already held by an on-screen
                        // click, add no step. Example: holding A through three repeats and then
                        // releasing gives two steps, a press and a release.
                        if ((MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false) && (MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false))
                        {
                            // downCnt grows even when the program is full, which keeps it
                            // comparable with upCnt for the completeness check on stop.
                            _MeNew.downCnt++;
                            if (_MeNew.step < 800)
                            {
                                _MeNew.delay[_MeNew.step] = delay;
                                _MeNew.row[_MeNew.step] = row;
                                _MeNew.col[_MeNew.step] = col;
                                _MeNew.status[_MeNew.step] = 1;
                                _MeNew.step++;
                            }
                            else
                            {
                                // At 800 steps nothing more is stored; the tip is shown instead
                                // and is cleared when recording stops.
                                ProgFullTipShow = true;
                            }
                        }

                        if (isMouse == true)
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsKeyDown = true;
                        }
                    }
                    else if ((wParam == Hook.WM_KEYUP) || (wParam == Hook.WM_SYSKEYUP))
                    {
                        // A release clears only its own source's flag; if the other source still
                        // holds the key, no release step is written, so a key held by both sources
                        // is recorded as one press and one release.
                        if (isMouse == true)
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                            if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == true)
                            {
                                return;
                            }
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsKeyDown = false;
                            if (MixEnterViewModel.Instance.meb[col, row].IsMouseDown == true)
                            {
                                return;
                            }
                        }
                        _MeNew.upCnt++;
                        if (_MeNew.step < 800)
                        {
                            _MeNew.delay[_MeNew.step] = delay;
                            _MeNew.row[_MeNew.step] = row;
                            _MeNew.col[_MeNew.step] = col;
                            _MeNew.status[_MeNew.step] = 0;
                            _MeNew.step++;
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
        /// Applies the same recording rules as HookToKeyboardList to on-screen clicks. These arrive
        /// already as a row and a column, so no code lookup or row shift is applied; state 1 is a
        /// press and any other value a release.
        /// </summary>
        private void ClickToKeyboardlist(uint delay, byte state, byte row, byte col)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (state == 1)
                {
                    if ((MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false) && (MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false))
                    {
                        _MeNew.downCnt++;
                        if (_MeNew.step < 800)
                        {
                            _MeNew.delay[_MeNew.step] = delay;
                            _MeNew.row[_MeNew.step] = row;
                            _MeNew.col[_MeNew.step] = col;
                            _MeNew.status[_MeNew.step] = 1;
                            _MeNew.step++;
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

                    _MeNew.upCnt++;
                    if (_MeNew.step < 800)
                    {
                        _MeNew.delay[_MeNew.step] = delay;
                        _MeNew.row[_MeNew.step] = row;
                        _MeNew.col[_MeNew.step] = col;
                        _MeNew.status[_MeNew.step] = 0;
                        _MeNew.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            }));
        }

        //-----------------------------------------------------------------------------
        // ProgList列表信息变成四维数组
        //-----------------------------------------------------------------------------
        private void UIToProg(ME_Custom me)
        {
            // Rebuilds each step's delay as the running total of the Interval strings, so the
            // program holds times measured from its start. Example: intervals 0, 100, 150 give
            // delays 0, 100, 250, which undoes MeNewToMeOld. Convert.ToUInt32 throws on text that
            // is not a number, which is why ProgToMixEnter checks every Interval first.
            for (int i = 0; i < ProgList.Count; i++)
            {
                me.delay[i] = 0;
                if (i > 0)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        me.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    // Index 0 keeps its own interval, which APPLY_DELAY sets to 0.
                    me.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }
        //-----------------------------------------------------------------------------
        // 保持到全局画图，并发送固件
        //-----------------------------------------------------------------------------
        private void ProgToMixEnter()
        {
            // Nothing is saved or sent without a selected connection, that is, while conn_index is
            // -1.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // A delay that is not a whole number stops the save before anything is changed.
                foreach (ME_CustomStep item in ProgList)
                {
                    uint parsed;
                    if (!uint.TryParse(item.Interval, out parsed))
                    {
                        return;
                    }
                }
                // EnabledLevel is lowered before sending; on this path only the branch that saves
                // nothing raises it back, and only while it is below zero.
                MainWindowViewModel.Instance.EnabledLevel--;
                ME_Custom m = null;
                // The new recording is used when it has steps and downCnt <= upCnt, otherwise
                // _MeOld when it has steps; either way, UIToProg first rewrites the chosen
                // program's delays from the rows in ProgList.
                if ((_MeNew != null) && (_MeNew.step > 0) && (_MeNew.downCnt <= _MeNew.upCnt))
                {
                    UIToProg(_MeNew);
                    _MeNew.isRoll = IsRoll;
                    // A zero pause is raised to 1 before being added to the last cumulative delay.
                    // Example: last delay 400 and RollDelay 200 give rollDelay 600. This branch
                    // computes rollDelay whether roll is on or off.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    _MeNew.rollDelay = RollDelay + Convert.ToUInt32(_MeNew.delay[_MeNew.step - 1]);
                    m = _MeNew;
                }
                else if ((_MeOld != null) && (_MeOld.step > 0))
                {
                    UIToProg(_MeOld);
                    _MeOld.isRoll = IsRoll;
                    // Here rollDelay is recomputed only while roll is on; with roll off, the value
                    // from the clone is kept.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        _MeOld.rollDelay = RollDelay + Convert.ToUInt32(_MeOld.delay[_MeOld.step - 1]);
                    }
                    m = _MeOld;
                }

                if ((m != null) && (m.step > 0))
                {
                    // The chosen program replaces the selected key's custom entry in the shared
                    // table, with locked 0, mode 5, isMulti 1, and the RGB flag and colour from
                    // MixEnterViewModel; the packet below sends these same fields.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = m;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = m.rollDelay;

                    // The value from GetAllStep is read after the table update above and goes into
                    // bytes 3 and 4 of the settings packet, low byte first.
                    ushort cnt = MixEnterViewModel.Instance.GetAllStep();

                    /*-----------------------------------------------------*/
                    /*  发送按键高级设置命令                               */
                    /*-----------------------------------------------------*/
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                    // Settings packet in the current ring slot: bytes 0 and 1 are 8 and 9, byte 2
                    // is 0, bytes 5 and 6 hold the column and row, and bytes 7 to 12 hold locked,
                    // mode, RGB flag and colour.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(cnt);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;

                    // Bytes 18 and 19 carry m.step, low byte first, so counts up to 65535 fit; a
                    // recording stops adding steps at 800.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)(m.step);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(m.step >> 8);
                    // Byte 13 is isRoll, and bytes 14 to 17 hold rollDelay low byte first.
                    // Example: 600 is sent as 0x58, 0x02, 0, 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = m.isRoll;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(m.rollDelay);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(m.rollDelay >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(m.rollDelay >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(m.rollDelay >> 24);
                    // WaitSendBufRoom is called before writeAddr moves on, and the index then
                    // wraps at 512 slots.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;


                    /*-----------------------------------------------------*/
                    /*  发送按键自定义命令                                 */
                    /*-----------------------------------------------------*/
                    int packetCnt;
                    int remainder;
                    // One step per packet: every step count divides by 1, so packetCnt equals
                    // m.step and remainder is 1. Example: 5 steps give packets 0 to 4, each
                    // carrying one step.
                    if ((m.step % 1) == 0)
                    {
                        packetCnt = (m.step / 1);
                        remainder = 0x00000001;
                    }
                    else
                    {
                        packetCnt = (m.step / 1) + 0x00000001;
                        remainder = m.step % 1;
                    }
                    for (int i = 0; i < packetCnt; i++)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 10;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                        // Header of each step packet: bytes 0 and 1 are 8 and 10, bytes 3 and 4
                        // hold packetCnt, 5 and 6 the packet index i, 7 remainder, 8 and 9 column
                        // and row, 10 and 11 m.step, all low byte first.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)(packetCnt);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(packetCnt >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(i);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(remainder);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(m.step);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(m.step >> 8);
                        int max;
                        // Every packet but the last carries 1 step, and the last carries
                        // remainder, which is also 1 here.
                        if (i != (packetCnt - 1))
                        {
                            max = 1;
                        }
                        else
                        {
                            max = remainder;
                        }
                        for (int j = 0; j < max; j++)
                        {
                            // x = i + j picks the step; with max at 1, j is 0, so packet i carries
                            // step i. Each step entry starts at byte 12: delay in bytes 12 to 15
                            // low first, then column at 17, row at 18, and press (1) or release
                            // (0) at 19.
                            int x = i + j;
                            int m2 = j * 8;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + m2] = (byte)(m.delay[x]);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + m2] = (byte)(m.delay[x] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + m2] = (byte)(m.delay[x] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + m2] = (byte)(m.delay[x] >> 24);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + m2] = m.col[x];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + m2] = m.row[x];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + m2] = m.status[x];
                        }
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        // One ring slot is used per step. A program longer than the ring waits above
                        // for the sender to free slots instead of wrapping onto unsent ones.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }

                    // Redraws the selected key from the updated table.
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }

        private void ProgRecognizeThreadInit()
        {
            // The event starts reset, so the new thread waits until a recording sets it.
            _ProgRecognizeEvent = new ManualResetEvent(false);
            _ProgRecognizeThread = new Thread(ProgRecognizeThread);
            _ProgRecognizeThread.Priority = ThreadPriority.Highest;
            // Start runs ProgRecognizeThread, whose loop has no exit.
            _ProgRecognizeThread.Start();
        }

        /// <summary>
        /// While the event is set, each pass takes at most one entry from each Hook FIFO and then
        /// sleeps 1 ms, so a burst of events is drained over several passes.
        /// </summary>
        private void ProgRecognizeThread()
        {
            while (true)
            {
                _ProgRecognizeEvent.WaitOne();

                // The field is copied once per pass, so a stop that nulls it partway through this
                // pass does not affect the reads below.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // An entry is waiting when readAddr differs from writeAddr; readAddr moves on
                    // after the entry is handled and wraps at MAX_PROG_STEP.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Entries of type 0 are passed on with their hwnd value as the key code
                        // and isMouse false.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            HookToKeyboardList(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        else
                            while (true) ;
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Click entries carry a state, row and column and go to
                        // ClickToKeyboardlist, which again blocks until the UI thread has applied
                        // them.
                        ClickToKeyboardlist(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                Thread.Sleep(1);
            }
        }
        #endregion
    }
}

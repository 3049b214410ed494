/*
 * Backs the page where one key's custom program is recorded, edited and written to the connected
 * keyboard. Opening the page clones the key's stored program into curBackup and shows its steps in
 * ProgList. Turning IsRecording on installs a keyboard Hook and wakes a worker thread, which
 * drains the hook's two FIFOs into progBackup through the UI dispatcher. Turning recording off
 * turns the captured timestamps into per-step gaps and shows them, or falls back to curBackup when
 * the capture is empty or unbalanced. SaveProg turns the edited intervals back into cumulative
 * delays, stores the program in the shared key table and queues one header packet plus one packet
 * per step in the device's 512-slot send ring. PageCmd OPEN must run before recording starts,
 * because only OPEN creates the wait handle and the thread that recording signals.
 */
using RenraDex.Keyboard.Pro21;
using Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenraDex.Keyboard.Pro21
{
    /// <summary>
    /// View model for the custom-program page. It shares state with MixEnterViewModel (current key,
    /// per-key press flags) and NavigationViewModel (connection and stored key table) through their
    /// singletons.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        #region Singleton
        static ME_CustomViewModel _Instance;
        /// <summary>
        /// Created lazily on first read. The setter can swap the instance, and because the
        /// constructor is public, other instances can also exist.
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
            set { _Instance = value; }
        }

        public ME_CustomViewModel() : base()
        {
            // ProgList starts empty. SaveProg reads the Interval strings of its rows back into
            // delays.
            ProgList = new ObservableCollection<ME_CustomStep>();

            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }
        #endregion

        #region Properties
        /*---------------------------ProgList---------------------------*/
        ObservableCollection<ME_CustomStep> _ProgList;
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return _ProgList; }
            set
            {
                _ProgList = value;
                OnPropertyChanged("ProgList");
            }
        }
        /*---------------------------ProgList---------------------------*/
        /*---------------------------IsRoll---------------------------*/
        byte _IsRoll = 0;
        /// <summary>
        /// Roll flag kept as a byte: 1 is on and 0 is off. Switching it to 1 while RollDelay is 0
        /// sets RollDelay to 30, so turning roll on never leaves a zero RollDelay.
        /// </summary>
        public byte IsRoll
        {
            set
            {
                _IsRoll = value;
                if(_IsRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
            get { return _IsRoll; }
        }
        /*---------------------------IsRoll---------------------------*/
        /*---------------------------RollDelay---------------------------*/
        uint _RollDelay = 200;
        /// <summary>
        /// Gap after the last step. SaveProg adds the last cumulative step delay to it to form the
        /// stored rollDelay. The setter passes the value through Convert.ToUInt16, so anything
        /// above 65535 throws OverflowException, and the stored value always fits in 16 bits.
        /// </summary>
        public uint RollDelay
        {
            set
            {
                _RollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
            get { return _RollDelay; }
        }
        /*---------------------------RollDelay---------------------------*/
        /*---------------------------IsRightOpen---------------------------*/
        bool _IsRightOpen = false;
        public bool IsRightOpen
        {
            set
            {
                _IsRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
            get { return _IsRightOpen; }
        }
        /*---------------------------IsRightOpen---------------------------*/
        /*---------------------------Delay---------------------------*/
        string _TotalDelay = "0";
        /// <summary>
        /// Interval text that APPLY_DELAY copies into every step after the first. It stays a string
        /// and is only parsed when SaveProg calls TryProgToDatabase.
        /// </summary>
        public string TotalDelay
        {
            set
            {
                _TotalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
            get { return _TotalDelay; }
        }
        /*---------------------------Delay---------------------------*/
        /*---------------------------IsTipShow---------------------------*/
        bool _IsTipShow = false;
        public bool IsTipShow
        {
            set
            {
                _IsTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
            get { return _IsTipShow; }
        }
        /*---------------------------IsTipShow---------------------------*/
        /*---------------------------ProgFullTipShow---------------------------*/
        bool _ProgFullTipShow = false;
        /// <summary>
        /// Set by the hook handlers when a press or release arrives after 800 steps are already
        /// stored. It is cleared when recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            set
            {
                _ProgFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
            get { return _ProgFullTipShow; }
        }
        /*---------------------------ProgFullTipShow---------------------------*/
        /*---------------------------IsRecording---------------------------*/
        bool _IsRecording = false;
        /// <summary>
        /// The setter only acts on a real change. Switching recording on requires PageCmd OPEN to
        /// have run first, since resetEvent is created by OpenThread.
        /// </summary>
        public bool IsRecording
        {
            set
            {
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording)
                    {
                        // Starting a recording empties the list and the key flags in
                        // MixEnterViewModel, then begins a fresh 800-step buffer, so nothing from
                        // the shown program mixes into the capture.
                        if(ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // A capacity of 800 matches the step < 800 checks in both hook handlers.
                        progBackup = new ME_Custom(800);
                        isContinue = false;

                        // Sends the hook-start command only when a connection is selected and that
                        // connection has a HID device.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The Hook is created first and resetEvent is set afterwards. ThreadHook
                        // wakes only once the event is set, and it reads whichever hook this.hook
                        // points to at that moment.
                        hook = new Hook(HookMode.KB);

                        resetEvent.Set();
                    }
                    else
                    {
                        // The hook is cleared and nulled before the event is reset. On its next
                        // pass ThreadHook therefore sees no hook and then blocks in WaitOne.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            resetEvent.Reset();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        // isContinue is true after CLOSE. In that case the list is left as it is,
                        // and the flag is consumed here.
                        if (!isContinue)
                        {
                            // A capture is accepted only when it has steps and every counted press
                            // has a release. Example: press A, press B, release A gives downCnt 2
                            // and upCnt 1, so the capture is rejected and the stored program in
                            // curBackup is shown again.
                            if (progBackup.step > 0 && progBackup.downCnt <= progBackup.upCnt)
                            {
                                // Must run before FillList, because the captured delays are
                                // timestamps and timeTran turns them into gaps between steps.
                                timeTran(ref progBackup);
                                FillList(progBackup);
                                MixEnterViewModel.Instance.ProgFlagInit(progBackup);
                            }
                            else
                            {
                                if (curBackup.step > 0)
                                {
                                    FillList(curBackup);
                                    MixEnterViewModel.Instance.ProgFlagInit(curBackup);
                                }
                                // Runs only on the rejected-capture path, after any restore from
                                // curBackup.
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            isContinue = false;
                        }
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
            get { return _IsRecording; }
        }
        /*---------------------------IsRecording---------------------------*/
        #endregion

        #region PageLoaded
        public override void LoadedCmd_Execute(object parameter)
        {
            // Loading the page hides the tip and issues the OPEN page command, which loads the
            // selected key's program.
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }
        #endregion

        #region RightMenuOpen
        private RelayCommand _RightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            set { _RightMenuOpen = value; }
            get { return _RightMenuOpen; }
        }
        /// <summary>
        /// Opens the delay panel only when no recording is running and there are steps to apply a
        /// delay to. The panel always starts at "0".
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }
        #endregion

        #region PageUnLoaded
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stops any recording first, which removes the hook and sends the end command to the
            // device.
            IsRecording = false;

            // Deselects the edited key and asks MixEnterViewModel to reload it by its column and
            // row.
            if(MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if(IsRightOpen)
            {
                IsRightOpen = false;
            }
            // Clearing ProgList here matters, because OPEN appends the stored steps without
            // clearing the list first.
            if(ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            if(IsRoll == 1)
            {
                IsRoll = 0;
            }
        }
        #endregion

        #region  Mouse Event Hook
        /*--------------------------------IsMouseHookStop-------------------------------*/
        bool _IsMouseHookStop;
        /// <summary>
        /// Plain stored flag. Its setter raises no PropertyChanged.
        /// </summary>
        public bool IsMouseHookStop
        {
            set
            {
                _IsMouseHookStop = value;
            }
            get { return _IsMouseHookStop; }
        }
        /*--------------------------------IsMouseHookStop-------------------------------*/
        #endregion

        #region Page Command
        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be the name of an ME_CustomPageCMD value, matched
            // case-insensitively. Enum.Parse throws for any other string, and the cast throws if
            // the parameter is not a string.
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:
                    // Stops recording first. isContinue is reset only after that call, so a
                    // pending CLOSE still makes this stop skip rebuilding the list.
                    IsRecording = false;
                    isContinue = false;
                    // curBackup is whatever Clone() returns for the selected key's stored program,
                    // and the table entry itself is replaced only in SaveProg. Nulling progBackup
                    // makes SaveProg use curBackup until a new capture is made.
                    curBackup = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    progBackup = null;

                    if (curBackup.step > 0)
                    {
                        for (int i = 0; i < curBackup.step; i++)
                        {
                            // Rows built here pass true as the last argument, while FillList
                            // passes false for captured programs.
                            ProgList.Add(new ME_CustomStep(curBackup, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(curBackup);
                        IsRoll = curBackup.isRoll;
                        if (IsRoll == 1)
                        {
                            // The stored rollDelay already includes the last step's cumulative
                            // delay (see SaveProg), so that delay is subtracted back out. Example:
                            // rollDelay 550 with delay[last] 350 shows RollDelay 200. This also
                            // overwrites the 30 that setting IsRoll may have just put in.
                            RollDelay = curBackup.rollDelay - Convert.ToUInt32(curBackup.delay[curBackup.step - 1]);
                        }
                    }
                    else
                    {
                        // An empty stored program turns roll off and resets RollDelay to its
                        // default of 200.
                        IsRoll = 0;
                        RollDelay = 200;
                    }

                    // The hook thread is created once per instance, and later OPEN commands reuse
                    // it.
                    if (thHook == null)
                    {
                        OpenThread();
                    }
                    IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    SaveProg();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    // isContinue makes the next switch of IsRecording to false skip rebuilding the
                    // list.
                    isContinue = true;
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    // The first step's interval is forced to "0", which matches FillList zeroing
                    // delay[0]. Every other step gets TotalDelay unparsed.
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "0";
                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay; // as string type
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

        #region Construct Mode ListView
        
        /// <summary>
        /// Replaces ProgList with one row per step of custom. It first writes delay[0] = 0 into the
        /// passed object, so the first step always starts at zero. Callers check step &gt; 0
        /// beforehand, and an empty program throws.
        /// </summary>
        private void FillList(ME_Custom custom)
        {
            if (custom.step > 0)
            {
                custom.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                for (int i = 0; i < custom.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(custom, i, false));
                }
            }
            else
            {
                throw new Exception("[ME_CustomViewMode::FillList]:error!");
            }
        }
        #endregion

        #region Mouse Event Hook
        bool isContinue = false;
        private ME_Custom curBackup;
        private ME_Custom progBackup;
        public Hook hook;
        /// <summary>
        /// Runs on the hook thread for each keyboard FIFO entry. It maps the key code to a table
        /// row and column, ignores keys without a physical position, and records the event into
        /// progBackup on the UI thread. delay is stored as given; timeTran later subtracts
        /// neighbouring values, so they are expected not to decrease.
        /// </summary>
        private void HookHandle(uint delay, int wp, int vkCode, bool isMouseMsg)
        {
            // Standard Windows keyboard message codes. The system variants (sent, for example,
            // while Alt is held) are handled exactly like the plain ones.
            const int WM_KEYDOWN = 0x0100;
            const int WM_KEYUP = 0x0101;
            const int WM_SYSKEYDOWN = 0x0104;
            const int WM_SYSKEYUP = 0x0105;

            // Only the low byte of the key code indexes VK_TO_INDEX, whose column 0 gives row and
            // column 1 gives col. EnterDetected may then adjust both by reference.
            byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
            byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
            KeyList.EnterDetected(vkCode, ref row, ref col);
            if (KeyList.IsPhyKey(row, col))
            {
                KeyList.AppToPhyIndex(ref row, ref col);
                // Dispatcher.Invoke is synchronous, so the hook thread waits while the UI thread
                // updates progBackup and the meb flags. Both handlers change these only inside
                // such a dispatcher call.
                Application.Current.Dispatcher.Invoke((Action)delegate
                {
                    if (wp == WM_KEYDOWN || wp == WM_SYSKEYDOWN)
                    {
                        // A press is recorded only if neither the keyboard flag nor the mouse flag
                        // already marks this key as down. Auto-repeat downs, and a second source
                        // pressing the same key, therefore add no step. downCnt is counted even
                        // when the buffer is full.
                        if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                        {
                            progBackup.downCnt++;
                            if (progBackup.step < 800)
                            {
                                progBackup.delay[progBackup.step] = delay;
                                progBackup.row[progBackup.step] = row;
                                progBackup.col[progBackup.step] = col;
                                progBackup.status[progBackup.step] = 1;
                                progBackup.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        if (isMouseMsg)
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsKeyDown = true;
                        }
                    }
                    else if (wp == WM_KEYUP || wp == WM_SYSKEYUP)
                    {
                        // A release clears only its own source's flag. If the other source still
                        // holds the key, nothing is recorded, so the key counts as released only
                        // when both have let go.
                        if (isMouseMsg)
                        {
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
                        // Like downCnt, upCnt counts every event even past 800 steps. The balance
                        // check in IsRecording therefore compares all presses and releases,
                        // recorded or not.
                        progBackup.upCnt++;
                        if (progBackup.step < 800)
                        {
                            progBackup.delay[progBackup.step] = delay;
                            progBackup.row[progBackup.step] = row;
                            progBackup.col[progBackup.step] = col;
                            progBackup.status[progBackup.step] = 0;
                            progBackup.step++;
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
        /// Applies the same recording rules as HookHandle to entries from the click FIFO, which
        /// already carry row and col. state 1 is a press and any other value is a release. Both
        /// directions use the IsMouseDown flag, so a click and a real key press on the same key
        /// merge into one step.
        /// </summary>
        private void ClickKeyboardHookHandle(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke((Action)delegate
            {
                if (state == 1)
                {
                    if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                    {
                        progBackup.downCnt++;
                        if (progBackup.step < 800)
                        {
                            progBackup.delay[progBackup.step] = delay;
                            progBackup.row[progBackup.step] = row;
                            progBackup.col[progBackup.step] = col;
                            progBackup.status[progBackup.step] = 1;
                            progBackup.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                    return;
                }

                MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                {
                    return;
                }
                progBackup.upCnt++;
                if (progBackup.step < 800)
                {
                    progBackup.delay[progBackup.step] = delay;
                    progBackup.row[progBackup.step] = row;
                    progBackup.col[progBackup.step] = col;
                    progBackup.status[progBackup.step] = 0;
                    progBackup.step++;
                }
                else
                {
                    ProgFullTipShow = true;
                }
            });
        }

        #endregion

        #region Event
        /// <summary>
        /// Turns absolute times into gaps in place. It walks from the last step down to index 1, so
        /// each subtraction still sees the previous step's absolute value. Example: 1000, 1150,
        /// 1400 becomes 1000, 150, 250, and FillList then sets delay[0] to 0. Index 0 and an empty
        /// program are left unchanged.
        /// </summary>
        private void timeTran(ref ME_Custom progBackup)
        {
            for (int i = progBackup.step - 1; i > 0; i--)
            {
                progBackup.delay[i] = progBackup.delay[i] - progBackup.delay[i - 1];
            }
        }
        #endregion

        #region Function
        /// <summary>
        /// Writes the edited program to the shared key table and queues it for the device. A
        /// balanced new capture in progBackup takes priority over curBackup. Returns at once when
        /// no connection is selected.
        /// </summary>
        private void SaveProg()
        {
            ME_Custom prog = null;

            if (NavigationViewModel.Instance.conn_index == -1) return;
            // EnabledLevel is lowered by one before any work. The failure paths and the
            // nothing-to-save path raise it by one only when it has gone below zero.
            MainWindowViewModel.Instance.EnabledLevel -= 1;
            
            if (progBackup != null && progBackup.step > 0 && progBackup.downCnt <= progBackup.upCnt)
            {
                // The interval text is parsed back into delays first. A non-numeric or
                // out-of-range interval aborts the save and leaves the key table untouched.
                if (!TryProgToDatabase(progBackup))
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        MainWindowViewModel.Instance.EnabledLevel += 1;
                    return;
                }

                // For a capture, rollDelay is always computed, even with roll off, and RollDelay
                // is clamped to at least 1. Example: intervals 0, 100, 250 give a cumulative
                // delay[last] of 350, so RollDelay 200 stores 550.
                progBackup.isRoll = IsRoll;
                if(RollDelay < 1)
                {
                    RollDelay = 1;
                }
                progBackup.rollDelay = RollDelay + Convert.ToUInt32(progBackup.delay[progBackup.step - 1]);
                prog = progBackup;
            }
            else if (curBackup != null && curBackup.step > 0)
            {

                if (!TryProgToDatabase(curBackup))
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        MainWindowViewModel.Instance.EnabledLevel += 1;
                    return;
                }

                curBackup.isRoll = IsRoll;
                // For the stored program, rollDelay is recomputed only when roll is on. Otherwise
                // the value carried by the clone stays.
                if (IsRoll == 1)
                {
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    curBackup.rollDelay = RollDelay + Convert.ToUInt32(curBackup.delay[curBackup.step - 1]);
                }
                prog = curBackup;
            }

            if (prog != null && prog.step > 0)
            {
                // The key is unlocked and set to mode 5 with this program. isMulti, colour and
                // roll settings are copied onto it before packing.
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = prog;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = prog.rollDelay;


                // Header packet layout: bytes 0–1 are 8 and 9, and byte 2 is 0. Bytes 3–4 hold the
                // GetAllStep total and 5–6 the key column and row. Bytes 7–12 hold locked, mode,
                // isCustomRGB and the RGB values, and byte 13 holds isRoll. Bytes 14–17 hold
                // rollDelay and 18–19 this program's step count. All multi-byte values are
                // little-endian.
                ushort allStep = MixEnterViewModel.Instance.GetAllStep();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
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
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)prog.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(prog.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = prog.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)prog.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(prog.rollDelay >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(prog.rollDelay >> 16);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(prog.rollDelay >> 24);
                // Each packet is filled at writeAddr, then WaitSendBufRoom is called and writeAddr
                // advances, wrapping after 512 slots.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                int cntPack3, leftStep3;
                // Packs one step per packet: any step count divided by 1 leaves no remainder, so
                // cntPack3 equals step and leftStep3 is 1. Example: 3 steps give packets 0, 1 and
                // 2, each carrying step i.
                if (prog.step % 1 == 0)
                {
                    cntPack3 = prog.step / 1;
                    leftStep3 = 1;
                }
                else
                {
                    cntPack3 = prog.step / 1 + 1;
                    leftStep3 = prog.step % 1;
                }

                for (int i = 0; i < cntPack3; i++)
                {
                    // Step packet layout: bytes 0–1 are 8 and 10, and byte 2 is 0. Bytes 3–4 hold
                    // the packet count and 5–6 the packet index. Byte 7 is the number of steps in
                    // this packet, 8–9 the key column and row, and 10–11 the total steps. All
                    // counts are little-endian.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 10;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cntPack3;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cntPack3 >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)leftStep3;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.step;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.step >> 8);

                    int loopCnt3;

                    // Only the last packet uses leftStep3. With one step per packet, both values
                    // are 1.
                    if (i == cntPack3 - 1)
                    {
                        loopCnt3 = leftStep3;
                    }
                    else
                    {
                        loopCnt3 = 1;
                    }

                    for (int j = 0; j < loopCnt3; j++)
                    {
                        // Each step takes an 8-byte slot starting at byte 12. The delay fills
                        // bytes 12–15 little-endian, then column, row and status fill bytes 17–19.
                        // delay here is the cumulative value written by ProgToDatabase.
                        int stepIndex = i * 1 + j;
                        int offsetDelay = j * 8;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offsetDelay] = (byte)prog.delay[stepIndex];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offsetDelay] = (byte)(prog.delay[stepIndex] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + offsetDelay] = (byte)(prog.delay[stepIndex] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + offsetDelay] = (byte)(prog.delay[stepIndex] >> 24);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offsetDelay] = prog.col[stepIndex];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offsetDelay] = prog.row[stepIndex];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offsetDelay] = prog.status[stepIndex];
                    }

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }

                // Refreshes the edited key once all packets are queued.
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            else
            {
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    MainWindowViewModel.Instance.EnabledLevel += 1;
            }

        }

        /// <summary>
        /// Rebuilds cumulative delays from the list's Interval strings, so delay[i] is the sum of
        /// intervals 0..i. Example: "0", "100", "250" gives 0, 100, 350. It writes ProgList.Count
        /// entries into prog, so the list is expected to match prog's steps. A null Interval
        /// converts to 0, while bad text throws after earlier entries have already been rewritten.
        /// </summary>
        private void ProgToDatabase(ME_Custom prog)
        {
            for (int i = 0; i < ProgList.Count; i++)
            {
                prog.delay[i] = 0;
                if (i > 0)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        prog.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    prog.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }

        /// <summary>
        /// Returns false instead of throwing when an interval is not a number or does not fit a
        /// uint. Other exceptions still propagate.
        /// </summary>
        private bool TryProgToDatabase(ME_Custom prog)
        {
            try
            {
                ProgToDatabase(prog);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        #endregion

        #region Swith Hook Thread

        /// <summary>
        /// The worker thread and the event that gates it: a reset event pauses the loop, and a set
        /// event lets it poll the hook.
        /// </summary>
        Thread thHook = null;
        ManualResetEvent resetEvent;
        /// <summary>
        /// Called only from OPEN while thHook is null. The thread runs at highest priority, and its
        /// loop never exits.
        /// </summary>
        private void OpenThread()
        {
            resetEvent = new ManualResetEvent(false);
            thHook = new Thread(ThreadHook);
            thHook.Priority = ThreadPriority.Highest;
            thHook.Start();
        }

        /// <summary>
        /// Polls the current hook's two ring buffers, taking at most one entry from each per pass
        /// and sleeping 1 ms between passes. An entry is ready when readAddr differs from
        /// writeAddr.
        /// </summary>
        private void ThreadHook()
        {
            while (true)
            {
                resetEvent.WaitOne();
                // Takes a local copy, so the IsRecording setter nulling the field mid-pass does
                // not affect this iteration.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are keyboard messages. The entry's hwnd field is passed
                        // as the key code, and isMouseMsg is always false here.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            HookHandle(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                        hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                        hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // readAddr advances only after the handler returns, and it wraps at
                        // MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ClickKeyboardHookHandle(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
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

        #endregion
    }
}

/*
 * Records, edits and saves a custom key sequence for the selected key of the SK108 keyboard.
 * Starting a recording installs a keyboard hook and releases a worker thread that drains the
 * hook's two FIFOs. It passes each key event or on-screen key click to ProgMove or ProgClickClick,
 * which append press and release steps to progNew on the UI thread. Stopping turns progNew's
 * timestamps into gaps and lists them, or falls back to prog, the program loaded on OPEN. SAVE
 * rebuilds cumulative delays from the edited list, stores the program on the key and queues a
 * header packet plus one packet per step in the connected device's send ring. OPEN must run before
 * recording, because it creates the worker and the event that recording signals.
 */
using RenraDex.Helpers;
using static System.String;

namespace RenraDex.Keyboard.SK108
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading;

    public class ME_CustomViewModel : ViewModelBase
    {

        /// <summary>
        /// Backing field for the lazily created shared instance; the Instance setter can also
        /// replace it.
        /// </summary>
        private static ME_CustomViewModel _instance;

        /// <summary>
        /// Rows shown for editing; each ME_CustomStep is built from one step index of a program,
        /// and SAVE reads their Interval strings back as gaps between steps.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<ME_CustomStep> _ProgList;

        /// <summary>
        /// Roll flag kept as a byte; the code treats 1 as on and 0 as off, and copies it to and
        /// from the program's isRoll.
        /// </summary>
        byte _IsRoll = 0;
        bool _IsRightOpen = false;
        bool _IsTipShow;
        bool _ProgFullTipShow;

        /// <summary>
        /// Set by the CLOSE page command so that a recording stopped after the page closed is not
        /// shown; the stop path then clears it again.
        /// </summary>
        bool IsPageClosed;

        bool _IsRecording;

        /// <summary>
        /// Keyboard hook that exists only while recording; the worker reads its FIFOs, and it is
        /// null whenever no recording runs.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Program taken from the selected key on OPEN; it is shown and saved when there is no
        /// usable new recording.
        /// </summary>
        ME_Custom prog;

        /// <summary>
        /// Program filled by the current recording; OPEN sets it to null, so until a recording
        /// starts SAVE falls back to prog.
        /// </summary>
        ME_Custom progNew;

        /// <summary>
        /// Worker running MouseHookDetect; it is created on the first OPEN and then reused.
        /// </summary>
        System.Threading.Thread progThread;

        /// <summary>
        /// Gate for the worker: Set when recording starts so its loop runs, Reset when recording
        /// stops so WaitOne blocks it again.
        /// </summary>
        System.Threading.ManualResetEvent manualEvent;

        /// <summary>
        /// Opens the side menu that applies one delay to every step, but only when nothing is being
        /// recorded and at least one step exists; TotalDelay restarts at "0" each time.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }

        RelayCommand _RightMenuOpen;

        public bool IsMouseHookStop
        {
            get; set;
        }

        /// <summary>
        /// Extra delay before a rolling program repeats, 200 by default. OPEN derives it from the
        /// stored program, and SAVE adds the last step's delay back to it.
        /// </summary>
        UInt32 _RollDelay = 200;
        string _TotalDelay = "0";

        /// <summary>
        /// Creates the shared instance on first read and returns the same one afterwards.
        /// </summary>
        public static ME_CustomViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ME_CustomViewModel();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// Starts with an empty step list and binds the side-menu command; the hook thread is not
        /// started until the first OPEN.
        /// </summary>
        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }

        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return _ProgList; }
            set
            {
                _ProgList = value;
                NotifyPropertyChanged("ProgList");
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

                // Switching roll on while RollDelay is 0 raises it to 30, so turning roll on
                // through this setter never leaves the extra delay at 0; any other value, such as
                // 200, is kept.
                if (_IsRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                NotifyPropertyChanged("IsRoll");
            }
        }

        public UInt32 RollDelay
        {
            get
            {
                return _RollDelay;
            }
            set
            {
                // Convert.ToUInt16 throws OverflowException for values above 65535, so although
                // the property is UInt32 it only accepts 0 to 65535.
                _RollDelay = Convert.ToUInt16(value);
                NotifyPropertyChanged("RollDelay");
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
                NotifyPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Delay text typed in the side menu; APPLY_DELAY copies it into the Interval of every step
        /// except the first.
        /// </summary>
        public string TotalDelay
        {
            get
            {
                return _TotalDelay;
            }
            set
            {
                _TotalDelay = value;
                NotifyPropertyChanged("TotalDelay");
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
                NotifyPropertyChanged("IsTipShow");
            }
        }

        /// <summary>
        /// Shown once a recording holds 800 steps and further events are dropped; cleared when the
        /// recording stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get
            {
                return _ProgFullTipShow;
            }
            set
            {
                _ProgFullTipShow = value;
                NotifyPropertyChanged("ProgFullTipShow");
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

                // Assigning the current value does nothing, so the start and stop work below runs
                // once per real change.
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording == true)
                    {
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // The 800 passed here matches the 800-step limit checked in ProgMove and
                        // ProgClickClick.
                        progNew = new ME_Custom(800);
                        IsPageClosed = false;
                        // The start command goes only to a connected device with a HID handle;
                        // with conn_index -1 the recording still runs locally.
                        if (NavigationViewModel.Instance.conn_index != -1
                            && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook exists before manualEvent is Set, so the worker never wakes to
                        // a null hook. manualEvent is created by the first OPEN, and without it
                        // this line throws.
                        hook = new Hook(HookMode.KB);
                        // Releases the worker from WaitOne; from now on it polls the hook FIFOs
                        // about once per millisecond.
                        manualEvent.Set();
                    }
                    else
                    {
                        // The worker copies this.hook into a local each pass, so nulling it takes
                        // effect on the next pass, and Reset then parks the worker in WaitOne.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            manualEvent.Reset();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1
                            && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        if (IsPageClosed == false)
                        {
                            // A recording counts only if it has steps and downCnt <= upCnt,
                            // meaning every counted press was released; 3 presses with 2 releases
                            // is rejected, so the list shows prog again and the key-down display
                            // is cleared.
                            if (progNew.step > 0 && progNew.downCnt <= progNew.upCnt)
                            {
                                // Gaps must be computed from the raw timestamps before
                                // ShowProgList zeroes the first entry.
                                MidProgOptimize();
                                ShowProgList(progNew);
                                MixEnterViewModel.Instance.ProgFlagInit(progNew);
                            }
                            else
                            {
                                // With no steps in prog the list stays empty, since it was cleared
                                // when recording started.
                                if (prog.step > 0)
                                {
                                    ShowProgList(prog);
                                    MixEnterViewModel.Instance.ProgFlagInit(prog);
                                }
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            // The page closed during the recording; the result is dropped and the
                            // flag cleared for the next session.
                            IsPageClosed = false;
                        }
                        ProgFullTipShow = false;
                    }
                    NotifyPropertyChanged("IsRecording");
                }

            }
        }

        /// <summary>
        /// Enum.Parse in PageCmd_Execute ignores case, so "Open" selects ME_CustomPageCMD.OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("Open");
        }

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
        /// Stops recording first so the IsRecording setter removes the hook and notifies the
        /// device. It then deselects and redraws the current key and resets the menu, list and roll
        /// flag for the next visit. IsPageClosed is left as CLOSE set it; if it is still false, the
        /// stop lists the recording before the list is cleared.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if (IsRightOpen == true)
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

        public override void PageCmd_Execute(object parameter)
        {
            // parameter must be a string naming a ME_CustomPageCMD value in any case; Enum.Parse
            // throws ArgumentException for an unknown name.
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (String)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:
                    // Loads the selected key's program through Clone; recording and editing work
                    // on prog and progNew, and the key's stored program is replaced only in
                    // SaveCustom.
                    prog = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    // Clearing progNew makes SAVE use prog until a new recording is made.
                    progNew = null;
                    if (prog.step > 0)
                    {
                        for (int i = 0; i < prog.step; i++)
                        {
                            ProgList.Add(new ME_CustomStep(prog, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(prog);
                        IsRoll = prog.isRoll;
                        if (IsRoll == 1)
                        {
                            // The stored rollDelay includes the last step's delay, so it is
                            // subtracted here to show only the extra wait: a stored 1500 with last
                            // delay 1300 shows 200, and SaveCustom adds the 1300 back.
                            RollDelay = prog.rollDelay - Convert.ToUInt32(prog.delay[prog.step - 1]);
                        }
                    }
                    else
                    {
                        // A key without a program starts with roll off and the default 200.
                        IsRoll = 0;
                        RollDelay = 200;
                    }
                    // The worker thread is started on the first OPEN only and reused on later
                    // visits.
                    if (progThread == null)
                    {
                        InitMouseHook();
                    }
                    IsEnabled = true;
                    break;

                case ME_CustomPageCMD.SAVE:
                    SaveCustom();
                    break;

                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    // Only marks the page closed; a recording still running is stopped later by
                    // UnloadedCmd_Execute, which then skips listing its result.
                    IsPageClosed = true;
                    break;

                case ME_CustomPageCMD.APPLY_DELAY:
                    // Gives every step the same gap: interval 0 first, then TotalDelay. With "50"
                    // and four steps the list reads 0, 50, 50, 50, which SaveCustom stores as 0,
                    // 50, 100, 150.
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


        /// <summary>
        /// Replaces the list with one row per step of prog and forces the first step's delay to 0.
        /// Callers check step &gt; 0 first; a program with no steps throws.
        /// </summary>
        void ShowProgList(ME_Custom prog)
        {
            if (prog.step > 0)
            {
                prog.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(prog, i, false));
                }
            }
            else
            {
                throw new Exception("Prog.Step is Zero");
            }
        }

        void MidProgOptimize()
        {
            // This turns the absolute timestamps from the hook into gaps between steps, walking
            // from the end so each subtraction still reads the untouched earlier value. It stops
            // at i > 0, so index 0 stays as recorded; ShowProgList then forces index 0 to
            // 0. Example: 1000, 1200, 1500 becomes 1000, 200, 300.
            for (int i = progNew.step - 1; i > 0; i--)
            {
                progNew.delay[i] = progNew.delay[i] - progNew.delay[i - 1];
            }
        }

        /// <summary>
        /// Records one hooked key event into progNew. The low byte of wParam is looked up in
        /// VK_TO_INDEX for row and col, which EnterDetected can change through its ref parameters.
        /// Keys that are not physical keys on this layout are ignored. Dispatcher.Invoke runs the
        /// work on the UI thread while the worker thread waits for it.
        /// </summary>
        void ProgMove(UInt32 delay, int hwnd, int wParam, bool mouse)
        {
            Byte row = KeyList.VK_TO_INDEX[wParam & 0xFF, 0], col = KeyList.VK_TO_INDEX[wParam & 0xFF, 1];
            KeyList.EnterDetected(wParam, ref row, ref col);
            if (KeyList.IsPhyKey(row, col))
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    switch (hwnd)
                    {
                        case Hook.WM_KEYDOWN:
                        case Hook.WM_SYSKEYDOWN:
                            {
                                // A press is recorded only when neither the keyboard nor a click
                                // already holds the key, so repeated key-down messages for a held
                                // key add no steps. downCnt still counts when the 800-step buffer
                                // is full, which then only shows the full tip.
                                if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false
                                     && MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false)
                                {
                                    progNew.downCnt++;
                                    if (progNew.step < 800)
                                    {
                                        progNew.delay[progNew.step] = delay;
                                        progNew.row[progNew.step] = row;
                                        progNew.col[progNew.step] = col;
                                        progNew.status[progNew.step] = 1;
                                        progNew.step++;
                                    }
                                    else
                                    {
                                        ProgFullTipShow = true;
                                    }
                                }
                                // The held flag is set even for presses that added no step,
                                // tracking which source holds the key.
                                if (mouse)
                                {
                                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                                }
                                else
                                {
                                    MixEnterViewModel.Instance.meb[col, row].IsKeyDown = true;
                                }
                            }
                            break;

                        case Hook.WM_KEYUP:
                        case Hook.WM_SYSKEYUP:
                            {
                                // A release clears only its own source's flag; if the other source
                                // still holds the key, break leaves the switch unrecorded, so a
                                // key held by both gives one release step, when the last source
                                // lets go.
                                if (mouse)
                                {
                                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    MixEnterViewModel.Instance.meb[col, row].IsKeyDown = false;
                                    if (MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                                    {
                                        break;
                                    }
                                }
                                // Each step stores its timestamp, row, col and status at index
                                // step, with status 1 for a press and 0 for a release.
                                progNew.upCnt++;
                                if (progNew.step < 800)
                                {
                                    progNew.delay[progNew.step] = delay;
                                    progNew.row[progNew.step] = row;
                                    progNew.col[progNew.step] = col;
                                    progNew.status[progNew.step] = 0;
                                    progNew.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Applies the same recording rules as ProgMove to clicks on the on-screen keyboard,
        /// tracked with IsMouseDown. state 1 is a press and any other value a release. A press
        /// while the key is already held adds no step, and a release while the physical key is
        /// still down returns without recording.
        /// </summary>
        void ProgClickClick(UInt32 delay, byte state, Byte row, Byte col)
        {
            App.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false
                         && MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false)
                    {
                        progNew.downCnt++;
                        if (progNew.step < 800)
                        {
                            progNew.delay[progNew.step] = delay;
                            progNew.row[progNew.step] = row;
                            progNew.col[progNew.step] = col;
                            progNew.status[progNew.step] = 1;
                            progNew.step++;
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
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                    {
                        return;
                    }
                    progNew.upCnt++;
                    if (progNew.step < 800)
                    {
                        progNew.delay[progNew.step] = delay;
                        progNew.row[progNew.step] = row;
                        progNew.col[progNew.step] = col;
                        progNew.status[progNew.step] = 0;
                        progNew.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Does nothing without a connected device. Otherwise it uses progNew when that recording
        /// has steps and balanced presses, else prog when it has steps. It rebuilds cumulative
        /// delays from the edited list, stores the program and colour on the selected key, queues a
        /// header packet and one packet per step, then redraws the key.
        /// </summary>
        void SaveCustom()
        {
            if (NavigationViewModel.Instance.conn_index == -1)
            {
                return;
            }
            MainWindowViewModel.Instance.EnabledLevel -= 1;
            ME_Custom lastProg = null;
            // progNew always gets a new rollDelay, while prog below gets one only when roll is on.
            if ((progNew != null) && (progNew.step > 0) && progNew.downCnt <= progNew.upCnt)
            {
                GetProgListLast(progNew);
                progNew.isRoll = IsRoll;
                // RollDelay is raised to at least 1; the stored value is the extra delay plus the
                // last step's cumulative delay, e.g. 200 + 500 = 700.
                if (RollDelay < 1)
                {
                    RollDelay = 1;
                }
                progNew.rollDelay = RollDelay + Convert.ToUInt32(progNew.delay[progNew.step - 1]);
                lastProg = progNew;
            }
            else if ((prog != null) && (prog.step > 0))
            {
                GetProgListLast(prog);
                prog.isRoll = IsRoll;
                if (IsRoll == 1)
                {
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    prog.rollDelay = RollDelay + Convert.ToUInt32(prog.delay[prog.step - 1]);
                }
                lastProg = prog;
            }
            if ((lastProg != null) && (lastProg.step > 0))
            {
                // The key becomes mode 5 and unlocked, with isMulti 1, the on-screen custom colour
                // and the chosen program as its custom.
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = lastProg;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = lastProg.rollDelay;
                int step;
                int subCmdTail;
                UInt16 allStep = MixEnterViewModel.Instance.GetAllStep();
                // Header packet, bytes 0 and 1 set to 8 and 9: bytes 3-4 hold allStep, 5-6 col and
                // row, 7-12 lock, mode, RGB flag and colour, 13 the roll flag, 14-17 rollDelay and
                // 18-19 the step count, each multi-byte value low byte first. A rollDelay of 1500
                // gives 220, 5, 0, 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0; //cmdCheck
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)lastProg.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(lastProg.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = lastProg.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)lastProg.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(lastProg.rollDelay >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(lastProg.rollDelay >> 16);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(lastProg.rollDelay >> 24);
                // The row is filled before WaitSendBufRoom and before writeAddr advances; the
                // modulo wraps the 512-row ring, so 511 becomes 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                // Any integer modulo 1 is 0, so step equals lastProg.step and subCmdTail is 1:
                // each packet carries one program step.
                if (lastProg.step % 1 == 0)
                {
                    step = lastProg.step / 1;
                    subCmdTail = 1;
                }
                else
                {
                    step = (lastProg.step / 1) + 1;
                    subCmdTail = lastProg.step % 1;
                }
                for (int i = 0; i < step; i++)
                {
                    int index, offset;
                    // Step packet with bytes 0 and 1 set to 8 and 10: bytes 3-4 hold the packet
                    // count, 5-6 this packet's index, 7 its entry count, 8-9 key col and row,
                    // 10-11 the total steps. A 3-step program sends packets 0, 1 and 2 after the
                    // header.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 10;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0; //cmdCheck
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)step;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(step >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)subCmdTail;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)lastProg.step;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(lastProg.step >> 8);
                    int subCmdTail2;
                    if (i != step - 1)
                    {
                        subCmdTail2 = 1;
                    }
                    else
                    {
                        subCmdTail2 = subCmdTail;
                    }
                    // Each entry takes 8 bytes starting at byte 12: the delay in 4 bytes low
                    // first, then col at 17, row at 18 and status at 19. With one entry per
                    // packet, index equals i and offset is 0.
                    for (int j = 0; j < subCmdTail2; j++)
                    {
                        index = i + j;
                        offset = j * 8;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = (byte)lastProg.delay[index];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = (byte)(lastProg.delay[index] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + offset] = (byte)(lastProg.delay[index] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + offset] = (byte)(lastProg.delay[index] >> 24);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = lastProg.col[index];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = lastProg.row[index];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = lastProg.status[index];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            else
            {
                // Nothing was saved, so the level lowered at the start is raised again, but only
                // while it is below zero.
                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel += 1;
                }
            }

        }

        /// <summary>
        /// Turns the edited gaps back into cumulative delays in prog.delay: entry i is the sum of
        /// intervals 0 to i, so "0", "200", "300" become 0, 200, 500. Convert.ToUInt32 throws
        /// FormatException for an interval that is not a number, and only as many entries as the
        /// list has rows are rewritten.
        /// </summary>
        void GetProgListLast(ME_Custom prog)
        {
            for (int i = 0; i < ProgList.Count; i++)
            {
                prog.delay[i] = 0;
                if (i > 0)
                {
                    for (int ii = 0; ii <= i; ii++)
                    {
                        prog.delay[i] += Convert.ToUInt32(ProgList[ii].Interval);
                    }
                }
                else
                {
                    prog.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }

        #region 线程

        /// <summary>
        /// The event starts unsignalled, so the new highest-priority thread blocks in WaitOne until
        /// a recording starts.
        /// </summary>
        void InitMouseHook()
        {
            manualEvent = new System.Threading.ManualResetEvent(false);
            progThread = new System.Threading.Thread(MouseHookDetect);
            progThread.Priority = System.Threading.ThreadPriority.Highest;
            progThread.Start();
        }

        /// <summary>
        /// Loops forever: waits on manualEvent, then takes at most one entry from each hook FIFO
        /// per pass before sleeping. A FIFO is empty when readAddr equals writeAddr, and both
        /// indexes wrap at MAX_PROG_STEP. Because ProgMove and ProgClickClick use
        /// Dispatcher.Invoke, each entry is fully handled on the UI thread before its read index
        /// moves.
        /// </summary>
        void MouseHookDetect()
        {
            while (true)
            {
                manualEvent.WaitOne();
                // A local copy, so nulling this.hook on the UI thread cannot swap the reference in
                // the middle of a pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // 键盘鼠标消息
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are keyboard events and go to ProgMove with mouse set to
                        // false.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            ProgMove(
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                                false
                                );
                        }
                        else
                        {
                            while (true)
                            {
                                ;
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // 点击界面监测
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {

                        // Clicks on the on-screen keyboard already carry row and col, so no
                        // key-code lookup is needed.
                        ProgClickClick(
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col
                            );

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;

                    }
                }
                Thread.Sleep(1); // 休眠1ms
            }
        }
        #endregion
    }
}

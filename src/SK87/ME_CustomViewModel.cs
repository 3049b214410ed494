/*
 * Lets a user record a macro for the currently selected key on an SK87 keyboard, edit its per-step
 * delays, set a repeat ("roll") option and write the result to the device. Turning IsRecording on
 * starts a keyboard Hook and releases a worker thread that drains the hook's two FIFOs and appends
 * down/up steps to the recording buffer on the UI dispatcher. Turning it off converts the recorded
 * timestamps into gaps and shows them in ProgList. SAVE turns the edited gaps back into times
 * measured from the start, stores them on the key model and queues one header packet plus one
 * packet per step into the HID device's 512-row send ring.
 */
using RenraDex.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.SK87
{
    /// <summary>
    /// Page view model for the macro editor; reached through the lazily created Instance, which has
    /// a setter so the shared instance can be replaced.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        #region Singleton
        /// <summary>
        /// Created on first read of Instance; the check and the assignment are not locked, so the
        /// first read is expected to come from one thread.
        /// </summary>
        private static ME_CustomViewModel _instance = null;
        public static ME_CustomViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ME_CustomViewModel();
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion Singleton

        /// <summary>
        /// Active recorder; non-null only between turning IsRecording on and off. The worker thread
        /// reads it without a lock, which is why that thread copies it into a local first.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Macro loaded for the current key on OPEN; used as the fallback when a new recording is
        /// unbalanced or empty, and as the save source when nothing new was recorded.
        /// </summary>
        private ME_Custom cus;
        /// <summary>
        /// Buffer for the recording in progress, created with room for 800 steps to match the step
        /// &lt; 800 checks in both event handlers; OPEN resets it to null.
        /// </summary>
        private ME_Custom new_cus;
        /// <summary>
        /// Set by CLOSE so that the IsRecording=false path run during unload skips loading the
        /// recording into the list, then clears itself.
        /// </summary>
        private bool the_page_exit_need_reload_key;
        /// <summary>
        /// Started once by the first OPEN and kept for the life of this instance; later OPENs reuse
        /// it.
        /// </summary>
        private Thread hookThread;
        /// <summary>
        /// Gate for the worker thread: set while recording so it polls, reset when recording stops
        /// so it blocks in WaitOne. It is created by the first OPEN, so OPEN has to run before
        /// IsRecording can be turned on.
        /// </summary>
        private ManualResetEvent mre;

        public ME_CustomViewModel()
        {
            // Both members must exist before any binding or command runs; RightMenuOpen has no
            // notifying setter, so it is assigned here once.
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
        }

        /// <summary>
        /// Steps shown in the editor; each step's Interval string is the gap before that step and
        /// is the source SAVE reads delays from.
        /// </summary>
        private ObservableCollection<ME_CustomStep> _ProgList;
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return _ProgList; }
            set { _ProgList = value; OnPropertyChanged("ProgList"); }
        }

        /// <summary>
        /// Roll flag stored as a byte because it is copied straight into ME_Custom.isRoll and into
        /// a packet byte; 1 means on.
        /// </summary>
        private byte _IsRoll;
        public byte IsRoll
        {
            get { return _IsRoll; }
            set
            {
                _IsRoll = value;
                // Turning roll on with a zero roll delay would leave no pause between repeats, so
                // a default of 30 is put in; any non-zero delay already set is kept.
                if (_IsRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }

        /// <summary>
        /// Gap after the last step before the macro repeats; SAVE adds it to the last step's time
        /// from the start to get rollDelay, and OPEN subtracts that time again to show the gap.
        /// </summary>
        private UInt32 _RollDelay = 200;
        public UInt32 RollDelay
        {
            get { return _RollDelay; }
            // Although the type is UInt32, Convert.ToUInt16 limits the stored value to 0..65535; a
            // larger value makes Convert throw OverflowException and the field keeps its old
            // value.
            set { _RollDelay = Convert.ToUInt16(value); OnPropertyChanged("RollDelay"); }
        }

        /// <summary>
        /// Controls the side panel for setting one delay on every step; opened by RightMenuOpen and
        /// closed by APPLY_DELAY, CANCEL_DELAY or unload.
        /// </summary>
        private bool _IsRightOpen;
        public bool IsRightOpen
        {
            get { return _IsRightOpen; }
            set { _IsRightOpen = value; OnPropertyChanged("IsRightOpen"); }
        }

        /// <summary>
        /// Kept as text because it is copied directly into each step's Interval string by
        /// APPLY_DELAY; it is parsed only later by Convert.ToUInt32 in SAVE.
        /// </summary>
        private string _TotalDelay = "200";
        public string TotalDelay
        {
            get { return _TotalDelay; }
            set { _TotalDelay = value; OnPropertyChanged("TotalDelay"); }
        }

        /// <summary>
        /// Hidden each time the page loads.
        /// </summary>
        private bool _IsTipShow;
        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set { _IsTipShow = value; OnPropertyChanged("IsTipShow"); }
        }

        /// <summary>
        /// Shown by either event handler once the buffer already holds 800 steps; hidden again when
        /// recording stops.
        /// </summary>
        private bool _ProgFullTipShow;
        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set { _ProgFullTipShow = value; OnPropertyChanged("ProgFullTipShow"); }
        }

        /// <summary>
        /// Switching this on or off drives the whole record cycle; the setter acts only on a real
        /// change, so repeated writes of the same value do nothing.
        /// </summary>
        private bool _IsRecording;
        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if(_IsRecording == true)
                    {
                        // Starting a recording discards the list on screen; the previous macro
                        // remains in cus, so an unbalanced or empty recording can still fall back
                        // to it.
                        if(ProgList.Count>0)
                        {
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        new_cus = new ME_Custom(800);
                        the_page_exit_need_reload_key = false;
                        // Device commands are sent only when a connection is selected and it has a
                        // HID device; recording still works locally without one.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook must exist before mre.Set wakes the worker, otherwise the
                        // worker's first pass would see a null hook and skip its FIFOs.
                        hook = new Hook(HookMode.KB);
                        mre.Set();
                    }
                    else
                    {
                        // Clearing the hook and resetting the gate stops further events being
                        // appended to new_cus before it is read below.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            mre.Reset();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // During unload after CLOSE the recording is neither loaded nor reverted,
                        // because the page is about to clear its list anyway.
                        if (!the_page_exit_need_reload_key)
                        {
                            // A recording is kept only if it has steps and every key that went
                            // down also came up. Example: press A, press B, release A gives
                            // downCnt 2 and upCnt 1, so it is rejected and the previous macro in
                            // cus is shown again.
                            if (new_cus.step > 0 && new_cus.downCnt <= new_cus.upCnt)
                            {
                                // Must run before LoadProgListFromNewCus so the list shows gaps
                                // between events rather than times since the recording began.
                                DataConvert_CalTheDelayFromStart();
                                LoadProgListFromNewCus(new_cus);
                                MixEnterViewModel.Instance.ProgFlagInit(new_cus);
                            }
                            else
                            {
                                // Restores the macro that was loaded on OPEN; if that one was
                                // empty too, the list stays empty.
                                if (cus.step > 0)
                                {
                                    LoadProgListFromNewCus(cus);
                                    MixEnterViewModel.Instance.ProgFlagInit(cus);
                                }
                                // Clears the key-down state the rejected recording left behind.
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            the_page_exit_need_reload_key = false;
                        }
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        /// <summary>
        /// Each page load resets the tip and runs the same OPEN path as the page command, so the
        /// editor reloads the selected key's macro.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("Open");
        }
        private RelayCommand _RightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get { return _RightMenuOpen; }
            set
            {
                _RightMenuOpen = value;
            }
        }

        /// <summary>
        /// The delay panel opens only when there is something to edit and no recording is running;
        /// its value restarts at 200 every time it opens.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "200";
                IsRightOpen = true;
            }

        }

        /// <summary>
        /// Setting IsRecording false first stops any recording in progress (hook, gate and device)
        /// before the page state is torn down.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                // Deselects the key being edited and redraws it from the key model, so any unsaved
                // edit is not left on the key.
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if (IsRightOpen)
            {
                IsRightOpen = false;
            }
            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            // Assigning 0 goes through the IsRoll setter, so the binding is notified; RollDelay is
            // left alone here because OPEN sets it again.
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
        }

        private bool _IsMouseHookStop;
        /// <summary>
        /// Plain flag with no change notification, so a bound view will not see updates.
        /// </summary>
        public bool IsMouseHookStop
        {
            get { return _IsMouseHookStop; }
            set { _IsMouseHookStop = value; }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The command text is parsed case-insensitively, so "Open" selects OPEN; text that
            // matches no member makes Enum.Parse throw ArgumentException.
            ME_CustomPageCMD cmd = (ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case ME_CustomPageCMD.OPEN:

                    // Works on the Clone of the stored macro for the selected key, so edits reach
                    // the key model only through SAVE.
                    cus = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    new_cus = null;

                    // Saved macros keep each step's time from the start in delay, so the last
                    // entry is the macro's total length.
                    if (cus.step > 0)
                    {
                        for (int i = 0; i < cus.step; i++)
                        {
                            ProgList.Add(new ME_CustomStep(cus, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(cus);
                        IsRoll = cus.isRoll;
                        if (IsRoll == 1)
                        {
                            // Undoes the addition made in SAVE. Example: last step at 500 and
                            // saved rollDelay 700 gives RollDelay 700 - 500 = 200.
                            RollDelay = cus.rollDelay - Convert.ToUInt32(cus.delay[cus.step - 1]);
                        }
                    }
                    else
                    {
                        IsRoll = 0;
                        RollDelay = 200;
                    }

                    // Only the first OPEN starts the worker; it then stays alive, blocked on mre
                    // whenever no recording is active.
                    if (hookThread == null)
                    {
                        clickKeyboardThreadFunction();
                    }
                    // Enabled here and disabled by CLOSE; the same property covers the page's
                    // controls.
                    IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    SaveCmdExecute();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    the_page_exit_need_reload_key = true;
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step gets no wait and every later step gets the panel's value.
                        // Example: TotalDelay "50" on three steps gives intervals 0, 50, 50, which
                        // SAVE turns into times 0, 50, 100.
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
        /// Replaces the list with the given macro's steps, forcing the first step's delay to 0 so
        /// playback starts without a wait. An empty macro throws, so callers check step &gt; 0
        /// before calling.
        /// </summary>
        private void LoadProgListFromNewCus(ME_Custom cus)
        {
            if (cus.step > 0)
            {
                cus.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < cus.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(cus, i, false));
                }
            }
            else
            {
                throw new Exception("LoadProgListFromNewCus: custom has no step!");
            }
        }

        //Convert from total time to delay between two key events
        private void DataConvert_CalTheDelayFromStart()
        {
            // Walks backwards so each subtraction still reads the previous entry's time from the
            // start before that entry is changed. Example: 0, 100, 250 becomes 0, 100, 150; index
            // 0 is left as it is.
            for (int i = new_cus.step - 1; i > 0; i--)
            {
                new_cus.delay[i] = new_cus.delay[i] - new_cus.delay[i - 1];
            }
        }

        /// <summary>
        /// Turns one keyboard hook entry into a recorded step. The low byte of hwnd is used as a
        /// virtual-key index into VK_TO_INDEX to get row and column, which EnterDetected may then
        /// change; entries that do not map to a physical key are dropped.
        /// </summary>
        private void ListenKeyMouseEvent(UInt32 delay, int wp, int hwnd, bool isMouse)
        {
            byte row, col;
            row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
            col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
            KeyList.EnterDetected(hwnd, ref row, ref col);
            if (KeyList.IsPhyKey(row, col) == true)
            {
                // Runs on the UI dispatcher so that changes to new_cus, the per-key flags and
                // ProgFullTipShow are serialized with the IsRecording setter, which reads the same
                // buffer.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // 0x100 and 0x104 are the Windows key-down and system-key-down messages.
                    if (0X100 == wp || 0x104 == wp)
                    {
                        // A down is recorded only when the key is held by neither the keyboard nor
                        // a mouse click, so auto-repeat downs and a second source pressing the
                        // same key add no step.
                        if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false && MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false)
                        {
                            // downCnt grows even when the buffer is full, so the balance check
                            // when recording stops still counts every press.
                            new_cus.downCnt++;
                            if (new_cus.step < 800)
                            {
                                new_cus.delay[new_cus.step] = delay;
                                new_cus.row[new_cus.step] = row;
                                new_cus.col[new_cus.step] = col;
                                new_cus.status[new_cus.step] = 1;
                                new_cus.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        // The held flag is set even when no step was recorded, so the matching up
                        // can be matched against it.
                        if (isMouse == true)
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsKeyDown = true;
                        }
                    }
                    else if (0X101 == wp || 0x105 == wp)
                    {
                        if (isMouse == true)
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                            // While the same key is still held by a mouse click, releasing it on
                            // the keyboard is not recorded; the up is recorded when the last
                            // holder lets go.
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
                        // Each recorded up pairs with one recorded down, which is what the downCnt
                        // <= upCnt test relies on when recording stops.
                        new_cus.upCnt++;
                        if (new_cus.step < 800)
                        {
                            new_cus.delay[new_cus.step] = delay;
                            new_cus.row[new_cus.step] = row;
                            new_cus.col[new_cus.step] = col;
                            new_cus.status[new_cus.step] = 0;
                            new_cus.step++;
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
        /// Same recording rules as ListenKeyMouseEvent, for presses made by clicking a key; row and
        /// column arrive directly and state 1 means down, any other value up.
        /// </summary>
        private void ClickMouseEvent(UInt32 delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (1 == state)
                {
                    // Skips recording when the key is already held by either source, matching the
                    // keyboard path so a key pressed both ways yields one down.
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false && MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false)
                    {
                        new_cus.downCnt++;
                        if (new_cus.step < 800)
                        {
                            new_cus.delay[new_cus.step] = delay;
                            new_cus.row[new_cus.step] = row;
                            new_cus.col[new_cus.step] = col;
                            new_cus.status[new_cus.step] = 1;
                            new_cus.step++;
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
                    // While the keyboard still holds the key, releasing the click records nothing.
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == true)
                    {
                        return;
                    }
                    new_cus.upCnt++;

                    if (new_cus.step < 800)
                    {
                        new_cus.delay[new_cus.step] = delay;
                        new_cus.row[new_cus.step] = row;
                        new_cus.col[new_cus.step] = col;
                        new_cus.status[new_cus.step] = 0;
                        new_cus.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Writes the edited macro to the key model and queues it to the device; nothing happens
        /// when no connection is selected. EnabledLevel is lowered first and raised again here only
        /// when there turns out to be nothing to save.
        /// </summary>
        private void SaveCmdExecute()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ME_Custom cus = null;
                // A new recording wins only if it is balanced; otherwise the macro loaded on OPEN
                // is saved with the list's current intervals.
                if (new_cus != null && new_cus.step != 0 && new_cus.downCnt <= new_cus.upCnt)
                {
                    // Rebuilds the times from the start from ProgList's Interval strings, so any
                    // delays edited after recording are used; a non-numeric Interval makes
                    // Convert.ToUInt32 throw FormatException.
                    DataConvert_FromStepFirstToDelayFirst(new_cus);
                    new_cus.isRoll = IsRoll;
                    // Raises a zero roll delay to 1; this path does it whether or not roll is on.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    // rollDelay is the time from the start of the macro to the next repeat.
                    // Example: last step at 500 and RollDelay 200 gives 700.
                    new_cus.rollDelay = RollDelay + Convert.ToUInt32(new_cus.delay[new_cus.step - 1]);
                    cus = new_cus;
                }
                else if (this.cus != null && this.cus.step != 0)
                {
                    DataConvert_FromStepFirstToDelayFirst(this.cus);
                    this.cus.isRoll = IsRoll;
                    // On this path rollDelay is only recomputed when roll is on; otherwise the
                    // value already on cus is kept.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        this.cus.rollDelay = RollDelay + Convert.ToUInt32(this.cus.delay[this.cus.step - 1]);
                    }
                    cus = this.cus;
                }
                if (cus != null && cus.step != 0)
                {
                    // Marks the key as an unlocked custom macro key (mode 5) and copies the
                    // editor's custom colour onto the key model before the packets read those
                    // fields back.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = cus;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = cus.rollDelay;
                    // Total macro size across all keys, queued as the header's bytes 3 and 4.
                    ushort total_macro_byte = MixEnterViewModel.Instance.GetAllStep();

                    // Header row in the send ring: bytes 0-1 are 0x08 0x09, 2 is 0, 3-4 the total,
                    // 5-6 column and row, 7-12 lock, mode, RGB flag and colour, 13 roll flag,
                    // 14-17 rollDelay and 18-19 step count, multi-byte values low byte first.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)total_macro_byte;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(total_macro_byte>>8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)cus.step;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(cus.step >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = cus.isRoll;
                    // rollDelay is split into four bytes, low byte first. Example: 700 (0x2BC)
                    // gives 0xBC, 0x02, 0x00, 0x00.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)cus.rollDelay;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(cus.rollDelay >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(cus.rollDelay >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(cus.rollDelay >> 24);
                    // Every byte of the row is filled before WaitSendBufRoom and the write index
                    // advance; the index wraps at 512 rows.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                    int q, remainder;
                    // Any integer modulo 1 is 0, so the first branch is taken: q equals step and
                    // remainder is 1, giving one packet per step.
                    if (((int)cus.step) % 1 == 0)
                    {
                        q = ((int)cus.step) / 1;
                        remainder = 1;
                    }
                    else
                    {
                        q = ((int)cus.step) / 1 + 1;
                        remainder = ((int)cus.step) % 1;
                    }
                    // Step packets: bytes 0-1 are 0x08 0x0A, 3-4 packet count, 5-6 packet index, 7
                    // steps in the last packet, 8-9 column and row, 10-11 step count, then per
                    // step the delay at 12-15, column at 17, row at 18 and down/up status at 19.
                    for (int i = 0; i < q; i++)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0A;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)q;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(q >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)remainder;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)cus.step;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(cus.step >> 8);

                        int re;
                        // Every packet except the last carries one step; the last carries
                        // remainder, which is also 1 here.
                        if (i != q - 1)
                        {
                            re = 1;
                        }
                        else
                        {
                            re = remainder;
                        }
                        for (int j = 0; j < re; j++)
                        {
                            // With one step per packet j is only 0, so index equals i and offset
                            // is 0, and step i goes in packet i.
                            int index = i + j;
                            int offset = j * 8;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = (byte)cus.delay[index];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = (byte)(cus.delay[index] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + offset] = (byte)(cus.delay[index] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + offset] = (byte)(cus.delay[index] >> 24);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = cus.col[index];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = cus.row[index];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = cus.status[index];
                        }
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }

                    // Redraws the edited key from the updated key model.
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

        //Convert from delay between events to total delay from start
        private void DataConvert_FromStepFirstToDelayFirst(ME_Custom cus)
        {
            // Runs over ProgList.Count entries and sums the Interval strings of steps 0..i into
            // entry i. Example: intervals 0, 100, 150 give 0, 100, 250.
            for (int i = 0; i < ProgList.Count; i++)
            {
                cus.delay[i] = 0;
                if (i > 0)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        cus.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    cus.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }

        private void clickKeyboardThreadFunction()
        {
            // The gate starts closed, so the new thread blocks until a recording sets it.
            mre = new ManualResetEvent(false);
            hookThread = new Thread(clickKeyboardThread);
            // Highest priority lets the thread drain the hook FIFOs promptly, so event times are
            // taken from the entries rather than from when they are processed.
            hookThread.Priority = ThreadPriority.Highest;
            hookThread.Start();
        }

        /// <summary>
        /// Endless polling loop: wait on the gate, then take at most one entry from each hook FIFO
        /// per pass, then sleep 1 ms. Each entry is handed to an event method that runs on the UI
        /// dispatcher.
        /// </summary>
        private void clickKeyboardThread()
        {
            while (true)
            {
                mre.WaitOne();
                // Copied to a local because the IsRecording setter can null the field at any time;
                // the copy keeps this pass working on one Hook.
                Hook hook = this.hook;

                if (hook != null)
                {
                    // Equal read and write positions mean the FIFO is empty; the read position is
                    // advanced only after the entry is handled and wraps at MAX_PROG_STEP.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // Type 0 entries are keyboard hook events, handed over with isMouse
                            // false.
                            ListenKeyMouseEvent(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        { 
                            while (true) ;
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Second FIFO carrying presses made by clicking keys; handled the same way,
                    // one entry per pass.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ClickMouseEvent(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The 1 ms sleep keeps the loop from spinning the processor while the FIFOs are
                // empty.
                Thread.Sleep(1);
            }
        }
    }
}

/*
 * Records key press and release sequences for the selected key, lets the user edit the gap before
 * each step, and writes the result to the connected HID device. OPEN clones the key's stored
 * sequence into progOrgin, fills ProgList and starts one polling thread. Turning IsRecording on
 * installs a Hook and opens the MRE gate. ProgFunc then drains the hook FIFOs into progTmp through
 * CreateModel and CreateModel2, stamping each step with a running time. Turning recording off
 * turns those times into gaps and shows them. SAVE rebuilds running times from the Interval
 * strings and queues one header packet plus one packet per step in the device's 512-slot send
 * ring.
 */
using System;
using RenraDex.Keyboard.GAS68.View;
using RenraDex.Helpers;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.GAS68 {
    /// <summary>
    /// Page view model for the custom-sequence editor; progTmp, progOrgin, hook and the meb key
    /// flags are shared between the UI thread and the polling thread, and every write to progTmp
    /// happens inside Dispatcher.Invoke on the UI thread.
    /// </summary>
    public class ME_CustomViewModel : Helpers.ViewModelBase {
        /// <summary>
        /// Standard Windows message codes, compared against the wParam that ProgFunc passes as the
        /// signal argument of CreateModel.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Created lazily on the first get when nothing has been assigned; the setter can replace
        /// or clear the shared instance.
        /// </summary>
        public static ME_CustomViewModel Instance {
            get {
                if (_instance == null) {
                    _instance = new ME_CustomViewModel();
                }
                return _instance;
            }
            set {
                _instance = value;
            }
        }

        private static ME_CustomViewModel _instance;

        /// <summary>
        /// Assigned when recording starts and set to null when it stops; ProgFunc copies it to a
        /// local before use because it can become null between checks.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Copy of the key's stored sequence taken at OPEN, so edits do not touch the stored key
        /// until SAVE; restored when a recording is empty or unbalanced.
        /// </summary>
        private ME_Custom progOrgin;

        /// <summary>
        /// Sequence being recorded, with room for 800 steps; null after OPEN until recording first
        /// starts, which SaveProg checks for.
        /// </summary>
        private ME_Custom progTmp;

        /// <summary>
        /// Set by CLOSE so that the next switch from recording to not recording throws the captured
        /// steps away instead of showing them; cleared at OPEN, at recording start, and right after
        /// it is consumed.
        /// </summary>
        private bool _stopFlag;

        public ME_CustomViewModel() {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
        }

        private ObservableCollection<ME_CustomStep> _progList;

        public ObservableCollection<ME_CustomStep> ProgList {
            get {
                return _progList;
            }
            set {
                _progList = value;
                OnPropertyChanged("ProgList");
            }
        }

        private byte _isRoll;

        /// <summary>
        /// Stored with the sequence as its isRoll byte; 1 is the only value the code treats
        /// specially.
        /// </summary>
        public byte IsRoll {
            get {
                return _isRoll;
            }
            set {
                _isRoll = value;
                // Turning the option on while RollDelay is 0 sets a default of 30, so a saved
                // value is never 0 from this path.
                if (_isRoll == 1 && RollDelay == 0) {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }

        private uint _rollDelay = 200;

        public uint RollDelay {
            get {
                return _rollDelay;
            }
            set {
                // Values above 65535 make Convert.ToUInt16 throw OverflowException, so the stored
                // value is limited to the 16-bit range even though the property is uint.
                _rollDelay = System.Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        private bool _isRightOpened;

        public bool IsRightOpen {
            get {
                return _isRightOpened;
            }
            set {
                _isRightOpened = value;
                OnPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Text of the right-hand delay menu; APPLY_DELAY copies it into every step's Interval
        /// except the first.
        /// </summary>
        private string _totalDelay = "200";

        public string TotalDelay {
            get {
                return _totalDelay;
            }
            set {
                _totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        private bool _isTipShow;

        public bool IsTipShow {
            get {
                return _isTipShow;
            }
            set {
                _isTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }

        private bool _isFullTipShow;

        /// <summary>
        /// Raised when a press or release arrives after the 800-step limit is reached; cleared each
        /// time recording stops.
        /// </summary>
        public bool ProgFullTipShow {
            get {
                return _isFullTipShow;
            }
            set {
                _isFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }

        private bool _isRecording;

        public bool IsRecording {
            get {
                return _isRecording;
            }
            set {
                // Assigning the current value does nothing, so repeated on or off bindings do not
                // create a second hook or run the stop logic twice.
                if (_isRecording != value) {
                    _isRecording = value;

                    if (_isRecording) //On
                    {
                        //Clear old sequence
                        if (ProgList.Count > 0) {
                            ProgList.Clear();
                        }

                        //Clear old signal
                        MixEnterViewModel.Instance.ProgFlagClear();

                        // The capacity 800 matches the step limit that CreateModel and
                        // CreateModel2 check before writing.
                        progTmp = new ME_Custom((ushort)800);
                        _stopFlag = false;

                        // The device command is sent only when a connection is selected and it has
                        // a HID device; recording itself works without one.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();

                        //Start Key Hook
                        hook = new Hook(HookMode.KB);

                        MRE.Set();
                    }
                    else //Off
                    {
                        //Hook clear
                        if (hook != null) {
                            // The hook is cleared and nulled and the gate closed, so ProgFunc
                            // blocks again on its next pass.
                            hook.HookClear();
                            hook = null;

                            MRE.Reset();
                        }


                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

                        // A normal stop keeps the recording only if it has steps and every
                        // recorded press has a counted release. Example: press A, press B, release
                        // A gives downCnt 2 and upCnt 1, so the original sequence is shown again.
                        if (_stopFlag == false) {
                            if (progTmp.step > 0 && (progTmp.downCnt <= progTmp.upCnt)) {
                                //Delay regulate
                                ProgDelayAdjust();

                                ProgListUpdate(progTmp);

                                MixEnterViewModel.Instance.ProgFlagInit(progTmp);
                            }
                            else {
                                // Fallback to the sequence loaded at OPEN; KeyDownClear runs
                                // either way, so no key stays marked as pressed.
                                if (progOrgin.step > 0) {
                                    ProgListUpdate(progOrgin);

                                    MixEnterViewModel.Instance.ProgFlagInit(progOrgin);
                                }

                                //Clear key
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                            _stopFlag = false;

                        ProgFullTipShow = false;
                    }

                    OnPropertyChanged("IsRecording");
                }
            }
        }

        /// <summary>
        /// Opening the page routes through the OPEN command, so loading the stored sequence and
        /// starting the thread happen in one place.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) {
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        private RelayCommand _rightMenuOpen;

        public RelayCommand RightMenuOpen {
            get {
                return _rightMenuOpen;
            }

            set {
                _rightMenuOpen = value;
            }
        }

        /// <summary>
        /// The delay menu opens only when there is something to edit and no recording is running;
        /// it always starts from 200.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter) {
            if (false == IsRecording && ProgList.Count > 0) {
                TotalDelay = "200";
                IsRightOpen = true;
            }
        }

        /// <summary>
        /// Runs the stop path first when recording is on. If CLOSE has just set _stopFlag, that
        /// stop discards the capture. It then deselects and redraws the key and resets the page
        /// state that OPEN does not reset.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter) {
            IsRecording = false;

            if (MixEnterViewModel.Instance.curKey != null) {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }

            if (IsRightOpen)
                IsRightOpen = false;

            if (ProgList.Count > 0)
                ProgList.Clear();

            if (IsRoll == 1)
                IsRoll = 0;
        }

        public bool IsMouseHookStop
        {
            get {
                return _isStopMouseHook;
            }
            set {
                _isStopMouseHook = value;
            }
        }

        private bool _isStopMouseHook;

        public override void PageCmd_Execute(object parameter) {
            // The parameter must be a string naming an ME_CustomPageCMD member, matched without
            // regard to case; any other name makes Enum.Parse throw ArgumentException.
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true)) {
                case ME_CustomPageCMD.OPEN: {
                        _stopFlag = false;

                        // Cloning means that edits to the list and to delays act on a copy; only
                        // SaveProg writes a sequence back into mixEnter.key.
                        progOrgin = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();

                        progTmp = null;
                        if (progOrgin.step > 0) {
                            // ProgList is not cleared here; UnloadedCmd_Execute empties it when
                            // the page closes, so a fresh OPEN starts from an empty list.
                            for (int m = 0; m < progOrgin.step; m++) {
                                ProgList.Add(new ME_CustomStep(progOrgin, m, true));
                            }

                            MixEnterViewModel.Instance.ProgFlagInit(progOrgin);

                            IsRoll = progOrgin.isRoll;
                            if (IsRoll == 1) {
                                // SaveProg stores rollDelay as RollDelay plus the last step's
                                // running time, so subtracting that time recovers the editable
                                // value. Example: stored 350 with a last time of 150 gives 200.
                                RollDelay = progOrgin.rollDelay - Convert.ToUInt32(progOrgin.delay[progOrgin.step - 1]);
                            }
                        }
                        else {
                            IsRoll = 0;
                            RollDelay = 200;
                        }

                        // The polling thread and its gate are created only once per instance, on
                        // the first OPEN.
                        if (progThread == null)
                            LoadedInit();

                        IsEnabled = true;
                        break;
                    }

                case ME_CustomPageCMD.SAVE: {
                        SaveProg();
                        break;
                    }

                case ME_CustomPageCMD.CLOSE: {
                        // Disables the page and marks that the stop which follows must discard the
                        // recording.
                        IsEnabled = false;
                        _stopFlag = true;
                        break;
                    }

                case ME_CustomPageCMD.APPLY_DELAY: {
                        // The first step always gets 0 and the others get the menu value. Example:
                        // four steps with "50" become 0,50,50,50, which SaveProg turns into
                        // running times of 0,50,100,150.
                        if (ProgList.Count > 0) {
                            ProgList[0].Interval = "0";
                            for (int m = 1; m < ProgList.Count; m++) {
                                ProgList[m].Interval = TotalDelay;
                            }
                        }
                        IsRightOpen = false;
                        break;
                    }

                case ME_CustomPageCMD.CANCEL_DELAY: {
                        IsRightOpen = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Rebuilds the list from a sequence whose delays are already gaps. Both callers check step
        /// &gt; 0 first, so the exception is reached only if a caller skips that check.
        /// </summary>
        void ProgListUpdate(ME_Custom prog) {
            if (prog.step > 0) {
                prog.delay[0] = 0;

                if (ProgList.Count > 0) {
                    ProgList.Clear();
                }

                for (int m = 0; m < prog.step; m++) {
                    ProgList.Add(new ME_CustomStep(prog, m, false));
                }
            }
            else {
                throw new Exception("Empty sequence!");
            }
        }

        /// <summary>
        /// Recorded delays are timestamps; walking from the end turns them into gaps while each
        /// subtraction still reads an untouched earlier value. Example: 0,100,150,230 becomes
        /// 0,100,50,80, since the loop stops before index 0.
        /// </summary>
        private void ProgDelayAdjust() {
            for (int m = progTmp.step - 1; m > 0; m--) {
                progTmp.delay[m] -= progTmp.delay[m - 1];
            }
        }

        /// <summary>
        /// Runs on the polling thread. The low byte of vk_with_hook indexes the VK_TO_INDEX table
        /// to get the key's two matrix coordinates, and the whole value is passed to EnterDetected,
        /// which may change them.
        /// </summary>
        void CreateModel(uint delay, int signal, int vk_with_hook, bool isMouse) {
            // Codes beyond the table's first dimension are dropped without recording anything.
            if ((vk_with_hook & 0xff) >= KeyList.VK_TO_INDEX.GetLength(0))
                return;

            byte cnt = KeyList.VK_TO_INDEX[vk_with_hook & 0xff, 0];
            byte cnt2 = KeyList.VK_TO_INDEX[vk_with_hook & 0xff, 1];

            KeyList.EnterDetected(vk_with_hook, ref cnt, ref cnt2);

            // Only matrix keys are recorded. The table's cnt is one above the index used in meb
            // and in the saved step, hence the decrement.
            if (KeyList.IsPhyKey(cnt, cnt2)) {
                cnt--;
                // Invoke blocks this thread until the UI thread runs the lambda, so step writes
                // are serialised with the IsRecording setter and ProgListUpdate.
                Application.Current.Dispatcher.Invoke(() => {
                    if (signal == WM_KEYDOWN || signal == WM_SYSKEYDOWN) {
                        // A press is recorded only if neither the keyboard nor a mouse click
                        // already holds this key. Repeated key-down messages while a key is held
                        // therefore add no steps. downCnt is counted even when the step cannot be
                        // stored.
                        if (MixEnterViewModel.Instance.meb[cnt2, cnt].IsKeyDown != true && MixEnterViewModel.Instance.meb[cnt2, cnt].IsMouseDown != true) {
                            progTmp.downCnt++;
                            if (progTmp.step < 800) {
                                progTmp.delay[progTmp.step] = delay;
                                progTmp.row[progTmp.step] = cnt;
                                progTmp.col[progTmp.step] = cnt2;
                                progTmp.status[progTmp.step] = 1;
                                progTmp.step++;
                            }
                            else {
                                ProgFullTipShow = true;
                            }

                        }

                        // The holding source is marked even for repeats, so that the matching
                        // release can tell whether the other source still holds the key.
                        if (isMouse == false) {
                            MixEnterViewModel.Instance.meb[cnt2, cnt].IsKeyDown = true;
                        }
                        else {
                            MixEnterViewModel.Instance.meb[cnt2, cnt].IsMouseDown = true;
                        }
                    }
                    else if (signal == WM_KEYUP || signal == WM_SYSKEYUP) {
                        // A release is recorded only when the other source is not still holding
                        // the key. Example: a key-down, then a mouse press on the same key, then a
                        // key-up that returns early, then a mouse-up gives one recorded press and
                        // one recorded release.
                        if (isMouse == false) {
                            MixEnterViewModel.Instance.meb[cnt2, cnt].IsKeyDown = false;
                            if (MixEnterViewModel.Instance.meb[cnt2, cnt].IsMouseDown == true) {
                                return;
                            }
                        }
                        else {
                            MixEnterViewModel.Instance.meb[cnt2, cnt].IsMouseDown = false;
                            if (MixEnterViewModel.Instance.meb[cnt2, cnt].IsKeyDown == true) {
                                return;
                            }
                        }

                        // upCnt counts every recorded release, even past the limit, so the balance
                        // check in the IsRecording setter still compares full counts.
                        progTmp.upCnt++;
                        if (progTmp.step < 800) {
                            progTmp.delay[progTmp.step] = delay;
                            progTmp.row[progTmp.step] = cnt;
                            progTmp.col[progTmp.step] = cnt2;
                            progTmp.status[progTmp.step] = 0;
                            progTmp.step++;
                        }
                        else {
                            ProgFullTipShow = true;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Handles clickKeyboardFIFO entries, which already carry matrix row and column. They are
        /// always treated as the mouse source; state 1 means press and any other value means
        /// release.
        /// </summary>
        void CreateModel2(uint delay, byte state, byte row, byte col) {
            Application.Current.Dispatcher.Invoke(() => {
                if (state == 1) {
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown != true && MixEnterViewModel.Instance.meb[col, row].IsMouseDown != true) {
                        progTmp.downCnt++;
                        if (progTmp.step < 800) {
                            progTmp.delay[progTmp.step] = delay;
                            progTmp.row[progTmp.step] = row;
                            progTmp.col[progTmp.step] = col;
                            progTmp.status[progTmp.step] = 1;
                            progTmp.step++;
                        }
                        else {
                            ProgFullTipShow = true;
                        }

                    }
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                }
                else {
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == true) {
                        return;
                    }

                    progTmp.upCnt++;
                    if (progTmp.step < 800) {
                        progTmp.delay[progTmp.step] = delay;
                        progTmp.row[progTmp.step] = row;
                        progTmp.col[progTmp.step] = col;
                        progTmp.status[progTmp.step] = 0;
                        progTmp.step++;
                    }
                    else {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Without a selected connection and HID device, the save does nothing, and EnabledLevel is
        /// left unchanged.
        /// </summary>
        void SaveProg() {
            if (NavigationViewModel.Instance.conn_index == -1 || NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev == null) return;

            // EnabledLevel is lowered for the send. Every exit that sends nothing raises it back,
            // but only when it is below 0.
            --MainWindowViewModel.Instance.EnabledLevel;

            ME_Custom tmp = null;
            // The recorded sequence wins when it exists, has steps and is balanced; otherwise the
            // copy from OPEN is saved if it has steps.
            if (progTmp != null && progTmp.step > 0 && (progTmp.downCnt <= progTmp.upCnt)) {
                //Prog dalay renew
                if (!TryProgDelayRenew(progTmp)) {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        ++MainWindowViewModel.Instance.EnabledLevel;
                    return;
                }

                progTmp.isRoll = IsRoll;

                // RollDelay is raised to at least 1. In this branch rollDelay is always set; in
                // the OPEN-copy branch it is updated only while IsRoll is 1.
                if (RollDelay < 1)
                    RollDelay = 1;

                progTmp.rollDelay = RollDelay + Convert.ToUInt32(progTmp.delay[progTmp.step - 1]);

                tmp = progTmp;
            }
            else if (progOrgin != null && progOrgin.step > 0) {
                //Prog dalay renew
                if (!TryProgDelayRenew(progOrgin)) {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        ++MainWindowViewModel.Instance.EnabledLevel;
                    return;
                }

                progOrgin.isRoll = IsRoll;

                if (IsRoll == 1) {
                    if (RollDelay < 1)
                        RollDelay = 1;
                    progOrgin.rollDelay = RollDelay + Convert.ToUInt32(progOrgin.delay[progOrgin.step - 1]);
                }

                tmp = progOrgin;
            }

            if (tmp != null && tmp.step > 0) {
                // The chosen object itself becomes the key's custom sequence, along with the mode,
                // the lock byte and the colour from the key page. The packets below are built from
                // these stored fields.
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = (byte)ME_MODE_CMD.CUSTOM;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = tmp;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;

                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = tmp.rollDelay;

                // The GetAllStep result goes out in header bytes 3 and 4, low byte first; only its
                // low 16 bits are sent.
                var g = MixEnterViewModel.Instance.GetAllStep();

                // Header packet layout: byte 0 SET_KEY, byte 1 0x09, byte 2 0, bytes 3-4
                // GetAllStep, bytes 5-6 column and row, bytes 7-8 lock and mode, bytes 9-12 RGB
                // flag and colour, byte 13 isRoll, bytes 14-17 rollDelay, bytes 18-19 step count,
                // all multi-byte values low byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)COMMAND.SET_KEY;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)g;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(g >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)tmp.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(tmp.step >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = tmp.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)tmp.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(tmp.rollDelay >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(tmp.rollDelay >> 16);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(tmp.rollDelay >> 24);

                // WaitSendBufRoom is called before writeAddr advances past the slot just filled.
                // The index wraps at 512, matching the ring size used here.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                int seg;
                int seg_cnt;

                // The divisor is 1, so the remainder is always 0 and the first branch always runs.
                // seg equals the step count and seg_cnt is 1, so each step goes out in its own
                // packet. Example: 6 steps make 6 packets with indices 0 to 5.
                if (tmp.step % 1 == 0) {
                    seg = tmp.step / 1;
                    seg_cnt = 1;
                }
                else {
                    seg = (tmp.step / 1) + 1;
                    seg_cnt = tmp.step % 1;
                }

                for (int seg_index = 0; seg_index < seg; seg_index++) {
                    // Step packet layout: byte 1 0x0A, bytes 3-4 packet count, bytes 5-6 packet
                    // index, byte 7 steps in this packet, bytes 8-9 column and row, bytes 10-11
                    // total steps. Each step then takes 8 bytes from offset 12.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)COMMAND.SET_KEY;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0A;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)seg;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(seg >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)seg_index;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(seg_index >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)seg_cnt;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)tmp.step;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(tmp.step >> 8);

                    int cnt;
                    if (seg_index != (seg - 1)) {
                        cnt = 1;
                    }
                    else {
                        cnt = seg_cnt;
                    }

                    for (int i = 0; i < cnt; i++) {
                        // With one step per packet, i is always 0, so ii equals seg_index. The
                        // delay sent is the running time set by ProgDelayRenew, not the gap.
                        int ii = seg_index + i;
                        int i8 = i * 8;

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + i8] = (byte)tmp.delay[ii];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + i8] = (byte)(tmp.delay[ii] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + i8] = (byte)(tmp.delay[ii] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + i8] = (byte)(tmp.delay[ii] >> 24);

                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + i8] = tmp.col[ii];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + i8] = tmp.row[ii];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + i8] = tmp.status[ii];
                    }

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                }

                // Redraws the edited key so the page shows the settings just stored.
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            else if (MainWindowViewModel.Instance.EnabledLevel < 0) {
                ++MainWindowViewModel.Instance.EnabledLevel;
            }


        }
        /// <summary>
        /// Inverse of ProgDelayAdjust: each delay becomes the sum of the Interval values of the
        /// steps up to and including it. Example: "0","100","50" gives 0,100,150. A non-numeric
        /// Interval throws FormatException, and a negative or oversized one throws
        /// OverflowException.
        /// </summary>
        void ProgDelayRenew(ME_Custom prog) {
            for (int index = 0; index < ProgList.Count; index++) {
                prog.delay[index] = 0;

                if (index > 0) {
                    for (int index2 = 0; index2 <= index; index2++) {
                        prog.delay[index] += Convert.ToUInt32(ProgList[index2].Interval);
                    }
                }
                else {
                    prog.delay[index] = Convert.ToUInt32(ProgList[index].Interval);
                }


            }
        }

        /// <summary>
        /// Only the two conversion failures are turned into false; delays already rewritten before
        /// the failure stay rewritten, and any other exception propagates.
        /// </summary>
        bool TryProgDelayRenew(ME_Custom prog) {
            try {
                ProgDelayRenew(prog);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        /// <summary>
        /// The gate starts closed, so the thread waits until recording opens it. Highest priority
        /// shortens the time between a hook event and its timestamp being consumed.
        /// </summary>
        private void LoadedInit() {
            MRE = new ManualResetEvent(false);
            progThread = new Thread(ProgFunc);
            progThread.Priority = ThreadPriority.Highest;
            progThread.Start();
        }

        Thread progThread;
        ManualResetEvent MRE;

        /// <summary>
        /// Endless loop: wait at the gate, take at most one entry from each FIFO, then sleep 1 ms.
        /// A burst of events is drained one pair per pass rather than in one go.
        /// </summary>
        void ProgFunc() {
            while (true) {
                MRE.WaitOne();
                // A local copy, because the UI thread can set the field to null between the check
                // and the FIFO reads.
                Hook hook = this.hook;
                if (hook != null) {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr) {
                        // Only type 0 entries are recorded, but every entry is consumed, so other
                        // types are skipped rather than blocking the queue. The entry's wParam is
                        // passed as the message code and its hwnd field as the key code.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0) {
                            CreateModel(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }

                        hook.hookFIFO.readAddr++;
                        // Read indices wrap at MAX_PROG_STEP; the FIFO counts as empty when
                        // readAddr equals writeAddr.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr) {
                        CreateModel2(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }

                // Without this sleep, the loop would spin a full core while recording, because the
                // gate stays open.
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}

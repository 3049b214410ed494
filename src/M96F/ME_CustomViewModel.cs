/*
 * Records and edits a key's custom step program, so a user can capture key presses and releases
 * with their timings, adjust the gap before each step, and write the result to a key and to the
 * connected device. Setting IsRecording to true installs a keyboard Hook and wakes a high-priority
 * worker thread. That thread drains the hook's two ring buffers and hands each event to the UI
 * thread, where press and release steps with timestamps are added to tmpMela. Stopping turns those
 * timestamps into gaps and shows them in ProgList, or falls back to the key's earlier program in
 * oldMela when the capture is unusable. Saving turns the list's intervals back into cumulative
 * times, stores the program on the current key and streams it to the device as a header packet
 * followed by one packet per step. OPEN must run before recording starts, because it creates the
 * worker thread and the signal it waits on.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using RenraDex.Helpers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;

namespace RenraDex.Keyboard.M96F
{
    /// <summary>
    /// One instance is shared through Instance. The page commands, the worker thread and Save all
    /// read and write the same fields, so the recording state, ProgList and both programs live on
    /// this object while the page is open.
    /// </summary>
    public class ME_CustomViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance. The setter can replace it, and later reads then
        /// return the replacement.
        /// </summary>
        private static ME_CustomViewModel instance = null;
        public static ME_CustomViewModel Instance {
            get {
                if (instance == null)
                    instance = new ME_CustomViewModel();
                return instance;
            }
            set {
                instance = value;
            }
        }

        /// <summary>
        /// Starts with an empty ProgList. The worker thread and its signal are not created here but
        /// by the first OPEN.
        /// </summary>
        public ME_CustomViewModel()
        {
            this.ProgList = new ObservableCollection<ME_CustomStep>();
            this.RightMenuOpen = new RelayCommand(this.RightMenuOpen_Execute);
        }

        /// <summary>
        /// Rows shown in the step list. Stopping a recording and OPEN fill it from a program,
        /// APPLY_DELAY rewrites every row's Interval, and Save reads the rows' Interval strings
        /// back as its timing source.
        /// </summary>
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return this._progList; }
            set {
                this._progList = value;
                NotifyPropertyChanged("ProgList");
            }
        }

        private ObservableCollection<ME_CustomStep> _progList = null;

        /// <summary>
        /// Roll flag copied into the saved program; the checks here treat only 1 as on. Setting it
        /// to 1 while RollDelay is 0 sets RollDelay to 30, and a nonzero RollDelay is left
        /// unchanged.
        /// </summary>
        public byte IsRoll
        {
            get
            {
                return _isRoll;
            }
            set
            {
                _isRoll = value;
                if (_isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                NotifyPropertyChanged("IsRoll");

            }
        }
        private byte _isRoll = 0;

        /// <summary>
        /// Pause added after the last step when roll is on. The setter passes the value through
        /// Convert.ToUInt16, so anything above 65535 throws OverflowException and the stored value
        /// stays within that range even though the type is uint.
        /// </summary>
        public uint RollDelay {
            get {
                return this._rollDelay;
            }
            set {
                this._rollDelay = Convert.ToUInt16(value);
                NotifyPropertyChanged("RollDelay");
            }
        }
        /// <summary>
        /// Default pause of 200, also restored by OPEN for a key that has no program.
        /// </summary>
        private uint _rollDelay = 200;
        
        /// <summary>
        /// Shows the side panel that sets one interval for every step. RightMenuOpen opens it;
        /// APPLY_DELAY, CANCEL_DELAY and unloading close it.
        /// </summary>
        public bool IsRightOpen {
            get {
                return _isRightOpen;
            }
            set {
                _isRightOpen = value;
                NotifyPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Interval text entered in that panel. It resets to "0" each time the panel opens, and
        /// APPLY_DELAY copies it into every row without parsing it, so a non-numeric value only
        /// fails later when Save converts the rows.
        /// </summary>
        public string TotalDelay {
            get {
                return TotalDelay1;
            }
            set {
                TotalDelay1 = value;
                NotifyPropertyChanged("TotalDelay");
            }
        }

        public bool IsTipShow {
            get { return this._isTipShow; }
            set {
                this._isTipShow = value;
                NotifyPropertyChanged("IsTipShow");
            }
        }
        private bool _isTipShow = false;

        /// <summary>
        /// Set when a recorded event arrives after 800 steps are already stored, and cleared when
        /// recording stops.
        /// </summary>
        public bool ProgFullTipShow {
            get { return this._progFullTipShow; }
            set {
                this._progFullTipShow = value;
                NotifyPropertyChanged("ProgFullTipShow");
            }
        }
        private bool _progFullTipShow = false;

        /// <summary>
        /// Setting a new value runs the start or stop sequence below. Setting the current value
        /// again does nothing and raises no change notification.
        /// </summary>
        public bool IsRecording {
            get { return this._isRecording; }
            set {
                if (this._isRecording != value) {
                    this._isRecording = value;
                    // Starting discards whatever the list shows and begins a fresh tmpMela, with
                    // the step limit checked against 800. hookThreadSignal must already exist,
                    // which OPEN ensures through createTimer; without it the Set call would throw.
                    if (this._isRecording) {
                        if (this.ProgList.Count > 0) {
                            this.ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();
                        
                        this.tmpMela = new ME_Custom(800);
                        this.userClosed = false;
                        // The device is told that recording begins only when a connection is
                        // selected and its HID device object is present.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        // The hook is assigned before the signal is set, so the worker thread
                        // finds it as soon as it wakes.
                        this.hook = new Hook(HookMode.KB);
                        hookThreadSignal.Set();
                    } else {
                        // Clearing the hook and resetting the signal makes the worker block on
                        // WaitOne again. The worker's local copy of hook keeps a pass already
                        // under way from reading a null field.
                        if (this.hook != null) {
                            this.hook.HookClear();
                            this.hook = null;
                            hookThreadSignal.Reset();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

                        // CLOSE sets userClosed. In that case the captured data is neither shown
                        // nor restored, and the flag is cleared for the next session.
                        if (!this.userClosed) {
                            // A capture is kept only if it holds steps and every press has a
                            // matching release, meaning downCnt is not above upCnt. For example, a
                            // press and release of one key gives 1 and 1 and is kept. A key still
                            // held when recording stops gives 1 and 0, so the earlier program is
                            // shown instead.
                            if (this.tmpMela.step > 0 && tmpMela.downCnt <= tmpMela.upCnt) {
                                this.Delete_Last_Step();
                                this.MapToUIList(this.tmpMela);
                                MixEnterViewModel.Instance.ProgFlagInit(tmpMela);
                            } else {
                                if (this.oldMela.step > 0) {
                                    MapToUIList(oldMela);
                                    MixEnterViewModel.Instance.ProgFlagInit(oldMela);
                                }
                                MixEnterViewModel.Instance.KeyDownClear();
                            } 
                        } else {
                            userClosed = false;
                        }
                        this.ProgFullTipShow = false;
                    }
                    NotifyPropertyChanged("IsRecording");
                }

            }
        }

        /// <summary>
        /// Runs when the page loads. It hides the tip and issues OPEN, so loading sets up the list,
        /// the roll fields and the worker thread.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            this.IsTipShow = false;
            PageCmd.Execute("OPEN");
        }


        public RelayCommand RightMenuOpen {
            get {
                return this._rightMenuOpen;
            }
            set {
                this._rightMenuOpen = value;
            }
        }

        /// <summary>
        /// Ignored while recording or when the list is empty. Otherwise it resets the shared
        /// interval text to "0" before showing the panel.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (this.IsRecording == true || this.ProgList.Count == 0) {
                return;
            }
            this.TotalDelay = "0";
            this.IsRightOpen = true;
        }

        private string TotalDelay1 = "0";

        /// <summary>
        /// Teardown when the page unloads. Setting IsRecording to false first stops the hook and
        /// tells the device recording ended if a session was running. The current key is then
        /// deselected and redrawn, the panel closed, the list emptied and roll turned off.
        /// RollDelay keeps its value until the next OPEN sets it again.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            this.IsRecording = false;
            if (MixEnterViewModel.Instance.curKey != null) {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if (this.IsRightOpen == true) {
                this.IsRightOpen = false;
            }
            if (this.ProgList.Count > 0) {
                this.ProgList.Clear();
            }
            if (IsRoll == 1) {
                IsRoll = 0;
            }
        }

        /// <summary>
        /// Plain flag with no change notification.
        /// </summary>
        public bool IsMouseHookStop {
            get { return this._isMouseHookStop; }
            set {
                this._isMouseHookStop = value;
            }
        }
        private bool _isMouseHookStop = false;

        /// <summary>
        /// parameter must be a string that names a ME_CustomPageCMD member. Case is ignored, and an
        /// unknown name makes Enum.Parse throw ArgumentException.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true)) {
                case ME_CustomPageCMD.OPEN:
                    {
                        // Stops any running capture before reading the key. oldMela is taken
                        // through Clone from the selected key's stored program. It is the program
                        // shown, edited and saved whenever no new capture replaces it.
                        this.IsRecording = false;
                        this.userClosed = false;
                        this.oldMela = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                        tmpMela = null;
                        // Rows are appended to the list as UnloadedCmd_Execute left it, which is
                        // empty. The displayed RollDelay is the stored rollDelay minus the last
                        // step's cumulative time, undoing what Save adds. For example, a stored
                        // 700 with a last time of 500 shows 200.
                        if (oldMela.step > 0)
                        {
                            for (int j = 0; j < oldMela.step; j++)
                            {
                                ProgList.Add(new ME_CustomStep(oldMela, j , true));
                            }
                            MixEnterViewModel.Instance.ProgFlagInit(oldMela);
                            IsRoll = oldMela.isRoll;
                            if (IsRoll == 1)
                            {
                                RollDelay = oldMela.rollDelay - Convert.ToUInt32(oldMela.delay[oldMela.step - 1]);
                            }
                        }
                        else
                        {
                            // A key with no program starts with roll off and the default 200
                            // pause.
                            IsRoll = 0;
                            RollDelay = 200;
                        }
                        // The worker thread is created once per instance and reused by later
                        // opens.
                        if (this.t == null) {
                            this.createTimer();
                        }

                        IsEnabled = true;
                    }
                    break;
                case ME_CustomPageCMD.SAVE:
                    {
                        this.Save();
                    }
                    break;
                // CLOSE only marks the session, so that the next stop of recording skips showing
                // or restoring data.
                case ME_CustomPageCMD.CLOSE:
                    {
                        IsEnabled = false;
                        this.userClosed = true;
                    }
                    break;
                // Copies the panel's text into every row's Interval; no number check happens here.
                case ME_CustomPageCMD.APPLY_DELAY:
                    {
                        if (this.ProgList.Count > 0) {
                            for (int i = 0; i < this.ProgList.Count; i++) {
                                this.ProgList[i].Interval = this.TotalDelay;
                            }
                        }
                        this.IsRightOpen = false;
                    }
                    break;
                case ME_CustomPageCMD.CANCEL_DELAY:

                    this.IsRightOpen = false;
                    break;
            }
        }

        /// <summary>
        /// Replaces ProgList with one row per step of meb. delay[0] is forced to 0 so the first
        /// step shows no wait before it, and this writes into meb itself. Callers check step &gt; 0
        /// first, because an empty program throws.
        /// </summary>
        private void MapToUIList(ME_Custom meb)
        {
            if (meb.step > 0) {
                meb.delay[0] = 0;
                if (this.ProgList.Count > 0) {
                    this.ProgList.Clear();
                }
                for (int i = 0; i < meb.step; i++) {
                    this.ProgList.Add(new ME_CustomStep(meb, i, false));
                }
            } else {
                throw new Exception("先打开录制主页面");
            }
        }

        /// <summary>
        /// Converts the recorded timestamps into gaps between steps. The loop runs from the end
        /// downward, so each subtraction still reads the unmodified timestamp of the step before.
        /// For example, 0,40,90,150 becomes 0,40,50,60. Index 0 is left as recorded, and
        /// MapToUIList then sets it to 0.
        /// </summary>
        private void Delete_Last_Step()
        {
            for (int i = this.tmpMela.step - 1; i > 0; i--) {
                this.tmpMela.delay[i] = this.tmpMela.delay[i] - this.tmpMela.delay[i - 1];
            }
        }

        private Thread t = null;
        /// <summary>
        /// Set while recording and reset when recording stops; null until createTimer runs.
        /// </summary>
        private ManualResetEvent hookThreadSignal = null;
        /// <summary>
        /// Hook for the current recording session, null when not recording. The UI thread replaces
        /// it and the worker thread reads it.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// oldMela is the program the key held when the page opened. tmpMela is the capture of the
        /// current recording and is null after OPEN until recording starts.
        /// </summary>
        private ME_Custom oldMela = null;
        private ME_Custom tmpMela = null;
        private bool _isRightOpen = false;
        private RelayCommand _rightMenuOpen;
        private bool _isRecording = false;
        private bool userClosed = false;

        /// <summary>
        /// Handles one keyboard hook record on the worker thread. The low byte of mouseData indexes
        /// VK_TO_INDEX for the row and column, and values past the table's first dimension are
        /// dropped. EnterDetected may adjust the position from the full value, and positions that
        /// are not physical keys are ignored.
        /// </summary>
        private void mouseOp(uint timeinterval, int message, int mouseData, bool isMouse)
        {
            int alertIndex = message;
            if ((mouseData & 0xFF) >= KeyList.VK_TO_INDEX.GetLength(0)) {
                return;
            }
            byte tmpRow = KeyList.VK_TO_INDEX[mouseData & 0xFF, 0];
            byte tmpCol = KeyList.VK_TO_INDEX[mouseData & 0xFF, 1];
            KeyList.EnterDetected(mouseData, ref tmpRow, ref tmpCol);
            if (KeyList.IsPhyKey(tmpRow, tmpCol) == false) {
                return;
            }

            // The step is stored through a synchronous Dispatcher.Invoke. tmpMela and the shared
            // meb flags therefore change only on the UI thread, and the worker waits until each
            // event is stored, which keeps events in order.
            Application.Current.Dispatcher.Invoke(() => {
                switch (alertIndex) {
                    case Hook.WM_KEYDOWN:
                    case Hook.WM_SYSKEYDOWN: {
                            // A press is recorded only if neither source already holds the key.
                            // Repeated down messages while a key is held, or a press while a click
                            // holds the same key, therefore add no step.
                            if (MixEnterViewModel.Instance.meb[tmpCol, tmpRow].IsKeyDown == false && MixEnterViewModel.Instance.meb[tmpCol, tmpRow].IsMouseDown == false) {
                                this.tmpMela.downCnt++;
                                // Each step stores the hook's timestamp, row, column and status 1
                                // for a press. Delete_Last_Step later turns these timestamps into
                                // gaps.
                                if (this.tmpMela.step < 800) {
                                    this.tmpMela.delay[this.tmpMela.step] = timeinterval;
                                    this.tmpMela.row[this.tmpMela.step] = tmpRow;
                                    this.tmpMela.col[this.tmpMela.step] = tmpCol;
                                    this.tmpMela.status[this.tmpMela.step] = 1;
                                    this.tmpMela.step++;
                                } else {
                                    this.ProgFullTipShow = true;
                                }
                            }

                            // The held flag for this source is set even when no step was recorded.
                            if (isMouse) {
                                MixEnterViewModel.Instance.meb[tmpCol, tmpRow].IsMouseDown = true;
                            } else {
                                MixEnterViewModel.Instance.meb[tmpCol, tmpRow].IsKeyDown = true;
                            }
                        }
                        break;
                    // A release clears the flag for its own source. If the other source still
                    // holds the key, no release step is recorded, so a key held both ways keeps
                    // one press and one release.
                    case Hook.WM_KEYUP:
                    case Hook.WM_SYSKEYUP: {
                            if (isMouse) {
                                MixEnterViewModel.Instance.meb[tmpCol, tmpRow].IsMouseDown = false;
                                if (MixEnterViewModel.Instance.meb[tmpCol, tmpRow].IsKeyDown == true) {
                                    return;
                                }
                            } else {
                                MixEnterViewModel.Instance.meb[tmpCol, tmpRow].IsKeyDown = false;
                                if (MixEnterViewModel.Instance.meb[tmpCol, tmpRow].IsMouseDown == true) {
                                    return;
                                }
                            }

                            // Release steps use status 0. upCnt rises with each release even when
                            // the step store is full.
                            this.tmpMela.upCnt++;
                            if (this.tmpMela.step < 800) {
                                this.tmpMela.delay[this.tmpMela.step] = timeinterval;
                                this.tmpMela.row[this.tmpMela.step] = tmpRow;
                                this.tmpMela.col[this.tmpMela.step] = tmpCol;
                                this.tmpMela.status[this.tmpMela.step] = 0;
                                this.tmpMela.step++;
                            } else { 
                                this.ProgFullTipShow = true;
                            }

                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Applies the same press and release logic as mouseOp to events from clickKeyboardFIFO,
        /// which already carry a row and column. State 1 is a press, any other value is a release,
        /// and all of these count as the mouse source.
        /// </summary>
        private void MouseOp(uint timeinterval, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() => {
                switch (state)
                {
                    case 1:
                        {
                            if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false && MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false)
                            {
                                this.tmpMela.downCnt++;
                                if (this.tmpMela.step < 800)
                                {
                                    this.tmpMela.delay[this.tmpMela.step] = timeinterval;
                                    this.tmpMela.row[this.tmpMela.step] = row;
                                    this.tmpMela.col[this.tmpMela.step] = col;
                                    this.tmpMela.status[this.tmpMela.step] = 1;
                                    this.tmpMela.step++;
                                }
                                else
                                {
                                    this.ProgFullTipShow = true;
                                }
                            }

                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;

                        }
                        break;
                    default:
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                            if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == true)
                            {
                                return;
                            }

                            this.tmpMela.upCnt++;
                            if (this.tmpMela.step < 800)
                            {
                                this.tmpMela.delay[this.tmpMela.step] = timeinterval;
                                this.tmpMela.row[this.tmpMela.step] = row;
                                this.tmpMela.col[this.tmpMela.step] = col;
                                this.tmpMela.status[this.tmpMela.step] = 0;
                                this.tmpMela.step++;
                            }
                            else
                            {
                                this.ProgFullTipShow = true;
                            }

                        }
                        break; 
                }
            }
            );
        }

        /// <summary>
        /// Streams one key's program to the connected device through the HID send ring. The header
        /// packet holds fixed bytes 0 and 1, the command in byte 2, GetAllStep's total in 3-4, the
        /// column in 5 and the row in 6. Bytes 7-12 hold the key's locked, mode, isCustomRGB and
        /// colour values, 13 the roll flag, 14-17 rollDelay and 18-19 this key's step count.
        /// conn_index must point at a connection with a HID device.
        /// </summary>
        public void SendProgData(ME_Custom prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            ushort allStep = MixEnterViewModel.Instance.GetAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)allStep;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(allStep >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;

            // The key's settings are read back from mixEnter, so callers must store them there
            // first, as Save does.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].isCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].b;

            // Multi-byte values are split with casts and shifts, low byte first. For example, a
            // step count of 300 is written as 44 and then 1.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)prog_key.step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(prog_key.step >> 8);

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = prog_key.isRoll;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)prog_key.rollDelay;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(prog_key.rollDelay >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(prog_key.rollDelay >> 16);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(prog_key.rollDelay >> 24);


            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            // The send ring holds 512 packets. The write address wraps, so each packet first
            // waits until the reader has freed a slot rather than overwrite pending packets.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int lastPacketSteps, packetCount;
            // With a divisor of 1, each data packet carries one step. For example, 5 steps give
            // packetCount = 5 packets with lastPacketSteps = 1.
            if (prog_key.step % 1 == 0)
            {
                packetCount = prog_key.step / 1;
                lastPacketSteps = 1;
            }
            else
            {
                packetCount = prog_key.step / 1 + 1;
                lastPacketSteps = prog_key.step % 1;
            }

            // Each data packet holds fixed bytes 0 and 1, the command in 2, the packet count in
            // 3-4 and this packet's index in 5-6. Byte 7 is lastPacketSteps, 8-9 the column and
            // row, and 10-11 the step count, all low byte first.
            for (int i = 0; i < packetCount; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0A;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)packetCount;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(packetCount >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)lastPacketSteps;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);               
                
                int stepsInPacket;
                // Only the last packet may hold fewer steps than the others, which is lastPacketSteps.
                if (i != packetCount - 1)
                {
                    stepsInPacket = 1;
                }
                else
                {
                    stepsInPacket = lastPacketSteps;
                }
                // Steps occupy 8-byte slots starting at byte 12. Each holds the cumulative delay
                // from Convert_Delay in 12-15, low byte first, then the column, row and status in
                // 17-19; byte 16 is not written. With one step per packet j is 0, so k equals i;
                // packet 3, for example, carries step 3.
                for (int j = 0; j < stepsInPacket; j++)
                {
                    int k = i + j;
                    int slotOffset = j * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + slotOffset] = (byte)prog_key.delay[k];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + slotOffset] = (byte)(prog_key.delay[k] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + slotOffset] = (byte)(prog_key.delay[k] >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + slotOffset] = (byte)(prog_key.delay[k] >> 24);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + slotOffset] = prog_key.col[k];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + slotOffset] = prog_key.row[k];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + slotOffset] = prog_key.status[k];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }

        }

        /// <summary>
        /// Saves only when a connection is selected. EnabledLevel is lowered first and raised back
        /// on each failure path shown here. The successful path returns with it still lowered.
        /// </summary>
        private void Save()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel -= 1;
                ME_Custom me_prog = null;
                // A new capture wins if it has steps and every press was released; otherwise the
                // edited earlier program is saved. In both cases the list's Interval strings are
                // turned back into cumulative times, and a row that does not parse as a uint
                // aborts the save.
                if (this.tmpMela != null && this.tmpMela.step > 0 && this.tmpMela.downCnt <= this.tmpMela.upCnt) {
                    if (!this.TryConvert_Delay(this.tmpMela)) {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) { MainWindowViewModel.Instance.EnabledLevel += 1; }
                        return;
                    }
                    this.tmpMela.isRoll = IsRoll;

                    // RollDelay is raised to at least 1 and added to the last step's cumulative
                    // time. With the last step at 500 and RollDelay 200, rollDelay becomes 700,
                    // which OPEN turns back into 200. For a new capture this happens whether or
                    // not roll is on; for the earlier program only when IsRoll is 1.
                    if (RollDelay < 1) {
                        RollDelay = 1;
                    }
                    this.tmpMela.rollDelay = RollDelay + Convert.ToUInt32(this.tmpMela.delay[this.tmpMela.step - 1]);
                    me_prog = this.tmpMela;
                } else if (this.oldMela != null && this.oldMela.step > 0) {
                    if (!this.TryConvert_Delay(this.oldMela)) {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0) { MainWindowViewModel.Instance.EnabledLevel += 1; }
                        return;
                    }
                    this.oldMela.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        this.oldMela.rollDelay = RollDelay  + Convert.ToUInt32(this.oldMela.delay[this.oldMela.step - 1]);
                    }
                    me_prog = this.oldMela;
                }

                // Writes the program into the selected key entry with locked 0, mode 5, the multi
                // flag and the colour from MixEnterViewModel. It then sends the program with
                // PROG_SINGE_SET and redraws the key. The row number is passed as phy_row and the
                // column as phy_col, while the key array is indexed column first.
                if (me_prog != null && me_prog.step > 0) {
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = me_prog;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 0x01;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = me_prog.rollDelay;

                    this.SendProgData(me_prog, MixEnterViewModel.Instance.curKeyRowNum, MixEnterViewModel.Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET);
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    return;
                } else {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0) {
                        MainWindowViewModel.Instance.EnabledLevel += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds cumulative times from the list: each step's time is the sum of Interval over
        /// rows 0 through i. For example, intervals 0, 40, 50, 60 give 0, 40, 90, 150, the inverse
        /// of Delete_Last_Step. It writes one entry per row of ProgList, so the list must match the
        /// program's steps, and the nested loop grows with the square of the step count.
        /// </summary>
        private void Convert_Delay(ME_Custom meb)
        {
            for (int i = 0; i < this.ProgList.Count; i++) {
                meb.delay[i] = 0;
                if (i > 0)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        meb.delay[i] += Convert.ToUInt32(this.ProgList[j].Interval);
                    }
                }
                else
                {
                    meb.delay[i] = Convert.ToUInt32(this.ProgList[i].Interval);
                }
            }
        }

        /// <summary>
        /// Reports whether the conversion succeeded. Convert.ToUInt32 throws FormatException for
        /// non-numeric text and OverflowException for negative or too-large values. When it fails,
        /// entries of delay before the bad row have already been rewritten.
        /// </summary>
        private bool TryConvert_Delay(ME_Custom meb)
        {
            try {
                this.Convert_Delay(meb);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        /// <summary>
        /// Creates the signal unset, so the new thread blocks until recording starts, and starts
        /// the worker at the highest priority.
        /// </summary>
        private void createTimer()
        {
            this.hookThreadSignal = new ManualResetEvent(false);
            this.t = new Thread(new ThreadStart(this.run));
            this.t.Priority = ThreadPriority.Highest;
            this.t.Start();
        }

        /// <summary>
        /// Worker loop that never exits. While recording, the signal is set and each pass takes at
        /// most one entry from each FIFO, then sleeps 1 ms; once recording stops, the reset signal
        /// makes WaitOne block. hook is read once into a local, so the stop sequence clearing the
        /// field cannot make it null partway through a pass.
        /// </summary>
        private void run()
        {
            for (; ; ) {
                this.hookThreadSignal.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    // The read index follows the hook's write index, and equal indices mean the
                    // buffer is empty. Entries of type 0 go to mouseOp, with wParam passed as the
                    // message and hwnd as the key data. Both indices wrap at MAX_PROG_STEP.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr) {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0) {
                            this.mouseOp(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        } else {
                            while (true) ;
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= (ushort)hook.MAX_PROG_STEP;
                    }

                    // Entries of clickKeyboardFIFO go to MouseOp with their own state, row and
                    // column, one per pass, and wrap the same way.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        this.MouseOp(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= (ushort)hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }
    }
}

/*
 * Records a key macro for the currently selected key, lets the user edit its step intervals and
 * roll setting, and writes the result into the key table and out to the connected device. Starting
 * a recording installs a keyboard Hook and wakes a background thread. That thread drains the
 * hook's two FIFOs and turns each press and release into a step on the UI thread through the
 * dispatcher. Stopping the recording converts the captured timestamps into intervals and fills
 * ProgList, where the view edits each interval. SAVE turns those intervals back into cumulative
 * times, stores the program in the key and streams it to the device send buffer as a header packet
 * followed by one packet per step. The OPEN command must run before recording starts, because it
 * creates the event and thread that recording relies on.
 */
using Microsoft.Win32;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using System;
using PreviewKeyDownEventArgs = System.Windows.Input.KeyEventArgs;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
namespace RenraDex.Keyboard.Mix96
{
    /// <summary>
    /// View model behind the custom macro page. It shares state with MixEnterViewModel (the
    /// selected key, the per-key down flags in meb and the program flags) and with
    /// NavigationViewModel (the key table and the device connection).
    /// </summary>
    public class ME_CustomViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Lazily creates a shared instance on first read; the setter lets another instance replace
        /// it.
        /// </summary>
        public static ME_CustomViewModel Instance
        {
            get
            {
                if (MyInstance == null)
                    MyInstance = new ME_CustomViewModel();
                return MyInstance;
            }
            set { MyInstance = value; }
        }

        private static ME_CustomViewModel MyInstance;

        /// <summary>
        /// Active hook while recording, null otherwise. The detect thread reads this field on every
        /// pass, so setting it to null stops the thread from touching the FIFOs.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Clone of the selected key's stored program, taken on OPEN. It is used whenever there is
        /// no complete new recording.
        /// </summary>
        private ME_Custom progVm;
        /// <summary>
        /// Program captured during the current recording and filled by OnKeyDetected and
        /// OnMouseMove. It is null after OPEN until a recording starts.
        /// </summary>
        private ME_Custom clickKeyboardVm;
        /// <summary>
        /// Set by CLOSE so that the next stop of recording discards the capture instead of loading
        /// it into ProgList.
        /// </summary>
        private bool isClosing = false;
        /// <summary>
        /// Background reader created on the first OPEN and reused afterwards.
        /// </summary>
        private Thread detecteThread;
        /// <summary>
        /// Gates the detect thread: it is set while recording and reset when recording stops, so
        /// the thread blocks instead of polling when idle.
        /// </summary>
        private ManualResetEvent detectedEvent;

        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();

            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
        }

        private ObservableCollection<ME_CustomStep> progList;
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return progList; }
            set
            {
                progList = value;
                RaisePropertyChanged("ProgList");
            }
        }

        private uint rollDelay = 200;
        public uint RollDelay
        {
            get { return rollDelay; }
            set
            {
                // Convert.ToUInt16 throws OverflowException for values above 65535, so the stored
                // delay never exceeds 16 bits even though the property is uint.
                rollDelay = Convert.ToUInt16(value);
                RaisePropertyChanged("RollDelay");
            }
        }

        /// <summary>
        /// Text bound to the right-hand menu. APPLY_DELAY copies it to every interval but the
        /// first, and it only becomes a number when SAVE parses the intervals.
        /// </summary>
        private string totalDelay = "100";
        public string TotalDelay
        {
            get { return totalDelay; }
            set
            {
                totalDelay = value;
                RaisePropertyChanged("TotalDelay");
            }
        }


        private byte isRoll;
        public byte IsRoll
        {
            get { return isRoll; }
            set
            {
                isRoll = value;
                // Turning roll on while RollDelay is 0 gives RollDelay a default of 30; SAVE also
                // raises it to at least 1.
                if (isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                RaisePropertyChanged("IsRoll");
            }
        }

        private bool isRightOpen = false;
        public bool IsRightOpen
        {
            get { return isRightOpen; }
            set
            {
                isRightOpen = value;
                RaisePropertyChanged("IsRightOpen");
            }
        }

        private bool isTipShow = false;
        public bool IsTipShow
        {
            get { return isTipShow; }
            set
            {
                isTipShow = value;
                RaisePropertyChanged("IsTipShow");
            }
        }

        /// <summary>
        /// Raised by the event handlers when the capture reaches 800 steps, and cleared when
        /// recording stops.
        /// </summary>
        private bool progFullTipShow = false;
        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set
            {
                progFullTipShow = value;
                RaisePropertyChanged("ProgFullTipShow");
            }
        }

        private bool isRecording = false;
        /// <summary>
        /// Setting this to true starts a recording and setting it to false ends one. The guard
        /// makes repeated writes of the same value do nothing, so only real transitions touch the
        /// hook and the device.
        /// </summary>
        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                if (isRecording != value)
                {
                    isRecording = value;
                    if (isRecording == true)
                    {
                        // Starting a recording discards the listed steps and the program flags, so
                        // the new capture starts from an empty display.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        MixEnterViewModel.Instance.ProgFlagClear();

                        
                        // Fresh capture buffer. The event handlers stop adding steps at 800, the
                        // same number passed here, and show ProgFullTipShow instead.
                        clickKeyboardVm = new ME_Custom(800);
                        isClosing = false;

                        // When a device is connected (conn_index is not -1) and has a HID handle,
                        // it is sent HOOK_OP_CMD before the hook is installed. The matching
                        // HOOK_ED_CMD is sent when recording stops.
                        if(NavigationViewModel.Instance.conn_index!=-1&&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev!=null)
                            NavigationViewModel.Instance.fastConnList[
                                NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        // The hook is assigned before the event is set, so the thread already sees
                        // a non-null hook when it wakes. detectedEvent exists only after
                        // DetecteThreadInit, which OPEN calls, so starting a recording before OPEN
                        // would find it null.
                        hook = new Hook(HookMode.KB);
                        detectedEvent.Set();
                        
                    }
                    else
                    {
                        // The hook is cleared and dropped before the event is reset. The thread
                        // copies the field into a local first, so a pass already under way keeps
                        // its own reference to the old hook.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            detectedEvent.Reset();

                        }
                        
                        if (NavigationViewModel.Instance.conn_index != -1 &&
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[
                                NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        // A stop caused by closing skips this block. The flag is then cleared so
                        // the next stop behaves normally.
                        if (!isClosing)
                        {
                            // The capture is accepted only if it has steps and every press has a
                            // matching release (downCnt <= upCnt). For example, stopping while a
                            // key is still held leaves downCnt 3 and upCnt 2, so the capture is
                            // dropped and the stored program is shown again.
                            if (clickKeyboardVm.step > 0 && clickKeyboardVm.downCnt <= clickKeyboardVm.upCnt)
                            {
                                // Timestamps are turned into intervals before ProgDataCopy builds
                                // the list from the same program object.
                                RecodeDelay(clickKeyboardVm);
                                ProgDataCopy(clickKeyboardVm);
                                MixEnterViewModel.Instance.ProgFlagInit(clickKeyboardVm);
                            }
                            else
                            {
                                // progVm is only set by OPEN, so a stop that reaches this branch
                                // relies on OPEN having run first.
                                if (progVm.step > 0)
                                {
                                    ProgDataCopy(progVm);
                                    MixEnterViewModel.Instance.ProgFlagInit(progVm);
                                }
                                MixEnterViewModel.Instance.KeyDownClear();
                            }

                        }
                        else
                        {
                            isClosing = false;
                        }
                        // Hides the program-full tip after any stop, whether the capture was
                        // accepted or not.
                        ProgFullTipShow = false;
                    }

                    RaisePropertyChanged("IsRecording");
                }
            }
        }

        private Helpers.RelayCommand rightMenuOpen = null;
        public Helpers.RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set { rightMenuOpen = value; }
        }

        /// <summary>
        /// Opens the delay menu only when nothing is being recorded and there is at least one step.
        /// Its text is reset to "100" each time it opens.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "100";
                IsRightOpen = true;

            }
        }

        private bool isMouseHookStop = false;

        public bool IsMouseHookStop
        {
            get { return isMouseHookStop; }
            set { isMouseHookStop = value; }
        }
        /// <summary>
        /// Each time the page loads it hides the tip and runs the OPEN command through PageCmd.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("OPEN");
            
        }
        /// <summary>
        /// Leaves the page in a clean state: it stops any recording, deselects and redraws the
        /// current key, closes the menu, empties ProgList and turns roll off.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            // If a recording is running and CLOSE has not set isClosing, this stop still loads the
            // capture into ProgList, which is emptied a few lines later.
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


        /// <summary>
        /// Dispatches the page commands. The parameter must be a string naming a ME_CustomPageCMD
        /// member, matched without regard to case.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            // Enum.Parse throws ArgumentException for a name that is not a member, and the cast
            // throws if the parameter is not a string.
            ME_CustomPageCMD cmd = (ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true);
            switch (cmd)
            {
                case ME_CustomPageCMD.OPEN:
                    {
                        // Stops any running recording before the editor state is rebuilt for the
                        // selected key.
                        IsRecording = false;
                        isClosing = false;
                        // The key table is indexed [column, row]. Editing works on the clone until
                        // SAVE writes the chosen program back into the key.
                        progVm = NavigationViewModel.Instance.mixEnter.key[
                             MixEnterViewModel.Instance.curKeyColNum,
                             MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                        // No capture exists yet, so SAVE falls back to progVm until a new
                        // recording is accepted.
                        clickKeyboardVm = null;
                        // Steps are appended to ProgList, and UnloadedCmd empties that list, so
                        // the list shows only the stored program when the page is opened again.
                        if (progVm.step > 0)
                        {
                            for (int i = 0; i < progVm.step; i++)
                            {
                                ProgList.Add(new ME_CustomStep(progVm, i, false));
                            }
                            MixEnterViewModel.Instance.ProgFlagInit(progVm);
                            IsRoll = progVm.isRoll;
                            // The stored rollDelay includes the time of the last step, so that
                            // time is subtracted to show only the extra gap. For example, a stored
                            // rollDelay of 1100 with a last step at 900 shows RollDelay 200.
                            if (IsRoll == 1)
                                RollDelay = progVm.rollDelay - Convert.ToUInt32(progVm.delay[progVm.step - 1]);
                        }
                        else
                        {
                            // A key with no stored program opens with roll off and the default gap
                            // of 200.
                            IsRoll = 0;
                            RollDelay = 200;
                        }

                        // The detect thread and its event are created once, and later OPENs reuse
                        // them.
                        if (detecteThread == null)
                        {

                            DetecteThreadInit();
                        }
                        IsEnabled = true;
                        break;
                    }
                case ME_CustomPageCMD.SAVE:
                    {
                        // Saving requires a connected device; when conn_index is -1 nothing is
                        // written.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            // EnabledLevel is lowered before the send. Every early exit below
                            // raises it again, but only while it is negative.
                            MainWindowViewModel.Instance.EnabledLevel--;

                            ME_Custom curVm = null;
                            // A finished new capture takes priority. The stored program is used
                            // only when there is no capture, the capture is empty, or a press is
                            // left unreleased.
                            if (clickKeyboardVm != null && clickKeyboardVm.step > 0 && clickKeyboardVm.downCnt <= clickKeyboardVm.upCnt)
                            {
                                // The edited intervals are parsed back into the capture. Any
                                // interval that is not a valid uint aborts the save without
                                // changing the key.
                                if (!TryProgDataAccumulate(clickKeyboardVm))
                                {
                                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                        MainWindowViewModel.Instance.EnabledLevel++;
                                    break;
                                }
                                clickKeyboardVm.isRoll = IsRoll;
                                // RollDelay is raised to at least 1 before it is stored.
                                if (RollDelay < 1)
                                    RollDelay = 1;
                                // The saved rollDelay is the gap after the last step plus that
                                // step's cumulative time. For example, RollDelay 200 and a last
                                // step at 900 give 1100. On this branch it is stored whether or
                                // not roll is on.
                                clickKeyboardVm.rollDelay = RollDelay + Convert.ToUInt32(clickKeyboardVm.delay[clickKeyboardVm.step - 1]);
                                curVm = clickKeyboardVm;
                            }
                            else if (progVm != null && progVm.step > 0)
                            {
                                // The same parse is applied to the stored program, so edits to its
                                // intervals take effect too.
                                if (!TryProgDataAccumulate(progVm))
                                {
                                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                        MainWindowViewModel.Instance.EnabledLevel++;
                                    break;
                                }
                                progVm.isRoll = IsRoll;
                                // For the stored program, rollDelay is recomputed only when roll
                                // is on; otherwise its previous value is kept.
                                if (IsRoll == 1)
                                {
                                    if (RollDelay < 1)
                                        RollDelay = 1;
                                    progVm.rollDelay = RollDelay + Convert.ToUInt32(progVm.delay[progVm.step - 1]);
                                }
                                curVm = progVm;
                            }

                            // Writes the chosen program and the current colour settings into the
                            // selected key, then sends it. The key is left unlocked, set to mode 5
                            // and marked as multi-step.
                            if (curVm != null && curVm.step > 0)
                            {
                                NavigationViewModel.Instance.mixEnter.key[
                                     MixEnterViewModel.Instance.curKeyColNum,
                                     MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                                NavigationViewModel.Instance.mixEnter.key[
                                     MixEnterViewModel.Instance.curKeyColNum,
                                     MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                                NavigationViewModel.Instance.mixEnter.key[
                                     MixEnterViewModel.Instance.curKeyColNum,
                                     MixEnterViewModel.Instance.curKeyRowNum].custom = curVm;
                                NavigationViewModel.Instance.mixEnter.key[
                                     MixEnterViewModel.Instance.curKeyColNum,
                                     MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;

                                NavigationViewModel.Instance.mixEnter.key[
                                     MixEnterViewModel.Instance.curKeyColNum,
                                     MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB =
                                     MixEnterViewModel.Instance.IsCustomRGB;
                                NavigationViewModel.Instance.mixEnter.key[
                                     MixEnterViewModel.Instance.curKeyColNum,
                                     MixEnterViewModel.Instance.curKeyRowNum].r =
                                     MixEnterViewModel.Instance.CustomColor.Color.R;
                                NavigationViewModel.Instance.mixEnter.key[
                                     MixEnterViewModel.Instance.curKeyColNum,
                                     MixEnterViewModel.Instance.curKeyRowNum].g =
                                     MixEnterViewModel.Instance.CustomColor.Color.G;
                                NavigationViewModel.Instance.mixEnter.key[
                                     MixEnterViewModel.Instance.curKeyColNum,
                                     MixEnterViewModel.Instance.curKeyRowNum].b =
                                     MixEnterViewModel.Instance.CustomColor.Color.B;

                                NavigationViewModel.Instance.mixEnter.key[
                                     MixEnterViewModel.Instance.curKeyColNum,
                                     MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                                NavigationViewModel.Instance.mixEnter.key[
                                     MixEnterViewModel.Instance.curKeyColNum,
                                     MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = curVm.rollDelay;

                                // This call takes the row before the column, unlike the key table
                                // index.
                                SendProgData(curVm, MixEnterViewModel.Instance.curKeyRowNum,
                                    MixEnterViewModel.Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET);


                                // Redraws the selected key with its new settings.
                                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);

                            }
                            else
                            {
                                // There is nothing to save, so the EnabledLevel lowered above is
                                // restored.
                                if (MainWindowViewModel.Instance.EnabledLevel < 0)
                                    MainWindowViewModel.Instance.EnabledLevel++;
                            }
                        }

                        break;
                    }
                case ME_CustomPageCMD.CLOSE:
                    {
                        // Marks the page as closing, so the next stop of recording discards the
                        // capture.
                        IsEnabled = false;

                        isClosing = true;

                        break;
                    }

                case ME_CustomPageCMD.APPLY_DELAY:
                    {
                        // The first step keeps an interval of 100 and every later step gets
                        // TotalDelay. The text is only checked when SAVE parses it.
                        if (ProgList.Count > 0)
                        {
                                ProgList[0].Interval = "100";
                                for (int i = 1; i < ProgList.Count; i++)
                                {
                                    ProgList[i].Interval = TotalDelay;
                                }
                        }
                        IsRightOpen = false;
                        break;
                    }

                case ME_CustomPageCMD.CANCEL_DELAY:
                    {
                        // Closes the menu without changing any interval.
                        IsRightOpen = false;
                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds ProgList from program a, one ME_CustomStep per recorded step. The first step's
        /// delay is forced to 0 before the list is built.
        /// </summary>
        private void ProgDataCopy(ME_Custom a)
        {
            if (a.step > 0)
            {
                a.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                for (int i = 0; i < a.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(a, i, false));
                }

            }
            else
            {
                // A program with no steps cannot be shown, so this throws. Both callers check step
                // first.
                throw new Exception("进行一次按键后才能录制宏");
            }
        }

        /// <summary>
        /// Turns recorded times into intervals, in place. The loop runs from the end backwards so
        /// each step subtracts the previous step's time before that time is changed itself. Index 0
        /// is left unchanged, because it is later set to 0 anyway. For example, 0,50,120,300
        /// becomes 0,50,70,180.
        /// </summary>
        private void RecodeDelay(ME_Custom a)
        {
            for (int i = a.step - 1; i > 0; i--)
            {
                a.delay[i] = a.delay[i] - a.delay[i - 1];
            }
        }


        /// <summary>
        /// Handles one keyboard event from the hook FIFO on the detect thread. The low byte of hwnd
        /// indexes VK_TO_INDEX to give a row and column, and EnterDetected may adjust them through
        /// ref. Only positions for which IsPhyKey returns true are recorded.
        /// </summary>
        private void OnKeyDetected(uint delay, int wParam, int hwnd, bool isMouse)
        {
            if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
            {
                byte colIndex, rowIndex;
                // Low bytes beyond the table length are ignored.
                if ((hwnd & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
                {
                    rowIndex = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                    colIndex = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                    KeyList.EnterDetected(hwnd, ref rowIndex, ref colIndex);
                    if (KeyList.IsPhyKey(rowIndex, colIndex))
                    {
                        // Dispatcher.Invoke runs the update on the UI thread and blocks the detect
                        // thread until it returns. Events therefore stay in order, and this code
                        // changes the capture only on the UI thread.
                        App.Current.Dispatcher.Invoke((Action)delegate
                        {
                            // A press is recorded only if neither the keyboard nor the mouse
                            // already holds this key. Auto-repeat key-downs, or a second source
                            // pressing the same key, add no step.
                            if (!MixEnterViewModel.Instance.meb[colIndex, rowIndex].IsKeyDown
                                     && !MixEnterViewModel.Instance.meb[colIndex, rowIndex].IsMouseDown)
                            {
                                // downCnt counts every accepted press, even after the capture is
                                // full, so the press and release balance check still works once
                                // steps stop being stored.
                                this.clickKeyboardVm.downCnt++;
                                if (this.clickKeyboardVm.step < 800)
                                {
                                    this.clickKeyboardVm.delay[this.clickKeyboardVm.step] = delay;
                                    this.clickKeyboardVm.row[this.clickKeyboardVm.step] = Convert.ToByte(rowIndex);
                                    this.clickKeyboardVm.col[this.clickKeyboardVm.step] = Convert.ToByte(colIndex);
                                    // status 1 marks a press and 0 a release. delay is the hook's
                                    // running time, which is turned into intervals when recording
                                    // stops.
                                    this.clickKeyboardVm.status[this.clickKeyboardVm.step] = 1;
                                    this.clickKeyboardVm.step++;
                                }
                                else
                                {
                                    this.ProgFullTipShow = true;
                                }
                            }
                            
                            // The down flag is set even for a repeat and records which source
                            // holds the key. Events from the detect thread always pass isMouse as
                            // false.
                            if (isMouse == true)
                            {
                                MixEnterViewModel.Instance.meb[colIndex, rowIndex].IsMouseDown = true;
                            }
                            else
                            {
                                MixEnterViewModel.Instance.meb[colIndex, rowIndex].IsKeyDown = true;
                            }

                        });
                    }
                }
            }
            else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
            {
                byte colIndex, rowIndex;
                // Release handling mirrors the press path and uses the same lookup.
                if ((hwnd & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0))
                {
                    rowIndex = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                    colIndex = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                    KeyList.EnterDetected(hwnd, ref rowIndex, ref colIndex);
                    if (KeyList.IsPhyKey(rowIndex, colIndex))
                    {
                        App.Current.Dispatcher.Invoke((Action)delegate
                        {
                            // Only the flag for this source is cleared. If the other source still
                            // holds the key, no release is recorded yet, so a key held by both
                            // sources gives one press and one release.
                            if (isMouse == true)
                            {
                                MixEnterViewModel.Instance.meb[colIndex, rowIndex].IsMouseDown = false;
                                if (MixEnterViewModel.Instance.meb[colIndex, rowIndex].IsKeyDown)
                                    return;
                            }
                            else
                            {
                                MixEnterViewModel.Instance.meb[colIndex, rowIndex].IsKeyDown = false;
                                if (MixEnterViewModel.Instance.meb[colIndex, rowIndex].IsMouseDown)
                                    return;
                            }
                            // upCnt pairs with downCnt for the balance check when recording stops.
                            this.clickKeyboardVm.upCnt++;
                            if (this.clickKeyboardVm.step < 800)
                            {
                                this.clickKeyboardVm.delay[this.clickKeyboardVm.step] = delay;
                                this.clickKeyboardVm.row[this.clickKeyboardVm.step] = Convert.ToByte(rowIndex);
                                this.clickKeyboardVm.col[this.clickKeyboardVm.step] = Convert.ToByte(colIndex);
                                this.clickKeyboardVm.status[this.clickKeyboardVm.step] = 0;
                                this.clickKeyboardVm.step++;
                            }
                            else
                            {
                                this.ProgFullTipShow = true;
                            }


                        });
                    }
                }

            }
        }


        /// <summary>
        /// Handles one entry from the hook's click FIFO. The row and column arrive already
        /// resolved; state 1 means down and any other value means up. The logic matches
        /// OnKeyDetected, with the mouse flag as the source.
        /// </summary>
        private void OnMouseMove(uint delay, byte state, byte row, byte col)
        {
            App.Current.Dispatcher.Invoke((Action)delegate
            {
                if (state == 1)
                {
                    // The same rule applies as for keys: a press adds a step only if the key is
                    // not already held by either source.
                    if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown
                            && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)

                    {
                        this.clickKeyboardVm.downCnt++;
                        if (this.clickKeyboardVm.step < 800)
                        {
                            this.clickKeyboardVm.delay[this.clickKeyboardVm.step] = delay;
                            this.clickKeyboardVm.row[this.clickKeyboardVm.step] = Convert.ToByte(row);
                            this.clickKeyboardVm.col[this.clickKeyboardVm.step] = Convert.ToByte(col);
                            this.clickKeyboardVm.status[this.clickKeyboardVm.step] = 1;
                            this.clickKeyboardVm.step++;
                        }
                        else
                        {
                            this.ProgFullTipShow = true;
                        }
                    }

                    

                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                }
                else
                {


                    // The mouse flag is cleared first, and a key still held on the keyboard
                    // records no release here.
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                        return;
                    this.clickKeyboardVm.upCnt++;
                    if (this.clickKeyboardVm.step < 800)
                    {
                        this.clickKeyboardVm.delay[this.clickKeyboardVm.step] = delay;
                        this.clickKeyboardVm.row[this.clickKeyboardVm.step] = Convert.ToByte(row);
                        this.clickKeyboardVm.col[this.clickKeyboardVm.step] = Convert.ToByte(col);
                        this.clickKeyboardVm.status[this.clickKeyboardVm.step] = 0;
                        this.clickKeyboardVm.step++;
                    }
                    else
                    {
                        this.ProgFullTipShow = true;
                    }

                }

            });
        }

        /// <summary>
        /// Wraps ProgDataAccumulate so SAVE can stop cleanly. A FormatException from non-numeric
        /// text, or an OverflowException from a negative or too-large value, gives false.
        /// </summary>
        private bool TryProgDataAccumulate(ME_Custom a)
        {
            try
            {
                ProgDataAccumulate(a);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        /// <summary>
        /// Rewrites a.delay as cumulative times from the listed intervals: delay[i] is the sum of
        /// Interval[0] through Interval[i]. For example, intervals 100, 50 and 70 give 100, 150 and
        /// 220. The loop walks ProgList.Count entries, which matches a.step when the list was built
        /// from a.
        /// </summary>
        private void ProgDataAccumulate(ME_Custom a)
        {

            for (int i = 0; i < ProgList.Count; i++)
            {
                a.delay[i] = 0;
                if (i > 0)
                {
                    // Each entry is summed from scratch, so the work grows with the square of the
                    // step count.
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
        /// Queues a program for one key on the connected device's send ring buffer: first a header
        /// slot, then one slot per step. Each slot is filled in place at writeAddr, WaitSendBufRoom
        /// is called, and then writeAddr advances. The method reads conn_index without a check, so
        /// callers must check it first, as SAVE does.
        /// </summary>
        public void SendProgData(ME_Custom prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // The count from GetAllStep goes into header bytes 3 and 4, low byte first.
            UInt16 cnt = MixEnterViewModel.Instance.GetAllStep();
            // Header layout: bytes 0 and 1 hold 8 and 9, and byte 2 holds the command. Bytes 3-4
            // hold the GetAllStep count and bytes 5-6 the column and row. Bytes 7-12 hold the
            // key's locked, mode, isCustomRGB, r, g and b values. Byte 13 is isRoll, bytes 14-17
            // rollDelay and bytes 18-19 this program's step count, with multi-byte values low byte
            // first.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)(cnt);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(cnt >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(prog_cmd);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // These values are read back from the key table, so the key must be updated before
            // this call, as SAVE does.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].isCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].b;
            // The step count is split into two bytes; 800 steps give 32 and 3.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)prog_key.step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(((uint)prog_key.step) >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = prog_key.isRoll;
            // rollDelay is spread over four bytes; 1100 gives 76, 4, 0 and 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)prog_key.rollDelay;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(prog_key.rollDelay >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(prog_key.rollDelay >> 16);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(prog_key.rollDelay >> 24);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            // Advancing writeAddr modulo 512 wraps the ring, so slot 511 is followed by slot 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int cnt2, extra_cnt;
            // Any integer modulo 1 is 0, so this branch is taken: cnt2 equals the step count and
            // extra_cnt is 1, which gives one packet per step.
            if (prog_key.step % 1 == 0)
            {
                cnt2 = prog_key.step / 1;
                extra_cnt = 1;
            }
            else
            {
                cnt2 = prog_key.step / 1 + 1;
                extra_cnt = prog_key.step % 1; ;
            }
            // Step packet layout: bytes 0 and 1 hold 8 and 10, and byte 2 holds the command. Bytes
            // 3-4 hold the packet count cnt2 and bytes 5-6 this packet's index i. Byte 7 is
            // extra_cnt, bytes 8-9 the column and row, and bytes 10-11 the program's step count.
            // The step data follows from byte 12.
            for (int i = 0; i < cnt2; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 10;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(prog_cmd);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (Byte)(cnt2);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (Byte)(cnt2 >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(((uint)i) >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (Byte)extra_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(((uint)prog_key.step) >> 8);
                int extra_loop;
                // Every packet but the last carries one step, and the last carries extra_cnt
                // steps, which is also 1 here.
                if (i != cnt2 - 1)
                    extra_loop = 1;
                else
                    extra_loop = extra_cnt;
                for (int j = 0; j < extra_loop; j++)
                {
                    // index selects the step and addr its 8-byte record inside the packet. With
                    // one step per packet, addr is always 0.
                    int index = (i * 1 + j);
                    int addr = j * 8;

                    // The delay goes in bytes 12-15, low byte first, so 300 becomes 44, 1, 0 and
                    // 0. The column, row and status go in bytes 17, 18 and 19.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + addr] = (byte)prog_key.delay[index];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + addr] = (byte)(prog_key.delay[index] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + addr] = (byte)(prog_key.delay[index] >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + addr] = (byte)(prog_key.delay[index] >> 24);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + addr] = prog_key.col[index];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + addr] = prog_key.row[index];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + addr] = prog_key.status[index];

                }
                 // As with the header, the slot is filled before WaitSendBufRoom is called and the
                 // write index moves on.
                 NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                 NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Creates the unsignalled gate and the reader thread at highest priority; OPEN calls it
        /// only while detecteThread is null.
        /// </summary>
        void DetecteThreadInit()
        {
            detectedEvent = new ManualResetEvent(false);
            detecteThread = new Thread(DetecteThreadFunc);
            detecteThread.Priority = ThreadPriority.Highest;
            detecteThread.Start();


        }

        /// <summary>
        /// Reader loop for the hook FIFOs. While the gate is reset it blocks in WaitOne. While
        /// recording, it takes at most one entry from each FIFO per pass and then sleeps 1 ms, so a
        /// burst of events drains over several passes.
        /// </summary>
        void DetecteThreadFunc()
        {
            while (true)
            {
                detectedEvent.WaitOne();

                // The field is copied once per pass, so a stop that sets it to null partway
                // through a pass cannot leave this pass with a null reference.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Equal read and write indexes mean the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries go to OnKeyDetected as non-mouse events.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            OnKeyDetected(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true) ;
                        }
                        // The read index advances after the entry is handled and wraps at
                        // MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr%=hook.MAX_PROG_STEP;
                    }

                    // The click FIFO carries an already resolved row and column plus a state,
                    // which are passed to OnMouseMove.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        OnMouseMove(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // The 1 ms sleep keeps the loop from spinning while the FIFOs are empty.
                Thread.Sleep(1);
            }
        }
    }


}

/*
 * Records a macro for one keyboard key and sends it to the connected keyboard. While recording is
 * on, a keyboard hook and the on-screen buttons fill three ring buffers, and a high-priority
 * worker thread drains them into a ProgKey that holds up to 600 steps. When recording stops, the
 * steps are changed from running times into gaps and listed in ProgList. On save, the macro is
 * written into the current key of the shared fullKeyProg and sent to the device as one header
 * packet followed by one packet per step. State is shared through the singleton Instance,
 * FullKeyProgViewModel and NavigationViewModel. OPEN must run before recording starts, because it
 * creates the worker thread and the event that gates it.
 */
using RenraDex.UserControl;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Helpers;

namespace RenraDex.Keyboard.IFDNL68
{
    /// <summary>
    /// View model behind the macro recording page. The key it edits is
    /// FullKeyProgViewModel.Instance.curPhyRow and curPhyCol, which every save and OPEN reads.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        static ProgModeViewModel instance;

        /// <summary>
        /// Created on the first read if nothing has been stored yet. The setter can replace the
        /// shared instance.
        /// </summary>
        public static ProgModeViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProgModeViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// One ProgStep row per step of the macro on display. ProgListUpdate rebuilds it in full
        /// each time rather than adding to it.
        /// </summary>
        ObservableCollection<ProgStep> progList;

        bool isMouseHookStop = false;


        /// <summary>
        /// Set to 1 to mark the macro as repeating. On save it is copied into ProgKey.isRoll and
        /// sent in byte 8 of the header packet.
        /// </summary>
        private byte isRoll = 0;
        /// <summary>
        /// Repeat delay. Setting IsRoll to 1 brings it back to 30 when it is 0, and save raises it
        /// to at least 1.
        /// </summary>
        private ushort rollDelay = 30;

        bool isRightOpen = false;
        /// <summary>
        /// Text that APPLY_DELAY writes into the Interval of every row after the first.
        /// RightMenuOpen_Execute resets it to "0" each time the panel opens.
        /// </summary>
        string totalDelay = "0";
        bool isTipShow = false;
        bool progFullTipShow = false;
        /// <summary>
        /// Set by the CLOSE command. The next stop of recording then skips rebuilding the list and
        /// clears this flag.
        /// </summary>
        bool isClose = false;
        bool isRecording = false;

        RelayCommand rightMenuOpen;
        RelayCommand progMouseCmd;

        /// <summary>
        /// The three on-screen mouse buttons, stored by their AppCol in LoadedCmd_Execute.
        /// ProgClickMouse uses them to show which button is held.
        /// </summary>
        ProgKeyboardButton[] _appKey;

        /// <summary>
        /// Not null only while recording. The worker thread copies this reference at the start of
        /// each pass.
        /// </summary>
        public Hook hook = null;
        /// <summary>
        /// Clone of the current key's stored macro, taken on OPEN. It is shown again when a new
        /// recording is thrown away, and it is what gets saved when nothing new was recorded.
        /// </summary>
        ProgKey oldProg = null;
        /// <summary>
        /// Buffer for the recording in progress, created with room for 600 steps each time
        /// recording starts. OPEN sets it to null, so a save right after OPEN falls back to
        /// oldProg.
        /// </summary>
        ProgKey progData = null;

        /// <summary>
        /// The worker thread and its gate are created together, once, by ProgTaskProgress on the
        /// first OPEN. The thread runs only while the event is set.
        /// </summary>
        Thread threadProgTask = null;
        ManualResetEvent eventProgTask = null;

        /// <summary>
        /// Only the list and commands are built here. The worker thread and its event wait for the
        /// first OPEN.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        public ObservableCollection<ProgStep> ProgList
        {
            get { return progList; }
            set { progList = value; RaisePropertyChanged("ProgList"); }
        }

        public bool IsMouseHookStop
        {
            get { return isMouseHookStop; }
            set { isMouseHookStop = value; }
        }

        public byte IsRoll
        {
            get { return isRoll; }
            // Example: with RollDelay at 0, setting IsRoll to 1 makes RollDelay 30. Setting IsRoll
            // to 0 leaves RollDelay as it is.
            set { isRoll = value; if (isRoll == 1 && RollDelay == 0) { RollDelay = 30; } RaisePropertyChanged("IsRoll"); }
        }

        public ushort RollDelay
        {
            get { return rollDelay; }
            set { rollDelay = Convert.ToUInt16(value); RaisePropertyChanged("RollDelay"); }
        }

        public bool IsRightOpen
        {
            get { return isRightOpen; }
            set { isRightOpen = value; RaisePropertyChanged("IsRightOpen"); }
        }

        public string TotalDelay
        {
            get { return totalDelay; }
            set { totalDelay = value; RaisePropertyChanged("TotalDelay"); }
        }

        public bool IsTipShow
        {
            get { return isTipShow; }
            set { isTipShow = value; RaisePropertyChanged("IsTipShow"); }
        }

        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set { progFullTipShow = value; RaisePropertyChanged("ProgFullTipShow"); }
        }

        /// <summary>
        /// Starting or stopping a recording has side effects here, so it happens only when the
        /// value actually changes. Setting the same value again does nothing and raises no
        /// notification.
        /// </summary>
        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                if (isRecording != value)
                {
                    isRecording = value;

                    if (isRecording)
                    {
                        // A new recording starts from an empty list and cleared key flags, with a
                        // fresh 600-step buffer.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        progData = new ProgKey(600);

                        // Tells the connected device that hook capture is starting. This is
                        // skipped when no device is selected (conn_index -1) or its hidDev is
                        // null.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }
                        // The hook is created before the event is set, so the worker finds a
                        // non-null hook on its first pass. eventProgTask exists only after OPEN
                        // has run.
                        hook = new Hook(HookMode.KB);
                        eventProgTask.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The event is reset before the hook is dropped, so the worker blocks
                            // at WaitOne on its next pass. Any pass already running keeps its own
                            // copy of the hook until it finishes.
                            eventProgTask.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        // Tells the device capture has ended, under the same connection checks as
                        // the start.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }

                        if (isClose == false)
                        {
                            // A recording is kept only if it has steps and no key is still held.
                            // Example: 3 presses and 2 releases give downCnt 3 and upCnt 2, so the
                            // recording is dropped and the previous macro is shown again.
                            if (progData.step > 0 && progData.downCnt <= progData.upCnt)
                            {
                                NormalizeTime();
                                ProgListUpdate(progData);
                                FullKeyProgViewModel.Instance.ProgFlagInit(progData);
                            }
                            else
                            {
                                // Setting step to 0 makes PageSave_Button skip progData and save
                                // oldProg instead.
                                progData.step = 0;
                                if (oldProg.step > 0)
                                {
                                    ProgListUpdate(oldProg);
                                    FullKeyProgViewModel.Instance.ProgFlagInit(oldProg);
                                }
                            }
                        }
                        else
                        {
                            // After CLOSE, the list and key flags are not rebuilt. The flag is
                            // cleared here so the next stop behaves normally.
                            isClose = false;
                        }

                        // Clears the held-key marks left on the on-screen keyboard by the
                        // recording.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }

                    RaisePropertyChanged("IsRecording");
                }
            }
        }

        public RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set { rightMenuOpen = value; }
        }

        /// <summary>
        /// The delay panel opens only for a finished macro that has at least one step.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }

        public RelayCommand ProgMouseCmd
        {
            get { return progMouseCmd; }
            set { progMouseCmd = value; }
        }

        /// <summary>
        /// Called from the on-screen mouse buttons while recording. The parameter has the form
        /// "state,button", for example "1,2" for a press of button 2. Without a hook, the click is
        /// ignored.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] tParameter = parameter.ToString().Split(',');
                // Convert.ToByte throws for text that is not a number from 0 to 255.
                byte state = Convert.ToByte(tParameter[0]);
                byte btn = Convert.ToByte(tParameter[1]);

                // Type 1 marks a mouse entry, and the button is carried in the row field. The
                // delay is a running time from the hook's timer, which NormalizeTime turns into a
                // gap after recording stops.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = btn;
                // writeAddr wraps to 0 on reaching MAX_PROG_STEP. The worker reads up to this
                // index in ProgTask.
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// The array of three is allocated once and refilled on every load. Every child of the Grid
        /// must be a ProgKeyboardButton whose AppCol is 0 to 2, or the cast or the index throws.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (_appKey == null)
            {
                _appKey = new ProgKeyboardButton[3];
            }
            foreach(ProgKeyboardButton key in (parameter as Grid).Children)
            {
                _appKey[key.AppCol] = key;
            }

            IsTipShow = false;
            // Passes the STI_PROG_OPT table string to PageCmd once the buttons are in place.
            PageCmd.Execute(StringLanguageTable.strLangTable[(int)StringTableIndex.STI_PROG_OPT]);
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Goes through the IsRecording setter, so a running recording is stopped, the hook is
            // cleared and the device is told.
            IsRecording = false;
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
            }

            if (IsRightOpen == true)
            {
                IsRightOpen = false;
            }

            // Leaves the page with an empty list and IsRoll back at 0. The next OPEN loads both
            // again from the stored key.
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
            // The command name is parsed without regard to case. Text that names no
            // ProgModePageCmd value makes Enum.Parse throw.
            ProgModePageCmd cmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), parameter as string, true);
            switch (cmd)
            {
                case ProgModePageCmd.OPEN:
                    // Any running recording is stopped before the stored macro is loaded, so the
                    // two are never shown together.
                    IsRecording = false;
                    isClose = false;
                    // The editor works on the Clone result of the current key's macro. The stored
                    // key is replaced only by a save that passes the 600-step check.
                    oldProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                    progData = null;
                    // Repeat settings are taken from the stored macro only when it has steps.
                    // Otherwise IsRoll and RollDelay keep their current values.
                    if (oldProg.step > 0)
                    {
                        ProgListUpdate(oldProg);
                        IsRoll = oldProg.isRoll;
                        RollDelay = oldProg.rollDelay;
                        FullKeyProgViewModel.Instance.ProgFlagInit(oldProg);
                    }

                    // The worker thread is started only once for the life of this instance. Later
                    // OPENs reuse it.
                    if (threadProgTask == null)
                    {
                        ProgTaskProgress();
                    }
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    PageSave_Button();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    // Marks the page as closing, so a recording stopped after this does not refill
                    // the list.
                    isClose = true;
                    break;
                case ProgModePageCmd.APPLY_DELAY:
                    // The first row gets the table's initial interval text, and every later row
                    // gets TotalDelay. Example: with TotalDelay "50" and 4 rows, rows 1 to 3 each
                    // show "50".
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = StringLanguageTable.strLangTable[(int)StringTableIndex.STI_PROG_INTERVAL_TIME_INIT];
                        for (int i = 1; i < ProgList.Count; i++)
                        {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }

                    IsRightOpen = false;
                    break;
                case ProgModePageCmd.CANCEL_DELAY:
                    IsRightOpen = false;
                    break;
            }
        }

        /// <summary>
        /// Handles one keyboard hook event on the worker thread. vkCode &amp; 0xFF picks the row
        /// and column from KeyList.VK_TO_INDEX, and 0xFF in either one means the key has no place
        /// on the keyboard, so the event is dropped.
        /// </summary>
        private void ProgKeyDown(uint delay, int wParam, int vkCode, bool isMouse)
        {
            byte row = KeyList.VK_TO_INDEX[vkCode & 0xFF, 0];
            byte col = KeyList.VK_TO_INDEX[vkCode & 0xFF, 1];

            if (row != 0xFF && col != 0xFF)
            {
                // Invoke runs the body on the UI thread and waits for it. The pkb flags and
                // progData are updated there in the order the events arrived.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (Hook.WM_KEYDOWN == wParam || Hook.WM_SYSKEYDOWN == wParam)
                    {
                        // row and col are passed by reference, so this call can change the
                        // position used below. It runs for both the press and the release.
                        KeyList.EnterDetected(vkCode, ref row, ref col);
                        // A press is recorded only if the key is not already held by either
                        // source. Auto-repeat presses of a held key therefore add no steps.
                        if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                        {

                            // downCnt counts every accepted press, even once the buffer is full,
                            // so the down/up balance check in the IsRecording setter stays
                            // correct.
                            progData.downCnt++;
                            if (progData.step < 600)
                            {
                                progData.interval[progData.step] = delay;
                                progData.type[progData.step] = 0;
                                progData.keyRow[progData.step] = row;
                                progData.keyCol[progData.step] = col;

                                progData.status[progData.step] = 1;
                                progData.step++;
                            }
                            else
                            {
                                // At 600 steps, further events are not stored and a full-buffer
                                // tip is shown instead.
                                ProgFullTipShow = true;
                            }
                        }

                        // The held flag is set even when the step was not recorded. This keeps
                        // repeats suppressed until the key is released.
                        if (isMouse == true)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                        }
                    }
                    else if (Hook.WM_KEYUP == wParam || Hook.WM_SYSKEYUP == wParam)
                    {
                        KeyList.EnterDetected(vkCode, ref row, ref col);

                        // A key held by both the mouse and the keyboard records its release only
                        // after the second source lets go. The first release just clears its own
                        // flag and returns.
                        if (isMouse == true)
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;

                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                            {
                                return;
                            }
                        }
                        else
                        {
                            FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;

                            if (FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == true)
                            {
                                return;
                            }
                        }

                        // A release step has status 0, and a press step has status 1.
                        progData.upCnt++;
                        if (progData.step < 600)
                        {
                            progData.interval[progData.step] = delay;
                            progData.type[progData.step] = 0;
                            progData.keyRow[progData.step] = row;
                            progData.keyCol[progData.step] = col;

                            progData.status[progData.step] = 0;
                            progData.step++;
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
        /// Records a press or release of an on-screen keyboard key read from clickKeyboardFIFO.
        /// Here state 1 means a press, and any other value a release.
        /// </summary>
        private void ProgClickKeyboard(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    // Follows the same rules as a hook press, but the held mark set for this
                    // source is IsMouseDown, the flag that mouse presses on the keyboard use.
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                    {
                        progData.downCnt++;
                        if (progData.step < 600)
                        {
                            progData.interval[progData.step] = delay;
                            progData.type[progData.step] = 0;
                            progData.keyRow[progData.step] = row;
                            progData.keyCol[progData.step] = col;

                            progData.status[progData.step] = 1;
                            progData.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // Set even when no step was added, so a second press of a held key adds
                    // nothing.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    // If the physical key is still held, only the mouse flag is cleared and no
                    // release step is recorded.
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;

                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == true)
                    {
                        return;
                    }

                    progData.upCnt++;
                    if (progData.step < 600)
                    {
                        progData.interval[progData.step] = delay;
                        progData.type[progData.step] = 0;
                        progData.keyRow[progData.step] = row;
                        progData.keyCol[progData.step] = col;

                        progData.status[progData.step] = 0;
                        progData.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Mouse button steps have no held-key check and no downCnt or upCnt counting. They are
        /// stored from the worker thread itself, and only the button highlight goes through the
        /// dispatcher.
        /// </summary>
        private void ProgClickMouse(uint delay, int state, int btn)
        {
            if (progData.step < 600)
            {
                progData.interval[progData.step] = delay;
                // Type 1 steps keep the button in mouseButton and the state (1 press, otherwise
                // release) in status. keyRow and keyCol are left untouched.
                progData.type[progData.step] = 1;
                progData.mouseButton[progData.step] = (byte)btn;
                progData.status[progData.step] = (byte)state;
                progData.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    // Two button codes map to each on-screen button: codes 0 and 1 use _appKey[0],
                    // 2 and 3 use _appKey[1], and 4 and 5 use _appKey[2].
                    _appKey[(byte)btn >> 1].IsMouseDown = true;
                }
                else
                {
                    _appKey[(byte)btn >> 1].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// Replaces the list with one row per step of the given macro. A macro with no steps throws
        /// an Exception with the table's step error text, so callers check step first.
        /// </summary>
        private void ProgListUpdate(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
            {
                throw new Exception(StringLanguageTable.strLangTable[(int)StringTableIndex.PROG_TEXT_KEY_STEP_ERROR]);
            }
        }

        /// <summary>
        /// Turns running times into gaps. It walks backward so each subtraction still reads the
        /// unchanged earlier value. For example, times 0, 40, 100, 180 become 0, 40, 60, 80.
        /// Entry 0 is left as recorded.
        /// </summary>
        private void NormalizeTime()
        {
            for (int i = progData.step - 1; i > 0; i--)
            {
                progData.interval[i] = progData.interval[i] - progData.interval[i - 1];
            }
        }

        /// <summary>
        /// Does nothing without a connected device. EnabledLevel is lowered first and is raised
        /// again only on the error paths, at the end of the method.
        /// </summary>
        void PageSave_Button()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey prog = null;
                // A fresh recording takes priority over the stored macro. Its repeat settings are
                // always copied, and RollDelay is raised to at least 1.
                if (progData != null && progData.step > 0)
                {
                    progData.isRoll = IsRoll;
                    if (RollDelay < 1) { RollDelay = 1; }
                    progData.rollDelay = RollDelay;
                    prog = progData;
                }
                else if (oldProg != null && oldProg.step > 0)
                {
                    // For the stored macro, the repeat flag is always updated, but rollDelay is
                    // replaced only when repeat is on.
                    oldProg.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1) { RollDelay = 1; }
                        oldProg.rollDelay = RollDelay;
                    }
                    prog = oldProg;
                }

                bool isError = false;
                if (prog != null && prog.step > 0)
                {
                    // The key's old mode and macro are kept here, so the key can be put back if
                    // the total over all keys goes above the limit.
                    byte oldMode = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode;
                    ProgKey oldKeyProg = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog;
                    // Mode 1 is set and the macro stored before UpdateAllStep runs, so the new
                    // step count is included in the total.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog;
                    UInt16 tAllStep = FullKeyProgViewModel.Instance.UpdateAllStep();
                    // The keyboard holds at most 600 steps across all keys. Going over that puts
                    // this key's previous mode and macro back and warns instead of sending.
                    if (tAllStep > 600)
                    {
                        isError = true;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = oldMode;
                        NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = oldKeyProg;
                        FullKeyProgViewModel.Instance.UpdateAllStep();
                        MessageBox.Show(StringLanguageTable.strLangTable[(int)StringTableIndex.PROG_TEXT_KEY_ALL_STEP_ERROR], StringLanguageTable.strLangTable[(int)StringTableIndex.STI_KEY_WARN]);
                    }
                    else
                    {
                        // With the new macro accepted, the key's modifier and media settings are
                        // reset before anything is sent.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);

                        // Header packet: byte 0 is 8 and byte 1 is 3. Bytes 18 and 19 carry the
                        // total step count over all keys, low byte first. Example: a total of 300
                        // gives 44 and 1.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)tAllStep;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(tAllStep >> 8);

                        // Byte 3 is the key's row and byte 4 its column. Byte 5 puts the key's
                        // locked value in the high four bits and 1 in the low bit.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = FullKeyProgViewModel.Instance.curPhyCol;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = FullKeyProgViewModel.Instance.curPhyRow;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].locked << 4) | 1));
                        if (prog.step > 0)
                        {
                            // Bytes 6 and 7 hold this macro's step count, and bytes 10 and 11 the
                            // repeat delay, each low byte first. Example: rollDelay 30 gives 30
                            // and 0.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)prog.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)(prog.step >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = prog.isRoll;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.rollDelay;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.rollDelay >> 8);
                        }
                        // Waits for room in the 512-slot send ring before the slot is published by
                        // moving writeAddr forward. The step packets below do the same.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                        int tProgMaxCnt;
                        int tProgRmd;
                        // With a divisor of 1, step % 1 is always 0. So tProgMaxCnt equals the
                        // step count and tProgRmd is 1: one packet per step. Example: 5 steps give
                        // 5 packets, each carrying one step.
                        if ((prog.step % 1) == 0)
                        {
                            tProgMaxCnt = prog.step / 1;
                            tProgRmd = 1;
                        }
                        else
                        {
                            tProgMaxCnt = (prog.step / 1) + 1;
                            tProgRmd = prog.step % 1;
                        }

                        // Step packets have byte 1 set to 4. Bytes 3 and 4 hold the packet count,
                        // bytes 5 and 6 this packet's index, and byte 7 the number of steps in it,
                        // all low byte first.
                        for (int i = 0; i < tProgMaxCnt; i++)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)tProgMaxCnt;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(tProgMaxCnt >> 8);

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)tProgRmd;
                            // The step packet puts the column in byte 8 before the row in byte 9.
                            // The header used the opposite order, row in byte 3 and column in byte
                            // 4.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = FullKeyProgViewModel.Instance.curPhyCol;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = FullKeyProgViewModel.Instance.curPhyRow;

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog.step;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.step >> 8);
                            
                            int tDataMaxCnt;
                            if (i != (tProgMaxCnt - 1))
                            {
                                tDataMaxCnt = 1;
                            }
                            else
                            {
                                tDataMaxCnt = tProgRmd;
                            }
                            // Each step takes 8 bytes starting at byte 12. With one step per
                            // packet, j is 0, so m equals i and n is 0.
                            for (int j = 0; j < tDataMaxCnt; j++)
                            {
                                int m = i + j;
                                int n = j * 8;

                                // Only the low 16 bits of each interval are sent. Example: a gap
                                // of 300 goes out as 44 and 1.
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + n] = (byte)prog.interval[m];
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + n] = (byte)(prog.interval[m] >> 8);

                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + n] = prog.type[m];

                                // Key steps send the column in byte 17 and the row in byte 18.
                                // Mouse steps send only the button, in byte 17. Byte 19 holds the
                                // press or release status for both.
                                if (prog.type[m] == 0)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + n] = prog.keyCol[m];
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + n] = prog.keyRow[m];
                                }
                                else if (prog.type[m] == 1)
                                {
                                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + n] = prog.mouseButton[m];
                                }

                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + n] = prog.status[m];
                            }

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                        }

                        // After every packet is queued, the on-screen key is refreshed from the
                        // stored data.
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    // With no macro to save, nothing is sent, and EnabledLevel is raised back
                    // below.
                    isError = true;
                }
                // EnabledLevel is raised only while it is below 0, so an error never lifts it
                // above 0.
                if (isError == true) { if(MainWindowViewModel.Instance.EnabledLevel < 0) { MainWindowViewModel.Instance.EnabledLevel++; } }
            }
        }

        /// <summary>
        /// The event starts unset, so the new thread blocks until a recording sets it. Highest
        /// priority keeps delay between a hook event and its step small.
        /// </summary>
        void ProgTaskProgress()
        {
            eventProgTask = new ManualResetEvent(false);
            threadProgTask = new Thread(ProgTask);
            threadProgTask.Priority = ThreadPriority.Highest;
            threadProgTask.Start();
        }

        /// <summary>
        /// Endless loop on the worker thread. Each pass takes at most one entry from each of the
        /// three FIFOs, in the order hook, on-screen keyboard, mouse.
        /// </summary>
        void ProgTask()
        {
            byte tProgCol, tProgRow, tMsState;
            UInt32 tInterval;

            while (true)
            {
                // Blocks here while no recording is running, because the IsRecording setter resets
                // the event when it stops.
                eventProgTask.WaitOne();

                // The local copy keeps this pass on one hook, even if the UI thread sets the field
                // to null meanwhile.
                Hook hook = this.hook;
                if (hook != null)
                {
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only type 0 entries are turned into key steps. Other types are skipped,
                        // but readAddr still moves past them. The entry's hwnd field is passed on
                        // as the virtual key code.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            ProgKeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // Entries from the on-screen keyboard carry a row and column directly, so no
                    // key-code lookup is needed.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        tInterval = hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay;
                        tMsState = hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state;
                        tProgRow = hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row;
                        tProgCol = hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col;

                        ProgClickKeyboard(tInterval, tMsState, tProgRow, tProgCol);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // For mouse entries, the row field holds the button number written by
                    // ProgMouseCmd_Execute.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        tInterval = hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay;
                        tMsState = hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state;
                        tProgRow = hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row;

                        ProgClickMouse(tInterval, tMsState, tProgRow);

                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    // When all three FIFOs are empty, the loop sleeps 1 ms. This stops it from
                    // spinning at full speed while recording with no input.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr &&
                        hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr &&
                        hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}

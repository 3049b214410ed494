/*
 * Records a sequence of key and mouse presses for the keyboard key selected in MixEnterViewModel
 * and writes it to the connected device. The OPEN page command copies the key's stored program
 * into progOld and lists its steps in ProgList. Setting IsRecording to true installs a Hook and
 * wakes a background thread, HookRead, which drains the hook's ring buffers and passes each press
 * or release through the UI dispatcher into progNew. Stopping turns progNew's absolute times into
 * gaps and shows them, or falls back to progOld. Saving rebuilds absolute times from the edited
 * intervals, stores the program on the key and queues one header row plus one row per step in the
 * HID device's 512-row send ring.
 */
using RenraDex.Keyboard.GD64S;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace RenraDex.Keyboard.GD64S
{
    public class ME_CustomViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Raises the property-changed notification for the given property name, so bound views
        /// re-read that property; every setter below calls it after storing its value.
        /// </summary>
        public void Update(string name) => OnPropertyChanged(name);
        private static ME_CustomViewModel instance = null;

        #region 【数据初始化】

        /// <summary>
        /// Creates the shared instance on first read and keeps returning that same object. The
        /// setter can replace it, and the public constructor can still build other instances
        /// alongside it.
        /// </summary>
        public static ME_CustomViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new ME_CustomViewModel();
                return ME_CustomViewModel.instance;
            }
            set { ME_CustomViewModel.instance = value; }
        }

        #endregion

        /// <summary>
        /// ProgList must exist before any setter or command runs, because IsRecording,
        /// RightMenuOpen_Execute and UnloadedCmd_Execute all read ProgList.Count without a null
        /// check.
        /// </summary>
        public ME_CustomViewModel()
        {
            ProgList = new System.Collections.ObjectModel.ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
        }

        #region 

        private ObservableCollection<ME_CustomStep> progList;

        /// <summary>
        /// Each row is an ME_CustomStep whose Interval string is the gap before that step.
        /// SaveToMemory turns these gaps back into absolute times through LogListToProgStep.
        /// </summary>
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return progList; }
            set
            {
                progList = value;
                Update("ProgList");
            }
        }

        #endregion

        #region

        private byte isRoll = 0;

        /// <summary>
        /// Switching roll on while RollDelay is 0 puts RollDelay at 30, so roll is never on with a
        /// zero delay coming from this setter. The PageCmd_Execute OPEN case may overwrite the
        /// value right after this.
        /// </summary>
        public byte IsRoll
        {
            get { return isRoll; }
            set
            {
                isRoll = value;
                if (isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                Update("IsRoll");
            }
        }

        #endregion

        #region

        private uint rollDelay = 200;

        public uint RollDelay
        {
            get { return rollDelay; }
            // Convert.ToUInt16 throws OverflowException for values above 65535, so RollDelay only
            // ever holds 0 to 65535 even though its type is uint.
            set
            {
                rollDelay = Convert.ToUInt16(value);
                Update("RollDelay");
            }
        }

        #endregion

        #region

        private bool isRightOpen = false;

        public bool IsRightOpen
        {
            get { return isRightOpen; }
            set
            {
                isRightOpen = value;
                Update("IsRightOpen");
            }
        }

        #endregion

        #region

        private string totalDelay = "0";

        /// <summary>
        /// Kept as a string because it is edited as text. APPLY_DELAY copies this text unchecked
        /// into every step after the first, and SaveToMemory later refuses to save if any of them
        /// is not a whole number.
        /// </summary>
        public string TotalDelay
        {
            get { return totalDelay; }
            set
            {
                totalDelay = value;
                Update("TotalDelay");
            }
        }

        #endregion

        #region 

        private bool isTipShow = false;

        public bool IsTipShow
        {
            get { return isTipShow; }
            set
            {
                isTipShow = value;
                Update("IsTipShow");
            }
        }

        #endregion

        #region

        private bool progFullTipShow = false;

        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set
            {
                progFullTipShow = value;
                Update("ProgFullTipShow");
            }
        }

        #endregion

        #region 

        public Helpers.RelayCommand RightMenuOpen { get; set; }

        /// <summary>
        /// Opens the right-hand delay panel only when no recording is running and there is at least
        /// one step to change. It also resets the text box to "0" each time the panel opens.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (!IsRecording)
            {
                if (ProgList.Count > 0)
                {
                    TotalDelay = "0";
                    IsRightOpen = true;
                }
            }
        }

        #endregion

        #region Subscribers

        /// <summary>
        /// Hides the tip and runs the OPEN path of PageCmd_Execute. That path loads the current
        /// key's program and starts the hook thread the first time it runs.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;
            PageCmd.Execute("Open");
        }

        /// <summary>
        /// Assigning false to IsRecording runs the full stop logic of its setter (hook removal,
        /// device notice, list rebuild) only if a recording was running. Afterwards the key is
        /// deselected and redrawn, and the list and roll flag are cleared so the next open starts
        /// empty.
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

            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }
            if (IsRoll == 1)
                IsRoll = 0;
        }

        #endregion

        /// <summary>
        /// progOld holds a clone of the key's stored program, taken on OPEN. progNew is created
        /// each time a recording starts and is filled by the hook handlers.
        /// </summary>
        private ME_Custom progOld = null;
        private ME_Custom progNew = null;
        /// <summary>
        /// Set on recording start and cleared on stop. HookRead copies it into a local on each
        /// pass, so a stop that sets it to null during a pass does not affect the entries already
        /// being read.
        /// </summary>
        public Hook hook;
        private bool isRecording = false;
        /// <summary>
        /// Set by the CLOSE command so that the next stop of a recording skips rebuilding ProgList.
        /// The stop then clears it back to false.
        /// </summary>
        private bool isExistProg = false;
        private bool isMouseHookStop = false;
        public bool IsMouseHookStop
        {
            get
            {
                return isMouseHookStop;
            }

            set
            {
                isMouseHookStop = value;
            }
        }

        public bool IsRecording
        {
            get { return isRecording; }
            // The inequality check makes repeated assignments of the same value do nothing. This
            // lets OPEN and UnloadedCmd_Execute assign false freely without rebuilding the list
            // twice.
            set
            {
                if (isRecording != value)
                {
                    isRecording = value;

                    if (isRecording)
                    {
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        // mEvent is created only by HookListen, which the OPEN command calls. A
                        // recording therefore has to start after OPEN has run once, or mEvent.Set
                        // below has no event to signal.
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // 0x0320 equals 800, the step count at which the hook handlers stop adding
                        // steps and show ProgFullTipShow.
                        progNew = new ME_Custom(0x0320);
                        isExistProg = false;

                        // conn_index of -1 means no connected device is selected, so no device
                        // command is sent. The recording itself still starts.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }
                        hook = new Hook(HookMode.KB);
                        // Releases HookRead, which is blocked in WaitOne, so it begins draining
                        // the new hook's buffers.
                        mEvent.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            // Resetting the event makes HookRead block again at the top of its
                            // next loop. Entries still left in the hook's buffers are not read.
                            mEvent.Reset();
                        }

                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }

                        if (!isExistProg)
                        {
                            // A recording is accepted only if it has steps and every press was
                            // matched by a release (downCnt not above upCnt). For example,
                            // stopping while a key is still held gives downCnt 3 and upCnt 2, so
                            // the recording is dropped and the stored program is shown instead.
                            if ((progNew.step > 0) && (progNew.downCnt <= progNew.upCnt))
                            {
                                // RollSerise must run before the list is built, because
                                // ME_CustomStep rows are created from progNew.delay and should
                                // show gaps, not absolute times.
                                RollSerise();

                                CustomOPHandle_ProgNew(progNew);

                                MixEnterViewModel.Instance.ProgFlagInit(progNew);
                            }
                            else
                            {
                                if (progOld.step > 0)
                                {
                                    CustomOPHandle_ProgNew(progOld);

                                    MixEnterViewModel.Instance.ProgFlagInit(progOld);
                                }

                                // Runs whenever the new recording is dropped, whether or not
                                // progOld had steps.
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                            isExistProg = false;
                        }
                        ProgFullTipShow = false;
                    }
                    Update("IsRecording");
                }
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter must be a string naming a ME_CustomPageCMD member, matched without
            // regard to case; "Open" from LoadedCmd_Execute matches OPEN. Enum.Parse throws
            // ArgumentException on any other text, and the cast throws InvalidCastException on a
            // non-string.
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true))
            {
                case ME_CustomPageCMD.OPEN:

                    // Stops any recording left running before the key's program is reloaded.
                    IsRecording = false;
                    isExistProg = false;

                    // Works on a clone, so edits and recordings do not touch the key's stored
                    // program until SaveToMemory writes a program back into key.custom.
                    progOld = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    progNew = null;

                    if (progOld.step > 0)
                    {
                        for (int i = 0; i < progOld.step; i++)
                        {
                            ProgList.Add(new ME_CustomStep(progOld, i, true));
                        }

                        MixEnterViewModel.Instance.ProgFlagInit(progOld);

                        IsRoll = progOld.isRoll;
                        if (IsRoll == 1)
                        {
                            // Reverses what SaveToMemory stores: there rollDelay is RollDelay plus
                            // the last step's absolute delay. For example, a stored rollDelay of
                            // 500 with a last delay of 300 shows RollDelay as 200.
                            RollDelay = progOld.rollDelay - Convert.ToUInt32(progOld.delay[progOld.step - 1]);
                        }
                    }
                    else
                    {
                        IsRoll = 0;
                        RollDelay = 200;
                    }

                    // The hook thread is created once per view-model instance and then kept. Later
                    // OPENs reuse it, and it waits on mEvent between recordings.
                    if (hookThread == null)
                    {
                        HookListen();
                    }

                    IsEnabled = true;
                    break;

                case ME_CustomPageCMD.SAVE:
                    SaveToMemory();

                    break;

                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    // Marks the page as closed, so a recording stopped after this point does not
                    // rebuild ProgList from progNew or progOld.
                    isExistProg = true;
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    // The first step always gets gap 0, and every later step gets the same gap
                    // from TotalDelay. For example, TotalDelay "40" on three steps gives 0, 40,
                    // 40.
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
        /// Rebuilds ProgList from a program whose delay array already holds gaps. Callers check
        /// that step is above zero first, so the exception is only reached if that check is
        /// skipped.
        /// </summary>
        private void CustomOPHandle_ProgNew(ME_Custom pProg)
        {
            int iCnt = 0;

            if (pProg.step > 0)
            {
                // Forces the first step's gap to 0 in the program itself, not just in the list, so
                // the first action starts with no wait.
                pProg.delay[0] = 0;
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (iCnt = 0; iCnt < pProg.step; iCnt++)
                {
                    // Rows built here pass false as the third argument, while the OPEN command
                    // passes true.
                    ProgList.Add(new ME_CustomStep(pProg, iCnt, false));
                }
            }
            else
            {
                throw new System.Exception("NEW_CustomLogList PROG IS EMPTY!!!");
            }
        }

        /// <summary>
        /// Turns the absolute times in progNew.delay into gaps from the step before. It walks
        /// backwards from step-1 down to index 1, so each subtraction still reads an unchanged
        /// absolute value. Index 0 is left as it is. Example: 0, 50, 120, 300 becomes
        /// 0, 50, 70, 180.
        /// </summary>
        private void RollSerise()
        {
            uint delayTmp = 0;

            for (int i = (int)progNew.step - 1; i > 0; i--)
            {
                delayTmp = progNew.delay[i] - progNew.delay[i - 1];
                progNew.delay[i] = delayTmp;
            }
        }

        /// <summary>
        /// Called on the hook thread with the recorded time, the window message and the virtual-key
        /// code. It turns the low byte of the key code into a key position and records a press or
        /// release step in progNew.
        /// </summary>
        private void hook_KBDEvent_KB(uint delay, int msg, int keyCode, bool isMouse)
        {
            byte posY, posX;
            // VK_TO_INDEX is a table with two entries per code; entry 0 is used as posX and entry
            // 1 as posY. EnterDetected may change both through ref before IsPhyKey decides whether
            // the position is a real key; non-keys are ignored.
            posX = KeyList.VK_TO_INDEX[keyCode & 0xFF, 0];

            posY = KeyList.VK_TO_INDEX[keyCode & 0xFF, 1];
            KeyList.EnterDetected(keyCode, ref posX, ref posY);
            if (KeyList.IsPhyKey(posX, posY))
            {
                // The table's posX is one above the index used for meb and for the stored step, so
                // it is lowered by one before either use.
                --posX;
                // Invoke runs the block on the UI thread and waits for it. All changes to progNew,
                // meb and ProgFullTipShow therefore happen on one thread, in the order the events
                // were read.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    if ((msg == Hook.WM_KEYDOWN) || (msg == Hook.WM_SYSKEYDOWN))
                    {
                        // A press is recorded only if the key is not already held by keyboard or
                        // mouse. Auto-repeat of a held key and a second source pressing the same
                        // key add no step.
                        if ((MixEnterViewModel.Instance.meb[posY, posX].IsKeyDown == false)
                        && (MixEnterViewModel.Instance.meb[posY, posX].IsMouseDown == false))
                        {
                            // downCnt grows even when the program is full. IsRecording compares it
                            // with upCnt to decide whether every press was released.
                            progNew.downCnt++;
                            if (progNew.step < 800)
                            {
                                progNew.delay[progNew.step] = delay;
                                // The stored row gets posX and col gets posY, matching
                                // hook_G19MouseEvent, where meb is indexed [col, row].
                                progNew.row[progNew.step] = posX;
                                progNew.col[progNew.step] = posY;
                                progNew.status[progNew.step] = 1;
                                progNew.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        if (isMouse)
                        {
                            MixEnterViewModel.Instance.meb[posY, posX].IsMouseDown = true;
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[posY, posX].IsKeyDown = true;
                        }
                    }
                    else if ((msg == Hook.WM_KEYUP) || (msg == Hook.WM_SYSKEYUP))
                    {
                        // A release clears only its own source's flag. If the other source still
                        // holds the key, nothing is recorded, so a key held by both gives one
                        // release step, when the second source lets go.
                        if (isMouse)
                        {
                            MixEnterViewModel.Instance.meb[posY, posX].IsMouseDown = false;
                            if (MixEnterViewModel.Instance.meb[posY, posX].IsKeyDown)
                            {
                                return;
                            }
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[posY, posX].IsKeyDown = false;
                            if (MixEnterViewModel.Instance.meb[posY, posX].IsMouseDown)
                            {
                                return;
                            }
                        }
                        progNew.upCnt++;
                        if (progNew.step < 800)
                        {
                            progNew.delay[progNew.step] = delay;
                            progNew.row[progNew.step] = posX;
                            progNew.col[progNew.step] = posY;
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
        }

        /// <summary>
        /// Handles keyboard-key clicks from the hook's clickKeyboardFIFO. state 1 is a press and
        /// any other value is a release; the mouse flag in meb is the only flag it sets, while the
        /// keyboard flag is checked to avoid double steps.
        /// </summary>
        private void hook_G19MouseEvent(uint delay, byte state, byte row, byte col)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (state == 1)
                {
                    if ((MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false)
                    && (MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false))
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

        private void SaveToMemory()
        {
            // Saving needs a connected device; with conn_index at -1 nothing changes, not even
            // EnabledLevel.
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
                // Lowered once a save is under way. The branch at the end raises it again only
                // when there was nothing to save and the level is below zero.
                --MainWindowViewModel.Instance.EnabledLevel;
                ME_Custom replaceTemp = null;

                // Uses the new recording if it is complete (steps recorded and no press left
                // unreleased), otherwise the stored program, and otherwise nothing.
                if ((progNew != null) && (progNew.step > 0) && (progNew.downCnt <= progNew.upCnt))
                {
                    // Overwrites the program's delays with absolute times rebuilt from the list's
                    // Interval strings, so interval edits made in the list are saved.
                    LogListToProgStep(progNew);

                    // LogList--------->CurrenKey
                    progNew.isRoll = IsRoll;
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    // The saved roll delay is measured from the start of the sequence. For
                    // example, intervals 0, 50, 70 give absolute delays 0, 50, 120; with RollDelay
                    // 200 the stored rollDelay is 320. In this branch it is set even when roll is
                    // off.
                    progNew.rollDelay = RollDelay + Convert.ToUInt32(progNew.delay[progNew.step - 1]);
                    replaceTemp = progNew;
                }
                else if ((progOld != null) && (progOld.step > 0))
                {
                    LogListToProgStep(progOld);

                    // LogList--------->CurrenKey
                    progOld.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        // For the stored program the roll delay is recomputed only when roll is
                        // on; otherwise the cloned value is kept.
                        progOld.rollDelay = RollDelay + Convert.ToUInt32(progOld.delay[progOld.step - 1]);
                    }
                    replaceTemp = progOld;
                }
                if ((replaceTemp != null) && (replaceTemp.step > 0))
                {

                    // Updates the in-memory key first, because the bytes queued below for locked,
                    // mode, isCustomRGB and colour are read back from this key.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0x00;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = replaceTemp;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 0x01;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = replaceTemp.rollDelay;
                    // GetAllStep's result is written little-endian into bytes 3 and 4 of the
                    // header row.
                    ushort mode = MixEnterViewModel.Instance.GetAllStep();
                    // Header row layout: bytes 0 and 1 are 0x08 and 0x09; 3-4 the GetAllStep
                    // value; 5-6 key column and row; 7-12 locked, mode, isCustomRGB, r, g, b; 13
                    // isRoll; 14-17 rollDelay little-endian; 18-19 step count little-endian.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(mode >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)replaceTemp.step;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(replaceTemp.step >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = replaceTemp.isRoll;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)replaceTemp.rollDelay;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(replaceTemp.rollDelay >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(replaceTemp.rollDelay >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(replaceTemp.rollDelay >> 24);
                    // WaitSendBufRoom runs after the row is filled and before writeAddr moves on.
                    // The index then wraps modulo 512, so the send buffer is used as a ring of 512
                    // rows.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                    int packCnt = 0;
                    int stepTail = 0;
                    // Any integer modulo 1 is 0, so the first branch is taken. packCnt equals the
                    // step count and stepTail is 1, giving one step per row; for 3 steps that is
                    // rows i = 0, 1, 2, each carrying step p = i.
                    if (replaceTemp.step % 1 == 0)
                    {
                        packCnt = replaceTemp.step / 1;
                        stepTail = 1;
                    }
                    else
                    {
                        packCnt = replaceTemp.step / 1 + 1;
                        stepTail = replaceTemp.step % 1;
                    }

                    for (int i = 0; i < packCnt; i++)
                    {
                        // Step row layout: bytes 0 and 1 are 0x08 and 0x0A; 3-4 packCnt; 5-6 row
                        // index i; 7 stepTail; 8-9 key column and row; 10-11 total steps; then an
                        // 8-byte slot per step starting at byte 12.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0A;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x00;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)packCnt;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(packCnt >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)stepTail;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)replaceTemp.step;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(replaceTemp.step >> 8);
                        int cnt = ((i == packCnt - 1) ? stepTail : 1);
                        for (int j = 0; j < cnt; ++j)
                        {
                            int p = i * 1 + j;

                            // Slot layout: 4 bytes of absolute delay little-endian, then byte 16
                            // is not written here, then col, row and status (1 press, 0 release)
                            // at bytes 17 to 19.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + 8 * j] = (byte)replaceTemp.delay[p];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + 8 * j] = (byte)(replaceTemp.delay[p] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + 8 * j] = (byte)(replaceTemp.delay[p] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + 8 * j] = (byte)(replaceTemp.delay[p] >> 24);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + 8 * j] = replaceTemp.col[p];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + 8 * j] = replaceTemp.row[p];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + 8 * j] = replaceTemp.status[p];

                        }
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }

                    // Redraws the key after all rows are queued, so its display reflects the
                    // program just stored.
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
        /// <summary>
        /// Fills the program's delay array with absolute times: entry i is the sum of the Interval
        /// strings of rows 0 through i. For example, "0", "30", "45" gives 0, 30, 75.
        /// Convert.ToUInt32 would throw on non-numeric text, but SaveToMemory checks every Interval
        /// with TryParse before calling this.
        /// </summary>
        private void LogListToProgStep(ME_Custom pProg)
        {
            for (uint i = 0; i < ProgList.Count; ++i)
            {
                pProg.delay[i] = 0;
                if (i > 0)
                {
                    // Re-adds every earlier interval for each row instead of carrying a running
                    // total, so the work grows with the square of the row count.
                    for (uint k = 0; k <= i; ++k)
                    {
                        pProg.delay[i] += Convert.ToUInt32(ProgList[(int)k].Interval);
                    }
                }
                else
                {
                    pProg.delay[i] = Convert.ToUInt32(ProgList[(int)i].Interval);
                }
            }
        }

        private System.Threading.Thread hookThread = null;
        private System.Threading.ManualResetEvent mEvent = null;
        /// <summary>
        /// Runs once per instance, from the OPEN command. The event starts unsignalled, so the new
        /// thread blocks until a recording sets it; Highest priority keeps the recorded timing
        /// close to the input.
        /// </summary>
        private void HookListen()
        {
            mEvent = new System.Threading.ManualResetEvent(false);
            hookThread = new System.Threading.Thread(new System.Threading.ThreadStart(HookRead));
            hookThread.Priority = System.Threading.ThreadPriority.Highest;
            hookThread.Start();
        }

        /// <summary>
        /// mouse 
        /// </summary>
        private void HookRead()
        {
            while (true)
            {
                // Blocks here while no recording is running. Once set, the event stays open and
                // the loop polls without blocking.
                mEvent.WaitOne();
                Hook hook = this.hook;
                if (hook != null)
                {
                    // Each pass reads at most one entry from each FIFO, then sleeps 1 ms. A burst
                    // of events is therefore drained one entry per pass, in the order they were
                    // written.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            // For type 0 entries the wParam field is passed as the window message
                            // and the hwnd field as the key code.
                            hook_KBDEvent_KB(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay,
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam,
                                 hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        ++hook.hookFIFO.readAddr;
                        // readAddr wraps at MAX_PROG_STEP, the same length the hook uses for its
                        // ring, so reader and writer stay on the same indices.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        // Entries here go to hook_G19MouseEvent with their delay, press state, row
                        // and column.
                        hook_G19MouseEvent(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                          hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                          hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                          hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        ++hook.clickKeyboardFIFO.readAddr;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // Yields for 1 ms each pass so the polling loop does not take a whole CPU core
                // while waiting for new entries.
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}

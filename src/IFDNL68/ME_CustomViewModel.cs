/*
 * Edits the recorded key sequence for the currently selected key and sends it to the connected
 * device. OPEN loads a clone of the key's stored sequence into ProgList. Setting IsRecording to
 * true installs a keyboard hook and wakes a worker thread, which drains the hook's FIFOs and,
 * through the UI dispatcher, adds press and release steps to tempProg. Setting IsRecording back to
 * false turns the recorded times into gaps and shows them, or shows the old sequence again if the
 * recording is empty or unbalanced. Save turns the displayed intervals back into running totals,
 * writes the sequence into the key table and queues one header packet plus one packet per step in
 * the device's send ring.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace RenraDex.Keyboard.IFDNL68
{
    /// <summary>
    /// View model for the sequence editor page. Its recording state, the two working sequences and
    /// the worker thread are all fields, and other view models reach it through the shared
    /// Instance.
    /// </summary>
    public class ME_CustomViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read of Instance.
        /// </summary>
        static ME_CustomViewModel instance;
        /// <summary>
        /// Created on first read. The setter can replace the shared instance, and the getter then
        /// returns the new value.
        /// </summary>
        public static ME_CustomViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ME_CustomViewModel();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            // The command opens the delay panel only when RightMenuOpen_Execute's conditions hold.
            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
        }

        private ObservableCollection<ME_CustomStep> progList;
        public ObservableCollection<ME_CustomStep> ProgList { get { return progList; } set { progList = value; OnPropertyChanged("ProgList"); } }

        /// <summary>
        /// 1 means the sequence repeats; only 0 and 1 are tested anywhere in this class.
        /// </summary>
        private byte isRoll;
        /// <summary>
        /// Extra wait after the last step of a repeating sequence; Save adds it to the last step's
        /// running-total delay.
        /// </summary>
        private uint rollDelay = 200;
        /// <summary>
        /// Text from the delay panel; APPLY_DELAY copies it into every row after the first, and it
        /// is parsed only in ApplyDelay.
        /// </summary>
        private string totalDelay = "200";
        /// <summary>
        /// Turning roll on (value 1) while RollDelay is 0 sets RollDelay to 30. Any other
        /// combination leaves RollDelay unchanged.
        /// </summary>
        public byte IsRoll
        {
            get { return isRoll; }
            set
            {
                isRoll = value;
                if(isRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }
        public uint RollDelay
        {
            get{ return rollDelay; }
            set
            {
                // Convert.ToUInt16 throws OverflowException for values above 65535, so the stored
                // value stays within 0..65535 even though the property is uint.
                rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        private bool isRightOpen;
        public bool IsRightOpen { get { return isRightOpen; } set { isRightOpen = value; OnPropertyChanged("IsRightOpen"); } }
        /// <summary>
        /// APPLY_DELAY copies this text into the rows; RightMenuOpen_Execute resets it to "200"
        /// each time the panel opens.
        /// </summary>
        public string TotalDelay { get { return totalDelay; } set { totalDelay = value; OnPropertyChanged("TotalDelay"); } }
        private bool isTipShow;
        public bool IsTipShow { get { return isTipShow; } set { isTipShow = value; OnPropertyChanged("IsTipShow"); } }
        private bool progFullTipShow;
        /// <summary>
        /// Set when a step arrives after all 800 slots of tempProg are full; cleared when recording
        /// stops.
        /// </summary>
        public bool ProgFullTipShow { get { return progFullTipShow; } set { progFullTipShow = value; OnPropertyChanged("ProgFullTipShow"); } }
        private bool isRecording;
        /// <summary>
        /// Starting and stopping a recording both run inside this setter, so the order of the steps
        /// below matters for the hook, the worker thread and the device.
        /// </summary>
        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                // Setting the current value again does nothing, so OPEN and UnloadedCmd can set
                // false without running the stop branch a second time.
                if (isRecording != value)
                {
                    isRecording = value;
                    if (isRecording == true)
                    {
                        // Clears the old rows so the list shows only the new recording while it
                        // runs.
                        if (ProgList.Count > 0) { ProgList.Clear(); }

                        MixEnterViewModel.Instance.ProgFlagClear();

                        // Capacity of 800 steps; the step < 800 checks in both hook handlers use
                        // the same limit.
                        tempProg = new ME_Custom(800);

                        isCancel = false;
                        // HOOK_OP_CMD goes out only when a connection is selected (conn_index is
                        // not -1) and that entry has a HID device.
                        if(NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }

                        // The hook is assigned before recordMre is set, so the worker thread finds
                        // a hook on its first pass.
                        hook = new Hook(HookMode.KB);

                        // recordMre is created by InitThread, which the first OPEN calls, so
                        // recording can only start after OPEN has run once.
                        recordMre.Set();
                    }
                    else
                    {
                        // The event is reset only when a hook existed, which puts the worker
                        // thread back to waiting in WaitOne.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;

                            recordMre.Reset();
                        }

                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            // Sent under the same connection check as HOOK_OP_CMD at the start.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        // isCancel is set by CLOSE. A cancelled recording is dropped without
                        // touching ProgList.
                        if (isCancel == false)
                        {
                            // Keeps a recording only if at least one step was taken and every
                            // press has a release. For example, pressing A, pressing B and
                            // releasing only A gives downCnt 2 and upCnt 1, so the recording is
                            // dropped.
                            if(tempProg.step > 0 && tempProg.downCnt <= tempProg.upCnt)
                            {
                                // SubDelay has to run before AddProgList, which zeroes delay[0],
                                // so that the rows show gaps and not raw times.
                                SubDelay(tempProg);

                                AddProgList(tempProg);

                                // Marks the keys used by the new sequence in MixEnterViewModel.
                                MixEnterViewModel.Instance.ProgFlagInit(tempProg);
                            }
                            else
                            {
                                // Sets step to 0 so Save skips tempProg and uses oldProg instead.
                                tempProg.step = 0;
                                if(oldProg.step > 0)
                                {
                                    // Shows the sequence loaded at OPEN again. AddProgList also
                                    // sets delay[0] of this clone to 0.
                                    AddProgList(oldProg);

                                    MixEnterViewModel.Instance.ProgFlagInit(oldProg);
                                }

                                // Clears the held-key state left by the dropped recording.
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else
                        {
                           // Resets the flag so the next recording is not treated as cancelled.
                           isCancel = false;
                        }

                        ProgFullTipShow = false;
                    }

                    OnPropertyChanged("IsRecording");
                }
            }
        }

        /// <summary>
        /// Hides the tip and runs the same OPEN path as PageCmd, so loading the page always reloads
        /// the selected key's sequence.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow = false;      
            
            PageCmd.Execute(ME_CustomPageCMD.OPEN.ToString());
        }
        private Helpers.RelayCommand rightMenuOpen;
        public Helpers.RelayCommand RightMenuOpen { get { return rightMenuOpen; } set { rightMenuOpen = value; } }
        /// <summary>
        /// Opens the delay panel only when no recording is running and there are rows to apply a
        /// delay to; the panel's text starts at "200" each time.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if(IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "200";
                IsRightOpen = true;
            }
        }

        /// <summary>
        /// Setting IsRecording to false first runs the stop branch while a recording is active.
        /// After that the key is deselected and redrawn, and the page state is cleared so the next
        /// OPEN starts fresh.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            if(MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if (IsRightOpen) { IsRightOpen = false; }
            if (ProgList.Count > 0) { ProgList.Clear(); }
            // Setting IsRoll to 0 leaves RollDelay unchanged; OPEN sets it again.
            if (IsRoll == 1) { IsRoll = 0; }
        }

        public bool IsMouseHookStop
        {
            get { return mouseHookStop; }
            set
            {
                mouseHookStop = value;
            }
        }
        /// <summary>
        /// Set while recording and null otherwise; the worker thread reads it from another thread.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Clone of the key's stored sequence taken at OPEN; Save uses it when no new recording has
        /// steps.
        /// </summary>
        ME_Custom oldProg;
        /// <summary>
        /// Sequence being recorded; null after OPEN until a recording starts.
        /// </summary>
        ME_Custom tempProg;
        private bool mouseHookStop;

        public override void PageCmd_Execute(object parameter)
        {
            // The string is matched to an enum name without regard to case. A name that does not
            // match makes Enum.Parse throw ArgumentException.
            ME_CustomPageCMD cmdType = (ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true);
            switch (cmdType)
            {
                case ME_CustomPageCMD.OPEN:
                    {
                        // Stops any running recording before the stored sequence is loaded again.
                        IsRecording = false;
                        isCancel = false;

                        // Works on a clone, so edits change the key table only when Save assigns
                        // the sequence back.
                        oldProg = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                        // With tempProg null, Save falls back to oldProg until a new recording
                        // takes steps.
                        tempProg = null;

                        if (oldProg.step > 0)
                        {
                            for(int i = 0; i < oldProg.step; i++)
                            {
                                ProgList.Add(new ME_CustomStep(oldProg, i, true));
                            }

                            MixEnterViewModel.Instance.ProgFlagInit(oldProg);

                            IsRoll = oldProg.isRoll;
                            if(IsRoll == 1)
                            {
                                // Reverses the sum that Save stores. For example, if the last
                                // step's running total is 401 and the saved rollDelay is 601,
                                // RollDelay shows 601 - 401 = 200.
                                RollDelay = oldProg.rollDelay - Convert.ToUInt32(oldProg.delay[oldProg.step - 1]);
                            }
                        }
                        else
                        {
                            // A key with no steps opens with roll off and the default roll delay
                            // of 200.
                            IsRoll = 0;
                            RollDelay = 200;                            
                        }
                        // Starts the worker thread only on the first OPEN; later opens reuse it.
                        if(zptThread == null)
                        {
                            InitThread();
                        }
                        IsEnabled = true;
                        break;
                    }
                case ME_CustomPageCMD.SAVE:
                    {
                        Save();                          
                        break;
                    }
                case ME_CustomPageCMD.CLOSE:
                    {
                        // CLOSE disables the page and marks the recording as cancelled. When
                        // IsRecording is later set to false, the stop branch skips building rows
                        // and only clears the flag.
                        IsEnabled = false;
                        isCancel = true;
                        break;
                    }
                case ME_CustomPageCMD.APPLY_DELAY:
                    {
                        if(ProgList.Count > 0)
                        {
                            // Row 0 gets "1" and every other row gets TotalDelay. With "200" and
                            // three rows the intervals become 1, 200, 200, which ApplyDelay turns
                            // into running totals of 1, 201, 401.
                            ProgList[0].Interval = "1";
                            for (int i = 1; i < ProgList.Count; i++)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }                        
                        // The panel closes even when the list is empty.
                        IsRightOpen = false;
                        break;
                    }
                case ME_CustomPageCMD.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Replaces the rows with one ME_CustomStep per step of prog, built with false where OPEN
        /// passes true.
        /// </summary>
        private void AddProgList(ME_Custom prog)
        {
            if(prog.step > 0)
            {
                // The first step's value becomes 0 in prog itself, not only in the display.
                prog.delay[0] = 0;

                if (ProgList.Count > 0) { ProgList.Clear(); }

                for(int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(prog, i, false));
                }
            }
            else
            {
                // Callers check step > 0 first, so an empty sequence here raises an exception.
                throw new Exception("prog.step == 0");
            }
        }

        /// <summary>
        /// Turns recorded times into gaps between steps. The loop runs from the end so each
        /// subtraction still sees the previous step's unchanged time. For example, 100, 150, 400
        /// becomes 100, 50, 250. Index 0 is not reduced here; it is reset to 0 later in
        /// AddProgList.
        /// </summary>
        private void SubDelay(ME_Custom tempProg)
        {
            for (int i = tempProg.step - 1; i > 0; i--)
            {
                tempProg.delay[i] -= tempProg.delay[i - 1];
            }
        }

        /// <summary>
        /// Runs on the worker thread. It maps a key code to a matrix position, keeps only physical
        /// keys and then appends a step on the UI thread.
        /// </summary>
        private void ProcessKeyboardHookMsg(uint delay, int msg, int vkCode, bool isMouse)
        {
            // Only the low byte of the key code indexes the table; column 0 gives the row and
            // column 1 gives the column.
            byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
            byte col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

            // May change row and col for the Enter key code, since both are passed by ref.
            KeyList.EnterDetected(vkCode, ref row, ref col);

            if (KeyList.IsPhyKey(row, col) == true)
            {
                // The row is lowered by one before it indexes meb or is stored, so stored rows
                // match meb's indexing.
                row = (byte)(row - 1);
                // Invoke blocks the worker thread until the UI thread has applied the step, so
                // steps are added in FIFO order.
                App.Current.Dispatcher.Invoke((Action)(() =>
                {
                    if (msg == Hook.WM_KEYDOWN || msg == Hook.WM_SYSKEYDOWN)
                    {
                        // A key already held by either source adds no step, so repeated key-downs
                        // from a held key are not recorded again.
                        if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false && MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false)
                        {
                            // downCnt counts even when the buffer is full; the stop check compares
                            // it with upCnt.
                            tempProg.downCnt++;
                            if (tempProg.step < 800)
                            {
                                tempProg.delay[tempProg.step] = delay;
                                tempProg.row[tempProg.step] = row;
                                tempProg.col[tempProg.step] = col;
                                tempProg.status[tempProg.step] = 1;
                                tempProg.step += 1;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        // The flag matching the source is set even for a repeated key-down, so the
                        // key's held state is always current.
                        if (isMouse == true)
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsKeyDown = true;
                        }
                    }
                    else if(msg == Hook.WM_KEYUP || msg == Hook.WM_SYSKEYUP)
                    {
                        // Clears this source's flag. If the other source still holds the key, no
                        // release is recorded, so a key held by both sources gives one
                        // press/release pair.
                        if(isMouse == true)
                        {
                            MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                            if(MixEnterViewModel.Instance.meb[col, row].IsKeyDown == true)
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
                        // Counted whether or not the step fits, the same way as downCnt.
                        tempProg.upCnt++;
                        if (tempProg.step < 800)
                        {
                            tempProg.delay[tempProg.step] = delay;
                            tempProg.row[tempProg.step] = row;
                            tempProg.col[tempProg.step] = col;
                            tempProg.status[tempProg.step] = 0;
                            tempProg.step += 1;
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
        /// Same step logic as ProcessKeyboardHookMsg for entries from the click FIFO. Here state 1
        /// is a press, row and col are used as given, and only IsMouseDown is changed.
        /// </summary>
        private void ProcessClickKeyboardHookMsg(uint delay, byte state, byte row, byte col)
        {
            App.Current.Dispatcher.Invoke(() =>
            {
                if (state == 1)
                {
                    // A press is recorded only if the key is not already held by either source.
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == false && MixEnterViewModel.Instance.meb[col, row].IsMouseDown == false)
                    {
                        tempProg.downCnt++;
                        if (tempProg.step < 800)
                        {
                            tempProg.delay[tempProg.step] = delay;
                            tempProg.row[tempProg.step] = row;
                            tempProg.col[tempProg.step] = col;
                            tempProg.status[tempProg.step] = 1;
                            tempProg.step += 1;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    // Set for every press, including one that added no step.
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                }
                else
                {
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                    // If a keyboard hold is still active, the release is not recorded.
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown == true)
                    {
                        return;
                    }
                    tempProg.upCnt++;
                    if (tempProg.step < 800)
                    {
                        tempProg.delay[tempProg.step] = delay;
                        tempProg.row[tempProg.step] = row;
                        tempProg.col[tempProg.step] = col;
                        tempProg.status[tempProg.step] = 0;
                        tempProg.step += 1;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }                
            });
        }

        /// <summary>
        /// Does nothing without a selected connection. Otherwise it picks the sequence to save,
        /// updates the key table and queues the packets on the device's send ring.
        /// </summary>
        private void Save()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lowered here. Each early exit below raises it back only if it has gone below
                // zero, and the sending path does not raise it again.
                MainWindowViewModel.Instance.EnabledLevel--;

                ME_Custom NewCustom = null;
                // A new recording with steps has priority over the sequence loaded at OPEN.
                if(tempProg != null && tempProg.step > 0)
                {
                    // A row interval that is not a number or does not fit a uint aborts the save
                    // before anything is written.
                    if (!TryApplyDelay(tempProg))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        return;
                    }

                    tempProg.isRoll = IsRoll;

                    // For a new recording RollDelay is raised to at least 1, even when roll is
                    // off.
                    if(RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    // The stored roll delay is RollDelay plus the last step's running total. For
                    // example, RollDelay 200 with a last total of 401 stores 601.
                    tempProg.rollDelay = RollDelay + Convert.ToUInt32(tempProg.delay[tempProg.step - 1]);

                    NewCustom = tempProg;
                }
                else if(oldProg != null && oldProg.step > 0)
                {
                    // Same interval check as for a new recording.
                    if (!TryApplyDelay(oldProg))
                    {
                        if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        {
                            MainWindowViewModel.Instance.EnabledLevel++;
                        }
                        return;
                    }

                    oldProg.isRoll = IsRoll;

                    // For the old sequence, rollDelay is recomputed only when roll is on;
                    // otherwise the value loaded at OPEN is kept.
                    if(IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        oldProg.rollDelay = RollDelay + Convert.ToUInt32(oldProg.delay[oldProg.step - 1]);
                    }
                        
                    NewCustom = oldProg;
                }

                // Both sources failed or had no steps, so nothing is written and the else branch
                // restores EnabledLevel.
                if(NewCustom != null && NewCustom.step > 0)
                {
                    // Writes the chosen sequence, mode and colour into the key table entry for the
                    // selected key. The packets below read locked, mode, isCustomRGB and the
                    // colours back from that entry.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = (byte)ME_MODE_CMD.CUSTOM;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = NewCustom;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = NewCustom.rollDelay;
                    
                    // Bytes per step slot in a data packet: offsets 12..19 for the first step.
                    int dataWidth = 8;
                    // With one step per packet, step % 1 is always 0, so totalPackets equals step
                    // and spareStep is 1.
                    int stepPerPacket = 1;
                    // The header carries this count from MixEnterViewModel, not the step count of
                    // this key.
                    int totalStep = MixEnterViewModel.Instance.GetAllStep();
                    // The header packet is built in the send-ring row at writeAddr: bytes 3-4
                    // total count, 5-6 key column and row, 7-12 key settings and colour, 13-17
                    // roll data, 18-19 this key's step count; multi-byte values are written low
                    // byte first.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08; // report id
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09; // cmd enter key custom
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)totalStep; // total step[7:0]
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((totalStep >> 8)); // total step[15:8]
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0; // max offset to max address

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum; // col addr
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum; // row addr
                    // Reads back the 0 just stored in the key entry.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;
                    
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)NewCustom.step; // custom step[7:0]
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(NewCustom.step >> 8); // custom step[15:8]

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = NewCustom.isRoll;
                    // rollDelay is split into four bytes from low to high.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)NewCustom.rollDelay; // roll delay[7:0]
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(NewCustom.rollDelay >> 8); // roll delay[15:8]
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(NewCustom.rollDelay >> 16); // roll delay[23:16]
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(NewCustom.rollDelay >> 24); // roll delay[31:24]

                    // The row is filled before WaitSendBufRoom and writeAddr is advanced only
                    // after it returns.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                    // writeAddr wraps at 512 rows; for example, 511 becomes 0.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                    int totalPackets;
                    int spareStep;
                    // For example, with stepPerPacket 3 and 7 steps, 7 % 3 = 1 gives 3 packets
                    // whose last one carries 1 step. With 6 steps, 6 % 3 = 0 gives 2 packets, and
                    // spareStep 3 makes the last one full.
                    if ((NewCustom.step % stepPerPacket) == 0)
                    {
                        totalPackets = NewCustom.step / stepPerPacket;
                        spareStep = stepPerPacket;
                    }
                    else
                    {
                        totalPackets = NewCustom.step / stepPerPacket + 1;
                        spareStep = NewCustom.step % stepPerPacket;
                    }

                    // Each packet repeats the key position and step count and carries its own
                    // index, so every packet holds its own position in the sequence.
                    for (int i = 0; i < totalPackets; i++)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0a;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;
                        // Bytes 3-4 hold the packet count and bytes 5-6 this packet's index, low
                        // byte first.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)totalPackets;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(totalPackets >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                        // Tells how many steps the last packet carries.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)spareStep;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(NewCustom.step);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(NewCustom.step >> 8);
                        int validSteps;
                        // Only the last packet can be partly filled.
                        if (i == totalPackets - 1)
                        {
                            validSteps = spareStep;
                        }
                        else
                        {
                            validSteps = stepPerPacket;
                        }
                        for (int j = 0; j < validSteps; j++)
                        {
                            // For example, with stepPerPacket 1, packet 4 carries step 4 at offset
                            // 0, so its bytes go to 12..19.
                            int stepIndex = i * stepPerPacket + j;
                            int stepOffset = j * dataWidth;
                            // The step's running-total delay goes into four bytes, low byte first,
                            // at offsets 12-15 of its slot.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + stepOffset] = (byte)(NewCustom.delay[stepIndex]);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + stepOffset] = (byte)(NewCustom.delay[stepIndex] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + stepOffset] = (byte)(NewCustom.delay[stepIndex] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + stepOffset] = (byte)(NewCustom.delay[stepIndex] >> 24);
                            // Column, row and press/release status go to offsets 17-19 of the
                            // slot; offset 16 is not written.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + stepOffset] = NewCustom.col[stepIndex];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + stepOffset] = NewCustom.row[stepIndex];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + stepOffset] = NewCustom.status[stepIndex];
                        }
                        // Same wait-then-advance order as for the header packet.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }

                    // Redraws the key so it shows the newly assigned sequence.
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else
                {
                    // Nothing was saved, so the level lowered at the start is raised back if it
                    // went below zero.
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                    {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }

        /// <summary>
        /// Turns each row's interval text into the running total up to that row. It writes one
        /// value per row of ProgList, so ProgList must hold the rows of prog.
        /// </summary>
        private void ApplyDelay(ME_Custom prog)
        {
            for (int i = 0; i < ProgList.Count; i++)
            {
                prog.delay[i] = 0;                
                if (i > 0)
                {
                    // Sums the intervals of rows 0..i. For example, intervals 1, 200, 200 give 1,
                    // 201, 401.
                    for (int j = 0; j <= i; j++)
                    {
                        prog.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                }
                else
                {
                    // Row 0 keeps its own interval as its total.
                    prog.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }

        /// <summary>
        /// Returns false when an interval is not a whole number or is outside the uint range, so
        /// Save can stop before writing anything. Earlier rows may already have been changed in
        /// prog.
        /// </summary>
        private bool TryApplyDelay(ME_Custom prog)
        {
            try
            {
                ApplyDelay(prog);
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        /// <summary>
        /// Created once by InitThread and never replaced; it runs the polling loop for the life of
        /// the process.
        /// </summary>
        Thread zptThread;
        /// <summary>
        /// Set while recording so the worker thread runs, and reset when recording stops so it
        /// blocks.
        /// </summary>
        ManualResetEvent recordMre;
        /// <summary>
        /// The event is created before the thread starts, so the thread's first WaitOne never sees
        /// a null field.
        /// </summary>
        private void InitThread()
        {
            recordMre = new ManualResetEvent(false);
            zptThread = new Thread(zptThreadFunc);
            // Highest priority, so the hook FIFOs are drained close to when entries arrive.
            zptThread.Priority = ThreadPriority.Highest;
            zptThread.Start();
        }

        /// <summary>
        /// Set by CLOSE and cleared at recording start, in OPEN, and by the stop branch of
        /// IsRecording.
        /// </summary>
        bool isCancel;

        /// <summary>
        /// Endless polling loop. Each pass blocks until recording is on, takes at most one entry
        /// from each hook FIFO, then sleeps 1 ms.
        /// </summary>
        private void zptThreadFunc()
        {
            while (true)
            {                
                // Blocks here whenever no recording is active.
                recordMre.WaitOne();

                // A local copy, so stopping a recording (which sets this.hook to null) cannot
                // change the reference during the current pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // The FIFO is empty when the read index equals the write index.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if(hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0) // keyboard data
                        {
                             // The entry's wParam is passed as the message and its hwnd field as
                             // the key code.
                             ProcessKeyboardHookMsg(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else // mouse data is skipped
                        {                            
                            
                        }

                        // The entry is consumed whatever its type, and the read index wraps at
                        // hook.MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The click FIFO is read on the same pass, with the same empty test and
                    // wrap-around.
                    if(hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ProcessClickKeyboardHookMsg(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                // Sleeps even when an entry was handled, so the loop takes at most one entry per
                // FIFO each millisecond.
                Thread.Sleep(1);
            }            
        }
    }
}

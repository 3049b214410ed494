/*
 * Edits and records the macro bound to the currently selected key, then writes it to the connected
 * device. PageCmd OPEN clones the key's stored macro into progEdit, fills ProgList with one row
 * per step and starts one worker thread. Setting IsRecording to true creates a fresh progProg and
 * a keyboard Hook, then signals resetEvent so CustomThreadMain drains the hook's keyboard and
 * mouse FIFOs into progProg through HookUpDown_Addstep and MouseClick_Addstep on the UI
 * dispatcher. Stopping turns progProg's cumulative times into per-step gaps for ProgList, or falls
 * back to progEdit when the capture is empty or has unreleased presses. SAVE (UpdateKey) sums the
 * ProgList intervals back into cumulative times, stores the macro on the key and queues one header
 * report plus one report per step in the device's 512-slot send ring.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Threading;

namespace RenraDex.Keyboard.SK61
{
    /// <summary>
    /// Reached through the static Instance; the worker thread, the gate and the hook belong to that
    /// one object.
    /// </summary>
    public class ME_CustomViewModel : Helpers.ViewModelBase
    {
        /// <summary>
        /// Message of the exception ConvertCustomToProgList throws when asked to list a macro with
        /// no steps.
        /// </summary>
        private static readonly string IN_ERR2 = "#" + nameof(IN_ERR2);
        #region Fields

        /// <summary>
        /// Capacity of a freshly recorded macro; at this count the add-step methods stop storing
        /// steps and raise ProgFullTipShow, but they still count presses and releases.
        /// </summary>
        private const ushort V_MAX_KEY_PROG_STEP = 800;
        /// <summary>
        /// Values written to a step's status entry and sent as that step's last payload byte.
        /// </summary>
        private const byte KEY_DOWN = 1;
        private const byte KEY_UP = 0;
        /// <summary>
        /// Standard Win32 keyboard message ids compared with each hook entry's message code; the
        /// SYS variants arrive for Alt combinations and are treated the same as the plain ones.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        /// <summary>
        /// Backing field of Instance; null until the first read or until something assigns it.
        /// </summary>
        private static ME_CustomViewModel instance;
        /// <summary>
        /// Rows shown and edited on the page; ConvertProgListToCustom treats each row's Interval as
        /// the gap before that step.
        /// </summary>
        private ObservableCollection<ME_CustomStep> progList;
        private byte isRoll;
        /// <summary>
        /// Loop gap as shown to the user, excluding the last step's time; OPEN resets it to 200 for
        /// an empty macro.
        /// </summary>
        private uint rollDelay = 200;
        private bool isRightOpen;
        /// <summary>
        /// Text of the single interval APPLY_DELAY copies into every step but the first;
        /// RightMenuOpen resets it to 000.
        /// </summary>
        private string totalDelay = "000";
        private bool isTipShow;
        /// <summary>
        /// Raised when a recorded step is dropped because progProg is full; cleared whenever
        /// recording stops.
        /// </summary>
        private bool progFullTipShow;
        /// <summary>
        /// Set by CLOSE so the next stop of recording discards the capture instead of rebuilding
        /// ProgList; the stop path clears it again.
        /// </summary>
        private bool isEscape;
        private bool isRecording;
        private Helpers.RelayCommand rightMenuOpen;
        /// <summary>
        /// Live keyboard hook while recording, null otherwise; the worker copies it into a local at
        /// the start of each pass.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Clone of the key's stored macro taken on OPEN; edits go here so the key's own record is
        /// untouched until SAVE.
        /// </summary>
        private ME_Custom progEdit;
        /// <summary>
        /// Macro captured by the current or last recording; OPEN sets it to null, and recording
        /// start replaces it.
        /// </summary>
        private ME_Custom progProg;
        private bool isMouseHookStop;
        /// <summary>
        /// Created on the first OPEN and reused by later ones.
        /// </summary>
        private Thread customThread;
        /// <summary>
        /// Gate for the worker: signalled while recording, reset when recording stops, so the
        /// worker blocks in WaitOne between recordings. It is created only in CreateCustomThread,
        /// so recording has to start after OPEN.
        /// </summary>
        private ManualResetEvent resetEvent;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Lazily created shared instance; the setter replaces it, and later reads return whatever
        /// was assigned.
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
        public ObservableCollection<ME_CustomStep> ProgList
        {
            get { return progList; }
            set
            {
                progList = value;
                RaisePropertyChanged(nameof(ProgList));
            }
        }
        public byte IsRoll
        {
            get { return isRoll; }
            set
            {
                isRoll = value;
                // Switching looping on while the gap is 0 forces the gap to 30. Example: IsRoll
                // set to 1 with RollDelay 0 leaves RollDelay at 30.
                if (isRoll == 1 && RollDelay == 0) RollDelay = 30;
                RaisePropertyChanged(nameof(IsRoll));
            }
        }
        public uint RollDelay
        {
            get { return rollDelay; }
            set
            {
                // Stored through Convert.ToUInt16, so any value above 65535 throws
                // OverflowException and the field keeps its old value.
                rollDelay = Convert.ToUInt16(value);
                RaisePropertyChanged(nameof(RollDelay));
            }
        }
        public bool IsRightOpen
        {
            get { return isRightOpen; }
            set
            {
                isRightOpen = value;
                RaisePropertyChanged(nameof(IsRightOpen));
            }
        }
        public String TotalDelay
        {
            get { return totalDelay; }
            set
            {
                totalDelay = value;
                RaisePropertyChanged(nameof(TotalDelay));
            }
        }
        public bool IsTipShow
        {
            get { return isTipShow; }
            set
            {
                isTipShow = value;
                RaisePropertyChanged(nameof(IsTipShow));
            }
        }
        public bool ProgFullTipShow
        {
            get { return progFullTipShow; }
            set
            {
                progFullTipShow = value;
                RaisePropertyChanged(nameof(ProgFullTipShow));
            }
        }
        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                // Acts only on a real change, so assigning the same value again neither restarts
                // nor stops the hook.
                if (isRecording != value)
                {
                    isRecording = value;
                    if (isRecording)
                    {
                        // A new recording starts from an empty list and cleared press flags; the
                        // key's stored macro stays in progEdit as the fallback.
                        if (ProgList.Count > 0) ProgList.Clear();
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // Room for V_MAX_KEY_PROG_STEP steps, filled from index 0 by the add-step
                        // methods.
                        progProg = new ME_Custom(V_MAX_KEY_PROG_STEP);
                        isEscape = false;
                        // HOOK_OP_CMD is sent only when conn_index is not -1 and that connection
                        // has a hidDev; HOOK_ED_CMD on stop is guarded the same way.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();

                        // The hook has to exist before the gate opens, because the worker reads
                        // this field right after WaitOne returns.
                        hook = new Hook(HookMode.KB);
                        resetEvent.Set();
                    }
                    else
                    {

                        // The field is nulled before the gate is reset; the worker holds its own
                        // reference, so a pass already under way finishes on the old hook.
                        if (hook != null)
                        {
                            hook.HookClear();
                            hook = null;
                            resetEvent.Reset();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();

                        // After CLOSE the captured steps are dropped and ProgList is left as it
                        // is.
                        if (!isEscape)
                        {
                            // A capture is kept only if it has steps and every press was released,
                            // meaning downCnt is not above upCnt. Example: down A, down B, up A
                            // gives downCnt 2 and upCnt 1, so the capture is rejected.
                            if (progProg.step > 0 && progProg.downCnt <= progProg.upCnt)
                            {
                                // Runs before the list is built, so the rows receive gaps,
                                // matching how ConvertProgListToCustom later sums the intervals
                                // back into totals.
                                DelayCalculate();
                                ConvertCustomToProgList(progProg);
                                MixEnterViewModel.Instance.ProgFlagInit(progProg);

                            }
                            else
                            {
                                // Otherwise the stored macro is listed again when it has steps;
                                // with none, ProgList stays empty from the start of recording.
                                if (progEdit.step > 0)
                                {
                                    ConvertCustomToProgList(progEdit);
                                    MixEnterViewModel.Instance.ProgFlagInit(progEdit);

                                }
                                // Clears the key-down state left by the rejected or empty capture.
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else isEscape = false;
                        ProgFullTipShow = false;
                    }

                    RaisePropertyChanged(nameof(IsRecording));
                }
            }

        }
        /// <summary>
        /// Hides the tip and runs OPEN, which loads the current key's macro into the page.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            IsTipShow=false;
            PageCmd.Execute("OPEN");
        }

        public Helpers.RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set { rightMenuOpen = value; }
        }

        /// <summary>
        /// The delay panel opens only outside recording and with at least one step listed.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {

            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "000";
                IsRightOpen = true;
            }
        }

        /// <summary>
        /// Setting IsRecording to false first runs the whole stop path (hook removal, device
        /// notice, list rebuild) before the page state is cleared.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;
            if (MixEnterViewModel.Instance.curKey != null)
            {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            // Resets the page so the next OPEN starts with a closed panel, an empty list and
            // looping off.
            if (IsRightOpen) IsRightOpen = false;
            if (ProgList.Count > 0) ProgList.Clear();
            if (IsRoll == 1) IsRoll = 0;
        }
        public bool IsMouseHookStop
        {
            get { return isMouseHookStop; }
            set
            {
                isMouseHookStop = value;
            }
        }
        #endregion Properties

        #region Constructors

        #endregion Constructors

        #region Methods
        /// <summary>
        /// Creates the empty step list and the command; the worker thread and resetEvent are not
        /// created until OPEN.
        /// </summary>
        public ME_CustomViewModel()
        {
            ProgList = new ObservableCollection<ME_CustomStep>();
            
            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
        }
        /// <summary>
        /// The parameter must be a string naming an ME_CustomPageCMD value, matched without regard
        /// to case; any other text makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter,true))
            {
                case ME_CustomPageCMD.OPEN:
                    isEscape = false;
                    // Works on a clone of the selected key's macro, so nothing is stored until
                    // SAVE.
                    progEdit = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum,MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    progProg = null;
                    if (progEdit.step > 0)
                    {
                        for (int i = 0; i < progEdit.step; i++)
                        {
                            // Rows for a stored macro are built with the last argument true,
                            // unlike rows built from a recording.
                            ProgList.Add(new ME_CustomStep(progEdit, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(progEdit);
                        IsRoll = progEdit.isRoll;
                        // UpdateKey stores rollDelay as the loop gap plus the last step's
                        // cumulative time, so this subtracts that time back out. Example: stored
                        // 500 with a last delay of 300 shows 200.
                        if (IsRoll == 1) RollDelay = progEdit.rollDelay-Convert.ToUInt32(progEdit.delay[progEdit.step-1]);

                    }
                    else
                    {
                        // An empty key starts with looping off and the default 200 gap.
                        IsRoll = 0;
                        RollDelay = 200;
                    }
                    // Later OPENs reuse the worker that already exists.
                    if(customThread== null)
                        CreateCustomThread();
                    IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    // Stores the macro on the key and queues it for the device; see UpdateKey.
                    UpdateKey();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    // Marks the next stop of recording as an escape so its capture is discarded.
                    isEscape = true;
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        // The first step is always set to 0 and every later step gets the same
                        // gap. Example: TotalDelay 50 on four steps gives 0, 50, 50, 50.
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
        /// Rebuilds ProgList from a macro whose delays are already per-step gaps. The first delay
        /// is forced to 0 in the macro itself, so the first row starts at once. Callers check step
        /// &gt; 0 first, because an empty macro throws.
        /// </summary>
        private void ConvertCustomToProgList(ME_Custom PROG)
        {
            if (PROG.step > 0)
            {
                PROG.delay[0] = 0;
                if (ProgList.Count > 0) ProgList.Clear();
                for (int i = 0; i < PROG.step; i++)
                {
                    ProgList.Add(new ME_CustomStep(PROG, i,false));

                }
            }
            else throw new Exception(IN_ERR2);
        }
        /// <summary>
        /// Turns running totals into per-step gaps. Walking from the end keeps each subtraction on
        /// a value not yet changed. delay[0] is left as is and is zeroed later. Example:
        /// 0,50,120,300 becomes 0,50,70,180.
        /// </summary>
        private void DelayCalculate()
        {
            for (int i = progProg.step - 1; i > 0; i--)
            {
                progProg.delay[i] -= progProg.delay[i - 1];
            }
        }

        /// <summary>
        /// Turns one keyboard hook entry into a press or release step of progProg. The key code's
        /// low byte looks up the key's position in KeyList.VK_TO_INDEX, EnterDetected may adjust
        /// that position, and keys IsPhyKey rejects are ignored. The work runs synchronously on the
        /// UI dispatcher, so progProg, the meb flags and ProgFullTipShow are changed only on the UI
        /// thread while the worker waits.
        /// </summary>
        private void HookUpDown_Addstep(uint delay,int mcode,int vk,bool IsMouseButton)
        {
            // Masking with 255 keeps the lookup inside the table's first dimension of 256 entries.
            byte index = KeyList.VK_TO_INDEX[vk & 255, 0];
            byte row = KeyList.VK_TO_INDEX[vk & 255, 1];
            KeyList.EnterDetected(vk, ref index, ref row);
            if (KeyList.IsPhyKey(index, row))
            {
                // The table's index value is lowered by one before it indexes meb and is stored in
                // row[]; the table's row value is stored in col[].
                index--;
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                    if (mcode == WM_KEYDOWN || mcode == WM_SYSKEYDOWN)
                    {
                        // A press is recorded only if the key is not already held by keyboard or
                        // mouse, so auto-repeat downs and a second source pressing the same key
                        // add no step.
                        if (!MixEnterViewModel.Instance.meb[row, index].IsKeyDown && !MixEnterViewModel.Instance.meb[row, index].IsMouseDown)
                        {
                            // Counted even when the macro is full, so the balance check on stop
                            // still sees every press.
                            progProg.downCnt++;
                            if (progProg.step < V_MAX_KEY_PROG_STEP)
                            {
                                progProg.delay[progProg.step] = delay;
                                progProg.row[progProg.step] = Convert.ToByte(index);
                                progProg.col[progProg.step] = Convert.ToByte(row);
                                progProg.status[progProg.step] = KEY_DOWN;
                                progProg.step++;
                            }
                            else ProgFullTipShow = true;

                        }
                        // The source flag is set whether or not a step was added.
                        if (IsMouseButton)
                            MixEnterViewModel.Instance.meb[row, index].IsMouseDown = true;
                        else
                            MixEnterViewModel.Instance.meb[row, index].IsKeyDown = true;
                    }
                    else if (mcode == WM_KEYUP || mcode == WM_SYSKEYUP)
                    {
                        // Only the releasing source's flag is cleared; while the other source
                        // still holds the key, no release step is recorded. Example: keyboard
                        // down, mouse down, keyboard up adds nothing, and the later mouse up adds
                        // the single release.
                        if (IsMouseButton)
                        {
                            MixEnterViewModel.Instance.meb[row, index].IsMouseDown = false;
                            if (MixEnterViewModel.Instance.meb[row, index].IsKeyDown)
                                return;
                        }
                        else
                        {
                            MixEnterViewModel.Instance.meb[row, index].IsKeyDown = false;
                            if (MixEnterViewModel.Instance.meb[row, index].IsMouseDown)
                                return;
                        }
                        progProg.upCnt++;
                        if (progProg.step < V_MAX_KEY_PROG_STEP)
                        {
                            progProg.delay[progProg.step] = delay;
                            progProg.row[progProg.step] = Convert.ToByte(index);
                            progProg.col[progProg.step] = Convert.ToByte(row);
                            progProg.status[progProg.step] = KEY_UP;
                            progProg.step++;
                        }
                        else ProgFullTipShow = true;

                    }

                }));
            }


        }
        /// <summary>
        /// Mouse counterpart of HookUpDown_Addstep: state 1 is a press and any other value a
        /// release, meb is indexed [col, row], and the same shared-key rules apply.
        /// </summary>
        private void MouseClick_Addstep(uint delay, byte state, byte row, byte col)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (state == 1)
                {
                    if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown)
                    {
                        progProg.downCnt++;
                        if (progProg.step < V_MAX_KEY_PROG_STEP)
                        {
                            progProg.delay[progProg.step] = delay;
                            progProg.row[progProg.step] = Convert.ToByte(row);
                            progProg.col[progProg.step] = Convert.ToByte(col);
                            progProg.status[progProg.step] = KEY_DOWN;
                            progProg.step++;
                        }
                        else ProgFullTipShow = true;
                    }
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;

                }
                else
                {
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown)
                        return;

                    progProg.upCnt++;
                    if (progProg.step < V_MAX_KEY_PROG_STEP)
                    {
                        progProg.delay[progProg.step] = delay;
                        progProg.row[progProg.step] = Convert.ToByte(row);
                        progProg.col[progProg.step] = Convert.ToByte(col);
                        progProg.status[progProg.step] = KEY_UP;
                        progProg.step++;
                    }
                    else ProgFullTipShow = true;
                }


            }));

        }
        /// <summary>
        /// Stores the edited or recorded macro on the current key and queues it for the connected
        /// device; without a connection it does nothing. It picks progProg when that holds a
        /// balanced capture, otherwise progEdit when it has steps, and in both cases the ProgList
        /// intervals are first summed back into cumulative delays.
        /// </summary>
        private void UpdateKey()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // Lowered before sending; within this method it is raised again only on the path
                // where nothing is sent.
                MainWindowViewModel.Instance.EnabledLevel--;
                ME_Custom progCB = null;
                if (progProg != null && progProg.step > 0 && progProg.downCnt <= progProg.upCnt)
                {
                    ConvertProgListToCustom(progProg);
                    progProg.isRoll = IsRoll;
                    // The gap is kept at least 1 and added to the last step's cumulative time,
                    // even when looping is off. Example: intervals 0, 50, 70 give a last delay of
                    // 120, so RollDelay 200 stores 320.
                    if (RollDelay < 1) RollDelay = 1;
                    progProg.rollDelay = RollDelay + Convert.ToUInt32(progProg.delay[progProg.step - 1]);
                    progCB = progProg;
                }
                else if (progEdit != null && progEdit.step > 0)
                {
                    ConvertProgListToCustom(progEdit);
                    progEdit.isRoll = IsRoll;
                    // For a stored macro, rollDelay is recomputed only while looping is on;
                    // otherwise its previous value is sent.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1) RollDelay = 1;
                        progEdit.rollDelay = RollDelay + Convert.ToUInt32(progEdit.delay[progEdit.step - 1]);
                    }
                    progCB = progEdit;
                }


                if (progCB != null && progCB.step > 0)
                {
                    // The key's record is overwritten: unlocked, mode 5, this macro with isMulti
                    // 1, and the colour settings taken from MixEnterViewModel.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = progCB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = Convert.ToByte(MixEnterViewModel.Instance.CustomColor.Color.R);
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = Convert.ToByte(MixEnterViewModel.Instance.CustomColor.Color.G);
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = Convert.ToByte(MixEnterViewModel.Instance.CustomColor.Color.B);
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = progCB.rollDelay;
                    // Fills the header report in the current write slot; the bytes are set in no
                    // fixed order, and the slot is published only when writeAddr advances below.
                    UInt16 mixKind = MixEnterViewModel.Instance.GetAllStep();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;         // cmd = 0x08  标准键码类型单一修改
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;         // cmd = 0x09   多个宏模式宏组
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)mixKind;           // 宏键码不单一种类数目
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(mixKind >> 8); // 组合键用全键码区分各个键码
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;    // 保留，没有用
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = MixEnterViewModel.Instance.curKeyColNum;  // 将要修改的键的行地址
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = MixEnterViewModel.Instance.curKeyRowNum;  // 将要修改的键的列地址
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked; // 键锁定标志
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode;   // 标准键码模式设定，宏，灯光关掉，系统等
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB;  // 自定义RGB有效标志
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r;    // RGB 亮度
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g;    // RGB 亮度
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b;    // RGB 亮度


                    // Multi-byte fields go low byte first. Example: 300 steps (0x012C) are written
                    // as 0x2C then 0x01.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)progCB.step;           // 宏码规模总大小
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(progCB.step >> 8); // 宏码规模总大小
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = progCB.isRoll;     // 宏码循环标志
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)progCB.rollDelay; // 宏码循环时间
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(progCB.rollDelay >> 8); // 宏码循环时间
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(progCB.rollDelay >> 16); // 宏码循环时间
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(progCB.rollDelay >> 24); // 宏码循环时间

                    // Waits for ring space, then advances writeAddr modulo 512, so the slot is
                    // complete before writeAddr moves past it.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

                    int reportCnt, lastCnt;
                    // Any integer modulo 1 is 0, so this branch is taken for every step count:
                    // reportCnt equals step and lastCnt is 1, putting each step in its own report.
                    // Example: a 3-step macro goes out as reports 0, 1 and 2.
                    if (progCB.step % 1 == 0)
                    {
                        reportCnt = progCB.step / 1;
                        lastCnt = 1;

                    }
                    else
                    {
                        reportCnt = progCB.step / 1 + 1;
                        lastCnt = progCB.step % 1;
                    }

                    // Each report repeats the key position and total step count next to its own
                    // index and the report total.
                    for (int pack_index = 0; pack_index < reportCnt; pack_index++)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;    // cmd = 0x08 标准键码类型单一修改
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0a;    // cmd = 0x0a 苹果各个键详细键码
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0;             // 保留，没有用
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)reportCnt;    // 宏模式不同键码群总数
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(reportCnt >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)pack_index;      // 宏模式不同键码群地址
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(pack_index >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)lastCnt;            // 一个报文里的宏码个数
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = MixEnterViewModel.Instance.curKeyColNum;      // 将要修改的键的行地址
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = MixEnterViewModel.Instance.curKeyRowNum;      // 将要修改的键的列地址
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)progCB.step;                 // 宏码明细宏大小
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(progCB.step >> 8);


                        int lastCnt2;
                        // Only the final report may carry lastCnt steps; with lastCnt 1 every
                        // report carries exactly one.
                        if (pack_index != reportCnt - 1) lastCnt2 = 1; else lastCnt2 = lastCnt;
                        for (int j = 0; j < lastCnt2; j++)
                        {
                            // k is the macro step for this payload position and L its 8-byte
                            // offset; with one step per report, k equals pack_index and L is 0, so
                            // the step lands in bytes 12 to 19.
                            int k = pack_index * 1 + j;
                            int L = j * 8;
                            // The cumulative delay goes out as four bytes, low byte first,
                            // followed by col, row and status at 17 to 19.
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + L] = (byte)progCB.delay[k];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + L] = (byte)(progCB.delay[k] >> 8);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + L] = (byte)(progCB.delay[k] >> 16);
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + L] = (byte)(progCB.delay[k] >> 24);

                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + L] = progCB.col[k];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + L] = progCB.row[k];
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + L] = progCB.status[k];
                        }
                        // Same publish step as for the header: wait for room, then advance and
                        // wrap at 512.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
                    }
                  
                    // Refreshes the key's on-screen state from the updated record.
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else
                {
                    // Nothing is sent, so the decrement is undone, but only while the level is
                    // below 0. Example: 0 drops to -1 and returns to 0; 1 drops to 0 and stays 0.
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
            

        }
        /// <summary>
        /// Turns ProgList's per-step intervals into cumulative delays in prog, the inverse of
        /// DelayCalculate: each delay is the sum of all intervals up to and including its own.
        /// Example: 0, 50, 70, 180 becomes 0, 50, 120, 300. Intervals are parsed with
        /// Convert.ToUInt32, so non-numeric or negative text throws. One delay is written per row,
        /// so prog's arrays have to hold ProgList.Count entries.
        /// </summary>
        private void ConvertProgListToCustom(ME_Custom prog)
        {
            for (int i = 0; i < ProgList.Count; i++)
            {
                prog.delay[i] = 0;
                if (i > 0)
                {
                    // The sum is recomputed from the first row for every step, so earlier results
                    // are not reused.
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
        #endregion Methods


        #region hookproc

        /// <summary>
        /// The gate starts unsignalled, so the new worker blocks until a recording starts; the
        /// worker runs at highest priority.
        /// </summary>
        private void CreateCustomThread()
        {
            resetEvent = new ManualResetEvent(false);
            customThread = new Thread(CustomThreadMain);
            customThread.Priority = ThreadPriority.Highest;
            customThread.Start();
        }
        /// <summary>
        /// Loops without exit: it blocks while the gate is reset, then each pass moves at most one
        /// keyboard entry and one mouse entry from the hook's ring buffers into progProg and sleeps
        /// 1 ms.
        /// </summary>
        private void CustomThreadMain()
        {
            while (true)
            {
                resetEvent.WaitOne();    
                // Read once, so a stop that nulls the field mid-pass does not change the hook used
                // in this pass.
                Hook hook = this.hook;
                if(hook!=null)
                {
                    // The ring holds data while readAddr differs from writeAddr; entries of type 0
                    // are keyboard events, passed with wParam as the message code and hwnd as the
                    // key code.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr) // 键盘处理
                    {

                        if(hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                            HookUpDown_Addstep(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        else
                        {
                            while (true) ;
                        }
                        // Advanced only after the step has been added on the UI thread, wrapping
                        // at hook.MAX_PROG_STEP.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                   
                    // Mouse entries carry the press state and the key's row and col directly, so
                    // no key-code lookup is needed.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr) // 鼠标处理
                        {
                            MouseClick_Addstep(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                            hook.clickKeyboardFIFO.readAddr++;
                            hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }
                    

                }
                // The 1 ms sleep paces the loop while the gate is open, since the ring checks
                // themselves never block.
                Thread.Sleep(1);
            }

        }

        #endregion hookproc 


    }



}

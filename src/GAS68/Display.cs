/*
 * Holds the per-key lighting data for a grid of 15 columns by 5 rows, plus two view models that
 * present it. MixEnter keeps one ME_Key per grid cell, and a key may carry an ME_Custom, which
 * stores a step sequence in four parallel arrays. ME_CustomStep wraps one index of such a sequence
 * and resolves its label through ME_list.keyStr using that step's row and column. AboutViewModel
 * runs two background loops that wait on reset events: the page's open command releases them and
 * unloading blocks them again.
 */
namespace RenraDex.Keyboard.GAS68
{
    /// <summary>
    /// Static label table for the key grid, shared by every ME_CustomStep.
    /// </summary>
    public class ME_list {
        public ME_list() {
        }
        /// <summary>
        /// Laid out as 5 rows by 15 columns and indexed [row, col], the reverse of MixEnter.key.
        /// For example, a step with row 2 and col 13 reads keyStr[2, 13]. Some cells are empty
        /// strings, and Name returns those as they are.
        /// </summary>
        public static readonly string[,] keyStr = new string[,] {
            { ObfuscatorRuntime.HiddenStrings.Get(50684), ObfuscatorRuntime.HiddenStrings.Get(19222), ObfuscatorRuntime.HiddenStrings.Get(1086), ObfuscatorRuntime.HiddenStrings.Get(19228), ObfuscatorRuntime.HiddenStrings.Get(4806), ObfuscatorRuntime.HiddenStrings.Get(6026), ObfuscatorRuntime.HiddenStrings.Get(19234), ObfuscatorRuntime.HiddenStrings.Get(19240), ObfuscatorRuntime.HiddenStrings.Get(19246), ObfuscatorRuntime.HiddenStrings.Get(19252), ObfuscatorRuntime.HiddenStrings.Get(4800), ObfuscatorRuntime.HiddenStrings.Get(3516), ObfuscatorRuntime.HiddenStrings.Get(19258), ObfuscatorRuntime.HiddenStrings.Get(19264), ObfuscatorRuntime.HiddenStrings.Get(19216) },
            { ObfuscatorRuntime.HiddenStrings.Get(19338), ObfuscatorRuntime.HiddenStrings.Get(19348), ObfuscatorRuntime.HiddenStrings.Get(19354), ObfuscatorRuntime.HiddenStrings.Get(19360), ObfuscatorRuntime.HiddenStrings.Get(19366), ObfuscatorRuntime.HiddenStrings.Get(19372), ObfuscatorRuntime.HiddenStrings.Get(19378), ObfuscatorRuntime.HiddenStrings.Get(19384), ObfuscatorRuntime.HiddenStrings.Get(19390), ObfuscatorRuntime.HiddenStrings.Get(19396), ObfuscatorRuntime.HiddenStrings.Get(19402), ObfuscatorRuntime.HiddenStrings.Get(19408), ObfuscatorRuntime.HiddenStrings.Get(19414), ObfuscatorRuntime.HiddenStrings.Get(19420), ObfuscatorRuntime.HiddenStrings.Get(19158) },
            { ObfuscatorRuntime.HiddenStrings.Get(19496), ObfuscatorRuntime.HiddenStrings.Get(19508), ObfuscatorRuntime.HiddenStrings.Get(19514), ObfuscatorRuntime.HiddenStrings.Get(19520), ObfuscatorRuntime.HiddenStrings.Get(19526), ObfuscatorRuntime.HiddenStrings.Get(19532), ObfuscatorRuntime.HiddenStrings.Get(19538), ObfuscatorRuntime.HiddenStrings.Get(19544), ObfuscatorRuntime.HiddenStrings.Get(19550), ObfuscatorRuntime.HiddenStrings.Get(19556), ObfuscatorRuntime.HiddenStrings.Get(19562), ObfuscatorRuntime.HiddenStrings.Get(19568), "", ObfuscatorRuntime.HiddenStrings.Get(19574), ObfuscatorRuntime.HiddenStrings.Get(50600) },
            { ObfuscatorRuntime.HiddenStrings.Get(19642), "", ObfuscatorRuntime.HiddenStrings.Get(19660), ObfuscatorRuntime.HiddenStrings.Get(19666), ObfuscatorRuntime.HiddenStrings.Get(19672), ObfuscatorRuntime.HiddenStrings.Get(19678), ObfuscatorRuntime.HiddenStrings.Get(19684), ObfuscatorRuntime.HiddenStrings.Get(19690), ObfuscatorRuntime.HiddenStrings.Get(19696), ObfuscatorRuntime.HiddenStrings.Get(19702), ObfuscatorRuntime.HiddenStrings.Get(17728), ObfuscatorRuntime.HiddenStrings.Get(19708), ObfuscatorRuntime.HiddenStrings.Get(19732), ObfuscatorRuntime.HiddenStrings.Get(19714), ObfuscatorRuntime.HiddenStrings.Get(50616) },
            { ObfuscatorRuntime.HiddenStrings.Get(19800), ObfuscatorRuntime.HiddenStrings.Get(19816), ObfuscatorRuntime.HiddenStrings.Get(19830), "", "", "", ObfuscatorRuntime.HiddenStrings.Get(19844), "", "", ObfuscatorRuntime.HiddenStrings.Get(19858), ObfuscatorRuntime.HiddenStrings.Get(19888), ObfuscatorRuntime.HiddenStrings.Get(19872), ObfuscatorRuntime.HiddenStrings.Get(19896), ObfuscatorRuntime.HiddenStrings.Get(19902), ObfuscatorRuntime.HiddenStrings.Get(19908) }
        };
    }
    public class ME_Normal {
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
    }
    /// <summary>
    /// One key's step sequence. Index i of delay, col, row and status together describes step i, so
    /// the four arrays must stay the same length.
    /// </summary>
    [System.Serializable]
    public class ME_Custom {
        public const int MAX_STEP = 800;
        public byte isMulti;
        public byte isRoll;
        /// <summary>
        /// Step count; Clone copies the arrays only when this is above zero.
        /// </summary>
        public ushort step;
        public uint[] delay;
        public byte[] col;
        public byte[] row;
        public byte[] status;
        public uint rollDelay;
        public int upCnt;
        public int downCnt;
        /// <summary>
        /// Allocates all four arrays at the given length, with every element zero. It does not
        /// assign the step field itself.
        /// </summary>
        public ME_Custom(ushort step) {
            this.delay = new uint[step];
            this.col = new byte[step];
            this.row = new byte[step];
            this.status = new byte[step];
        }
        /// <summary>
        /// Leaves all arrays null; Clone relies on this and fills them only when there are steps.
        /// </summary>
        public ME_Custom() {
        }
        /// <summary>
        /// Builds a copy that shares no arrays with the source, so later edits to either one do not
        /// affect the other.
        /// </summary>
        public ME_Custom Clone () {
            ME_Custom copy = new ME_Custom();
            copy.isMulti = this.isMulti;
            copy.isRoll = this.isRoll;
            copy.rollDelay = this.rollDelay;
            copy.step = this.step;
            // With step 0 the copy's arrays stay null, so this avoids cloning arrays the source
            // may never have allocated.
            if (this.step > 0) {
                // Array.Clone gives a new array, and since the elements are value types the copy
                // is fully independent.
                copy.delay = (uint[])this.delay.Clone();
                copy.col = (byte[])this.col.Clone();
                copy.row = (byte[])this.row.Clone();
                copy.status = (byte[])this.status.Clone();
            }
            return copy;
        }
    }
    /// <summary>
    /// Settings for one grid cell; custom is null until something assigns it.
    /// </summary>
    [System.Serializable]
    public class ME_Key {
        public byte locked;
        public byte mode;
        byte reserved2;
        byte reserved1;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom;
    }
    /// <summary>
    /// Whole-board effect state: the entire* fields plus one ME_Key per cell.
    /// </summary>
    [System.Serializable]
    public class MixEnter {
        public uint allStep;
        public byte entireMode;
        public byte entireCustomRGB;
        public byte entireR;
        public byte entireG;
        public byte entireB;
        /// <summary>
        /// Indexed [col, row] with col 0–14 and row 0–4; keyStr uses the opposite order.
        /// </summary>
        public ME_Key[,] key;
        public MixEnter() {
            // Every cell is filled at construction, so code reading key[col, row] gets a non-null
            // ME_Key, although its custom may still be null.
            this.key = new ME_Key[15, 5];
            for (int col = 0; col < 15; col++) {
                for (int row = 0; row < 5; row++) {
                    this.key[col, row] = new ME_Key();
                }
            }
        }
    }
}
namespace RenraDex.Keyboard.GAS68
{
    /// <summary>
    /// Read-only view of one step of an ME_Custom. Name and Status read the shared arrays on every
    /// access, so they follow later changes to those arrays, while Interval is captured once at
    /// construction.
    /// </summary>
    public class ME_CustomStep : System.ComponentModel.INotifyPropertyChanged {
        int step;
        ME_Custom custom;
        int curStep;
        string interval;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// curstep must be a valid index into pk's arrays, or the delay lookups throw.
        /// </summary>
        public ME_CustomStep(ME_Custom pk, int curstep, bool isSumDelay) {
            this.custom = pk;
            this.curStep = curstep;
            // Step is one-based, so index 0 shows as 1. Its setter raises no change notification.
            Step = this.curStep + 1;
            // With isSumDelay, delay holds running totals and the interval is the difference from
            // the previous step. For example, delays {100, 250, 400} at curstep 2 give 400 − 250 =
            // 150. The first step, or any step without isSumDelay, shows its raw delay.
            if (isSumDelay && curstep > 0) {
                Interval = (pk.delay[curstep] - pk.delay[curstep - 1]).ToString();
            } else {
                Interval = pk.delay[curstep].ToString();
            }
        }
        public int Step {
            get {
                return step;
            }
            set {
                step = value;
            }
        }
        /// <summary>
        /// Looks up the label by this step's row and col. A row above 4 or a col above 14 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string Name {
            get {
                return ME_list.keyStr[custom.row[curStep], custom.col[curStep]];
            }
        }
        /// <summary>
        /// A status byte of 1 selects the first text; every other value selects the second.
        /// </summary>
        public string Status {
            get {
                if (custom.status[curStep] == 1) {
                    return ObfuscatorRuntime.HiddenStrings.Get(20174);
                }
                return ObfuscatorRuntime.HiddenStrings.Get(20184);
            }
        }
        /// <summary>
        /// The setter raises PropertyChanged, so bound views refresh when the text changes.
        /// </summary>
        public string Interval {
            get {
                return interval;
            }
            set {
                interval = value;
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20198));
            }
        }
    }
}
namespace RenraDex.Keyboard.GAS68
{
    /// <summary>
    /// A single instance is created lazily through Instance. The worker threads are created at most
    /// once each and then paused or resumed through their events.
    /// </summary>
    public class AboutViewModel : Helpers.ViewModelBase {
        static AboutViewModel instance;
        /// <summary>
        /// Starts unset, so a worker thread blocks at WaitOne until OPEN sets the event.
        /// </summary>
        System.Threading.ManualResetEvent batLevelEvent = new System.Threading.ManualResetEvent(false);
        System.Threading.ManualResetEvent groupNumEvent = new System.Threading.ManualResetEvent(false);
        System.Threading.Thread batLevelThread;
        System.Threading.Thread groupNumThread;
        uint groupNum;
        uint groupNum2;
        uint groupNum3;
        uint qqNum;
        bool isNaviEnabled = true;
        string batLevel = "";
        public AboutViewModel() { }
        /// <summary>
        /// The setter lets callers replace the shared instance; the getter makes a new one only
        /// while it is null.
        /// </summary>
        public static AboutViewModel Instance {
            get {
                if (instance == null) {
                    instance = new AboutViewModel();
                }
                return instance;
            }
            set {
                instance = value;
            }
        }
        public bool IsNaviEnabled {
            get {
                return isNaviEnabled;
            }
            set {
                isNaviEnabled = value;
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20416));
            }
        }
        public string Bat_Level {
            get {
                return batLevel;
            }
            set {
                batLevel = value;
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20446));
            }
        }
        public uint Group_Num {
            get {
                return groupNum;
            }
            set {
                groupNum = value;
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(16812));
            }
        }
        public uint Group_Num2 {
            get {
                return groupNum2;
            }
            set {
                groupNum2 = value;
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(16834));
            }
        }
        public uint Group_Num3 {
            get {
                return groupNum3;
            }
            set {
                groupNum3 = value;
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(16858));
            }
        }
        public uint QQ_Num {
            get {
                return qqNum;
            }
            set {
                qqNum = value;
                OnPropertyChanged(ObfuscatorRuntime.HiddenStrings.Get(20468));
            }
        }
        public override void LoadedCmd_Execute(object parameter) {
            PageCmd.Execute(ObfuscatorRuntime.HiddenStrings.Get(16800));
        }
        /// <summary>
        /// Resetting the events makes each loop block at its next WaitOne. The threads keep
        /// existing, and a later OPEN resumes them instead of starting new ones.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter) {
            groupNumEvent.Reset();
            batLevelEvent.Reset();
            if (CurPage != null) {
                CurPage = null;
            }
            base.UnloadedCmd_Execute(parameter);
        }
        public override bool PageCmd_CanExecute(object parameter) {
            return true;
        }
        /// <summary>
        /// The parameter must be a string naming an AboutPageCmd member, matched without regard to
        /// case. A non-string throws InvalidCastException, null throws ArgumentNullException, and
        /// an unknown name throws ArgumentException.
        /// </summary>
        public override void PageCmd_Execute(object parameter) {
            switch ((AboutPageCmd)System.Enum.Parse(typeof(AboutPageCmd), (string)parameter, true)) {
            case AboutPageCmd.OPEN:
                // The null checks ensure each thread is started only once, even though OPEN can
                // run on every page load.
                if (batLevelThread == null) {
                    BatLevelInit();
                }
                batLevelEvent.Set();
                if (groupNumThread == null) {
                    GroupNumInit();
                }
                groupNumEvent.Set();
                IsEnabled = true;
                break;
            case AboutPageCmd.COPY_ID:
                // Puts the connected device's G24ID from NavigationViewModel onto the clipboard.
                System.Windows.Clipboard.SetDataObject(NavigationViewModel.Instance.G24ID);
                break;
            }
        }
        /// <summary>
        /// IsBackground lets the process exit while this thread is still looping.
        /// </summary>
        public void BatLevelInit() {
            batLevelThread = new System.Threading.Thread(new System.Threading.ThreadStart(BatLevelLoop));
            batLevelThread.Priority = System.Threading.ThreadPriority.Lowest;
            batLevelThread.IsBackground = true;
            batLevelThread.Start();
        }
        void GroupNumInit() {
            groupNumThread = new System.Threading.Thread(new System.Threading.ThreadStart(GroupNumLoop));
            groupNumThread.Priority = System.Threading.ThreadPriority.Lowest;
            groupNumThread.IsBackground = true;
            groupNumThread.Start();
        }
        /// <summary>
        /// While its event is set, this loop runs every 1500 ms; when the event is reset, it blocks
        /// before the next pass.
        /// </summary>
        void BatLevelLoop() {
            while (true) {
                batLevelEvent.WaitOne();
                NavigationViewModel nav = NavigationViewModel.Instance;
                var idx = nav.conn_index;
                // A conn_index of -1 means there is no connection, and the pass only sleeps.
                if (idx != -1) {
                    // Writes a two-byte entry into the send buffer's slot at writeAddr, then
                    // advances writeAddr.
                    nav.fastConnList[idx].hidDev.sendBuf.data[nav.fastConnList[idx].hidDev.sendBuf.writeAddr, 0] = 8;
                    nav.fastConnList[idx].hidDev.sendBuf.data[nav.fastConnList[idx].hidDev.sendBuf.writeAddr, 1] = 177;
                    nav.fastConnList[idx].hidDev.sendBuf.writeAddr++;
                    // This keeps writeAddr in 0–511 by wrapping: 511 becomes 512, which becomes 0.
                    nav.fastConnList[idx].hidDev.sendBuf.writeAddr %= 512;
                }
                System.Threading.Thread.Sleep(1500);
            }
        }
        /// <summary>
        /// While its event is set, this loop runs every 123 ms and writes fixed values into the
        /// three Group_Num properties.
        /// </summary>
        void GroupNumLoop() {
            while (true) {
                groupNumEvent.WaitOne();
                // Assigning only when the value differs means PropertyChanged fires once on the
                // first pass, and again only if some other code has changed the value, which the
                // next pass then restores.
                if (Group_Num != 233721336u) {
                    Group_Num = 233721336u;
                }
                if (Group_Num2 != 100378802u) {
                    Group_Num2 = 100378802u;
                }
                if (Group_Num3 != 976205790u) {
                    Group_Num3 = 976205790u;
                }
                System.Threading.Thread.Sleep(123);
            }
        }
    }
}

/*
 * Records keyboard and mouse actions into a macro for the selected key, lets the user edit step
 * intervals and roll settings, then stores the result on the key table and sends it to the
 * connected HID device. Setting IsRecording to true clears the list, starts a Hook and opens a
 * gate for a background thread. That thread drains the hook's FIFOs and appends down and up steps
 * to recordProgTemp on the UI dispatcher. Setting IsRecording to false stops the hook, turns the
 * recorded times into gaps and fills ProgList. The SAVE page command rebuilds cumulative delays
 * from ProgList, stores the macro on the key and sends it through SendProgData.
 */
using System;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Threading;
using RenraDex.Keyboard.MC65;

namespace RenraDex.Keyboard.MC65 {
    /// <summary>
    /// 自定义宏编辑 ViewModel
    /// </summary>
    public class ME_CustomViewModel : Helpers.ViewModelBase {
        #region Public Property
        /// <summary>
        /// Created on the first read of Instance. The setter can replace it, and the getter then
        /// returns the assigned object.
        /// </summary>
        private static ME_CustomViewModel instance = null;
        public static ME_CustomViewModel Instance {
            get {
                if (instance == null) {
                    instance = new ME_CustomViewModel();
                }
                return instance;
            }
            set {
                instance = value;
            }
        }

        /// <summary>
        /// Starts with an empty step list and binds RightMenuOpen to RightMenuOpen_Execute. The
        /// hook thread is not created here; it is created by the first OPEN page command.
        /// </summary>
        public ME_CustomViewModel() {
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
        }

        private ObservableCollection<ME_CustomStep> progList;
        public ObservableCollection<ME_CustomStep> ProgList {
            get {
                return progList;
            }
            set {
                progList = value;
                OnPropertyChanged("ProgList");
            }
        }
        /// <summary>
        /// Roll flag. The code in this class only treats the value 1 as enabled.
        /// </summary>
        private byte isRoll;
        public byte IsRoll {
            get {
                return isRoll;
            }
            set {
                isRoll = value;
                // Turning roll on while the pause is zero sets the pause to 30. A nonzero pause,
                // such as the default 200, is kept.
                if (isRoll == 1 && rollDelay == 0) {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }
        /// <summary>
        /// Pause added after the last step when rolling. OPEN restores the default of 200 for an
        /// empty macro.
        /// </summary>
        private uint rollDelay = 200;
        public uint RollDelay {
            get {
                return rollDelay;
            }
            set {
                // Stored through Convert.ToUInt16, so a value above 65535 throws OverflowException
                // and the field keeps its old value, even though the property type is uint.
                rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }
        private bool isRightOpen = false;
        public bool IsRightOpen {
            get {
                return isRightOpen;
            }
            set {
                isRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }
        /// <summary>
        /// Interval text that APPLY_DELAY copies into every step after the first.
        /// RightMenuOpen_Execute resets it to "0" each time the menu opens.
        /// </summary>
        private string totalDelay = "0";
        public string TotalDelay {
            get {
                return totalDelay;
            }
            set {
                totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }
        private bool isTipShow = false;
        public bool IsTipShow {
            get {
                return isTipShow;
            }
            set {
                isTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }
        /// <summary>
        /// Raised by either ProgAdd overload when a step arrives after the 800-step buffer is full.
        /// It is cleared when recording stops.
        /// </summary>
        private bool progFullTipShow = false;
        public bool ProgFullTipShow {
            get {
                return progFullTipShow;
            }
            set {
                progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }
        private bool isRecording = false;
        public bool IsRecording {
            get {
                return isRecording;
            }
            set {
                // Only a real change does anything, so assigning the current value again neither
                // restarts nor stops the hook.
                if (isRecording != value) {
                    isRecording = value;
                    if (isRecording) {//开始录制
                        // When recording starts, the old list is dropped and key-down marks are
                        // cleared. A fresh buffer is made before the hook exists, so new events
                        // cannot land in the previous buffer.
                        if (ProgList.Count > 0) {
                            ProgList.Clear();
                        }
                        //回滚无用的按键Down标记
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // The size 800 matches the step limit that both ProgAdd overloads check
                        // before writing.
                        recordProgTemp = new ME_Custom(800);
                        isNormalExitRecord = false;
                        // The device is told only when a connection is selected and it has an HID
                        // object. The same check guards HOOK_ED_CMD on stop.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null) { 
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook must exist before hookLoop is set, because ScanThread reads
                        // this.hook after each wake and skips the work while it is null.
                        hook = new Hook(HookMode.KB);
                        hookLoop.Set();
                    }
                    else {//停止录制
                        if (hook != null) {
                            // Clearing the hook and resetting hookLoop parks ScanThread in WaitOne
                            // until the next recording starts.
                            hook.HookClear();
                            hook = null;
                            hookLoop.Reset();
                        }
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null) {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }
                        // isNormalExitRecord is true only after the CLOSE command. In that case
                        // the recording is dropped without touching ProgList, and the flag is
                        // reset in the else branch.
                        if (!isNormalExitRecord) {//正常退出
                            // A recording is kept only if it has steps and no press is left
                            // without a release. For example, 3 downs and 3 ups is kept, while 3
                            // downs and 2 ups goes to the else branch.
                            if (recordProgTemp.step > 0 && recordProgTemp.downCnt <= recordProgTemp.upCnt) {
                                // RightShift must run before PrintProgList so that the list shows
                                // gaps between steps, not absolute times.
                                RightShift();
                                PrintProgList(recordProgTemp);
                                MixEnterViewModel.Instance.ProgFlagInit(recordProgTemp);
                            }
                            else { //快速连续录入有问题,自动恢复上次录入数据
                                // Otherwise the macro loaded by OPEN is shown again if it has
                                // steps. All key-down marks are then cleared so the next recording
                                // starts from released keys.
                                if (progTemp.step > 0) {
                                    PrintProgList(progTemp);
                                    MixEnterViewModel.Instance.ProgFlagInit(progTemp);
                                }
                                //按键按下状态复位
                                MixEnterViewModel.Instance.KeyDownClear();
                            }
                        }
                        else {
                            isNormalExitRecord = false;
                        }
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }
        /// <summary>
        /// Hides the tip and runs the OPEN page command, so loading the page reloads the current
        /// key's macro into the list.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter) {
            IsTipShow = false;
            this.PageCmd.Execute("OPEN");
        }

        private Helpers.RelayCommand rightMenuOpen;
        public Helpers.RelayCommand RightMenuOpen {
            get {
                return rightMenuOpen;
            }
            set {
                rightMenuOpen = value;
            }
        }
        public void RightMenuOpen_Execute(object parameter) {
            // The interval menu opens only when no recording is running and there is at least one
            // step to apply a delay to.
            if (!IsRecording && ProgList.Count>0) {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }

        public override void UnloadedCmd_Execute(object parameter) {
            // Leaving the page stops any recording first, which may run the stop logic above. It
            // then deselects and redraws the current key and resets the list, the menu and the
            // roll flag.
            IsRecording = false;
            if (MixEnterViewModel.Instance.curKey != null) {
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if (IsRightOpen) {
                IsRightOpen = false;
            }
            if (ProgList.Count > 0) {
                ProgList.Clear();
            }
            if (IsRoll == 1) {
                IsRoll = 0;
            }
        }

        /// <summary>
        /// Set when recording starts and set to null when it stops. ScanThread takes events from
        /// this hook's FIFOs.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Clone of the key's stored macro, made by OPEN. It is used when there is no valid
        /// recording.
        /// </summary>
        private ME_Custom progTemp;
        /// <summary>
        /// Buffer filled during recording. It is null after OPEN until a recording starts.
        /// </summary>
        private ME_Custom recordProgTemp;
        private bool isNormalExitRecord = false;
        /// <summary>
        /// Created once by InitThread. Later OPEN commands see that it is not null and reuse the
        /// same thread.
        /// </summary>
        private Thread LoopThread;
        private ManualResetEvent hookLoop;
        //录入MouseMove命令标记
        private bool isMouseHookStop = false;
        #endregion
        #region 编辑通道初始化
        public bool IsMouseHookStop {
            get {
                return isMouseHookStop;
            }
            set {
                isMouseHookStop = value;
            }
        }
        public override void PageCmd_Execute(object parameter) {
            // Parses the string parameter into ME_CustomPageCMD, ignoring case. A string that
            // names no member makes Enum.Parse throw ArgumentException.
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true)) {
                case ME_CustomPageCMD.OPEN:
                    // Stops any recording first, so OPEN never leaves a hook running while it
                    // reloads the list.
                    IsRecording = false;
                    isNormalExitRecord = false;
                    // Works on a clone, so edits made before SAVE do not change the key's stored
                    // macro.
                    progTemp = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    recordProgTemp = null;
                    if (progTemp.step > 0) {
                        // Items are appended here without clearing ProgList; UnloadedCmd_Execute
                        // is what empties it between visits.
                        for (int i = 0; i < progTemp.step; i++) {
                            ProgList.Add(new ME_CustomStep(progTemp, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(progTemp);
                        IsRoll = progTemp.isRoll;
                        if (IsRoll == 1) {
                            // The stored rollDelay includes the last step's cumulative delay (see
                            // ProgPrepare), so that delay is subtracted again here. For example, a
                            // stored 700 with a last delay of 500 shows a pause of 200.
                            RollDelay = progTemp.rollDelay - Convert.ToUInt32(progTemp.delay[progTemp.step - 1]);
                        }
                    }
                    else {
                        // An empty macro turns roll off and restores the pause to its default of
                        // 200.
                        IsRoll = 0;
                        RollDelay = 200;
                    }
                    //准备线程
                    if (LoopThread == null) {
                        InitThread();
                    }
                    IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    // ProgPrepare chooses between the recording and the loaded macro, then stores
                    // the chosen one and sends it.
                    ProgPrepare();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    // Marks that the next stop of recording should drop what was recorded instead
                    // of showing it.
                    isNormalExitRecord = true;
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:
                    if (ProgList.Count > 0) {
                        // The first interval is forced to 0 and every later step gets TotalDelay.
                        // With TotalDelay "50" and four steps, the intervals become 0,50,50,50,
                        // and saving turns them into delays of 0,50,100,150.
                        ProgList[0].Interval = "0";// 从第二个指令-与上一指令的间隔
                        for (int a = 1; a < ProgList.Count; a++) {
                            ProgList[a].Interval = TotalDelay;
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
        /// 录制按键列表输出
        /// </summary>
        /// <param name="prog"></param>
        private void PrintProgList(ME_Custom prog) {
            // Sets the first delay to 0 on the given macro object itself, then rebuilds ProgList
            // from it. Here ME_CustomStep gets false, while OPEN passes true.
            if (prog.step > 0) {
                prog.delay[0] = 0;//第一个延时固定为零
                if (ProgList.Count > 0) {
                    ProgList.Clear();
                }
                for (int i = 0; i < prog.step; i++) {
                    ProgList.Add(new ME_CustomStep(prog, i, false));
                }
            }
            else {
                // An empty macro is an error here; both callers check that step is above 0 before
                // calling.
                throw new Exception("recordProgTemp是空的");
            }
        }
        /// <summary>
        /// 从起始移位-让录入自定义宏与物理按键动作重叠一次
        /// 因为在V1.66版最先录入是物理按键动作
        /// </summary>
        private void RightShift() {
            //delay从最后一个到第三个
            for (int a = recordProgTemp.step - 1; a > 0; a--) {
                // Turns the recorded times into gaps from the previous step, starting at index 1;
                // delay[0] is left as it is. The loop runs from the end backwards
                // so each subtraction still reads the unchanged previous value. Example:
                // 0,50,120,300 becomes 0,50,70,180.
                recordProgTemp.delay[a] = recordProgTemp.delay[a] - recordProgTemp.delay[a - 1];
            }
        }
        /// <summary>
        /// 从Down到Up过程是一按一松，录制称之为一步
        /// 6KRO键盘模式,hook键盘监听到按键按下:0x100;当再次监听到当前按键按下时,过滤掉了
        /// 刚编辑完成粘贴-只要按键被按下,无论MouseEvke有无数据
        /// 按键被按下以后再按下鼠标-只要释放Mouse
        /// </summary>
        /// <param name="delay"></param>
        /// <param name="mode"></param>
        /// <param name="vkCode"></param>
        /// <param name="isMouse">0:Keyboard添加;1:Mouse添加</param>
        private void ProgAdd(uint delay, int mode, int vkCode, bool isMouse) {
            // Only the low byte of vkCode indexes VK_TO_INDEX, and codes past its rows are
            // ignored. For example, 0x1A5 uses row 0xA5.
            if ((vkCode & 0x000000FF) < KeyList.VK_TO_INDEX.GetLength(0)) {
                byte row = KeyList.VK_TO_INDEX[(vkCode & 0x000000FF), 0];
                byte col = KeyList.VK_TO_INDEX[(vkCode & 0x000000FF), 1];
                // EnterDetected can change row and col through ref before IsPhyKey checks them.
                KeyList.EnterDetected(vkCode, ref row, ref col);
                if (KeyList.IsPhyKey(row, col)) {
                    // row is reduced by one after the IsPhyKey check. Both meb and the recorded
                    // step use the reduced value.
                    row = (byte)(row - 1);
                    // All updates to the buffer and to meb run on the UI dispatcher through
                    // Invoke. The hook thread blocks until they finish, so updates from the two
                    // ProgAdd overloads never interleave.
                    Application.Current.Dispatcher.Invoke(new Action(delegate {
                        if (mode == 0x0100 || mode == 0x0104) {//按下
                            // A press is recorded only when the key is not already held by
                            // keyboard or mouse, so repeated presses of a held key add nothing.
                            // downCnt still rises when the 800-step buffer is full.
                            if (!MixEnterViewModel.Instance.meb[col, row].IsKeyDown && !MixEnterViewModel.Instance.meb[col, row].IsMouseDown) {
                                recordProgTemp.downCnt++;
                                if (recordProgTemp.step < 800) {
                                    recordProgTemp.delay[recordProgTemp.step] = delay;
                                    recordProgTemp.row[recordProgTemp.step] = row;
                                    recordProgTemp.col[recordProgTemp.step] = col;
                                    recordProgTemp.status[recordProgTemp.step] = (byte)1;
                                    recordProgTemp.step++;
                                }
                                else {
                                    ProgFullTipShow = true;
                                }
                            }
                            // The held mark is set on every press, repeated or not. The keyboard
                            // and mouse marks are kept separately, so a key held by both needs
                            // both releases.
                            if (isMouse) {
                                MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                            }
                            else {
                                MixEnterViewModel.Instance.meb[col, row].IsKeyDown = true;
                            }
                        }
                        else if (mode == 0x0101 || mode == 0x0105) {//按键慢慢释放-产生多个Key Up事件
                            // A release clears only its own source's mark. If the other source
                            // still holds the key, no up step is recorded.
                            if (isMouse) {
                                MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                                if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown) {
                                    return;
                                }
                            }
                            else {
                                MixEnterViewModel.Instance.meb[col, row].IsKeyDown = false;
                                if (MixEnterViewModel.Instance.meb[col, row].IsMouseDown) {
                                    return;
                                }
                            }
                            // upCnt counts only releases that end a hold, so it pairs with downCnt
                            // for the check made when recording stops.
                            recordProgTemp.upCnt++;
                            if (recordProgTemp.step < 800) {
                                //CTR / ALT / SHIFT / WIN键复位
                                recordProgTemp.delay[recordProgTemp.step] = delay;
                                recordProgTemp.row[recordProgTemp.step] = row;
                                recordProgTemp.col[recordProgTemp.step] = col;
                                recordProgTemp.status[recordProgTemp.step] = (byte)0;
                                recordProgTemp.step++;
                            }
                            else {
                                ProgFullTipShow = true;
                            }
                        }
                    }));
                }
            }
        }
        /// <summary>
        /// 鼠标录入
        /// </summary>
        /// <param name="delay"></param>
        /// <param name="status">1:down;0:up</param>
        /// <param name="phyRow"></param>
        /// <param name="phyCol"></param>
        private void ProgAdd(uint delay, byte status, byte phyRow, byte phyCol) {
            // Follows the same rules as the keyboard overload, but takes the position directly and
            // always uses the mouse mark. A status of 1 is a press; any other value is a release.
            Application.Current.Dispatcher.Invoke(new Action(delegate {
                if (status == 1) {//按下
                    if (!MixEnterViewModel.Instance.meb[phyCol, phyRow].IsKeyDown && !MixEnterViewModel.Instance.meb[phyCol, phyRow].IsMouseDown) {
                        recordProgTemp.downCnt++;
                        if (recordProgTemp.step < 800) {
                            recordProgTemp.delay[recordProgTemp.step] = delay;
                            recordProgTemp.row[recordProgTemp.step] = phyRow;
                            recordProgTemp.col[recordProgTemp.step] = phyCol;
                            recordProgTemp.status[recordProgTemp.step] = (byte)1;
                            recordProgTemp.step++;
                        }
                        else {
                            ProgFullTipShow = true;
                        }
                    }
                    MixEnterViewModel.Instance.meb[phyCol, phyRow].IsMouseDown = true;
                }
                else {//按键结束
                    MixEnterViewModel.Instance.meb[phyCol, phyRow].IsMouseDown = false;
                    if (MixEnterViewModel.Instance.meb[phyCol, phyRow].IsKeyDown) {
                        return;
                    }
                    recordProgTemp.upCnt++;
                    if (recordProgTemp.step < 800) {
                        //Mouse复位
                        recordProgTemp.delay[recordProgTemp.step] = delay;
                        recordProgTemp.row[recordProgTemp.step] = phyRow;
                        recordProgTemp.col[recordProgTemp.step] = phyCol;
                        recordProgTemp.status[recordProgTemp.step] = (byte)0;
                        recordProgTemp.step++;
                    }
                    else {
                        ProgFullTipShow = true;
                    }
                }
            }));
        }
        /// <summary>
        /// USB通信命令1+2
        /// </summary>
        /// <param name="prog_key"></param>
        /// <param name="phy_row"></param>
        /// <param name="phy_col"></param>
        /// <param name="prog_cmd"></param>
        public void SendProgData(ME_Custom prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd) {
            // Writes one header report, then the step reports. Each report is built in place at
            // writeAddr, then WaitSendBufRoom runs and writeAddr moves on, wrapping at 512.
            ushort progLen = MixEnterViewModel.Instance.GetAllStep();
            #region 宏命令报文1
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//默认这样写
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x09;//分段式
            // The 16-bit count from GetAllStep is written low byte first at offsets 3 and 4. For
            // example, 300 gives 0x2C, then 0x01.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)((progLen >> 0x00) & 0xFF);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((progLen >> 0x08) & 0xFF);//默认这样写
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            // Offsets 5 and 6 carry the column and then the row, although the parameters arrive as
            // row and then column.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].isCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].b;
            // The step count is little-endian at offsets 18 and 19. rollDelay is four
            // little-endian bytes at offsets 14 to 17; for example, 700 gives 0xBC, 0x02, 0, 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)((uint)prog_key.step);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)((uint)prog_key.step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = prog_key.isRoll;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)prog_key.rollDelay;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(prog_key.rollDelay >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(prog_key.rollDelay >> 16);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(prog_key.rollDelay >> 24);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            // Advancing and then wrapping at 512 keeps writeAddr inside the send ring.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            #endregion
            #region 宏命令报文2
            int importN, importR;
            // Any integer modulo 1 is 0, so importN equals step and importR is 1. Each report
            // therefore carries exactly one step; a five-step macro gives five reports numbered 0
            // to 4.
            if (prog_key.step % 1 == 0) {
                importN = prog_key.step / 1;
                importR = 1;
            }
            else {
                importN = prog_key.step / 1 + 1;
                importR = prog_key.step % 1;
            }
            for (int i = 0; i < importN; i++) {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;//默认这样写
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0A;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                // Each step report repeats the report count, its own index, the key position and
                // the total step count. All 16-bit values go low byte first.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)importN;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(importN >> 8);//默认这样写
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)importR;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);
                int seg;
                // Only the last report uses importR. With one step per report, both values are 1.
                if (i != importN - 1) {
                    seg = 1;
                }
                else {
                    seg = importR;
                }
                for (int j = 0; j < seg; j++) {
                    // index_seg maps report i and slot j to a step. Each slot takes 8 bytes from
                    // offset 12: a 32-bit delay, then column, row and status at slot offsets 5 to
                    // 7, with slot offset 4 left unwritten.
                    int index_seg = i * 1 + j;
                    int seg_step = j * 8;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + seg_step] = (byte)prog_key.delay[index_seg];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + seg_step] = (byte)(prog_key.delay[index_seg] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + seg_step] = (byte)(prog_key.delay[index_seg] >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + seg_step] = (byte)(prog_key.delay[index_seg] >> 24);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + seg_step] = prog_key.col[index_seg];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + seg_step] = prog_key.row[index_seg];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + seg_step] = prog_key.status[index_seg];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            #endregion
        }
        #endregion
        #region ProgPrepare-录制键盘映射
        private void ProgPrepare() {
            // Does nothing unless a connection is selected and it has an HID object.
            if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null) {
                // EnabledLevel is lowered on entry. It is raised again only in the else branch
                // when nothing is sent, and only while it is below zero.
                MainWindowViewModel.Instance.EnabledLevel--;
                ME_Custom prog = null;
                // A valid recording takes priority over the loaded macro. It needs steps and no
                // unreleased press, which is the same test used when recording stops.
                if (recordProgTemp != null && recordProgTemp.step > 0 && recordProgTemp.downCnt <= recordProgTemp.upCnt) {//模式：REC
                    // The delays are rebuilt from the list intervals, so edits made in ProgList
                    // reach the buffer that is sent.
                    TotalDelay_Diff(recordProgTemp);//每个按键动作间隔为:增量模式
                    recordProgTemp.isRoll = IsRoll;
                    // A pause of 0 is raised to 1, then added to the last cumulative delay. For
                    // example, a pause of 0 with a last delay of 400 gives a rollDelay of 401.
                    if (RollDelay < 1)
                        RollDelay = 1;
                    recordProgTemp.rollDelay = RollDelay + Convert.ToUInt32(recordProgTemp.delay[recordProgTemp.step - 1]);
                    prog = recordProgTemp;
                }
                else if (progTemp != null && progTemp.step > 0) {//模式：DELAY、SPEED
                    TotalDelay_Diff(progTemp);
                    progTemp.isRoll = IsRoll;
                    // Here rollDelay is updated only when roll is on, while the recording branch
                    // above sets it either way.
                    if (IsRoll == 1) {
                        if (RollDelay < 1)
                            RollDelay = 1;
                        progTemp.rollDelay = RollDelay + Convert.ToUInt32(progTemp.delay[progTemp.step - 1]);
                    }
                    prog = progTemp;
                }
                // Nothing is written or sent unless a macro with steps was chosen, so saving an
                // empty editor leaves the key unchanged.
                if (prog != null && prog.step > 0) {//避免清空宏数据
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = 5;//以宏为模式
                    // The chosen buffer object itself is stored on the key, not a copy. The next
                    // OPEN works on a clone of it.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = prog;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 1;
                    // The colour flag and the R, G and B values of CustomColor are copied onto the
                    // key, so the header report sends them.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    //宏命令启用时,才允许启用滚动宏
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = prog.rollDelay;
                    // The row is passed before the column to match SendProgData's parameter order.
                    SendProgData(prog, MixEnterViewModel.Instance.curKeyRowNum, MixEnterViewModel.Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET);
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                }
                else {//EnableLevel回退放最前面
                    if (MainWindowViewModel.Instance.EnabledLevel < 0) {
                        MainWindowViewModel.Instance.EnabledLevel++;
                    }
                }
            }
        }

        private void TotalDelay_Diff(ME_Custom prog) {
            // Rebuilds the cumulative delays: delay[a] is the sum of the intervals from 0 through
            // a. For intervals 0,50,70 this gives 0,50,120. Only indexes below ProgList.Count are
            // written. Text that is not a number makes Convert.ToUInt32 throw FormatException.
            for (int a = 0; a < ProgList.Count; a++) {
                prog.delay[a] = 0;
                if (a > 0) {
                    for (int b = 0; b <= a; b++) {
                        prog.delay[a] += Convert.ToUInt32(ProgList[b].Interval);
                    }
                }
                else {
                    prog.delay[a] = Convert.ToUInt32(ProgList[a].Interval);
                }
            }
        }
        #endregion
        #region 键盘Hook线程

        private void InitThread() {
            // The gate starts closed, so the new thread blocks in WaitOne until a recording sets
            // hookLoop.
            hookLoop = new ManualResetEvent(false);
            LoopThread = new Thread(ScanThread);
            LoopThread.Priority = ThreadPriority.Highest;
            LoopThread.Start();
        }

        /// <summary>
        /// Each pass handles at most one keyboard event and one mouse event, then sleeps 1 ms.
        /// </summary>
        private void ScanThread() {
            while (true) {
                //主要用于录制宏命令与实时读取下位机,控制线程是否进入循环
                hookLoop.WaitOne();
                // Takes a local copy so that a stop which sets this.hook to null during the pass
                // does not affect the pass already running.
                Hook hook = this.hook;
                if (hook != null) {
                    // The FIFO is empty when readAddr equals writeAddr. For type 0 entries, wParam
                    // is passed as the mode and hwnd as the key code.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr) {//键盘事件处理
                        if(hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0) {
                            ProgAdd(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, 
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, 
                                hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd,
                                false);
                        }
                        else {
                            while(true) {
                                //对混合数据包数据不兼容
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        // The read index wraps at hook.MAX_PROG_STEP, so it must match the size of
                        // the FIFO's data array.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr) {//鼠标事件处理
                        // Mouse entries already carry state, row and column, so they go to the
                        // position-based ProgAdd overload.
                        ProgAdd(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, 
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, 
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                                hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                }
                Thread.Sleep(1);
            }
        }
        #endregion
    }
}

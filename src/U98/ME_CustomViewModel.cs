/*
 * Records a keyboard and mouse macro for the selected key, lets the user edit its step intervals,
 * and writes the result into the key table and the connected device's send ring. Starting a
 * recording installs a Hook and signals a worker thread, which drains the hook's two ring buffers
 * and, on the UI dispatcher, appends down and up steps to RecordProg. Stopping turns RecordProg's
 * times-since-start into gaps and shows them in ProgList; saving sums the gaps back into
 * times-since-start, copies the macro into the key table and packs it into packets. OPEN must run
 * before any recording, because it creates the worker thread and the event that starting a
 * recording signals.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
namespace RenraDex.Keyboard.U98
{
    /// <summary>
    /// Holds two macros at once: EditProg, a clone of the selected key's stored macro, and
    /// RecordProg, the one being captured. ProgList shows whichever was loaded last, and OpSave
    /// picks between them.
    /// </summary>
    public class ME_CustomViewModel : Helpers.ViewModelBase
    {
        #region 序列化对象
        private static ME_CustomViewModel _serialHelper;

        /// <summary>
        /// Created on the first read if nothing has been assigned yet; the setter replaces the
        /// shared instance, and later reads return the replacement.
        /// </summary>
        public static ME_CustomViewModel Instance {
            get {
                if (_serialHelper == null)
                    _serialHelper = new ME_CustomViewModel();
                return _serialHelper;
            }
            set {
                _serialHelper = value;
            }
        }
        #endregion
        /// <summary>
        /// Non-null only while recording. The worker thread copies it into a local at the start of
        /// each pass, so nulling it here stops later passes without the field changing under the
        /// pass already running.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Taken as a clone on OPEN, so edits do not reach the stored key until OpSave writes a
        /// macro back. It is shown again when a recording ends with nothing usable.
        /// </summary>
        private ME_Custom EditProg;
        /// <summary>
        /// Replaced with a fresh 800-step macro each time recording starts, and set to null on OPEN
        /// so that OpSave falls back to EditProg until something is recorded.
        /// </summary>
        private ME_Custom RecordProg;
        /// <summary>
        /// Set by CLOSE so that the stop which follows skips loading the recording; the stop path
        /// clears it again once it has been used.
        /// </summary>
        private bool IsRecordCancel;

        public ME_CustomViewModel() {
            // ProgList must exist before anything else runs, because both the IsRecording setter
            // and the commands read ProgList.Count without a null check.
            ProgList = new ObservableCollection<ME_CustomStep>();
            RightMenuOpen = new Helpers.RelayCommand(RightMenuOpen_Execute);
        }
        private ObservableCollection<ME_CustomStep> _progList;
        public ObservableCollection<ME_CustomStep> ProgList {
            get { return _progList; }
            set {
                _progList = value;
                NotifyPropertyChanged("ProgList");
            }
        }
        /// <summary>
        /// Only the values 0 and 1 are tested anywhere in this class; 1 turns on roll and makes
        /// OpSave store a roll delay.
        /// </summary>
        private byte _isRoll = 0;
        public byte IsRoll {
            get { return _isRoll; }
            set {
                _isRoll = value;
                // Turning roll on while RollDelay is 0 raises it to 30, so an enabled roll never
                // starts with no pause. Example: RollDelay 0, IsRoll set to 1, so RollDelay
                // becomes 30 and raises its own change notice before IsRoll's.
                if (_isRoll == 1 && RollDelay == 0) {
                    RollDelay = 30;
                }
                NotifyPropertyChanged("IsRoll");
            }
        }
        /// <summary>
        /// The default of 200 is the same value OPEN resets to when the key has no macro steps.
        /// </summary>
        private uint _rollDelay = 200;
        public uint RollDelay {
            get { return _rollDelay; }
            set {
                // Convert.ToUInt16 throws OverflowException for values above 65535, so the stored
                // pause stays within 0..65535 even though the property is a uint. Example: 70000
                // throws and the field keeps its old value.
                _rollDelay = Convert.ToUInt16(value);
                NotifyPropertyChanged("RollDelay");
            }
        }
        private bool _isRightOpen = false;
        public bool IsRightOpen {
            get { return _isRightOpen; }
            set {
                _isRightOpen = value;
                NotifyPropertyChanged("IsRightOpen");
            }
        }
        /// <summary>
        /// Kept as a string because it is copied straight into each step's Interval text; it is
        /// reset to "0" every time the right-click menu opens.
        /// </summary>
        private string _totalDelay = "0";
        public string TotalDelay {
            get { return _totalDelay; }
            set {
                _totalDelay = value;
                NotifyPropertyChanged("TotalDelay");
            }
        }

        private bool _isTipShow = false;
        public bool IsTipShow {
            get { return _isTipShow; }
            set {
                _isTipShow = value;
                NotifyPropertyChanged("IsTipShow");
            }
        }


        /// <summary>
        /// Raised by either SetKeyDown overload when a step arrives after the 800-step limit, and
        /// lowered when recording stops.
        /// </summary>
        private bool _progFullTipShow = false;
        public bool ProgFullTipShow {
            get { return _progFullTipShow; }
            set {
                _progFullTipShow = value;
                NotifyPropertyChanged("ProgFullTipShow");
            }
        }
        private Boolean _isRecording = false;
        public Boolean IsRecording {
            get {
                return _isRecording;
            }

            set {
                // Acts only on a real change, so setting the same value twice neither installs a
                // second hook nor reloads the list a second time.
                if (_isRecording != value) {
                    _isRecording = value;
                    if (_isRecording) {
                        // The start path runs in a fixed order: clear the list and flags, create
                        // RecordProg, install the hook, then signal the worker. RecordProg must
                        // exist before eventRecord.Set, because the worker writes straight into
                        // it.
                        if (ProgList.Count > 0)
                            ProgList.Clear();
                        MixEnterViewModel.Instance.ProgFlagClear();
                        // The 800 here matches the step < 800 checks in both SetKeyDown overloads;
                        // steps beyond it are dropped and only raise ProgFullTipShow.
                        RecordProg = new ME_Custom(800);
                        IsRecordCancel = false;

                        /*关闭当前电脑的托盘快捷键*/
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        // Installed before the event is set, so the worker never finds the event
                        // signalled with the hook field still null from an earlier stop.
                        hook = new Hook(HookMode.KB);
                        // eventRecord is only created by Init, which OPEN calls, so starting a
                        // recording before any OPEN throws NullReferenceException here.
                        eventRecord.Set();
                    } else {
                        /*消除键盘HOOK*/
                        if (hook != null) {
                            // The hook is removed before the device command below runs, so key
                            // presses stop reaching the recording before the connected device's
                            // shortcut handling is restored.
                            hook.HookClear();
                            hook = null;
                            // Reset sits inside the null check, so a stop with no hook installed
                            // leaves the event as it was; while reset, the worker thread blocks in
                            // WaitOne.
                            eventRecord.Reset();
                        }
                        /*打开当前电脑的托盘快捷键*/
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        /*如果录制正常*/
                        if ((!IsRecordCancel)) {
                            /*延时数据重新计算:总的延时=当前的延时+前n-1个延时之和*/
                            if ((RecordProg.step > 0) && (RecordProg.downCnt <= RecordProg.upCnt)) {
                                // The gap conversion must come before LoadProgList, because the
                                // list items are built from whatever the delay array holds at that
                                // moment.
                                ProgDelayReCalc();
                                LoadProgList(RecordProg);
                                MixEnterViewModel.Instance.ProgFlagInit(RecordProg);
                            } else {
                                /*显示前面所加载的数据*/
                                if (EditProg.step > 0) {
                                    LoadProgList(EditProg);
                                    MixEnterViewModel.Instance.ProgFlagInit(EditProg);
                                }
                                // Clears held-key state only on the discard path; the
                                // kept-recording path does not call it.
                                MixEnterViewModel.Instance.KeyDownClear();

                            }
                        } else {
                            // A cancelled recording is not shown, but RecordProg keeps its steps
                            // until the next OPEN or recording start.
                            IsRecordCancel = false;
                        }
                        ProgFullTipShow = false;
                    }
                    NotifyPropertyChanged("IsRecording");
                }
            }

        }
        /*页面加载命令*/
        public override void LoadedCmd_Execute(object parameter) {
            // Loading the page goes through PageCmd with "OPEN", so every load rebuilds the list
            // and settings from the selected key.
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }

        #region 右键鼠标弹出事件

        public Helpers.RelayCommand RightMenuOpen { get; set; }

        /*执行: 右键鼠标弹出事件*/
        public void RightMenuOpen_Execute(object parameter) {
            // The delay menu opens only when there are steps to change and no recording is
            // running, and each opening starts its value from "0".
            if (!IsRecording && ProgList.Count > 0) {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }
        #endregion
        /*页面卸载命令*/
        public override void UnloadedCmd_Execute(object parameter) {
            // Stopping must come before the list is cleared below, because a stop that is not
            // cancelled reloads ProgList from the recording.
            IsRecording = false;
            //取消之前页面选中的效果
            if (MixEnterViewModel.Instance.curKey != null) {
                // Unselects the key chosen on this page and redraws it at its column and row, so
                // it no longer looks selected after leaving.
                MixEnterViewModel.Instance.curKey.IsSelected = false;
                MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
            }
            if (IsRightOpen)
                IsRightOpen = false;
            if (ProgList.Count > 0)
                ProgList.Clear();
            // Leaving the page always ends with roll off; the next OPEN sets it again from the
            // key's stored macro.
            if (IsRoll == 1)
                IsRoll = 00;
        }

        public bool IsMouseHookStop { get; set; } = false;

        public override void PageCmd_Execute(object parameter) {
            // Parses the command name ignoring case; a name that matches no ME_CustomPageCMD value
            // throws ArgumentException, and a parameter that is not a string throws
            // InvalidCastException.
            switch ((ME_CustomPageCMD)Enum.Parse(typeof(ME_CustomPageCMD), (string)parameter, true)) {
                case ME_CustomPageCMD.OPEN:
                    // Stops any recording first; the stop path still uses the EditProg from the
                    // previous OPEN, because the new clone is only taken below.
                    IsRecording = false;
                    IsRecordCancel = false;
                    EditProg = NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.Clone();
                    RecordProg = null;
                    // OPEN appends to ProgList without clearing it, so it relies on the list
                    // already being empty, as UnloadedCmd leaves it.
                    if (EditProg.step > 0) {
                        for (int i = 0; i < EditProg.step; i++) {
                            ProgList.Add(new ME_CustomStep(EditProg, i, true));
                        }
                        MixEnterViewModel.Instance.ProgFlagInit(EditProg);
                        IsRoll = EditProg.isRoll;
                        // The stored roll delay includes the last step's time since start, which
                        // OpSave adds on save, so it is subtracted here to show just the pause.
                        // Example: last delay 500 and rollDelay 700 give RollDelay 200, and saving
                        // adds the 500 back to make 700.
                        if (IsRoll == 1) RollDelay = EditProg.rollDelay - Convert.ToUInt32(EditProg.delay[EditProg.step - 1]);
                    } else {
                        IsRoll = 0;
                        RollDelay = 200;
                    }
                    // th1 marks that the worker already exists, so later OPENs reuse the one
                    // thread and its event instead of starting another.
                    if (th1 == null) {
                        Init();
                    }
                    IsEnabled = true;
                    break;
                case ME_CustomPageCMD.SAVE:
                    OpSave();
                    break;
                case ME_CustomPageCMD.CLOSE:
                    IsEnabled = false;
                    // Only marks the cancel; the stop that follows, for example the one in
                    // UnloadedCmd, reads it and skips loading the recording.
                    IsRecordCancel = true;
                    break;
                case ME_CustomPageCMD.APPLY_DELAY:             //应用特殊延时
                    if (ProgList.Count > 0) {
                        // The first step always waits 0 and every later step gets the same gap.
                        // Example: TotalDelay "50" with 4 steps gives 0,50,50,50, which
                        // ProgListDelayTrans turns into times since start of 0,50,100,150 on save.
                        ProgList[0].Interval = "0";
                        for (int i = 1; i < ProgList.Count; i++) {
                            ProgList[i].Interval = TotalDelay;
                        }
                    }
                    // Both APPLY_DELAY and CANCEL_DELAY close the menu; only APPLY_DELAY changes
                    // the intervals.
                    IsRightOpen = false;
                    break;
                case ME_CustomPageCMD.CANCEL_DELAY:             //取消特殊延时
                    IsRightOpen = false;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds ProgList from the given macro and sets that macro's own first delay to 0, so
        /// the first step never waits. An empty macro throws, which is why both callers check step
        /// &gt; 0 first.
        /// </summary>
        private void LoadProgList(ME_Custom writeData) {
            if (writeData.step > 0) {
                writeData.delay[0] = 0;
                if (ProgList.Count > 0)
                    ProgList.Clear();
                for (int i = 0; i < writeData.step; i++) {
                    ProgList.Add(new ME_CustomStep(writeData, i, false));
                }
            } else 
                throw new Exception("加载宏失败!");
        }

        /*当前延时合计: 总的延时=当前的延时+前n-1个延时之和*/
        private void ProgDelayReCalc() {
            // Recording stores each delay as time since the start. Walking from the end down turns
            // these into gaps from the step before, and each subtraction still reads an unchanged
            // total. Example: 0,50,120,300 becomes 0,50,70,180. The loop stops before index 0, and
            // LoadProgList then sets index 0 to 0.
            for (int k = RecordProg.step - 1; k > 0; k--) {
                RecordProg.delay[k] -= RecordProg.delay[(k - 1)];
            }
        }

        /*用于录制时当收到键盘键码的时候发送键盘keyDown,keyUp的消息*/
        private void SetKeyDown(uint delay, int nKeyState, int vkCode, bool isMouseHook) {
            // Both come from the key-code table below and may be changed in place by EnterDetected
            // before use.
            byte row, col;
            /*为了触发效果，键盘码转换为定义编码，否则无法触发效果*/
            if ((vkCode & 0xff) < KeyList.VK_TO_INDEX.GetLength(0)) {
                row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                // Passed by reference, so this call can replace the table's position with a
                // different one for the same key code.
                KeyList.EnterDetected(vkCode, ref row, ref col);
                // Only positions that IsPhyKey accepts are recorded; all others are ignored.
                if (KeyList.IsPhyKey(row, col)) {
                    // Invoke runs the block on the UI thread and makes the worker wait for it, so
                    // every write to RecordProg and to the meb flags happens on the same thread as
                    // the IsRecording setter.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => {
                        if ((nKeyState == Hook.WM_KEYDOWN) || (nKeyState == Hook.WM_SYSKEYDOWN)) {
                            // A down is recorded only if neither source already holds the key, so
                            // auto-repeat and a second source add no steps. Example: holding A
                            // sends repeated key-downs, and only the first one becomes a step.
                            if ((!MixEnterViewModel.Instance.meb[col, row].IsKeyDown) && (!MixEnterViewModel.Instance.meb[col, row].IsMouseDown)) {
                                // Counted even when the step limit is reached, so the down/up
                                // balance check on stop still compares whole presses.
                                RecordProg.downCnt++;
                                if (RecordProg.step < 800) {
                                    RecordProg.delay[RecordProg.step] = delay;
                                    RecordProg.row[RecordProg.step] = row;
                                    RecordProg.col[RecordProg.step] = col;
                                    RecordProg.status[RecordProg.step] = 1;
                                    RecordProg.step++;
                                } else
                                    ProgFullTipShow = true;
                            }
                            // The held flag is set for this source whether or not a step was
                            // recorded, so a later repeat from either source is still ignored.
                            if (isMouseHook == true)
                                MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                            else
                                MixEnterViewModel.Instance.meb[col, row].IsKeyDown = true;
                        } else if ((nKeyState == Hook.WM_KEYUP) || (nKeyState == Hook.WM_SYSKEYUP)) {
                            // Each source clears only its own flag, and no up step is recorded
                            // while the other source still holds the key. Example: key held on the
                            // keyboard and clicked with the mouse, then the mouse released, so
                            // IsKeyDown stays true and the up is recorded only on the keyboard
                            // release.
                            if (isMouseHook == true) {
                                MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                                if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown) return;
                            } else {
                                MixEnterViewModel.Instance.meb[col, row].IsKeyDown = false;
                                if (MixEnterViewModel.Instance.meb[col, row].IsMouseDown) return;
                            }

                            RecordProg.upCnt++;
                            if (RecordProg.step < 800) {
                                RecordProg.delay[RecordProg.step] = delay;
                                RecordProg.row[RecordProg.step] = row;
                                RecordProg.col[RecordProg.step] = col;
                                RecordProg.status[RecordProg.step] = 0;
                                RecordProg.step++;
                            } else
                                ProgFullTipShow = true;
                        }

                    });
                }
            }
        }

        /*用于录制时当收到鼠标码的时候发送鼠标down,up的消息*/
        private void SetKeyDown(uint delay, byte state, byte row, byte col) {
            // Does the same as the keyboard overload for a position already given as row and
            // column, always acting as the mouse source; state 1 is a down and any other value is
            // an up.
            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                if (state == 1) {
                    // As with the keyboard, a down is recorded only if the key is not already held
                    // by either source.
                    if ((!MixEnterViewModel.Instance.meb[col, row].IsKeyDown) && (!MixEnterViewModel.Instance.meb[col, row].IsMouseDown)) {
                        RecordProg.downCnt++;
                        if (RecordProg.step < 800) {
                            RecordProg.delay[RecordProg.step] = delay;
                            RecordProg.row[RecordProg.step] = row;
                            RecordProg.col[RecordProg.step] = col;
                            RecordProg.status[RecordProg.step] = 1;
                            RecordProg.step++;
                        } else
                            ProgFullTipShow = true;
                    }
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = true;
                } else {
                    MixEnterViewModel.Instance.meb[col, row].IsMouseDown = false;
                    // Releasing the mouse while the keyboard still holds the key records no up
                    // step and leaves upCnt unchanged.
                    if (MixEnterViewModel.Instance.meb[col, row].IsKeyDown) return;
                    RecordProg.upCnt++;
                    if (RecordProg.step < 800) {
                        RecordProg.delay[RecordProg.step] = delay;
                        RecordProg.row[RecordProg.step] = row;
                        RecordProg.col[RecordProg.step] = col;
                        RecordProg.status[RecordProg.step] = 0;
                        RecordProg.step++;
                    } else
                        ProgFullTipShow = true;
                }
            });
        }

        /*将宏通过FIFO的方式，发出去*/
        public void SendProgData(ME_Custom prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd) {
            // Writes into the ring row at writeAddr, so conn_index must point to a connection with
            // a hidDev; OpSave checks conn_index first. The header packet carries the command,
            // total, key position, lock, mode, colour, roll settings and step count, all
            // little-endian.
            ushort total = MixEnterViewModel.Instance.GetAllStep();
            /*构建发送缓冲区(包头)*/
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 9;
            // Example: a total of 800 is 0x0320, so byte 3 is 0x20 and byte 4 is 0x03.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)total;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(total >> 8);

            /*构建发送缓冲区(数据)*/
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // The key's lock, mode and colour are read from the key table, so OpSave must write
            // them there before calling this method.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].locked;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].mode;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].isCustomRGB;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].r;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].g;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = NavigationViewModel.Instance.mixEnter.key[phy_col, phy_row].b;
            //总步数
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18] = (byte)prog_key.step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19] = (byte)(prog_key.step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = prog_key.isRoll;
            // The four bytes hold rollDelay lowest byte first. Example: 350 is 0x15E, so the bytes
            // are 0x5E, 0x01, 0, 0.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)prog_key.rollDelay;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15] = (byte)(prog_key.rollDelay >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16] = (byte)(prog_key.rollDelay >> 16);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17] = (byte)(prog_key.rollDelay >> 24);

            // Waits for room before moving writeAddr, so the row just filled is only handed on
            // once there is space; writeAddr wraps at 512 rows.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            /*构建发送缓冲区(单元)*/
            //测试发现单次数据发不完
            int total_send_times = 0, total_remainder = 0;
            // Each packet holds step entries. With a value of 1, step count % 1 is always 0, so
            // total_send_times equals the macro's step count and total_remainder is 1. Example: 5
            // steps give 5 packets of one entry each.
            int step = 1;
            if (prog_key.step % step == 0) {
                total_send_times = prog_key.step / step;
                total_remainder = step;
            } else {
                total_send_times = (prog_key.step / step) + 1;
                total_remainder = prog_key.step % step;
            }

            // Every step packet repeats the command, packet count, packet index, key position and
            // step count before its entries.
            for (int i = 0; i < total_send_times; i++) {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 10;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)total_send_times;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(total_send_times >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(i >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)total_remainder;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                int j;
                // Every packet but the last holds step entries and the last holds total_remainder;
                // with a value of 1 both are 1.
                if (i != (total_send_times - 1)) {
                    j = step;
                } else {
                    j = total_remainder;
                }

                for (int k = 0; k < j; k++) {
                    // With one entry per packet k is always 0, so scan_pos equals i, the packet
                    // index, and pos is 0.
                    int scan_pos = i + k;
                    int pos = k * 8;

                    // Each entry takes 8 bytes from offset 12: delay at 12..15 lowest byte first,
                    // then column at 17, row at 18 and status at 19; offset 16 is not written here
                    // and keeps what the ring row already held.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + pos] = (byte)(prog_key.delay[scan_pos]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + pos] = (byte)(prog_key.delay[scan_pos] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14 + pos] = (byte)(prog_key.delay[scan_pos] >> 16);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 15 + pos] = (byte)(prog_key.delay[scan_pos] >> 24);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + pos] = prog_key.col[scan_pos];  
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + pos] = prog_key.row[scan_pos];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + pos] = prog_key.status[scan_pos];
                }

                // Each step packet is committed the same way as the header: wait for room, then
                // advance writeAddr with a wrap at 512.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        private void OpSave() {
            // With no active connection nothing happens, not even the EnabledLevel change.
            if (NavigationViewModel.Instance.conn_index != -1) {
                MainWindowViewModel MWVM = MainWindowViewModel.Instance;
                // Lowered before any work is done; on the success path this method does not raise
                // it again.
                MWVM.EnabledLevel--;

                ME_Custom writeData = null;
                // A recording with steps takes priority over the macro loaded at OPEN, and either
                // one has its delays rebuilt from the edited ProgList.
                if (RecordProg != null && RecordProg.step > 0) {
                    // Writes one delay per list item, so step - 1 on the next lines is only
                    // correct while ProgList holds exactly step items.
                    ProgListDelayTrans(RecordProg);
                    RecordProg.isRoll = IsRoll;
                    // A roll pause is at least 1. Example: last time since start 150 and RollDelay
                    // 200 give a stored rollDelay of 350. Here rollDelay is set even with roll
                    // off, but the EditProg path below sets it only when roll is on.
                    if (RollDelay < 1)
                        RollDelay = 1;
                    RecordProg.rollDelay = RollDelay + Convert.ToUInt32(RecordProg.delay[RecordProg.step - 1]);
                    writeData = RecordProg;
                } else if (EditProg != null && EditProg.step > 0) {
                    ProgListDelayTrans(EditProg);
                    EditProg.isRoll = IsRoll;
                    if (IsRoll == 1) {
                        if (RollDelay < 1)
                            RollDelay = 1;
                        EditProg.rollDelay = RollDelay + Convert.ToUInt32(EditProg.delay[EditProg.step - 1]);
                    }
                    writeData = EditProg;
                }

                // Everything below runs only when there is a macro with steps; otherwise EditProg
                // and the key table stay unchanged.
                if (writeData != null && writeData.step > 0) {
                    // Marks the key unlocked and in custom mode and takes the macro and colour
                    // settings from the page, all before SendProgData, which reads these values
                    // from the key table.
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].locked = 0;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].mode = (byte)ME_MODE.CUSTOM;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom = writeData;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isMulti = 0;
                    //自定义颜色
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].isCustomRGB = MixEnterViewModel.Instance.IsCustomRGB;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].r = MixEnterViewModel.Instance.CustomColor.Color.R;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].g = MixEnterViewModel.Instance.CustomColor.Color.G;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].b = MixEnterViewModel.Instance.CustomColor.Color.B;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.isRoll = IsRoll;
                    NavigationViewModel.Instance.mixEnter.key[MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum].custom.rollDelay = writeData.rollDelay;
                    // Position arguments go in as row then column, matching SendProgData's
                    // phy_row, phy_col order, while the key table is indexed column first.
                    SendProgData(writeData, MixEnterViewModel.Instance.curKeyRowNum, MixEnterViewModel.Instance.curKeyColNum, PROG_CMD.PROG_SINGE_SET);
                    // Redraws the key only after the data has been queued, so its new mode and
                    // colour show on the page.
                    MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                } else {
                    // Raised only while below 0, so a failed save never pushes EnabledLevel above
                    // 0.
                    if (MainWindowViewModel.Instance.EnabledLevel < 0)
                        MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        /*延时数据重新计算:总的延时=当前的延时+前n-1个延时之和*/
        private void ProgListDelayTrans(ME_Custom writeData) {
            // Turns each step's gap back into time since start by summing the intervals up to and
            // including that step, the reverse of ProgDelayReCalc. Example: intervals 0,50,70,180
            // become 0,50,120,300. Convert.ToUInt32 throws FormatException on non-numeric text and
            // OverflowException on negative or too-large values.
            for (int i = 0; i < ProgList.Count; i++) {
                writeData.delay[i] = 0;
                if (i > 0) {
                    for (int j = 0; j <= i; j++) {
                        writeData.delay[i] += Convert.ToUInt32(ProgList[j].Interval);
                    }
                } else {
                    writeData.delay[i] = Convert.ToUInt32(ProgList[i].Interval);
                }
            }
        }

        #region 监听hook的线程可调用事件
        /*监听线程*/
        private  ManualResetEvent eventRecord;            //鼠标键盘录制回调处理
        /// <summary>
        /// Stays null until the first OPEN calls Init, and is never set back to null in this class.
        /// </summary>
        private Thread th1 = null;

        /*鼠标和键盘的hook的处理线程*/
        private void Init() {
            eventRecord = new ManualResetEvent(false);
            // Runs at the highest thread priority so hook entries are taken off their buffers
            // quickly.
            th1 = new Thread(OpThread1) {
                Priority = System.Threading.ThreadPriority.Highest
            };
            th1.Start();
        }

        /*线程中需要用到的HOOK数据*/
        private void OpThread1() {
            // Each pass waits for the recording event, handles at most one keyboard entry and one
            // mouse entry, then sleeps 1 ms, so a burst of input drains over several passes.
            while (true) {
                {
                    /*根据当前的计算机的操作响应，进行消息的传送显示：键盘和鼠标进行处理*/
                    eventRecord.WaitOne();
                    // A local copy, so the hook stays the same object for the whole pass even if
                    // the IsRecording setter nulls the field.
                    Hook hook = this.hook;
                    if (hook != null) {
                        /*处理键盘消息*/
                        if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr) {
                            if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                                SetKeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                            else
                                SetKeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, true);
                            hook.hookFIFO.readAddr++;
                            // Wraps the read index at the hook's MAX_PROG_STEP, the same length
                            // the buffer's write side is assumed to wrap at.
                            hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }
                        /*处理鼠标消息*/
                        if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr) {
                            // clickKeyboardFIFO entries already carry a row and column, so they
                            // skip the key-code lookup and go to the position-based overload.
                            SetKeyDown(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                            hook.clickKeyboardFIFO.readAddr++;
                            hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                        }
                    }
                }
                // The 1 ms sleep keeps the loop from spinning while recording with empty buffers.
                System.Threading.Thread.Sleep(1);
            }
        }
        #endregion
    }
}

/*
 * Records keyboard and mouse input as a macro for one combo-key slot, shows it as an editable step
 * list, and sends the chosen macro to the connected device. Starting a recording creates a Hook
 * and releases a dedicated thread. That thread drains the hook's three ring buffers and turns each
 * entry into a step of ProgStepTotal, changing on-screen state through the dispatcher. When
 * presses and releases balance, stopping converts the recorded times into per-step gaps and
 * rebuilds ProgList. Saving copies the chosen macro into NavigationViewModel.Instance.cbkProg and
 * queues HID records in the device send buffer. The page commands drive the sequence: Open loads
 * the stored macro and may start recording, Save commits it, and Close marks the next stop so that
 * the list is left as it is.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading;
using RenraDex.UserControl;

namespace RenraDex.Keyboard.Mix64
{
    using Helpers;

    /// <summary>
    /// View model for the macro page, shared through the static Instance. Most methods read and
    /// write the selected slot,
    /// NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].
    /// </summary>
    public class CBKProgViewModel : ViewModelBase
    {
        /// <summary>
        /// Public wrapper so code outside the class can raise a change notice for any of these
        /// properties by name.
        /// </summary>
        public void NotifyPropChanged(string name) => OnPropertyChanged(name);
        #region 构造方法
        /// <summary>
        /// Creates the empty ProgList and binds both commands; later members read ProgList without
        /// a null check.
        /// </summary>
        public CBKProgViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }
        #endregion

        #region 字段

        //单例
        private static CBKProgViewModel _Instance = null;
        /// <summary>
        /// Created on first read with the parameterless constructor. The setter lets another
        /// instance replace it, and every later read then returns that one.
        /// </summary>
        public static CBKProgViewModel Instance
        {
            get 
            {
                if (_Instance == null) 
                {
                    _Instance = new CBKProgViewModel();
                }
                return _Instance;
            }
            set { _Instance = value; }
        }

        /// <summary>
        /// Set when recording starts and cleared when it stops. ProgMouseCmd_Execute and the record
        /// thread touch the FIFOs only while it is non-null.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Macro loaded by the Open command: a Clone of the slot's stored macro, or an empty
        /// ProgKey. This field is a ProgKey, even though its name matches the ProgStep row type
        /// used in ProgList.
        /// </summary>
        ProgKey ProgStep = null;
        /// <summary>
        /// Buffer for a new recording, allocated with 360 steps when recording starts and set to
        /// null by Open. Stopping and saving prefer it over ProgStep only when it has steps and
        /// every press has a release (downCnt &lt;= upCnt).
        /// </summary>
        ProgKey ProgStepTotal = null;

        /// <summary>
        /// 程序步骤
        /// </summary>
        ObservableCollection<ProgStep> _ProgList = null;
        /// <summary>
        /// Rows bound to the step list. Replacing the collection raises a change notice, while Add
        /// and Clear rely on the collection's own notifications.
        /// </summary>
        public ObservableCollection<ProgStep> ProgList
        {
            get { return _ProgList; }
            set 
            {
                _ProgList = value; NotifyPropChanged("ProgList");
            }
        }

        bool _IsMouseHookStop = false;
        /// <summary>
        /// Plain flag with no change notice, so bindings are not refreshed when it changes.
        /// </summary>
        public bool IsMouseHookStop
        {
            get { return _IsMouseHookStop; }
            set { _IsMouseHookStop = value; }
        }

        byte _IsRoll = 0;
        /// <summary>
        /// Repeat flag, copied into the macro's isRoll on save and sent in byte 11 of the header
        /// record. Turning it on while RollDelay is 0 sets the delay to 30 first, so enabling
        /// repeat does not leave a zero delay.
        /// </summary>
        public byte IsRoll
        {
            get { return _IsRoll; }
            set 
            { 
                _IsRoll = value;
                if (_IsRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                NotifyPropChanged("IsRoll");
            }
        }

        ushort _RollDelay = 30;
        /// <summary>
        /// Sent as two little-endian bytes, 13 and 14, of the header record. ProgMode_Save raises a
        /// value of 0 to 1 before storing it.
        /// </summary>
        public ushort RollDelay
        {
            get { return _RollDelay; }
            set 
            { 
                _RollDelay = Convert.ToUInt16(value); 
                NotifyPropChanged("RollDelay");
            }
        }


        bool _IsRightOpen = false;
        /// <summary>
        /// 是否右键菜单打开
        /// </summary>
        public bool IsRightOpen
        {
            get { return _IsRightOpen; }
            set 
            { 
                _IsRightOpen = value;
                NotifyPropChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// 总延时，单位ms
        /// </summary>
        String _TotalDelay = "";
        /// <summary>
        /// Text from the delay menu, copied unparsed into the Interval of every step after the
        /// first by APPLY_DELAY. It is emptied each time the menu opens.
        /// </summary>
        public String TotalDelay
        {
            get { return _TotalDelay; }
            set 
            {
                _TotalDelay = value;
                NotifyPropChanged("TotalDelay");
            }
        }

        bool _IsTipShow = false;
        /// <summary>
        /// Reset to false every time the page loads.
        /// </summary>
        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set 
            {
                _IsTipShow = value;
                NotifyPropChanged("IsTipShow");
            }
        }

        bool _ProgFullTipShow = false;
        /// <summary>
        /// Raised when a key step arrives after the 360-step buffer is full; that step is dropped.
        /// Stopping a recording clears the flag.
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set 
            {
                _ProgFullTipShow = value;
                NotifyPropChanged("ProgFullTipShow");
            }
        }
        

        bool _IsRecording = false;
        /// <summary>
        /// Assigning the current value again does nothing, so the start and stop actions run once
        /// per change. Starting clears the list, allocates a fresh 360-step ProgStepTotal, tells
        /// the connected device to begin hooking, creates a keyboard hook and releases the record
        /// thread. Stopping blocks the thread, clears and drops the hook, tells the device to end
        /// hooking, then shows the new recording or falls back to the loaded macro.
        /// </summary>
        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording)
                    {//开始录制

                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }

                        // A new buffer for every take, so steps from an earlier recording never
                        // mix into this one.
                        ProgStepTotal = new ProgKey((ushort)360);
                        // A conn_index of -1 means no connection. The device command is skipped in
                        // that case, and also when the entry has no hidDev.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        hook = new Hook(HookMode.KB);
                        // Releases RecordThreadMethod, which waits on this event. The hook is
                        // assigned just before, so the thread's next pass finds it.
                        RecordEvent.Set();
                    }
                    else
                    {//结束录制
                        if (hook != null)
                        {
                            // Blocks the record thread again before the hook is cleared and
                            // dropped.
                            RecordEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        // After a Close command the list is left unchanged, and the flag is
                        // consumed here.
                        if (!isClose)
                        {
                            // A new recording is used only when it has steps and every press has a
                            // release. Its absolute times are first turned into gaps. Otherwise
                            // the list shows the loaded macro, if that macro has steps.
                            if (ProgStepTotal.step > 0 && ProgStepTotal.downCnt <= ProgStepTotal.upCnt)
                            {
                                ModifyInterval();
                                UpdateProgList(ProgStepTotal);
                            }
                            else if(ProgStep.step > 0)
                            {
                                UpdateProgList(ProgStep);
                            }
                        }
                        else
                        {
                            isClose = false;
                        }

                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    NotifyPropChanged("IsRecording");
                }
            }
        }

        #endregion

        #region 右键菜单
        private RelayCommand _rightMenuOpen = null;
        /// <summary>
        /// 右键菜单打开或关闭指令
        /// </summary>
        public RelayCommand RightMenuOpen
        {
            get { return _rightMenuOpen; }
            set { _rightMenuOpen = value; }
        }
        /// <summary>
        /// Opens the menu only when no recording is running and the list has rows. TotalDelay is
        /// emptied so the field does not show the previous value.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = String.Empty;
                IsRightOpen = true;
            }
        }
        #endregion

        #region 鼠标监听
        private RelayCommand _progMouseCmd = null;
        /// <summary>
        /// 鼠标按键录制指令
        /// </summary>
        public RelayCommand ProgMouseCmd
        {
            get { return _progMouseCmd; }
            set { _progMouseCmd = value; }
        }
        /// <summary>
        /// Queues a click on an on-screen mouse button while a hook exists. The parameter text is
        /// "state,button"; for example "1,2" gives state 1 and button 2. The entry is stored with
        /// type 1 and a delay from hook.progTim. writeAddr advances modulo MAX_PROG_STEP, so the
        /// FIFO wraps. The record thread later hands the entry to ProcessHookDataMouse.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] param = parameter.ToString().Split(',');
                byte state = Convert.ToByte(param[0]);
                byte button = Convert.ToByte(param[1]);
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = button;
                hook.clickMouseFIFO.writeAddr++; hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        #endregion

        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton; the foreach cast
        /// throws for any other child. Each button is stored at its AppCol, which must be 0 to 2 to
        /// fit the three-slot array. Loading then runs the Open page command, which the
        /// case-insensitive parse maps to OPEN.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (mouseButtons == null)
            {
                // Allocated once; later loads overwrite the same slots.
                mouseButtons = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton btn in (parameter as Grid).Children)
            {
                mouseButtons[btn.AppCol] = btn;

            }
            IsTipShow = false;
            PageCmd.Execute("Open");
        }

        public override void UnloadedCmd_Execute(object parameter)
        {
            // Stops any running recording first, so the hook is cleared and the device is told to
            // end hooking. Then the menu, the list and the repeat flag are reset.
            IsRecording = false;
            if (IsRightOpen)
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

        #region 页面指令
        /// <summary>
        /// The string parameter is parsed to ProgModePageCmd with case ignored. A string that
        /// matches no name makes Enum.Parse throw.
        /// </summary>
        public override void PageCmd_Execute(object parameter)
        {
            switch (  (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true) )
            {
                case ProgModePageCmd.OPEN:
                    // If a recording was running, this stop still sees an earlier Close flag and
                    // skips refreshing the list. isClose is cleared afterwards.
                    IsRecording = false;
                    isClose = false;
                    // The stored macro is shown only when the slot is in PROG mode and has steps;
                    // otherwise an empty ProgKey is used.
                    if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG && NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                    {
                        ProgStep = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                    }
                    else
                    {
                        ProgStep = new ProgKey();
                    }
                    // Discards any earlier recording, so Save falls back to ProgStep until a new
                    // recording finishes.
                    ProgStepTotal = null;

                    if (ProgStep != null && ProgStep.step > 0)
                    {
                        UpdateProgList(ProgStep);
                        IsRoll = ProgStep.isRoll;
                        RollDelay = ProgStep.rollDelay;
                    }

                    // The record thread is created once per instance. It waits on RecordEvent
                    // whenever no recording is running.
                    if (RecordThread == null)
                    {
                        InitThread();
                    }
                    IsEnabled = true;
                    // With nothing to show, recording starts immediately.
                    if (ProgList.Count == 0)
                    {
                        IsRecording = true;
                    }
                    
                    break;

                case ProgModePageCmd.SAVE:
                    {
                        ProgMode_Save();
                    }
                    break;

                case ProgModePageCmd.CLOSE:
                    // Disables the page and marks the next stop of recording so that it leaves
                    // ProgList alone.
                    IsEnabled = false;
                    isClose = true;
                    break;

                case ProgModePageCmd.APPLY_DELAY:
                    // The first step gets the fixed interval "4800" and every later step gets
                    // TotalDelay as typed. With an empty list only the menu is closed.
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "4800";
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
        #endregion

        /// <summary>
        /// Turns one hookFIFO entry into a step. The low byte of hwnd indexes KeyList.VK_TO_INDEX;
        /// for example, 0x1A5 uses index 0xA5 when that is inside the table. A row or column of 255
        /// drops the event. The rest runs synchronously on the UI thread through Dispatcher.Invoke,
        /// so the pkb flags change on that thread.
        /// </summary>
        private void ProcessHookData(uint delay, int wParam, int hwnd, bool isMouse)
        {
            byte row, col;
            if ((hwnd & 0xFF) < KeyList.VK_TO_INDEX.GetLength(0) )
            {
                row = KeyList.VK_TO_INDEX[hwnd & 0xFF, 0];
                col = KeyList.VK_TO_INDEX[hwnd & 0xFF, 1];
                if (row != 255 && col != 255)
                {
                    App.Current.Dispatcher.Invoke((Action)delegate                     //Invoke在线程类里修改UI,防止线程干扰UI
                    {
                        if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                        {
                            // EnterDetected can change row and col through ref. The same call is
                            // made on key up so that a release maps to the same cell as its press.
                            KeyList.EnterDetected(hwnd,ref row,ref col);
                            // A press is recorded only if neither the keyboard nor an on-screen
                            // click already holds the cell, so repeated key-down messages from a
                            // held key add no steps. downCnt counts the press even when the buffer
                            // is full.
                            if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                            {
                                ProgStepTotal.downCnt++;
                                if (ProgStepTotal.step < 360)
                                {
                                    ProgStepTotal.interval[ProgStepTotal.step] = delay;
                                    ProgStepTotal.type[ProgStepTotal.step] = (byte)KEY_TYPE.KEY;
                                    ProgStepTotal.keyRow[ProgStepTotal.step] = row;
                                    ProgStepTotal.keyCol[ProgStepTotal.step] = col;
                                    ProgStepTotal.status[ProgStepTotal.step] = (byte)KeyState.DOWN;
                                    ProgStepTotal.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                                 
                            }
                            // Records which source holds the cell, so a release from the other
                            // source does not end the press.
                            if (isMouse) { ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true; }
                            else { ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true; } 
                        }
                        else if (wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                        {
                            KeyList.EnterDetected(hwnd, ref row, ref col);
                            // A release clears only this source's flag. If the other source still
                            // holds the cell, nothing is recorded. Example: a key is held, then
                            // its on-screen button is clicked and released. That gives one
                            // recorded press, and the release is recorded only when the physical
                            // key goes up.
                            if (isMouse) { ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false; if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) { return; } }
                            else { ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false; if (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown) { return; } }
                            // Pairs with downCnt; stopping and saving use a recording only when
                            // downCnt <= upCnt.
                            ProgStepTotal.upCnt++;

                            if (ProgStepTotal.step < 360)
                            {
                                ProgStepTotal.interval[ProgStepTotal.step] = delay;
                                ProgStepTotal.type[ProgStepTotal.step] = (byte)KEY_TYPE.KEY;
                                ProgStepTotal.keyRow[ProgStepTotal.step] = row;
                                ProgStepTotal.keyCol[ProgStepTotal.step] = col;
                                ProgStepTotal.status[ProgStepTotal.step] = (byte)KeyState.UP;
                                ProgStepTotal.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    });
                }
            }
          
        }

        /// <summary>
        /// On-screen mouse buttons, stored by AppCol in LoadedCmd_Execute. ProcessHookDataMouse
        /// highlights the one at index button &gt;&gt; 1.
        /// </summary>
        ProgKeyboardButton[] mouseButtons;

        /// <summary>
        /// 界面按键回调
        /// </summary>
        /// <param name="state">按键状态，1：按下，0：抬起</param>
        /// <param name="row">按键行位置</param>
        /// <param name="col">按键列位置</param>
        private void ProcessHookDataKeyboard(uint delay, byte state, byte row, byte col)
        {
                // Same press bookkeeping as ProcessHookData, except the cell arrives directly as
                // row and col and the hold flag is IsMouseDown. No type entry is written for these
                // steps, so their type slot keeps whatever the ProgKey buffer already holds there.
                App.Current.Dispatcher.Invoke((Action)delegate 
                {
                    if (state == 1)
                    {
                        if (!ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown && !ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                        {
                            ProgStepTotal.downCnt++;
                            if (ProgStepTotal.step < 360)
                            {
                                ProgStepTotal.interval[ProgStepTotal.step] = delay;
                                ProgStepTotal.keyRow[ProgStepTotal.step] = row;
                                ProgStepTotal.keyCol[ProgStepTotal.step] = col;
                                ProgStepTotal.status[ProgStepTotal.step] = (byte)KeyState.DOWN;
                                ProgStepTotal.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                        // Set even when the press was not recorded, so the matching release is
                        // checked against the keyboard flag.
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                    }
                    else 
                    {
                        ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                        if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown) { return; } 
                        ProgStepTotal.upCnt++;
                        if (ProgStepTotal.step < 360)
                        {
                            ProgStepTotal.interval[ProgStepTotal.step] = delay;
                            ProgStepTotal.keyRow[ProgStepTotal.step] = row;
                            ProgStepTotal.keyCol[ProgStepTotal.step] = col;
                            ProgStepTotal.status[ProgStepTotal.step] = (byte)KeyState.UP;
                            ProgStepTotal.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                });
        }

        /// <summary>
        /// 鼠标回调
        /// </summary>
        /// <param name="state">鼠标状态，1：鼠标按下，0：鼠标抬起</param>
        /// <param name="keyButton">鼠标按键按下的键值</param>
        private void ProcessHookDataMouse(uint delay, int state, int keyButton)
        {
            // Mouse events are stored as they come: there is no hold check and no change to
            // downCnt or upCnt. This write runs on the record thread, not through the dispatcher.
            if (ProgStepTotal.step < 360)
            {
                ProgStepTotal.interval[ProgStepTotal.step] = delay;
                ProgStepTotal.type[ProgStepTotal.step] = (byte)KEY_TYPE.MOUSE;
                ProgStepTotal.mouseButton[ProgStepTotal.step] = (byte)keyButton;
                ProgStepTotal.status[ProgStepTotal.step] = (byte)state;
                ProgStepTotal.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            // Only the on-screen highlight goes through the dispatcher. For example, button 3 >> 1
            // highlights mouseButtons[1], so button values must stay below 6 for the three-slot
            // array.
            App.Current.Dispatcher.Invoke((Action)delegate 
            {
                if ((byte)state == 1)
                {
                    mouseButtons[((byte)keyButton) >> 1].IsMouseDown = true;
                }
                else
                {
                    mouseButtons[((byte)keyButton) >> 1].IsMouseDown = false;
                }
            });
        }

        /// <summary>
        /// Rebuilds ProgList with one ProgStep row per step index of prog. Callers check step &gt;
        /// 0 first, because zero steps throws.
        /// </summary>
        private void UpdateProgList(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (ProgList.Count > 0) { ProgList.Clear(); }
                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add( new ProgStep(prog, i));
                }
            }
            else
            {
                throw new Exception("更新步数<0");
            }
        }

        /// <summary>
        /// Turns absolute times into gaps by walking backward, so each subtraction still sees the
        /// previous step's original time. Example: 100, 250, 400 becomes 100, 150, 150; the first
        /// step keeps its absolute value.
        /// </summary>
        private void ModifyInterval()
        {
            for (int k = ProgStepTotal.step - 1; k > 0; k--)
            {
                ProgStepTotal.interval[k] -= ProgStepTotal.interval[k-1];
            }
        }
        /// <summary>
        /// 无线发送宏数据
        /// </summary>
        /// <param name="prog_key"></param>
        /// <param name="index"></param>
        /// <param name="cbk_cmd"></param>
        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            // Queues HID records for one slot in the connected device's sendBuf, a 512-row ring
            // indexed by writeAddr. The order is two trigger records, one header record, then one
            // sequence record per step, with multi-byte fields little-endian.
            // fastConnList[conn_index] is read without checking conn_index; ProgMode_Save calls
            // this only after confirming a connection.
            int total = 0; int count = 0;
            
            // Step count over all slots, as computed by ComboKeyProgViewModel. It goes into bytes
            // 3 and 4 of the first three records; for example, 300 gives 0x2C then 0x01.
            ushort cnt_step = ComboKeyProgViewModel.Instance.UpdateCntStep();
            // Records 1 and 2 (byte 2) carry trig_key entries 0 to 2 and 3 to 4; the i < 5 check
            // stops the second record at entry 4. Each uint fills four bytes starting at 8; for
            // example, entry 4 in record 2 sits at bytes 12 to 15.
            for (int k = 0; k < 2; k++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = ((byte)cnt_step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = ((byte)(cnt_step >> 8));

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(k + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                for (int i = k * 3; i < k * 3 + 3; i++)
                {
                    if (i < 5)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (i - k * 3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[index].trig_key[i];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (i - k * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (i - k * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (i - k * 3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[index].trig_key[i] >> 24);
                    }
                }
                // Each record takes one row, and the index wraps from 511 back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
            // Header record, byte 2 = 3. It carries key_cnt and the slot's is_actived and mode.
            // When the macro has steps it also carries the step count, the repeat flag and the
            // repeat delay.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = ((byte)cnt_step);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = ((byte)(cnt_step >> 8));

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 3;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[index].mode;
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = ((byte)(prog_key.rollDelay));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = ((byte)(prog_key.rollDelay >> 8));
            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            // Dividing by one makes total equal to step and count equal to 1, so each sequence
            // record holds one step. For example, with 3 steps, records i = 0, 1, 2 carry steps 0,
            // 1, 2.
            if (prog_key.step % 1 == 0)
            {
                total = prog_key.step / 1;
                count = 1;
            }
            else
            {
                total = prog_key.step / 1 + 1;
                count = prog_key.step % 1;
            }
            for (int i = 0; i < total; i++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = (byte)HEAD_CMD.MASTER_PROC;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = (byte)MASTER_CMD.CBK_SEQ;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = ((byte)total);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = ((byte)(total >> 8));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = ((byte)(i));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = ((byte)(i >> 8));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = ((byte)count);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (index);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = ((byte)(prog_key.step));
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = ((byte)(prog_key.step >> 8));
                // Only the last record could hold count steps. Here num_loop is 1, so j is 0, num1
                // is i and num2 is 0.
                int num_loop = i != total - 1 ? 1 : count;
                for (int j = 0; j < num_loop; j++)
                {
                    int num1 = i + j;
                    int num2 = j * 8;

                    // Step layout from byte 12: the low two bytes of interval at 12 and 13, type
                    // at 16, then the key column and row at 17 and 18, or the mouse button at 17,
                    // and status at 19.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + num2] = ((byte)prog_key.interval[num1]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + num2] = ((byte)(prog_key.interval[num1] >> 8));
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + num2] = prog_key.type[num1]; 
                    if (prog_key.type[num1] == (byte)KEY_TYPE.KEY)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + num2] = prog_key.keyCol[num1];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + num2] = prog_key.keyRow[num1];
                    }
                    else if (prog_key.type[num1] == (byte)KEY_TYPE.MOUSE)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + num2] = prog_key.mouseButton[num1];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + num2] = prog_key.status[num1];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1; NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        #region 保存CBK宏逻辑
        void ProgMode_Save()
        {
            // Does nothing without a connection. Otherwise EnabledLevel is lowered and a macro is
            // chosen: the new recording if it has steps and balanced presses, else the loaded
            // macro. The choice is tried in the slot. If the total step count then exceeds 360,
            // the old mode and macro are restored and a message is shown. Otherwise the triggers
            // are saved and the data is queued. EnabledLevel is raised again only on cancel, and
            // only while it is negative.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey prog = null;
                if (ProgStepTotal != null && ProgStepTotal.step > 0 && ProgStepTotal.downCnt <= ProgStepTotal.upCnt)
                {
                    ProgStepTotal.isRoll = IsRoll;
                    // A repeat delay below 1 is raised to 1 for a new recording whether or not
                    // repeat is on; for the loaded macro this happens only when repeat is on.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    ProgStepTotal.rollDelay = RollDelay;
                    prog = ProgStepTotal;
                }
                else if (ProgStep != null && ProgStep.step > 0)
                {
                    ProgStep.isRoll = IsRoll;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        ProgStep.rollDelay = RollDelay;
                    }
                    prog = ProgStep;
                }

                bool isCancel = false;

                if (prog != null && prog.step > 0)
                {
                    // Keeps the old mode and macro so the trial assignment can be undone.
                    KEY_MODE oldMode = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode;
                    ProgKey oldProg = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = prog;

                    // UpdateCntStep counts steps with the new macro in place. It is called again
                    // after the rollback so its count matches the restored slot.
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 360)
                    {
                        isCancel = true;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = oldMode;
                        NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = oldProg;
                        ComboKeyProgViewModel.Instance.UpdateCntStep();
                        MessageBox.Show("宏长度太长，配置失败", "提示");
                    }
                    else
                    {
                        // SaveCBKTrig rewrites the slot's triggers, active flag and mode before
                        // SendProgData reads those same fields to build the records.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        SaveCBKTrig();
                        SendProgData(prog, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }
                }
                else
                {
                    isCancel = true;
                }

                if (isCancel)
                {
                    if (MainWindowViewModel.Instance.EnabledLevel < 0) { MainWindowViewModel.Instance.EnabledLevel++; }
                }
            }
        }

        /// <summary>
        /// Copies the trigger keys and mode from CBKTrigViewModel.Instance.cur_cbk into the
        /// selected slot and marks the slot active. The slot's mode therefore ends up as
        /// cur_cbk.mode, even though ProgMode_Save set PROG just before. When a balanced new
        /// recording exists, the slot's macro is replaced with its Clone.
        /// </summary>
        void SaveCBKTrig()
        {
            // Array.Clone gives the slot its own uint array, so later changes to cur_cbk's array
            // do not reach it.
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = 1;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            if (ProgStepTotal != null && ProgStepTotal.step > 0 && ProgStepTotal.downCnt <= ProgStepTotal.upCnt)
            {
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = ProgStepTotal.Clone();
            }
        }
        #endregion
        /// <summary>
        /// Set by the Close command and consumed by the next stop of recording.
        /// </summary>
        bool isClose = false;
        /// <summary>
        /// Reset blocks the record thread and Set releases it; IsRecording switches it.
        /// </summary>
        ManualResetEvent RecordEvent;
        Thread RecordThread;
        /// <summary>
        /// The event starts unsignaled, so the new highest-priority thread blocks until recording
        /// starts.
        /// </summary>
        void InitThread()
        {    
            RecordEvent = new ManualResetEvent(false);
            RecordThread = new Thread(RecordThreadMethod);
            RecordThread.Priority = ThreadPriority.Highest;
            RecordThread.Start();
        }

        /// <summary>
        /// Never returns. Each pass handles at most one entry from each of hookFIFO,
        /// clickKeyboardFIFO and clickMouseFIFO, in that order, advancing readAddr modulo
        /// MAX_PROG_STEP. It sleeps 1 ms only when all three are empty.
        /// </summary>
        void RecordThreadMethod()
        {
            while (true)
            {
                RecordEvent.WaitOne();

                // Reads the field once, so the whole pass works on one Hook even if stopping
                // clears the field in the meantime.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A readAddr equal to writeAddr means the FIFO is empty.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if(hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            ProcessHookData(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true) { }
                        }
                        hook.hookFIFO.readAddr++; hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        ProcessHookDataKeyboard(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row,
                            hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);

                        hook.clickKeyboardFIFO.readAddr++; hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        ProcessHookDataMouse(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay,
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, 
                            hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);

                        hook.clickMouseFIFO.readAddr++; hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // The three FIFOs are checked again after processing, so a pass that handled
                    // anything loops straight back without sleeping.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }

}

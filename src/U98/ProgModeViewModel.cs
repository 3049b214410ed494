/*
 * Records a sequence of key and mouse events for the currently selected physical key, shows it as
 * an editable step list, and sends it to the connected device as that key's program. Opening the
 * page copies the key's stored program into Ss1 and starts one worker thread. Turning IsRecording
 * on creates a fresh 600-step ProgKey in Ss2 and a Hook, then releases the worker through mres.
 * The worker drains three ring buffers, filled by the hook and by on-screen clicks, and appends
 * steps to Ss2, mostly on the UI thread via the dispatcher. Turning recording off pauses the
 * worker, turns time stamps into gaps and fills ProgList; SAVE picks Ss2 or Ss1 and writes it into
 * the HID send buffer one row at a time.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenraDex.Keyboard.U98

{
    /// <summary>
    /// Holds the recording state for one key at a time. Its collaborators are reached through their
    /// static Instance properties, so the key being edited is whatever FullKeyProgViewModel's
    /// curPhyRow and curPhyCol hold when OPEN or SAVE runs.
    /// </summary>
    public class ProgModeViewModel : ViewModelBase
    {
        /// <summary>
        /// The three on-screen mouse buttons, indexed by each button's AppCol as found in the Grid
        /// passed to LoadedCmd_Execute. DispalyProgKeyBoardEvent picks a slot by halving the mouse
        /// row, so only slots 0 to 2 are ever used.
        /// </summary>
        private ProgKeyboardButton[] keyboard;
        /// <summary>
        /// Non-null only while recording. The worker thread copies it into a local each pass, and
        /// ProgMouseCmd_Execute ignores clicks while it is null.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// Copy of the program stored for the selected key, taken on OPEN. It is shown and sent
        /// when no new recording exists.
        /// </summary>
        private ProgKey Ss1;
        /// <summary>
        /// Recording buffer, created with room for 600 steps each time recording starts, and set to
        /// null on OPEN so that SendProg falls back to Ss1. Its intervals hold time stamps until
        /// Press2DelayConvert turns them into gaps.
        /// </summary>
        private ProgKey Ss2;
        /// <summary>
        /// Created by ProgModeTh on the first OPEN and never replaced, so later OPEN calls reuse
        /// the same worker.
        /// </summary>
        private Thread th_key;
        /// <summary>
        /// Gate for the worker: Set when recording starts, Reset when it stops. It only exists
        /// after the first OPEN, so recording must not be switched on before OPEN has run.
        /// </summary>
        private ManualResetEvent mres;
        /// <summary>
        /// Set by the CLOSE command so that the next stop of recording discards the new steps
        /// instead of loading them; that stop clears it again.
        /// </summary>
        private bool is_close = false;

        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }

        private static ProgModeViewModel _instance;
        /// <summary>
        /// Lazily created shared instance; the setter lets other code replace it.
        /// </summary>
        public static ProgModeViewModel Instance
        {
            get { return _instance ?? (_instance = new ProgModeViewModel()); }
            set { _instance = value; }
        }

        private ObservableCollection<ProgStep> _progList;
        /// <summary>
        /// Replacing the whole collection raises a change notification. Clearing or adding to it is
        /// reported by the collection itself.
        /// </summary>
        public ObservableCollection<ProgStep> ProgList
        {
            get { return this._progList; }
            set
            {
                this._progList = value;
                OnPropertyChanged("ProgList");
            }
        }

        private bool _mouseHook = false;
        /// <summary>
        /// Only stores the flag and raises no change notification.
        /// </summary>
        public bool IsMouseHookStop
        {
            get { return this._mouseHook; }
            set
            {
                this._mouseHook = value;
            }
        }

        private byte _isRoll = 0;
        /// <summary>
        /// Setting 1 while RollDelay is 0 restores the default of 30. For example, RollDelay 0
        /// followed by IsRoll = 1 leaves RollDelay at 30. Setting 0 leaves RollDelay untouched.
        /// </summary>
        public byte IsRoll
        {
            get { return this._isRoll; }
            set
            {
                this._isRoll = value;
                if ((this._isRoll == 1) && (this.RollDelay == 0))
                {
                    this.RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }


        private ushort _rollDelay = 30;
        public ushort RollDelay
        {
            get { return this._rollDelay; }
            set
            {
                this._rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }

        private byte _isComboMode = 1;
        public byte IsComboMode
        {
            get { return this._isComboMode; }
            set
            {
                this._isComboMode = value;
                OnPropertyChanged("IsComboMode");
            }
        }

        private bool _isRightOpen = false;
        public bool IsRightOpen
        {
            get { return this._isRightOpen; }
            set
            {
                this._isRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }

        /// <summary>
        /// Free text from the right-hand menu. APPLY_DELAY copies it, unparsed, into the Interval
        /// of every step except the first.
        /// </summary>
        private string _totalDelay = "";
        public string TotalDelay
        {
            get { return this._totalDelay; }
            set
            {
                this._totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        private bool _isTipShow = false;
        public bool IsTipShow
        {
            get { return this._isTipShow; }
            set
            {
                this._isTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }

        private bool _progFullTipShow = false;
        /// <summary>
        /// Raised when a recording reaches the 600-step limit, and cleared on every stop of
        /// recording.
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return this._progFullTipShow; }
            set
            {
                this._progFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }

        private bool _isRecording = false;
        /// <summary>
        /// The setter drives the whole record cycle. It does nothing when the value does not
        /// change, so setting false while already false, as OPEN does, has no effect.
        /// </summary>
        public bool IsRecording
        {
            get { return this._isRecording; }
            set
            {
                if (this._isRecording != value)
                {
                    this._isRecording = value;
                    if (this._isRecording == true)
                    {
                       
                        // Starting discards the visible list and the step flags of the previous
                        // program before the new buffer is created.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }

                        
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        // Each start replaces Ss2, so the steps of an unsaved earlier recording
                        // are lost.
                        Ss2 = new ProgKey(600);

                        // Sends HOOK_OP_CMD to the device, but only when a connection is selected
                        // and its HID device exists.
                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)) 
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        }
                        // The hook must exist before mres is set, because the worker reads
                        // this.hook right after its wait returns and skips the pass while it is
                        // null.
                        hook = new Hook(HookMode.KB);
                        
                        // Key Hook
                        mres.Set();
                    }
                    else
                    {
                        
                        // The worker is paused first, then the hook is cleared and dropped.
                        // Because the worker took a local copy of the field, a pass already
                        // running finishes with the old hook.
                        if (hook != null)
                        {
                            mres.Reset();
                            hook.HookClear();
                            hook = null;
                        }

                        
                        // Sends HOOK_ED_CMD under the same connection check used at start.
                        if ((NavigationViewModel.Instance.conn_index != -1) && (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null))
                        {
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        }

                        
                        if (!is_close)
                        {
                            // The new recording is kept only if it has steps and every recorded
                            // press has a matching release (downCnt <= upCnt). For example,
                            // stopping while one key is still held gives 3 downs against 2 ups, so
                            // the stored program in Ss1 is shown again instead. Mouse-button steps
                            // change neither counter.
                            if ((Ss2.step > 0) && (Ss2.downCnt <= Ss2.upCnt))
                            {
                                // Intervals must become gaps before LoadProg runs, because the
                                // list is built from Ss2 and SendProg later sends Ss2's arrays as
                                // they are.
                                Press2DelayConvert();
                                LoadProg(Ss2);

                                
                                FullKeyProgViewModel.Instance.ProgFlagInit(Ss2);
                            }
                            else if (Ss1.step > 0)
                            {
                                // Falling back to Ss1 restores the list that was shown before
                                // recording started.
                                LoadProg(Ss1);

                                
                                FullKeyProgViewModel.Instance.ProgFlagInit(Ss1);
                            }
                        }
                        else
                        {
                            // After a CLOSE the new steps are dropped, and the flag is cleared so
                            // the next stop behaves normally again.
                            is_close = false;
                        }

                        //清空临时按键
                        FullKeyProgViewModel.Instance.KeyDownClear();

                        // Cleared on every stop so that the full-buffer tip does not carry over to
                        // the next recording.
                        ProgFullTipShow = false;
                    }

                    OnPropertyChanged("IsRecording");
                }
            }
        }


        private RelayCommand _rightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get
            {
                return _rightMenuOpen;
            }

            set
            {
                _rightMenuOpen = value;
            }
        }

        /// <summary>
        /// Opens the delay menu only when not recording and the list has steps, starting with an
        /// empty delay text.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if ((!IsRecording) && (ProgList.Count > 0))
            {
                TotalDelay = "";
                IsRightOpen = true;
            }
        }

        private RelayCommand _progMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get
            {
                return _progMouseCmd;
            }

            set
            {
                _progMouseCmd = value;
            }
        }

        /// <summary>
        /// Expects the parameter as the text "state,row"; for example, "1,2" gives state 1 and row
        /// 2. It queues a type-1 entry in clickMouseFIFO, which the worker later turns into a step
        /// through DispalyProgKeyBoardEvent. Clicks made while no hook exists are dropped.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                String[] vals = parameter.ToString().Split(',');
                byte state = Convert.ToByte(vals[0]);
                byte row = Convert.ToByte(vals[1]);

                
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                // The delay is read from the hook's progTim when the click is queued, not when the
                // worker handles it. Press2DelayConvert later treats it like every other step's
                // value.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr++;
                // The write index wraps at MAX_PROG_STEP. The worker treats the ring as empty when
                // its read index equals this write index.
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }

        /// <summary>
        /// Collects the on-screen mouse buttons from the page's Grid, then runs the OPEN page
        /// command. The foreach casts every child of the Grid to ProgKeyboardButton.
        /// </summary>
        public override void LoadedCmd_Execute(Object parameter)
        {
            if (keyboard == null)
            {
                keyboard = new ProgKeyboardButton[3];
            }
            // 获取显示小键盘
            foreach (ProgKeyboardButton progBtn in (parameter as Grid).Children)
            {
                // AppCol picks the slot, so buttons that share an AppCol overwrite each other. An
                // AppCol above 2 falls outside the three-slot array.
                keyboard[progBtn.AppCol] = progBtn;
            }

            IsTipShow = false;

            // OPEN loads the selected key's stored program, and on the first load it also starts
            // the worker thread.
            PageCmd.Execute("OPEN");
        }

        /// <summary>
        /// Leaving the page first stops any recording, which discards it if CLOSE came before. It
        /// then returns the key selection, the menu, the list, the roll flag and the combo mode to
        /// their initial states: roll 0 and combo 1.
        /// </summary>
        public override void UnloadedCmd_Execute(Object parameter)
        {            
            IsRecording = false;       
            if (FullKeyProgViewModel.Instance.curKey != null)
            {
                FullKeyProgViewModel.Instance.curKey.IsSelected = false;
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
            {
                IsRoll = 0;
            }

            if (IsComboMode == 0)
            {
                IsComboMode = 1;
            }
        }

        public override void PageCmd_Execute(Object parameter)
        {
            // The parse ignores case, so "open" and "OPEN" both work. Text that matches no member
            // name makes Enum.Parse throw.
            ProgModePageCmd cmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);

            switch (cmd)
            {
                case ProgModePageCmd.OPEN:
                    {
                        // Stops any running recording before the stored program is reloaded.
                        IsRecording = false;
                        is_close = false;

                        // The clone lets SendProg change the roll and combo fields of Ss1 without
                        // touching the stored program until SAVE replaces it.
                        Ss1 = NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog.Clone();
                        Ss2 = null;

                        // An empty stored program leaves the list and the roll, delay and combo
                        // values as they were.
                        if (Ss1.step > 0)
                        {
                            LoadProg(Ss1);
                            IsRoll = Ss1.isRoll;
                            RollDelay = Ss1.rollDelay;
                            IsComboMode = Ss1.isComboMode;

                            FullKeyProgViewModel.Instance.ProgFlagInit(Ss1);
                        }                        

                        // Only the first OPEN starts the worker.
                        if (th_key == null)
                        {
                            ProgModeTh();
                        }

                        IsEnabled = true;
                    }
                    break;

                case ProgModePageCmd.SAVE:
                    {
                        SendProg();
                    }
                    break;

                case ProgModePageCmd.CLOSE:
                    {
                        // CLOSE only disables the page and marks the close. The recording itself
                        // stops the next time IsRecording becomes false, for example from
                        // UnloadedCmd_Execute.
                        IsEnabled = false;
                        is_close = true;
                    }
                    break;

                case ProgModePageCmd.APPLY_DELAY:
                    {
                        if (ProgList.Count > 0)
                        {
                            // The first step always gets 0 and every later step gets the same
                            // TotalDelay text. For example, three steps with "50" become 0, 50,
                            // 50.
                            ProgList[0].Interval = "0";

                            for (int i = 1; i < ProgList.Count; i++)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }

                        IsRightOpen = false;

                    }
                    break;

                case ProgModePageCmd.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                    }
                    break;


            }
        }

        /// <summary>
        /// Turns one hooked keyboard event into a step in Ss2. The work runs inside
        /// Dispatcher.Invoke, so the worker thread waits until the UI thread has updated the key
        /// flags. Only the low byte of vkCode selects the row in VK_TO_INDEX, and codes beyond the
        /// table add nothing.
        /// </summary>
        void AddKey(UInt32 delay, int state, int vkCode, bool isMouse)
        {
           
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        byte phy_row, phy_col;

                         
                        if ((vkCode & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
                        {
                            phy_row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0];
                            phy_col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];

                             
                            // 0xff in either column marks a key code that has no physical key;
                            // such events are ignored.
                            if ((phy_row != 0xff) && (phy_col != 0xff))
                            {
                                 
                                if ((state == Hook.WM_KEYDOWN) || (state == Hook.WM_SYSKEYDOWN))
                                {
                                    // EnterDetected may change phy_row and phy_col through ref
                                    // before they are used as pkb indexes.
                                    KeyList.EnterDetected(vkCode, ref phy_row, ref phy_col);
                                    // A press is recorded only when the key is held by neither the
                                    // keyboard nor the mouse, so repeated down events from a key
                                    // that is held add no steps.
                                    if ((!FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown) && (!FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown))
                                    {

                                        
                                        // downCnt grows even when the buffer is full, so the
                                        // press/release balance checked when recording stops still
                                        // counts every press.
                                        Ss2.downCnt++;

                                         
                                        // 600 matches the capacity given to ProgKey when recording
                                        // starts. Beyond it, steps are dropped and the full tip is
                                        // shown.
                                        if (Ss2.step < 600)
                                        {
                                            Ss2.interval[Ss2.step] = delay;
                                            Ss2.type[Ss2.step] = 0;
                                            Ss2.keyRow[Ss2.step] = phy_row;
                                            Ss2.keyCol[Ss2.step] = phy_col;
                                            Ss2.status[Ss2.step] = 1;

                                            Ss2.step++;
                                        }
                                        else
                                        {
                                            ProgFullTipShow = true;
                                        }
                                    }

                                    // The flag is set for every down event, recorded or not, so a
                                    // later release can tell which source still holds the key.
                                    if(isMouse)
                                    {
                                        FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown = true;
                                    }
                                    else
                                    {
                                        FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = true;
                                    }
                                }
                                //Up
                                else if ((state == Hook.WM_KEYUP) || (state == Hook.WM_SYSKEYUP))
                                {
                                    KeyList.EnterDetected(vkCode, ref phy_row, ref phy_col);

                                    
                                    // Releasing one source while the other still holds the key
                                    // returns early. For example, a key pressed on the keyboard
                                    // and also clicked on screen records one release, at the
                                    // moment the second of the two lets go.
                                    if (isMouse)
                                    {
                                        FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown = false;
                                        if (FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown)
                                        {
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown = false;
                                        if (FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown)
                                        {
                                            return;
                                        }
                                    }

                                     
                                    // Counted before the capacity check, just like downCnt.
                                    Ss2.upCnt++;

                                     
                                    if (Ss2.step < 600)
                                    {
                                        Ss2.interval[Ss2.step] = delay;
                                        Ss2.type[Ss2.step] = 0;
                                        Ss2.keyRow[Ss2.step] = phy_row;
                                        Ss2.keyCol[Ss2.step] = phy_col;
                                        Ss2.status[Ss2.step] = 0;

                                        Ss2.step++;

                                    }
                                    else
                                    {
                                        ProgFullTipShow = true;
                                    }
                                }
                            }
                        }
                    }
                ));

        }

        // Add Mouse Click Event
        void AddKey(UInt32 delay, byte state, byte phy_row, byte phy_col)
        {

            // Records a click on the on-screen keyboard. Row and column arrive ready from
            // clickKeyboardFIFO; state 1 means press and any other value means release. Unlike the
            // hooked version it writes no type entry, so the step keeps whatever type the new
            // ProgKey started with.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        if (state == 1)
                        {
                            // Same rule as the hooked version: a press counts only if the key is
                            // not already held by either source.
                            if ((!FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown) && (!FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown))
                            {
                                Ss2.downCnt++;

                                 
                                if (Ss2.step < 600)
                                {
                                    Ss2.interval[Ss2.step] = delay;
                                    Ss2.keyRow[Ss2.step] = phy_row;
                                    Ss2.keyCol[Ss2.step] = phy_col;
                                    Ss2.status[Ss2.step] = 1;

                                    Ss2.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }

                            FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown = true;

                        }
                        else
                        {
                            // A release clears only the mouse flag. If the keyboard still holds
                            // the key, nothing is recorded.
                            FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsMouseDown = false;
                            if (FullKeyProgViewModel.Instance.pkb[phy_row, phy_col].IsKeyDown)
                            {
                                return;
                            }

                            // Counted before the capacity check, so the balance check at stop sees
                            // every release.
                            Ss2.upCnt++;

                             
                            if (Ss2.step < 600)
                            {
                                Ss2.interval[Ss2.step] = delay;
                                Ss2.keyRow[Ss2.step] = phy_row;
                                Ss2.keyCol[Ss2.step] = phy_col;
                                Ss2.status[Ss2.step] = 0;

                                Ss2.step++;
                                            
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }

                        }

                    }
                ));


        }


        
        /// <summary>
        /// Rebuilds ProgList with one ProgStep per recorded step of pro_key. An empty program
        /// throws instead of clearing the list, so each caller checks step first.
        /// </summary>
        void LoadProg(ProgKey pro_key)
        {
            if (pro_key.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }

                for (int i = 0; i < pro_key.step; i++)
                {

                    ProgList.Add(new ProgStep(pro_key, i));
                }
            }
            else
            {
                throw new Exception("Error key.prog.step = 0.");
            }

        }

        
        /// <summary>
        /// Turns recorded time stamps into gaps between steps. It walks backwards so each
        /// subtraction still uses the earlier step's raw stamp. For example, stamps 100, 250, 400
        /// become 100, 150, 150. Index 0 stays as recorded.
        /// </summary>
        void Press2DelayConvert()
        {
             
            for (int i = Ss2.step - 1; i > 0; i--)
            {
                Ss2.interval[i] = Ss2.interval[i] - Ss2.interval[i - 1];
            }
        }
                
        /// <summary>
        /// Writes one header row and then one row per step into the send buffer of the selected
        /// connection, a ring of 512 rows. Each row is filled in the slot at writeAddr, then
        /// WaitSendBufRoom is called and writeAddr advances. It requires conn_index to select a
        /// connection whose hidDev is set.
        /// </summary>
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {            
            // Header rows start with 8 and 3; the step rows below start with 8 and 4.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                0] = 8;


            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                1] = 3;

            // The header carries the total number of steps across all keys, low byte at 4 and high
            // byte at 5. For example, 300 steps give 0x2C, 0x01.
            UInt16 total_step = FullKeyProgViewModel.Instance.UpdateAllStep();                 
            
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)total_step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)(total_step >> 8);
            

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                2] = (byte)1;    
                        
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                6] = phy_row;

            
            // Byte 8 packs the key's locked value in the high nibble and 1 in the low nibble; for
            // example, locked 1 gives 0x11.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                8] = (byte)((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked << 4) | 1);

            
            // Step count, roll flag, combo mode and roll delay are written only when the program
            // has steps. Step count and roll delay are 16-bit little-endian.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    9] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    10] = (byte)(prog_key.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    11] = prog_key.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    12] = prog_key.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    13] = (byte)prog_key.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    14] = (byte)(prog_key.rollDelay >> 8);
            }

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            // writeAddr moves to the next of 512 slots, wrapping to 0 after 511.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            int pkt_cnt, last_cnt;

            // Dividing by 1 gives one step per packet: pkt_cnt equals step and last_cnt is 1. For
            // example, 5 steps give 5 packets, numbered 0 to 4.
            if ((prog_key.step % 1) == 0)
            {
                pkt_cnt = prog_key.step / 1;
                last_cnt = 1;
            }
            else
            {
                pkt_cnt = (prog_key.step / 1) + 1;
                last_cnt = prog_key.step % 1;
            }

            for (int index = 0; index < pkt_cnt; index++)
            {
                // Each step row holds 8 and 4, then the command, then the packet count and the
                // packet index as 16-bit little-endian pairs. These are followed by the step count
                // of the last packet, the key's column and then its row, and the program's step
                // count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    1] = 4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    2] = (byte)prog_cmd;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    3] = (byte)(pkt_cnt);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    4] = (byte)(pkt_cnt >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    5] = (byte)(index);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    6] = (byte)(index >> 8);

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    7] = (byte)last_cnt;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    8] = phy_col;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    9] = phy_row;        


                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    10] = (byte)prog_key.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                    11] = (byte)(prog_key.step >> 8);
                
                int pkt_step_cnt;

                // Every packet except the last carries one step; the last carries last_cnt, which
                // is also 1 here.
                if (index != (pkt_cnt - 1))
                {
                    pkt_step_cnt = 1;
                }
                else
                {
                    pkt_step_cnt = last_cnt;
                }

                                
                for (int inner = 0; inner < pkt_step_cnt; inner++)
                {
                    // With one step per packet, cur_index equals the packet index. Step fields
                    // start at byte 12 and take 8 bytes each.
                    int cur_index = index + inner;
                    int offset = inner * 8;
                    
                    // Only the low 16 bits of the interval are sent; for example, 70000 goes out
                    // as 4464 (0x1170). Bytes 14 and 15 of the step are not written.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        12 + offset] = (byte)(prog_key.interval[cur_index]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        13 + offset] = (byte)(prog_key.interval[cur_index] >> 8);

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        16 + offset] = prog_key.type[cur_index];

                    // Type 0 steps send the key's column and row. Type 1 steps send only the mouse
                    // button at byte 17. Byte 19 carries the press or release status for both.
                    if (prog_key.type[cur_index] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            17 + offset] = prog_key.keyCol[cur_index];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            18 + offset] = prog_key.keyRow[cur_index];
                    }
                    else if(prog_key.type[cur_index] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                            17 + offset] = prog_key.mouseButton[cur_index];
                    }

                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,
                        19 + offset] = prog_key.status[cur_index];
                }
               
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                // Same hand-off as for the header: wait for room, then advance writeAddr, wrapping
                // after 511.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;

            }

            
        }


        // 发送编程数据
        void SendProg()
        {
           
            // Saves only while a device is selected. EnabledLevel is lowered first and raised
            // again here only when nothing was sent and it is below 0. After a successful send it
            // stays lowered.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;

                ProgKey pro_key = null;

                // A new recording in Ss2 takes priority. Ss1 is used only when Ss2 is null, as it
                // is after OPEN, or empty.
                if ((Ss2 != null) && (Ss2.step > 0))
                {
                    
                    Ss2.isRoll = IsRoll;
                    Ss2.isComboMode = IsComboMode;

                    // For Ss2, the delay is clamped to at least 1 and copied whatever IsRoll is;
                    // for example, RollDelay 0 becomes 1.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    Ss2.rollDelay = RollDelay;

                    pro_key = Ss2;
                   
                }
                else if ((Ss1 != null) && (Ss1.step > 0))
                {
                    Ss1.isRoll = IsRoll;
                    Ss1.isComboMode = IsComboMode;

                    // Ss1 keeps its stored rollDelay unless rolling is on.
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }

                        Ss1.rollDelay = RollDelay;
                    }

                    pro_key = Ss1;
                }

                bool needReset = false;

                if ((pro_key != null) && (pro_key.step > 0))
                {
                    // 备份数据
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    // The key is switched to mode 1 and given pro_key itself before the size
                    // check, so UpdateAllStep already counts the new program.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = pro_key;

                    // The limit of 600 applies to the sum over all keys. For example, other keys
                    // holding 500 steps plus a new 150-step program give 650, so this key is reset
                    // and nothing is sent.
                    if (FullKeyProgViewModel.Instance.UpdateAllStep() > 600)
                    {                       
                        needReset = true;
                        FullKeyProgViewModel.Instance.ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        MessageBox.Show(Lang.TOTAL_STEP_OVER_TIP, Lang.ERROR);
                    }
                    else
                    {
                        // Key_ModReset and Key_MediaReset run on the key before the program is
                        // sent, and ReloadKey runs last.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        SendProgData(pro_key, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    needReset = true;
                }

                if ((needReset) && (MainWindowViewModel.Instance.EnabledLevel < 0))
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }


            }
        }

        void ProgModeTh()
        {
            // The gate starts closed, so the new worker blocks at its first WaitOne until
            // recording starts.
            mres = new ManualResetEvent(false);
            th_key = new Thread(ProgModeKeyTh);
            th_key.Priority = ThreadPriority.Highest;
            th_key.Start();
        }

        /// <summary>
        /// Worker loop with no exit. Each pass waits at the gate, then takes at most one entry from
        /// each ring in turn: keyboard hook, on-screen keyboard, then mouse. A burst in one ring
        /// therefore cannot hold back the others. Advancing readAddr after an entry is handled
        /// marks it consumed.
        /// </summary>
        void ProgModeKeyTh()
        {            
            while (true)
            {
                 
                mres.WaitOne();
                // A local copy is needed because the UI thread may set the field to null while a
                // pass is running.
                Hook hook = this.hook;

                if (hook != null)
                {
                     
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Only type 0 entries become steps. The entry's wParam is passed as the
                        // state and its hwnd field as the key code. Entries of other types are
                        // still consumed.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            AddKey(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }

                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                     
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {                       
                        AddKey(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        DispalyProgKeyBoardEvent(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;

                    }

                    // Sleeps 1 ms only when all three rings are empty, so a backlog is drained
                    // without pauses.
                    if ((hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr) && (hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr) && (hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr))
                    {
                        Thread.Sleep(1);
                    }
                }

            }

        }

        /// <summary>
        /// Records a mouse-button step and shows its state on the matching on-screen button. Unlike
        /// AddKey, it writes Ss2 on the worker thread and does not touch downCnt or upCnt, so mouse
        /// steps never affect the balance check when recording stops.
        /// </summary>
        void DispalyProgKeyBoardEvent(UInt32 delay, int state, int row)
        {
            if (Ss2.step < 600)
            {
                Ss2.interval[Ss2.step] = delay;
                Ss2.type[Ss2.step] = 1;
                // row is stored as the mouse button code, which SendProgData later sends in byte
                // 17 of the step.
                Ss2.mouseButton[Ss2.step] = (byte)row;
                Ss2.status[Ss2.step] = (byte)state;

                Ss2.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }

            System.Windows.Application.Current.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        if ((byte)state == 1)
                        {
                            // Two rows map to each button: rows 0 and 1 to keyboard[0], 2 and 3 to
                            // keyboard[1], and 4 and 5 to keyboard[2].
                            keyboard[(byte)row / 2].IsMouseDown = true;
                        }
                        else
                        {
                            keyboard[(byte)row / 2].IsMouseDown = false;
                        }
                    }
                ));

        }
                
    }

}

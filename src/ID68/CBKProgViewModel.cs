/*
 * Records and edits the macro for one combo key on the ID68 keyboard, and keeps a single shared
 * instance that the view binds to. It holds the recorded steps for display, plus flags for roll,
 * combo mode, delays and tips. Setting IsRecording to true clears the list, starts a 600-step
 * ProgKey, tells the connected device that capture has begun, creates a keyboard Hook and releases
 * the monitor thread from the hook partial. Setting it to false tears the hook down, turns
 * timestamps into gaps and redraws the list. PageCmd drives opening, saving and closing the page,
 * and the bulk delay editor.
 */
using RenraDex.Helpers;
using RenraDex.UserControl;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace RenraDex.Keyboard.ID68
{
    public partial class CBKProgViewModel : Helpers.ViewModelBase
    {
        #region byte isComboMode;
        /// <summary>
        /// Combo mode defaults to 1, and UnloadedCmd_Execute puts this default back when the page
        /// is left.
        /// </summary>
        private byte _IsComboMode = 1;
        #endregion
        #region ushort rollDelay;
        /// <summary>
        /// Default roll delay. IsRoll also restores 30 when roll is switched on while the delay is
        /// 0.
        /// </summary>
        private ushort _RollDelay = 30;
        #endregion
        #region static
        /// <summary>
        /// The instance is created on the first read of Instance. The setter can replace it, and
        /// later reads return the replacement.
        /// </summary>
        private static CBKProgViewModel m_Instance;
        public static CBKProgViewModel Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new CBKProgViewModel();
                }
                return m_Instance;
            }
            set
            {
                m_Instance = value;
            }
        }
        #endregion

        /// <summary>
        /// The step list exists from construction, but the hook fields in the other partial stay
        /// unset until the page opens or recording starts.
        /// </summary>
        public CBKProgViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        #region progList
        private ObservableCollection<ProgStep> pList;
        /// <summary>
        /// Only replacing the whole collection raises a notice here; adding and clearing items rely
        /// on the collection's own change events.
        /// </summary>
        public ObservableCollection<ProgStep> ProgList
        {
            get { return pList; }
            set
            {
                pList = value;
                OnPropertyChanged("ProgList");
            }
        }
        #endregion
        #region isMouseHookStop;
        private bool isMouseHookStop = false;
        /// <summary>
        /// Unlike the other flags, this property raises no change notice.
        /// </summary>
        public bool IsMouseHookStop
        {
            get { return isMouseHookStop; }
            set
            {
                isMouseHookStop = value;
            }
        }
        #endregion
        #region isRoll;
        private byte _IsRoll = 0;
        public byte IsRoll
        {
            get { return _IsRoll; }
            set
            {
                _IsRoll = value;
                // Rolling never starts with a zero delay. For example, with RollDelay 0, setting
                // IsRoll to 1 makes RollDelay 30. Setting IsRoll to 0 leaves the delay unchanged.
                if (_IsRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }
        #endregion
        #region IsComboMode;
        public byte IsComboMode
        {
            get { return _IsComboMode; }
            set
            {
                _IsComboMode = value;
                OnPropertyChanged("IsComboMode");
            }
        }
        #endregion
        #region RollDelay;
        public ushort RollDelay
        {
            get { return _RollDelay; }
            set
            {
                _RollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }
        #endregion
        #region isRightOpen;
        private bool _IsRightOpen = false;
        public bool IsRightOpen
        {
            get { return _IsRightOpen; }
            set
            {
                _IsRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }
        #endregion
        #region totalDelay;
        /// <summary>
        /// Kept as text because APPLY_DELAY copies it directly into each step's Interval.
        /// RightMenuOpen_Execute resets it to "0" each time the editor opens.
        /// </summary>
        private string _TotalDelay = ("0");
        public string TotalDelay
        {
            get { return _TotalDelay; }
            set
            {
                _TotalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }
        #endregion
        #region isTipShow;
        private bool _IsTipShow = false;
        public bool IsTipShow
        {
            get { return _IsTipShow; }
            set
            {
                _IsTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }
        #endregion
        #region progFullTipShow;
        private bool _ProgFullTipShow = false;
        /// <summary>
        /// The hook actions set this when a capture reaches its 600-step cap. Stopping the
        /// recording clears it.
        /// </summary>
        public bool ProgFullTipShow
        {
            get { return _ProgFullTipShow; }
            set
            {
                _ProgFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }
        #endregion
        #region isRecording;
        private bool _IsRecording = false;
        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                // The setter acts only on a real change, so setting the same value twice creates
                // no second hook and sends no second device command.
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording == true)
                    {
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }
                        // The capacity of 600 matches the step cap checked by every hook action
                        // before it appends.
                        p = new ProgKey(600);

                        // HOOK_OP_CMD is sent only when a connection is selected and its HID
                        // device exists. HOOK_ED_CMD on stop uses the same guard.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }
                        // The hook is assigned before the signal is set, so the monitor thread
                        // finds a non-null hook as soon as it wakes.
                        hook = new Hook(HookMode.KB);
                        hook_Signal.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The signal is reset before the hook is cleared and dropped, so the
                            // monitor thread parks instead of reading from a hook that is being
                            // torn down.
                            hook_Signal.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }
                        // is_back is set by CLOSE. When it is set, the capture is not shown, and
                        // the flag is cleared for the next session.
                        if (!is_back)
                        {
                            // A new capture is shown only if it has steps and every press has a
                            // matching release (downCnt <= upCnt). Otherwise the loaded macro np
                            // is redrawn if it has steps. Delay_AD runs first so that the list
                            // shows gaps between steps.
                            if (p.step > 0 && p.downCnt <= p.upCnt)
                            {
                                Delay_AD();//预处理
                                DrawProgList(p);
                            }
                            else if (np.step > 0)
                            {
                                DrawProgList(np);
                            }
                        }
                        else
                        {
                            is_back = false;
                        }
                        // Clears the key-down highlights in ComboKeyProgViewModel, so keys held at
                        // the moment of stopping do not stay marked as pressed.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }
        #endregion
        #region RightMenuOpen
        private RelayCommand rightMenuOpen = null;
        public RelayCommand RightMenuOpen
        {
            get { return rightMenuOpen; }
            set
            {
                rightMenuOpen = value;
            }
        }
        public void RightMenuOpen_Execute(object parameter)
        {
            // The delay editor opens only when idle and there are steps to edit.
            if (!IsRecording && ProgList.Count > 0)
            {
                TotalDelay = "0";
                IsRightOpen = true;
            }
        }
        #endregion
        #region ProgMouseCmd;
        private RelayCommand progMouseCmd = null;
        public RelayCommand ProgMouseCmd
        {
            get { return progMouseCmd; }
            set
            {
                progMouseCmd = value;
            }
        }
        /// <summary>
        /// The parameter is text of the form "state,index". For example, "1,0" gives state 1 and
        /// index 0, and Convert.ToByte throws on text that is not a byte. The call works only while
        /// a hook exists. It writes a mouse entry (type 1) stamped with the hook timer's delay into
        /// clickMouseFIFO, then advances the write address with wraparound at MAX_PROG_STEP.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] pSplit = parameter.ToString().Split(',');
                byte _state = Convert.ToByte(pSplit[0]);
                byte _index = Convert.ToByte(pSplit[1]);
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = _state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = _index;
                hook.clickMouseFIFO.writeAddr++;
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        #endregion

        /// <summary>
        /// The parameter must be a Grid whose children are all ProgKeyboardButton. Each child is
        /// stored at its AppCol, so AppCol has to be 0 to 2 for the three-slot array.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if (pkb == null)
            {
                pkb = new ProgKeyboardButton[3];
            }
            foreach (ProgKeyboardButton b in ((System.Windows.Controls.Grid)parameter).Children)
            {
                pkb[b.AppCol] = b;
            }
            IsTipShow = false;
            PageCmd.Execute("OPEN");
        }
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Recording is stopped first so the hook and device capture are released. Then the
            // menu, list, roll and combo mode are returned to their defaults.
            IsRecording = false;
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
            if (IsComboMode == 0)
            {
                IsComboMode = 1;
            }
        }

        public override void PageCmd_Execute(object parameter)
        {
            // The parameter text is matched case-insensitively against ProgModePageCmd, and a name
            // that is not in the enum makes Enum.Parse throw.
            switch (((ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true)))
            {
                case ProgModePageCmd.OPEN:
                    {
                        IsRecording = false;
                        is_back = false;
                        // For the selected combo key, a stored PROG-mode macro with steps is
                        // cloned, so edits stay off the stored copy until a save. Any other key
                        // gets an empty ProgKey.
                        if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG
                            && NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                        {
                            np = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                        }
                        else
                        {
                            np = new ProgKey();
                        }
                        // A null p means there is no new capture, so ProgSave falls back to np.
                        p = null;
                        // The stored roll flag, roll delay and combo mode replace the current
                        // values only when the loaded macro has steps.
                        if (np != null && np.step > 0)
                        {
                            DrawProgList(np);
                            IsRoll = np.isRoll;
                            RollDelay = np.rollDelay;
                            IsComboMode = np.isComboMode;
                        }
                        // The monitor thread is started on the first open and reused by later
                        // opens.
                        if (hook_Thread == null)
                        {
                            MonitorHook();
                        }
                        IsEnabled = true;
                        // With nothing loaded to show, recording starts straight away.
                        if (ProgList.Count == 0)
                        {
                            IsRecording = true;
                        }
                        break;
                    }
                case ProgModePageCmd.SAVE:
                    {
                        ProgSave();
                        break;
                    }
                case ProgModePageCmd.CLOSE:
                    {
                        IsEnabled = false;
                        // The next stop of recording sees is_back and discards the capture.
                        is_back = true;
                        break;
                    }
                case ProgModePageCmd.APPLY_DELAY:
                    {
                        if (ProgList.Count > 0)
                        {
                            // The first step always gets "4800", and every later step gets
                            // TotalDelay. For example, with three steps and TotalDelay "20", the
                            // intervals become "4800", "20", "20".
                            ProgList[0].Interval = ("4800");
                            for (int i = 1; i < ProgList.Count; i++)
                            {
                                ProgList[i].Interval = TotalDelay;
                            }
                        }
                        IsRightOpen = false;
                        break;
                    }
                case ProgModePageCmd.CANCEL_DELAY:
                    {
                        IsRightOpen = false;
                        break;
                    }
            }
        }
    }
}

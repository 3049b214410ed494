/*
 * Records a macro from hooked keyboard and mouse input, shows it as an editable list of steps, and
 * writes it to the connected device. Setting IsRecording to true clears the list, makes a fresh
 * ProgKey buffer in keys, creates a Hook and signals a background thread. That thread drains three
 * ring buffers on the Hook and hands each entry to a handler, which appends a step to keys, mostly
 * on the UI thread through the dispatcher. Setting it to false removes the hook, turns the
 * recorded times into gaps and rebuilds ProgList, or falls back to the stored macro held in
 * preKeys. The OPEN page command has to run first, because it creates the thread and the
 * ManualResetEvent that recording signals; SAVE then writes the chosen macro into
 * NavigationViewModel's shared data and queues HID reports through SendProgData.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Threading;
using RenraDex.UserControl;
using Helpers;

namespace RenraDex.Keyboard.YU65
{   
    /// <summary>
    /// View model for the macro recording page, shared through Instance by the other view models
    /// and the page. It reads and writes the macro table in NavigationViewModel.Instance.cbkProg at
    /// the slot given by ComboKeyProgViewModel.Instance.new_cbk_index, and it keeps per-key pressed
    /// flags in ComboKeyProgViewModel.Instance.pkb.
    /// </summary>
    public class CBKProgViewModel : ViewModelBase
    {
        private static CBKProgViewModel _instance;
        /// <summary>
        /// Creates an instance on the first read if none has been set. The setter lets another
        /// instance take its place, and later reads then return that one.
        /// </summary>
        public static CBKProgViewModel Instance {
        get {
                if (_instance == null)
                {
                    _instance = new CBKProgViewModel();
                }
                return _instance;
            }
        set {
                _instance = value;
            }
        }
        /// <summary>
        /// Only the list and the two commands are set up here. The hook, the recorder thread and
        /// its event come later, from OPEN and from IsRecording.
        /// </summary>
        public CBKProgViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new RelayCommand(RightMenuOpen_Execute);
            ProgMouseCmd = new RelayCommand(ProgMouseCmd_Execute);
        }
        public ObservableCollection<ProgStep> ProgList
        {
            get
            {
                return _ProgList;
            }
            set
            {
                _ProgList = value;
                OnPropertyChanged("ProgList");
            }
        }
        /// <summary>
        /// Stored flag only; the setter raises no change notification.
        /// </summary>
        public bool IsMouseHookStop
        {
            get
            {
                return _IsMouseHookStop;
            }

            set
            {
                _IsMouseHookStop = value;
            }
        }
        /// <summary>
        /// Holds the roll setting that SaveProg copies into the saved ProgKey and that SendProgData
        /// sends in the header report.
        /// </summary>
        public byte IsRoll
        {
            get
            {
                return _IsRoll;
            }

            set
            {
                _IsRoll = value;
                // Turning roll on while RollDelay is 0 resets the delay first. For example, with
                // RollDelay 0, setting IsRoll to 1 sets RollDelay to 30 and raises its
                // notification before IsRoll raises its own.
                if(_IsRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                OnPropertyChanged("IsRoll");
            }
        }

        public byte IsComboMode
        {
            get
            {
                return _IsComboMode;
            }

            set
            {
                _IsComboMode = value;
                OnPropertyChanged("IsComboMode");
            }
        }
        public UInt16 RollDelay
        {
            get
            {
                return _rollDelay;
            }

            set
            {
                // The value is already a UInt16, so Convert.ToUInt16 returns it unchanged.
                _rollDelay = Convert.ToUInt16(value);
                OnPropertyChanged("RollDelay");
            }
        }
        public bool IsRightOpen
        {
            get
            {
                return _IsRightOpen;
            }

            set
            {
                _IsRightOpen = value;
                OnPropertyChanged("IsRightOpen");
            }
        }
        /// <summary>
        /// Text typed into the right-hand menu. APPLY_DELAY writes it into the Interval of every
        /// step except the first, and RightMenuOpen_Execute clears it before the menu opens.
        /// </summary>
        public string TotalDelay
        {
            get
            {
                return _totalDelay;
            }

            set
            {
                _totalDelay = value;
                OnPropertyChanged("TotalDelay");
            }
        }

        public bool IsTipShow
        {
            get
            {
                return _IsTipShow;
            }

            set
            {
                _IsTipShow = value;
                OnPropertyChanged("IsTipShow");
            }
        }
        /// <summary>
        /// Set when a handler finds the 600-step buffer full. It is cleared each time recording
        /// stops.
        /// </summary>
        public bool ProgFullTipShow
        {
            get
            {
                return _ProgFullTipShow;
            }

            set
            {
                _ProgFullTipShow = value;
                OnPropertyChanged("ProgFullTipShow");
            }
        }
        /// <summary>
        /// Starting and stopping recording both run here. The setter acts only when the value
        /// changes, so setting false twice, for example from UnloadedCmd_Execute after a stop, does
        /// nothing the second time.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                return _IsRecording;
            }

            set
            {
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording)
                    {
                        
                        // Starting a recording discards the steps on screen. preKeys still holds
                        // the stored macro, so a failed recording can restore it.
                        if(ProgList.Count > 0)
                        {
                            ProgList.Clear();
                        }

                        // The key and mouse handlers stop adding steps once step reaches 600.
                        keys = new ProgKey(600);
                        
                        // When a device is selected (conn_index not -1) and it has a HID object,
                        // that object gets HOOK_OP_CMD before the hook is installed. The stop path
                        // sends HOOK_ED_CMD under the same check.
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                        // The hook is assigned before the event is set, so the recorder thread
                        // finds it non-null as soon as it wakes.
                        hook = new Hook(HookMode.KB);
                        manualEvent.Set();
                    }
                    else
                    {
                        if (hook != null)
                        {
                            // The event is reset before the hook is cleared and nulled, so the
                            // thread blocks at WaitOne on its next pass. The thread works on a
                            // local copy of the reference, so a pass already under way keeps its
                            // hook object.
                            manualEvent.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        
                        if (NavigationViewModel.Instance.conn_index != -1 && NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                        // bCancel is set by the CLOSE command. A cancelled recording is dropped
                        // without touching ProgList, and the flag is reset for the next one.
                        if (bCancel == false)
                        {
                            // For example, three presses and three releases over 6 steps keep the
                            // recording. If a key is still held at the stop (3 downs, 2 ups), the
                            // recording is dropped instead. Mouse-button steps from
                            // HookMouseStorage change neither count.
                            if (keys.step > 0 && keys.downCnt <= keys.upCnt)//按下的键数量与松开的键数量相同，退出了录制或者停止了连按退出了录制
                            {
                                
                                // The gaps have to be worked out before the list is built, so the
                                // rows show gaps and not times taken from the hook.
                                ProgEditCal();
                                UpdateProgStep(keys);
                                
                            }
                            else
                            {
                                // With step at 0, SaveProg skips keys and saves preKeys. The guard
                                // below is needed because UpdateProgStep throws on a macro with no
                                // steps.
                                keys.step = 0;
                                if(preKeys.step > 0)
                                {
                                    UpdateProgStep(preKeys);
                                }
                            }
                        }
                        else
                        {
                            bCancel = false;
                        }
                        // This runs on every stop, whether the recording was cancelled, kept or
                        // discarded.
                        ComboKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;

                    }
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        /// <summary>
        /// The combo mode starts at 1. UnloadedCmd_Execute puts it back to 1 if it was set to 0.
        /// </summary>
        private byte _IsComboMode = 0x1;
        private UInt16 _rollDelay = 30;
        private string _totalDelay = "";
        private ObservableCollection<ProgStep> _ProgList;
        private bool _IsMouseHookStop;
        /// <summary>
        /// Roll starts stopped. UnloadedCmd_Execute resets it to STOP when it is left at WORKING.
        /// </summary>
        private byte _IsRoll = (byte)PROG_ROLL.STOP;
        private bool _IsTipShow;
        private bool _IsRightOpen;
        private bool _ProgFullTipShow;
        /// <summary>
        /// Set by CLOSE and read and cleared when recording stops. OPEN also clears it.
        /// </summary>
        private bool bCancel;
        private bool _IsRecording = false;
        /// <summary>
        /// Three page buttons, indexed by their AppCol and filled in LoadedCmd_Execute.
        /// HookMouseStorage picks one by button number.
        /// </summary>
        private ProgKeyboardButton[] pkb;
        /// <summary>
        /// Non-null only while recording. ProgMouseCmd_Execute and RecorderThread both check it
        /// before use.
        /// </summary>
        public Hook hook;
        /// <summary>
        /// The stored macro for the current slot, taken when the page opens, or an empty ProgKey.
        /// SaveProg uses it when no new recording has steps.
        /// </summary>
        private ProgKey preKeys;
        /// <summary>
        /// The step buffer being recorded. It is null after OPEN until recording starts, and
        /// SaveProg and CBKSave check for null.
        /// </summary>
        private ProgKey keys;
        private Thread progThread;
        /// <summary>
        /// Gate for the recorder thread. It is signalled only while recording.
        /// </summary>
        private ManualResetEvent manualEvent;
        private RelayCommand _RightMenuOpen;
        public RelayCommand RightMenuOpen
        {
            get
            {
                return _RightMenuOpen;
            }
            set
            {
                _RightMenuOpen = value;
            }
        }
        /// <summary>
        /// The delay menu opens only when there are steps and no recording is running, and it
        /// starts with an empty delay text.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording == false && ProgList.Count > 0)
            {
                TotalDelay = "";
                IsRightOpen = true;
            }
        }

        private RelayCommand _ProgMouseCmd;
        public RelayCommand ProgMouseCmd
        {
            get
            {
                return _ProgMouseCmd;
            }
            set
            {
                _ProgMouseCmd = value;
            }
        }
        /// <summary>
        /// Takes a "state,row" string from the view, for example "1,2" giving state 1 and row 2. It
        /// queues that as a mouse entry in the hook's clickMouseFIFO, stamped with the hook timer's
        /// delay. RecorderThread later reads the entry and passes row to HookMouseStorage as the
        /// button number. Nothing is queued while no hook exists.
        /// </summary>
        public void ProgMouseCmd_Execute(object parameter)
        {
            if (hook != null)
            {
                string[] value = parameter.ToString().Split(',');
                byte state = Convert.ToByte(value[0]);
                byte row = Convert.ToByte(value[1]);

                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = (byte)KEY_TYPE.MOUSE;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = row;
                hook.clickMouseFIFO.writeAddr++;
                // The write index wraps at MAX_PROG_STEP. For example, with MAX_PROG_STEP at 600,
                // index 599 goes to 0.
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;



            }
        }
        /// <summary>
        /// Every child of the Grid is cast to ProgKeyboardButton and stored at its AppCol. Any
        /// other child type, or an AppCol outside 0 to 2, throws. The OPEN command then runs, which
        /// can start recording.
        /// </summary>
        public override void LoadedCmd_Execute(object parameter)
        {
            if(pkb == null)
                pkb = new ProgKeyboardButton[3];
            foreach (ProgKeyboardButton pb in (parameter as Grid).Children)
            {
                pkb[pb.AppCol] = pb;
            }
            IsTipShow = false;
            this.PageCmd.Execute("OPEN");
        }
        /// <summary>
        /// Leaving the page stops recording through the IsRecording setter. Unless CLOSE set
        /// bCancel first, a balanced recording is shown before the list is cleared. The page
        /// settings are then reset.
        /// </summary>
        public override void UnloadedCmd_Execute(object parameter)
        {
            IsRecording = false;

            if (IsRightOpen)
                IsRightOpen = false;
            if (ProgList.Count > 0)
            {
                ProgList.Clear();
            }

            if (IsRoll == (byte)PROG_ROLL.WORKING)
            {
                IsRoll = (byte)PROG_ROLL.STOP;
            }
            if(IsComboMode == 0)
            {
                IsComboMode = 0x01;
            }
        }
        public override void PageCmd_Execute(object parameter)
        {
            // The command text is matched to ProgModePageCmd ignoring case. Text that matches no
            // member makes Enum.Parse throw.
            ProgModePageCmd enumCmd = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
            switch (enumCmd)
            {
                case ProgModePageCmd.OPEN:
                    bCancel = false;
                    //从前端增加宏
                    if (NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode == KEY_MODE.PROG && NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.step > 0)
                    {
                        // The stored macro is used only when that slot is in PROG mode and has at
                        // least one step. Otherwise preKeys is an empty ProgKey.
                        preKeys = NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog.Clone();
                    }
                    else
                    {
                        preKeys = new ProgKey();
                    }
                    // keys is set to null so that, until a new recording starts, SaveProg falls
                    // back to preKeys.
                    keys = null;
                    if (preKeys != null && preKeys.step > 0)
                    {
                        UpdateProgStep(preKeys);
                        // The page's roll, delay and combo settings are loaded from the stored
                        // macro. Setting IsRoll here may set RollDelay to 30 before the stored
                        // delay replaces it on the next line.
                        IsRoll = preKeys.isRoll;
                        RollDelay = preKeys.rollDelay;
                        IsComboMode = preKeys.isComboMode;
                    }
                    // The recorder thread is created once per view model, and later OPEN commands
                    // reuse it.
                    if (progThread == null)
                        RecorderThreadCreate();
                    IsEnabled = true;
                    //自动开始录制//前段创建宏没有宏时
                    if (ProgList.Count == 0)
                        IsRecording = true;
                    break;
                case ProgModePageCmd.SAVE:
                    SaveProg();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;
                    bCancel = true;
                    break;
                // The first step's gap is set to "0" and every other step gets the typed text. For
                // example, with four steps and TotalDelay "50", the intervals become "0", "50",
                // "50", "50".
                case ProgModePageCmd.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "0";
                        for (int i = 1; i < ProgList.Count; i++ )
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
        /// Handles one keyboard hook entry. The low byte of hwnd is looked up in
        /// KeyList.VK_TO_INDEX to get a row and column, and entries that are outside the table or
        /// map to 0xff are ignored. The work runs synchronously on the UI thread through
        /// Dispatcher.Invoke, so the recorder thread waits until the step is stored.
        /// </summary>
        private void HookKeyDown(uint delay, int wParam, int hwnd, bool isMouseButton)
        {
            
            if ((hwnd & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))//缓冲数据，不在映射表内则忽略
            {
                byte row = KeyList.VK_TO_INDEX[hwnd & 0xff, 0];
                byte col = KeyList.VK_TO_INDEX[hwnd & 0xff, 1];

                if (row != 0xff && col != 0xff)

                    System.Windows.Application.Current.Dispatcher.Invoke(
                        new Action(
                            delegate
                            {
                                if (wParam == Hook.WM_KEYDOWN || wParam == Hook.WM_SYSKEYDOWN)
                                {
                                    // row and col are passed by ref, so the step records whatever
                                    // position EnterDetected leaves in them.
                                    KeyList.EnterDetected(hwnd, ref row, ref col);
                                    // A press is recorded only if neither the key flag nor the
                                    // mouse flag is already set for that position. Repeated
                                    // key-down messages for a held key therefore add no steps.
                                    if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                                    {
                                        // downCnt grows even when the buffer is full. This keeps
                                        // the press and release counts that the IsRecording setter
                                        // compares in step with each other.
                                        keys.downCnt++;
                                        if (keys.step < 600)
                                        {
                                            keys.interval[keys.step] = delay;
                                            keys.type[keys.step] = (int)KEY_TYPE.KEY;
                                            keys.keyRow[keys.step] = row;
                                            keys.keyCol[keys.step] = col;
                                            keys.status[keys.step] = (byte)KEY_STATUS.KEY_STATUS_DOWN;
                                            keys.step++;//填充下一环节
                                        }
                                        else
                                        {
                                            ProgFullTipShow = true;
                                        }
                                    }
                                    // Pressed state is kept apart for keyboard and mouse sources,
                                    // so one position can be held by both at the same time.
                                    if (isMouseButton)
                                    {
                                        ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                                    }
                                    else
                                    {
                                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                                    }
                                }
                                else if(wParam == Hook.WM_KEYUP || wParam == Hook.WM_SYSKEYUP)
                                {
                                    KeyList.EnterDetected(hwnd, ref row, ref col);
                                    if (isMouseButton)
                                    {
                                        ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                        // While the other source still holds the same position,
                                        // the release only clears this source's flag and records
                                        // no step.
                                        if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                                            return;
                                    }
                                    else
                                    {
                                        ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                        if (ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown)
                                            return;
                                    }
                                    keys.upCnt++;
                                    if (keys.step < 600)
                                    {
                                        keys.interval[keys.step] = delay;
                                        keys.type[keys.step] = (int)KEY_TYPE.KEY;
                                        keys.keyRow[keys.step] = row;
                                        keys.keyCol[keys.step] = col;
                                        keys.status[keys.step] = (byte)KEY_STATUS.KEY_STATUS_UP;
                                        keys.step++;
                                    }
                                    else
                                    {
                                        ProgFullTipShow = true;
                                    }
                                }
                            }
                        )
                    );
            }
        }
        /// <summary>
        /// Handles entries from the hook's clickKeyboardFIFO, which come with a row and column
        /// already set. It follows the same press and release rules as HookKeyDown on the UI
        /// thread, updating only the mouse flag.
        /// </summary>
        private void HookMouseClick(uint delay, byte state, byte row, byte col)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(
                new Action(
                    delegate
                    {
                        if (state == (byte)KEY_STATUS.KEY_STATUS_DOWN)
                        {
                            if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                            {
                                keys.downCnt++;
                                if (keys.step < 600)
                                {
                                    keys.interval[keys.step] = delay;
                                    keys.keyRow[keys.step] = row;
                                    keys.keyCol[keys.step] = col;
                                    keys.status[keys.step] = (byte)KEY_STATUS.KEY_STATUS_DOWN;
                                    keys.step++;//更新到下一位置
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                            }

                            ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                        }
                        else //UP
                        {
                            ComboKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                            if (ComboKeyProgViewModel.Instance.pkb[row, col].IsKeyDown)
                                return;
                            keys.upCnt++;
                            if (keys.step < 600)
                            {
                                keys.interval[keys.step] = delay;
                                keys.keyRow[keys.step] = row;
                                keys.keyCol[keys.step] = col;
                                keys.status[keys.step] = (byte)KEY_STATUS.KEY_STATUS_UP;
                                keys.step++;
                            }
                            else
                            {
                                ProgFullTipShow = true;
                            }
                        }
                    }
                )
            );
        }
        /// <summary>
        /// Handles entries from clickMouseFIFO. The step is written on the recorder thread, and the
        /// dispatcher is used only for the button highlight. downCnt and upCnt are not changed, so
        /// mouse-button steps do not count in the balance check when recording stops.
        /// </summary>
        private void HookMouseStorage(uint delay, int state, int button)
        {
            if (keys.step < 600)
            {
                keys.interval[keys.step] = delay;
                keys.type[keys.step] = (int)KEY_TYPE.MOUSE;
                keys.mouseButton[keys.step] = (byte)button;
                keys.status[keys.step] = (byte)state;
                keys.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(
                new Action(
                    delegate
                    {
                        if ((byte)state == (byte)KEY_STATUS.KEY_STATUS_DOWN)
                        {
                            // The button number is shifted right by one to choose the page button.
                            // For example, button 2 selects pkb[1] and button 4 selects pkb[2].
                            pkb[(byte)button >> 1].IsMouseDown = true;
                        }
                        else
                        {
                            pkb[(byte)button >> 1].IsMouseDown = false;
                        }
                    }
                )
            );
        }
        /// <summary>
        /// Rebuilds ProgList with one ProgStep per recorded index, in order. It throws on a macro
        /// with no steps, so every caller checks step first.
        /// </summary>
        private void UpdateProgStep(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ProgStep(prog,i));
                }
            }
            else
            {
                throw new Exception("没有步骤");
            }
        }
        /// <summary>
        /// Called only on keys, right after a balanced recording stops and before UpdateProgStep.
        /// </summary>
        private void ProgEditCal()
        {
            // This turns the absolute delays taken from the hook into gaps between steps. It walks
            // backwards so that each subtraction still reads the earlier value before that value
            // is changed. For example, delays 100, 150, 400 leave index 2 as 400 - 150 = 250.
            // Entry 0 is not touched.
            for (int i = keys.step - 1; i > 0; i--)
            {
                keys.interval[i] -= keys.interval[i - 1];
            }
        }
        //send data
        public void SendProgData(ProgKey prog_key, byte index, CBK_CMD cbk_cmd)
        {
            // The total step count from ComboKeyProgViewModel goes into bytes 3 and 4, low byte
            // first, of the trigger and header reports.
            ushort cnt_step = ComboKeyProgViewModel.Instance.UpdateCntStep();
            ProgKey prog = prog_key;

            for (int j = 0; j < 2; j++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr,0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt_step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt_step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)(j + 1);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
                // The five trigger values are split across the two reports. With j 0, values 0 to
                // 2 go to offsets 8, 12 and 16. With j 1, values 3 and 4 go to offsets 8 and 12,
                // and i 5 is skipped by the bound below.
                for (int i = j*3; i < j*3 + 3; i++)
                {
                    if (i < 5)
                    {
                        // Each trigger value is written as four bytes, least significant first.
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8 + (i - j*3) * 4] = (byte)NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[i];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9 + (i - j*3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[i] >> 8);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10 + (i - j*3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[i] >> 16);
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11 + (i - j*3) * 4] = (byte)(NavigationViewModel.Instance.cbkProg.key[(int)index].trig_key[i] >> 24);
                    }
                }
                // The room check comes before the index moves on, so the filled row is passed
                // along only once the buffer has space. For example, writeAddr 511 wraps to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }

            // The header report uses sub index 3 in byte 2. It also carries the key count, the
            // slot index, the active flag and the mode.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0d;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt_step;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt_step >> 8);
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = NavigationViewModel.Instance.cbkProg.key_cnt;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 0x03;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = index;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = NavigationViewModel.Instance.cbkProg.key[(int)index].is_actived;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)NavigationViewModel.Instance.cbkProg.key[(int)index].mode;
            // The step count, roll flag, combo mode and the two bytes of rollDelay are written
            // only when the macro has steps.
            if (prog.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)prog.step;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog.step >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog.isRoll;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog.isComboMode;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)prog.rollDelay;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)(prog.rollDelay >> 8);

            }
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            int cnt_pkg;
            int predata_start;
            int last_cnt;
            // With a divisor of 1 the remainder is always 0. cnt_pkg therefore equals step and
            // last_cnt is 1; for example, 12 steps give 12 reports of one step each.
            if (prog.step % 1 == 0)//刚好整除为出发点计算包数量与最后一包数量
            {
                cnt_pkg = prog.step / 1;
                last_cnt = 1;
            }
            else
            {
                cnt_pkg = prog.step / 1 + 1;
                last_cnt = prog.step % 1;
            }
            for (int l = 0; l < cnt_pkg; l++)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 0x0e;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)cbk_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)cnt_pkg;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(cnt_pkg >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)l;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)(l >> 8);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)last_cnt;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = index;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)(prog.step);
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog.step >> 8);

                // The inner loop runs once per report, so each step fills offsets 12 to 19. Only
                // the low 16 bits of an interval are sent; for example, 70000 goes out as 4464.
                // The type goes at 16, the column and row for a key or the button for a mouse step
                // at 17 and 18, and the status at 19.
                for (int k = 0; k < ((l != cnt_pkg - 1) ? 1 : last_cnt); k++)
                {
                    predata_start = l * 1 + k;
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (12 + k * 8)] = (byte)prog.interval[predata_start];
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (13 + k * 8)] = (byte)(prog.interval[predata_start] >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (16 + k * 8)] = prog.type[predata_start];
                    switch ((KEY_TYPE)prog.type[predata_start])
                    {
                        case KEY_TYPE.KEY:
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (17 + k * 8)] = prog.keyCol[predata_start];
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (18 + k * 8)] = prog.keyRow[predata_start];
                            }
                            break;
                        case KEY_TYPE.MOUSE:
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (17 + k * 8)] = prog.mouseButton[predata_start];
                            }
                            break;
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, (19 + k * 8)] = prog.status[predata_start];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr += 1;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }
        /// <summary>
        /// Copies the trigger array from CBKTrigViewModel's current entry into the macro table and
        /// marks the slot active. The mode written here comes from cur_cbk, replacing the PROG
        /// value that SaveProg set just before.
        /// </summary>
        private void CBKSave() {
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].trig_key = (uint[])CBKTrigViewModel.Instance.cur_cbk.trig_key.Clone();
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].is_actived = (byte)KEY_ACTIVE.KEY_ACTIVE_ON;
            NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = CBKTrigViewModel.Instance.cur_cbk.mode;
            // The slot's macro is replaced with a clone of keys only when a recording has steps.
            // Otherwise it keeps the object SaveProg stored there.
            if(keys != null && keys.step>0)
                NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = keys.Clone();
        }
        /// <summary>
        /// Saves only while a device is selected. It lowers MainWindowViewModel's EnabledLevel
        /// first, and on failure raises it again if it has gone below 0. A fresh recording is
        /// preferred over the stored macro.
        /// </summary>
        private void SaveProg()
        {
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey saveKeys = null;
                if (keys != null && keys.step > 0)
                {
                    keys.isRoll = IsRoll;
                    keys.isComboMode = IsComboMode;
                    // A new recording always gets a roll delay of at least 1. For example,
                    // RollDelay 0 becomes 1, both in the page and in keys.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    keys.rollDelay = RollDelay;
                    saveKeys = keys;
                }
                else if (preKeys != null && preKeys.step > 0)
                {
                    preKeys.isRoll = IsRoll;
                    preKeys.isComboMode = IsComboMode;
                    // The stored macro gets a new roll delay only while roll is WORKING. Otherwise
                    // it keeps its own delay.
                    if (IsRoll == (byte)PROG_ROLL.WORKING)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        preKeys.rollDelay = RollDelay;
                    }
                    saveKeys = preKeys;
                }
                bool bFailed = false;
                if (saveKeys != null && saveKeys.step > 0)
                {
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].mode = KEY_MODE.PROG;
                    NavigationViewModel.Instance.cbkProg.key[ComboKeyProgViewModel.Instance.new_cbk_index].prog = saveKeys;
                    // The new macro is placed into the table before the total is counted, so the
                    // count includes it. If the total of all slots goes over 600, the slot is
                    // removed and the save fails.
                    if (ComboKeyProgViewModel.Instance.UpdateCntStep() > 600)
                    {
                        bFailed = true;
                        ComboKeyProgViewModel.Instance.CBK_Remove((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        MessageBox.Show("错误", "提示");
                    }
                    else
                    {
                        // Order matters here. The slot is reset and the table entry completed
                        // before SendProgData reads trig_key, is_actived and mode from it, and the
                        // list is refreshed last.
                        ComboKeyProgViewModel.Instance.CBK_ModReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        ComboKeyProgViewModel.Instance.CBK_MediaReset((byte)ComboKeyProgViewModel.Instance.new_cbk_index);
                        CBKSave();
                        SendProgData(saveKeys, (byte)ComboKeyProgViewModel.Instance.new_cbk_index, CBK_CMD.CBK_SET);
                        ComboKeyProgViewModel.Instance.UpdateCBKList();
                    }
                }
                else
                {
                    bFailed = true;
                }
                if (bFailed && MainWindowViewModel.Instance.EnabledLevel < 0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }
        /// <summary>
        /// The event starts unsignalled, so the new thread waits until a recording sets it. It runs
        /// at the highest thread priority.
        /// </summary>
        private void RecorderThreadCreate()
        {
            manualEvent = new ManualResetEvent(false);
            progThread = new Thread(new ThreadStart(RecorderThread));
            progThread.Priority = ThreadPriority.Highest;
            progThread.Start();
        }
        /// <summary>
        /// Polls the hook's three ring buffers while the event is signalled. Each pass takes at
        /// most one entry from each buffer, and it sleeps 1 ms when all three are empty.
        /// </summary>
        private void RecorderThread()
        {
            while (true)
            {
                manualEvent.WaitOne();
                // A local copy is taken so that nulling this.hook in the IsRecording setter does
                // not change the object used for the rest of the pass.
                Hook hook = this.hook;
                if (hook != null)
                {
                    // A ring buffer is empty when its read and write indexes are equal.
                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == (int)KEY_TYPE.KEY)
                        {
                            HookKeyDown(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {
                            }
                        }
                        hook.hookFIFO.readAddr++;
                        // Read indexes wrap at MAX_PROG_STEP, the same bound the writers use.
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        HookMouseClick(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        // The entry's row field is passed as the mouse button number.
                        // ProgMouseCmd_Execute stores the button there.
                        HookMouseStorage(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr
                        && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr
                        && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }

    }
}

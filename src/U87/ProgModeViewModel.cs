/*
 * Records keystrokes and on-screen clicks into a macro for the selected key, shows it as a list,
 * and sends it to the connected keyboard. Setting IsRecording to true installs a keyboard hook and
 * opens a gate (mse) for a background thread started by the page's OPEN command. That thread
 * drains three ring buffers, filled by the hook and by ProgMouseCmd_Execute, and turns each event
 * into a step of latestProg. Stopping the recording closes the gate, converts timestamps to gaps
 * and rebuilds ProgList. SAVE picks the new recording or the loaded copy, stores it in the key
 * table and streams it to the device as HID packets through SendProgData.
 */
using RenraDex.UserControl;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Threading;

namespace RenraDex.Keyboard.U87 {
    /// <summary>
    /// Page view model with one shared instance; the UI commands and the hook queue thread all read
    /// and write the same latestProg, currentProg and ProgList.
    /// </summary>
    public class ProgModeViewModel : Helpers.ViewModelBase
    {
        private static ProgModeViewModel instance;
        /// <summary>
        /// Created on first read; the setter lets callers replace the shared instance.
        /// </summary>
        public static ProgModeViewModel Instance { get {
                if (instance == null)
                {
                    instance = new ProgModeViewModel();
                }
                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// Rows shown to the user, one ProgStep per recorded step; UpdateProgListByLatestProg
        /// always rebuilds it whole.
        /// </summary>
        private ObservableCollection<ProgStep> _ProgList;
        
        //宏延时
        private ushort _RollDelay = 30;

        //宏循环方式
        private byte _IsComboMode = 1;

        //宏重播方式
        private byte _IsRoll = 0;
        //菜单栏状态
        private bool _IsRightOpen = false;

        //总延时
        private string _TotalDelay = "";

        //提示
        private bool _IsTipShow = false;

        /// <summary>
        /// Shown when a step arrives after 600 are already stored; cleared when recording stops.
        /// </summary>
        private bool _ProgFullTipShow = false;

        /// <summary>
        /// Set by the CLOSE command so the next stop of recording skips rebuilding the list; that
        /// stop clears it again.
        /// </summary>
        private bool IsClosed = false;

        //记录中
        private bool _IsRecording = false;

        private bool _IsMouseHookStop = false;

        //右键命令
        private Helpers.RelayCommand _RightMenuOpen;

        private Helpers.RelayCommand _ProgMouseCmd;

        /// <summary>
        /// On-screen mouse buttons indexed by their AppCol, filled on page load;
        /// MouseButtonDetected lights them through button &gt;&gt; 1.
        /// </summary>
        private ProgKeyboardButton[] buttons;

        /// <summary>
        /// Keyboard hook that exists only while recording; the queue thread reads its ring buffers
        /// and ProgMouseCmd_Execute writes to one of them.
        /// </summary>
        public Hook hook;

        /// <summary>
        /// Only the commands are wired here; the queue thread and its gate are created later, on
        /// the first OPEN.
        /// </summary>
        public ProgModeViewModel()
        {
            ProgList = new ObservableCollection<ProgStep>();
            RightMenuOpen = new Helpers.RelayCommand(new Action<object>(RightMenuOpen_Execute));
            ProgMouseCmd = new Helpers.RelayCommand(new Action<object>(ProgMouseCmd_Execute));
        }

        public ObservableCollection<ProgStep> ProgList { get => _ProgList; set { _ProgList = value;
                NotifyPropertyChanged("ProgList");
            } }
        public bool IsMouseHookStop { get => _IsMouseHookStop; set => _IsMouseHookStop = value; }

        /// <summary>
        /// Turning replay on while the delay is 0 puts the delay back to 30, the field's starting
        /// value.
        /// </summary>
        public byte IsRoll { get => _IsRoll; set { _IsRoll = value;
                if (_IsRoll == 1 && RollDelay == 0)
                {
                    RollDelay = 30;
                }
                NotifyPropertyChanged("IsRoll");
            } }

        public ushort RollDelay { get => _RollDelay; set { _RollDelay = Convert.ToUInt16(value);
                NotifyPropertyChanged("RollDelay");
            } }

        public byte IsComboMode { get => _IsComboMode;set
            {
                _IsComboMode = value;
                NotifyPropertyChanged("IsComboMode");
            } }

        public bool IsRightOpen { get => _IsRightOpen; set { _IsRightOpen = value;
                NotifyPropertyChanged("IsRightOpen");
            } }

        /// <summary>
        /// Text typed in the delay menu; APPLY_DELAY copies it into every step after the first.
        /// </summary>
        public string TotalDelay { get => _TotalDelay; set { _TotalDelay = value;
                NotifyPropertyChanged("TotalDelay");
            } }
        public bool IsTipShow { get => _IsTipShow; set {
                _IsTipShow = value;
                NotifyPropertyChanged("IsTipShow");
            } }

        public bool ProgFullTipShow { get => _ProgFullTipShow; set {
                _ProgFullTipShow = value;
                NotifyPropertyChanged("ProgFullTipShow");
            } }

        /// <summary>
        /// Raising and lowering this flag starts and ends a recording; the work runs only when the
        /// value actually changes, so setting the same value again does nothing.
        /// </summary>
        public bool IsRecording { get => _IsRecording; set { 
                
                if (_IsRecording != value)
                {
                    _IsRecording = value;
                    if (_IsRecording == true)
                    {
                        // Starting discards the displayed steps and the key flags, so the new
                        // recording begins empty.
                        if (ProgList.Count > 0)
                        {
                            ProgList.Clear();

                        }
                        FullKeyProgViewModel.Instance.ProgFlagClear();
                        // A fresh macro with room for 600 steps; every Detected method checks step
                        // < 600 before writing.
                        latestProg = new ProgKey(600);
                        // Tells the connected device that a hook session starts, if a device is
                        // selected and has a HID device.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_OP_CMD();
                            }
                        }
                        // mse is made by InitQueue on the OPEN command, so recording must start
                        // after the page has opened; Set lets the queue thread run.
                        hook = new Hook(HookMode.KB);
                        mse.Set();
                    }
                    else
                    {

                        // Resetting the gate first makes the queue thread block at WaitOne instead
                        // of reading the hook that is being cleared.
                        if (hook != null)
                        {
                            mse.Reset();
                            hook.HookClear();
                            hook = null;
                        }
                        // Same device check as on start, now ending the hook session.
                        if (NavigationViewModel.Instance.conn_index != -1)
                        {
                            if (NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev != null)
                            {
                                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.HOOK_ED_CMD();
                            }
                        }

                        // After CLOSE the recording is dropped without touching the list.
                        if (IsClosed == false)
                        {
                            // A recording is used only if it has steps and no key is left held:
                            // downCnt <= upCnt. Example: press A, press B, release A gives 2 downs
                            // and 1 up, so the loaded macro is shown again instead.
                            if (latestProg.step>0 && (latestProg.downCnt <= latestProg.upCnt))
                            {
                                // Timestamps become gaps before the list is built, so each
                                // ProgStep sees the delay since the previous step.
                                CalculateTotalDelay();
                                UpdateProgListByLatestProg(latestProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(latestProg);
                            }
                            else if (currentProg.step > 0)
                            {
                                UpdateProgListByLatestProg(currentProg);
                                FullKeyProgViewModel.Instance.ProgFlagInit(currentProg);
                            }
                        }
                        else
                        {
                            IsClosed = false;
                        }
                        // Key-down flags are cleared whichever branch ran.
                        FullKeyProgViewModel.Instance.KeyDownClear();
                        ProgFullTipShow = false;
                    }


                    NotifyPropertyChanged("IsRecording");
                }

            } }

        /// <summary>
        /// Clone of the selected key's stored macro, loaded on OPEN; SaveProg uses it when nothing
        /// new was recorded.
        /// </summary>
        private ProgKey currentProg;

        /// <summary>
        /// Macro being recorded; null after OPEN until recording starts. SaveProg prefers it when
        /// it has steps.
        /// </summary>
        private ProgKey latestProg;

        private Thread queueTh;

        /// <summary>
        /// Gate for the queue thread: Set while recording, Reset when it stops.
        /// </summary>
        private ManualResetEvent mse;

        public Helpers.RelayCommand RightMenuOpen { get => _RightMenuOpen;
            set {
                _RightMenuOpen = value;
            }
        }

        /// <summary>
        /// Opens the delay menu only when idle and there are steps to edit; clearing TotalDelay
        /// starts the input blank.
        /// </summary>
        public void RightMenuOpen_Execute(object parameter)
        {
            if (IsRecording == false && ProgList.Count>0)
            {
                TotalDelay = "";
                IsRightOpen = true;
            }
        }
        //宏按键
        public Helpers.RelayCommand ProgMouseCmd { get => _ProgMouseCmd; set { _ProgMouseCmd = value; } }

        //宏按键命令
        public void ProgMouseCmd_Execute(object parameter)
        {
            // Clicks are queued only while recording. The parameter is a "state,row" string; for
            // example "1,4" gives state 1 and row 4.
            if (hook != null)
            {
                string[] data = (parameter.ToString()).Split(',');
                byte _state = 0, _row = 0;
                _state = Convert.ToByte(data[0]);
                _row = Convert.ToByte(data[1]);

                // The click goes into clickMouseFIFO at writeAddr with the hook timer's delay; the
                // queue thread later passes row to MouseButtonDetected as the button number.
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].type = 1;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].delay = hook.progTim.GetDelay();
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].state = _state;
                hook.clickMouseFIFO.data[hook.clickMouseFIFO.writeAddr].row = _row;
                hook.clickMouseFIFO.writeAddr++;
                // Wraps the write index so the buffer is a ring of MAX_PROG_STEP entries.
                hook.clickMouseFIFO.writeAddr %= hook.MAX_PROG_STEP;
            }
        }
        //页面加载
        public override void LoadedCmd_Execute(object parameter)
        {
            // The array is kept across loads; each load overwrites its entries by AppCol.
            if (buttons == null)
            {
                buttons = new ProgKeyboardButton[3];
            }
            // Every child of the grid is cast to ProgKeyboardButton, so a child of another type
            // throws InvalidCastException; AppCol must be 0 to 2 to fit the array.
            foreach (ProgKeyboardButton btn in (parameter as System.Windows.Controls.Grid).Children)
            {
                buttons[(int)btn.AppCol] = btn;
            }
            IsTipShow = false;

            // Loading runs the OPEN page command, which loads the selected key's macro.
            PageCmd.Execute("OPEN");
          
        }
        //页面销毁
        public override void UnloadedCmd_Execute(object parameter)
        {
            // Recording is stopped first, so the hook and the device session end before the view
            // is reset.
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
            // Replay and loop settings return to their field defaults, 0 and 1.
            if (IsRoll == 1)
            {
                IsRoll = 0;
            }
            if (IsComboMode == 0)
            {
                IsComboMode = 1;
            }
        }
        //页面处理
        public override void PageCmd_Execute(object parameter)
        {
            // The command name is matched ignoring case; a name outside ProgModePageCmd makes
            // Enum.Parse throw.
            ProgModePageCmd tmp = (ProgModePageCmd)Enum.Parse(typeof(ProgModePageCmd), (string)parameter, true);
            switch (tmp)
            {
                case ProgModePageCmd.OPEN:
                    IsClosed = false;
                    // Works on a clone of the selected key's stored macro, so edits stay local
                    // until SAVE writes it back; a null latestProg marks that nothing new was
                    // recorded.
                    currentProg = ((NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog)).Clone();
                    latestProg = null;
                    if (currentProg.step > 0)
                    {
                        UpdateProgListByLatestProg(currentProg);
                        IsRoll = currentProg.isRoll;
                        RollDelay = currentProg.rollDelay;
                        IsComboMode = currentProg.isComboMode;
                        FullKeyProgViewModel.Instance.ProgFlagInit(currentProg);
                    }

                    // The queue thread is started once and kept for later opens.
                    if (queueTh == null)
                    {
                        InitQueue();
                    }
                    IsEnabled = true;
                    break;
                case ProgModePageCmd.SAVE:
                    SaveProg();
                    break;
                case ProgModePageCmd.CLOSE:
                    IsEnabled = false;

                    IsClosed = true;
                    break;
                // Every step after the first takes the TotalDelay text, and the first step's
                // interval is blanked.
                case ProgModePageCmd.APPLY_DELAY:
                    if (ProgList.Count > 0)
                    {
                        ProgList[0].Interval = "";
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs on the queue thread for each keyboard hook entry: delay is the step timestamp,
        /// param the event code, and only the low byte of vkCode is used.
        /// </summary>
        private void InDetected(uint delay, int param, int vkCode, bool isMouse)
        {
            // The low byte indexes VK_TO_INDEX. Codes past its rows, or rows holding 255, have no
            // key position and are dropped.
            if ((vkCode & 0xff) < KeyList.VK_TO_INDEX.GetLength(0))
            {
                byte row = KeyList.VK_TO_INDEX[vkCode & 0xff, 0],
                col = KeyList.VK_TO_INDEX[vkCode & 0xff, 1];
                if (row != 255 && col != 255)
                {
                    // The key flags and the new step are changed on the UI thread through
                    // Dispatcher.Invoke, which blocks the queue thread until it finishes.
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
                    {
                        switch (param)
                        {
                            // Codes 256 and 260 are handled as a press and recorded with status 1.
                            case 256:
                            case 260:
                                // EnterDetected may change row and col through ref before they are
                                // used.
                                KeyList.EnterDetected(vkCode, ref row, ref col);
                                // A press is stored only when the key is not already held by
                                // keyboard or by screen click, so repeated down events while held
                                // add no step. Past 600 steps the press still counts in downCnt,
                                // but only the full tip is shown.
                                if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                                {
                                    latestProg.downCnt++;
                                    if (latestProg.step < 600)
                                    {
                                        latestProg.interval[latestProg.step] = delay;
                                        latestProg.type[latestProg.step] = 0;
                                        latestProg.keyRow[latestProg.step] = row;
                                        latestProg.keyCol[latestProg.step] = col;
                                        latestProg.status[latestProg.step] = 1;
                                        latestProg.step++;
                                    }
                                    else
                                    {
                                        ProgFullTipShow = true;
                                    }
                                }
                                if (isMouse)
                                {
                                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                                }
                                else
                                {
                                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = true;
                                }
                                break;
                            // Codes 257 and 261 are handled as a release and recorded with status
                            // 0.
                            case 257:
                            case 261:

                                KeyList.EnterDetected(vkCode, ref row, ref col);

                                // Each source clears only its own flag. If the other source still
                                // holds the key, the release is not recorded, so a key held both
                                // ways yields one down/up pair.
                                if (isMouse)
                                {
                                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                                    if ((FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown))
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown = false;
                                    if ((FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown))
                                    {
                                        return;
                                    }
                                }
                                // upCnt grows even when the step does not fit, matching how
                                // downCnt is counted, so the balance check on stop still works.
                                latestProg.upCnt++;
                                if (latestProg.step < 600)
                                {
                                    latestProg.interval[latestProg.step] = delay;
                                    latestProg.type[latestProg.step] = 0;
                                    latestProg.keyRow[latestProg.step] = row;
                                    latestProg.keyCol[latestProg.step] = col;
                                    latestProg.status[latestProg.step] = 0;
                                    latestProg.step++;
                                }
                                else
                                {
                                    ProgFullTipShow = true;
                                }
                                break;
                            default:
                                break;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Handles an on-screen key click taken from clickKeyboardFIFO: state 1 is a press and any
        /// other value a release, with the same hold rules as InDetected.
        /// </summary>
        private void MouseDetected(uint delay, byte state, byte row, byte col)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
            {
                if (state == 1)
                {
                    if (FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown == false
                        && FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown == false)
                    {
                        latestProg.downCnt++;
                        if (latestProg.step < 600)
                        {
                            latestProg.interval[latestProg.step] = delay;
                            latestProg.keyRow[latestProg.step] = row;
                            latestProg.keyCol[latestProg.step] = col;
                            latestProg.status[latestProg.step] = 1;
                            latestProg.step++;
                        }
                        else
                        {
                            ProgFullTipShow = true;
                        }
                    }
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = true;
                }
                else
                {
                    FullKeyProgViewModel.Instance.pkb[row, col].IsMouseDown = false;
                    if ((FullKeyProgViewModel.Instance.pkb[row, col].IsKeyDown))
                    {
                        return;
                    }
                    latestProg.upCnt++;
                    if (latestProg.step < 600)
                    {
                        latestProg.interval[latestProg.step] = delay;
                        latestProg.keyRow[latestProg.step] = row;
                        latestProg.keyCol[latestProg.step] = col;
                        latestProg.status[latestProg.step] = 0;
                        latestProg.step++;
                    }
                    else
                    {
                        ProgFullTipShow = true;
                    }
                }
            });
        }

        /// <summary>
        /// Records an on-screen mouse-button click as a type 1 step on the queue thread, then
        /// updates the button highlight on the UI thread. downCnt and upCnt are not changed, so
        /// these steps play no part in the balance check on stop.
        /// </summary>
        private void MouseButtonDetected(uint delay, int state, int button)
        {
            if (latestProg.step < 600)
            {
                latestProg.interval[latestProg.step] = delay;
                latestProg.type[latestProg.step] = 1;
                latestProg.mouseButton[latestProg.step] = (byte)button;
                latestProg.status[latestProg.step] = (byte)state;
                latestProg.step++;
            }
            else
            {
                ProgFullTipShow = true;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(delegate (){
                if ((byte)state == 1)
                {
                    // button >> 1 picks the on-screen button; for example, button 4 lights
                    // buttons[2], so button must stay below 6.
                    buttons[((byte)button) >> 1].IsMouseDown = true;
                }
                else
                {
                    buttons[((byte)button) >> 1].IsMouseDown = false;
                }
            });
        }
        /// <summary>
        /// Callers check step &gt; 0 first, because an empty macro throws here.
        /// </summary>
        private void UpdateProgListByLatestProg(ProgKey prog)
        {
            if (prog.step > 0)
            {
                if (ProgList.Count > 0)
                {
                    ProgList.Clear();
                }
                // Each ProgStep gets the macro and its index, giving one row per step in recorded
                // order.
                for (int i = 0; i < prog.step; i++)
                {
                    ProgList.Add(new ProgStep(prog, i));
                }
            }
            else
            {
                throw new Exception("此时不应为空!原因是最新宏记录步数为0!");
            }
        }

        /// <summary>
        /// Runs when a recording stops with steps and with every press released, before the list is
        /// built.
        /// </summary>
        private void CalculateTotalDelay()
        {
            // Turns absolute timestamps into gaps between steps, walking backwards so each
            // subtraction still reads the previous absolute value. Example: stamps 0, 100, 250,
            // 400 become 0, 100, 150, 150. The loop stops at i > 0, so step 0 keeps its
            // stamp.
            for (int i = latestProg.step - 1; i > 0; i--)
            {
                latestProg.interval[i] -= latestProg.interval[i - 1];
            }
        }

        //发送某一按键宏数据
        public void SendProgData(ProgKey prog_key, byte phy_row, byte phy_col, PROG_CMD prog_cmd)
        {
            // Writes a header packet and then one packet per step into the open device's sendBuf,
            // a ring of 512 rows. Each row is finished by WaitSendBufRoom and then by advancing
            // writeAddr. conn_index must name a connection, which SaveProg checks before calling.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 3;
            // The total from UpdateAllStep goes into bytes 4 and 5, low byte first; for example,
            // 300 gives 0x2C and then 0x01.
            UInt16 prog_total_size = FullKeyProgViewModel.Instance.UpdateAllStep();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)(prog_total_size & 0xFF);        //宏数据长度低位
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)((prog_total_size >> 8) & 0xFF);   //宏数据长度高位

            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = 1;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = phy_col;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = phy_row;
            // Byte 8 puts the key's locked value from bit 4 up and 1 in the low bit; locked 1
            // gives 0x11.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = (byte)(((NavigationViewModel.Instance.fullKeyProg.key[phy_row, phy_col].locked) << 4) | 1);
            // Step count, replay, loop mode and replay delay are written only for a non-empty
            // macro; a delay of 1000 gives bytes 0xE8 and 0x03.
            if (prog_key.step > 0)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = (byte)(prog_key.step & 0xFF);         //键盘键步数低位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)((prog_key.step >> 8) & 0xFF); //键盘键步数高位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = prog_key.isRoll;      //是否重复
            
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12] = prog_key.isComboMode;  //循环延时模式
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13] = (byte)(prog_key.rollDelay & 0xff);         //延时时间低位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 14] = (byte)((prog_key.rollDelay >> 8) & 0xff); //延时时间高位
            }
            // Waits for room in the buffer before publishing the row by moving writeAddr.
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
            NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            int total_packet = 0, last_cnt = 0;
            // Any integer modulo 1 is 0, so total_packet equals step and last_cnt is 1, and each
            // packet carries one step. For 5 steps, packets 0 to 4 are sent.
            if ((prog_key.step % 1) == 0)
            {
                total_packet = prog_key.step / 1;
                last_cnt = 1;
            }
            else
            {
                total_packet = prog_key.step / 1 + 1;
                last_cnt = (prog_key.step % 1);
            }
            for (int i = 0; i < total_packet; i++)
            {
                // Each step packet repeats the command, the packet total and its own index (low
                // byte first), the key position and the step count.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 8;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 4;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 2] = (byte)prog_cmd;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = (byte)total_packet;  //总包数低位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 4] = (byte)((total_packet >> 8)); //总包数高位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 5] = (byte)i;                        //当前包编号低位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 6] = (byte)((i >> 8));    //当前包编号高位
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 7] = (byte)last_cnt;            //当前包键数量
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = phy_col;                      //物理列
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = phy_row;                      //物理行
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = (byte)prog_key.step;

                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = (byte)(prog_key.step >> 8);

                int s = 0;
                // Every packet but the last carries 1 step, and the last carries last_cnt.
                if (i != total_packet - 1)
                {
                    s = 1;
                }
                else
                {
                    s = last_cnt;
                }
                for (int j = 0; j < s; j++)
                {
                    // cur is the step index; offset spaces the steps 8 bytes apart within a
                    // packet, which is 0 for a single step.
                    int cur = i * 1 + j;
                    int offset = j * 8;
                    // The interval goes out in bytes 12 and 13, low byte first, so only its low 16
                    // bits are sent.
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 12 + offset] = (byte)(prog_key.interval[cur]);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 13 + offset] = (byte)((prog_key.interval[cur]) >> 8);
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 16 + offset] = prog_key.type[cur];
                    // Keyboard steps (type 0) send the column and row in bytes 17 and 18;
                    // mouse-button steps (type 1) send the button in byte 17.
                    if (prog_key.type[cur] == 0)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = prog_key.keyCol[cur];
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 18 + offset] = prog_key.keyRow[cur];
                    }
                    else if (prog_key.type[cur] == 1)
                    {
                        NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 17 + offset] = prog_key.mouseButton[cur];
                    }
                    NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 19 + offset] = prog_key.status[cur];
                }
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.WaitSendBufRoom();
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

        /// <summary>
        /// Saves the shown macro to the selected key and sends it, but only when a device is
        /// connected. A new recording wins over the loaded copy; the replay settings are copied
        /// into the chosen macro.
        /// </summary>
        private void SaveProg()
        {
            
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                // EnabledLevel is lowered here and raised again below only when nothing was sent.
                MainWindowViewModel.Instance.EnabledLevel--;
                ProgKey prog = null;
                if (latestProg != null && latestProg.step > 0)
                {
                    latestProg.isRoll = IsRoll;
                    latestProg.isComboMode = IsComboMode;
                    // For a new recording, a delay below 1 is raised to 1 whatever IsRoll is; for
                    // the loaded copy this happens only when replay is on.
                    if (RollDelay < 1)
                    {
                        RollDelay = 1;
                    }
                    latestProg.rollDelay = RollDelay;
                    prog = latestProg;
                }
                else if(currentProg!=null && currentProg.step > 0)
                {
                    currentProg.isRoll = IsRoll;
                    currentProg.isComboMode = IsComboMode;
                    if (IsRoll == 1)
                    {
                        if (RollDelay < 1)
                        {
                            RollDelay = 1;
                        }
                        currentProg.rollDelay = RollDelay;
                    }
                    prog = currentProg;
                }
                bool over = false;
                if (prog != null && prog.step > 0)
                {
                    // The key is set to mode 1 with this macro before the total is counted, so
                    // UpdateAllStep includes it.
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].mode = 1;
                    NavigationViewModel.Instance.fullKeyProg.key[FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol].prog = prog;
                    // If all keys together exceed 600 steps, the key is reset and a message
                    // reports that the macro slots are full; nothing is sent.
                    if (FullKeyProgViewModel.Instance.UpdateAllStep() > 600)
                    {
                        over = true;
                        FullKeyProgViewModel.Instance.ResetKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        System.Windows.MessageBox.Show("宏槽已满，无法继续扩充", "宏");
                    }
                    else
                    {
                        // When the macro fits, the key's modifier and media settings are cleared,
                        // the macro is sent, and the key is reloaded.
                        FullKeyProgViewModel.Instance.Key_ModReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        FullKeyProgViewModel.Instance.Key_MediaReset(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                        SendProgData(prog, FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol, PROG_CMD.PROG_SINGE_SET);
                        FullKeyProgViewModel.Instance.ReloadKey(FullKeyProgViewModel.Instance.curPhyRow, FullKeyProgViewModel.Instance.curPhyCol);
                    }
                }
                else
                {
                    over = true;
                }
                // over covers both the full case and having no macro to save.
                if (over && MainWindowViewModel.Instance.EnabledLevel<0)
                {
                    MainWindowViewModel.Instance.EnabledLevel++;
                }
            }
        }

        /// <summary>
        /// The gate starts closed, so the thread waits until recording starts; the thread runs at
        /// highest priority.
        /// </summary>
        private void InitQueue()
        {
            mse = new ManualResetEvent(false);
            queueTh = new Thread(new ThreadStart(WH_QueueProgStepThread));
            queueTh.Priority = ThreadPriority.Highest;
            queueTh.Start();
        }

        /// <summary>
        /// Endless consumer loop: it blocks while mse is reset, then takes at most one entry from
        /// each of the three rings per pass.
        /// </summary>
        private void WH_QueueProgStepThread()
        {
            while (true)
            {
                mse.WaitOne();
                // A local copy keeps the same hook for the whole pass even if the IsRecording
                // setter nulls the field.
                Hook hook = this.hook;

                if (hook != null)
                {

                    if (hook.hookFIFO.readAddr != hook.hookFIFO.writeAddr)
                    {
                        // Type 0 entries are keyboard events; the entry's hwnd field is passed as
                        // vkCode.
                        if (hook.hookFIFO.data[hook.hookFIFO.readAddr].type == 0)
                        {
                            InDetected(hook.hookFIFO.data[hook.hookFIFO.readAddr].delay, hook.hookFIFO.data[hook.hookFIFO.readAddr].wParam, hook.hookFIFO.data[hook.hookFIFO.readAddr].hwnd, false);
                        }
                        else
                        {
                            while (true)
                            {

                            }
                        }
                        // The read index moves on after handling and wraps at MAX_PROG_STEP, like
                        // the writers.
                        hook.hookFIFO.readAddr++;
                        hook.hookFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // On-screen key clicks go to MouseDetected.
                    if (hook.clickKeyboardFIFO.readAddr != hook.clickKeyboardFIFO.writeAddr)
                    {
                        MouseDetected(hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].delay, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].state, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].row, hook.clickKeyboardFIFO.data[hook.clickKeyboardFIFO.readAddr].col);
                        hook.clickKeyboardFIFO.readAddr++;
                        hook.clickKeyboardFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }
                    // Mouse-button clicks queued by ProgMouseCmd_Execute go to
                    // MouseButtonDetected, with row as the button.
                    if (hook.clickMouseFIFO.readAddr != hook.clickMouseFIFO.writeAddr)
                    {
                        MouseButtonDetected(hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].delay, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].state, hook.clickMouseFIFO.data[hook.clickMouseFIFO.readAddr].row);
                        hook.clickMouseFIFO.readAddr++;
                        hook.clickMouseFIFO.readAddr %= hook.MAX_PROG_STEP;
                    }

                    

                    // When all three rings are empty, the thread sleeps 1 ms instead of spinning.
                    if (hook.hookFIFO.readAddr == hook.hookFIFO.writeAddr && hook.clickKeyboardFIFO.readAddr == hook.clickKeyboardFIFO.writeAddr && hook.clickMouseFIFO.readAddr == hook.clickMouseFIFO.writeAddr)
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }
    }
}
